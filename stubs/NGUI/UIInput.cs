// A small replacement for the NGUI library, written for this project from its callers: a text input without a caret.
using UnityEngine;

/// <summary>
/// Keeps the typed text and shows it in its label. The host gives an input keyboard focus through
/// `selected` (UICamera.selectedObject) and sends the typed text to it as the message OnInput:
/// "\b" removes the last character, Enter ("\n" or "\r") submits, unless the label is multi-line
/// and Ctrl is held, which adds a new line.
/// </summary>
public class UIInput : CachedComponentBase
{
	/// <summary>
	/// Checks one typed character against the text so far; returning 0 rejects it.
	/// </summary>
	public delegate char Validator(string currentText, char nextChar);

	public delegate void OnSubmit(string inputString);

	/// <summary>
	/// The input being submitted, while its handlers run.
	/// </summary>
	public static UIInput current;

	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public Validator validator;
	public OnSubmit onSubmit;

	protected string mText = "";
	protected bool mDoInit = true;

	/// <summary>
	/// The text. Setting it shows it in the label and sends no message.
	/// </summary>
	public string text
	{
		get
		{
			if (mDoInit)
				Init();
			return mText;
		}
		set
		{
			if (mDoInit)
				Init();
			mText = value != null ? value : "";
			UpdateLabel();
		}
	}

	/// <summary>
	/// Whether this input has keyboard focus.
	/// </summary>
	public bool selected
	{
		get
		{
			return UICamera.selectedObject == CachedGameObject;
		}
		set
		{
			if (mDoInit)
				Init();
			if (value)
				UICamera.selectedObject = CachedGameObject;
			else if (UICamera.selectedObject == CachedGameObject)
				UICamera.selectedObject = null;
			UpdateLabel();
		}
	}

	/// <summary>
	/// Finds the label (the first UILabel at or below this object) when none is set.
	/// </summary>
	protected void Init()
	{
		mDoInit = false;
		if (label == null)
			label = GetComponentInChildren<UILabel>();
	}

	protected void UpdateLabel()
	{
		if (mDoInit)
			Init();
		if (label != null)
			label.text = mText;
	}

	void Update()
	{
		OnUpdate();
	}

	protected virtual void OnUpdate()
	{
		if (mDoInit)
			Init();
	}

	/// <summary>
	/// Typed text, taken only while the input has focus, is enabled and is active. Each change
	/// sends OnInputChanged to this object.
	/// </summary>
	protected virtual void OnInput(string input)
	{
		if (mDoInit)
			Init();

		if (!selected || !enabled || !NGUITools.GetActive(CachedGameObject))
			return;

		for (int i = 0, imax = input.Length; i < imax; ++i)
		{
			char c = input[i];

			if (c == 8)
			{
				if (mText.Length > 0)
				{
					mText = mText.Substring(0, mText.Length - 1);
					SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
				}
			}
			else if (c == '\r' || c == '\n')
			{
				if (label == null || !label.multiLine || (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)))
				{
					Submit();
					return;
				}

				if (validator != null)
					c = validator(mText, c);
				if (c == 0)
					continue;

				mText += "\n";
				SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
			}
			else if (c >= ' ')
			{
				if (validator != null)
					c = validator(mText, c);
				if (c == 0)
					continue;
				mText += c;
				SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
			}
		}
		UpdateLabel();
	}

	/// <summary>
	/// Calls onSubmit and sends functionName with the text to eventReceiver (this object when none
	/// is set), then gives up the focus.
	/// </summary>
	private void Submit()
	{
		current = this;
		if (onSubmit != null)
			onSubmit(mText);
		if (eventReceiver == null)
			eventReceiver = CachedGameObject;
		eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
		selected = false;
	}
}
