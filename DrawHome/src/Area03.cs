/*
 * Builds a rectangular area from two child objects at the same layer height. One is a blue border
 * strip and the other is a white centre, inset by that strip on every side. Their sizes follow
 * Width, Height and an integer border width. Start creates both children and must run before
 * anything resizes them. GetXMLString saves the area as a parent XML element with one child
 * element per part and writes each part's texture to a JPG. The Reduction coroutine reads that
 * layout back, matching child elements to objects by their saved names.
 */
using UnityEngine;
using System.Collections;
using System.Xml;


public class Area03 : AreaBase
{
    GameObject R0;
    GameObject Center;

    /// <summary>
    /// Border width as an integer that UpdateRect scales by 0.001, so the default 100 gives a strip
    /// 0.1 wide.
    /// </summary>
    int r0width = 100;
    public int R0Width
    {
        get
        {
            return r0width;
        }
        set
        {
            // An unchanged value skips the refresh; a change calls UpdateRect, which needs the
            // children that Start creates.
            if (r0width != value)
            {
                r0width = value;
                UpdateRect();
            }
        }
    }

    void Start()
    {
        R0 = new GameObject("R0" + Layer.ToString());
        R0.transform.SetParent(this.transform, false);
        R0.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        R0.AddComponent<AreaRect>().DefaultColor = Color.blue;

        Center = new GameObject("Center" + Layer.ToString());
        Center.transform.SetParent(this.transform, false);
        Center.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        Center.AddComponent<AreaCenter>().DefaultColor = Color.white;

        UpdateRect();
    }
    public override void SetModeNames()
    {
        ModeNames.Clear();
        ModeNames.Add("R0" + Layer.ToString());
        ModeNames.Add("Center" + Layer.ToString());
    }
    void UpdateRect()
    {
        // The strip spans the full Width by Height and the centre loses one strip width on each
        // side. With r0width 100 and a 2 by 1 area, the strip is 0.1 wide and the centre is 1.8 by
        // 0.8.
        R0.GetComponent<AreaRect>().Width = r0width * 0.001f;
        R0.GetComponent<AreaRect>().Size = new Vector2(Width, Height);
        Center.GetComponent<AreaCenter>().Size = new Vector2(Width - (r0width * 0.002f), Height - (r0width * 0.002f));
        // MinSize is two strip widths, 0.2 by 0.2 for the default, the size at which the centre
        // shrinks to nothing.
        MinSize = Vector2.one * r0width * 0.002f;
    }
    public override void DrawMesh()
    {
        UpdateRect();
    }


