// Stand-ins for the devices and services behind the app (folder and album pickers, speech, social share, printer); the image search posts to the server.
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

/// <summary>
/// Stand-in for the OS folder picker and photo album: the folder is DRAWHOME_FOLDER (set but empty = cancelled;
/// unset = <persistentDataPath>/Pictures), the photo is the image file named by DRAWHOME_PHOTO (none = failure).
/// </summary>
public static class ImageViewer
{
    public static string GetBrowseFolderName()
    {
        string folder = Environment.GetEnvironmentVariable("DRAWHOME_FOLDER") ?? Application.persistentDataPath + "/Pictures";
        if (folder != string.Empty)
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }

    public static void GetImageForPhoto(Action<Texture2D> onLoaded, GameObject sender)
    {
        string path = GlobalClass.Setting("DRAWHOME_PHOTO", string.Empty);
        onLoaded(File.Exists(path) ? ImageTool.LoadTexture2DByPath(path, false) : null);
    }
}

/// <summary>
/// Stand-in for the microphone and speech service: the recognised text is DRAWHOME_ASR_TEXT.
/// </summary>
public static class ASRController
{
    public static void Show(InputField target)
    {
        target.text = GlobalClass.Setting("DRAWHOME_ASR_TEXT", string.Empty);
        Debug.Log("[ASR] " + target.text);
    }
}

/// <summary>
/// Stand-in for the social share service: the share goes to the log.
/// </summary>
public static class ShareController
{
    public static void CreatShare(string url, string imagePath)
    {
        Debug.Log("[Share] " + url + " " + imagePath);
    }
}

/// <summary>
/// Stand-in for the printer: the page (QR code of the link, titled "<brand>--<product> <size>") is written as
/// "<product>.jpg" into DRAWHOME_PRINTER (unset = <persistentDataPath>/Print).
/// </summary>
public static class PrintProductController
{
    public static void Show(string url, string productName, string brandName, string size, object extra)
    {
        CreateImageView.Creat(QRTool.CreatQRTextureForString(url), brandName + "--" + productName + " " + size, (Texture2D page) =>
        {
            string folder = GlobalClass.Setting("DRAWHOME_PRINTER", Application.persistentDataPath + "/Print");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(folder + "/" + productName + ".jpg", page.EncodeToJPG(100));
            Debug.Log("[Printer] " + page.name);
        });
    }
}

/// <summary>
/// 图片检索：相册图片上传服务器(a=imageSearch)，回调"1*id-分数$id-分数..."或"-1*信息"
/// </summary>
public static class ImageSearchController
{
    public static void Show(Action<string> onResult)
    {
        ImageViewer.GetImageForPhoto((Texture2D texture) =>
        {
            if (texture == null)
            {
                UguiMessageBox.Show("提示", "操作失败");
                return;
            }
            WWWForm form = new WWWForm();
            form.AddField("a", "imageSearch");
            form.AddField("username", UserDataHelper.User_Name);
            form.AddField("brandid", UserDataHelper.Brand);
            form.AddBinaryData("image", texture.EncodeToJPG(), "image.jpg", "image/jpeg");
            WWW request = new WWW(GlobalClass.NetworkApi, form);
            UguiWaitingBox.Show("检索中...", request, (WWW result) =>
            {
                UguiWaitingBox.Close();
                onResult(string.IsNullOrEmpty(result.error) ? result.text : "-1*" + result.error);
            });
        }, null);
    }
}
