/*
 * Plain component types for paving. A standard tile template sets the product texture and grout
 * color on its children. The irregular paving settings are reachable through a static instance.
 * There is also the list of combination kinds and the pixel size of a combination model.
 */
using UnityEngine;

/// <summary>
/// 常规铺贴模版(资源包cg02...)：子物体"ZhuanFeng"是转缝底板，其余MeshRenderer是砖
/// </summary>
public class ConventionMode : MonoBehaviour
{
    public float WidthScale = 1;                        //模版宽(砖数)
    public float HeightScale = 1;                       //模版高(砖数)
    public bool NoZhuanFeng;                            //不允许转缝旋转

    public void SetTexture(Texture2D productTexture)
    {
        foreach (MeshRenderer tile in GetComponentsInChildren<MeshRenderer>())
        {
            // Every renderer except the grout base receives the product texture, including nested
            // children and the root itself.
            if (tile.name != "ZhuanFeng")
            {
                tile.material.mainTexture = productTexture;
            }
        }
    }

    public void SetZhuanfengcolor(Color groutColor)
    {
        // Throws if no direct child is named "ZhuanFeng", because Find with a plain name searches
        // only direct children.
        transform.Find("ZhuanFeng").GetComponent<MeshRenderer>().material.color = groutColor;
    }
}

/// <summary>
/// 异型铺贴
/// </summary>
public class IrregularController : MonoBehaviour
{
    public static IrregularController UserIrregular;
    public Texture2D IrregularTexture;                  //异型铺贴结果图
    public Vector2 ModeScale;                           //转缝缩放(zero为关闭转缝)
    public float SizeScaleValue = 1;                    //贴图缩放
    public int Width;                                   //砖宽(mm)
    public int Height;                                  //砖高(mm)

    void Awake()
    {
        // The last instance to wake becomes the static reference.
        UserIrregular = this;
    }
}

public enum CombinationType
{
    huapian,            //单一组合
    zjbdx,              //转角波导线
}

/// <summary>
/// 组合铺贴模型(资源包)：渲染尺寸(像素)
/// </summary>
public class CombinationMode : MonoBehaviour
{
    public int Width;
    public int Height;
}
