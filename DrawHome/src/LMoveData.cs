/*
 * Pairs a title and a Vector3 position with a scene number string. LayoutMoveData groups these
 * entries in a list.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public struct LMoveData
{
    public string Title;    //标题

    public Vector3 Position;    //地理位置

    public string SceneNumber;  //对应模型

    public LMoveData(string _title, Vector3 _position, string _scenenumber)
    {
        Title = _title;
        Position = _position;
        SceneNumber = _scenenumber;
    }
}
