using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// A scrolling list of rows (UIItemBase). Callers add a row with AddItem, fill it with Bind and lay
/// the rows out with UpdateItems. A click picks a row: alone, or added to and removed from the
/// picks with Ctrl, or a range with Shift; a ToggleListItem row is toggled by a plain click.
/// Every pick made by a click, and by Pick, is reported through onPick. A double click reports
/// through onDoublePick. While useDragdropOrScroll is set, dropping a dragged row on another moves
/// it to that row's place and reports through onDrop; otherwise a drag scrolls the list.
/// </summary>
public class UIList3 : CachedComponentBase
{
	/// <summary>
	/// The row to copy for each AddItem. Without one, a UIListItem3 with a label and a texture is
	/// made.
	/// </summary>
	public GameObject itemPrefab;
	public bool useDragdropOrScroll;

	public List<UIItemBase> items = new List<UIItemBase>();

	public Action<UIItemBase> onPick;
	public Action<UIItemBase> onDoublePick;
	public Action onDrop;

	[SerializeField]
	private int _toleranceCount = 6;

	private List<UIItemBase> _pickedItems = new List<UIItemBase>();
	// The index of the row shown at the top; fractions are allowed.
	private float _scroll;
	// The row a Shift-click range starts from.
	private UIItemBase _anchor;
	private UIItemBase _dragged;
	private float _dragOffset;

	// The distance between rows, in UI units.
	private const float ItemHeight = 40f;
	// A wheel step of 0.1 moves one row.
	private const float RowsPerScrollUnit = 10f;

	/// <summary>
	/// The picked rows, first pick first. Callers may change this list directly.
	/// </summary>
	public List<UIItemBase> PickedItems
	{
		get { return _pickedItems; }
	}

	public UIItemBase PickedFirst
	{
		get { return _pickedItems.Count > 0 ? _pickedItems[0] : null; }
	}

	public int ItemCount
	{
		get { return items.Count; }
	}

	/// <summary>
	/// How many rows the list shows at once.
	/// </summary>
	public int ToleranceCount
	{
		get { return _toleranceCount; }
		set { _toleranceCount = value; }
	}

	/// <summary>
	/// Appends an empty row at the next index.
	/// </summary>
	public void AddItem()
	{
		int index = items.Count;
		GameObject go;
		UIItemBase item = null;

		if (itemPrefab != null)
		{
			go = (GameObject)Instantiate(itemPrefab);
			item = go.GetComponent<UIItemBase>();
			if (item == null)
				item = go.AddComponent<UIListItem3>();
		}
		else
		{
			go = new GameObject();
			UIListItem3 row = go.AddComponent<UIListItem3>();
			row.label = AddChild(go, "Label").AddComponent<UILabel>();
			row.texture = AddChild(go, "Texture").AddComponent<UITexture>();
			item = row;
		}

		go.layer = CachedGameObject.layer;
		Transform t = go.transform;
		t.parent = CachedTransform;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		if (!go.activeSelf)
			go.SetActive(true);

		item.List = this;
		item.ItemID = index;
		items.Add(item);
		Place(item);
	}

	/// <summary>
	/// Copies data's values into the row at index.
	/// </summary>
	public void Bind(int index, DataListItem data)
	{
		if (index < 0 || index >= items.Count || data == null)
			return;
		items[index].Bind(data);
	}

	/// <summary>
	/// Lays every row out at its place, keeping the scroll within the rows.
	/// </summary>
	public void UpdateItems()
	{
		_scroll = ClampScroll(_scroll);
		for (int i = 0; i < items.Count; i++)
			Place(items[i]);
	}

	/// <summary>
	/// Removes every row and pick.
	/// </summary>
	public void Clear()
	{
		foreach (UIItemBase item in items)
		{
			if (item == null)
				continue;
			item.List = null;
			GameObject go = item.CachedGameObject;
			go.SetActive(false);
			if (Application.isPlaying)
				Destroy(go);
			else
				DestroyImmediate(go);
		}
		items.Clear();
		_pickedItems.Clear();
		_anchor = null;
		_dragged = null;
		_dragOffset = 0f;
		_scroll = 0f;
	}

