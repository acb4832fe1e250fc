/*
 * Keeps one record per border-line object name, holding its current texture. ChangeTexture applies
 * the texture to the object, then updates the record with that name or adds a new one. A null
 * texture changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Border lines (objects tagged "bodaxian") that carry a product texture.
/// </summary>
public class BodaxianController : MonoBehaviour
{
    public static BodaxianController Init;
    public List<BodaxianData> BodaxianList = new List<BodaxianData>();
    private void Awake()
    {
        // Only the first instance registers itself. Later instances leave Init unchanged.
        if (Init == null)
        {
            Init = this;
        }
    }
    /// <summary>
    /// 给波导线换贴图，已记录的波导线只更新贴图
    /// </summary>
    public void ChangeTexture(GameObject target, Texture2D texture)
    {
        if (texture == null)
        {
            return;
        }
        BodaxianData.SetLineTexture(target, texture);
        // The lookup is by object name, so two objects with the same name share one record.
        BodaxianData data = BodaxianList.Find(delegate (BodaxianData d) { return d.Name == target.name; });
        if (data == null)
        {
            BodaxianList.Add(new BodaxianData(target.name, texture));
        }
        else
        {
            data.LineTexture = texture;
        }
    }
}
