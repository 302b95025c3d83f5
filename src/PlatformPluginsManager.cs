/*
 * Holds fixed platform flags set for an Android mobile target and uses them to choose a file
 * window. On awake it sets the frame rate to 60 and, outside the editor, gets the current Android
 * activity through the UnityPlayer Java class. onResultLoadFile takes a path, moves the file
 * window to its folder, closes the dialogs and starts GUIMobile.OpenPath. OSXFileWindow adapts
 * open and save panels to IFileWindow and runs the OK or cancel action depending on whether a path
 * comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class PlatformPluginsManager : SingletonBase<PlatformPluginsManager>
{
    #region public
    
    /// <summary>
    /// Created when the type loads. GetFileWindow returns it only while IsOSX is true.
    /// </summary>
    public static OSXFileWindow osxFileWindow = new OSXFileWindow();

    /// <summary>
    /// These readonly flags describe an Android mobile target. GetFileWindow checks IsOSX,
    /// IsAndroid and IsIOS in that order.
    /// </summary>
    public static readonly bool IsComputer = false;
    public static readonly bool IsUnix = false;
    public static readonly bool IsApple = false;

    public static readonly bool IsMobile = true;
    public static readonly bool IsMobileEmulation = true;
    
    public static readonly bool IsWindows = false;
    public static readonly bool IsOSX = false;

    public static readonly bool IsAndroid = true;
    public static readonly bool IsIOS = false;
    
    #endregion
    #region public
    public bool debugNow;
    public int debugCount;
	public bool bluetoothIndicator;
    public int syncReadTry;
    public int syncReadError;
    public TextAsset[] localizations;
    public Action<string> onFindDeviceAction;
    public string recentAddress;
    #endregion

    #region protected
    
    /// <summary>
    /// Set when a path arrives or when a Resume state is reported. Nothing in this class sets it
    /// back to false.
    /// </summary>
    protected bool _isIninitializedPath;
    #endregion

    #region public
    public static string openOpenFilePanel(string path, string fileExtensions)
    {
        return null;
    }

    public static string openSaveFilePanel(string path, string fileExtensions)
    {
        return null;
    }

    public static string ConvertNfdToNfc(string path)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXDashboardPlayer)
        {
            return path;
        }
        return path;
    }

    /// <summary>
    /// Joins the two strings with no separator, so "a" and "b" give "ab".
    /// </summary>
    public static string CombineStrings(string string1, string string2)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXDashboardPlayer)
        {
            return string1 + string2;
        }
        return string1 + string2;
    }
    protected override void OnAwake()
    {
        base.OnAwake();
        Application.targetFrameRate = 60;

        AndroidJavaObject activity = null;
        // The Java lookup runs only outside the editor. A null activity is only logged.
        if (!Application.isEditor) {
            
            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = player.GetStatic<AndroidJavaObject>("currentActivity");
            if (activity == null) {
                Debug.LogError("CURRENT ACTIVITY IS NULL ! !");
            }
        }
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    public void OSXLog(string message)
    {
        Debug.LogWarning("OSX_CALL : " + message);
    }
    public static void UnityLog(string message)
    {
        // nothing
    }

    /// <summary>
    /// A null or empty path is ignored. Otherwise the load runs as a coroutine on this manager,
    /// which assumes the main GUI instance is a GUIMobile.
    /// </summary>
    protected void onResultLoadFile(string path)
    {
        if (!string.IsNullOrEmpty(path)) {
            _isIninitializedPath = true;
            Debug.LogWarning("@ LoadFile - In Path : " + path);
            Debug.LogWarning("@ LoadFile - CurrentDirectory : " + GUIMainBase.Instance.fileWindow.CurrentDirectory);

            _OpenDirectry(path);
            StartCoroutine((GUIMainBase.Instance as GUIMobile).OpenPath(path));
        }
    }
    /// <summary>
    /// Only a "Resume" state counts, and it sets the flag only if no path has set it yet.
    /// </summary>
    protected void onResultLifeCycle(string state)
    {
        if (state == "Resume" && _isIninitializedPath == false) {
            _isIninitializedPath = true;
        }
    }

    /// <summary>
    /// Moves the shared file window to the file's folder and marks that folder to be cached. It
    /// stores the folder under dialogPathKey, the same key GUIMobile uses, and closes the file and
    /// confirm windows.
    /// </summary>
    static void _OpenDirectry(string path)
    {
        string directory = Path.GetDirectoryName(path);
        GUIMainBase.Instance.fileWindow.CurrentDirectory = directory;
        GUIMainBase.Instance.fileWindow.DoCachedDirectory = true;
        Configuration.SetValue("dialogPathKey", directory);
        GUIMainBase.Instance.fileWindow.Close();
        GUIMainBase.Instance.confirmWindow.Close();
    }
    #endregion

    /// <summary>
    /// With the flags above, the Android branch is the one taken. If no platform flag matched, the
    /// method would throw NotImplementedException.
    /// </summary>
    public static IFileWindow GetFileWindow()
    {
        if (IsOSX) {
            return osxFileWindow;
        } else if (IsAndroid) {
            return GUIMainBase.Instance.fileWindow;
        } else if (IsIOS) {
            return GUIMainBase.Instance.fileWindow;
        } else {
            throw new NotImplementedException("this method is not implementation in platform!");
        }
    }
}

public class OSXFileWindow : IFileWindow
{
    #region implemented abstract members of IFileWindow
    /// <summary>
    /// Either action may be null, because Open checks before calling it, so GUIMobile's
    /// SetCancelAction(null) is allowed.
    /// </summary>
    Action _onCancel;
    Action _onOK;
    string[] _fileEndsWith;
    bool _saveOrOpen;
    public void Open()
    {
        string fileExts = string.Empty;
        // Each extension loses its first character and gets a trailing space, so { ".dgn", ".txt"
        // } becomes "dgn txt ". SetFileEndsWith must run first, because a null array throws here.
        foreach (string ext in _fileEndsWith)
        {
            fileExts += ext.Remove(0, 1) + " ";
        }
        // True means save. The panel's result becomes CurrentSavePath and its name without
        // extension becomes CurrentSaveName. A null or empty result runs the cancel action, and
        // any other result runs the OK action.
        if (_saveOrOpen)
        {

            CurrentSavePath = PlatformPluginsManager.openSaveFilePanel(Configuration.GetValue("dialogPathKey"), fileExts);
            CurrentSaveName = Path.GetFileNameWithoutExtension(CurrentSavePath);
            if (string.IsNullOrEmpty(CurrentSavePath))
            {
                if (_onCancel != null)
                {
                    _onCancel();
                }
            }
            else
            {
                if (_onOK != null)
                {
                    _onOK();
                }
            }
        }
        else
        {

            // Open mode fills CurrentOpenPath. A null or empty path runs the cancel action if one
            // is set.
            CurrentOpenPath = PlatformPluginsManager.openOpenFilePanel(Configuration.GetValue("dialogPathKey"), fileExts);
            if (string.IsNullOrEmpty(CurrentOpenPath))
            {
                if (_onCancel != null)
                {
                    _onCancel();
                }
            }
            else
            {
                if (_onOK != null)
                {
                    _onOK();
                }
            }
        }
    }
    

    public void SetFileEndsWith(string[] fileEndsWith)
    {
        _fileEndsWith = fileEndsWith;
    }
    public void SetFileIcons(string[] icons)
    {
        
    }
    public void SetSaveOrOpen(bool SaveOrOpen)
    {
        _saveOrOpen = SaveOrOpen;
    }
    public void SetCancelAction(Action onCancel)
    {
        _onCancel = onCancel;
    }
    public void SetOkAction(Action onOK)
    {
        _onOK = onOK;
    }

    public string CurrentSaveName { get; set; }
    public string CurrentOpenPath { get; set; }
    public string CurrentSavePath { get; set; }
    /// <summary>
    /// Always true, so callers such as GUIMobile's OK action treat every result as a file.
    /// </summary>
    public bool FileOrDirectory { get { return true; } }
    #endregion
}
