using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A dialog or panel. Open shows its content and runs onOpen; Close hides the content and runs
/// onClose. The window's own GameObject stays active while closed, so its Update and the
/// components beside it keep running; only its children are hidden. The OK and Cancel buttons
/// close the window and then run onOK or onCancel, in the same call, so a caller waiting for
/// IsOpened to turn false finds the handler's work done. The handlers are plain fields: callers
/// replace them with =, and they are kept after use.
/// </summary>
public class Window : CachedComponentBase
{
	public UILabel titleText;
	public UICommonButton okButton;
	public UICommonButton cancelButton;

	public Action onOpen;
	public Action onClose;
	public Action onOK;
	public Action onCancel;

	[SerializeField]
	private bool _isOpened;

	// True once Open or Close has been called, so Start leaves the state alone.
	private bool _stateSet;
	private bool _contentHidden;
	private List<GameObject> _hiddenChildren = new List<GameObject>();
	private UICommonButton _hookedOK;
	private UICommonButton _hookedCancel;

	public bool IsOpened
	{
		get { return _isOpened; }
	}

	protected virtual void Awake()
	{
		HookButtons();
	}

	/// <summary>
	/// A window that is not open by its first frame (neither saved open nor opened since) gets its
	/// content hidden.
	/// </summary>
	protected virtual void Start()
	{
		HookButtons();

		if (Application.isPlaying && !_stateSet)
		{
			_stateSet = true;
			if (!_isOpened)
				ShowContent(false);
		}
	}

	protected virtual void Update()
	{
	}

	public virtual void Open()
	{
		HookButtons();

		_stateSet = true;
		_isOpened = true;

		if (!CachedGameObject.activeSelf)
			CachedGameObject.SetActive(true);
		ShowContent(true);

		if (onOpen != null)
			onOpen();
	}

	public virtual void Close()
	{
		_stateSet = true;
		_isOpened = false;

		ShowContent(false);

		if (onClose != null)
			onClose();
	}

	/// <summary>
	/// Gives the window the focus; an editor inside calls it when it takes the keyboard focus.
	/// </summary>
	public void Select()
	{
		UICamera.selectedObject = CachedGameObject;
	}

	/// <summary>
	/// Hides the children that are shown, remembering them, or shows the remembered ones again.
	/// Children that were already hidden when the window closed stay hidden when it opens.
	/// </summary>
	private void ShowContent(bool show)
	{
		if (show)
		{
			if (!_contentHidden)
				return;
			_contentHidden = false;

			for (int i = 0; i < _hiddenChildren.Count; i++)
			{
				if (_hiddenChildren[i] != null)
					_hiddenChildren[i].SetActive(true);
			}
			_hiddenChildren.Clear();
		}
		else
		{
			if (_contentHidden)
				return;
			_contentHidden = true;

			_hiddenChildren.Clear();
			foreach (Transform child in CachedTransform)
			{
				if (child.gameObject.activeSelf)
					_hiddenChildren.Add(child.gameObject);
			}
			for (int i = 0; i < _hiddenChildren.Count; i++)
				_hiddenChildren[i].SetActive(false);
		}
	}

	/// <summary>
	/// Makes this the OK and Cancel buttons' window and hooks their clicks, once each. It runs
	/// at Awake, Start and Open, so buttons assigned after Awake are hooked too.
	/// </summary>
	private void HookButtons()
	{
		if (okButton != null && okButton != _hookedOK)
		{
			okButton.window = this;
			okButton.onClick += OnClickOK;
			_hookedOK = okButton;
		}

		if (cancelButton != null && cancelButton != _hookedCancel)
		{
			cancelButton.window = this;
			cancelButton.onClick += OnClickCancel;
			_hookedCancel = cancelButton;
		}
	}

	private void OnClickOK()
	{
		Action handler = onOK;
		Close();
		if (handler != null)
			handler();
	}

	private void OnClickCancel()
	{
		Action handler = onCancel;
		Close();
		if (handler != null)
			handler();
	}
}
