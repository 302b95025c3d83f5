using UnityEngine;

/// <summary>
/// A row that is checked while it is picked: a click in the list toggles it without touching the
/// other rows. The check is kept in the row's data at column 2 (SelectWindow.CategoryCollum.IsCheck),
/// and checking the row marks it Selected1.
/// </summary>
public class ToggleListItem : UIListItem3
{
	private const int CheckColumn = (int)SelectWindow.CategoryCollum.IsCheck;

	private bool _syncing;

	/// <summary>
	/// Checks or unchecks the row, marks it Selected1 or Normal, and stores the check in its data.
	/// The list's PickedItems is left to the caller.
	/// </summary>
	public void ToggleCheck(bool check)
	{
		SetCheck(check);

		_syncing = true;
		SelectedState = check ? SelectedState.Selected1 : SelectedState.Normal;
		_syncing = false;
	}

	protected override void OnSelectedStateChanged()
	{
		if (!_syncing)
			SetCheck(SelectedState == SelectedState.Selected1);
	}

	private void SetCheck(bool check)
	{
		DataListItem data = GetData();
		if (data != null && data.attributes.Length > CheckColumn)
			data.attributes[CheckColumn] = check;
	}
}
