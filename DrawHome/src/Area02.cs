/*
 * Builds a rectangular area from two nested frame rings and a center fill, each a child object
 * sized from the area's Width and Height and the two integer ring widths. Start creates and draws
 * the children, and after that width changes and DrawMesh rerun UpdateRect. GetXMLString writes
 * the layout and a JPG per child into a folder. The Reduction coroutine restores sizes from that
 * XML before loading each child's texture and material settings.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class Area02 : AreaBase {
	//三个区域的GameObject
	private GameObject R0;
	private GameObject R1;
	private GameObject Center;
	
	//两个区域的宽度
	private int r0width = 100;
	private int r1width = 100;
	//2区域的宽度
	public int R0Width{
		// Only a changed value triggers UpdateRect, which reads the children Start makes, so this
		// must not be set before Start.
		set{
			if(r0width!=value){
				r0width = value;
				UpdateRect();
			}
		}
		get{return r0width;}
	}
	public int R1Width{
		set{if(r1width!=value){
			r1width = value;
			UpdateRect();
		}
		}
		get{return r1width;}
	}
	
	/// <summary>
	/// Children share the height LayerValue*Layer and take Layer as a name suffix, so "Center" on
	/// Layer 1 is "Center1"; Reduction looks them up by these names.
	/// </summary>
	void Start () {
		//初始化化R0
		R0 = new GameObject("R0"+Layer);
		R0.transform.SetParent(transform,false);
		R0.transform.localPosition = new Vector3(0,LayerValue*Layer,0);
		R0.AddComponent<AreaRect>().DefaultColor = Color.blue;
		//初始化化R1
		R1 = new GameObject("R1"+Layer);
		R1.transform.SetParent(transform,false);
		R1.transform.localPosition = new Vector3(0,LayerValue*Layer,0);
		R1.AddComponent<AreaRect>().DefaultColor = Color.yellow;

		//初始中间
		Center = new GameObject("Center"+Layer);
		Center.transform.SetParent(transform,false);
		Center.transform.localPosition = new Vector3(0,LayerValue*Layer,0);
		Center.AddComponent<AreaCenter>().DefaultColor = Color.white;
		
		UpdateRect();
	}
	//设置每个区域的 modename
	public override void SetModeNames(){
		ModeNames.Clear();
		ModeNames.Add("R0"+Layer);
		ModeNames.Add("R1"+Layer);
		ModeNames.Add("Center"+Layer);
	}
	/// <summary>
	/// Each inner piece loses twice the widths outside it, one band per side, with widths scaled by
	/// 0.001. For Width=Height=1 and the defaults 100/100, R0 is 1x1 with a 0.1 band, R1 is 0.8x0.8
	/// with 0.1, Center is 0.6x0.6, and MinSize is 0.4 on each axis.
	/// </summary>
	void UpdateRect(){
		R0.GetComponent<AreaRect>().Width = R0Width * 0.001f;
		R0.GetComponent<AreaRect>().Size = new Vector2(Width,Height);
		
		R1.GetComponent<AreaRect>().Width = R1Width * 0.001f;
		R1.GetComponent<AreaRect>().Size = new Vector2(Width - R0Width*0.002f,Height - R0Width*0.002f);
				
		Center.GetComponent<AreaCenter>().Size = new Vector2(Width - (R0Width + R1Width) * 0.002f ,Height - (R0Width + R1Width) *0.002f);
		MinSize = Vector2.one* (r0width + r1width)*0.002f;
	}
	
	public override void DrawMesh(){
		UpdateRect();
	}
	
	public override string GetXMLString(string filepath)
	{
		GameObject[] temps = {
								R0,
								R1,
								Center
							};
		// The root element holds the transform, size, layer and both ring widths; child elements
		// are appended in the loop and the root is closed after it.
		string xml = @"
<xml modename='" + name + @"' position='" + transform.localPosition.ToString("0.0000") + @"' rotation='" + transform.localRotation.eulerAngles.ToString("0.0000") + @"' scale='" + transform.localScale.ToString("0.0000") + @"' type='area' layout='" +  Layer + @"' width='" + Width.ToString("0.000") + @"' height='" + Height.ToString("0.000") + @"' r0width='" + R0Width + @"' r1width='" + R1Width + @"'>";
		for (int i = 0;i < temps.Length;i++)
		{
			GameObject chilren = temps[i];
			Material material = chilren.GetComponent<MeshRenderer>().material;
			Texture2D texture = (Texture2D)chilren.GetComponent<MeshRenderer>().material.mainTexture;
			Vector2 scale = new Vector2(chilren.GetComponent<MeshRenderer>().material.mainTextureScale.x,chilren.GetComponent<MeshRenderer>().material.mainTextureScale.y);
			Vector2 texturePos = new Vector2(chilren.GetComponent<MeshRenderer>().material.mainTextureOffset.x,chilren.GetComponent<MeshRenderer>().material.mainTextureOffset.y);
			float angle = chilren.GetComponent<MeshRenderer>().material.GetFloat("_Angle");
			try{
				// Writes "<child name>.jpg" at quality 90. If anything here throws, the message is
				// logged and the child is left out of the XML, as it is when the encoding is
				// empty.
				byte[] bits = texture.EncodeToJPG(90);
				if(bits.Length > 0)
				{
					File.WriteAllBytes (filepath + "/" + chilren.name + ".jpg", bits);
					xml += @"
<xml modename='" + chilren.name + @"' texturename='" + chilren.name + @".jpg' productname='" + texture.name + @"' tiling='" + scale.ToString("0.000") + @"' offset='" + texturePos.ToString("0.000") + @"' angle='" + angle.ToString("0.0000")  + @"' color='" + material.color.ToString("0.000") + @"' zf='" + chilren.GetComponent<AreaEntity>().ZF.ToString() + @"' zfscale='" + chilren.GetComponent<AreaEntity>().ZFScale.ToString("0.00") + @"' defaultTextureScale='" + chilren.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") + @"' zhuanfeng='" + material.GetVector("_ZhuanFeng").ToString("0.000") + @"' openzf='" + material.GetFloat("_OpenZF") + @"'";
				// Only Center adds the single attribute, read from its AreaCenter.
				if(chilren.name.Contains("Center")){
					AreaCenter center = chilren.GetComponent<AreaCenter>();
					xml = xml + " single='" + center.Single.ToString() + @"'/>";
				}else
					xml += @"/>";
				}
			}catch(Exception e){
				Debug.Log(e.Message);
			}
		}
		xml += @"</xml>";
		return xml;
	}
	
	public override IEnumerator Reduction(XmlNode node,string filepath){
		XmlNodeList nodes = node.ChildNodes;
		// One frame passes before the attributes are applied, and the width setters below redraw
		// through Start's children.
		yield return null;
		transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
		transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
		transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
		Width = float.Parse(node.Attributes["width"].Value);
		Height = float.Parse(node.Attributes["height"].Value);
		// Child names were fixed in Start, so reading a different layer here does not rename them;
		// the saved modename values must match the existing names.
		Layer = int.Parse(node.Attributes["layout"].Value);
		R0Width = int.Parse(node.Attributes["r0width"].Value);
		R1Width = int.Parse(node.Attributes["r1width"].Value);
		
		foreach(XmlNode cnode in nodes){
			// Unmatched modenames are skipped; all attributes read in this loop must exist on the
			// node.
			Transform child = transform.Find(cnode.Attributes["modename"].Value);
			GameObject temp = child != null ? child.gameObject : null;
			
			if(temp != null){
				temp.GetComponent<AreaEntity>().DefaultTextureScale = GlobalClass.StringToVector2(cnode.Attributes["defaultTextureScale"].Value);
				temp.GetComponent<AreaEntity>().ZFScale = GlobalClass.StringToVector2(cnode.Attributes["zfscale"].Value);
				
				if(temp.name.Contains("Center")){
					temp.GetComponent<AreaCenter>().Single = bool.Parse(cnode.Attributes["single"].Value);
				}
				string texturename = cnode.Attributes["texturename"].Value;
				string texturepath = filepath + "/" + texturename;
				WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(texturepath));
				// The coroutine resumes when the file load ends. Only an error-free load changes
				// the material, while the scales and single flag above are set either way.
				yield return LoadTexture;
				if(string.IsNullOrEmpty(LoadTexture.error)){
					Material material = temp.GetComponent<MeshRenderer>().material;
					material.mainTexture = ImageTool.ApplyTextureOfMips(LoadTexture.texture);
					material.mainTexture.name = cnode.Attributes["productname"].Value;
					material.mainTextureOffset = GlobalClass.StringToVector2(cnode.Attributes["offset"].Value);
					material.mainTextureScale = GlobalClass.StringToVector2(cnode.Attributes["tiling"].Value);
					material.color = GlobalClass.StringToColor(cnode.Attributes["color"].Value);
					material.SetFloat("_Angle",float.Parse(cnode.Attributes["angle"].Value));
					material.SetVector("_ZhuanFeng",GlobalClass.StringToVector4(cnode.Attributes["zhuanfeng"].Value));
					ZFController.Init.SetZhuanFeng(material,ZhuanFeng.StringToZhuanFeng(cnode.Attributes["zf"].Value));
					temp.GetComponent<AreaEntity>().ZF = ZhuanFeng.StringToZhuanFeng(cnode.Attributes["zf"].Value);
					material.SetFloat("_OpenZF",float.Parse(cnode.Attributes["openzf"].Value));
				}
			}
		}
	}
}
