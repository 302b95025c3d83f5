using UnityEngine;

/// <summary>
/// A message or question dialog: the text goes to textViewer, and the OK and Cancel buttons run
/// onOK and onCancel (see Window).
/// </summary>
public class UIConfirmWindow : Window
{
	public UITextViewer textViewer;
}
