/*
 * Links a favorite record's Id to the Product_Id it refers to. It has no ToString override.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public struct ProductFavoriteData
{
    public string Id;    //收藏的ID

    public string Product_Id;    //产品的ID

    public ProductFavoriteData(string fid, string pid)
    {
        Id = fid;
        Product_Id = pid;
    }
}
