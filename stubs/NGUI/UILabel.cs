// A small replacement for the NGUI library, written for this project from its callers: a text label.
using UnityEngine;

/// <summary>
/// Keeps the text it is given, and how it would be laid out.
/// </summary>
public class UILabel : UIWidget
{
	public bool multiLine = true;

	[SerializeField]
	private string mText = "";

	public string text
	{
		get
		{
			return mText;
		}
		set
		{
			mText = value;
		}
	}
}
