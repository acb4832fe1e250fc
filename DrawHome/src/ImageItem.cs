using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

/// <summary>
/// Thumbnail of a net plan item: shown from the user's cache folder, or downloaded and cached.
/// </summary>
public class ImageItem : MonoBehaviour
{
    public string ImagePath;
    public string TempPath;
    void Start()
    {
        StartCoroutine(LoadImage());
    }
    IEnumerator LoadImage()
    {
        string CachePath = TempPath + "/" + GlobalClass.MD5Encrypt(ImagePath) + ".jpg";
        bool IsCached = File.Exists(CachePath);
        WWW LoadTexture = new WWW(IsCached ? "file://" + GlobalClass.EscapeURL(CachePath) : ImagePath);
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            if (!IsCached)
            {
                File.WriteAllBytes(CachePath, LoadTexture.bytes);
            }
            transform.Find("MainPanel/Image").GetComponent<RawImage>().texture = LoadTexture.texture;
        }
    }
}