    public override string GetXMLString(string filepath)
    {
        GameObject[] objects = new GameObject[] { R0, Center };
        // Opens the parent element with the transform to four decimals, the layer, the size to
        // three decimals and r0width; the closing tag is added after the loop whatever happens to
        // the parts.
        string objctext = "\n<xml modename='" + name + "' position='" + transform.localPosition.ToString("0.0000") + "' rotation='" +
            transform.localRotation.eulerAngles.ToString("0.0000") + "' scale='" + transform.localScale.ToString("0.0000") + "' type='area' layout='" + Layer.ToString() +
            "' width='" + Width.ToString("0.000") + "' height='" + Height.ToString("0.000") + "' r0width='" + R0Width.ToString() + "'>";
        for (int i = 0; i < objects.Length; i++) {
            GameObject currentObject = objects[i];
            Material currentMaterial = currentObject.GetComponent<MeshRenderer>().material;
            Texture2D texture = (Texture2D)currentMaterial.mainTexture;
            Vector2 tilng = new Vector2(currentMaterial.mainTextureScale.x, currentMaterial.mainTextureScale.y);
            Vector2 offset = new Vector2(currentMaterial.mainTextureOffset.x, currentMaterial.mainTextureOffset.y);
            float angle = currentMaterial.GetFloat("_Angle");
            // If encoding, writing or building this part's element throws, the error is logged,
            // nothing is added for this part, and the loop goes on to the next one.
            try {
                byte[] bytes = texture.EncodeToJPG(90);
                if (bytes.Length > 0) {
                    System.IO.File.WriteAllBytes(filepath + "/" + currentObject.name + ".jpg", bytes);
                    objctext += "\n<xml modename='" + currentObject.name + "' texturename='" + currentObject.name + ".jpg' productname='" + texture.name + "' tiling='" + tilng.ToString("0.000") + "' offset='" + offset.ToString("0.000") +
                        "' angle='" + angle.ToString("0.0000") +
                        "' color='" + currentMaterial.color.ToString("0.000") + "' zf='" + currentObject.GetComponent<AreaEntity>().ZF.ToString() + "' zfscale='" + currentObject.GetComponent<AreaEntity>().ZFScale.ToString("0.00") +
                        "' defaultTextureScale='" + currentObject.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") +
                        "' zhuanfeng='" + currentMaterial.GetVector("_ZhuanFeng").ToString("0.000") + "' openzf='" + currentMaterial.GetFloat("_OpenZF") + 
                         "'";
                    if (currentObject.name.Contains("Center")) {
                        AreaCenter areaCenter = currentObject.GetComponent<AreaCenter>();
                        objctext += " single='" + areaCenter.Single.ToString() + "'/>";
                    }
                    else {
                        objctext += "/>";
                    }
                }
            }
            catch (System.Exception e) {
                Debug.Log(e.Message);
            }
        }
        objctext += "</xml>";
        return objctext;
    }
    public override IEnumerator Reduction(XmlNode node, string filepath)
    {
        XmlNodeList nodes = node.ChildNodes;
        // Waits one frame before touching the children, giving Start the chance to create R0 and
        // Center, which transform.Find looks up below.
        yield return null;
        transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
        transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
        transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
        Width = float.Parse(node.Attributes["width"].Value);
        Height = float.Parse(node.Attributes["height"].Value);
        Layer = int.Parse(node.Attributes["layout"].Value);
        // Set after Width and Height, so if the border width differs from the current one, the
        // redraw its setter triggers already uses the restored size.
        R0Width = int.Parse(node.Attributes["r0width"].Value);

        foreach (XmlNode cnode in nodes) {
            // A child element whose saved name matches no existing child, such as one saved under
            // another layer number, is skipped.
            Transform child = transform.Find(cnode.Attributes["modename"].Value);
            GameObject temp = child != null ? child.gameObject : null;
            if (temp != null) {
                temp.GetComponent<AreaEntity>().DefaultTextureScale = GlobalClass.StringToVector2(cnode.Attributes["defaultTextureScale"].Value);
                temp.GetComponent<AreaEntity>().ZFScale = GlobalClass.StringToVector2(cnode.Attributes["zfscale"].Value);
                if (temp.name.Contains("Center")) {
                    temp.GetComponent<AreaCenter>().Single = bool.Parse(cnode.Attributes["single"].Value);
                }
                string texturename = cnode.Attributes["texturename"].Value;
                string texturepath = filepath + "/" + texturename;
                // Loads the saved JPG through a file URL and suspends until it finishes; on error
                // the material keeps its current texture and settings.
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(texturepath));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error)) {
                    Material material = temp.GetComponent<MeshRenderer>().material;
                    material.mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                    material.mainTexture.name = cnode.Attributes["productname"].Value;
                    material.mainTextureOffset = GlobalClass.StringToVector2(cnode.Attributes["offset"].Value);
                    material.mainTextureScale = GlobalClass.StringToVector2(cnode.Attributes["tiling"].Value);
                    material.color = GlobalClass.StringToColor(cnode.Attributes["color"].Value);
                    material.SetFloat("_Angle", float.Parse(cnode.Attributes["angle"].Value));

                    material.SetVector("_ZhuanFeng", GlobalClass.StringToVector4(cnode.Attributes["zhuanfeng"].Value));
                    // The zf text is parsed twice: once to configure the material through
                    // ZFController and once to store on the AreaEntity that GetXMLString reads.
                    ZFController.Init.SetZhuanFeng(material, ZhuanFeng.StringToZhuanFeng(cnode.Attributes["zf"].Value));
                    temp.GetComponent<AreaEntity>().ZF = ZhuanFeng.StringToZhuanFeng(cnode.Attributes["zf"].Value);

                    // Written last, so the saved value holds even if SetZhuanFeng above changes
                    // _OpenZF.
                    material.SetFloat("_OpenZF", float.Parse(cnode.Attributes["openzf"].Value));
                }
            }
        }
    }

}
