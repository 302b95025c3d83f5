using UnityEngine;

/// <summary>
/// How a list row is marked. Selected1 is a picked row; Normal and Deselected are both unpicked.
/// </summary>
public enum SelectedState
{
	Normal,
	Selected1,
	Deselected,
}
