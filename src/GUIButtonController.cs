/*
 * Turns the pointer events that reach this object into one configured action. When an event
 * matches `trigger`, `Send` either sends a message to a target object or logs that the button does
 * nothing, and it may then open a window. `Awake` fills an unset target and an unset function name
 * from the `ButtonMethodHandle` singleton. For the `OnDelegate` trigger, `Awake` also hooks the
 * click delegate of the window's ok button. `Start` sets a flag so that `OnEnable` replays hover
 * state only after the first start.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class GUIButtonController : CachedComponentBase
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
		OnDelegate,
	}
	/// <summary>
	/// The one event kind that makes `Send` fire; every other handler returns without acting.
	/// </summary>
	public Trigger trigger;
	public bool _sendMessage;
	public string functionName = "default";
	public GameObject target;
	public bool useProperty;
	public MethodName _property = MethodName.None;
	public bool _OpenTargetWindow;
	public Window _targetWindow;
	public bool includeChildren;

	int	_buttonCode;
	bool mStarted;
	bool mHighlighted;

	// Use this for initialization
	void Awake()
	{
		if (ButtonMethodHandle.Instance != null)
		{
			if (target == null && ButtonMethodHandle.Instance._targetObject != null)
			{
				target = ButtonMethodHandle.Instance._targetObject;
			}
			// An empty name or the literal "default" counts as unset, so a name set on the
			// component wins over the shared one.
			if (string.IsNullOrEmpty(functionName) || functionName.Equals("default"))
			{
				if (!string.IsNullOrEmpty(ButtonMethodHandle.Instance._methodName))
				{
					functionName = ButtonMethodHandle.Instance._methodName;
				}
			}
		}

		UICommonButton commonButton = GetComponent<UICommonButton>();
		// `OnDelegate` is hooked only when this button is its window's ok button.
		if (commonButton != null)
			if (trigger == Trigger.OnDelegate)
				if (commonButton.window != null)
					if (commonButton.window.okButton == commonButton)
					{
						commonButton.onClick += OnDelegate;
					}
	}
	void Start()
	{
		mStarted = true;
	}
	void OnEnable()
	{
		// `mHighlighted` holds the last hover state, so a button re-enabled under the pointer
		// checks it again.
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(CachedGameObject));
	}
	void OnHover(bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
					(!isOver && trigger == Trigger.OnMouseOut)) Send();
			mHighlighted = isOver;
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
					(!isPressed && trigger == Trigger.OnRelease)) Send();
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			if (trigger == Trigger.OnClick)
			{
				Send();
			}
		}
	}
	void OnDoubleClick()
	{
		if (enabled)
		{
			if (trigger == Trigger.OnDoubleClick)
			{
				Send();
			}
		}
	}
	
	void OnDelegate()
	{
		if (enabled)
		{
			if (trigger == Trigger.OnDelegate)
			{
				Send();
			}
		}
	}
	void Send()
	{
		UICommonButton commonButton = GetComponent<UICommonButton>();
		// A disabled button, or one showing a long tooltip, ignores the event, and the window
		// below is not opened either.
		if(commonButton != null && commonButton.IsEnabled == false)
		{
			return;
		}

		if (commonButton != null && commonButton.isLongTooltip)
		{
			return;
		}

		if (_sendMessage)
		{
			if (string.IsNullOrEmpty(functionName))
				return;
			
			if (target == null) 
				target = CachedGameObject;

			// Argument order: with `includeChildren` each child gets this object, else the
			// property as an int, else the digits of this object's name, else this object.
			if(includeChildren)
			{
				Transform[] children = target.GetComponentsInChildren<Transform>();
				for(int i =0, imax = children.Length; i < imax; ++i)
				{
					Transform child = children[i];
					child.gameObject.SendMessage(functionName, CachedGameObject, SendMessageOptions.DontRequireReceiver);
				}
			}
			else if (useProperty)
			{
				Debug.Log(_property);
				target.SendMessage(functionName, (int)_property, SendMessageOptions.DontRequireReceiver);
			}
			else if (GetCode())
			{
				// An object named "Slot12" sends 12, while a name without digits fails the parse
				// and sends this object instead.
				target.SendMessage(functionName, _buttonCode, SendMessageOptions.DontRequireReceiver);	
			}
			else
			{
				target.SendMessage(functionName, CachedGameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Debug.Log("Button : " + CachedGameObject.name + " doesn't work!!");
		}

		// This runs whether or not a message was sent, and the window is activated before `Open`
		// is called.
		if (_targetWindow != null && _OpenTargetWindow)
		{
			if (!_targetWindow.CachedGameObject.activeSelf)
				_targetWindow.CachedGameObject.SetActive(true);
			_targetWindow.Open();
		}
	}

	bool GetCode()
	{
		// Every non-digit is removed, so "a1b2" becomes "12"; a failed parse leaves the code at 0.
		string number = Regex.Replace(CachedGameObject.name, @"\D", string.Empty);
		return int.TryParse(number, out _buttonCode);
	}
}
