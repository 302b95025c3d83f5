/*
 * IMGUI list widgets: ItemView draws one boxed image with a centred caption, and ListView draws
 * ListItems as buttons in a scroll view, laid out either as a vertical list or as a gallery grid.
 * ListView keeps every added item in _items and a filtered subset in _filteredItems. Drawing and
 * every selection accessor (index, item, name or tag) refer to positions in the filtered subset.
 * SetFilter and ClearItem reset the selection, and OnGUI reports whether a button was clicked
 * during that call.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class ItemView
{
    public string text;
    public Texture image;

    #region function
    public void OnGUI(Rect rect)
    {
        GUI.Box(rect, string.Empty);

        // Insets the content 3 pixels per side within the box; the image is drawn square,
        // target.width on both sides, with the label below it.
        Rect target = new Rect(rect.x + 3, rect.y + 3, rect.width - 6, rect.height - 6);

        GUILayout.BeginArea(target);
        GUILayout.Box(image, new GUILayoutOption[] { GUILayout.Width(target.width), GUILayout.Height(target.width) });
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.alignment = TextAnchor.MiddleCenter;
        GUILayout.Label(text, style);
        GUILayout.EndArea();
    }
    #endregion
}
[System.Serializable]
public class ListView
{
    public enum ViewType
    {
        List, Gallery
    }

    #region field
    public ViewType viewType;

    /// <summary>
    /// All items ever added; _filteredItems is the subset that is shown, and the selection indexes
    /// into it.
    /// </summary>
    List<ListItem> _items;
    List<ListItem> _filteredItems;
    ListItem _selectedItem;

    Vector2 _scrollPos;
    GUIStyle _normalStyle;
    GUIStyle _selectionStyle;

    public Vector2 sizeItem = new Vector2(20.0f, 20.0f);
    /// <summary>
    /// Buttons per gallery row; not used in List view.
    /// </summary>
    public int numHorizontal = 4;

    int _selectedIndex = -1;
    #endregion

    #region properties
    public int selectedIndex
    {
        get
        {
            return _selectedIndex;
        }
        set
        {
            // Out-of-range values, including -1, clear the selection instead of throwing.
            if (value < 0 || value >= _filteredItems.Count)
            {
                _selectedIndex = -1;
                _selectedItem = null;
            }
            else
            {
                _selectedIndex = value;
                _selectedItem = _filteredItems[_selectedIndex];
            }
        }
    }
    public ListItem selectedItem
    {
        get
        {
            return _selectedItem;
        }
        set
        {
            // Looks the item up in the filtered list only; one not there clears the selection.
            _selectedIndex = _filteredItems.IndexOf(value);
            _selectedItem = null;
            if (_selectedIndex >= 0)
            {
                _selectedItem = _filteredItems[_selectedIndex];
            }
        }
    }
    public string selectedName
    {
        get
        {
            if(_selectedItem == null)
            {
                return null;
            }
            return _selectedItem.name;
        }
        set
        {
            // Selects the first filtered item whose name equals value; with no match the selection
            // is cleared.
            _selectedIndex = -1;
            _selectedItem = null;
            for (int i = 0; i < _filteredItems.Count; ++i)
            {
                ListItem item = _filteredItems[i];
                if (item.name.Equals(value) == true)
                {
                    _selectedIndex = i;
                    _selectedItem = item;
                    break;
                }
            }
        }
    }
    public string selectedTag
    {
        get
        {
            if (_selectedItem == null)
            {
                return null;
            }
            return _selectedItem.tag;
        }
        set
        {
            // Same search as selectedName, but matching on tag.
            _selectedIndex = -1;
            _selectedItem = null;
            for (int i = 0; i < _filteredItems.Count; ++i)
            {
                ListItem item = _filteredItems[i];
                if (item.tag.Equals(value) == true)
                {
                    _selectedIndex = i;
                    _selectedItem = item;
                    break;
                }
            }
        }
    }
    #endregion

    #region constructor
    public ListView()
    {
        _items = new List<ListItem>();
        _filteredItems = new List<ListItem>();
    }
    #endregion

    #region function
    public void AddItem(ListItem item)
    {
        // The item is also appended to the filtered list whatever the current filter is, so it
        // stays shown until SetFilter runs again.
        _items.Add(item);
        _filteredItems.Add(item);
    }

    public void ClearItem()
    {
        _items.Clear();
        _filteredItems.Clear();
        _selectedIndex = -1;
        _selectedItem = null;
    }

    /// <summary>
    /// Keeps, in their original order, the items whose filter string equals any of the given
    /// filters, so an empty array leaves nothing shown. Positions change, so the selection is
    /// cleared.
    /// </summary>
    public void SetFilter(string[] filters)
    {
        _filteredItems.Clear();

        foreach (ListItem item in _items)
        {
            foreach (string filter in filters)
            {
                if (item.filter.Equals(filter) == true)
                {
                    _filteredItems.Add(item);
                    break;
                }
            }
        }

        _selectedIndex = -1;
        _selectedItem = null;
    }

    public bool OnGUI(Rect rect)
    {
        bool ret = false;

        // Styles are built on the first call from the skin and viewType at that moment and then
        // reused; GUI.skin is only usable inside OnGUI.
        if (_normalStyle == null)
        {
            _normalStyle = new GUIStyle(GUI.skin.button);
            if (viewType == ViewType.List)
            {
                _normalStyle.alignment = TextAnchor.MiddleLeft;
            }
            else if (viewType == ViewType.Gallery)
            {
                _normalStyle.imagePosition = ImagePosition.ImageAbove;
            }
        }

        if (_selectionStyle == null)
        {
            _selectionStyle = new GUIStyle(GUI.skin.button);
            // The selected button uses the pressed background as its normal one, so it looks held
            // down.
            _selectionStyle.normal.background = _selectionStyle.active.background;

            if (viewType == ViewType.List)
            {
                _selectionStyle.fontStyle = FontStyle.Bold;
                _selectionStyle.normal.textColor = Color.yellow;
                _selectionStyle.alignment = TextAnchor.MiddleLeft;
            }
            else if (viewType == ViewType.Gallery)
            {
                _selectionStyle.imagePosition = ImagePosition.ImageAbove;
            }
        }

        GUI.Box(rect, string.Empty);

        // With no visible items only the empty box is drawn, and false is returned.
        if (_filteredItems.Count > 0)
        {
            Rect target = new Rect(rect.x + 3, rect.y + 3, rect.width - 6, rect.height - 6);

            GUILayout.BeginArea(target);
            _scrollPos = GUILayout.BeginScrollView(_scrollPos);

            if (viewType == ViewType.List)
            {
                GUIStyle s;
                for (int i = 0; i < _filteredItems.Count; ++i)
                {
                    s = _normalStyle;
                    if (_selectedIndex == i)
                    {
                        s = _selectionStyle;
                    }

                    ListItem item = _filteredItems[i];
                    // A click selects the item and makes this call return true; the new highlight
                    // shows from the next GUI event.
                    if (GUILayout.Button(item._guiContent, s, new GUILayoutOption[] { GUILayout.Height(sizeItem.y) }) == true)
                    {
                        ret = true;
                        _selectedIndex = i;
                        _selectedItem = item;
                    }
                }
            }
            else if (viewType == ViewType.Gallery)
            {
                GUIStyle s;
                bool beginHori = false;
                for (int i = 0; i < _filteredItems.Count; ++i)
                {
                    // A new row starts every numHorizontal items and closes the previous one: 10
                    // items at 4 per row give rows of 4, 4 and 2, and the last row is closed after
                    // the loop.
                    if (i % numHorizontal == 0)
                    {
                        if (beginHori == true)
                            GUILayout.EndHorizontal();

                        GUILayout.BeginHorizontal();
                        beginHori = true;
                    }

                    s = _normalStyle;
                    if (_selectedIndex == i)
                    {
                        s = _selectionStyle;
                    }

                    ListItem item = _filteredItems[i];
                    if (GUILayout.Button(item._guiContent, s, new GUILayoutOption[] { GUILayout.Width(sizeItem.x), GUILayout.Height(sizeItem.y) }) == true)
                    {
                        ret = true;
                        _selectedIndex = i;
                        _selectedItem = item;
                    }
                }

                if (beginHori == true)
                    GUILayout.EndHorizontal();
            }

            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        return ret;
    }
        #endregion
}
[System.Serializable]
public class ListItem
{
    public string tag;
    /// <summary>
    /// Holds the item's name and image; ListView passes it directly to GUILayout.Button.
    /// </summary>
    internal GUIContent _guiContent;
    /// <summary>
    /// Empty by default, so such an item passes SetFilter only when the filters include an empty
    /// string.
    /// </summary>
    public string filter = string.Empty;

    #region constructor
    public ListItem()
    {
        _guiContent = new GUIContent();
    }

    public ListItem(string name, Texture image, string tag)
        : this()
    {
        _guiContent.text = name;
        _guiContent.image = image;
        this.tag = tag;
    }

    public ListItem(string name, Texture image, string tag, string filter)
        : this()
    {
        _guiContent.text = name;
        _guiContent.image = image;
        this.tag = tag;
        this.filter = filter;
    }
    #endregion

    #region properties
    /// <summary>
    /// name and image read and write the same GUIContent that is drawn, so changes appear on the
    /// next draw.
    /// </summary>
    public string name
    {
        get { return _guiContent.text; }
        set { _guiContent.text = value; }
    }
    public Texture image
    {
        get { return _guiContent.image; }
        set { _guiContent.image = value; }
    }
    #endregion
}
