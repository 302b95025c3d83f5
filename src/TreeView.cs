/*
 * Draws a scrollable tree of TreeItem nodes as indented buttons and keeps one selected item. A
 * hidden root holds the top-level items. AddItem links each child to its parent and to its
 * previous sibling, and ClearItem empties the root and drops the selection. OnGUI walks the items
 * depth-first, indenting each level and drawing the selected item in a bold yellow style. It
 * returns true when any button was clicked in that pass. TreeItem.path joins pathName values with
 * '/' from the top-level ancestor down.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class TreeView
{
    /// <summary>
    /// Never drawn. Its _isRoot flag stops the path walk at the top-level items.
    /// </summary>
    private TreeItem _root;
    private TreeItem _selectedItem;
    private Vector2 _scrollPos;
    private GUIStyle _normalStyle;
    private GUIStyle _selectionStyle;

    public float itemHeight = 20f;
    private float _spaceWidth = 20f;

    public TreeView()
    {
        _root = new TreeItem();
        _root._isRoot = true;
    }

    public bool OnGUI(Rect rect)
    {
        bool changed = false;

        #region Custom Style
        // The styles are built on first use inside OnGUI, because GUI.skin is only readable during
        // GUI calls.
        if (_normalStyle == null)
        {
            _normalStyle = new GUIStyle(GUI.skin.button);
            _normalStyle.alignment = TextAnchor.MiddleLeft;
        }
        if (_selectionStyle == null)
        {
            _selectionStyle = new GUIStyle(GUI.skin.button);
            // Uses the pressed background as the normal one, so the selected button looks held
            // down.
            _selectionStyle.normal.background = _selectionStyle.active.background;
            _selectionStyle.fontStyle = FontStyle.Bold;
            _selectionStyle.normal.textColor = Color.yellow;
            _selectionStyle.alignment = TextAnchor.MiddleLeft;
        }
        #endregion

        GUI.Box(rect, string.Empty);

        // An empty tree draws only the frame.
        if (_root._childs.Count > 0)
        {
            // Insets the scroll area by 3 px on each side.
            Rect scrollRect = new Rect(rect.x + 3, rect.y + 3, rect.width - 6, rect.height - 6);

            GUILayout.BeginArea(scrollRect);
            _scrollPos = GUILayout.BeginScrollView(_scrollPos);
            foreach (TreeItem item in _root._childs)
            {
                changed |= OnGUIItem(item, 0);
            }

            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        return changed;
    }

    private bool OnGUIItem(TreeItem item, int level)
    {
        bool changed = false;

        GUILayout.BeginHorizontal();
        // Indents 20 px per level, so a level-2 item starts 40 px in.
        GUILayout.Space(_spaceWidth * level);

        GUIStyle style = _normalStyle;
        // TreeItem does not override Equals, so only the same instance matches.
        if (_selectedItem != null && _selectedItem.Equals(item))
        {
            style = _selectionStyle;
        }

        if (GUILayout.Button(item._guiContent, style, GUILayout.Height(itemHeight)))
        {
            _selectedItem = item;
            changed = true;
        }

        GUILayout.EndHorizontal();

        foreach (TreeItem child in item._childs)
        {
            // Children are drawn after their parent, one level deeper. ORing the results makes a
            // click at any depth report true.
            changed |= OnGUIItem(child, level + 1);
        }

        return changed;
    }

    public TreeItem selectedItem { get { return _selectedItem; } set { _selectedItem = value; } }

    #region Item
    public void ClearItem()
    {
        _root._childs.Clear();
        _selectedItem = null;
    }

    public TreeItem AddItem(TreeItem child)
    {
        return AddItem(_root, child);
    }

    public TreeItem AddItem(TreeItem parent, TreeItem child)
    {
        parent._childs.Add(child);

        child._parent = parent;

        // Links the child to the sibling added before it. Adding a third child sets its _prev to
        // the item at index 1 and that item's _next to the new child.
        if (parent._childs.Count > 1)
        {
            child._prev = parent._childs[parent._childs.Count - 2];
            child._prev._next = child;
        }
        else
        {
            child._prev = null;
        }
        child._next = null;

        return child;
    }
    #endregion
}

[Serializable]
public class TreeItem
{
    public string pathName;

    internal bool _isRoot;
    internal TreeItem _parent;
    internal TreeItem _next;
    internal TreeItem _prev;
    internal List<TreeItem> _childs;
    internal GUIContent _guiContent;

    public TreeItem()
    {
        _guiContent = new GUIContent();

        _childs = new List<TreeItem>();
    }

    public TreeItem(string name, Texture image, string pathName)
        : this()
    {
        _guiContent.text = name;
        _guiContent.image = image;
        this.pathName = pathName;
    }

    public string name { get { return _guiContent.text; } set { _guiContent.text = value; } }
    public Texture image { get { return _guiContent.image; } set { _guiContent.image = value; } }
    public string path
    {
        get
        {
            string fullPath = pathName;
            // The walk goes up to the top-level item, prefixing each ancestor. Items a > b > c
            // under the root give "a/b/c"; a top-level item returns just its pathName.
            for (TreeItem t = _parent; t != null; t = t._parent)
            {
                if (t._isRoot)
                    break;
                fullPath = fullPath.Insert(0, t.pathName + "/");
            }
            return fullPath;
        }
    }
}
