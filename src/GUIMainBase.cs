using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Base of the screens. Awake runs OnAwakeData then OnAwakeEvent, Start runs OnLoadUI then
/// OnStartUI, and each frame updates the modifier keys, then runs OnUpdateUI and OnKey. Quitting
/// is held back while allowQuitting is false: the screen is asked through OnClickQuit, whose base
/// version really quits. A file path given on the command line is loaded directly by the screen
/// (_directlyLoading, _fileFullPath).
/// </summary>
public class GUIMainBase : SingletonBase<GUIMainBase>
{
	//Dialogs
	public UIConfirmWindow confirmWindow;
	public Window progressWindow;
	public Window dimWindow;
	public Window promptWindow;
	public UIFileWindow fileWindow;

	public bool allowQuitting = false;
	public string applicationName = "Design";

	//File
	/// <summary>
	/// The current file's name without its extension.
	/// </summary>
	protected string _fileName = string.Empty;
	protected string _fileDirectory = string.Empty;
	protected string _fileFullPath = string.Empty;
	/// <summary>
	/// The current file's extension without the dot, e.g. "dgn".
	/// </summary>
	protected string _selectedExtension = string.Empty;
	protected bool _directlyLoading = false;
	private string[] _filePathBeforeDialog;

	//Keys
	public static bool IsPressCtrl { get; private set; }
	public static bool IsPressShift { get; private set; }
	public static KeyCombine CurrentKeyCombine { get; private set; }

	protected override void OnAwake()
	{
		_ReadCommandLine();
		OnAwakeData();
		OnAwakeEvent();
	}

	protected override void OnStart()
	{
		OnLoadUI();
		OnStartUI();
	}

	protected override void OnUpdate()
	{
		_UpdateKeyCombine();
		OnUpdateUI();
		OnKey();
	}

	protected virtual void OnAwakeData()
	{
	}

	protected virtual void OnAwakeEvent()
	{
	}

	protected virtual void OnLoadUI()
	{
	}

	protected virtual void OnStartUI()
	{
	}

	protected virtual void OnUpdateUI()
	{
	}

	protected virtual void OnKey()
	{
	}

	protected virtual void OnGUI()
	{
	}

	/// <summary>
	/// Quits for real.
	/// </summary>
	protected virtual void OnClickQuit()
	{
		allowQuitting = true;
		Application.Quit();
	}

	/// <summary>
	/// A quit that was not allowed is cancelled and handed to OnClickQuit, which asks the user.
	/// </summary>
	protected override void OnApplicationQuit()
	{
		if (!allowQuitting)
		{
			Application.CancelQuit();
			OnClickQuit();
			return;
		}
		base.OnApplicationQuit();
	}

	public void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// Shows the file dialog for .dgn files; mode is "Open" or "Save". On OK the chosen path fills
	/// _fileName, _fileDirectory, _fileFullPath and _selectedExtension (a save without an
	/// extension gets ".dgn") before ok runs; on Cancel, cancel runs. A folder chosen in the dialog
	/// is entered and the dialog shown again. _RestoreFilePath puts the previous file back.
	/// </summary>
	protected void _OpenWinform(string mode, Action ok, Action cancel)
	{
		IFileWindow fw = PlatformPluginsManager.GetFileWindow();
		if (fw == null)
			fw = fileWindow;
		if (fw == null)
		{
			Debug.LogError("No file window");
			if (cancel != null)
				cancel();
			return;
		}

		bool save = mode == "Save";
		fw.SetFileEndsWith(new string[] { ".dgn" });
		fw.SetFileIcons(new string[] { "Icon_dgn" });
		fw.SetSaveOrOpen(save);
		fw.SetCancelAction(() =>
		{
			if (cancel != null)
				cancel();
		});
		fw.SetOkAction(() =>
		{
			if (!fw.FileOrDirectory)
			{
				fw.Open();
				return;
			}

			string path = save ? fw.CurrentSavePath : fw.CurrentOpenPath;
			if (string.IsNullOrEmpty(path))
			{
				if (cancel != null)
					cancel();
				return;
			}
			if (save && Path.GetExtension(path).Length == 0)
				path += ".dgn";

			_filePathBeforeDialog = new string[] { _fileName, _fileDirectory, _fileFullPath, _selectedExtension };
			_SetFilePath(path);
			Configuration.SetValue("dialogPathKey", _fileDirectory);
			if (ok != null)
				ok();
		});
		if (save)
			fw.CurrentSaveName = _fileName;
		fw.Open();
	}

	/// <summary>
	/// For a choice that did not go ahead: the current file is again the one before the dialog's OK.
	/// </summary>
	protected void _RestoreFilePath()
	{
		_fileName = _filePathBeforeDialog[0];
		_fileDirectory = _filePathBeforeDialog[1];
		_fileFullPath = _filePathBeforeDialog[2];
		_selectedExtension = _filePathBeforeDialog[3];
	}

	private void _SetFilePath(string path)
	{
		_fileFullPath = Path.GetFullPath(path);
		_fileDirectory = Path.GetDirectoryName(_fileFullPath);
		_fileName = Path.GetFileNameWithoutExtension(_fileFullPath);
		_selectedExtension = Path.GetExtension(_fileFullPath).TrimStart('.');
	}

	/// <summary>
	/// The first program argument that names an existing file is loaded directly.
	/// </summary>
	private void _ReadCommandLine()
	{
		string[] args = Environment.GetCommandLineArgs();
		for (int i = 1; i < args.Length; i++)
		{
			if (args[i].StartsWith("-") || !File.Exists(args[i]))
				continue;

			_SetFilePath(args[i]);
			_directlyLoading = true;
			return;
		}
	}

	private void _UpdateKeyCombine()
	{
		bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		if (Application.platform == RuntimePlatform.OSXPlayer)
			ctrl = ctrl || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
		bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

		IsPressCtrl = ctrl;
		IsPressShift = shift;

		KeyCombine combine = KeyCombine.None;
		if (ctrl)
			combine |= KeyCombine.Ctrl;
		if (shift)
			combine |= KeyCombine.Shift;
		if (alt)
			combine |= KeyCombine.Alt;
		CurrentKeyCombine = combine;
	}
}
