/*
 * Drives a mobile robot viewer with three screens, a gallery, a preview and a play window, and the
 * CurrentMode setter keeps one of them open at a time. On startup it raises the frame rate and the
 * quality level, takes the OrbitControl from the 3D camera and opens the gallery. Menu commands
 * reach MethodHandle, which loads a robot from the gallery's selected asset or from a .dgn file
 * picked in a file window. Both loaders show progress, switch to Preview, point the camera at the
 * robot and wait until loading ends. The drag and scroll handlers move the orbit camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GUIMobile : GUIMainMiddle
{
    public enum MobileMode
    {
        Gallery,
        Preview,
        Play,
    }

    public Robot robot;
    OrbitControl _orbitControl;
    Camera _3dCamera;
    
    public GalleryWindow _galleryWindow;
    public Window _previewWindow;
    public PlayWindow _playWindow;
    /// <summary>
    /// Holds the window opened by the last CurrentMode assignment so that the next assignment can
    /// close it first.
    /// </summary>
    Window _currentWindow;
    public LocalizedLabel _robotName;

    [HideInInspector]
    public bool _playing;
    MobileMode _currentMode;
    public MobileMode CurrentMode
    {
        get
        {
            return _currentMode;
        }
        // Every assignment, even to the current mode, resets the slide show index to -1 and clears
        // its next flag. It then closes the previous window and opens the chosen one. Gallery also
        // calls robot.New(), while Preview and Play reset the camera.
        set
        {
            robot.aniSlideShow.currentIndex = -1;
            robot.aniSlideShow._isNext = false;
            _currentMode = value;

            // This is null only before the first mode is set in OnStartUI, because each case below
            // assigns a window.
            if (_currentWindow != null)
            {
                _currentWindow.Close();
            }
            switch (_currentMode)
            {
                case MobileMode.Gallery:
                    robot.New();
                    _galleryWindow.Open();
                    _currentWindow = _galleryWindow;
                    break;
                case MobileMode.Preview:
                    ResetView();
                    _previewWindow.Open();
                    _currentWindow = _previewWindow;
                    break;
                case MobileMode.Play:
                    ResetView();
                    _playWindow.Open();
                    _currentWindow = _playWindow;
                    break;
            }
            
            
        }
    }
    /// <summary>
    /// Takes the camera from Root3D only if none is set yet. ResetView and the input handlers
    /// depend on the _orbitControl found here.
    /// </summary>
    protected override void OnAwakeData()
    {
        Application.targetFrameRate = 60;
        base.OnAwakeData();

        if (_3dCamera == null)
        {
            _3dCamera = Root3D.Instance.camera3D;
        }
        if (_3dCamera != null)
        {
            _orbitControl = _3dCamera.GetComponent<OrbitControl>();
        }
        // allowQuitting starts false and is set true only in OnWaitQuit, just before
        // Application.Quit.
        allowQuitting = false;
    }
    protected override void OnAwakeEvent()
    {
        base.OnAwakeEvent();
        // Quality levels below 3 are raised to 3. A device that reports 1 is set to 3, and a
        // device that reports 4 is left alone.
        int qulaity = QualitySettings.GetQualityLevel();
        Debug.Log("Quality Level : "+qulaity);
        if (qulaity < 3)
        {
            QualitySettings.SetQualityLevel(3);
            Debug.Log("Force changing quality setting");
        }
    }
    protected override void OnStartUI()
    {
        base.OnStartUI();
        // Entering Gallery here resets the robot with robot.New() and opens the gallery window.
        CurrentMode = MobileMode.Gallery;

    }
    protected override void OnUpdateUI()
    {
        base.OnUpdateUI();
    }
    /// <summary>
    /// Gallery loads the gallery's selected asset, OpenFile opens a file window that lists only
    /// .dgn files, and Quit asks for confirmation. Any other method name does nothing.
    /// </summary>
    void MethodHandle(MethodName a_method)
    {
        switch (a_method)
        {
            case MethodName.Gallery:
                StartCoroutine(OpenExample());
                break;
            case MethodName.OpenFile:
                IFileWindow fw = PlatformPluginsManager.GetFileWindow();
                fw.SetFileEndsWith(new string[] { ".dgn" });
                fw.SetFileIcons(new string[] { "Icon_dgn" });
                fw.SetSaveOrOpen(false);
                fw.SetCancelAction(null);
                // When OK picks a file, its path is loaded and its folder is stored under
                // dialogPathKey. When FileOrDirectory is false, the save name is cleared and the
                // window reopens.
                fw.SetOkAction(() => {
                    if (fw.FileOrDirectory)
                    {
                        string path = fw.CurrentOpenPath;
                        if (!string.IsNullOrEmpty(path))
                        {
                            Debug.Log("FileName : " + path);
                            StartCoroutine(OpenPath(path));
                            // For bots/a.dgn this stores bots, so the next dialog starts in that
                            // folder.
                            Configuration.SetValue("dialogPathKey", Path.GetDirectoryName(path));
                        }
                    }
                    else
                    {
                        fw.CurrentSaveName = string.Empty;
                        fw.Open();
                        
                    }
                });
                fw.Open();
                break;
            case MethodName.Quit:
                Debug.Log("Click Quit : " + allowQuitting);
                OnClickQuit();
                break;
        }
    }
    /// <summary>
    /// This is public so that PlatformPluginsManager can start it for a path it receives.
    /// </summary>
    public IEnumerator OpenPath(string path)
    {
        StartCoroutine(ProgressUI("Loading Robot..."));
        // Waiting one frame and then to the end of the frame gives the progress UI a chance to
        // draw before the mode switch and the load begin.
        yield return null;
        yield return new WaitForEndOfFrame();
        CurrentMode = MobileMode.Preview;
        
        robot.Load(path, LoadOption.Play);
        // Reset again after Load so the camera uses the robot's view positions as they are after
        // loading starts.
        ResetView();
        _robotName.textonly = robot.name;
        // Polls once per frame until the robot reports DoneLoad, then closes the progress UI after
        // one more end of frame.
        while (!robot.DoneLoad)
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
        ProgressDone();
        // Sets the slide show index back to -1 once loading is done, as the mode setter does.
        robot.aniSlideShow.currentIndex = -1;
    }
    /// <summary>
    /// Follows the same steps as OpenPath, but for the TextAsset selected in the gallery. With no
    /// selection it ends at once, before any progress UI or mode change.
    /// </summary>
    IEnumerator OpenExample()
    {
        TextAsset m_asset = _galleryWindow.selectedAsset;

        if (m_asset == null)
        {
            yield break;
        }

        StartCoroutine(ProgressUI("Loading Robot..."));
        yield return null;
        yield return new WaitForEndOfFrame();
        CurrentMode = MobileMode.Preview;
        robot.Load(m_asset, LoadOption.Play);
        ResetView();
        _robotName.textonly = robot.name;
        while (!robot.DoneLoad)
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
        ProgressDone();
        robot.aniSlideShow.currentIndex = -1;

    }
    IEnumerator OnWaitQuit()
    {
        // Waits 0.1 seconds after the OK click, then sets allowQuitting and calls
        // Application.Quit.
        yield return new WaitForSeconds(0.1f);
        allowQuitting = true;
        Application.Quit();
    }
    /// <summary>
    /// Replaces the confirm window's callbacks each time. OK starts the delayed quit, and Cancel
    /// gets no action.
    /// </summary>
    protected override void OnClickQuit()
    {
        confirmWindow.textViewer.Text = string.Format("Quit {0} ?", applicationName);
        confirmWindow.onOK = () => { StartCoroutine(OnWaitQuit()); };
        confirmWindow.onCancel = null;
        confirmWindow.Open();
    }
    /// <summary>
    /// The view points are offsets added to the robot's world position. With viewPos (0,1,-3) and
    /// the robot at (2,0,0), the camera goes to (2,1,-3).
    /// </summary>
    void ResetView()
    {
        _orbitControl.Reset(robot.viewPos + robot.CachedTransform.position, robot.viewLookAtPos + robot.CachedTransform.position);
    }
    void OnScreenMouseClick()
    {
    }

    void OnScreenMouseDrag(Vector2 delta)
    {
        // Two or more touches zoom. Otherwise, holding the left button drags the orbit.
        if (Input.touchCount >= 2)
        {
            _orbitControl.TouchZoom();
        }
        else if (Input.GetMouseButton(0))
        {
            _orbitControl.MouseDragMove();
        }
    }
    void OnScreenMousePress()
    {
    }
    void OnScreenMouseScroll()
    {
        _orbitControl.MouseWheelMove();
    }
    protected override void OnKey()
    {
        base.OnKey();
        
        // Home forwards PausePlay to the play window only in Play mode. The Gallery and Preview
        // cases do nothing.
        if (Input.GetKeyDown(KeyCode.Home))
        {
            switch (CurrentMode)
            {
                case MobileMode.Gallery:
                    break;
                case MobileMode.Preview:
                    break;
                case MobileMode.Play:
                    _playWindow.MethodHandle(MethodName.PausePlay);
                    break;
            }
        }
    }
    /// <summary>
    /// These are parameterless wrappers around the CurrentMode setter.
    /// </summary>
    void OpenGallery()
    {
        CurrentMode = MobileMode.Gallery;
    }
    void OpenPlay()
    {
        CurrentMode = MobileMode.Play;
    }
    void OpenPreview()
    {
        CurrentMode = MobileMode.Preview;
    }

   
}
