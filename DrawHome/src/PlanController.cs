/*
 * Saves the current tiling design to a folder and rebuilds the scene from such a folder.
 * SavePlan_Click needs IsUseProduct to find at least one real product name. SavePlan then hides
 * the UI, takes a screenshot and calls CreatPlanXml, which writes paving.xml, plan.xml and one
 * image per textured part; it then records the plan locally and asks the server for an order code.
 * Start, RestorePlan or RestoreNetPlan run the LoadPlan coroutine, which reads plan.xml and
 * dispatches on its version element. Both directions work on shared singletons: the House-layer
 * objects beside ModeStaticClass.ModeClass, PinhuaList, BodaxianList and AreaController's Areas.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine.UI;
using DrawHome;

/// <summary>
/// Holds the save and load logic on one scene component. Awake exposes the first live instance
/// through UserPlan, and Start performs at most one restore, chosen from static fields that must be
/// set before Start runs.
/// </summary>
public class PlanController : MonoBehaviour
{
    /// <summary>
    /// Read only in Start, together with LoadPlanName, to pick a restore from the local plan
    /// folder. LoadPlan sets it back to false when it reaches its end, whether the XML loaded or
    /// not.
    /// </summary>
    public static bool IsLoadPlan = false;
    /// <summary>
    /// SavePlan calls SetActive on this without a null check, so it must be assigned before a save
    /// starts.
    /// </summary>
    public GameObject WindowsUI;
    /// <summary>
    /// Folder name, not a full path: RestorePlan prefixes it with GlobalClass.GetUserPlan_Path().
    /// LoadPlan clears it to empty at its end.
    /// </summary>
    public static string LoadPlanName;
    /// <summary>
    /// Full directory path, used by Start only when the local-plan condition fails. LoadPlan
    /// empties it as its first step, so a later Start on a new instance will not load the same
    /// folder again.
    /// </summary>
    public static string LoadNetPlanPath;
    /// <summary>
    /// Static handle to the active instance. It survives scene changes as a reference, which is why
    /// Awake re-checks it.
    /// </summary>
    public static PlanController UserPlan;
    /// <summary>
    /// Unity's == null also reports a destroyed object as null. When the previous owner has been
    /// destroyed, the next instance to Awake takes over UserPlan; while the owner is alive, extra
    /// instances leave it unchanged.
    /// </summary>
    private void Awake()
    {
        if (UserPlan == null)
        {
            UserPlan = this;
        }
    }
    /// <summary>
    /// The local restore wins. When IsLoadPlan is true and LoadPlanName is not empty,
    /// LoadNetPlanPath is ignored here and is cleared by LoadPlan anyway. When IsLoadPlan is true
    /// but the name is empty, control falls through to the network-path check.
    /// </summary>
    private void Start()
    {
        if(IsLoadPlan && !String.IsNullOrEmpty(LoadPlanName))
        {
            RestorePlan(LoadPlanName);
        }
        else if(!String.IsNullOrEmpty(LoadNetPlanPath))
        {
            RestoreNetPlan(LoadNetPlanPath);
        }
    }
    /// <summary>
    /// 根绝路径创建方案
    /// </summary>
    /// <param name="Dirpath"></param>
    public void CreatPlanXml(string Dirpath, bool CreatPavXML = true)
    {
        // Every output file goes straight into Dirpath. File.WriteAllBytes and File.WriteAllText
        // do not create directories, so the folder must already exist; SavePlan creates it before
        // calling this.
        string XmlPath = Dirpath + "/plan.xml";
        // paving.xml is written first, and only when CreatPavXML is true (the default). A false
        // argument rewrites plan.xml and the images and leaves paving.xml alone.
        if (CreatPavXML)
        {
            CreatMaterialDetailed(Dirpath);
        }
        // The literal word content is a placeholder that is swapped for the collected elements at
        // the end. scenenumber must stay the first child of note, because LoadPlan reads psbparent
        // from child index 0. String.Replace swaps every occurrence, including any inside the
        // scene name or the psbparent value.
        string XmlStr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><scenenumber psbparent='" + PSBLoadProduct.ParentName + "'>" + GlobalClass.OpenSceneName + "</scenenumber>content</note>";
        string XmlStr2 = string.Empty;
        // The version element must be the second child of note: LoadPlan checks exactly
        // pavnodes[1] for "4.0" or "7.0". The value written here selects the 7.0 restore branch.
        XmlStr2 += "\n<version content='7.0'/>";
        // The reject element carries reflection depths and the shadow flag. The bool is written
        // through its ToString as "True" or "False", which bool.Parse in LoadPlan accepts. The
        // floats are read back with float.Parse.
        XmlStr2 += "\n<xml type='reject' floorReflection='" + RejectController.Init.FloorReflectionDepth + "' wallReflection='" + RejectController.Init.WallReflectionDepth + "' isEnableShadow='" + RejectController.Init.IsEnableShadow + "' />";
        // House tiles are looked up as siblings of ModeStaticClass.ModeClass, under the same
        // parent that LoadPlan later uses to attach restored areas.
        Transform ObjectParentTransform = ModeStaticClass.ModeClass.transform.parent;
        // GetChild visits only direct children, active or inactive. Deeper descendants are not
        // saved here, while CreatPavingString walks every active descendant through
        // GetComponentsInChildren.
        for (int j = 0; j < ObjectParentTransform.childCount; j++)
        {
            GameObject ObjectItem = ObjectParentTransform.GetChild(j).gameObject;
            // Each House-layer child is expected to have a MeshRenderer with a Texture2D main
            // texture. These lookups sit outside the try block, so a missing renderer or a failed
            // cast ends the save with an exception. A null texture only fails inside EncodeToJPG,
            // where it is caught and that object is skipped.
            if (ObjectItem.layer == LayerMask.NameToLayer("House"))
            {
                // Reading renderer.material gives this renderer its own material instance, so the
                // values read below are this object's current ones.
                Material ObjectMaterial = ObjectItem.GetComponent<MeshRenderer>().material;
                Texture2D TextureJpg = (Texture2D)ObjectMaterial.mainTexture;
                // Tiling and offset are written with three decimals. For example, a scale of (1.5,
                // 2) becomes '(1.500, 2.000)', and the 7.0 restore branch passes that text to
                // GlobalClass.StringToVector2.
                Vector2 Tiling = new Vector2(ObjectMaterial.mainTextureScale.x, ObjectMaterial.mainTextureScale.y);
                Vector2 Offset = new Vector2(ObjectMaterial.mainTextureOffset.x, ObjectMaterial.mainTextureOffset.y);
                // These three shader properties are restored by the zhuan case of LoadPlan through
                // SetFloat and SetVector with the same property names.
                float Angle = ObjectMaterial.GetFloat("_Angle");
                float OpenZF = ObjectMaterial.GetFloat("_OpenZF");
                Vector4 ZhuanFengTilling = ObjectMaterial.GetVector("_ZhuanFeng");
                // The grout setting is taken first from HaveZhuanFeng, keyed by object name, and
                // otherwise from the AreaEntity of an object tagged "area". Every other object
                // gets an empty zf attribute, and LoadPlan still passes it to
                // ZhuanFeng.StringToZhuanFeng.
                string ZFString = string.Empty;
                if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(ObjectItem.name))
                {
                    ZhuanFeng Temp = ModeStaticClass.ModeClass.HaveZhuanFeng[ObjectItem.name];
                    ZFString = Temp.ToString();
                }
                else if (ObjectItem.tag == "area")
                {
                    ZFString = ObjectItem.GetComponent<AreaEntity>().ZF.ToString();
                }
                byte[] Jpeg;
                try
                {
                    Jpeg = TextureJpg.EncodeToJPG();
                    // An empty byte array leaves this object out of plan.xml without any log
                    // entry, the same visible outcome as a caught exception.
                    if (Jpeg.Length > 0)
                    {
                        // The image is named after the object. Two House children with the same
                        // name share one file, and the later one overwrites the earlier one's
                        // pixels while both XML entries point to it.
                        File.WriteAllBytes(Dirpath + "/" + ObjectItem.name + ".jpg", Jpeg);
                        // The attribute names openzf, zhuanfeng and zf are the ones the 7.0
                        // restore branch reads. The 4.0 branch expects zftiling, zfindex and
                        // zfcolorindex instead. The texture file name and the product name are
                        // stored separately because LoadPlan renames the loaded texture back to
                        // productname.
                        XmlStr2 += "\n<xml modename='" + ObjectItem.name + "' type='zhuan' texturename='" + ObjectItem.name + ".jpg" + "' productname='" + TextureJpg.name + "' tiling='" + Tiling.ToString("0.000") + "' offset='" + Offset.ToString("0.000") + "' angle='" + Angle.ToString("0.000") + "' openzf='" + OpenZF + "' zhuanfeng='" + ZhuanFengTilling.ToString("0.000") + "' zf='" + ZFString + "'/>";
                    }
                }
                catch (Exception e)
                {
                    // The failure is only logged: the loop continues and plan.xml is still
                    // written, just without this object.
                    Debug.Log(e.Message);
                }
            }
        }
        // Pinhua export picks its branch by the object's name prefix. CreatPavingString and
        // IsUseProduct pick theirs by PinhuaTypeObject.Type, so the two must agree for the saved
        // files and the paving list to match.
        for (int j = 0; j < PinhuaController.UserController.PinhuaList.Count; j++)
        {
            PinhuaData PinhuaItem = PinhuaController.UserController.PinhuaList[j];
            GameObject PinhuaObject = PinhuaItem.PinhuaObject;
            // Names are expected to look like prefix*suffix. For example, "ph01*3" gives NameFirst
            // "ph01" and NameSecond "3". A name without '*' gives a one-element array, and text[1]
            // throws outside any try block, so the save stops before plan.xml is written.
            string[] text = PinhuaObject.name.Split('*');
            string NameFirst = text[0];
            string NameSecond = text[1];
            switch (NameFirst)
            {
                case "ph01":
                    // The ph01 prefix requires a PinhuaChildPosition component, and its Zhuanjiao,
                    // Bodaxian and Huapian textures must be non-null, because their names are read
                    // unconditionally.
                    PinhuaChildPosition ph01 = PinhuaObject.GetComponent<PinhuaChildPosition>();
                    string print = string.Empty;
                    // Parts whose texture name contains "Irregular" or "Default" get no file and
                    // no attribute. LoadPlan then finds the attribute missing and keeps the
                    // texture that comes with the prefab.
                    if (IsUseTextrue(ph01.Zhuanjiao.name))
                    {
                        // With NameSecond "3" this writes Zhuanjiao3.jpg. These encodes are not
                        // wrapped in try, unlike the House loop, so any encoding or write
                        // exception leaves CreatPlanXml early and plan.xml is not written.
                        File.WriteAllBytes(Dirpath + "/Zhuanjiao" + NameSecond+".jpg", ph01.Zhuanjiao.EncodeToJPG());
                        // The attribute text is collected with a leading space and spliced into
                        // the element below between zf and size. The product name travels
                        // separately so the restored texture can be renamed and still feed
                        // CreatPavingString.
                        print += " zhuanjiao='Zhuanjiao" + NameSecond + ".jpg" + "' zjproductname='" + ph01.Zhuanjiao.name + "'";
                    }
                    if (IsUseTextrue(ph01.Bodaxian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/Bodaxian" + NameSecond + ".jpg", ph01.Bodaxian.EncodeToJPG());
                        print += " bodaxian='Bodaxian" + NameSecond + ".jpg" + "' bdxproductname='" + ph01.Bodaxian.name + "'";
                    }
                    if (IsUseTextrue(ph01.Huapian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/Huapian" + NameSecond + ".jpg", ph01.Huapian.EncodeToJPG());
                        print += " huapian='Huapian" + NameSecond + ".jpg" + "' hpproductname='" + ph01.Huapian.name + "'";
                    }
                    // The list entry's preview image is saved as suffix.png, for example 3.png.
                    // LoadPlan uses the image attribute to reload it, and falls back to the shared
                    // pinhua image folder when the attribute is absent.
                    File.WriteAllBytes(Dirpath + "/" + NameSecond + ".png", PinhuaController.UserController.PinhuaList[j].Image.EncodeToPNG());

                    float ph01Angle = ph01.Angle;
                    // w and h are packed into one Vector2 so they serialize as a single '(w, h)'
                    // size attribute, which LoadPlan splits back into x and y.
                    Vector2 ph01Size = new Vector2(ph01.w, ph01.h);
                    Vector3 ph01Position = PinhuaObject.transform.position;
                    // Rotation is stored as Euler angles in degrees and rebuilt on load with
                    // Quaternion.Euler, so the restored orientation matches even if the individual
                    // angle values differ.
                    Vector3 ph01Rotation = new Vector3(PinhuaObject.transform.rotation.eulerAngles.x, PinhuaObject.transform.rotation.eulerAngles.y, PinhuaObject.transform.rotation.eulerAngles.z);
                    // dazhuancut is written as "True" or "False" for bool.Parse. The zf and
                    // bodaxianwidth values go out through their default ToString. The image, size,
                    // position, rotation and angle attributes are the ones the ph01 restore
                    // branches read.
                    XmlStr2 += "\n<xml modename='" + PinhuaObject.name + "' image='" + NameSecond + ".png'   type='pinhua' dazhuancut='" + ph01.IsDaZhuanCut + "' zf='" + ph01.ZF.ToString() + "'" + print + " size='" + ph01Size.ToString("0.000") + "' position='" + ph01Position.ToString("0.000") + "' rotation='" + ph01Rotation.ToString("0.000") + "' angle='" + ph01Angle.ToString("0.000") + "' bodaxianwidth='" + ph01.BodaxianWidth + "'/>";
                    break;
                case "ph02":
                    // ph02 follows the same scheme as ph01, using Pinhua2ChildPosition and adding
                    // a second edge texture, Bodaxian2.
                    Pinhua2ChildPosition ph02 = PinhuaObject.GetComponent<Pinhua2ChildPosition>();
                    string print2 = string.Empty;
                    if (IsUseTextrue(ph02.Zhuanjiao.name))
                    {
                        File.WriteAllBytes(Dirpath + "/Zhuanjiao" + NameSecond + ".jpg", ph02.Zhuanjiao.EncodeToJPG());
                        print2 += " zhuanjiao='Zhuanjiao" + NameSecond + ".jpg" + "'  zjproductname='" + ph02.Zhuanjiao.name + "'";
                    }
                    if (IsUseTextrue(ph02.Bodaxian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/Bodaxian" + NameSecond + ".jpg", ph02.Bodaxian.EncodeToJPG());
                        print2 += " bodaxian='Bodaxian" + NameSecond + ".jpg" + "'  bdxproductname='" + ph02.Bodaxian.name + "'";
                    }
                    // Bodaxian2 gets its own file prefix, for example Bodaxian23.jpg for suffix
                    // "3", and its own attribute pair, bodaxian2 and bdx2productname, which only
                    // the ph02 restore branch reads.
                    if (IsUseTextrue(ph02.Bodaxian2.name))
                    {
                        File.WriteAllBytes(Dirpath + "/Bodaxian2" + NameSecond + ".jpg", ph02.Bodaxian2.EncodeToJPG());
                        print2 += " bodaxian2='Bodaxian2" + NameSecond + ".jpg" + "' bdx2productname='" + ph02.Bodaxian2.name + "'";
                    }
                    if (IsUseTextrue(ph02.Huapian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/Huapian" + NameSecond + ".jpg", ph02.Huapian.EncodeToJPG());
                        print2 += " huapian='Huapian" + NameSecond + ".jpg" + "'  hpproductname='" + ph02.Huapian.name + "'";
                    }
                    File.WriteAllBytes(Dirpath + "/" + NameSecond + ".png", PinhuaController.UserController.PinhuaList[j].Image.EncodeToPNG());

                    float ph02Angle = ph02.Angle;
                    Vector2 ph02Size = new Vector2(ph02.w, ph02.h);
                    Vector3 ph02Position = PinhuaObject.transform.position;
                    Vector3 ph02Rotation = new Vector3(PinhuaObject.transform.rotation.eulerAngles.x, PinhuaObject.transform.rotation.eulerAngles.y, PinhuaObject.transform.rotation.eulerAngles.z);
                    XmlStr2 += "\n<xml modename='" + PinhuaObject.name + "'  image='" + NameSecond + ".png'  type='pinhua' dazhuancut='" + ph02.IsDaZhuanCut + "' zf='" + ph02.ZF.ToString() + "'" + print2 + " size='" + ph02Size.ToString("0.000") + "' position='" + ph02Position.ToString("0.000") + "' rotation='" + ph02Rotation.ToString("0.000") + "' angle='" + ph02Angle.ToString("0.000") + "' bodaxianwidth='" + ph02.BodaxianWidth + "'/>";
                    break;
                // Any prefix other than ph01 or ph02 is treated as a single-mesh pinhua. It
                // requires a MeshRenderer and a PinhuaMonomer component on the object.
                default:
                    string print3 = string.Empty;
                    for (int j3 = 0; j3 < PinhuaObject.GetComponent<MeshRenderer>().materials.Length; j3++)
                    {
                        // Only materials using the "Unlit/Texture" shader are exported. Other
                        // materials of the mesh keep whatever the asset bundle gives them on
                        // restore.
                        if (PinhuaObject.GetComponent<MeshRenderer>().materials[j3].shader.name == "Unlit/Texture")
                        {
                            if(IsUseTextrue(PinhuaObject.GetComponent<MeshRenderer>().materials[j3].mainTexture.name))
                            {
                                // With suffix "2" and material index 1, this writes 2_1.jpg. The
                                // attributes become texture-1 and productname1, the exact keys
                                // LoadPlan builds from its own material index. Before encoding,
                                // the texture goes through ApplyTextureByTexture, which the ph01
                                // and ph02 branches do not use.
                                File.WriteAllBytes(Dirpath + "/" + NameSecond + "_" + j3 + ".jpg", (PinhuaObject.GetComponent<MeshRenderer>().materials[j3].mainTexture as Texture2D).ApplyTextureByTexture().EncodeToJPG());
                                print3 += " texture-" + j3 + "='" + NameSecond + "_" + j3 + ".jpg" + "'" + " productname" + j3 + "='" + PinhuaObject.GetComponent<MeshRenderer>().materials[j3].mainTexture.name + "'";
                            }
                        }
                    }
                    // The preview image is written for this kind as well, so every pinhua element
                    // gets an image attribute.
                    File.WriteAllBytes(Dirpath + "/" + NameSecond + ".png", PinhuaController.UserController.PinhuaList[j].Image.EncodeToPNG());

                    // This kind has no w or h: its size is the single Diameter value. The default
                    // restore branch reads it with float.Parse, not StringToVector2.
                    float size = PinhuaObject.GetComponent<PinhuaMonomer>().Diameter;
                    Vector3 position = PinhuaObject.transform.position;
                    Vector3 rotation = new Vector3(PinhuaObject.transform.rotation.eulerAngles.x, PinhuaObject.transform.rotation.eulerAngles.y, PinhuaObject.transform.rotation.eulerAngles.z);
                    // This kind has no zf, angle, dazhuancut or bodaxianwidth attributes, and its
                    // restore branch reads none of them.
                    XmlStr2 += "\n<xml modename='" + PinhuaObject.name + "' image='" + NameSecond + ".png'  type='pinhua'" + print3 + " size='" + size.ToString("0.000") + "' position='" + position.ToString("0.000") + "' rotation='" + rotation.ToString("0.000") + "'/>";
                    break;
            }
        }
        // Edge lines are exported by list index. A line that fails to encode is skipped but still
        // uses up its index, so file numbers can have gaps, for example bodaxian0.jpg and
        // bodaxian2.jpg.
        for (int i = 0; i < BodaxianController.Init.BodaxianList.Count; i++)
        {
            BodaxianData bodaxian = BodaxianController.Init.BodaxianList[i];
            byte[] Jpeg;
            try
            {
                Jpeg = bodaxian.LineTexture.EncodeToJPG();
                if (Jpeg.Length > 0)
                {
                    // The same index i is passed to GetXMLString, which builds the element. The
                    // file name written here only uses that index, so the two must stay in step.
                    File.WriteAllBytes(Dirpath + "/bodaxian" + i + ".jpg", Jpeg);
                    XmlStr2 += "\n" + bodaxian.GetXMLString(i);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        // Areas write their own elements, and may write their own files into Dirpath. No "\n" is
        // added here, unlike the other entries. Entries are appended in the order tiles, pinhua,
        // edge lines, areas, and LoadPlan processes them in document order.
        for (int i = 0; i < AreaController.Init.Areas.Count; i++)
        {
            XmlStr2 += AreaController.Init.Areas[i].GetXMLString(Dirpath);
        }
        // Only now is the placeholder swapped, so nothing reaches disk until every part has been
        // gathered. An exception earlier in the method therefore leaves no plan.xml from this
        // call.
        XmlStr = XmlStr.Replace("content", XmlStr2);
        // File.WriteAllText writes UTF-8 without a byte order mark, which matches the encoding
        // named in the declaration. An existing plan.xml is overwritten.
        File.WriteAllText(XmlPath, XmlStr);
    }
    /// <summary>
    /// 保存方案
    /// </summary>
    private void CreatMaterialDetailed(string DirPath)
    {
        // Writes the product list that CreatPavingString builds. paving.xml sits next to plan.xml
        // in the same plan folder.
        File.WriteAllText(DirPath + "/paving.xml", CreatPavingString());
    }
    /// <summary>
    /// 创建产品信息
    /// </summary>
    /// <returns>产品信息字符串</returns>
    public string CreatPavingString()
    {
        // The same placeholder technique as plan.xml: the literal word content is replaced by all
        // collected elements at the end.
        string XmlStr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note>content</note>";
        string XmlStr2 = string.Empty;
        // GetComponentsInChildren with no argument returns the parent itself and all active
        // descendants at any depth. Inactive objects are left out here, even though CreatPlanXml
        // includes inactive direct children.
        Transform[] transform = ModeStaticClass.ModeClass.transform.parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transform.Length; i++)
        {
            GameObject All = transform[i].gameObject;
            // Every House-layer object reached here is expected to have a MeshRenderer. The
            // main-texture test uses Unity's object truthiness, so a null or destroyed texture
            // skips the object.
            if (All.layer == LayerMask.NameToLayer("House") && All.GetComponent<MeshRenderer>().material.mainTexture)
            {
                string text = All.GetComponent<MeshRenderer>().material.mainTexture.name;
                // Texture names encode category@number@products. For example, "X@n1@A$B" splits
                // into the category "X", the number "n1" and the products "A$B".
                string[] Texturename = text.Split('@');
                // Only the five listed categories are reported. A name with one of them must have
                // at least three '@' parts, or Texturename[2] throws.
                if (Texturename[0] == "不规则铺贴" || Texturename[0] == "组合铺贴" || Texturename[0] == "常规铺贴" || Texturename[0] == "背景墙" || Texturename[0] == "腰线")
                {
                    string hv = string.Empty;
                    // hv is looked up by object name in FocusToPanoramic and written with three
                    // decimals. It stays empty for objects without an entry.
                    if (ModeStaticClass.ModeClass.FocusToPanoramic.ContainsKey(All.name))
                    {
                        hv = ModeStaticClass.ModeClass.FocusToPanoramic[All.name].ToString("0.000");
                    }
                    XmlStr2 += "\n<xml objectname='" + All.name + "' pavingname='" + Texturename[0] + "' pavingnum='" + Texturename[1] + "' productnames='" + Texturename[2] + "' hv='" + hv + "'/>";
                }
            }
        }
        // Edge lines are reported by their Name, not by index. Combined textures keep their parsed
        // parts. Any other non-empty first part is written under a fixed category with number
        // "cg01", and the whole texture name becomes the product list.
        for (int j = 0; j < BodaxianController.Init.BodaxianList.Count; j++)
        {
            BodaxianData bdx = BodaxianController.Init.BodaxianList[j];
            string text = bdx.LineTexture.name;
            string[] Texturename = text.Split('@');
            if (Texturename[0] == "组合铺贴")
            {
                XmlStr2 += "\n<xml objectname='" + bdx.Name + "' pavingname='" + Texturename[0] + "' pavingnum='" + Texturename[1] + "' productnames='" + Texturename[2] + "' />";
            }
            else if (Texturename[0] != String.Empty)
            {
                // For example, an edge texture named "Tile" splits to just ["Tile"]. Its first
                // part is not empty, so it is listed as a regular product named "Tile". An empty
                // name splits to [""] and is skipped.
                XmlStr2 += "\n<xml objectname='" + bdx.Name + "' pavingname='常规铺贴' pavingnum='cg01' productnames='" + text + "' />";
            }
        }

        // Each pinhua is reported as "Pinhua" plus its list index, with the name prefix before '*'
        // as pavingnum. The element is written even when no product name survives filtering.
        for (int i = 0; i < PinhuaController.UserController.PinhuaList.Count; i++)
        {
            GameObject PinhuaObject = PinhuaController.UserController.PinhuaList[i].PinhuaObject;
            string ProductNames = String.Empty;
            // Collects the real product names of every part of this pinhua. Combined textures
            // contribute each non-default entry of their '$' list, and plain textures contribute
            // their whole name when it is not a default.
            ArrayList UseNames = new ArrayList();
            // The branch is chosen by PinhuaTypeObject.Type, not by the name prefix that
            // CreatPlanXml uses. A type without a case adds nothing, and the element is written
            // with empty productnames.
            switch (PinhuaObject.GetComponent<PinhuaTypeObject>().Type)
            {
                case PinhuaType.oneBodaxian:
                    if (PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        // For example, a texture named with the combined marker as
                        // "组合铺贴@z1@A$Default$B" yields "A", "Default" and "B". IsNotDefaultTextrue
                        // drops "Default", so A and B are added.
                        string[] CombineProductNames = PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                UseNames.Add(CombineProductNames[j]);
                            }
                        }
                    }
                    else
                    {
                        // A plain name is added whole unless it contains "Irregular" or "Default"
                        // or is empty.
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name))
                        {
                            UseNames.Add(PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name);
                        }
                    }
                    if (PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                UseNames.Add(CombineProductNames[j]);
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name))
                        {
                            UseNames.Add(PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name);
                        }
                    }
                    if (PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                UseNames.Add(CombineProductNames[j]);
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name))
                        {
                            UseNames.Add(PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name);
                        }
                    }
                    break;
                case PinhuaType.twoBodaxian:
                    // Two-edge pinhua read the same three parts as the one-edge case, plus
                    // Bodaxian2, all from Pinhua2ChildPosition.
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                UseNames.Add(CombineProductNames[j]);
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name))
                        {
                            UseNames.Add(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name);
                        }
                    }
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                UseNames.Add(CombineProductNames[j]);
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name))
                        {
                            UseNames.Add(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name);
                        }
                    }
                    // Bodaxian2 is tested for defaults on its whole name before the combined
                    // check. A combined name containing "Default" anywhere, such as
                    // "组合铺贴@z1@A$Default", adds nothing here, while the same name on Bodaxian
                    // would still add "A".
                    if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name))
                    {
                        if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Contains("组合铺贴"))
                        {
                            string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Split('@')[2].Split('$');
                            for (int j = 0; j < CombineProductNames.Length; j++)
                            {
                                if (IsNotDefaultTextrue(CombineProductNames[j]))
                                {
                                    UseNames.Add(CombineProductNames[j]);
                                }
                            }
                        }
                        else
                        {
                            UseNames.Add(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name);
                        }
                    }
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                UseNames.Add(CombineProductNames[j]);
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name))
                        {
                            UseNames.Add(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name);
                        }
                    }
                    break;
                case PinhuaType.monomer:
                    // Only "Unlit/Texture" materials count, matching the materials CreatPlanXml
                    // exports for this kind.
                    for (int j = 0; j < PinhuaObject.GetComponent<MeshRenderer>().materials.Length; j++)
                    {
                        if (PinhuaObject.GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture")
                        {
                            if (PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Contains("组合铺贴"))
                            {
                                string[] CombineProductNames = PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Split('@')[2].Split('$');
                                for (int j2 = 0; j2 < CombineProductNames.Length; j2++)
                                {
                                    if (IsNotDefaultTextrue(CombineProductNames[j2]))
                                    {
                                        UseNames.Add(CombineProductNames[j2]);
                                    }
                                }
                            }
                            else
                            {
                                if (IsNotDefaultTextrue(PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name))
                                {
                                    UseNames.Add(PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name);
                                }
                            }
                        }
                    }
                    break;
            }
            // Joins the names with '$': [A, B] gives "A$B", a single name gives just that name,
            // and an empty list gives "". Duplicates are kept, so a product used on two parts
            // appears twice.
            for (int j = 0; j < UseNames.Count; j++)
            {
                if (j == 0)
                {
                    ProductNames += UseNames[j].ToString();
                }
                else
                {
                    ProductNames += "$" + UseNames[j].ToString();
                }

            }
            // The objectname index follows PinhuaList order, so it only identifies the entry
            // within this file.
            XmlStr2 += "\n<xml objectname='Pinhua" + i + "' pavingname='拼花' pavingnum='" + PinhuaObject.name.Split('*')[0] + "'  productnames='" + ProductNames + "'/>";
        }
        XmlStr = XmlStr.Replace("content", XmlStr2);
        return XmlStr;
    }
    /// <summary>
    /// 拼花贴图是否是一种拼花贴图
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private bool IsUseTextrue(string name)
    {
        // String.Contains is an ordinal, case-sensitive match, so "default" in lower case is still
        // treated as used. An empty name returns true here, unlike IsNotDefaultTextrue, and a null
        // name throws.
        if (name.Contains("Irregular") || name.Contains("Default"))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    ///  项目物体使用的
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private bool IsNotDefaultTextrue(string name)
    {
        // Same test as IsUseTextrue but also rejects the empty string. Splitting "A$$B" on '$'
        // gives an empty middle entry, and this keeps it out of the product lists.
        if (name.Contains("Irregular") || name.Contains("Default") || name == String.Empty)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 是否使用了一种产品
    /// </summary>
    /// <returns></returns>
    private bool IsUseProduct()
    {
        // Walks the same sources in the same order as CreatPavingString and returns true at the
        // first non-default product name. False comes back only after every tile, edge line and
        // pinhua has been checked.
        bool IsUseNeedProduct = false;
        // Like CreatPavingString, this sees the parent and all active descendants.
        Transform[] transform = ModeStaticClass.ModeClass.transform.parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transform.Length; i++)
        {
            GameObject All = transform[i].gameObject;
            if (All.layer == LayerMask.NameToLayer("House") && All.GetComponent<MeshRenderer>().material.mainTexture)
            {
                string text = All.GetComponent<MeshRenderer>().material.mainTexture.name;
                string[] Texturename = text.Split('@');
                // For the five categories, every '$' entry of the third part is checked, not only
                // for combined textures. For example, "X@n1@Default$A" under a listed category
                // returns true because of "A".
                if (Texturename[0] == "不规则铺贴" || Texturename[0] == "组合铺贴" || Texturename[0] == "常规铺贴" || Texturename[0] == "背景墙" || Texturename[0] == "腰线")
                {
                    // A listed category with fewer than three '@' parts throws here as well,
                    // before any pinhua is checked.
                    for (int j = 0; j < Texturename[2].Split('$').Length; j++)
                    {
                        if (IsNotDefaultTextrue(Texturename[2].Split('$')[j]))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                }
            }
        }

        // Edge lines follow the same split as CreatPavingString.
        for (int i = 0; i < BodaxianController.Init.BodaxianList.Count; i++)
        {
            BodaxianData bdx = BodaxianController.Init.BodaxianList[i];
            string text = bdx.LineTexture.name;
            string[] Texturename = text.Split('@');
            if (Texturename[0] == "组合铺贴")
            {
                for (int j = 0; j < Texturename[2].Split('$').Length; j++)
                {
                    if (IsNotDefaultTextrue(Texturename[2].Split('$')[j]))
                    {
                        IsUseNeedProduct = true;
                        return IsUseNeedProduct;
                    }
                }
            }
            else if (Texturename[0] != String.Empty)
            {
                // For non-combined names the first '@' part is tested, not the whole name. For a
                // plain name like "Tile" that is the same string, so "Tile" returns true.
                if (IsNotDefaultTextrue(Texturename[0]))
                {
                    IsUseNeedProduct = true;
                    return IsUseNeedProduct;
                }
            }
        }

        // Pinhua are checked per part through the same type switch as CreatPavingString. The first
        // qualifying part ends the whole search.
        for (int i = 0; i < PinhuaController.UserController.PinhuaList.Count; i++)
        {
            GameObject PinhuaObject = PinhuaController.UserController.PinhuaList[i].PinhuaObject;
            switch (PinhuaObject.GetComponent<PinhuaTypeObject>().Type)
            {
                case PinhuaType.oneBodaxian:
                    if (PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<PinhuaChildPosition>().Zhuanjiao.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    if (PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<PinhuaChildPosition>().Bodaxian.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    if (PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<PinhuaChildPosition>().Huapian.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    break;
                case PinhuaType.twoBodaxian:
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    // Here Bodaxian2 goes through the combined check first, unlike
                    // CreatPavingString, so a combined Bodaxian2 with one real entry makes the
                    // plan savable even though paving.xml will not list it.
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    if (PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] CombineProductNames = PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < CombineProductNames.Length; j++)
                        {
                            if (IsNotDefaultTextrue(CombineProductNames[j]))
                            {
                                IsUseNeedProduct = true;
                                return IsUseNeedProduct;
                            }
                        }
                    }
                    else
                    {
                        if (IsNotDefaultTextrue(PinhuaObject.GetComponent<Pinhua2ChildPosition>().Huapian.name))
                        {
                            IsUseNeedProduct = true;
                            return IsUseNeedProduct;
                        }
                    }
                    break;
                case PinhuaType.monomer:
                    // Monomer materials are filtered by the same "Unlit/Texture" shader name as in
                    // the export.
                    for (int j = 0; j < PinhuaObject.GetComponent<MeshRenderer>().materials.Length; j++)
                    {
                        if (PinhuaObject.GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture")
                        {
                            if (PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Contains("组合铺贴"))
                            {
                                string[] CombineProductNames = PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Split('@')[2].Split('$');
                                for (int j2 = 0; j2 < CombineProductNames.Length; j2++)
                                {
                                    if (IsNotDefaultTextrue(CombineProductNames[j2]))
                                    {
                                        IsUseNeedProduct = true;
                                        return IsUseNeedProduct;
                                    }
                                }
                            }
                            else
                            {
                                if (IsNotDefaultTextrue(PinhuaObject.GetComponent<MeshRenderer>().materials[j].mainTexture.name))
                                {
                                    IsUseNeedProduct = true;
                                    return IsUseNeedProduct;
                                }
                            }
                        }
                    }
                    break;
            }
        }
        // Reached only when no source produced a non-default name, including when all lists are
        // empty.
        return IsUseNeedProduct;
    }
    /// <summary>
    /// 当用户点击保存的时候
    /// </summary>
    public void SavePlan_Click()
    {
        // The product check runs before the coroutine starts, so a rejected save leaves the UI and
        // the disk untouched.
        if (IsUseProduct())
        {
            StartCoroutine(SavePlan());
        }
        else
        {
            // The message box gets an explicit OK-only button style, and nothing else happens.
            UguiMessageBox.Show("提示", "必须使用一种产品才可以保存方案", UguiMessageButtonStyle.Ok);
        }
    }
    /// <summary>
    /// 用户保存方案
    /// </summary>
    /// <returns></returns>
    IEnumerator SavePlan()
    {
        // WindowsUI is turned back on in the designer branch of the server reply and on a failure.
        // For customers it stays hidden here.
        WindowsUI.SetActive(false);
        // Remembers whether the location marker was showing, so it is hidden for the screenshot
        // and switched back on afterwards only if it was visible before.
        bool LocationShow = false;
        if (ModeStaticClass.ModeClass.LocationObject != null)
        {
            LocationShow = ModeStaticClass.ModeClass.LocationObject.activeSelf;
        }
        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(false);
        }
        // The global UI is hidden for the screenshot and shown again right after ReadPixels,
        // before the XML is written.
        if (DrawHome.UIController.Init != null)
        {
            DrawHome.UIController.Init.UISetActive(false);
        }
        // ReadPixels copies from the current render target, so the coroutine waits for the end of
        // the frame. By then the frame has been rendered without the UI and marker that were just
        // hidden.
        yield return new WaitForEndOfFrame();
        DateTime time = System.DateTime.Now;
        // The folder name is the scene name followed by MD5Encrypt's result for the current time
        // string. The same DateTime.Now text gives the same name, and the existing-folder branch
        // below then replaces the older plan's files.
        string PlanName = GlobalClass.OpenSceneName + GlobalClass.MD5Encrypt(time.ToString());
        string Dirpath = GlobalClass.GetUserPlan_Path() + "/" + PlanName;
        // An existing folder is deleted recursively and recreated, so no stale images from an
        // earlier save remain beside the new plan.xml.
        if (Directory.Exists(Dirpath))
        {
            Directory.Delete(Dirpath, true);
        }
        Directory.CreateDirectory(Dirpath);
        //保存截图
        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        // RGB24 has no alpha channel, and no mipmaps are generated because the texture is only
        // encoded and then destroyed.
        Texture2D ScreenShot = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        // Reads the whole screen starting at pixel (0, 0). The Texture2D is not uploaded with
        // Apply because only its CPU-side pixels are encoded.
        ScreenShot.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0, false);
        // JPEG quality 90. The texture is destroyed right after, since it is not needed once the
        // bytes are on disk.
        File.WriteAllBytes(Dirpath + "/" + "SceneImage" + ".jpg", ScreenShot.EncodeToJPG(90));
        Destroy(ScreenShot);
        // The UI is restored in the same frame as the capture, before the XML export, so the user
        // never waits on a hidden interface while files are written.
        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(true);
        }
        if (DrawHome.UIController.Init != null)
        {
            DrawHome.UIController.Init.UISetActive(true);
        }
        //保存方案
        CreatPlanXml(Dirpath);

        // The local record uses a 24-hour clock.
        UserDataHelper.InsertPlan(PlanName, GlobalClass.OpenSceneName, time.ToString("yyyy-MM-dd HH:mm"));
        // The request form has three fields: an action "a" set to "ordergetcode", the user name,
        // and a device identifier passed through MD5Encrypt.
        WWWForm Data = new WWWForm();
        Data.AddField("a", "ordergetcode");
        Data.AddField("username", UserDataHelper.User_Name);
        Data.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
        WWW www = new WWW(GlobalClass.NetworkApi, Data);
        // The waiting box is given the request and a callback. The callback first closes the box,
        // then interprets the reply.
        UguiWaitingBox.Show("处理中...", www, delegate (WWW ResultWWW)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                // The reply is read as code*payload. For example, "1*abc" gives s[0] "1" and s[1]
                // "abc". A reply without '*' has no s[1], so the -1 and 1 cases would throw.
                string[] s = ResultWWW.text.Split('*');
                switch (s[0])
                {
                    // On -1 the payload is shown as the message and the window is restored.
                    case "-1":
                        UguiMessageBox.Show("提示", s[1]);
                        WindowsUI.SetActive(true);
                        break;
                    // On 1 the payload is handed to OrderController before the role decides what
                    // happens next.
                    case "1":
                        OrderController.Init.SetNetInformation(s[1]);
                        if (UserDataHelper.Role == "5")
                        {
                            //设计师
                            UguiNoticeBox.Show("方案已经保存到本地，请前往个人中心查看");
                            WindowsUI.SetActive(true);
                        }
                        else
                        {
                            //顾客
                            OrderController.Init.SetOrderInformation(PlanName, GlobalClass.OpenSceneName, Dirpath);
                        }
                        break;
                    // Any other code is ignored, and WindowsUI stays hidden.
                    default:
                        break;
                }
            }
            else
            {
                // A transport error shows a retry message and brings the window back.
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
                WindowsUI.SetActive(true);
            }
        });
    }
    
    /// <summary>
    /// 清空列表
    /// </summary>
    /// <param name="List"></param>
    void ClearList(RectTransform List)
    {
        // Destroy is deferred to the end of the frame, so childCount does not change during this
        // loop and index j reaches every child.
        for (int j = 0; j < List.childCount; j++)
        {
            Destroy(List.GetChild(j).gameObject);
        }
        // DetachChildren unparents the doomed children right away, so the list reports zero
        // children before they are actually destroyed.
        List.DetachChildren();
        // Frees assets that nothing references any more after the children are gone. The call is
        // asynchronous and is not awaited here.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 还原方案
    /// </summary>
    /// <param name="PlanName"></param>
    public void RestorePlan(string PlanName)
    {
        // Builds the full folder path from the user plan root and the folder name that SavePlan
        // created.
        string dirpath = GlobalClass.GetUserPlan_Path() + "/" + PlanName;
        StartCoroutine(LoadPlan(dirpath));
    }
    public void RestoreNetPlan(string dirpath)
    {
        // Takes a full directory path as is, without the user plan root.
        StartCoroutine(LoadPlan(dirpath));
    }
    IEnumerator LoadPlan(string dirpath)
    {
        // Cleared first, so Start on a later instance does not restore the same network plan
        // again.
        LoadNetPlanPath = string.Empty;
        // The waiting box stays up for the whole load. Each branch below closes it.
        UguiWaitingBox.Show("加载中...");
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/plan.xml"));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument XDT = new XmlDocument();
            XDT.LoadXml(LoadXml.text);
            // Expects note to have at least two children: scenenumber at index 0 and version at
            // index 1, the order CreatPlanXml writes them in.
            XmlNodeList pavnodes = XDT.SelectSingleNode("note").ChildNodes;
            // Version "4.0" is the older layout. "7.0" is what CreatPlanXml writes now. Any other
            // value shows the message below, and nothing is restored.
            if (pavnodes[1].Name == "version" && pavnodes[1].Attributes["content"].Value == "4.0")
            {
                // psbparent is optional: when it is missing, PSBLoadProduct.ParentName keeps its
                // current value.
                if (pavnodes[0].Attributes["psbparent"] != null)
                {
                    PSBLoadProduct.ParentName = pavnodes[0].Attributes["psbparent"].Value;
                }
                // Existing areas are cleared before loading. PinhuaList and BodaxianList are only
                // appended to here, so they must be empty beforehand to avoid duplicates.
                AreaController.Init.Clear();
                // Elements are handled in document order. Each texture or bundle load yields, so a
                // restore spans many frames.
                foreach (XmlNode node in pavnodes)
                {
                    if (node.Name == "xml")
                    {
                        switch (node.Attributes["type"].Value)
                        {
                            case "reject":
                                // float.Parse and bool.Parse throw on a missing or malformed
                                // attribute. Nothing here catches that.
                                float FloorReflectionDepth = float.Parse(node.Attributes["floorReflection"].Value);
                                float WallReflectionDepth = float.Parse(node.Attributes["wallReflection"].Value);
                                bool IsEnableShadow = bool.Parse(node.Attributes["isEnableShadow"].Value);
                                RejectController.Init.SetReflectionAndShadow(FloorReflectionDepth, WallReflectionDepth, IsEnableShadow);
                                break;
                            case "bodaxian":
                                // The using block disposes the WWW once its texture has been
                                // taken, so the texture object outlives the request.
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;
                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        // The loaded texture goes through ApplyTextureOfMips and
                                        // is then renamed to its product name. CreatPavingString
                                        // and IsUseProduct read product information from texture
                                        // names, so the rename keeps the paving list working after
                                        // a reload.
                                        Texture2D texture = LoadTexture.texture.ApplyTextureOfMips();
                                        texture.name = node.Attributes["productname"].Value;
                                        // BodaxianData.GetBodaxianData builds the entry from the
                                        // element's own attributes. A failed texture load skips
                                        // the line without any message.
                                        BodaxianController.Init.BodaxianList.Add(BodaxianData.GetBodaxianData(node, texture));
                                    }
                                }
                                break;
                            case "zhuan":
                                // The target object is looked up by its saved name through
                                // ModeClass.GetGameObject before the texture loads. A missing
                                // object fails here, before anything is read from disk.
                                Material zhuan = ModeStaticClass.ModeClass.GetGameObject(node.Attributes["modename"].Value).GetComponent<MeshRenderer>().material;
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;
                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        zhuan.mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                        zhuan.mainTexture.name = node.Attributes["productname"].Value;
                                        // The 4.0 layout stores grout settings as separate
                                        // attributes: zftiling as a Vector2, zfindex, zfcolorindex
                                        // and an optional chamferzfid.
                                        Vector2 tiling = GlobalClass.StringToVector2(node.Attributes["tiling"].Value);
                                        Vector2 offset = GlobalClass.StringToVector2(node.Attributes["offset"].Value);
                                        float angle = float.Parse(node.Attributes["angle"].Value);
                                        float openzf = float.Parse(node.Attributes["openzf"].Value);
                                        Vector2 zftiling = GlobalClass.StringToVector2(node.Attributes["zftiling"].Value);
                                        int zfindex = int.Parse(node.Attributes["zfindex"].Value);
                                        int zfcolorindex = int.Parse(node.Attributes["zfcolorindex"].Value);
                                        // chamferzfid is optional, and a missing attribute becomes
                                        // the empty string, which hits the default case of the
                                        // switch below.
                                        string chamferzfid = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                        zhuan.mainTextureOffset = offset;
                                        zhuan.mainTextureScale = tiling;
                                        zhuan.SetFloat("_Angle", angle);
                                        zhuan.SetFloat("_OpenZF", openzf);
                                        zhuan.SetVector("_ZhuanFeng", zftiling);
                                        int zfwidth = 0;
                                        int zftype = 0;
                                        int typewidth = 10;
                                        int typedirection = 2;
                                        // Maps the stored index to a width. For example, zfindex 3
                                        // gives zfwidth 10 and zfindex 5 gives 1. Any value
                                        // outside 1 to 5 leaves zfwidth at 0.
                                        switch (zfindex)
                                        {
                                            case 1:
                                                zfwidth = 3;
                                                break;
                                            case 2:
                                                zfwidth = 6;
                                                break;
                                            case 3:
                                                zfwidth = 10;
                                                break;
                                            case 4:
                                                zfwidth = 15;
                                                break;
                                            case 5:
                                                zfwidth = 1;
                                                break;
                                        }
                                        // "1" sets zftype 1 and keeps typedirection 2. "2" sets
                                        // zftype 1 and typedirection 0. Anything else keeps zftype
                                        // 0 and typedirection 2. typewidth is fixed at 10 here.
                                        switch (chamferzfid)
                                        {
                                            case "1":
                                                zftype = 1;
                                                break;
                                            case "2":
                                                zftype = 1;
                                                typedirection = 0;
                                                break;
                                            default:
                                                break;
                                        }
                                        // The ZhuanFeng is built from the five mapped values even
                                        // when openzf is off, but it is only used inside the check
                                        // below.
                                        ZhuanFeng ZF = new ZhuanFeng(zfwidth, zftype, typewidth, typedirection, zfcolorindex);
                                        // openzf must be exactly 1. The dictionary indexer adds or
                                        // replaces the entry, so CreatPlanXml will write this
                                        // grout back out on the next save.
                                        if (openzf == 1)
                                        {
                                            ModeStaticClass.ModeClass.HaveZhuanFeng[node.Attributes["modename"].Value] = ZF;
                                            ZFController.Init.SetZhuanFeng(zhuan, ZF);
                                        }
                                    }
                                    else
                                    {
                                        // A missing tile image is shown to the user with an OK
                                        // button, and the object keeps its current material.
                                        UguiMessageBox.Show("提示", LoadTexture.error, UguiMessageButtonStyle.Ok);
                                    }
                                }
                                break;
                            // The 4.0-only housepinhua element is rebuilt as an Area04. Its
                            // modename is "Product" plus a number, and that number becomes the
                            // area's layer.
                            case "housepinhua":
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;
                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        string modename = node.Attributes["modename"].Value;
                                        // For example, "Product3" gives Layer 3 and an object
                                        // named "Area04*3". A remainder that is not an integer
                                        // makes int.Parse throw.
                                        int Layer = int.Parse(modename.Replace("Product", string.Empty));
                                        GameObject Area = new GameObject("Area04" + "*" + Layer);
                                        // worldPositionStays is false, so the local position,
                                        // rotation and scale set below are taken relative to the
                                        // shared parent.
                                        Area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent, false);
                                        Area.AddComponent<Area04>();
                                        // Waits one frame after AddComponent, so Unity runs the
                                        // new component's Start before the fields below are
                                        // assigned.
                                        yield return null;
                                        AreaController.Init.Areas.Add(Area.GetComponent<AreaBase>());
                                        // The saved scale carries the size: x becomes Width and z
                                        // becomes Height. The transform scale is then reset to
                                        // one, so the size lives only in the component.
                                        Vector3 scale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
                                        float width = scale.x;
                                        float height = scale.z;
                                        Area.transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                        Area.transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
                                        Area.transform.localScale = Vector3.one;
                                        // Raised 0.001 units along the area's own up axis, which
                                        // is already rotated at this point, so the shift follows
                                        // the saved rotation.
                                        Area.transform.position += Area.transform.up * 0.001f;
                                        Area04 a04 = Area.GetComponent<Area04>();
                                        a04.Layer = Layer;
                                        a04.Width = width;
                                        a04.Height = height;
                                        // Only the exact text "True" gives 1; every other value,
                                        // including "true", gives 0. The value is only passed to
                                        // SetMainTextureScale, while the grout below is applied to
                                        // the material either way.
                                        float OpenZF = node.Attributes["iszhuanfeng"].Value == "True" ? 1 : 0;
                                        (a04).GetComponentInChildren<AreaCenter>().Single = node.Attributes["islockuv"] == null ? false : bool.Parse(node.Attributes["islockuv"].Value);
                                        (a04).GetComponentInChildren<AreaCenter>().SetMainTextureScale(new Vector2(LoadTexture.texture.width, LoadTexture.texture.height), OpenZF, Vector2.one);
                                        // The material comes from the MeshRenderer on the area's
                                        // AreaCenter child. The main texture is renamed to its
                                        // product name so later saves can report it.
                                        Material material = (a04).GetComponentInChildren<AreaCenter>().GetComponent<MeshRenderer>().material;
                                        // Unlike the other texture loads, this one is assigned
                                        // without ApplyTextureOfMips.
                                        material.mainTexture = LoadTexture.texture;
                                        material.mainTexture.name = node.Attributes["productname"].Value;
                                        material.mainTextureOffset = Vector2.zero;
                                        material.color = Color.white;
                                        material.SetFloat("_Angle", float.Parse(node.Attributes["angle"].Value));
                                        string chamferzfid = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                        // The same zfindex and chamferzfid mapping as the zhuan
                                        // case, read from this element's own attributes.
                                        int zfindex = int.Parse(node.Attributes["zfindex"].Value);
                                        int zfcolorindex = int.Parse(node.Attributes["zfcolorindex"].Value);
                                        int zfwidth = 0;
                                        int zftype = 0;
                                        int typewidth = 10;
                                        int typedirection = 2;
                                        switch (zfindex)
                                        {
                                            case 1:
                                                zfwidth = 3;
                                                break;
                                            case 2:
                                                zfwidth = 6;
                                                break;
                                            case 3:
                                                zfwidth = 10;
                                                break;
                                            case 4:
                                                zfwidth = 15;
                                                break;
                                            case 5:
                                                zfwidth = 1;
                                                break;
                                        }
                                        switch (chamferzfid)
                                        {
                                            case "1":
                                                zftype = 1;
                                                break;
                                            case "2":
                                                zftype = 1;
                                                typedirection = 0;
                                                break;
                                            default:
                                                break;
                                        }
                                        ZhuanFeng ZF = new ZhuanFeng(zfwidth, zftype, typewidth, typedirection, zfcolorindex);
                                        // Applied to the material without the openzf check the
                                        // zhuan case uses, and also stored on the child's
                                        // AreaEntity, the place CreatPlanXml reads area grout
                                        // from.
                                        ZFController.Init.SetZhuanFeng(material, ZF);
                                        (a04).GetComponentInChildren<AreaCenter>().GetComponent<AreaEntity>().ZF = ZF;
                                    }
                                }
                                break;
                            case "pinhua":
                                // Everything before the first '*' picks the kind of pinhua: ph01,
                                // ph02, or any other name taken as a single-mesh bundle.
                                string ModeName = node.Attributes["modename"].Value;
                                string Name = ModeName.Split(new char[] { '*' })[0];
                                if (Name == "ph01")
                                {
                                    // The ph01 prefab comes from an asset bundle file named ph01
                                    // in the shared bundle folder, not from the plan folder.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph01")))
                                    {
                                        yield return LoadAsset;
                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            // LoadAsset returns an Object, and the as-cast yields
                                            // null if the asset is not a GameObject.
                                            GameObject pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph01")) as GameObject;
                                            // Deactivated while its textures and fields are filled
                                            // in over the next frames, then activated just before
                                            // Initialize.
                                            pinhua.SetActive(false);
                                            // Unload(false) frees the bundle but keeps the
                                            // instance and the assets it uses. Because the bundle
                                            // is unloaded, the next ph01 element can load the same
                                            // bundle file again.
                                            LoadAsset.assetBundle.Unload(false);
                                            pinhua.name = ModeName;
                                            // Each of the three textures is optional. When the
                                            // attribute is missing, for example because the save
                                            // skipped a default texture, the prefab's own texture
                                            // stays.
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<PinhuaChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<PinhuaChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<PinhuaChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }
                                            // bool.Parse accepts the "True" or "False" text that
                                            // CreatPlanXml writes. A missing dazhuancut attribute
                                            // throws.
                                            pinhua.GetComponent<PinhuaChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            pinhua.transform.position = position;
                                            pinhua.GetComponent<PinhuaChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            pinhua.GetComponent<PinhuaChildPosition>().w = size.x;
                                            pinhua.GetComponent<PinhuaChildPosition>().h = size.y;
                                            string chamferzfid = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                            // The 4.0 pinhua element names its grout attributes
                                            // zhuanfengindex and zhuanfengcolorindex, unlike
                                            // zfindex and zfcolorindex on zhuan elements. They go
                                            // through the same width and chamfer mapping.
                                            int zfindex = int.Parse(node.Attributes["zhuanfengindex"].Value);
                                            int zfcolorindex = int.Parse(node.Attributes["zhuanfengcolorindex"].Value);
                                            int zfwidth = 0;
                                            int zftype = 0;
                                            int typewidth = 10;
                                            int typedirection = 2;
                                            switch (zfindex)
                                            {
                                                case 1:
                                                    zfwidth = 3;
                                                    break;
                                                case 2:
                                                    zfwidth = 6;
                                                    break;
                                                case 3:
                                                    zfwidth = 10;
                                                    break;
                                                case 4:
                                                    zfwidth = 15;
                                                    break;
                                                case 5:
                                                    zfwidth = 1;
                                                    break;
                                            }
                                            switch (chamferzfid)
                                            {
                                                case "1":
                                                    zftype = 1;
                                                    break;
                                                case "2":
                                                    zftype = 1;
                                                    typedirection = 0;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            ZhuanFeng ZF = new ZhuanFeng(zfwidth, zftype, typewidth, typedirection, zfcolorindex);
                                            pinhua.GetComponent<PinhuaChildPosition>().ZF = ZF;
                                            // bodaxianwidth is optional. Without it, the prefab's
                                            // own BodaxianWidth is kept.
                                            pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth;
                                            // The y scale is set to 0.001 while x and z keep the
                                            // prefab's values.
                                            pinhua.transform.localScale = new Vector3(pinhua.transform.localScale.x, 0.001f, pinhua.transform.localScale.z);
                                            // Activated only after position, rotation, size, grout
                                            // and textures are all set.
                                            pinhua.SetActive(true);
                                            // Initialize runs last, once the object is active and
                                            // every field above holds the saved values.
                                            pinhua.GetComponent<PinhuaChildPosition>().Initialize();
                                            // The preview image comes from the plan folder when
                                            // the element names one. Otherwise the shared pinhua
                                            // image folder's prefix.jpg is used, for example
                                            // ph01.jpg.
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value, false), pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg", false), pinhua));
                                            }
                                        }
                                        else
                                        {
                                            // A missing bundle skips this element with a message;
                                            // the remaining elements still load.
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else if (Name == "ph02")
                                {
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph02")))
                                    {
                                        yield return LoadAsset;
                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            // The ph02 prefab is loaded the same way as ph01, from
                                            // a bundle file named ph02.
                                            GameObject pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph02")) as GameObject;
                                            // Unlike ph01, this instance is not deactivated first,
                                            // so it stays active while its textures load over the
                                            // following frames.
                                            LoadAsset.assetBundle.Unload(false);
                                            pinhua.name = ModeName;
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["bodaxian2"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian2"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name = node.Attributes["bdx2productname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }
                                            pinhua.GetComponent<Pinhua2ChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            pinhua.transform.position = position;
                                            pinhua.GetComponent<Pinhua2ChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            pinhua.GetComponent<Pinhua2ChildPosition>().w = size.x;
                                            pinhua.GetComponent<Pinhua2ChildPosition>().h = size.y;
                                            string chamferzfid = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                            int zfindex = int.Parse(node.Attributes["zhuanfengindex"].Value);
                                            int zfcolorindex = int.Parse(node.Attributes["zhuanfengcolorindex"].Value);
                                            int zfwidth = 0;
                                            int zftype = 0;
                                            int typewidth = 10;
                                            int typedirection = 2;
                                            switch (zfindex)
                                            {
                                                case 1:
                                                    zfwidth = 3;
                                                    break;
                                                case 2:
                                                    zfwidth = 6;
                                                    break;
                                                case 3:
                                                    zfwidth = 10;
                                                    break;
                                                case 4:
                                                    zfwidth = 15;
                                                    break;
                                                case 5:
                                                    zfwidth = 1;
                                                    break;
                                            }
                                            switch (chamferzfid)
                                            {
                                                case "1":
                                                    zftype = 1;
                                                    break;
                                                case "2":
                                                    zftype = 1;
                                                    typedirection = 0;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            ZhuanFeng ZF = new ZhuanFeng(zfwidth, zftype, typewidth, typedirection, zfcolorindex);
                                            pinhua.GetComponent<Pinhua2ChildPosition>().ZF = ZF;
                                            pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth;
                                            pinhua.transform.localScale = new Vector3(pinhua.transform.localScale.x, 0.001f, pinhua.transform.localScale.z);
                                            pinhua.SetActive(true);
                                            pinhua.GetComponent<Pinhua2ChildPosition>().Initialize();
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value, false), pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg", false), pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else
                                {
                                    // Before a single-mesh pinhua is built, every bundle file in
                                    // the Combination folder is loaded once and cached in
                                    // TextureAssetBundles by file name. Directory.GetFiles throws
                                    // when that folder is missing.
                                    FileInfo[] Textures = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Combination").GetFiles();
                                    foreach (FileInfo temp in Textures)
                                    {
                                        // The ContainsKey check keeps the same bundle from being
                                        // loaded twice across elements and later restores.
                                        if (!UIController.UIObject.TextureAssetBundles.ContainsKey(temp.Name))
                                        {
                                            // This WWW is not disposed and its bundle is not
                                            // unloaded, because the cached bundle stays in use. A
                                            // failed load is not cached, so it is tried again on
                                            // the next element.
                                            WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                                            yield return LoadAsset;
                                            if (string.IsNullOrEmpty(LoadAsset.error))
                                            {
                                                UIController.UIObject.TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                                            }
                                        }
                                    }
                                    // The mesh bundle is named after the prefix, for example a
                                    // prefix "ph05" loads the file ph05 and the asset ph05.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + Name)))
                                    {
                                        yield return LoadAsset;
                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset(Name)) as GameObject;
                                            pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);
                                            pinhua.name = ModeName;
                                            // Material indexes line up with the texture-N and
                                            // productnameN keys written by CreatPlanXml. Indexes
                                            // without an attribute keep the bundle's texture.
                                            for (int i = 0; i < pinhua.GetComponent<MeshRenderer>().materials.Length; i++)
                                            {
                                                if (node.Attributes["texture-" + i.ToString()] != null)
                                                {
                                                    using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texture-" + i.ToString()].Value)))
                                                    {
                                                        yield return LoadTexture;
                                                        if (string.IsNullOrEmpty(LoadTexture.error))
                                                        {
                                                            pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                                            pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture.name = node.Attributes["productname" + i.ToString()].Value;
                                                        }
                                                        else
                                                        {
                                                            // A failed texture load is only logged, and the
                                                            // material keeps its bundle texture.
                                                            Debug.Log(LoadTexture.error);
                                                        }
                                                    }
                                                }
                                            }
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            // This kind stores one float as size, restored into
                                            // Diameter. It has no w, h, angle or grout.
                                            float size = float.Parse(node.Attributes["size"].Value);
                                            pinhua.transform.position = position;
                                            pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            pinhua.GetComponent<PinhuaMonomer>().Diameter = size;
                                            pinhua.SetActive(true);
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value, false), pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg", false), pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Unused assets are released once after all elements, then the waiting box closes.
                Resources.UnloadUnusedAssets();
                UguiWaitingBox.Close();
            }
            else if (pavnodes[1].Name == "version" && pavnodes[1].Attributes["content"].Value == "7.0")
            {
                if (pavnodes[0].Attributes["psbparent"] != null)
                {
                    PSBLoadProduct.ParentName = pavnodes[0].Attributes["psbparent"].Value;
                }
                // Areas are cleared here as in the 4.0 branch, since area elements below add new
                // ones.
                AreaController.Init.Clear();
                Debug.Log("11");
                foreach (XmlNode node in pavnodes)
                {
                    if (node.Name == "xml")
                    {
                        switch (node.Attributes["type"].Value)
                        {
                            case "reject":
                                float FloorReflectionDepth = float.Parse(node.Attributes["floorReflection"].Value);
                                float WallReflectionDepth = float.Parse(node.Attributes["wallReflection"].Value);
                                bool IsEnableShadow = bool.Parse(node.Attributes["isEnableShadow"].Value);
                                RejectController.Init.SetReflectionAndShadow(FloorReflectionDepth, WallReflectionDepth, IsEnableShadow);
                                break;
                            case "bodaxian":
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;
                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        Texture2D texture = LoadTexture.texture.ApplyTextureOfMips();
                                        texture.name = node.Attributes["productname"].Value;
                                        BodaxianController.Init.BodaxianList.Add(BodaxianData.GetBodaxianData(node, texture));
                                    }
                                }
                                break;
                            case "zhuan":
                                // The target object is found by its saved name, as in the 4.0
                                // branch.
                                Material zhuan = ModeStaticClass.ModeClass.GetGameObject(node.Attributes["modename"].Value).GetComponent<MeshRenderer>().material;
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;
                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        zhuan.mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                        zhuan.mainTexture.name = node.Attributes["productname"].Value;
                                        Vector2 tiling = GlobalClass.StringToVector2(node.Attributes["tiling"].Value);
                                        Vector2 offset = GlobalClass.StringToVector2(node.Attributes["offset"].Value);
                                        // Tiling and offset are restored straight from the '(x,
                                        // y)' text that CreatPlanXml wrote.
                                        zhuan.mainTextureScale = tiling;
                                        zhuan.mainTextureOffset = offset;
                                        float angle = float.Parse(node.Attributes["angle"].Value);
                                        float openzf = float.Parse(node.Attributes["openzf"].Value);
                                        // The grout tiling is a Vector4 here, written as '(x, y,
                                        // z, w)' with three decimals.
                                        Vector4 zhuanfeng = GlobalClass.StringToVector4(node.Attributes["zhuanfeng"].Value);
                                        // The zf text may be empty for objects that had no stored
                                        // ZhuanFeng when saved. It is still passed to
                                        // StringToZhuanFeng.
                                        ZhuanFeng ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
                                        zhuan.SetFloat("_Angle", angle);
                                        zhuan.SetVector("_ZhuanFeng", zhuanfeng);
                                        zhuan.SetFloat("_OpenZF", openzf);
                                        // The grout is applied only when openzf is exactly 1.
                                        if (openzf == 1)
                                        {
                                            // Unlike the 4.0 branch, the dictionary is only
                                            // updated when it already has the object name. It is
                                            // never extended here.
                                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(node.Attributes["modename"].Value))
                                            {
                                                ModeStaticClass.ModeClass.HaveZhuanFeng[node.Attributes["modename"].Value] = ZF;
                                            }
                                            ZFController.Init.SetZhuanFeng(zhuan, ZF);
                                        }
                                    }
                                    else
                                    {
                                        // A missing tile image shows a generic message, and the
                                        // object keeps its current material.
                                        UguiMessageBox.Show("提示", "还原产品时出错");

                                    }
                                }
                                break;
                            case "area":
                                string modename = node.Attributes["modename"].Value;
                                // The type comes from the part of modename before '*'. For
                                // example, "Area02*1" adds an Area02 and keeps the full name on
                                // the GameObject.
                                string AreaTpe = modename.Split(new char[] { '*' })[0];
                                GameObject Area = new GameObject(modename);
                                Area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent, false);
                                // The areas are parented like housepinhua areas in the 4.0 branch,
                                // under the shared parent.
                                switch (AreaTpe)
                                {
                                    case "Area01":
                                        Area.AddComponent<Area01>();
                                        break;
                                    case "Area02":
                                        Area.AddComponent<Area02>();
                                        break;
                                    case "Area03":
                                        Area.AddComponent<Area03>();
                                        break;
                                    case "Area04":
                                        Area.AddComponent<Area04>();
                                        break;
                                    case "Area05":
                                        Area.AddComponent<Area05>();
                                        break;
                                    // Any other prefix adds no component, so
                                    // GetComponent<AreaBase>() below returns null.
                                    default:
                                        break;
                                }
                                // Registered before restoring, so the area is already in Areas
                                // while its Reduction runs.
                                AreaController.Init.Areas.Add(Area.GetComponent<AreaBase>());
                                // Waits until the area's Reduction coroutine finishes, so areas
                                // restore one after another in document order and can read their
                                // own files from dirpath.
                                yield return StartCoroutine((Area.GetComponent<AreaBase>()).Reduction(node, dirpath));
                                break;
                            case "pinhua":
                                string ModeName = node.Attributes["modename"].Value;
                                string Name = ModeName.Split(new char[] { '*' })[0];
                                // The 7.0 pinhua branches match the 4.0 ones except for grout,
                                // which comes from the zf attribute instead of separate index
                                // attributes.
                                if (Name == "ph01")
                                {
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph01")))
                                    {
                                        yield return LoadAsset;
                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph01")) as GameObject;
                                            pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);
                                            pinhua.name = ModeName;
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<PinhuaChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<PinhuaChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<PinhuaChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }
                                            pinhua.GetComponent<PinhuaChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            pinhua.transform.position = position;
                                            pinhua.GetComponent<PinhuaChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            pinhua.GetComponent<PinhuaChildPosition>().w = size.x;
                                            pinhua.GetComponent<PinhuaChildPosition>().h = size.y;
                                            // zf is required here: a 7.0 pinhua element without it
                                            // makes node.Attributes["zf"] null and .Value throw.
                                            pinhua.GetComponent<PinhuaChildPosition>().ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
                                            pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth;
                                            pinhua.transform.localScale = new Vector3(pinhua.transform.localScale.x, 0.001f, pinhua.transform.localScale.z);
                                            pinhua.SetActive(true);
                                            pinhua.GetComponent<PinhuaChildPosition>().Initialize();
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value, false), pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg", false), pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else if (Name == "ph02")
                                {
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph02")))
                                    {
                                        yield return LoadAsset;
                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            // As in the 4.0 branch, the ph02 instance is not
                                            // deactivated before its textures load.
                                            GameObject pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph02")) as GameObject;
                                            LoadAsset.assetBundle.Unload(false);
                                            pinhua.name = ModeName;
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["bodaxian2"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian2"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name = node.Attributes["bdx2productname"].Value;
                                                    }
                                                }
                                            }
                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;
                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }
                                            pinhua.GetComponent<Pinhua2ChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            pinhua.transform.position = position;
                                            pinhua.GetComponent<Pinhua2ChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            pinhua.GetComponent<Pinhua2ChildPosition>().w = size.x;
                                            pinhua.GetComponent<Pinhua2ChildPosition>().h = size.y;
                                            pinhua.GetComponent<Pinhua2ChildPosition>().ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
                                            pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth;
                                            pinhua.transform.localScale = new Vector3(pinhua.transform.localScale.x, 0.001f, pinhua.transform.localScale.z);
                                            pinhua.SetActive(true);
                                            pinhua.GetComponent<Pinhua2ChildPosition>().Initialize();
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value, false), pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg", false), pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else
                                {
                                    // The same one-time caching of Combination bundles as in the
                                    // 4.0 branch, shared through UIController.UIObject.
                                    FileInfo[] Textures = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Combination").GetFiles();
                                    foreach (FileInfo temp in Textures)
                                    {
                                        if (!UIController.UIObject.TextureAssetBundles.ContainsKey(temp.Name))
                                        {
                                            WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                                            yield return LoadAsset;
                                            if (string.IsNullOrEmpty(LoadAsset.error))
                                            {
                                                UIController.UIObject.TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                                            }
                                        }
                                    }
                                    // The mesh bundle is loaded, instantiated and unloaded exactly
                                    // as in the 4.0 branch.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + Name)))
                                    {
                                        yield return LoadAsset;
                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset(Name)) as GameObject;
                                            pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);
                                            pinhua.name = ModeName;
                                            // Per-material textures are matched by index to the
                                            // texture-N keys, as in the 4.0 branch.
                                            for (int i = 0; i < pinhua.GetComponent<MeshRenderer>().materials.Length; i++)
                                            {
                                                if (node.Attributes["texture-" + i.ToString()] != null)
                                                {
                                                    using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texture-" + i.ToString()].Value)))
                                                    {
                                                        yield return LoadTexture;
                                                        if (string.IsNullOrEmpty(LoadTexture.error))
                                                        {
                                                            pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                                            pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture.name = node.Attributes["productname" + i.ToString()].Value;
                                                        }
                                                        else
                                                        {
                                                            Debug.Log(LoadTexture.error);
                                                        }
                                                    }
                                                }
                                            }
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            float size = float.Parse(node.Attributes["size"].Value);
                                            pinhua.transform.position = position;
                                            pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            // The single size value becomes Diameter, matching
                                            // what CreatPlanXml writes for this kind.
                                            pinhua.GetComponent<PinhuaMonomer>().Diameter = size;
                                            pinhua.SetActive(true);
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value, false), pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg", false), pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Cleanup after the 7.0 elements mirrors the 4.0 branch.
                Resources.UnloadUnusedAssets();
                UguiWaitingBox.Close();
            }
            else
            {
                //版本不一致
                UguiWaitingBox.Close();
                // Nothing is restored for an unknown version, and the scene stays as it was.
                UguiMessageBox.Show("提示", "由于系统功能更新，您当前的方案已经不可用！");
            }
        }
        else
        {
            // Reading plan.xml failed, for example because the folder does not exist. The WWW
            // error text is shown as is.
            UguiWaitingBox.Close();
            UguiMessageBox.Show("提示", LoadXml.error);
        }
        // Reset on both the success and the failure path, so a later Start does not restore the
        // same local plan again.
        IsLoadPlan = false;
        LoadPlanName = string.Empty;
    }
}
