using UnityEngine;

/// <summary>
/// Puts text into a UILabel. Text set through text is a localisation key: the label shows its
/// translation, and shows it again in the new language when the language changes. Text set
/// through textonly is shown as it is and is never translated.
/// </summary>
public class LocalizedLabel : CachedComponentBase
{
	public UILabel label;

	[SerializeField]
	private string _key;

	/// <summary>
	/// Sets the key to localise; reads the text the label shows.
	/// </summary>
	public string text
	{
		get { return Label != null ? Label.text : string.Empty; }
		set
		{
			_key = value;
			Localize();
		}
	}

	public string textonly
	{
		set
		{
			_key = null;
			if (Label != null)
				Label.text = value;
		}
	}

	private UILabel Label
	{
		get
		{
			if (label == null)
				label = GetComponent<UILabel>();
			return label;
		}
	}

	void OnEnable()
	{
		Localize();
	}

	/// <summary>
	/// Sent to every active object by Localization after the language changes.
	/// </summary>
	void OnLocalize(Localization localization)
	{
		Localize();
	}

	private void Localize()
	{
		if (_key == null || Label == null)
			return;
		Label.text = Localization.Localize(_key);
	}
}
