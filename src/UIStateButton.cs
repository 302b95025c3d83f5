using UnityEngine;

/// <summary>
/// A button that shows one of its labels for each state of what it controls; the owner switches
/// them through labelColorControllers (the play button shows element 0 while idle and element 1
/// while playing).
/// </summary>
public class UIStateButton : UICommonButton
{
}
