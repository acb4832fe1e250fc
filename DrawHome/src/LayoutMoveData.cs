/*
 * Groups a list of LMoveData entries under one Id. Copying the struct copies only the list
 * reference, so copies share one list.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public struct LayoutMoveData
{
    public string Id;

    public List<LMoveData> MoveList;

    public LayoutMoveData(string _id, List<LMoveData> _movelist)
    {
        Id = _id;
        MoveList = _movelist;
    }

    public override string ToString()
    {
        return Id;
    }
}
