/*
 * Builds a rectangular area out of three nested frame rings and a center fill, each a child
 * object, and keeps their sizes in step with the area's Width and Height and the three integer
 * ring widths. Start creates the children and draws them once. After that, any change to a ring
 * width, or a call to DrawMesh, reruns UpdateRect. GetXMLString saves the layout plus one JPG
 * texture per child into a folder. The Reduction coroutine reads that XML back, restoring sizes
 * first and then loading each child's texture and material settings.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class Area01 : AreaBase {
	//三个区域的GameObject
	private GameObject R0;
	private GameObject R1;
	private GameObject R2;
	private GameObject Center;
	
	//三个区域的宽度
	private int r0width = 50;
	private int r1width = 100;
	private int r2width = 50;
	//3区域的宽度
	public int R0Width{
		// Redraws only on a real change; the redraw reads the children that Start creates, so this
		// setter must not run before Start.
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
	public int R2Width{
		set{if(r2width!=value){
			r2width = value;
			UpdateRect();
		}
		}
		get{return r2width;}
	}
	
	/// <summary>
	/// All children sit at the same height, LayerValue*Layer, and are named with Layer appended, so
	/// "R0" on Layer 2 becomes "R02"; Reduction later finds children by these names.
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
		//初始化化R2
		R2 = new GameObject("R2"+Layer);
		R2.transform.SetParent(transform,false);
		R2.transform.localPosition = new Vector3(0,LayerValue*Layer,0);
		R2.AddComponent<AreaRect>().DefaultColor = Color.red;
		//初始中间
		Center = new GameObject("Center"+Layer);
		Center.transform.SetParent(transform,false);
		Center.transform.localPosition = new Vector3(0,LayerValue*Layer,0);
		Center.AddComponent<AreaCenter>().DefaultColor = Color.white;
		
		UpdateRect();
	}
	//设置每个区域的 modename
	public override void SetModeNames(){
		// Cleared first so that repeated calls leave exactly the four names, in the order the
		// children are created.
		ModeNames.Clear();
		ModeNames.Add("R0"+Layer);
		ModeNames.Add("R1"+Layer);
		ModeNames.Add("R2"+Layer);
		ModeNames.Add("Center"+Layer);
	}
	/// <summary>
	/// Each ring is drawn as a frame whose outer size shrinks by twice the widths of every ring
	/// outside it, one band per side, with integer widths scaled by 0.001. With Width=Height=2 and
	/// widths 50/100/50, R0 is 2x2 with a 0.05 band, R1 is 1.9x1.9 with 0.1, R2 is 1.7x1.7 with
	/// 0.05, and Center is 1.6x1.6.
	/// </summary>
	void UpdateRect(){
		R0.GetComponent<AreaRect>().Width = R0Width * 0.001f;
		R0.GetComponent<AreaRect>().Size = new Vector2(Width,Height);
		
		R1.GetComponent<AreaRect>().Width = R1Width * 0.001f;
		R1.GetComponent<AreaRect>().Size = new Vector2(Width - R0Width*0.002f,Height - R0Width*0.002f);
		
		R2.GetComponent<AreaRect>().Width = R2Width * 0.001f;
		R2.GetComponent<AreaRect>().Size = new Vector2(Width - (R0Width + R1Width) * 0.002f ,Height - (R0Width + R1Width) *0.002f);
		
		Center.GetComponent<AreaCenter>().Size = new Vector2(Width - (R0Width + R1Width + R2Width) * 0.002f,Height- (R0Width + R1Width+ R2Width)*0.002f);
		// Both sides of all three bands on each axis, 0.4 for the default widths, which is the
		// size at which Center shrinks to nothing.
		MinSize = Vector2.one* (r0width + r1width + r2width)*0.002f;
	}
	
	public override void DrawMesh(){
		UpdateRect();
	}
	
	public override string GetXMLString(string filepath)
	{
		GameObject[] temps = {  R0,
								R1,
								R2,
								Center
							};
		// The root element carries the transform, size, layer and the three ring widths; child
		// elements are appended in the loop and the root is closed after it.
		string xml = @"
<xml modename='" + name + @"' position='" + transform.localPosition.ToString("0.0000") + @"' rotation='" + transform.localRotation.eulerAngles.ToString("0.0000") + @"' scale='" + transform.localScale.ToString("0.0000") + @"' type='area' layout='" +  Layer + @"' width='" + Width.ToString("0.000") + @"' height='" + Height.ToString("0.000") + @"' r0width='" + R0Width + @"' r1width='" + R1Width + @"' r2width='" + R2Width + @"'>";
		for (int i = 0;i < temps.Length;i++)
		{
			GameObject chilren = temps[i];
			Material material = chilren.GetComponent<MeshRenderer>().material;
			Texture2D texture = (Texture2D)chilren.GetComponent<MeshRenderer>().material.mainTexture;
			Vector2 scale = new Vector2(chilren.GetComponent<MeshRenderer>().material.mainTextureScale.x,chilren.GetComponent<MeshRenderer>().material.mainTextureScale.y);
			Vector2 texturePos = new Vector2(chilren.GetComponent<MeshRenderer>().material.mainTextureOffset.x,chilren.GetComponent<MeshRenderer>().material.mainTextureOffset.y);
			float angle = chilren.GetComponent<MeshRenderer>().material.GetFloat("_Angle");
			try{
				// Each child's texture is saved as "<child name>.jpg" in filepath at quality 90.
				// An exception anywhere in this block, such as a null texture, is only logged and
				// that child gets no element; an empty encoding likewise adds nothing.
				byte[] bits = texture.EncodeToJPG(90);
				if(bits.Length > 0)
				{
					File.WriteAllBytes (filepath + "/" + chilren.name + ".jpg", bits);
					xml += @"
<xml modename='" + chilren.name + @"' texturename='" + chilren.name + @".jpg' productname='" + texture.name + @"' tiling='" + scale.ToString("0.000") + @"' offset='" + texturePos.ToString("0.000") + @"' angle='" + angle.ToString("0.0000")  + @"' color='" + material.color.ToString("0.000") + @"' zf='" + chilren.GetComponent<AreaEntity>().ZF.ToString() + @"' zfscale='" + chilren.GetComponent<AreaEntity>().ZFScale.ToString("0.00") + @"' defaultTextureScale='" + chilren.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") + @"' zhuanfeng='" + material.GetVector("_ZhuanFeng").ToString("0.000") + @"' openzf='" + material.GetFloat("_OpenZF") + @"'";
				// Only the Center child carries an AreaCenter, so only it adds the single
				// attribute.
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
		// Waits one frame before touching anything; the width setters below redraw through the
		// children that Start creates.
		yield return null;
		transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
		transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
		transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
		Width = float.Parse(node.Attributes["width"].Value);
		Height = float.Parse(node.Attributes["height"].Value);
		// Children keep the names they got in Start, so the modename attributes only match if the
		// area was created with this same layer.
		Layer = int.Parse(node.Attributes["layout"].Value);
		R0Width = int.Parse(node.Attributes["r0width"].Value);
		R1Width = int.Parse(node.Attributes["r1width"].Value);
		R2Width = int.Parse(node.Attributes["r2width"].Value);
		
		foreach(XmlNode cnode in nodes){
			// Child elements whose modename matches no child are skipped; every attribute read
			// below must be present on the node.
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
				// Suspends the coroutine until the file load ends. On an error the material is
				// left as it is, though the scales and single flag set above still apply.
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
