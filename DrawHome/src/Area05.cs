/*
 * Builds an area from three child objects at the same layer height. Two are border strips of equal
 * width, a blue AreaZJ and a yellow AreaBDX, each spanning the full Width by Height. The third is
 * a white centre inset by one strip width on every side. The integer RWidth drives all three sizes
 * through UpdateRect, which needs the children that Start creates. GetXMLString writes a parent
 * XML element with one child element per part and saves each part's texture as a JPG. The
 * Reduction coroutine reverses this, matching child elements to objects by saved name.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class Area05 : AreaBase
{
    GameObject Center;
    GameObject R0;
    GameObject R1;

    /// <summary>
    /// Strip width as an integer that UpdateRect scales by 0.001, so the default 200 gives strips
    /// 0.2 wide.
    /// </summary>
    int rwidth = 200;
    public int RWidth {
        get {
            return rwidth;
        }
        set {
            // An unchanged value skips the refresh; a change calls UpdateRect, which fails if
            // Start has not yet created the children.
            if (rwidth != value) {
                rwidth = value;
                UpdateRect();
            }
        }
    }

    void Start()
    {
        // Each child's name ends with the Layer at creation time; SetModeNames and Reduction rely
        // on that same name.
        R0 = new GameObject("R0" + Layer.ToString());
        R0.transform.SetParent(this.transform,false);
        R0.transform.localPosition =new Vector3( 0, LayerValue * Layer, 0);
        R0.AddComponent<AreaZJ>().DefaultColor = Color.blue;

        R1 = new GameObject("R1" + Layer.ToString());
        R1.transform.SetParent(this.transform, false);
        R1.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        R1.AddComponent<AreaBDX>().DefaultColor = Color.yellow;
        Center = new GameObject("Center" + Layer.ToString());
        Center.transform.SetParent(this.transform, false);
        Center.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        Center.AddComponent<AreaCenter>().DefaultColor = Color.white;

        UpdateRect();
    }
    public override void SetModeNames()
    {
        // The list is cleared first so repeated calls don't add duplicate names.
        ModeNames.Clear();
        ModeNames.Add("R0" + Layer.ToString());
        ModeNames.Add("R1" + Layer.ToString());
        ModeNames.Add("Center" + Layer.ToString());
    }
    void UpdateRect()
    {
        // Both strips get the same width and the full area size. With rwidth 200 and a 3 by 2
        // area, each strip is 0.2 wide, the centre is 2.6 by 1.6, and MinSize is 0.4 by 0.4, where
        // the centre shrinks to nothing.
        R0.GetComponent<AreaZJ>().Width =RWidth  * 0.001f;
        R0.GetComponent<AreaZJ>().Size = new Vector2(Width, Height);
        R1.GetComponent<AreaBDX>().Width =RWidth* 0.001f;
        R1.GetComponent<AreaBDX>().Size = new Vector2(Width, Height );
        Center.GetComponent<AreaCenter>().Size = new Vector2(Width - (rwidth * 0.002f), Height - (rwidth * 0.002f ));
        MinSize =Vector2.one*rwidth*0.002f;
    }
     public override void DrawMesh()
     {
         UpdateRect();
     }

  
    public override string GetXMLString(string  filepath)
    {
        // Parts are written in this order; each part's texture goes to filepath/<object name>.jpg,
        // and its element's texturename points at that file.
        GameObject[] objects = new GameObject[] { R0, R1, Center };
        // Opens the parent element with the transform to four decimals, the layer, the size to
        // three decimals and rwidth; the closing tag is added after the loop whatever happens to
        // the parts.
        string objctext = "\n<xml modename='" +name + "' position='" + transform.localPosition.ToString("0.0000") + "' rotation='" +
            transform.localRotation.eulerAngles.ToString("0.0000") + "' scale='" + transform.localScale.ToString("0.0000") + "' type='area' layout='" + Layer.ToString() +
            "' width='" + Width.ToString("0.000") + "' height='" + Height.ToString("0.000") + "' rwidth='" + RWidth.ToString() + "'>";
        for (int i = 0; i < objects.Length; i++) {
            GameObject currentObject = objects[i];
            Material currentMaterial = currentObject.GetComponent<MeshRenderer>().material;
            Texture2D texture = (Texture2D)currentMaterial.mainTexture;

            Vector2 tilng = new Vector2(currentMaterial.mainTextureScale.x, currentMaterial.mainTextureScale.y);
            Vector2 offset = new Vector2(currentMaterial.mainTextureOffset.x, currentMaterial.mainTextureOffset.y);
            float angle = currentMaterial.GetFloat("_Angle");

            // If encoding, writing or building this part's element throws, the error is logged,
            // nothing is added for this part, and the loop moves on.
            try {
                byte[] bytes = texture.EncodeToJPG(90);
                if (bytes.Length > 0) {
                    System.IO.File.WriteAllBytes(filepath + "/" + currentObject.name + ".jpg", bytes);
                    objctext += "\n<xml modename='" + currentObject.name + "' texturename='" + currentObject.name + ".jpg' productname='" + texture.name + "' tiling='" + tilng.ToString("0.000") + "' offset='" + offset.ToString("0.000") +
                        "' angle='" + angle.ToString("0.0000") +
                        "' color='" + currentMaterial.color.ToString("0.000") + "' zf='" + currentObject.GetComponent<AreaEntity>().ZF.ToString() + "' zfscale='" + currentObject.GetComponent<AreaEntity>().ZFScale.ToString("0.00") +
                        "' defaultTextureScale='" + currentObject.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") + "' zhuanfeng='" +
                        currentMaterial.GetVector("_ZhuanFeng").ToString("0.000") + "' openzf='" + currentMaterial.GetFloat("_OpenZF") + 
                         "'";
                    // Only the centre gets the single attribute, and Reduction reads it back only
                    // for objects whose name contains Center.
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
        // Waits one frame so that Start has had the chance to create the three children that
        // transform.Find looks up below.
        yield return null;
        transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
        transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
        transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
        Width = float.Parse(node.Attributes["width"].Value);
        Height = float.Parse(node.Attributes["height"].Value);
        Layer = int.Parse(node.Attributes["layout"].Value);
        // Set after Width and Height, so if the strip width differs from the current one, the
        // redraw its setter triggers already uses the restored size.
        RWidth = int.Parse(node.Attributes["rwidth"].Value);
        foreach (XmlNode cnode in nodes) {
            // A child element whose saved name matches no existing child, such as one saved under
            // another layer number, is skipped.
            Transform child = transform.Find(cnode.Attributes["modename"].Value);
            GameObject temp = child != null ? child.gameObject : null;
            if (temp != null) {
                // These values and the single flag are applied before the texture loads, so they
                // stay set even when loading fails.
                temp.GetComponent<AreaEntity>().DefaultTextureScale = GlobalClass.StringToVector2(cnode.Attributes["defaultTextureScale"].Value);
                temp.GetComponent<AreaEntity>().ZFScale = GlobalClass.StringToVector2(cnode.Attributes["zfscale"].Value);
                if (temp.name.Contains("Center")) {
                    temp.GetComponent<AreaCenter>().Single = bool.Parse(cnode.Attributes["single"].Value);
                }
                string texturename = cnode.Attributes["texturename"].Value;
                string texturepath = filepath + "/" + texturename;
                // Suspends until the JPG is read; on error this part's material keeps its current
                // texture and settings, and the loop goes on.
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
                    // ZFController and once to store on the AreaEntity that GetXMLString writes
                    // back out.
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
