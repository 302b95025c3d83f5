// A small replacement for the NGUI library, written for this project from its callers: a panel that groups widgets.
using UnityEngine;

/// <summary>
/// Groups the widgets below it. Nothing is drawn, so it holds no state.
/// </summary>
public class UIPanel : CachedComponentBase
{
}
