using UnityEngine;

/// <summary>
/// One row of a UIList3. The row keeps its own copy of the values bound to it and shows the first
/// text value on its label. It passes the NGUI messages it gets (click, double click, drag, drop,
/// wheel) to its list, which does the picking, scrolling and reordering.
/// </summary>
public class UIItemBase : CachedComponentBase
{
	public UILabel label;
	public string tooltipText;

	[SerializeField]
	private int _itemID;
	[SerializeField]
	private bool _isEnabled = true;
	[SerializeField]
	private SelectedState _selectedState = SelectedState.Normal;

	private DataListItem _data;
	private UIList3 _list;

	/// <summary>
	/// The row's place in the list's order; the list lays the row out at this place.
	/// </summary>
	public int ItemID
	{
		get { return _itemID; }
		set { _itemID = value; }
	}

	/// <summary>
	/// The row's index in its list's items, or -1 outside a list.
	/// </summary>
	public int ItemIndex
	{
		get { return _list != null ? _list.items.IndexOf(this) : -1; }
	}

	/// <summary>
	/// A disabled row ignores clicks and double clicks.
	/// </summary>
	public bool IsEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}

	/// <summary>
	/// How the row is marked. Setting it does not change the list's PickedItems.
	/// </summary>
	public SelectedState SelectedState
	{
		get { return _selectedState; }
		set
		{
			_selectedState = value;
			OnSelectedStateChanged();
		}
	}

	internal UIList3 List
	{
		get { return _list; }
		set { _list = value; }
	}

	/// <summary>
	/// The row's own copy of the values bound to it, or null before Bind.
	/// </summary>
	public DataListItem GetData()
	{
		return _data;
	}

	public T GetData<T>(int index)
	{
		return (T)_data.attributes[index];
	}

	/// <summary>
	/// Copies the values, so the caller may refill the same DataListItem for the next row.
	/// </summary>
	internal void Bind(DataListItem data)
	{
		_data = new DataListItem(data.attributes.Length);
		System.Array.Copy(data.attributes, _data.attributes, data.attributes.Length);
		Refresh();
	}

	/// <summary>
	/// Shows the values: the label shows the first text value.
	/// </summary>
	protected virtual void Refresh()
	{
		if (label == null || _data == null)
			return;

		foreach (object value in _data.attributes)
		{
			string text = value as string;
			if (text != null)
			{
				label.text = text;
				return;
			}
		}
	}

	protected virtual void OnSelectedStateChanged()
	{
	}

	void OnClick()
	{
		if (_list != null)
			_list.OnItemClick(this);
	}

	void OnDoubleClick()
	{
		if (_list != null)
			_list.OnItemDoubleClick(this);
	}

	void OnPress(bool pressed)
	{
		if (!pressed && _list != null)
			_list.OnItemRelease(this);
	}

	void OnDrag(Vector2 delta)
	{
		if (_list != null)
			_list.OnItemDrag(this, delta);
	}

	/// <summary>
	/// NGUI sends it to the row under the pointer when a dragged object is let go there.
	/// </summary>
	void OnDrop(GameObject dragged)
	{
		if (_list != null)
			_list.OnItemDrop(this, dragged);
	}

	void OnScroll(float delta)
	{
		if (_list != null)
			_list.OnItemScroll(delta);
	}

	void OnTooltip(bool show)
	{
		UITooltip.ShowText(CachedGameObject, show ? tooltipText : null);
	}
}
