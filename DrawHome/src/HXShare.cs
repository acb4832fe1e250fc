/*
 * Lists saved VR panoramas that match the scenes of a floor-plan layout, submits the matched set
 * as a share request, and can open any listed panorama as a skybox. ShowPanel slides the panel in
 * and then starts LoadShareItems. That coroutine reads the layout's scenes from
 * GlobalClass.HXLayout, matches them against the local VRList.xml, builds one list item per
 * matched scene and narrows SceneList to those matches. Submit posts SceneList, HXPoints and
 * ImageSize; on a "1" reply AddUserVR appends a record to the same VRList.xml. HXId, HXNumber,
 * HXImagePath, HXPoints and ImageSize are read as they stand when these methods run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 设计预览图片分享
/// </summary>
public class HXShare : MonoBehaviour
{
    public string HXId;
    public string HXNumber;
    public string HXImagePath;
    public List<HXFPointInformation> HXPoints;
    public string ImageSize;
    public RectTransform Panel;
    public RectTransform List;
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static HXShare Init;
    /// <summary>
    /// Holds "scene*title" per layout scene while matching, then only the matched scenes as
    /// "scene*title*id"; Submit sends its values.
    /// </summary>
    private Dictionary<string, string> SceneList = new Dictionary<string, string>();
    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    /// <summary>
    /// 显示面板
    /// </summary>
    public void ShowPanel()
    {

        // A panel that is already open is left alone, so calling ShowPanel twice does not add a
        // second set of items.
        if (!Panel.gameObject.activeSelf)
        {
            Panel.gameObject.SetActive(true);
            // Items start loading only after the 0.3 s slide to x = 0 has finished.
            Panel.DOAnchorPosX(0, 0.3f).OnComplete(() =>
            {
                StartCoroutine(LoadShareItems());

            });
        }
    
    }
    /// <summary>
    /// 加载分享物项
    /// </summary>
    IEnumerator LoadShareItems()
    {
        Debug.Log(HXId);
        // For an unknown layout id nothing is built and SceneList keeps whatever it held before.
        if (GlobalClass.HXLayout.Contains(HXId))
        {
            Debug.Log(HXId + "ok");
            XmlNodeList SceneNodes = ((XmlNode)GlobalClass.HXLayout[HXId]).ChildNodes;
            SceneList.Clear();
            foreach (XmlNode node in SceneNodes)
            {
                // Keys are scene numbers; a layout with the same scene listed twice throws here,
                // since Dictionary.Add rejects duplicates. The value is "scene*title", and the Type
                // below reads the title back as field [1].
                SceneList.Add(node.Attributes["scene"].Value, (node.Attributes["scene"].Value + "*" + node.Attributes["title"].Value));
                Debug.Log(node.Attributes["scene"].Value);
            }
        
            Dictionary<string, string> tempList = new Dictionary<string, string>();
            // Counts scenes still without a match; the loop stops once every scene has one.
            int sum = SceneList.Count;
            string XmlPath = GlobalClass.GetUser_VRPath() + "/VRList.xml";
            if (File.Exists(XmlPath))
            {
                XmlDocument XDT = new XmlDocument();
                // A null resolver stops external DTDs and entities from being fetched while the
                // file loads.
                XDT.XmlResolver = null;
                XDT.Load(XmlPath);
                XmlNodeList nodes = XDT.SelectNodes("note/VR");
                // AddUserVR appends records, so walking from the end lets the newest record for a
                // scene win. For example, if records 2 and 5 both carry scene A, record 5 is
                // matched and record 2 is skipped at the ContainsKey check.
                for (int i = nodes.Count - 1; i >= 0; i--)
                {
                    if (sum > 0)
                    {
                        string SceneNumber = nodes[i].Attributes["title"].Value;
                        string[] Strs = nodes[i].Attributes["url"].Value.Split('/');
                        // The id is the last segment of the url, so "a/b/xyz" gives "xyz".
                        string id = Strs[Strs.Length - 1];
                        if (SceneList.ContainsKey(SceneNumber))
                        {
                            if (tempList.ContainsKey(SceneNumber))
                            {
                                continue;
                            }
                            else
                            {
                               tempList.Add(SceneNumber, SceneList[SceneNumber] + "*" + id);
                            }
                            sum--;
                            string Id = nodes[i].Attributes["id"].Value;
                            string CreatTime = nodes[i].Attributes["time"].Value;
                            string Url = nodes[i].Attributes["url"].Value;
                            // Each record's preview sits in a folder named by its id, the folder
                            // AddUserVR creates from its counter.
                            string Image =  GlobalClass.GetUser_VRPath()+ "/" + Id + "/Image.jpg";
                            GameObject go = Instantiate(Resources.Load("PeiZhuan/VRBase")) as GameObject;
                            // ShowVR_Click turns the item's name back into the record's folder.
                            go.name = Id;

                            string[] StyleAndType = DataHelper.GetSceneStyleAndType(SceneNumber);
                            string Style = StyleAndType[0];
                            // The space type is the layout's title, field [1] of the SceneList
                            // value.
                            string Type = SceneList[SceneNumber].Split('*')[1];
                            go.transform.FindChild("Title").GetComponent<Text>().text = "编号：" + SceneNumber + "\n风格：" + Style + "\n空间：" + Type + "\n创建时间：" + CreatTime;
                            go.transform.FindChild("VRImage").GetComponent<UnityEngine.UI.Image>().sprite = ImageTool.LoadSpritByPath(Image,true);
                            go.GetComponent<UIEvent>().OnClick += ShowVR_Click;
                            go.transform.SetParent(List, false);
                            // Yields once per item, so the list is built over several frames
                            // instead of one.
                            yield return null;

                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // Unmatched scenes drop out here. If VRList.xml does not exist this line is never
                // reached, and SceneList keeps its "scene*title" entries.
                SceneList = tempList;
            }
        }
    }

    /// <summary>
    /// 提交分享
    /// </summary>
    public void Submit()
    {
        if (SceneList.Count >= 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("a", "layoutShare");
            form.AddField("scene_id", HXId);
            form.AddField("username", UserDataHelper.User_Name);
            string ContentStr = string.Empty;
            foreach (string key in SceneList.Keys)
            {
                // Entries are joined with '$' and the trailing one is removed: "A*Kitchen*x1" and
                // "B*Bed*x2" give "A*Kitchen*x1$B*Bed*x2".
                ContentStr += SceneList[key] + "$";
            }
            ContentStr = ContentStr.Remove(ContentStr.Length - 1);
            form.AddField("content", ContentStr);
            string AddressStr = string.Empty;
            // Each point is sent as "Text*Position", joined by "$". With no points the address is
            // empty.
            for (int i = 0; i < HXPoints.Count; i++)
            {
                AddressStr = AddressStr + HXPoints[i].Text + "*" + HXPoints[i].Position + "$";
            }
            if (AddressStr != string.Empty)
                AddressStr = AddressStr.Remove(AddressStr.Length - 1);
            form.AddField("address", AddressStr);
            form.AddField("size", ImageSize);
            Debug.Log(ContentStr);
            WWW www = new WWW(GlobalClass.NetworkApi, form);
            // The waiting box stays up until the request finishes, and the callback closes it
            // first.
            UguiWaitingBox.Show("提交中...", www, delegate(WWW WWWResult)
            {
                UguiWaitingBox.Close();
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    // A reply has the form "code*payload". "-1*message" shows the message. "1*url"
                    // stores the url locally and opens the share view. Any other code, or a
                    // network error, shows nothing.
                    string[] ResultStr = WWWResult.text.Split('*');
                    switch (ResultStr[0])
                    {
                        case "-1":
                            UguiMessageBox.Show("提示", ResultStr[1]);
                            break;
                        case "1":
                            AddUserVR(ResultStr[1]);
                            PCShare.Show(ResultStr[1]);
                            break;
                    }
                    Debug.Log(WWWResult.text);
                }
            });
        }
        else
        {
            UguiMessageBox.Show("提示", "没有可用的分享组合");
        }
    }

    /// <summary>
    /// 添加VR信息到我的VR下
    /// </summary>
    private string AddUserVR(string Url)
    {
        string XmlPath = GlobalClass.GetUser_VRPath() + "/VRList.xml";
        // A missing list is created with its id counter at 0.
        if (!File.Exists(XmlPath))
        {
            string XMLContent = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                             "<note>" +
                             "<index vrindex='0'/>" +
                             "</note>";
            File.WriteAllText(XmlPath, XMLContent);
        }
        XmlDocument XDT = new XmlDocument();
        XDT.XmlResolver = null;
        XDT.Load(XmlPath);
        XmlNode note = XDT.SelectSingleNode("note");
        XmlNode index = XDT.SelectSingleNode("note/index");
        // vrindex is the next free id, used as both folder name and record id. It is then
        // incremented and saved, so with vrindex 3 the record goes into folder "3" and the counter
        // becomes 4.
        int vrindex = int.Parse(index.Attributes["vrindex"].Value);
        string FilePath = GlobalClass.GetUser_VRPath() + "/" + vrindex;
        Directory.CreateDirectory(FilePath);
        // The preview image is copied as Image.jpg, the file LoadShareItems shows for this record.
        File.WriteAllBytes(FilePath + "/Image.jpg", File.ReadAllBytes(HXImagePath));
        XmlElement El = XDT.CreateElement("VR");
        El.SetAttribute("id", vrindex.ToString());
        El.SetAttribute("title", HXNumber);
        El.SetAttribute("url", Url);
        El.SetAttribute("time", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        El.SetAttribute("type", "1");
        vrindex++;
        index.Attributes["vrindex"].Value = vrindex.ToString();
        note.AppendChild(El);
        XDT.Save(XmlPath);
        // Returns the path of ShareLogo.jpg inside the new folder.
        return FilePath + "/ShareLogo.jpg";
    }

    /// <summary>
    /// 显示VR
    /// </summary>
    public void ShowVR_Click(GameObject Item)
    {
        string path = GlobalClass.GetUser_VRPath() + "/" + Item.name;
        FloatingController.Hide();

        // Loads the six cube faces from the record's folder.
        Texture2D Front = ImageTool.LoadTexture2DByPath(path + "/Front.jpg", true);
        Texture2D Back = ImageTool.LoadTexture2DByPath(path + "/Back.jpg", true);
        Texture2D Up = ImageTool.LoadTexture2DByPath(path + "/Up.jpg", true);
        Texture2D Down = ImageTool.LoadTexture2DByPath(path + "/Down.jpg", true);
        Texture2D Left = ImageTool.LoadTexture2DByPath(path + "/Left.jpg", true);
        Texture2D Right = ImageTool.LoadTexture2DByPath(path + "/Right.jpg", true);

        // Clamp stops each face sampling texels from its opposite edge, which would show as seams
        // where faces meet.
        Back.wrapMode = TextureWrapMode.Clamp;
        Front.wrapMode = TextureWrapMode.Clamp;
        Up.wrapMode = TextureWrapMode.Clamp;
        Down.wrapMode = TextureWrapMode.Clamp;
        Left.wrapMode = TextureWrapMode.Clamp;
        Right.wrapMode = TextureWrapMode.Clamp;

        GameObject SkyBox = Instantiate(Resources.Load("UserVR/SkyBox")) as GameObject;
        SkyBox.name = "SkyBox";
        SkyBox.transform.position = Vector3.zero;
        SkyBox.transform.FindChild("Front").GetComponent<MeshRenderer>().material.mainTexture = Front;
        SkyBox.transform.FindChild("Back").GetComponent<MeshRenderer>().material.mainTexture = Back;
        SkyBox.transform.FindChild("Up").GetComponent<MeshRenderer>().material.mainTexture = Up;
        SkyBox.transform.FindChild("Down").GetComponent<MeshRenderer>().material.mainTexture = Down;
        SkyBox.transform.FindChild("Left").GetComponent<MeshRenderer>().material.mainTexture = Left;
        SkyBox.transform.FindChild("Right").GetComponent<MeshRenderer>().material.mainTexture = Right;
        GameObject Panoramic = Instantiate(Resources.Load("UserVR/Panoramic")) as GameObject;
        Panoramic.name = "Panoramic";
        Panoramic.transform.position = Vector3.zero;
        Panoramic.GetComponent<UserVRController>().Sky = SkyBox;
        // The UI camera and canvas are hidden while the panorama is shown.
        MenuController.Init.UICanvas.worldCamera.gameObject.SetActive(false);
        MenuController.Init.UICanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// 隐藏面板
    /// </summary>
    public void HidePanel()
    {
        // Slides the panel out to x = 415 over 0.3 s, then destroys its items, so the next
        // ShowPanel rebuilds them.
        Panel.DOAnchorPosX(415, 0.3f).OnComplete(() =>
        {
            GlobalClass.ClearList(List);
            Panel.gameObject.SetActive(false);
        });
    
    }
}
