/*
 * Builds a product-series menu as a flat, indented list of TreeViewItem buttons from parent-linked
 * TreeNode records. Initialize clears the list and adds every node under rootId depth-first, so
 * each child directly follows its parent, indented four spaces per level. It records the first
 * leaf as the default selection and then calls MenuStart. Clicking an item makes it SelectItem,
 * toggles the visibility of a parent's descendants, then calls MenuClick.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// 菜单树节点(GlobalClass.ProductMenuNodes的元素)
/// </summary>
public class TreeNode
{
    public string Id;
    public string ParentId;
    public string Title;

    public TreeNode(string id, string parentId, string title)
    {
        Id = id;
        ParentId = parentId;
        Title = title;
    }
}

/// <summary>
/// 菜单树中的一项(加在"Prefabs/TreeViewItem"实例上)
/// </summary>
public class TreeViewItem : MonoBehaviour
{
    public TreeNode Data;
    public bool HaveChild;
    /// <summary>
    /// Items start expanded, which matches their children being active when they are created.
    /// </summary>
    public bool Expanded = true;
    public List<TreeViewItem> Children = new List<TreeViewItem>();
}

/// <summary>
/// 产品系列菜单树
/// </summary>
public class MyTreeView : MonoBehaviour
{
    public RectTransform Content;                       //菜单列表
    public Action<MyTreeView> MenuStart;                //菜单建好后(Product.MenuStart)
    public Action<MyTreeView> MenuClick;                //菜单点击(Product.MenuClick)
    [NonSerialized] public string FristSelectItemId = string.Empty;
    [NonSerialized] public TreeViewItem SelectItem;

    public void Initialize(List<TreeNode> nodes, string rootId)
    {
        GlobalClass.ClearList(Content);
        SelectItem = null;
        // Reset so that the first leaf of the new tree becomes the default, not one from a
        // previous build.
        FristSelectItemId = string.Empty;
        AddItems(nodes, rootId, 0, null);
        if (MenuStart != null)
        {
            MenuStart(this);
        }
    }

    private void AddItems(List<TreeNode> nodes, string parentId, int depth, TreeViewItem parent)
    {
        // Each level scans the whole node list, so siblings appear in list order and building
        // visits about nodes times items entries.
        foreach (TreeNode node in nodes)
        {
            if (node.ParentId != parentId)
            {
                continue;
            }
            GameObject go = Instantiate(Resources.Load("Prefabs/TreeViewItem")) as GameObject;
            go.name = node.Id;
            go.transform.SetParent(Content, false);
            go.transform.Find("Text").GetComponent<Text>().text = new string(' ', depth * 4) + node.Title;
            TreeViewItem item = go.AddComponent<TreeViewItem>();
            item.Data = node;
            go.GetComponent<Button>().onClick.AddListener(() => Item_Click(item));
            if (parent != null)
            {
                parent.HaveChild = true;
                parent.Children.Add(item);
            }
            // Children are added before the leaf check below, so HaveChild is already correct for
            // this item.
            AddItems(nodes, node.Id, depth + 1, item);
            //第一个叶子节点为默认选中
            if (!item.HaveChild && FristSelectItemId == string.Empty)
            {
                FristSelectItemId = node.Id;
                SelectItem = item;
            }
        }
    }

    private void Item_Click(TreeViewItem item)
    {
        SelectItem = item;
        if (item.HaveChild)
        {
            item.Expanded = !item.Expanded;
            // Collapsing hides all descendants. Expanding shows the children, and only those
            // grandchildren whose own parent is still expanded.
            ShowChildren(item, item.Expanded);
        }
        if (MenuClick != null)
        {
            MenuClick(this);
        }
    }

    private void ShowChildren(TreeViewItem item, bool show)
    {
        foreach (TreeViewItem child in item.Children)
        {
            child.gameObject.SetActive(show);
            // Passing show && child.Expanded keeps a collapsed child's subtree hidden when an
            // ancestor is reopened.
            ShowChildren(child, show && child.Expanded);
        }
    }
}
