using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The in-app file dialog (GUIMainBase.fileWindow). It lists the current folder: a ".." row for
/// the parent, the sub-folders, then the files whose names end with one of the extensions. A
/// picked file's name goes into the name input; a double-clicked folder is entered, a
/// double-clicked file chosen. OK takes the typed name (a name, or a path relative to the current
/// folder or rooted), or else the picked entry: a folder is entered and reported with
/// FileOrDirectory false, so the caller opens the dialog again to show it; a file fills
/// CurrentOpenPath, or CurrentSavePath and CurrentSaveName (a save gets the first extension when
/// its name ends with none). An open of a file that does not exist reopens the dialog. Cancel runs
/// the cancel action.
/// </summary>
public class UIFileWindow : Window, IFileWindow
{
	public UIList3 list;
	public UIInput nameInput;

	private enum Column
	{
		Name,
		Path,
		IsDirectory
	}

	private string[] _fileEndsWith = new string[0];
	private bool _saveOrOpen;
	private Action _okAction;
	private Action _cancelAction;
	private bool _doCachedDirectory;
	private bool _fileOrDirectory = true;
	private string _pickedDirectory;
	private string _pickedFile;

	/// <summary>
	/// The folder shown.
	/// </summary>
	public string CurrentDirectory { get; set; }

	/// <summary>
	/// True makes the next Open start in CurrentDirectory; otherwise it starts in the folder last
	/// chosen (Configuration "dialogPathKey").
	/// </summary>
	public bool DoCachedDirectory
	{
		set { _doCachedDirectory = value; }
	}

	public string CurrentSaveName { get; set; }
	public string CurrentOpenPath { get; set; }
	public string CurrentSavePath { get; set; }

	public bool FileOrDirectory
	{
		get { return _fileOrDirectory; }
	}

	public void SetFileEndsWith(string[] fileEndsWith)
	{
		_fileEndsWith = fileEndsWith ?? new string[0];
	}

	/// <summary>
	/// Icons are not shown.
	/// </summary>
	public void SetFileIcons(string[] icons)
	{
	}

	public void SetSaveOrOpen(bool SaveOrOpen)
	{
		_saveOrOpen = SaveOrOpen;
	}

	public void SetCancelAction(Action onCancel)
	{
		_cancelAction = onCancel;
	}

	public void SetOkAction(Action onOK)
	{
		_okAction = onOK;
	}

	public override void Open()
	{
		if (!_doCachedDirectory || string.IsNullOrEmpty(CurrentDirectory) || !Directory.Exists(CurrentDirectory))
			CurrentDirectory = _StartDirectory();
		_doCachedDirectory = false;
		_fileOrDirectory = true;
		_pickedDirectory = null;
		_pickedFile = null;

		onOK = _OnOK;
		onCancel = _OnCancel;
		// Hooked at each Open, so a list assigned after Awake is hooked too.
		if (list != null)
		{
			list.onPick = _OnPick;
			list.onDoublePick = _OnDoublePick;
		}
		if (titleText != null)
			titleText.text = _saveOrOpen ? "Save" : "Open";
		if (nameInput != null)
			nameInput.text = _saveOrOpen ? (CurrentSaveName ?? string.Empty) : string.Empty;

		base.Open();
		_DrawList();
	}

	private string _StartDirectory()
	{
		string[] candidates = new string[] { Configuration.GetValue("dialogPathKey"), CurrentDirectory, RPlusPath.DefaultDirectory };
		foreach (string candidate in candidates)
		{
			if (!string.IsNullOrEmpty(candidate) && Directory.Exists(candidate))
				return Path.GetFullPath(candidate);
		}
		return Directory.GetCurrentDirectory();
	}

