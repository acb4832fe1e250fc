/*
 * Shows the app's three kinds of popup, each instantiated from a Resources prefab and logged
 * first. A message box fills in its title and message and shows the right button only for
 * OkAndCanel. Pressing either button destroys the box and then tells onClose which one was
 * pressed. The waiting box is one shared instance that every Show reuses; it can run a WWW request
 * as its own coroutine, calls back when the request is done, and lasts until Close. A notice box
 * destroys itself after the given time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public enum UguiMessageButtonStyle
{
    Ok,                 //确定
    OkAndCanel,         //确定和取消
}

public enum UguiMessageButton
{
    LeftButton,         //确定
    RightButton,        //取消
}

/// <summary>
/// 消息框(预设"UI/UguiMessageBox"：Title、Message、LeftButton、RightButton)
/// </summary>
public static class UguiMessageBox
{
    /// <summary>
    /// Only the newest box is kept here; opening another one loses track of the earlier box.
    /// </summary>
    public static GameObject Last;                      //最后显示的消息框

    public static void Show(string title, string message, UguiMessageButtonStyle style = UguiMessageButtonStyle.Ok, UnityAction<UguiMessageButton> onClose = null)
    {
        Debug.Log("[MessageBox] " + title + ": " + message);
        GameObject box = Object.Instantiate(Resources.Load("UI/UguiMessageBox")) as GameObject;
        Last = box;
        box.transform.Find("Title").GetComponent<Text>().text = title;
        box.transform.Find("Message").GetComponent<Text>().text = message;
        box.transform.Find("RightButton").gameObject.SetActive(style == UguiMessageButtonStyle.OkAndCanel);
        // Children are found by the enum names, so the prefab must name its buttons LeftButton and
        // RightButton; each lambda captures its own button value to pass to onClose.
        foreach (UguiMessageButton button in new UguiMessageButton[] { UguiMessageButton.LeftButton, UguiMessageButton.RightButton })
        {
            box.transform.Find(button.ToString()).GetComponent<Button>().onClick.AddListener(() =>
            {
                Object.Destroy(box);
                if (onClose != null)
                {
                    onClose(button);
                }
            });
        }
    }
}

/// <summary>
/// 等待框(预设"UI/UguiWaitingBox"：Message)，请求完成后回调，由调用者关闭
/// </summary>
public class UguiWaitingBox : MonoBehaviour
{
    public static UguiWaitingBox Last;                  //当前等待框

    public static void Show(string message)
    {
        Debug.Log("[WaitingBox] " + message);
        if (Last == null)
        {
            Last = (Instantiate(Resources.Load("UI/UguiWaitingBox")) as GameObject).AddComponent<UguiWaitingBox>();
        }
        Last.transform.Find("Message").GetComponent<Text>().text = message;
    }

    public static void Show(string message, WWW request, UnityAction<WWW> onDone)
    {
        Show(message);
        // The coroutine runs on the box, so calling Close before the request ends stops it and
        // onDone is never called.
        Last.StartCoroutine(Wait(request, onDone));
    }

    private static IEnumerator Wait(WWW request, UnityAction<WWW> onDone)
    {
        yield return request;
        onDone(request);
    }

    public static void Close()
    {
        if (Last != null)
        {
            Destroy(Last.gameObject);
        }
        Last = null;
    }
}

/// <summary>
/// 提示(预设"UI/UguiNoticeBox"：Message)，显示time秒后消失
/// </summary>
public static class UguiNoticeBox
{
    public static void Show(string message, float time = 2f)
    {
        Debug.Log("[NoticeBox] " + message);
        GameObject box = Object.Instantiate(Resources.Load("UI/UguiNoticeBox")) as GameObject;
        box.transform.Find("Message").GetComponent<Text>().text = message;
        // With the default time the box lives 2 seconds, and nothing else removes it.
        Object.Destroy(box, time);
    }
}