	/// <summary>
	/// Unpicks every row (marking it Normal) without reporting it.
	/// </summary>
	public void ResetPickedItems()
	{
		foreach (UIItemBase item in _pickedItems)
		{
			if (item != null)
				item.SelectedState = SelectedState.Normal;
		}
		foreach (UIItemBase item in items)
		{
			if (item != null && item.SelectedState == SelectedState.Selected1)
				item.SelectedState = SelectedState.Normal;
		}
		_pickedItems.Clear();
	}

	public void Pick(int index)
	{
		Pick(index, SelectedState.Selected1);
	}

	/// <summary>
	/// Makes the row at index the only pick, marked with state, and reports it through onPick. An
	/// index outside the rows does nothing.
	/// </summary>
	public void Pick(int index, SelectedState state)
	{
		if (index < 0 || index >= items.Count)
			return;

		UIItemBase item = items[index];
		ResetPickedItems();
		item.SelectedState = state;
		if (state == SelectedState.Selected1)
			_pickedItems.Add(item);
		_anchor = item;

		if (onPick != null)
			onPick(item);
	}

	public void ForceMultiPick(int index)
	{
		ForceMultiPick(index, SelectedState.Selected1, false);
	}

	/// <summary>
	/// Adds the row at index to the picks, marked with state, keeping the other picks. It is
	/// reported through onPick only when notify is true.
	/// </summary>
	public void ForceMultiPick(int index, SelectedState state, bool notify)
	{
		if (index < 0 || index >= items.Count)
			return;

		UIItemBase item = items[index];
		item.SelectedState = state;
		if (state == SelectedState.Selected1 && !_pickedItems.Contains(item))
			_pickedItems.Add(item);

		if (notify && onPick != null)
			onPick(item);
	}

	/// <summary>
	/// What a click on the row does: with Ctrl (or on a ToggleListItem) the row is added to or
	/// removed from the picks; with Shift the rows from the last clicked one to this one become
	/// the picks; otherwise the row becomes the only pick. Then onPick gets the row. A disabled row
	/// does nothing.
	/// </summary>
	public void PickProcess(UIItemBase item)
	{
		if (item == null || !item.IsEnabled || !items.Contains(item))
			return;

		bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

		if (ctrl || item is ToggleListItem)
		{
			if (_pickedItems.Contains(item))
			{
				_pickedItems.Remove(item);
				item.SelectedState = SelectedState.Normal;
			}
			else
			{
				item.SelectedState = SelectedState.Selected1;
				_pickedItems.Add(item);
			}
			_anchor = item;
		}
		else if (shift && _anchor != null && items.Contains(_anchor))
		{
			int from = items.IndexOf(_anchor);
			int to = items.IndexOf(item);
			int step = to >= from ? 1 : -1;

			ResetPickedItems();
			for (int i = from; ; i += step)
			{
				UIItemBase row = items[i];
				if (row.IsEnabled || row == _anchor)
				{
					row.SelectedState = SelectedState.Selected1;
					_pickedItems.Add(row);
				}
				if (i == to)
					break;
			}
		}
		else
		{
			ResetPickedItems();
			item.SelectedState = SelectedState.Selected1;
			_pickedItems.Add(item);
			_anchor = item;
		}

		if (onPick != null)
			onPick(item);
	}

	/// <summary>
	/// Scrolls as little as needed to show the first pick.
	/// </summary>
	public void AutoScroll()
	{
		UIItemBase first = PickedFirst;
		if (first == null)
			return;

		float top = _scroll;
		int visible = Mathf.Max(1, _toleranceCount);
		if (first.ItemID < top)
			top = first.ItemID;
		else if (first.ItemID > top + visible - 1)
			top = first.ItemID - visible + 1;
		FocusByFloatIndex(top);
	}

