using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Order panel for a saved plan (customers): the order code from "ordergetcode", the plan and its screenshot.
/// </summary>
public class OrderController : MonoBehaviour
{
    public static OrderController Init;
    public GameObject OrderPanel;
    public Text CodeText;
    public Text PlanText;
    public RawImage PlanImage;
    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    public void SetNetInformation(string info)
    {
        CodeText.text = info;
    }
    public void SetOrderInformation(string planName, string sceneName, string planDirPath)
    {
        OrderPanel.SetActive(true);
        PlanText.text = planName + "\n" + sceneName;
        PlanImage.texture = ImageTool.LoadTexture2DByPath(planDirPath + "/SceneImage.jpg", false);
    }
}
