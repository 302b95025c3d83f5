using UnityEngine;

/// <summary>
/// A file dialog: set the extensions, save or open and the two actions, then Open. On OK the
/// chosen path is in CurrentOpenPath (open) or CurrentSavePath and CurrentSaveName (save); a
/// FileOrDirectory of false means a folder was chosen instead of a file.
/// </summary>
public interface IFileWindow
{
	void Open();
	void SetFileEndsWith(string[] fileEndsWith);
	void SetFileIcons(string[] icons);
	/// <summary>
	/// True for a save dialog, false for an open dialog.
	/// </summary>
	void SetSaveOrOpen(bool SaveOrOpen);
	void SetCancelAction(System.Action onCancel);
	void SetOkAction(System.Action onOK);
	string CurrentSaveName { get; set; }
	string CurrentOpenPath { get; set; }
	string CurrentSavePath { get; set; }
	bool FileOrDirectory { get; }
}
