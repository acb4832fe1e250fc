using UnityEngine;
using System.Xml;

/// <summary>
/// One textured border line: the object name and its texture, whose name carries the product.
/// </summary>
public class BodaxianData
{
    public string Name;
    public Texture2D LineTexture;

    public BodaxianData(string _name, Texture2D _linetexture)
    {
        Name = _name;
        LineTexture = _linetexture;
    }

    public string GetXMLString(int index)
    {
        return "<xml type='bodaxian' modename='" + Name + "' texturename='bodaxian" + index + ".jpg' productname='" + LineTexture.name + "'/>";
    }

    public static BodaxianData GetBodaxianData(XmlNode node, Texture2D texture)
    {
        string name = node.Attributes["modename"].Value;
        SetLineTexture(ModeStaticClass.ModeClass.GetGameObject(name), texture);
        return new BodaxianData(name, texture);
    }

    /// <summary>
    /// The texture repeats along the line once per texture width in millimetres (length in metres is the object's x scale).
    /// </summary>
    public static void SetLineTexture(GameObject line, Texture2D texture)
    {
        Material material = line.GetComponent<MeshRenderer>().material;
        texture.wrapMode = TextureWrapMode.Repeat;
        material.mainTexture = texture;
        material.mainTextureScale = new Vector2(line.transform.localScale.x * 1000f / texture.width, 1);
    }
}
