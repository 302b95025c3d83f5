// A small replacement for the NGUI library, written for this project from its callers: a label localised by its key.
using UnityEngine;

/// <summary>
/// Puts Localization.Localize(key) into the UILabel on its object: when it starts, each time it is
/// enabled again, on the "OnLocalize" message (a language change) and when Localize() is called.
/// </summary>
public class UILocalize : CachedComponentBase
{
	public string key;

	private UILabel mLabel;
	private string mLocalized;
	private bool mStarted = false;

	/// <summary>
	/// The UILabel on this object.
	/// </summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null)
				mLabel = GetComponent<UILabel>();
			return mLabel;
		}
	}

	void OnEnable()
	{
		if (mStarted)
			Localize();
	}

	void Start()
	{
		mStarted = true;
		Localize();
	}

	/// <summary>
	/// Answers the message that UIRoot.Broadcast sends after the language has changed.
	/// </summary>
	void OnLocalize()
	{
		Localize();
	}

	/// <summary>
	/// Called by Localize with the label's text when that text was changed from elsewhere since
	/// the last localisation. This base keeps its key.
	/// </summary>
	protected virtual void _ChangeKey(string text)
	{
	}

	/// <summary>
	/// Puts the localised value of the key into the label. An empty key leaves the label as it is.
	/// </summary>
	public virtual void Localize()
	{
		UILabel lbl = label;
		if (lbl == null)
			return;

		if (lbl.text != mLocalized)
			_ChangeKey(lbl.text);

		if (!string.IsNullOrEmpty(key))
			lbl.text = Localization.Localize(key);
		mLocalized = lbl.text;
	}
}