	private void _DrawList()
	{
		if (list == null)
			return;

		list.Clear();
		List<string[]> entries = new List<string[]>();
		try
		{
			DirectoryInfo parent = Directory.GetParent(CurrentDirectory);
			if (parent != null)
				entries.Add(new string[] { "..", parent.FullName, "d" });

			string[] directories = Directory.GetDirectories(CurrentDirectory);
			Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
			foreach (string directory in directories)
				entries.Add(new string[] { Path.GetFileName(directory) + "/", directory, "d" });

			string[] files = Directory.GetFiles(CurrentDirectory);
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);
			foreach (string file in files)
			{
				if (_EndsWithExtension(file))
					entries.Add(new string[] { Path.GetFileName(file), file, "f" });
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning(e.Message);
		}

		DataListItem data = new DataListItem(3);
		for (int i = 0; i < entries.Count; i++)
		{
			data.attributes[(int)Column.Name] = entries[i][0];
			data.attributes[(int)Column.Path] = entries[i][1];
			data.attributes[(int)Column.IsDirectory] = entries[i][2] == "d";
			list.AddItem();
			list.Bind(i, data);
		}
		list.UpdateItems();
	}

	private bool _EndsWithExtension(string fileName)
	{
		if (_fileEndsWith.Length == 0)
			return true;
		foreach (string extension in _fileEndsWith)
		{
			if (!string.IsNullOrEmpty(extension) && fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				return true;
		}
		return false;
	}

	private void _OnPick(UIItemBase item)
	{
		if (item == null || item.GetData() == null)
			return;

		DataListItem data = item.GetData();
		string path = (string)data.attributes[(int)Column.Path];
		if ((bool)data.attributes[(int)Column.IsDirectory])
		{
			_pickedDirectory = path;
			_pickedFile = null;
		}
		else
		{
			_pickedDirectory = null;
			_pickedFile = path;
			if (nameInput != null)
				nameInput.text = Path.GetFileName(path);
		}
	}

	private void _OnDoublePick(UIItemBase item)
	{
		if (item == null || item.GetData() == null)
			return;

		DataListItem data = item.GetData();
		string path = (string)data.attributes[(int)Column.Path];
		if ((bool)data.attributes[(int)Column.IsDirectory])
		{
			CurrentDirectory = path;
			_pickedDirectory = null;
			_pickedFile = null;
			_DrawList();
		}
		else
		{
			_pickedDirectory = null;
			_pickedFile = path;
			if (nameInput != null)
				nameInput.text = Path.GetFileName(path);
			Close();
			_OnOK();
		}
	}

	/// <summary>
	/// Runs after the window has closed (Window closes before it runs onOK).
	/// </summary>
	private void _OnOK()
	{
		string typed = nameInput != null && nameInput.text != null ? nameInput.text.Trim() : string.Empty;

		string directory = _pickedDirectory;
		string path = null;
		if (directory == null)
		{
			if (typed.Length > 0)
				path = Path.IsPathRooted(typed) ? typed : Path.Combine(CurrentDirectory, typed);
			else
				path = _pickedFile;

			if (path != null && Directory.Exists(path))
			{
				directory = path;
				path = null;
			}
		}

		if (directory != null)
		{
			// A folder: it is entered, and the caller opens the dialog again to show it.
			CurrentDirectory = Path.GetFullPath(directory);
			_doCachedDirectory = true;
			_fileOrDirectory = false;
			// A save keeps the name typed before a picked folder was entered.
			if (_saveOrOpen && _pickedDirectory != null)
				CurrentSaveName = Path.GetFileNameWithoutExtension(typed);
			if (_okAction != null)
				_okAction();
			return;
		}

		if (string.IsNullOrEmpty(path))
		{
			_OnCancel();
			return;
		}

		path = Path.GetFullPath(path);
		_fileOrDirectory = true;
		if (_saveOrOpen)
		{
			if (!_EndsWithExtension(path) && _fileEndsWith.Length > 0)
				path += _fileEndsWith[0];
			CurrentSavePath = path;
			CurrentSaveName = Path.GetFileNameWithoutExtension(path);
		}
		else
		{
			if (!File.Exists(path) && !_EndsWithExtension(path) && _fileEndsWith.Length > 0 && File.Exists(path + _fileEndsWith[0]))
				path += _fileEndsWith[0];
			if (!File.Exists(path))
			{
				// Nothing to open: the dialog stays up in the same folder.
				Debug.LogWarning("File not found : " + path);
				_doCachedDirectory = true;
				Open();
				if (titleText != null)
					titleText.text = "File not found.";
				return;
			}
			CurrentOpenPath = path;
		}

		if (_okAction != null)
			_okAction();
	}

	private void _OnCancel()
	{
		if (_cancelAction != null)
			_cancelAction();
	}
}