	/// <summary>
	/// Scrolls so that the row at place top is shown first, as far as the rows allow.
	/// </summary>
	public void FocusByFloatIndex(float top)
	{
		_scroll = ClampScroll(top);
		for (int i = 0; i < items.Count; i++)
			Place(items[i]);
	}

	/// <summary>
	/// Sorts items by the value in column attributeIndex, smallest first; rows with equal values
	/// keep their order. Reorder then lays them out in the new order.
	/// </summary>
	public void AscendingSortBy<T>(int attributeIndex)
	{
		List<UIItemBase> sorted = items.OrderBy(item => SortKey<T>(item, attributeIndex), Comparer<T>.Default).ToList();
		items.Clear();
		items.AddRange(sorted);
	}

	/// <summary>
	/// Numbers the rows' ItemID by their order in items and lays them out.
	/// </summary>
	public void Reorder()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].ItemID = i;
			Place(items[i]);
		}
	}

	/// <summary>
	/// Moves the row whose ItemID is id to that place.
	/// </summary>
	public void RepositeByID(int id)
	{
		foreach (UIItemBase item in items)
		{
			if (item != null && item.ItemID == id)
				Place(item);
		}
	}

	internal void OnItemClick(UIItemBase item)
	{
		if (item.IsEnabled)
			PickProcess(item);
	}

	internal void OnItemDoubleClick(UIItemBase item)
	{
		if (item.IsEnabled && onDoublePick != null)
			onDoublePick(item);
	}

	internal void OnItemDrag(UIItemBase item, Vector2 delta)
	{
		if (useDragdropOrScroll)
		{
			// The dragged row follows the pointer until it is dropped or let go.
			if (_dragged != item)
			{
				_dragged = item;
				_dragOffset = 0f;
			}
			_dragOffset += delta.y;
			Place(item);
		}
		else
		{
			FocusByFloatIndex(_scroll + delta.y / ItemHeight);
		}
	}

	internal void OnItemRelease(UIItemBase item)
	{
		if (_dragged != item)
			return;
		_dragged = null;
		_dragOffset = 0f;
		Place(item);
	}

	/// <summary>
	/// Moves the dragged row to the target row's place: before it when dragged up, after it when
	/// dragged down.
	/// </summary>
	internal void OnItemDrop(UIItemBase target, GameObject draggedObject)
	{
		if (!useDragdropOrScroll || draggedObject == null)
			return;

		UIItemBase dragged = draggedObject.GetComponent<UIItemBase>();
		if (dragged == null || dragged == target || !items.Contains(dragged) || !items.Contains(target))
			return;

		int index = items.IndexOf(target);
		items.Remove(dragged);
		items.Insert(index, dragged);

		_dragged = null;
		_dragOffset = 0f;
		Reorder();

		if (onDrop != null)
			onDrop();
	}

	internal void OnItemScroll(float delta)
	{
		FocusByFloatIndex(_scroll - delta * RowsPerScrollUnit);
	}

	private void Place(UIItemBase item)
	{
		if (item == null)
			return;

		float y = -(item.ItemID - _scroll) * ItemHeight;
		if (item == _dragged)
			y += _dragOffset;
		item.CachedTransform.localPosition = new Vector3(0f, y, 0f);
		item.CachedGameObject.name = "Item" + item.ItemID;
	}

	private float ClampScroll(float top)
	{
		float max = Mathf.Max(0f, items.Count - Mathf.Max(1, _toleranceCount));
		return Mathf.Clamp(top, 0f, max);
	}

	private static T SortKey<T>(UIItemBase item, int attributeIndex)
	{
		DataListItem data = item != null ? item.GetData() : null;
		if (data == null || attributeIndex < 0 || attributeIndex >= data.attributes.Length)
			return default(T);
		object value = data.attributes[attributeIndex];
		return value is T ? (T)value : default(T);
	}

	private static GameObject AddChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.layer = parent.layer;
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		return child;
	}
}
