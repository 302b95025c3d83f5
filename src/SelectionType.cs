using UnityEngine;

/// <summary>
/// What the selection holds; it picks the panel BottomUI shows.
/// </summary>
public enum SelectionType
{
	None,
	SinglePart,
	MultiPart,
	Group,
	SingleFixer,
	MultiFixer,
	SingleCable,
	MultiCable,
	SingleHole,
	MultiHole,
	SinglePort,
	Event,
	EventEdited,
	ToEditEvent,
}
