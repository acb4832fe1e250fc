/*
 * Scene setup types: a serializable pairing of a model with a shader name, the camera rotation
 * mode, a split-screen VR viewer, a panoramic angle helper, and the PublicMode holder of rendering
 * cameras. VRShowController hides the UI, disables the main camera and adds two child cameras
 * offset left and right, each drawing half the screen. Escape undoes this. FocusPosition turns a
 * world point into horizontal and vertical angles seen from a camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 需要替换Shader的模型(MeshRenderer 或 RawImage)
/// </summary>
[Serializable]
public class ModeShaders
{
    public GameObject Mode;
    public string ShaderName;
}

/// <summary>
/// Outside 平面场景围绕模型旋转，Inside 全景场景在内部旋转
/// </summary>
public enum CameraRotationType
{
    Outside,
    Inside
}

public class CameraOrbit : MonoBehaviour
{
    public CameraRotationType RotationType;
}

/// <summary>
/// 全景VR：隐藏UI，主相机分为左右眼两个相机，返回键(Escape)退出
/// </summary>
public class VRShowController : MonoBehaviour
{
    public GameObject MainCamera;
    public GameObject UI;
    /// <summary>
    /// 两眼间距的一半(米)
    /// </summary>
    public float EyeOffset = 0.032f;
    /// <summary>
    /// Non-null exactly while the VR view is on, and Update uses that as its flag.
    /// </summary>
    GameObject[] Eyes;

    public void ShowVR(Button Btn)
    {
        UI.SetActive(false);
        Camera main = MainCamera.GetComponent<Camera>();
        main.enabled = false;
        Eyes = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            Eyes[i] = new GameObject(i == 0 ? "LeftEye" : "RightEye");
            Eyes[i].transform.SetParent(MainCamera.transform, false);
            // i = 0 is the left eye at -EyeOffset and draws screen x 0 to 0.5. i = 1 is the right
            // eye at +EyeOffset and draws 0.5 to 1.
            Eyes[i].transform.localPosition = new Vector3(i == 0 ? -EyeOffset : EyeOffset, 0, 0);
            Camera eye = Eyes[i].AddComponent<Camera>();
            // Only the field of view is copied from the main camera, so other settings keep a new
            // Camera's defaults.
            eye.fieldOfView = main.fieldOfView;
            eye.rect = new Rect(i * 0.5f, 0, 0.5f, 1);
        }
    }

    void Update()
    {
        if (Eyes != null && Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(Eyes[0]);
            Destroy(Eyes[1]);
            Eyes = null;
            MainCamera.GetComponent<Camera>().enabled = true;
            UI.SetActive(true);
        }
    }
}

public static class FocusPosition
{
    /// <summary>
    /// 从相机位置看焦点的全景坐标：x 水平角(0-360，0为世界+Z，顺时针)，y 垂直角(-90到90，向上为正)
    /// </summary>
    public static Vector2 PositionToPanoramic(Vector3 worldPosition, GameObject cameraObject)
    {
        Vector3 dir = worldPosition - cameraObject.transform.position;
        // Atan2(x, z) gives 0 along +Z and 90 along +X. A direction of (-1, 0, 0) gives -90, which
        // is stored as 270.
        float h = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        // Elevation measured against horizontal distance: a point straight above gives 90 and one
        // level with the camera gives 0.
        float v = Mathf.Atan2(dir.y, new Vector2(dir.x, dir.z).magnitude) * Mathf.Rad2Deg;
        return new Vector2(h < 0 ? h + 360 : h, v);
    }
}

/// <summary>
/// PublicMode 预制体：渲染铺贴模板、组合、转角、波打线的相机，加载的模型放在其下
/// </summary>
public class PublicModeClass : MonoBehaviour
{
    public static PublicModeClass UserMode;
    public Transform ConventionCamera;
    public Transform CombinationCamera;
    public Transform ZhuanjiaoCamera;
    public Transform BodaxianCamera;

    void Awake()
    {
        // The last instance to wake becomes UserMode.
        UserMode = this;
    }
}
