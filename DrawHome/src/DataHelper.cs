/*
 * Looks up a scene number in the bundled SceneData.xml and returns its style and type attributes.
 */
using System.Xml;

/// <summary>
/// 场景数据（Resources/SceneData.xml）
/// </summary>
public static class DataHelper
{
    /// <summary>
    /// 返回 [风格, 空间类型]，未知场景为空字符串
    /// </summary>
    public static string[] GetSceneStyleAndType(string sceneNumber)
    {
        foreach (XmlNode node in GlobalClass.LoadData("SceneData.xml").SelectNodes("note/scene"))
        {
            // A linear scan that loads the file again on every call. It throws if a scene node
            // lacks a number, style or type attribute.
            if (node.Attributes["number"].Value == sceneNumber)
            {
                return new string[] { node.Attributes["style"].Value, node.Attributes["type"].Value };
            }
        }
        return new string[] { string.Empty, string.Empty };
    }
}
