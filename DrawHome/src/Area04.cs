/*
 * Builds the simplest area, a single white centre child that fills the whole Width by Height with
 * no border. Start must create that child before UpdateRect, GetXMLString or Reduction use it.
 * GetXMLString writes the centre's texture to a JPG and returns one flat XML element holding both
 * the area's and the texture's settings. The Reduction coroutine reads that element back and
 * reloads the texture.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class Area04 : AreaBase
{

    GameObject Center;

    /// <summary>
    /// Returns null until Start has run.
    /// </summary>
    public GameObject GetCenterObject()
    {
        return Center;
    }
    void Start()
    {
        Center = new GameObject("Center" + Layer.ToString());
        Center.transform.SetParent(this.transform, false);
        Center.AddComponent<AreaCenter>().DefaultColor = Color.white;
        // Placed at height LayerValue * Layer, the same offset the other area types give their
        // parts.
        Center.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);

        UpdateRect();
    }


    public override void SetModeNames()
    {
        ModeNames.Clear();
        ModeNames.Add("Center" + Layer.ToString());
    }
    void UpdateRect()
    {
        Center.GetComponent<AreaCenter>().Size = new Vector2(Width, Height);
        // MinSize is fixed at 0.1 by 0.1 (50 * 0.002), since there is no border to leave room for.
        MinSize = Vector2.one * 50 * 0.002f;
    }
    public override void DrawMesh()
    {
        UpdateRect();
    }


    public override string GetXMLString(string filepath)
    {
        // Stays empty when encoding, writing or building the element throws, so the caller then
        // gets an empty string instead of an element.
        string objctext = string.Empty;
        GameObject currentObject = Center;
        AreaCenter areaCenter = Center.GetComponent<AreaCenter>();
        Material currentMaterial = currentObject.GetComponent<MeshRenderer>().material;
        Texture2D texture = (Texture2D)currentMaterial.mainTexture;
        Vector2 tilng = new Vector2(currentMaterial.mainTextureScale.x, currentMaterial.mainTextureScale.y);
        Vector2 offset = new Vector2(currentMaterial.mainTextureOffset.x, currentMaterial.mainTextureOffset.y);
        float angle = currentMaterial.GetFloat("_Angle");
        try {
            byte[] bytes = texture.EncodeToJPG(90);
            if (bytes.Length > 0) {
                System.IO.File.WriteAllBytes(filepath + "/" + currentObject.name + ".jpg", bytes);
                // One self-closing element carries the transform, the size and layer, and the
                // centre's texture, tint and AreaEntity values, with no child elements.
                objctext += "\n<xml modename='" + name + "' position='" + transform.localPosition.ToString("0.0000") + "' rotation='" +
                    transform.localRotation.eulerAngles.ToString("0.0000") + "' scale='" + transform.localScale.ToString("0.000") + "' type='area' texturename='" + currentObject.name + ".jpg' productname='" + texture.name + "' tiling='" + tilng.ToString("0.000") + "' offset='" + offset.ToString("0.000") +
                    "' angle='" + angle.ToString("0.000") +
                    "' color='" + currentMaterial.color.ToString("0.000") + "' zf='" + currentObject.GetComponent<AreaEntity>().ZF.ToString() + "' zhuanfeng='" + currentMaterial.GetVector("_ZhuanFeng").ToString("0.000") + "' openzf='" + currentMaterial.GetFloat("_OpenZF") +
                    "' width='" + Width.ToString("0.000") + "' height='" + Height.ToString("0.000") + "' layout='" + Layer.ToString() + "' single='" + areaCenter.Single.ToString() + "' zfscale='" + currentObject.GetComponent<AreaEntity>().ZFScale.ToString("0.00") +
                    "' defaultTextureScale='" + currentObject.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") + "'/>";
            }
        }
        catch (System.Exception e) {
            Debug.Log(e.Message);
        }
        return objctext;
    }
    public override IEnumerator Reduction(XmlNode node, string filepath)
    {

        // Waits one frame so that Start has had the chance to create Center, which is used
        // directly below and is null before then.
        yield return null;

        transform.localPosition =GlobalClass.StringToVector3( node.Attributes["position"].Value);
        transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
        transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
        // Every attribute is read from this node itself, matching the flat element that
        // GetXMLString writes.
        string texturename = node.Attributes["texturename"].Value;
        string texturepath = filepath + "/" + texturename;
        Width = float.Parse(node.Attributes["width"].Value);
        Height = float.Parse(node.Attributes["height"].Value);
        Layer =int.Parse( node.Attributes["layout"].Value);
        // These values and the single flag are applied before the texture loads, so they stay set
        // even when loading fails.
        Center.GetComponent<AreaEntity>().DefaultTextureScale = GlobalClass.StringToVector2(node.Attributes["defaultTextureScale"].Value);
        Center.GetComponent<AreaEntity>().ZFScale = GlobalClass.StringToVector2(node.Attributes["zfscale"].Value);
        Center.GetComponent<AreaCenter>().Single = bool.Parse(node.Attributes["single"].Value);
        // Suspends until the JPG is read; on error the material keeps its current texture, tint
        // and settings.
        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(texturepath));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error)) {
            Material material = Center.GetComponent<MeshRenderer>().material;
            material.mainTexture = LoadTexture.texture.ApplyTextureOfMips();
            material.mainTexture.name = node.Attributes["productname"].Value;
            material.mainTextureOffset = GlobalClass.StringToVector2(node.Attributes["offset"].Value);
            material.mainTextureScale = GlobalClass.StringToVector2(node.Attributes["tiling"].Value);
            material.color = GlobalClass.StringToColor(node.Attributes["color"].Value);
            material.SetFloat("_Angle", float.Parse(node.Attributes["angle"].Value));

            material.SetVector("_ZhuanFeng", GlobalClass.StringToVector4(node.Attributes["zhuanfeng"].Value));

            // The zf text is parsed twice: once to configure the material through ZFController and
            // once to store on the AreaEntity that GetXMLString writes back out.
            ZFController.Init.SetZhuanFeng(material, ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value));
            Center.GetComponent<AreaEntity>().ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);

            // Written last, so the saved value holds even if SetZhuanFeng above changes _OpenZF.
            material.SetFloat("_OpenZF", float.Parse(node.Attributes["openzf"].Value));
        }
    }
}
