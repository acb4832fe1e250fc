using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a share link on the PC: the link text and its QR code for a phone to scan.
/// </summary>
public class PCShare : MonoBehaviour
{
    public static PCShare Init;
    public GameObject Panel;
    public Text UrlText;
    public RawImage QRImage;
    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    public static void Show(string url)
    {
        Init.Panel.SetActive(true);
        Init.UrlText.text = url;
        Init.QRImage.texture = QRTool.CreatQRTextureForString(url);
    }
}
