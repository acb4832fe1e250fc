/*
 * Keeps the list of areas in the scene and builds a new area root where the user clicked. Toggles
 * choose the area type and set the paving mode on the user texture controller. CreatHP or
 * CreatSuperHP then create an area at a hit. Clear removes every area along with its paving
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 在点击的墙面/地面上创建区域，保存现有区域
/// </summary>
public class AreaController : MonoBehaviour
{
    public static AreaController Init;
    public List<AreaBase> Areas = new List<AreaBase>();
    /// <summary>
    /// 单墙模式创建的区域类型 1-5 (Area01..Area05)
    /// </summary>
    public int AreaType = 1;

    void Awake()
    {
        Init = this;
    }

    public void CreatHP(RaycastHit hit)
    {
        Creat(hit, AreaType);
    }

    public GameObject CreatSuperHP(RaycastHit hit)
    {
        // Super mode always builds the fourth area type.
        return Creat(hit, 4);
    }

    /// <summary>
    /// 区域模式开关(Toggle名称为区域类型)，关闭回到正常铺贴
    /// </summary>
    public void Creat_ValueChange(Toggle Tog)
    {
        // The toggle's name must parse as an integer. Turning a toggle off keeps the last type.
        if (Tog.isOn) AreaType = int.Parse(Tog.name);
        TextureController.UserTexture.PM = Tog.isOn ? ProductModel.Creat : ProductModel.None;
    }

    /// <summary>
    /// 整块区域模式开关
    /// </summary>
    public void SuperCreat_ValueChange(bool isOn)
    {
        TextureController.UserTexture.PM = isOn ? ProductModel.SuperCreat : ProductModel.None;
    }

    /// <summary>
    /// 在点击的位置创建区域，区域平面朝向墙面/地面的法线，墙上的区域高度方向朝上
    /// </summary>
    GameObject Creat(RaycastHit hit, int type)
    {
        int layer = 0;
        // The new layer is one above the highest existing layer, or 0 for the first area. For
        // example, layers 0 and 3 give 4, so gaps are not reused.
        for (int i = 0; i < Areas.Count; i++)
        {
            layer = Mathf.Max(layer, Areas[i].Layer + 1);
        }
        // The name follows the "AreaNN*layer" form that AreaBase.Awake parses. That Awake runs
        // during AddComponent below, so the name must be set first.
        GameObject Area = new GameObject("Area0" + type + "*" + layer);
        // A 1 mm offset along the normal places the area just above the clicked surface.
        Area.transform.position = hit.point + hit.normal * 0.001f;
        // The hit normal becomes the area's up. Floors take world forward as the area's forward,
        // and walls take world up, so the area's height runs up the wall.
        Area.transform.rotation = Quaternion.LookRotation(hit.collider.tag == "floor" ? Vector3.forward : Vector3.up, hit.normal);
        Area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent, true);
        switch (type)
        {
            case 1: Area.AddComponent<Area01>(); break;
            case 2: Area.AddComponent<Area02>(); break;
            case 3: Area.AddComponent<Area03>(); break;
            case 5: Area.AddComponent<Area05>(); break;
            // Any type other than 1, 2, 3 or 5 becomes Area04.
            default: Area.AddComponent<Area04>(); break;
        }
        Areas.Add(Area.GetComponent<AreaBase>());
        return Area;
    }

    /// <summary>
    /// 删除所有区域以及它们的铺贴属性
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < Areas.Count; i++)
        {
            // Paving properties are removed before the object is destroyed, while the component's
            // mode names can still be read.
            TextureController.UserTexture.RemovePavingPropertie(Areas[i].ModeNames);
            Destroy(Areas[i].gameObject);
        }
        Areas.Clear();
    }
}
