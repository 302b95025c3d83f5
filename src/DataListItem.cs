using UnityEngine;

/// <summary>
/// The values of one list row, by column. UIList3.Bind copies them into the row, so one instance
/// can be refilled and bound for every row.
/// </summary>
public class DataListItem
{
	public object[] attributes;

	public DataListItem(int count)
	{
		attributes = new object[count];
	}
}
