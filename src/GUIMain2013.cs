/*
 * Drives the robot design editor's main screen. It switches between five modes (main menu,
 * preview, assembly, history and play) and turns mouse and key input into selection, gizmo moves,
 * hole-to-hole moves and connector attaching, keeping the robot's slide-show events in line with
 * those edits. Selection lives in the _selected* fields: SelectObject fills them, ClearSelection
 * empties them, and OnDraw reads them every frame to fill the bottom panels and set _selState,
 * which commands routed through MethodHandle then act on. Each undoable change is recorded by
 * SetState, either as a From/To pair or in one call for add, delete, group, ungroup and change,
 * and lands on _commands with a cap of 50. Setting Edited to true writes a temp file a frame
 * later, and prompts that would drop work go through OnNotSave or OnNotSaveEvent. One shared
 * confirm window serves the prompts, and open and save are serialized by the _FileIO flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GUIMain2013 : GUIMainMiddle
{
    /// <summary>
    /// The integer values double as tab indices. TabButtonEventHandller casts a tab index straight
    /// to Mode, and F1 to F5 select tabs 0 to 4, so this order has to match the order of the tab
    /// buttons.
    /// </summary>
    public enum Mode
    {
        Main, Preview, Assembly, History, Play
    }

    /// <summary>
    /// Tells AddPart and AddConnector whether a browser choice creates a new object (Add) or
    /// replaces the selected one (Change). Both methods reset it to None once they have used it.
    /// </summary>
    public enum AddFlag
    {
        Add, Change, None
    }

    /// <summary>
    /// Result of CheckHolesToMove. MovePart shows a different message for each value other than
    /// Movable. WrongOrder can only come from a four-hole selection.
    /// </summary>
    private enum HoleCondition
    {
        Movable, NotMovable, WrongNumber, WrongOrder, WrongPart, SamePart
    }

    /// <summary>
    /// MoveCameraPressed casts its integer code to this type, so codes 0 to 3 mean Up, Down, Left
    /// and Right. Any other code moves nothing.
    /// </summary>
    private enum CameraMove
    {
        Up, Down, Left, Right, None
    }

    /// <summary>
    /// CheckHelp indexes this array with 0 for Assembly and 1 for History. The mode setter closes
    /// every window in it that is open.
    /// </summary>
    public Window[] _helpWindow = null;

    public GalleryWindow _galleryWindow = null;

    public Window _robotInfoWindow = null;

    public Camera _3Dcamera = null;
    public Camera _2Dcamera = null;

    public Robot robot = null;
    public GizmoController gizmo = null;
    public ViewGizmo viewGizmo = null;

    public Texture groupIcon = null;

    public AudioClip tickSound = null;

    /// <summary>
    /// Backing flag for Edited. OnNotSave reads it to decide whether leaving the current design
    /// needs a confirmation.
    /// </summary>
    private bool _edited = false;

    /// <summary>
    /// Setting true starts _SaveTemp, which writes the robot to tempFileName one frame later.
    /// Setting false only clears the flag, and a successful save or an accepted discard deletes the
    /// temp file.
    /// </summary>
    private bool Edited
    {
        get
        {
            return _edited;
        }
        set
        {
            if (value)
                StartCoroutine(_SaveTemp());

            _edited = value;
        }
    }

    /// <summary>
    /// Empty means the design has no save target yet, which makes SaveFile ask for a path. It is
    /// set by opening, by saving, and by restoring the temp file.
    /// </summary>
    private string _currentFilePath = string.Empty;
    /// <summary>
    /// Axis space chosen by the TransformToWorld and TransformToLocal commands. OnKey returns the
    /// gizmo to it every frame whenever no modifier key forces local axes.
    /// </summary>
    private GizmoController.Coordinate _coordinate = GizmoController.Coordinate.Global;
    /// <summary>
    /// Degrees per step for the X, Y, Z and W/A/S/D key rotations and for RotateObjectByButton.
    /// </summary>
    private float _unitRotAngle = 90;
    /// <summary>
    /// Euler angles last shown in the rotation fields. SetTransform rotates by the difference
    /// between a typed value and this vector and then updates it, so it must match what
    /// GetTransform last wrote.
    /// </summary>
    private Vector3 _objectRotaion = Vector3.zero;

    private bool _displayGrid = true;
    /// <summary>
    /// When true, gizmo drags in Assembly switch on snap triggers on press and try
    /// SnapObject.SnapMove on release.
    /// </summary>
    private bool _magneticSnap = true;
    /// <summary>
    /// Sound index passed to UIAudioManager.PlaySound after a successful snap, an attach or a hole
    /// move.
    /// </summary>
    private int _magneticSoundIndex = 7;

    /// <summary>
    /// Set by HideObject. OnDraw enables the Show All buttons from it, and RefreshObjectList dims
    /// invisible rows while it is set. It is cleared by ShowAll, mode changes, NewFile and leaving
    /// group edit.
    /// </summary>
    private bool _hided = false;

    /// <summary>
    /// True while a history event has changes that are not saved. OnNotSaveEvent asks before those
    /// changes are dropped, and a click on empty space in History returns early while it is set.
    /// </summary>
    private bool _eventEdited = false;

    private GUIContent[] _guiMode;
    private Mode _currentMode;

    private Vector2 _scrollAssembly = new Vector2();
    private Vector2 _scrollHistory = new Vector2();

    /// <summary>
    /// Set only by the mode setter, and true only in Assembly and History. It gates click selection
    /// and drag selection in OnMouseUp and the right-click handling in OnMouseUpAsButton.
    /// </summary>
    private bool _objectSelectable = false;

    /// <summary>
    /// Objects in pick order. For a hole pick, each entry is the clicked collider's object, whose
    /// parent carries the SnapPoint. Code that reads hole pairs relies on that order.
    /// </summary>
    private List<BaseObject> _selectedObjects = null;
    /// <summary>
    /// Hole objects marked coSelected when a Ctrl-click on a hole redirects the pick to the snap
    /// point it is joined with. ClearSelection unmarks and empties them.
    /// </summary>
    private List<BaseObject> _coSelectedObjects = null;
    /// <summary>
    /// A part created by AddPart or CopyObjects but not yet placed. OnMouseMove drags it along the
    /// base plane, OnMouseUp commits it, and Escape or a mode change destroys it.
    /// </summary>
    private Part _addedPart = null;
    /// <summary>
    /// SelectObject clears the pointers of the other kinds, so only one kind is set at a time: the
    /// part/group pair, the fixer, the cable, the snap point or the port. OnDraw reads the
    /// selection type from whichever one is set.
    /// </summary>
    private Part _selectedPart = null;
    private Fixer _selectedFixer = null;
    private Cable _selectedCable = null;
    private Group _selectedGroup = null;
    private SnapPoint _selectedSnap = null;
    private Port _selectedPort = null;
    private CtrlTable _selectedTable = null;
    private AniSlideEvent _selectedEvent = null;

    /// <summary>
    /// While true, OnDraw fills the bottom panel or the play info panel from the selection.
    /// ClearSelection and OnPlayingEventChanged turn it off.
    /// </summary>
    private bool _visibleSelectedGUI = false;
    /// <summary>
    /// Assembly only. It makes OnDraw rebuild the assembly panel and _selState once after a
    /// selection change, and OnDraw then clears it.
    /// </summary>
    private bool _isSelectChange = false;

    public UICommonButton _undoButton = null;
    public UICommonButton _redoButton = null;

    private ViewGrid _viewGrid = null;

    public PartSelectWindow _partBrowser;
    public ConnectorSelectWindow _connectorBrowser;

    private OrbitControl _orbitControl;
    private AniEffect _animationEffector;

    public UITabButtonGroup _menuTab;
    public UITabButtonGroup _mainTab;
    public UITabButtonGroup _infoTab;

    /// <summary>
    /// Guard that stops MovePart from starting while another MovePart is still waiting on a dialog
    /// or an animation. Every exit of MovePart resets it.
    /// </summary>
    private bool _isMoving = false;

    public UICommonButton[] _ShowAll;
    public Window _groupEditWindow;
    public GameObject[] _Disable;

    /// <summary>
    /// Group produced by CopyObjects when several objects or a group are copied. It is placed by
    /// the mouse the same way as _addedPart.
    /// </summary>
    private Group _addedGroup = null;

    public Texture defaultImage = null;

    /// <summary>
    /// Distance passed to new Plane(Vector3.up, _basePlane). That plane is y = -_basePlane, which
    /// is why ResetBasePlane and CopyObjects store a negated height. For example, a value of -5
    /// puts the placement plane at y = 5.
    /// </summary>
    private float _basePlane = 0;

    public UICheckbox[] _grids = null;

    /// <summary>
    /// True while a group is entered for editing and _BaseTransform points at it. GroupEditDone,
    /// RestOfUndo and the mode setter leave the edit.
    /// </summary>
    private bool _groupEditing = false;

    /// <summary>
    /// Parent for new objects and source of the object list. It is normally the robot root and
    /// becomes the entered group during group edit. Snap, copy-level and undo helpers all resolve
    /// relative to it.
    /// </summary>
    public Transform _BaseTransform = null;

    /// <summary>
    /// Request flag set by ScreenShot and consumed by OnLateUpdate, which renders and writes one
    /// image and then clears it.
    /// </summary>
    private bool takeHiResShot = false;
    /// <summary>
    /// Numeric suffix for screenshot file names. It is reset to 1 on each load and increases until
    /// a name is unused.
    /// </summary>
    private int screenshotNumber = 1;

    /// <summary>
    /// True only while CenterToOrigin runs. It stops SetState(To) from adding the group move
    /// correction to event views.
    /// </summary>
    private bool _centerToOrigin = false;

    public UILabel _OpenedFileName;
    public UITexture _InfoPreviewImage;
    public UIList3 _CategoryList;
    public UIList3 _PartsList;
    public LocalizedLabel _robotName;
    public UIList3 _ObjectList;

    /// <summary>
    /// Set when a press lands on the input-menu layer. While it is set, Delete and Backspace do not
    /// delete the selection. A click on empty screen in Assembly clears it.
    /// </summary>
    private bool _menuClick = false;

    public Window _partInfo;
    public SelectionWindow _partWindow_Single;
    public SelectionWindow _partWindow_Multi;
    public SelectionWindow _partWindow_Group;
    public SelectionWindow _partWindow_Connect;
    public SelectionWindow _partWindow_SnapAndPort;
    private SelectionWindow[] _partWindows;

    public Window _hideObjectWindow;
    public Window _rotationWindow;
    public Window _hingeWindow;
    public UIAngleSlider _hingeAngle;

    public UINumericInput2[] _position;
    public UINumericInput2[] _rotation;

    public BottomUI _BottomAssembly;
    public BottomUI _BottomHistory;

    public UIPopupList _viewPopupAssembly;
    public UIPopupList _viewPopupHistory;

    /// <summary>
    /// Selection type that OnDraw computes for Assembly after a selection change. ClearSelection
    /// sets it to None at once. The ChangePart and Attach commands, the T key and the Change branch
    /// of SetState read it.
    /// </summary>
    private SelectionType _selState;
    public AddFlag _addFlag;

    public UIList3 _EventList;
    public Window _historyInfo;

    /// <summary>
    /// Index of the event that was selected before the current selection in History. When the newly
    /// selected object has no move event, new events are placed relative to it.
    /// </summary>
    private int _prevEventIndex;
    /// <summary>
    /// Item ID of the event row picked last. Picking the same row again is ignored, and a cancelled
    /// pick restores this row. It is -1 when nothing is picked.
    /// </summary>
    private int _prevEventListID;
    /// <summary>
    /// Says whether the event being edited was just added (Add) or already existed (Edit).
    /// _ExitEventEdit deletes an Add event but reloads an Edit event.
    /// </summary>
    private EventState _eventFlag;
    private SelectionType _eventSelection;

    /// <summary>
    /// Path of the autosave file, set in OnStartUI to design.tmp inside Application.dataPath.
    /// _SaveTemp writes it; saving and accepted discards delete it.
    /// </summary>
    private string tempFileName;

    #region METHOD
    /// <summary>
    /// Cached instance for Main. It is filled on first access.
    /// </summary>
    private static GUIMain2013 _main = null;

    /// <summary>
    /// Lazy accessor. The first call finds the instance in the scene, caches it and runs
    /// OnInitialize on it. Later calls return the cached instance without initializing again.
    /// </summary>
    public static GUIMain2013 Main
    {
        get
        {
            if (_main == null)
            {
                _main = FindObjectOfType(typeof(GUIMain2013)) as GUIMain2013;
                if (_main == null)
                    Debug.LogError("Problem during the creation of " + typeof(GUIMain2013).ToString());
                _main.OnInitialize();
            }
            return _main;
        }
    }

    public Part SelectedPart
    {
        get
        {
            return _selectedPart;
        }
    }

    /// <summary>
    /// Every mode switch first tears down transient state. It destroys an unplaced part or group,
    /// stops playback, clears the selection, closes help, resets the camera, and fully leaves group
    /// edit. Only then does it set grid, view gizmo, drag area and selectability for the new mode.
    /// Assigning the current mode again re-runs all of this, which NewFile and the loaders use to
    /// refresh.
    /// </summary>
    private Mode currentMode
    {
        get
        {
            return _currentMode;
        }
        set
        {     
            // An object that is still following the mouse is discarded, together with its rotation
            // window. No undo step exists for it yet, so nothing is recorded.
            if (_addedPart != null)
            {
                Destroy(_addedPart.CachedGameObject);
                if (_rotationWindow != null)
                    _rotationWindow.Close();
            }
            else if (_addedGroup != null)
            {
                Destroy(_addedGroup.CachedGameObject);
                if (_rotationWindow != null)
                    _rotationWindow.Close();
            }

            // Playback is stopped so Play mode's index and camera do not leak into the next mode.
            if (_playing)
                StopSlideShow();

            if (_selectedObjects.Count > 0)
                ClearSelection();

            foreach (Window window in _helpWindow)
                if (window.IsOpened)
                    window.Close();

            // The camera returns to the robot's saved view (viewPos and viewLookAtPos relative to
            // the robot root).
            ResetView();
            // This is the same call that ShowAll and RestOfUndo use when returning to normal
            // editing. It runs here before _hided is cleared below.
            robot.ReadyToEdit();

            // Passing true makes GroupEditDone climb out of every nested group, so the robot root
            // becomes the base again.
            if (_groupEditing)
                GroupEditDone(true);

            _hided = false;
            _groupEditing = false;

            CloseHingeWindow();
            gizmo.ClearObject();

            // Reset so that the first pick in the event list of the new mode is not ignored as a
            // repeat of an old row.
            _prevEventListID = -1;
            _prevEventIndex = -1;

            // The 3D camera is switched back on here so that only Main mode, below, ends with it
            // off.
            if (!_3Dcamera.enabled)
                _3Dcamera.enabled = true;

            // Main mode shows only menus: no grid, no view gizmo, no drag rectangle, no picking
            // and no 3D camera.
            if (value == Mode.Main)
            {
                _viewGrid.enabled = false;
                viewGizmo.visible = false;
                _drawDragArea = false;
                _objectSelectable = false;
                _3Dcamera.enabled = false;
            }
            else if (value == Mode.Preview)
            {
                // Preview shows the robot's captured image, or defaultImage when none has been
                // captured. It also resets the info tab to its first page.
                if (robot.image != null && _InfoPreviewImage != null)
                    _InfoPreviewImage.mainTexture = robot.image;
                else
                    _InfoPreviewImage.mainTexture = defaultImage;

                _infoTab.Tab(0);
                _viewGrid.enabled = false;
                viewGizmo.visible = false;
                _drawDragArea = false;
                _objectSelectable = false;
            }
            else if (value == Mode.Assembly)
            {
                // Assembly rebuilds the object list and the undo/redo button states. It also
                // restores the grid to the user's choice and turns on drag selection.
                DrawObjectList();
                UndoRedoButtonEnableCheck();
                _viewGrid.enabled = _displayGrid;
                viewGizmo.visible = true;
                _drawDragArea = true;
                _objectSelectable = true;
            }
            else if (value == Mode.History)
            {
                // History always starts with a plain event selection, a rebuilt event list and no
                // unsaved event edit. Objects are pickable, but drag selection stays off.
                EventSelection = SelectionType.Event;
                DrawEventList();
                _eventEdited = false;
                _viewGrid.enabled = _displayGrid;
                viewGizmo.visible = true;
                _drawDragArea = false;
                _objectSelectable = true;
            }
            else if (value == Mode.Play)
            {
                _viewGrid.enabled = false;
                viewGizmo.visible = false;
                _drawDragArea = false;
                _objectSelectable = false;
            }

            _currentMode = value;
        }
    }

    /// <summary>
    /// Dispatches named commands from the menus and buttons. Commands that wait for dialogs,
    /// animations or file I/O run as coroutines. Commands that would throw away the design go
    /// through OnNotSave, and leaving an event edit goes through OnNotSaveEvent.
    /// </summary>
    private void MethodHandle(MethodName a_method)
    {
        switch (a_method)
        {
            case MethodName.PrevSlide:
                PrevSlide();
                break;
            case MethodName.PlaySlide:
                PPSlideShow();
                break;
            case MethodName.StopSlide:
                StopSlideShow();
                break;
            case MethodName.NextSlide:
                NextSlide();
                break;
            case MethodName.ExportPlay:
                ExportPlay();
                break;
            case MethodName.AddPart:
                _addFlag = AddFlag.Add;
                CloseHingeWindow();
                _partBrowser.Open();
                break;
            case MethodName.ChangePart:
                _addFlag = AddFlag.Change;
                // ChangePart acts on _selState as OnDraw last set it. Only single part, fixer and
                // cable selections open a browser, and the part browser is not reopened while it
                // is already open.
                if (_selState == SelectionType.SinglePart)
                {
                    if (_partBrowser != null && !_partBrowser.IsOpened)
                    {
                        // Only the text before the first space of the mesh's string form is passed
                        // to the browser as its starting entry.
                        string[] meshData = _selectedPart.mesh.ToString().Split(' ');
                        _partBrowser.Open(meshData[0]);
                    }
                }
                else if (_selState == SelectionType.SingleFixer)
                {
                    if (_connectorBrowser != null)
                    {
                        string[] meshData = _selectedFixer.mesh.ToString().Split(' ');
                        _connectorBrowser._connectType = ConnectorSelectWindow.ConnectType.Fixer;
                        _connectorBrowser.Open(meshData[0]);
                    }
                }
                else if (_selState == SelectionType.SingleCable)
                {
                    if (_connectorBrowser != null)
                    {
                        string[] meshData = _selectedCable.mesh.ToString().Split(' ');
                        _connectorBrowser._connectType = ConnectorSelectWindow.ConnectType.Cable;
                        _connectorBrowser.Open(meshData[0]);
                    }
                }
                break;
            case MethodName.Delete:
                DeleteObject();
                break;
            case MethodName.LookAtThis:
                LookAtObject();
                break;
            case MethodName.CenterToOrigin:
                StartCoroutine(CenterToOrigin());
                break;
            case MethodName.LookAtOrigin:
                LookAtOrigin();
                break;
            case MethodName.Hide:
                HideObject();
                break;
            case MethodName.Grouping:
                GroupingObject();
                break;
            case MethodName.Ungrouping:
                UngroupingObject();
                break;
            case MethodName.Attach:
                _addFlag = AddFlag.Add;
                // Holes get a fixer browser and a port gets a cable browser. The chosen item is
                // later applied by AddConnector using _addFlag.
                if (_selState == SelectionType.SingleHole || _selState == SelectionType.MultiHole)
                {
                    _connectorBrowser._connectType = ConnectorSelectWindow.ConnectType.Fixer;
                    _connectorBrowser.Open();
                }
                else if (_selState == SelectionType.SinglePort)
                {
                    _connectorBrowser._connectType = ConnectorSelectWindow.ConnectType.Cable;
                    _connectorBrowser.Open();
                }
                break;
            case MethodName.Move:
                StartCoroutine(MovePart());
                break;
            case MethodName.GroupEdit:
                GroupEdit();
                break;
            // AddEvent and AddMoveEvent behave the same: both mark the event as newly added and
            // then call AddMoveEvent.
            case MethodName.AddEvent:
                _eventFlag = EventState.Add;
                AddMoveEvent();
                break;
            case MethodName.AddMoveEvent:
                _eventFlag = EventState.Add;
                AddMoveEvent();
                break;
            case MethodName.AddHideEvent:
                _eventFlag = EventState.Add;
                AddHideEvent();
                break;
            case MethodName.InsertMoveEvent:
                _eventFlag = EventState.Add;
                InsertMoveEvent();
                break;
            case MethodName.InsertHideEvent:
                _eventFlag = EventState.Add;
                InsertHideEvent();
                break;
            case MethodName.SaveEvent:
                SaveEvent();
                break;
            case MethodName.LoadEvent:
                LoadEvent();
                break;
            case MethodName.DeleteEvent:
                DeleteEvent();
                break;
            case MethodName.DeleteAllEvent:
                StartCoroutine(DeleteAllEvents());
                break;
            case MethodName.ResetEvent:
                ResetEvent();
                break;
            case MethodName.ViewAlignPrev:
                ViewAlign(true);
                break;
            case MethodName.ViewAlignNext:
                ViewAlign(false);
                break;
            case MethodName.Export:
                StartCoroutine(ExportRobot());
                break;
            case MethodName.Import:
                StartCoroutine(ImportRobot());
                break;
            case MethodName.TransformToWorld:
                // The axis space changes only while the gizmo is shown. The choice is kept in
                // _coordinate, which OnKey falls back to every frame.
                if (gizmo.visible) gizmo.coordinate = _coordinate = GizmoController.Coordinate.Global;
                break;
            case MethodName.TransformToLocal:
                if (gizmo.visible) gizmo.coordinate = _coordinate = GizmoController.Coordinate.Local;
                break;
            // ResetEvent first puts the object back at its position before this move. Edit then
            // makes AddMoveEvent save the end pose into the selected event instead of adding a new
            // one.
            case MethodName.EditEvent:
                ResetEvent();
                _eventFlag = EventState.Edit;
                AddMoveEvent();
                break;
            case MethodName.Undo:
                Undo();
                break;
            case MethodName.Redo:
                Redo();
                break;
            case MethodName.ExitEventEdit:
                StartCoroutine(OnNotSaveEvent(_ExitEventEdit(), null));
                break;
            case MethodName.SaveView:
                // Saves the current camera view into the selected event. When the next event
                // belongs to the same object and is a visibility event, that event gets the same
                // view, so both steps of the pair look alike.
                if (_selectedEvent != null)
                {
                    _selectedEvent.SaveView();
                    AniSlideEvent nextEvt = robot.aniSlideShow.nextEvent;
                    if (nextEvt == null) break;
                    if (nextEvt.CachedGameObject == _selectedEvent.CachedGameObject)
                    {
                        if (nextEvt.type == AniSlideEvent.Type.Visible || nextEvt.type == AniSlideEvent.Type.VisibleAll)
                            nextEvt.SaveView();
                    }
                }
                break;
            case MethodName.Info:

                StartCoroutine(EditRobotInfo());
                break;
            case MethodName.SaveFile:
                StartCoroutine(SaveFile());
                break;
            case MethodName.OpenFile:
                // An empty file name makes OpenFile show the file dialog. The OnNotSave wrapper
                // asks first when there are unsaved edits.
                StartCoroutine(OnNotSave(OpenFile(string.Empty), null));
                break;
            case MethodName.NewFile:
                StartCoroutine(OnNotSave(NewFile(), null));
                break;
            case MethodName.SaveAsFile:
                StartCoroutine(SaveAsFile());
                break;
            case MethodName.Gallery:
                // With unsaved edits, OK loads the chosen example and Cancel returns to the first
                // page of the main tab. Without unsaved edits the example loads at once.
                StartCoroutine(OnNotSave(OpenExample(), OpenExampleWindow()));
                break;
            case MethodName.Option:
                break;
            case MethodName.About:
                break;
            case MethodName.Help:
                break;
            case MethodName.Quit:
                Application.Quit();
                break;
            case MethodName.MakeHistory:
                {
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Quitting goes through the same unsaved-changes prompt. Accepting it deletes the temp file
    /// before the base quit runs.
    /// </summary>
    protected override void OnClickQuit()
    {
        OnNotSave(base.OnClickQuit, null);
    }

    #endregion

    #region INIT

    /// <summary>
    /// Raises the quality level to at least 3 at start-up. Levels of 3 and above are left as they
    /// are.
    /// </summary>
    protected override void OnAwakeData()
    {
        base.OnAwakeData();
        int qualityLevel = QualitySettings.GetQualityLevel();
        Debug.Log("Quality Level : " + qualityLevel);
        if (qualityLevel < 3)
        {
            QualitySettings.SetQualityLevel(3);
            Debug.Log("Force changing quality setting");
        }
    }

    protected override void OnAwakeEvent()
    {
    }

    /// <summary>
    /// Runs the update check at most once per day. A stored time that fails to parse, including a
    /// missing one, counts as due.
    /// </summary>
    private void AutoCheckForUpdates()
    {
        string lastCheckTime = Configuration.GetValue("LastUpdateCheckTime");
        System.DateTime lastTime;
        System.DateTime now = System.DateTime.Now;
        bool parsed = System.DateTime.TryParse(lastCheckTime, out lastTime);
        if (parsed)
        {
            System.TimeSpan elapsed = now - lastTime;
            // TimeSpan.Days counts whole days only. For example, 23 hours since the last check
            // gives 0 and skips the check, while 25 hours gives 1 and runs it.
            if (elapsed.Days < 1)
                return;
        }

        UpdateCheck.Instance.CheckUpdate();
        // The time is stored right after the check runs, whatever it found, so a check that finds
        // nothing also waits another day.
        Configuration.SetValue("LastUpdateCheckTime", now.ToString());
        if (UpdateCheck.Instance.Update == UpdateCheck.UpdateCondition.UpdateAvailable)
        {
            confirmWindow.textViewer.Text = "A newer version of R+Design is available. Would you like to update?";
            confirmWindow.onOK = () =>
            {
                if (!Application.isEditor)
                    UpdateCheck.Instance.ExcuteUpdate();
                else
                    Debug.Log("Start Update");
            };
            // The shared confirm window may still hold a cancel handler from an earlier prompt, so
            // it is cleared here.
            confirmWindow.onCancel = null;
            // If another prompt already has the window open, it stays open and is re-localized to
            // show the new text. Most prompts in this class follow this pattern.
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
        }
    }

    /// <summary>
    /// Manual check. Unlike AutoCheckForUpdates it always runs and reports every outcome: in the
    /// confirm window when an update exists, and in the message window otherwise.
    /// </summary>
    private void CheckForUpdates()
    {
        UpdateCheck.Instance.CheckUpdate();
        string message = string.Empty;
        switch (UpdateCheck.Instance.Update)
        {
            case UpdateCheck.UpdateCondition.UpdateAvailable:
                message = "A newer version of R+Design is available. Would you like to update?";
                confirmWindow.textViewer.Text = message;
                confirmWindow.onOK = () =>
                {
                    if (!Application.isEditor)
                        UpdateCheck.Instance.ExcuteUpdate();
                    else
                        Debug.Log("Start Update");
                };
                if (!confirmWindow.IsOpened)
                    confirmWindow.Open();
                return;
            case UpdateCheck.UpdateCondition.NoUpdate:
                message = "You already have the latest version.";
                break;
            case UpdateCheck.UpdateCondition.NotExistUpdator:
                message = "Failed to check for updates.";
                break;
            default:
                message = "Failed to check for updates.";
                break;
        }
        messageWindow.titleText.text = "Confirm Window";
        messageWindow.textViewer.Text = message;
        messageWindow.Open();
    }

    protected override void OnLoadUI()
    {
    }

    /// <summary>
    /// The order matters. Cameras and the two selection lists must exist before currentMode is set
    /// to Main below, because the mode setter reads _selectedObjects, _3Dcamera, _viewGrid and
    /// viewGizmo.
    /// </summary>
    protected override void OnStartUI()
    {
        base.OnStartUI();

        if (_3Dcamera == null)
            _3Dcamera = Root3D.Instance.camera3D;
        if (_2Dcamera == null)
            _2Dcamera = Root3D.Instance.cameraUI;

        _selectedObjects = new List<BaseObject>();
        _coSelectedObjects = new List<BaseObject>();

        if (_3Dcamera != null)
        {
            _viewGrid = _3Dcamera.GetComponent<ViewGrid>();
            // The grid origin follows the position of the robot root.
            _viewGrid.originOffset = robot.CachedTransform.position;
            _orbitControl = _3Dcamera.GetComponent<OrbitControl>();
            _animationEffector = _3Dcamera.GetComponent<AniEffect>();
        }

        // Seeds the robot's saved view as the camera's offset from the robot, looking at the robot
        // origin. ResetView later restores the camera from these two values.
        robot.viewPos = _orbitControl.CachedTransform.position - robot.CachedTransform.position;
        robot.viewLookAtPos = Vector3.zero;

        currentMode = Mode.Main;
        _playing = false;
        _basePlane = 0;
        EventSelection = SelectionType.Event;
        _centerToOrigin = false;

        // The speed popup calls ChangePlaySpeed on this object by name. The slide show also sends
        // its messages to this object.
        _playSpeedPopup.eventReceiver = CachedGameObject;
        _playSpeedPopup.functionName = "ChangePlaySpeed";
        robot.aniSlideShow.messageObject = CachedGameObject;

        _prevEventIndex = -1;
        _currentMove = CameraMove.None;

        // Undo and redo start empty, with at most 50 undo steps kept.
        _undoManger = new undoManager();
        _commands = new List<methodCommand>();
        _commandsRedo = new List<methodCommand>();
        _undoCount = 0;
        _redoCount = 0;
        _undo = false;
        _undoBaseObject = null;
        _MaxUndoCount = 50;

        if (robot != null)
            _BaseTransform = robot.CachedTransform;

        _groupEditing = false;
        _isMoving = false;
        takeHiResShot = false;
        screenshotNumber = 1;

        if (_menuTab != null)
        {
            _menuTab.onTab = null;
            _menuTab.onTab += (int index) =>
            {
                TabButtonEventHandller(index);
            };
        }

        // Each handler is set to null before it is added so repeated start-ups do not stack
        // handlers. Attribute 1 of each row is the BaseObject that DrawObjectList stored. The
        // first picked row replaces the selection and the others are added to it.
        _ObjectList.onPick = null;
        _ObjectList.onPick += (UIItemBase itembase) =>
        {
            if (_ObjectList.PickedItems.Count == 0) return;

            for (int i = 0; i < _ObjectList.PickedItems.Count; i++)
            {
                DataListItem data = _ObjectList.PickedItems[i].GetData();
                if (i == 0)
                    SelectObject((BaseObject)data.attributes[1], false);
                else
                    SelectObject((BaseObject)data.attributes[1], true);
            }
        };

        _ObjectList.onDoublePick = null;
        // Double-clicking a group row selects that group and enters group edit. Double-clicking
        // any other row does nothing here.
        _ObjectList.onDoublePick += (UIItemBase itembase) =>
        {
            DataListItem data = itembase.GetData();
            BaseObject bo = (BaseObject)data.attributes[1];
            Group group = bo.GetComponent<Group>();
            if (group != null)
            {
                SelectObject(bo, false);
                GroupEdit();
            }
        };

        _EventList.onPick = null;
        // A pick on a different event row first asks about an unsaved event edit. OK runs
        // _EventListPick, and Cancel re-highlights the previously picked row.
        _EventList.onPick += (UIItemBase itembase) =>
        {
            if (_EventList.PickedItems.Count == 0) return;
            if (_EventList.PickedFirst.ItemID == _prevEventListID) return;

            DataListItem data = _EventList.PickedFirst.GetData();
            AniSlideEvent evt = (AniSlideEvent)data.attributes[1];
            StartCoroutine(OnNotSaveEvent(_EventListPick(evt), _RestoreEventList(_prevEventListID)));
        };

        _EventList.onDrop = null;
        // Dropping a dragged row rebuilds the slide-show order from the list's new order in
        // EventOnDrop.
        _EventList.onDrop = new System.Action(EventOnDrop);

        AutoCheckForUpdates();

        // The temp file lives next to the application data. _CheckTempFile then offers to restore
        // a leftover one before any direct load.
        tempFileName = string.Format("{0}/design.tmp", Application.dataPath);
        StartCoroutine(_CheckTempFile());
    }

    /// <summary>
    /// Re-highlights the row whose ID was remembered, treating the ID as the item's index. IDs
    /// outside the list, including -1, change nothing.
    /// </summary>
    private IEnumerator _RestoreEventList(int _id)
    {
        if (_id >= 0 && _id < _EventList.ItemCount)
        {
            UIItemBase prev = _EventList.items[_id];
            _EventList.ResetPickedItems();
            prev.SelectedState = SelectedState.Selected1;
            _EventList.PickedItems.Add(prev);
        }
        yield break;
    }

    /// <summary>
    /// Runs once leaving any unsaved edit has been accepted. It ends such an edit, remembers the
    /// row, moves the slide show to the event, and selects the event's object. The event is passed
    /// on so SelectObject uses it instead of searching the object's events.
    /// </summary>
    private IEnumerator _EventListPick(AniSlideEvent e)
    {
        if (_eventEdited)
            StartCoroutine(_ExitEventEdit());

        _prevEventListID = _EventList.PickedFirst.ItemID;
        robot.aniSlideShow.currentIndex = e.Index;
        SelectObject(e.GetComponent<BaseObject>(), false, e);
        EventSelection = SelectionType.Event;
        yield break;
    }

    /// <summary>
    /// Holding a camera move button repeats the move: one step on press, then one step every frame
    /// once the hold exceeds _pressSpeed seconds. With the default 0.1 this gives a 0.1 s delay,
    /// then continuous motion, because the timer is only reset on release.
    /// </summary>
    protected override void OnUpdateUI()
    {
        base.OnUpdateUI();
        if (_CameraMoveButtonPressed)
        {
            _accumulcatedTime += Time.deltaTime;
            if (_accumulcatedTime > _pressSpeed)
                MoveCamera();
        }
    }

    /// <summary>
    /// Per-frame UI sync. It applies the hinge slider, updates the Show All buttons and the play
    /// counters, and fills the bottom or info panel from the current selection.
    /// </summary>
    protected override void OnDraw()
    {
        // While the hinge window is open, the slider angle is applied every frame. Once any call
        // reports a change, _undo stays set and the transform is saved every frame, so
        // CloseHingeWindow or OpenHIngeWindow can later record a single undo step.
        if (_hingeWindow.IsOpened && gizmo.MovableObjectCount != 0)
        {
            _undo |= gizmo.SlideMove(_hingeAngle.Degree);
            if (_undo)
                gizmo.SaveTransform();
        }

        // Reset every frame. Play mode turns it off below while the show is playing.
        _mouseInput = true;

        if (_ShowAll != null)
        {
            if (_hided)
            {
                for (int i = 0; i < _ShowAll.Length; i++)
                {
                    UICommonButton button = _ShowAll[i];
                    if (!button.CachedGameObject.activeInHierarchy) continue;

                    button.label.text = "Show All";
                    button.tooltipText = "Show all robot";
                    button.IsEnabled = true;
                    UIChangableLocalize localize = button.label.GetComponent<UIChangableLocalize>();
                    if (localize != null && localize.CachedGameObject.activeInHierarchy)
                        localize.Localize();
                }
            }
            else
            {
                for (int i = 0; i < _ShowAll.Length; i++)
                {
                    UICommonButton button = _ShowAll[i];
                    button.label.text = string.Empty;
                    button.tooltipText = string.Empty;
                    button.IsEnabled = false;
                }
            }
        }

        // Objects listed in _Disable are forced inactive every frame, even if something else
        // activates them.
        if (_Disable != null)
        {
            for (int i = 0; i < _Disable.Length; i++)
            {
                if (_Disable[i].activeSelf)
                    _Disable[i].SetActive(false);
            }
        }

        // Counters run against the index. With 5 events, index 4 shows 1, index 0 shows 5, and the
        // stopped index -1 shows 6, the same as the count label (eventCount + 1). The slider thumb
        // uses the same eventCount - currentIndex.
        if (currentMode == Mode.Play)
        {
            _mouseInput = !robot.aniSlideShow.playing;
            if (_currentLabel != null)
                _currentLabel.text = (robot.aniSlideShow.eventCount - robot.aniSlideShow.currentIndex).ToString();
            if (_countLabel != null)
                _countLabel.text = (robot.aniSlideShow.eventCount + 1).ToString();

            float total = robot.aniSlideShow.eventCount;
            float current = total - robot.aniSlideShow.currentIndex;
            _playSlider.MoveThumb(current, total);

            // _playDone is a one-shot signal from the slide show. It is cleared before
            // StopSlideShow so that the stop runs only once.
            if (robot.aniSlideShow._playDone)
            {
                robot.aniSlideShow._playDone = false;
                StopSlideShow();
            }
        }

        if (_visibleSelectedGUI)
        {
            // The assembly panel is rebuilt only on the frame after a selection change, and
            // _isSelectChange is cleared at the end. The kind of selection decides the panel type
            // stored in _selState.
            if (currentMode == Mode.Assembly && _isSelectChange)
            {
                if (_selectedPart != null || _selectedGroup != null)
                {
                    // More than one part or group shows a count and leaves the transform fields
                    // blank, because GetTransform fills them for a single object only.
                    if (_selectedObjects.Count > 1)
                    {
                        _BottomAssembly._image = defaultImage;
                        _BottomAssembly._name = "Parts : " + _selectedObjects.Count;
                        _selState = SelectionType.MultiPart;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                    else if (_selectedPart != null)
                    {
                        _BottomAssembly._image = _selectedPart.image;
                        _BottomAssembly._name = _selectedPart.name;
                        _selState = SelectionType.SinglePart;
                        GetTransform(_selectedObjects);
                        _BottomAssembly.Open(_selState);
                    }
                    else if (_selectedGroup != null)
                    {
                        _BottomAssembly._image = groupIcon;
                        _BottomAssembly._name = _selectedGroup.name;
                        _selState = SelectionType.Group;
                        GetTransform(_selectedObjects);
                        _BottomAssembly.Open(_selState);
                    }
                }
                else if (_selectedFixer != null)
                {
                    if (_selectedObjects.Count == 1)
                    {
                        _BottomAssembly._image = _selectedFixer.image;
                        _BottomAssembly._name = _selectedFixer.name;
                        _selState = SelectionType.SingleFixer;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                    else
                    {
                        _BottomAssembly._image = defaultImage;
                        _BottomAssembly._name = "Fixers";
                        _selState = SelectionType.MultiFixer;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                }
                else if (_selectedCable != null)
                {
                    if (_selectedObjects.Count == 1)
                    {
                        _BottomAssembly._image = _selectedCable.image;
                        _BottomAssembly._name = _selectedCable.name;
                        _selState = SelectionType.SingleCable;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                    else
                    {
                        _BottomAssembly._image = defaultImage;
                        _BottomAssembly._name = "Cables";
                        _selState = SelectionType.MultiCable;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                }
                else if (_selectedSnap != null)
                {
                    if (_selectedObjects.Count == 1)
                    {
                        if (_partWindow_SnapAndPort != null)
                        {
                            // A hole's collider object sits under a SnapPoint, and the SnapPoint's
                            // parent carries the Hole. The hole's owner is shown: the part if it
                            // has one, otherwise the owner's Fixer.
                            Hole hole = _selectedSnap.CachedTransform.parent.GetComponent<Hole>();
                            Part ownerPart = hole.owner.GetComponent<Part>();
                            if (ownerPart != null)
                            {
                                _BottomAssembly._image = ownerPart.image;
                                _BottomAssembly._name = ownerPart.name;
                            }
                            else
                            {
                                Fixer ownerFixer = hole.owner.GetComponent<Fixer>();
                                _BottomAssembly._image = ownerFixer.image;
                                _BottomAssembly._name = ownerFixer.name;
                            }

                            // The Attach button (index 1) is enabled only when every selected hole
                            // object is named select or attach. Move (index 2) stays off for a
                            // single hole, because moving needs two or four holes.
                            if (CheckHolesToAttach())
                            {
                                _partWindow_SnapAndPort._buttons[1].tooltipText = "Attach";
                                _partWindow_SnapAndPort._buttons[1].IsEnabled = true;
                            }
                            else
                                _partWindow_SnapAndPort._buttons[1].IsEnabled = false;

                            _partWindow_SnapAndPort._buttons[2].IsEnabled = false;
                            _selState = SelectionType.SingleHole;
                            GetTransform(null);
                            _BottomAssembly.Open(_selState);
                        }
                    }
                    else if (_partWindow_SnapAndPort != null)
                    {
                        _BottomAssembly._image = defaultImage;
                        _BottomAssembly._name = "Holes : " + _selectedObjects.Count;

                        if (CheckHolesToAttach())
                        {
                            _partWindow_SnapAndPort._buttons[1].tooltipText = "Attach";
                            _partWindow_SnapAndPort._buttons[1].IsEnabled = true;
                        }
                        else
                            _partWindow_SnapAndPort._buttons[1].IsEnabled = false;

                        // Move needs 2 or 4 holes on two different parts, in the order that
                        // CheckHolesToMove requires.
                        if (CheckHolesToMove() == HoleCondition.Movable)
                        {
                            _partWindow_SnapAndPort._buttons[2].tooltipText = "Move";
                            _partWindow_SnapAndPort._buttons[2].IsEnabled = true;
                        }
                        else
                            _partWindow_SnapAndPort._buttons[2].IsEnabled = false;

                        _selState = SelectionType.MultiHole;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                }
                else if (_selectedPort != null)
                {
                    if (_partWindow_SnapAndPort != null)
                    {
                        Part ownerPart = _selectedPort.owner.GetComponent<Part>();
                        _BottomAssembly._image = ownerPart.image;
                        _BottomAssembly._name = ownerPart.name;
                        _partWindow_SnapAndPort._buttons[2].IsEnabled = false;
                        _selState = SelectionType.SinglePort;
                        GetTransform(null);
                        _BottomAssembly.Open(_selState);
                    }
                }
                else
                {
                    _BottomAssembly._image = defaultImage;
                    _BottomAssembly._name = string.Empty;
                    _BottomAssembly.Open(SelectionType.None);
                }
                _isSelectChange = false;
            }
            else if (currentMode == Mode.History)
            {
                // History shows the picked object in the bottom panel and its event number in the
                // list's reverse numbering. For example, index 0 out of 5 events shows # 5.
                if (_selectedPart != null)
                {
                    _BottomHistory._image = _selectedPart.image;
                    _BottomHistory._name = _selectedPart.name;
                }
                else if (_selectedFixer != null)
                {
                    _BottomHistory._image = _selectedFixer.image;
                    _BottomHistory._name = _selectedFixer.name;
                }
                else if (_selectedCable != null)
                {
                    _BottomHistory._image = _selectedCable.image;
                    _BottomHistory._name = _selectedCable.name;
                }
                else if (_selectedGroup != null)
                {
                    _BottomHistory._image = groupIcon;
                    _BottomHistory._name = "Group";
                }

                if (_selectedEvent != null)
                    _BottomHistory._index = "# " + (robot.aniSlideShow.eventCount - _selectedEvent.Index);
                else
                    _BottomHistory._index = "# --";

                _BottomHistory.Open(EventSelection);
            }
            else
            {
                // In other modes, mainly Play, the info window shows the image and name of the
                // object that OnPlayingEventChanged put into the selection fields. Without an
                // image nothing is shown.
                Texture2D image = null;
                string name = string.Empty;
                if (_selectedPart != null)
                {
                    image = _selectedPart.image;
                    name = _selectedPart.name;
                }
                else if (_selectedFixer != null)
                {
                    image = _selectedFixer.image;
                    name = _selectedFixer.name;
                }
                else if (_selectedCable != null)
                {
                    image = _selectedCable.image;
                    name = _selectedCable.name;
                }
                else if (_selectedGroup != null)
                {
                    image = (Texture2D)groupIcon;
                    name = _selectedGroup.name;
                }

                if (image != null && _playInfo != null)
                {
                    if (!_playInfo.IsOpened)
                        _playInfo.Open();
                    _playInfo._partImage.mainTexture = image;
                    _playInfo._partLabel.text = name;
                }
            }
        }
    }

    #endregion

    #region MENU

    /// <summary>
    /// The tab index is the Mode value. Negative indices mean no tab, and choosing the current mode
    /// again does nothing, so the mode setter's reset only runs on a real change.
    /// </summary>
    private void TabButtonEventHandller(int m_TabCode)
    {
        if (m_TabCode < 0) return;
        Mode mode = (Mode)m_TabCode;
        if (mode != currentMode)
        {
            currentMode = mode;
        }
    }
 
    /// <summary>
    /// Applies the grid setting and keeps every grid checkbox in step with it.
    /// </summary>
    private void CheckGrid(bool check)
    {
        _displayGrid = check;
        _viewGrid.enabled = _displayGrid;
        for (int i = 0; i < _grids.Length; i++)
            _grids[i].isChecked = check;
    }

    private void CheckMagnetic(bool check)
    {
        _magneticSnap = check;
    }

    /// <summary>
    /// Help windows exist only for Assembly (index 0) and History (index 1). In other modes the
    /// call is ignored.
    /// </summary>
    private void CheckHelp(bool check)
    {
        int index = -1;
        if (currentMode == Mode.Assembly)
            index = 0;
        else if (currentMode == Mode.History)
            index = 1;

        if (index == -1) return;

        if (check && !_helpWindow[index].IsOpened)
            _helpWindow[index].Open();
        else if (!check && _helpWindow[index].IsOpened)
            _helpWindow[index].Close();
    }

    /// <summary>
    /// During group edit this re-enters the same group, which shows its members again and hides its
    /// siblings. It does not show the whole robot.
    /// </summary>
    private void ShowAll()
    {
        if (_BaseTransform == robot.CachedTransform)
            robot.ReadyToEdit();
        else
            GroupEdit(_BaseTransform);
        ClearSelection();
        _hided = false;
        RefreshObjectList();
    }
    #endregion

    #region INPUT

    /// <summary>
    /// Raycast from the UI camera at the cursor against one named layer. It returns true when the
    /// cursor is over something on that layer.
    /// </summary>
    private bool MousePositionCheck(string a_Layer)
    {
        RaycastHit hit;
        Ray ray = _2Dcamera.ScreenPointToRay(Input.mousePosition);
        int mask = 1 << LayerMask.NameToLayer(a_Layer);
        return Physics.Raycast(ray, out hit, float.PositiveInfinity, mask);
    }

    /// <summary>
    /// The mask starts at 1, so the Default layer is always included. The &amp; 31 keeps the shift
    /// in range when NameToLayer returns -1 for an unknown name, since -1 &amp; 31 is 31.
    /// </summary>
    private bool MousePositionCheck(string[] a_Layers)
    {
        RaycastHit hit;
        Ray ray = _2Dcamera.ScreenPointToRay(Input.mousePosition);
        int mask = 1;
        foreach (string layer in a_Layers)
            mask |= 1 << (LayerMask.NameToLayer(layer) & 31);

        return Physics.Raycast(ray, out hit, float.PositiveInfinity, mask);
    }

    /// <summary>
    /// A left press over menus or 2D UI cancels drag selection. A press on the input menu also sets
    /// _menuClick. When the press hits a gizmo axis, a drag starts and the undo From state is
    /// captured before anything moves.
    /// </summary>
    protected override void OnMouseDown()
    {
        if (Input.GetMouseButton(0))
        {
            if (MousePositionCheck("Menu") || MousePositionCheck("2D"))
                _mouseDrag = false;

            if (MousePositionCheck("Input Menu"))
            {
                _menuClick = true;
                _mouseDrag = false;
            }

            if (gizmo.visible)
            {
                RaycastHit hit;
                Ray ray = _3Dcamera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Gizmo")))
                {
                    gizmo.selectedGizmoAxis = hit.collider.GetComponent<GizmoAxis>();
                    gizmo.mouseDrag = true;

                    if (currentMode == Mode.Assembly)
                    {
                        // A normal translate or rotate records the whole selection. In Pivot mode,
                        // used for a fixer or hole hinge, the object that actually moves is the
                        // top snap parent under _BaseTransform, so that object is recorded
                        // instead.
                        if (gizmo.mode != GizmoController.Mode.Pivot)
                            SetState(UndoStatus.From);
                        else
                        {
                            if (_selectedFixer != null)
                                _undoBaseObject = SnapObject.GetFinalParent(_selectedFixer.GetComponent<SnapObject>(), _BaseTransform).GetComponent<BaseObject>();
                            if (_selectedSnap != null)
                                _undoBaseObject = SnapObject.GetFinalParent(_selectedSnap.GetComponent<SnapObject>(), _BaseTransform).GetComponent<BaseObject>();
                            if (_undoBaseObject != null)
                                SetState(UndoStatus.From, _undoBaseObject);
                        }

                        _drawDragArea = false;

                        // Snap triggers are switched on for each selected object's SnapObject, or
                        // for its parent's when the object has none, as with hole picks, so
                        // contacts are detected during the drag.
                        if (_magneticSnap)
                        {
                            foreach (BaseObject bo in _selectedObjects)
                            {
                                SnapObject so = bo.GetComponent<SnapObject>();
                                if (so == null)
                                {
                                    so = bo.CachedTransform.parent.GetComponent<SnapObject>();
                                    if (so != null)
                                        so.SetSnapTrigger(true, _BaseTransform);
                                }
                                else
                                    so.SetSnapTrigger(true, _BaseTransform);
                            }
                        }
                    }
                    else if (currentMode == Mode.Preview)
                    {
                        // In Preview the gizmo holds every top-level object, so the whole robot is
                        // recorded as one move.
                        SetState(UndoStatus.From, gizmo.MovableObject.ToArray());
                    }
                }
                else
                    gizmo.selectedGizmoAxis = null;
            }
        }
    }

    /// <summary>
    /// Handles a left release in one of four cases, checked in order: the end of a gizmo drag,
    /// placing an added part, placing an added group, or an ordinary click or drag-rectangle
    /// selection.
    /// </summary>
    protected override void OnMouseUp()
    {
        if (!Input.GetMouseButtonUp(0)) return;

        if (gizmo.mouseDrag)
        {
            gizmo.selectedGizmoAxis = null;
            gizmo.mouseDrag = false;

            if (currentMode == Mode.Assembly)
            {
                _drawDragArea = true;
                if (_magneticSnap)
                {
                    List<SnapObject> snapObjects = new List<SnapObject>();
                    foreach (BaseObject bo in _selectedObjects)
                    {
                        SnapObject so = bo.GetComponent<SnapObject>();
                        if (so == null)
                        {
                            so = bo.CachedTransform.parent.GetComponent<SnapObject>();
                            if (so != null)
                                snapObjects.Add(so);
                        }
                        else
                            snapObjects.Add(so);
                    }

                    // On release SnapMove tries to snap the moved objects and plays the sound if
                    // it succeeds. The triggers are switched off only after the next physics step,
                    // in SnapTriggerOff.
                    if (SnapObject.SnapMove(snapObjects.ToArray(), _BaseTransform))
                    {
                        Debug.Log("Snap Move OK");
                        UIAudioManager.PlaySound(_magneticSoundIndex);
                    }
                    gizmo.Refresh();
                    StartCoroutine(SnapTriggerOff(snapObjects.ToArray()));
                }

                // The transform is saved and the fields refreshed before the To step, which reads
                // the final positions from the transforms.
                gizmo.SaveTransform();
                GetTransform(_selectedObjects);

                if (gizmo.mode != GizmoController.Mode.Pivot)
                    SetState(UndoStatus.To);
                else if (_undoBaseObject != null)
                {
                    SetState(UndoStatus.To, _undoBaseObject);
                    _undoBaseObject = null;
                }
            }
            else if (currentMode == Mode.History)
            {
                _eventEdited = true;
            }
            else if (currentMode == Mode.Preview)
            {
                gizmo.SaveTransform();
                SetState(UndoStatus.To, gizmo.MovableObject.ToArray());
            }
        }
        else if (_addedPart != null)
        {
            // Commits a placed part. Its copy level is set against the base, its transform saved
            // and the plane reset to the base height. It gets default events and is then recorded
            // as an Add step that includes all its children.
            BaseObject bo = _addedPart.GetComponent<BaseObject>();
            bo.SetCopiedLevel(_BaseTransform);
            bo.SaveTransform();
            ResetBasePlane();
            AddDefaultEvent(_addedPart.CachedGameObject);
            _addedPart = null;
            _rotationWindow.Close();
            SetStatePrev(UndoStatus.Add, bo);
        }
        else if (_addedGroup != null)
        {
            BaseObject bo = _addedGroup.GetComponent<BaseObject>();
            bo.SetCopiedLevel(_BaseTransform);
            bo.SaveTransform();
            ResetBasePlane();
            AniSlideEvent[] events = _addedGroup.GetComponentsInChildren<AniSlideEvent>();
            foreach (AniSlideEvent evt in events)
                evt.SaveViewMove(bo.CachedTransform.position - copiedPosition, Quaternion.identity);
            AddDefaultEvent(_addedGroup.CachedGameObject, true);
            _addedGroup = null;
            _rotationWindow.Close();
            SetStatePrev(UndoStatus.Add, bo);
        }
        else
        {
            if (_objectSelectable)
            {
                // A drag rectangle replaces the selection with the direct children of the robot
                // root whose pivot falls inside it. Only objects that are on the Part layer and
                // active are taken. Nested objects are not tested.
                if (_drawDragArea && (_dragRect.width > 0 || _dragRect.height > 0))
                {
                    ClearSelection();
                    int partLayer = LayerMask.NameToLayer("Part");
                    foreach (Transform child in robot.CachedTransform)
                    {
                        Vector3 screenPos = _3Dcamera.WorldToScreenPoint(child.position);
                        // WorldToScreenPoint counts y up from the bottom, while _dragRect counts
                        // down from the top. For example, with an 800-pixel screen a point at y
                        // 100 becomes 700.
                        screenPos.y = Screen.height - screenPos.y;
                        if (_dragRect.Contains(screenPos))
                        {
                            BaseObject bo = child.GetComponent<BaseObject>();
                            if (bo != null && bo.CachedGameObject.layer == partLayer && bo.CachedGameObject.activeInHierarchy)
                                SelectObject(bo, true);
                        }
                    }
                }
                else if (currentMode != Mode.History || EventSelection != SelectionType.EventEdited)
                {
                    // A single click picks with a raycast. In History this is skipped while an
                    // event is being edited, so the edited object cannot be swapped by a click.
                    RaycastHit hit;
                    Ray ray = _3Dcamera.ScreenPointToRay(Input.mousePosition);
                    int mask = 1 << LayerMask.NameToLayer("Part");
                    // Holes and ports can be clicked only in Assembly. Other modes hit parts only.
                    if (_currentMode == Mode.Assembly)
                        mask |= 1 << LayerMask.NameToLayer("Hole") | 1 << LayerMask.NameToLayer("Port");

                    Collider hitCollider = null;
                    if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask))
                        hitCollider = hit.collider;

                    if (hitCollider != null)
                    {
                        BaseObject topObject = hitCollider.GetComponent<BaseObject>();
                        BaseObject clickedObject = topObject;
                        // Outside group edit a click selects the outermost group around the hit
                        // part. Inside group edit it selects the clicked object itself. In History
                        // the pick waits for confirmation when an event edit is unsaved.
                        topObject = FindTopGroup(topObject);

                        if (currentMode == Mode.History)
                            StartCoroutine(OnNotSaveEvent(_SelectObject(topObject, false, null), null));
                        else if (_groupEditing)
                            SelectObject(clickedObject, Input.GetKey(KeyCode.LeftShift));
                        else
                            SelectObject(topObject, Input.GetKey(KeyCode.LeftShift));
                    }
                    else if (MousePositionCheck("2D"))
                    {
                        Debug.Log("click on 2D Menu");
                    }
                    else if (currentMode == Mode.History)
                    {
                        StartCoroutine(OnNotSaveEvent(_ClearSelection(), null));
                        if (_eventEdited)
                            return;
                    }
                    else
                    {
                        // In Assembly, a Shift-click on empty space keeps the selection so a miss
                        // does not lose a multi-selection.
                        if (currentMode == Mode.Assembly && Input.GetKey(KeyCode.LeftShift))
                            return;

                        ClearSelection();
                        _menuClick = false;
                        Debug.Log("click on Screen");
                        CloseHingeWindow();
                    }
                }

                // After any pick in Assembly, the object list highlights are re-synced and
                // scrolled to the selection.
                if (currentMode == Mode.Assembly)
                {
                    RefreshObjectList();
                    _ObjectList.AutoScroll();
                }
            }

            // Clicking any part in Preview attaches every top-level child of the robot to the
            // gizmo, so the robot moves as one piece. Clicking empty space detaches them.
            if (currentMode == Mode.Preview)
            {
                RaycastHit hit;
                Ray ray = _3Dcamera.ScreenPointToRay(Input.mousePosition);
                int mask = 1 << LayerMask.NameToLayer("Part");
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask))
                {
                    foreach (Transform child in robot.CachedTransform)
                    {
                        BaseObject bo = child.GetComponent<BaseObject>();
                        if (bo != null)
                            gizmo.AddObject(bo, true);
                    }
                }
                else
                    gizmo.ClearObject();
            }
        }
    }

    /// <summary>
    /// Climbs parents while the object is marked grouped and returns the first ancestor that is
    /// not. Each grouped object's parent must carry a BaseObject.
    /// </summary>
    private static BaseObject FindTopGroup(BaseObject bo)
    {
        while (bo.isGrouped)
            bo = bo.CachedTransform.parent.GetComponent<BaseObject>();
        return bo;
    }

    /// <summary>
    /// Like FindTopGroup, but stops at the first object that is itself a Group, giving the nearest
    /// enclosing group level.
    /// </summary>
    private static BaseObject FindParentGroup(BaseObject bo)
    {
        while (bo.isGrouped && bo.GetComponent<Group>() == null)
            bo = bo.CachedTransform.parent.GetComponent<BaseObject>();
        return bo;
    }

    /// <summary>
    /// An unplaced part or group follows the cursor on the horizontal plane y = -_basePlane. Arrow
    /// keys or W/A/S/D turn it, and Escape discards it.
    /// </summary>
    protected override void OnMouseMove()
    {
        GameObject movingObject = null;
        if (_addedPart != null)
        {
            Ray ray = _3Dcamera.ScreenPointToRay(Input.mousePosition);
            Plane plane = new Plane(Vector3.up, _basePlane);
            float distance = 0;
            // Plane.Raycast returns false when the ray is parallel to the plane or meets it behind
            // the camera. The position is then kept from the last frame.
            if (plane.Raycast(ray, out distance))
                _addedPart.CachedTransform.position = ray.GetPoint(distance);
            movingObject = _addedPart.CachedGameObject;
        }
        if (_addedGroup != null)
        {
            Ray ray = _3Dcamera.ScreenPointToRay(Input.mousePosition);
            Plane plane = new Plane(Vector3.up, _basePlane);
            float distance = 0;
            if (plane.Raycast(ray, out distance))
                _addedGroup.CachedTransform.position = ray.GetPoint(distance);
            movingObject = _addedGroup.CachedGameObject;
        }

        if (_addedPart != null || _addedGroup != null)
        {
            if (!_rotationWindow.IsOpened)
                _rotationWindow.Open();

            // W/A/S/D are aliases of the arrow keys. Each press turns the object 90 degrees about
            // a camera-relative axis from FindRotateAxis.
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
                RotateObject(KeyCode.UpArrow, movingObject);
            else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
                RotateObject(KeyCode.DownArrow, movingObject);
            else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
                RotateObject(KeyCode.LeftArrow, movingObject);
            else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
                RotateObject(KeyCode.RightArrow, movingObject);
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                // DestroyImmediate removes the object at once, so DrawObjectList below no longer
                // lists it. Afterwards the reference compares equal to null, which ends placement.
                if (_addedPart != null)
                    DestroyImmediate(_addedPart.CachedGameObject);
                else
                    DestroyImmediate(_addedGroup.CachedGameObject);

                if (_rotationWindow != null)
                    _rotationWindow.Close();
                DrawObjectList();
            }
        }
    }

    /// <summary>
    /// A left drag moves the grabbed gizmo axis. A right drag orbits the camera and then updates
    /// the view popups to match the new angle.
    /// </summary>
    protected override void OnMouseDrag()
    {
        if (Input.GetMouseButton(0))
        {
            if (gizmo.mouseDrag)
                gizmo.MouseDragMove();
        }
        else if (Input.GetMouseButton(1))
        {
            _orbitControl.MouseDragMove();
            JudgeViewpoint();
        }
    }

    /// <summary>
    /// The wheel zooms unless the cursor is over a menu. With Ctrl, while placing an object, it
    /// moves the placement plane by 15 units per wheel unit instead, and without an object
    /// Ctrl+wheel does nothing.
    /// </summary>
    protected override void OnMouseWheel()
    {
        if (MousePositionCheck("Menu")) return;

        if (GUIMainBase.CurrentKeyCombine == KeyCombine.Ctrl)
        {
            // Scrolling up (positive axis) lowers _basePlane and so raises the plane. For example,
            // an axis value of 0.1 lifts it by 1.5.
            if (_addedPart != null || _addedGroup != null)
                _basePlane += -Input.GetAxis("Mouse ScrollWheel") * 15f;
            return;
        }
        _orbitControl.MouseWheelMove();
    }

    /// <summary>
    /// Right-click release. In History it only aims the camera at the hit part. While placing, it
    /// aims at the hit part. Otherwise it selects the hit part, or clears on a miss.
    /// </summary>
    protected override void OnMouseUpAsButton()
    {
        if (Input.GetMouseButtonUp(1))
        {
            if (_objectSelectable)
            {
                RaycastHit hit;
                Ray ray = _3Dcamera.ScreenPointToRay(Input.mousePosition);
                int mask = 1 << LayerMask.NameToLayer("Part");
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask))
                {
                    if (currentMode == Mode.History)
                    {
                        LookAtObject(hit.collider.GetComponent<BaseObject>());
                        return;
                    }

                    if (_addedPart != null || _addedGroup != null)
                        LookAtObject(hit.collider.GetComponent<BaseObject>());
                    else
                        SelectObject(hit.collider.GetComponent<BaseObject>(), Input.GetKey(KeyCode.LeftShift));
                }
                else
                    ClearSelection();
            }
            // Runs after the other right-click handling, outside History, so the camera then
            // centres on the selection. With an empty selection it does nothing.
            LookAtObject();
        }
    }

    /// <summary>
    /// Pinch zoom. The change in finger distance since the last frame, times 0.01 times the orbit
    /// distance, is applied negated. For example, spreading the fingers by 10 pixels at distance 50
    /// gives an offset of -5.
    /// </summary>
    protected override void OnTouchZoom()
    {
        Touch touch0 = Input.GetTouch(0);
        Touch touch1 = Input.GetTouch(1);
        Vector3 currentDelta = touch0.position - touch1.position;
        Vector3 prevDelta = (touch0.position - touch0.deltaPosition) - (touch1.position - touch1.deltaPosition);
        _orbitControl.MoveOffset(-0.01f * (currentDelta.magnitude - prevDelta.magnitude) * _orbitControl.distanceFrom);
    }

    /// <summary>
    /// Gizmo modifiers are polled every frame: Alt rotates and Ctrl uses local axes. In Pivot mode,
    /// Alt instead switches to local axes. With no such key held, the axes are those that
    /// TransformToWorld or TransformToLocal chose.
    /// </summary>
    protected override void OnKey()
    {
        base.OnKey();

        // No shortcuts are handled while the camera animation runs or while any window reported by
        // WindowsOpenCheck is open.
        if (_animationEffector.IsRunning()) return;
        if (WindowsOpenCheck()) return;

        if (gizmo.visible)
        {
            if (gizmo.mode != GizmoController.Mode.Pivot)
            {
                if (Input.GetKey(KeyCode.LeftAlt))
                    gizmo.mode = GizmoController.Mode.Rotate;
                else
                    gizmo.mode = GizmoController.Mode.Translate;

                if (Input.GetKey(KeyCode.LeftControl))
                    gizmo.coordinate = GizmoController.Coordinate.Local;
                else
                    gizmo.coordinate = _coordinate;
            }
            else if (Input.GetKey(KeyCode.LeftAlt))
                gizmo.coordinate = GizmoController.Coordinate.Local;
            else
                gizmo.coordinate = _coordinate;
        }

        // Returns unless a key went down this frame, with an exception for F5 in debug builds.
        if (!Input.anyKeyDown)
        {
            if (!Debug.isDebugBuild || !Input.GetKeyDown(KeyCode.F5))
                return;
        }

        // F1 to F5 select tabs 0 to 4, which are the Mode values, if the tab bar has that many
        // tabs. A tab switch ends the key handling for the frame.
        int tabIndex = -1;
        if (Input.GetKeyDown(KeyCode.F1))
            tabIndex = 0;
        else if (Input.GetKeyDown(KeyCode.F2))
            tabIndex = 1;
        else if (Input.GetKeyDown(KeyCode.F3))
            tabIndex = 2;
        else if (Input.GetKeyDown(KeyCode.F4))
            tabIndex = 3;
        else if (Input.GetKeyDown(KeyCode.F5))
            tabIndex = 4;
        else
            tabIndex = -1;

        if (_menuTab != null && tabIndex >= 0 && tabIndex < _menuTab.tabList.Count)
        {
            _menuTab.Tab(tabIndex);
            return;
        }

        // Ctrl+Shift+S is tested before Ctrl+S so that Save As wins when both match.
        if (GUIMainBase.IsPressCtrl && GUIMainBase.IsPressShift && Input.GetKeyDown(KeyCode.S))
        {
            StartCoroutine(SaveAsFile());
            return;
        }
        if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.S))
        {
            StartCoroutine(SaveFile());
            return;
        }
        if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.O))
        {
            MethodHandle(MethodName.OpenFile);
            return;
        }
        if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.N))
        {
            MethodHandle(MethodName.NewFile);
            return;
        }
        // Ctrl+G goes to the first page of the main menu. There is no return, so the mode checks
        // below still run, for the new mode.
        if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.G) && _menuTab != null)
        {
            _menuTab.Tab((int)Mode.Main);
            if (_mainTab != null)
                _mainTab.Tab(0);
        }

        if (currentMode == Mode.Assembly)
        {
            // Assembly shortcuts are ignored while a text input has focus, so typing in the
            // numeric fields does not trigger them.
            if (UIInput2.FocusedInput != null || UICamera.inputHasFocus) return;

            if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.Z))
                Undo();
            else if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.Y))
                Redo();
            else if (GUIMainBase.IsPressCtrl && Input.GetKeyDown(KeyCode.C))
                CopyObjects();

            // T attaches a connector: a fixer to the selected holes or a cable to a port. The
            // holes must pass CheckHolesToAttach, and a _selState that is neither holes nor a port
            // does nothing.
            if (Input.GetKeyDown(KeyCode.T))
            {
                if (_selectedSnap != null || _selectedPort != null)
                {
                    if (_selectedSnap != null && !CheckHolesToAttach())
                        return;

                    _addFlag = AddFlag.Add;
                    if (_selState == SelectionType.SingleHole || _selState == SelectionType.MultiHole)
                        _connectorBrowser._connectType = ConnectorSelectWindow.ConnectType.Fixer;
                    else if (_selState == SelectionType.SinglePort)
                        _connectorBrowser._connectType = ConnectorSelectWindow.ConnectType.Cable;
                    else
                        return;

                    CloseHingeWindow();
                    _connectorBrowser.Open();
                }
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                _addFlag = AddFlag.Add;
                CloseHingeWindow();
                if (_partBrowser != null)
                    _partBrowser.Open();
            }
            else if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
            {
                // Deletion is suppressed while _menuClick is set.
                if (!_menuClick)
                    DeleteObject();
            }
            else if (Input.GetKeyDown(KeyCode.F))
            {
                if (_selectedObjects.Count > 0)
                    LookAtObject();
                else
                    LookAtOrigin();
            }
            else if (Input.GetKeyDown(KeyCode.M))
            {
                // M moves parts by holes and needs at least two hole picks. MovePart then checks
                // the exact rules.
                if (_selectedSnap != null && _selectedObjects.Count > 1)
                    StartCoroutine(MovePart());
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                MethodHandle(MethodName.ChangePart);
            }
            else if (Input.GetKeyDown(KeyCode.G))
            {
                if (_selectedPart != null || _selectedGroup != null)
                {
                    if (_selectedObjects.Count > 1)
                        GroupingObject();
                }
            }
            else if (Input.GetKeyDown(KeyCode.U))
            {
                if (_selectedGroup != null && _selectedObjects.Count == 1)
                    UngroupingObject();
            }
            else if (Input.GetKeyDown(KeyCode.H))
            {
                if (_selectedPart != null || _selectedGroup != null)
                    HideObject();
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                // X, Y and Z turn the selection by _unitRotAngle about the gizmo's own axes, each
                // wrapped in an undo From/To pair.
                if (_selectedPart != null || _selectedGroup != null)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(gizmo.xAxis, _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Y))
            {
                // && binds tighter than ||, so this reads: a part, a group, or exactly one
                // selected hole. Y is the only axis key that also turns a single hole.
                if (_selectedPart != null || _selectedGroup != null || _selectedSnap != null && _selectedObjects.Count == 1)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(gizmo.yAxis, _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                if (_selectedPart != null || _selectedGroup != null)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(gizmo.zAxis, _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                }
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                // W/A/S/D turn the selection about camera-relative axes, like placement, and then
                // refresh the transform fields.
                if (_selectedPart != null || _selectedGroup != null)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(FindRotateAxis(KeyCode.UpArrow), _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                    GetTransform(_selectedObjects);
                }
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                if (_selectedPart != null || _selectedGroup != null)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(FindRotateAxis(KeyCode.DownArrow), _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                    GetTransform(_selectedObjects);
                }
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                if (_selectedPart != null || _selectedGroup != null)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(FindRotateAxis(KeyCode.LeftArrow), _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                    GetTransform(_selectedObjects);
                }
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                if (_selectedPart != null || _selectedGroup != null)
                {
                    SetState(UndoStatus.From);
                    gizmo.RotateOffset(FindRotateAxis(KeyCode.RightArrow), _unitRotAngle);
                    gizmo.SaveTransform();
                    SetState(UndoStatus.To);
                    GetTransform(_selectedObjects);
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                ClearSelection();
            }
            else if (Input.GetKeyDown(KeyCode.E) && _selectedObjects.Count == 1 && _selectedGroup != null)
            {
                GroupEdit();
            }
        }
        else if (currentMode == Mode.History)
        {
            // History keys: F frames the selection or the origin, M adds a move in the ToEditEvent
            // state, H adds a hide event, V saves the view or the edited event, E edits, A adds,
            // and Delete removes the selected event.
            if (Input.GetKeyDown(KeyCode.F))
            {
                if (_selectedObjects.Count > 0)
                    LookAtObject();
                else
                    LookAtOrigin();
            }
            else if (Input.GetKeyDown(KeyCode.M) && EventSelection == SelectionType.ToEditEvent)
            {
                // M works only while the selection is waiting for a new event (ToEditEvent).
                // Otherwise it is ignored.
                _eventFlag = EventState.Add;
                AddMoveEvent();
            }
            else if (Input.GetKeyDown(KeyCode.H))
            {
                _eventFlag = EventState.Add;
                AddHideEvent();
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                // V saves the camera view into the selected event, or commits a whole edit when
                // one is open.
                if (EventSelection == SelectionType.Event)
                    MethodHandle(MethodName.SaveView);
                else if (EventSelection == SelectionType.EventEdited)
                    SaveEvent();
            }
            else if (Input.GetKeyDown(KeyCode.E) && EventSelection == SelectionType.Event)
            {
                MethodHandle(MethodName.EditEvent);
            }
            else if (Input.GetKeyDown(KeyCode.A) && EventSelection == SelectionType.Event)
            {
                MethodHandle(MethodName.AddEvent);
            }
            else if (Input.GetKeyDown(KeyCode.Delete) && _selectedEvent != null)
            {
                MethodHandle(MethodName.DeleteEvent);
            }
            else if (Input.GetKeyDown(KeyCode.L))
            {
                // L writes the event order, the selected index and the current index to the log.
                Debug.Log("Press L");
                Debug.Log("   ---   Events   : " + robot.aniSlideShow.eventCount + " ---   ");
                int selectedIndex = _selectedEvent != null ? _selectedEvent.Index : -1;
                Debug.Log("Selected Event : " + selectedIndex + ", currentIndex  : " + robot.aniSlideShow.currentIndex);
                foreach (AniSlideEvent evt in robot.aniSlideShow.eventOrders)
                    Debug.Log("Event : " + evt.name + ", type : " + evt.type + ", index : " + evt.Index);
                Debug.Log("   -----------------------------   ");
            }
            else if (Input.GetKeyDown(KeyCode.Comma))
            {
                if (_selectedEvent != null)
                    ViewAlign(true);
            }
            else if (Input.GetKeyDown(KeyCode.Period) && _selectedEvent != null)
            {
                ViewAlign(false);
            }
        }
        else if (currentMode == Mode.Play)
        {
            // In Play, Space toggles play and pause, the arrow keys step, and the number keys 1 to
            // 5 pick the matching entry of the speed popup, which calls ChangePlaySpeed.
            int speedIndex = -1;
            if (Input.GetKeyDown(KeyCode.Space))
                PPSlideShow();
            else if (Input.GetKeyDown(KeyCode.RightArrow))
                NextSlide();
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
                PrevSlide();
            else if (Input.GetKeyDown(KeyCode.Alpha1))
                speedIndex = 0;
            else if (Input.GetKeyDown(KeyCode.Alpha2))
                speedIndex = 1;
            else if (Input.GetKeyDown(KeyCode.Alpha3))
                speedIndex = 2;
            else if (Input.GetKeyDown(KeyCode.Alpha4))
                speedIndex = 3;
            else if (Input.GetKeyDown(KeyCode.Alpha5))
                speedIndex = 4;

            if (speedIndex >= 0 && speedIndex < _playSpeedPopup.items.Count)
                _playSpeedPopup.selection = _playSpeedPopup.items[speedIndex];
        }
    }

    /// <summary>
    /// Runs _ok at once when nothing is unsaved. Otherwise it asks first, and OK deletes the temp
    /// file before starting _ok, since the unsaved work is being given up. Either coroutine may be
    /// null.
    /// </summary>
    protected IEnumerator OnNotSave(IEnumerator _ok, IEnumerator _cancel)
    {
        if (Edited)
        {
            confirmWindow.textViewer.Text = "Do you want to continue without saving?";
            confirmWindow.onOK = () =>
            {
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);

                if (_ok != null)
                    StartCoroutine(_ok);
            };
            confirmWindow.onCancel = () =>
            {
                if (_cancel != null)
                    StartCoroutine(_cancel);
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
        }
        else if (_ok != null)
            StartCoroutine(_ok);
        yield break;
    }

    /// <summary>
    /// Same guard for plain callbacks, used by OnClickQuit.
    /// </summary>
    protected void OnNotSave(System.Action _ok, System.Action _cancel)
    {
        if (Edited)
        {
            confirmWindow.textViewer.Text = "Do you want to continue without saving?";
            confirmWindow.onOK = () =>
            {
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);

                if (_ok != null)
                    _ok();
            };
            confirmWindow.onCancel = () =>
            {
                if (_cancel != null)
                    _cancel();
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
        }
        else if (_ok != null)
            _ok();
    }

    /// <summary>
    /// Same guard for an unsaved history event edit. It leaves the temp file alone, because the
    /// design itself may still be unsaved.
    /// </summary>
    protected IEnumerator OnNotSaveEvent(IEnumerator _ok, IEnumerator _cancel)
    {
        if (_eventEdited)
        {
            confirmWindow.textViewer.Text = "Do you want to continue without saving edited event?";
            confirmWindow.onOK = () =>
            {
                if (_ok != null)
                    StartCoroutine(_ok);
            };
            confirmWindow.onCancel = () =>
            {
                if (_cancel != null)
                    StartCoroutine(_cancel);
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
        }
        else if (_ok != null)
            StartCoroutine(_ok);
        yield break;
    }
    #endregion

    #region SELECTION

    /// <summary>
    /// Coroutine form for OnNotSaveEvent. It also drops the event edit state and the remembered
    /// previous index before clearing.
    /// </summary>
    private IEnumerator _ClearSelection()
    {
        _eventEdited = false;
        _prevEventIndex = -1;
        ClearSelection();
        yield break;
    }

    /// <summary>
    /// Resets every selection pointer, the selected and coSelected flags, the panel and the
    /// transform fields. List highlights, and in History the event list and robot state, are reset
    /// only when the cursor is not over a menu, so a click inside a list keeps its own highlight.
    /// </summary>
    private void ClearSelection()
    {
        gizmo.ClearObject();
        // Before OnStartUI creates the lists, only the gizmo is cleared.
        if (_selectedObjects == null) return;

        foreach (BaseObject bo in _selectedObjects)
            if (bo != null)
                bo.selected = false;
        foreach (BaseObject bo in _coSelectedObjects)
            if (bo != null)
                bo.coSelected = false;

        _selectedObjects.Clear();
        _coSelectedObjects.Clear();
        _visibleSelectedGUI = false;
        _selectedPart = null;
        _selectedFixer = null;
        _selectedCable = null;
        _selectedGroup = null;
        _selectedSnap = null;
        _selectedPort = null;
        _selectedEvent = null;

        // Deselects every object row and empties the list's picked items.
        if (!MousePositionCheck("Menu"))
        {
            for (int i = 0; i < _ObjectList.items.Count; i++)
            {
                _ObjectList.items[i].GetComponent<UIListItem3>().SelectedState = SelectedState.Deselected;
                _ObjectList.ResetPickedItems();
            }
        }

        _selState = SelectionType.None;
        if (currentMode == Mode.Assembly)
        {
            _BottomAssembly._image = defaultImage;
            _BottomAssembly._name = string.Empty;
            _BottomAssembly.Open(_selState);
        }
        GetTransform(null);
        _BottomHistory.Close();

        // Leaving a history selection from the 3D view also clears the event list pick. It calls
        // ReadyToEdit and forgets the last picked row.
        if (currentMode == Mode.History && !MousePositionCheck("Menu"))
        {
            _EventList.ResetPickedItems();
            robot.ReadyToEdit();
            _prevEventListID = -1;
        }
    }

    private IEnumerator _SelectObject(BaseObject bo, bool add, AniSlideEvent e)
    {
        SelectObject(bo, add, e);
        yield break;
    }

    private void SelectObject(BaseObject bo, bool add)
    {
        SelectObject(bo, add, null);
    }

    /// <summary>
    /// Adds bo to the selection, or replaces the selection when add is false. The object's
    /// components decide its kind, and a pick of another kind clears first. The first fixer or hole
    /// puts the gizmo in Pivot mode on its top snap parent and opens the hinge window; a later one
    /// switches the gizmo off. In History, an event is also chosen for the object.
    /// </summary>
    private void SelectObject(BaseObject bo, bool add, AniSlideEvent a_SelectedEvent)
    {
        if (bo == null) return;
        // Unselectable objects are refused only in Assembly.
        if (!bo.selectable && currentMode == Mode.Assembly) return;

        // In Assembly a hidden object cannot be selected. Clicking it clears the selection unless
        // adding.
        if (_currentMode == Mode.Assembly && !bo.visible)
        {
            if (!add)
                ClearSelection();
            return;
        }

        _hidedObject = null;

        // Adding an object that is already selected, or re-picking the only selected object, does
        // nothing. A pick that carries an event still goes through, so event list picks always
        // refresh.
        if (_selectedObjects.IndexOf(bo) >= 0 && add) return;
        if (_selectedObjects.Count == 1 && _selectedObjects.IndexOf(bo) >= 0 && a_SelectedEvent == null) return;

        // Remembers the event selected so far as the reference point for new events on the coming
        // selection.
        if (currentMode == Mode.History)
            _prevEventIndex = _selectedEvent != null ? _selectedEvent.Index : _prevEventIndex;

        _hingeAngle.Degree = 0;
        _hingeAngle.UpdateLabel();

        if (!add)
            ClearSelection();

        Part part = bo.GetComponent<Part>();
        Fixer fixer = bo.GetComponent<Fixer>();
        Cable cable = bo.GetComponent<Cable>();
        Group group = bo.GetComponent<Group>();
        Port port = bo.GetComponent<Port>();
        CtrlTable table = bo.GetComponent<CtrlTable>();

        // Parts and groups share one kind, so they can be multi-selected together. The gizmo gets
        // them only in Assembly.
        if (part != null || group != null)
        {
            // Coming from a fixer, cable, hole or port selection, the old selection is dropped
            // first.
            if (_selectedPart == null && _selectedGroup == null)
                ClearSelection();

            if (_currentMode == Mode.Assembly)
                gizmo.AddObject(bo, add);

            _selectedPart = part;
            _selectedGroup = group;
            _selectedFixer = null;
            _selectedCable = null;
            _selectedSnap = null;
            _selectedPort = null;
            _selectedTable = table;
            CloseHingeWindow();
        }
        else if (fixer != null)
        {
            if (_selectedFixer == null)
                ClearSelection();

            _selectedPart = null;
            _selectedGroup = null;
            _selectedFixer = fixer;
            _selectedCable = null;
            _selectedSnap = null;
            _selectedPort = null;
            _selectedTable = null;

            // Only the first fixer gets the hinge gizmo, on its top snap parent under
            // _BaseTransform. A second fixer switches the gizmo off and closes the hinge window.
            if (_selectedObjects.Count == 0 && currentMode == Mode.Assembly)
            {
                SnapObject finalParent = SnapObject.GetFinalParent(_selectedFixer.GetComponent<SnapObject>(), _BaseTransform);
                gizmo.AddObject(finalParent.GetComponent<BaseObject>(), false);

                Transform pivot = null;
                // For a fixer whose name contains Body, the pivot is the second ShapeObject
                // returned from its hierarchy. For other fixers it is the fixer's first child.
                if (_selectedFixer.name.Contains("Body"))
                {
                    ShapeObject[] shapes = _selectedFixer.GetComponentsInChildren<ShapeObject>();
                    pivot = shapes[1].CachedTransform;
                }
                else
                    pivot = _selectedFixer.CachedTransform.GetChild(0);

                if (pivot != null)
                    gizmo.pivotObject = pivot;
                else
                    gizmo.pivotObject = _selectedFixer.CachedTransform;

                gizmo.mode = GizmoController.Mode.Pivot;
                gizmo.Refresh();
                OpenHIngeWindow();
            }
            else
            {
                gizmo.ClearObject();
                CloseHingeWindow();
            }
        }
        else if (cable != null)
        {
            if (_selectedCable == null)
                ClearSelection();

            _selectedPart = null;
            _selectedGroup = null;
            _selectedFixer = null;
            _selectedCable = cable;
            _selectedSnap = null;
            _selectedPort = null;
            _selectedTable = null;
            CloseHingeWindow();
        }
        else if (port != null)
        {
            ClearSelection();
            _selectedPart = null;
            _selectedGroup = null;
            _selectedFixer = null;
            _selectedCable = null;
            _selectedSnap = null;
            _selectedPort = port;
            _selectedTable = null;
            CloseHingeWindow();
        }
        else
        {
            // Anything else is treated as a hole pick, whose parent carries the SnapPoint.
            if (_selectedSnap == null)
                ClearSelection();

            _selectedSnap = bo.CachedTransform.parent.GetComponent<SnapPoint>();

            // A Ctrl-click on a hole joined to another snap point selects the partner's object
            // instead and marks the clicked one co-selected. If the partner has no child object,
            // the original pick stands.
            if ((GUIMainBase.CurrentKeyCombine & KeyCombine.Ctrl) == KeyCombine.Ctrl && _selectedSnap.otherSnapPoint != null)
            {
                BaseObject originalObject = bo;
                SnapPoint originalSnap = _selectedSnap;
                _selectedSnap = _selectedSnap.otherSnapPoint;
                bo = _selectedSnap.childBaseObject;
                if (bo != null)
                {
                    originalObject.coSelected = true;
                    _coSelectedObjects.Add(originalObject);
                }
                else
                {
                    bo = originalObject;
                    _selectedSnap = originalSnap;
                }
            }

            // The first hole opens a hinge around its snap point on the top snap parent. Any
            // further hole switches the gizmo off for multi-hole commands.
            if (_selectedObjects.Count == 0)
            {
                SnapObject finalParent = SnapObject.GetFinalParent(_selectedSnap.GetComponent<SnapObject>(), _BaseTransform);
                gizmo.AddObject(finalParent.GetComponent<BaseObject>(), false);
                gizmo.pivotObject = _selectedSnap.CachedTransform;
                gizmo.mode = GizmoController.Mode.Pivot;
                gizmo.Refresh();
                OpenHIngeWindow();
            }
            else
            {
                gizmo.ClearObject();
                CloseHingeWindow();
            }

            _selectedPart = null;
            _selectedGroup = null;
            _selectedFixer = null;
            _selectedCable = null;
            _selectedPort = null;
            _selectedTable = null;
        }

        // Every branch ends here: the object is flagged, appended, and the panel is shown. In
        // Assembly the next OnDraw rebuilds the panel.
        bo.selected = true;
        _selectedObjects.Add(bo);
        _visibleSelectedGUI = true;

        if (currentMode == Mode.Assembly)
            _isSelectChange = true;

        // History event choice. A selection that already has an event stays in Event state.
        // Otherwise the event passed in is used, or else the object's last Move event with a
        // non-negative index. Failing both, the selection waits for a new event (ToEditEvent).
        if (currentMode == Mode.History)
        {
            if (_selectedPart != null || _selectedFixer != null || _selectedCable != null || _selectedGroup != null)
            {
                if (_selectedEvent != null)
                {
                    Debug.Log("- Already -- Selected Event : " + _selectedEvent.CachedGameObject.name + ", Type : " + _selectedEvent.type + ", Index : " + _selectedEvent.Index);
                    EventSelection = SelectionType.Event;
                }
                else
                {
                    if (a_SelectedEvent != null)
                    {
                        _selectedEvent = a_SelectedEvent;
                        robot.aniSlideShow.currentIndex = _selectedEvent.Index;
                    }
                    else
                    {
                        // Later matches overwrite earlier ones, so the last qualifying Move event
                        // among the components wins.
                        AniSlideEvent[] events = null;
                        if (_selectedPart != null)
                            events = _selectedPart.GetComponents<AniSlideEvent>();
                        if (_selectedFixer != null)
                            events = _selectedFixer.GetComponents<AniSlideEvent>();
                        if (_selectedCable != null)
                            events = _selectedCable.GetComponents<AniSlideEvent>();
                        if (_selectedGroup != null)
                            events = _selectedGroup.GetComponents<AniSlideEvent>();

                        foreach (AniSlideEvent evt in events)
                        {
                            if (evt.type == AniSlideEvent.Type.Move && evt.Index >= 0)
                                _selectedEvent = evt;
                        }
                    }

                    if (_selectedEvent != null)
                    {
                        EventSelection = SelectionType.Event;
                        RefreshHistoryEvents();
                    }
                    else
                    {
                        // With no move event on the object, new events go after _prevEventIndex.
                        // When that index is a move followed by a non-move event of the same
                        // object, such as its hide event, the index moves on to that event so the
                        // pair stays together.
                        AniSlideEvent prevEvent;
                        AniSlideEvent nextEvent = null;
                        prevEvent = robot.aniSlideShow.GetEvent(_prevEventIndex);
                        if (prevEvent != null && prevEvent.type == AniSlideEvent.Type.Move)
                        {
                            nextEvent = robot.aniSlideShow.NextEvent(prevEvent);
                            if (nextEvent != null && prevEvent.CachedGameObject == nextEvent.CachedGameObject && nextEvent.type != AniSlideEvent.Type.Move)
                                _prevEventIndex = nextEvent.Index;
                        }
                        robot.aniSlideShow.currentIndexNC = _prevEventIndex;
                        EventSelection = SelectionType.ToEditEvent;
                    }
                }
            }
        }
    }
    #endregion

    #region FILE

    /// <summary>
    /// Starts an empty design. Path and name are cleared, the robot reset, undo emptied and group
    /// edit left, and after one frame the editor switches to Assembly.
    /// </summary>
    private IEnumerator NewFile()
    {
        _currentFilePath = string.Empty;
        _fileName = string.Empty;
        robot.New();
        _InitData("New Robot", true);
        ClearSelection();
        _BaseTransform = robot.CachedTransform;
        DrawObjectList();
        _groupEditing = false;
        _hided = false;
        viewGizmo.RestoreGizmoPosition();
        _3Dcamera.SendMessage("BottomOfGrid");
        yield return new WaitForEndOfFrame();

        if (_groupEditWindow != null && _groupEditWindow.IsOpened)
            _groupEditWindow.Close();

        // TabButtonEventHandller ignores a tab equal to the current mode, so the mode is assigned
        // directly to re-run its setup.
        _menuTab.Tab((int)Mode.Assembly);
        if (currentMode == Mode.Assembly)
            currentMode = Mode.Assembly;
    }

    /// <summary>
    /// Loads the example chosen in the gallery, or shows a message when nothing is chosen. Like
    /// _OpenFile it switches to Preview and waits for robot.DoneLoad. It then calls
    /// CheckHideEventOnly, so every object with only a visibility event also gets a move event.
    /// </summary>
    private IEnumerator OpenExample()
    {
        TextAsset m_asset = _galleryWindow.selectedAsset;
        if (m_asset == null)
        {
            confirmWindow.textViewer.Text = "You have not selected anything.";
            confirmWindow.onOK = null;
            confirmWindow.onCancel = null;
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
            yield break;
        }

        // The progress UI is started and given one frame to appear before the blocking load.
        StartCoroutine(ProgressUI("Loading Robot..."));
        yield return null;

        _currentFilePath = string.Empty;
        Edited = false;
        robot.Load(m_asset, LoadOption.Design);
        yield return new WaitForEndOfFrame();

        _InitData(m_asset.name, true);
        yield return new WaitForEndOfFrame();

        _menuTab.Tab((int)Mode.Preview);
        if (currentMode == Mode.Preview)
            currentMode = Mode.Preview;

        // The robot loads over several frames. Event fixes and the grid refit wait until it
        // reports done.
        while (!robot.DoneLoad)
            yield return null;

        CheckHideEventOnly();
        _3Dcamera.SendMessage("BottomOfGrid");
        yield return new WaitForEndOfFrame();
        ProgressDone();
    }

    private void _InitData(string _name)
    {
        _InitData(_name, false);
    }

    /// <summary>
    /// Resets per-file state: edit flags, selection, event indices, screenshot numbering, undo and
    /// redo, and robot info. An example shows its own name. Otherwise RobotInfo's name is shown:
    /// the placeholder goes through text and a real name through textonly, as in EditRobotInfo.
    /// </summary>
    private void _InitData(string _name, bool _isExample)
    {
        _eventEdited = false;
        Edited = false;
        _selectedObjects.Clear();
        _prevEventIndex = -1;
        _prevEventListID = -1;
        screenshotNumber = 1;

        // Clearing the undo list destroys objects held only by Delete or UnGroup steps. Clearing
        // redo destroys those held by Add or Group steps.
        if (UndoCount > 0)
            ClearUndoList();
        if (RedoCount > 0)
            ClearRedoList();

        RobotInfo.Instance.ResetData();
        string robotName = RobotInfo.Instance.RobotName;
        // _name is used only for examples and for the opened-file label.
        if (_isExample)
            _robotName.text = _name;
        else if (robotName.Equals("Input robot name"))
            _robotName.text = robotName;
        else
            _robotName.textonly = robotName;

        _OpenedFileName.text = _name;
    }

    private IEnumerator OpenExampleWindow()
    {
        if (_menuTab != null)
        {
            _menuTab.Tab((int)Mode.Main);
            if (_mainTab != null)
                _mainTab.Tab(0);
        }
        yield break;
    }

    /// <summary>
    /// Waits until the confirm window closes, since the unsaved-work prompt may have started this
    /// call. It then takes the _FileIO guard, so a second open or save while one runs returns at
    /// once.
    /// </summary>
    private IEnumerator OpenFile(string fileName)
    {
        Debug.Log("OpenFile");
        while (confirmWindow.IsOpened)
            yield return new WaitForEndOfFrame();

        // The guard is released by _OpenFile when loading ends, or by the dialog's cancel
        // callback.
        if (_FileIO) yield break;
        _FileIO = true;

        // With no name the file dialog picks the path. With a name, such as a path passed for
        // direct loading, it opens straight away.
        if (fileName.Length == 0)
        {
            _OpenWinform("Open", () =>
            {
                Debug.Log("Open - " + _fileName + " : " + _fileDirectory + " : " + _fileFullPath);
                _currentFilePath = _fileFullPath;
                StartCoroutine(_OpenFile(_currentFilePath));
            }, () =>
            {
                _FileIO = false;
            });
        }
        else
        {
            _currentFilePath = fileName;
            StartCoroutine(_OpenFile(_currentFilePath));
        }
    }

    /// <summary>
    /// Loads the file in Design mode behind a progress UI and waits for robot.DoneLoad. The title
    /// becomes name.ext from the last file dialog, or empty when no name was chosen, as for a
    /// restored temp file.
    /// </summary>
    private IEnumerator _OpenFile(string _filePath)
    {
        StartCoroutine(ProgressUI("Loading Robot..."));
        yield return null;

        robot.Load(_filePath, LoadOption.Design);
        yield return new WaitForEndOfFrame();

        _menuTab.Tab((int)Mode.Preview);
        if (currentMode == Mode.Preview)
            currentMode = Mode.Preview;

        string _name = string.Empty;
        // _fileName and _selectedExtension hold the last dialog result. For example, a design
        // named arm saved with extension dgn shows arm.dgn.
        if (!string.IsNullOrEmpty(_fileName))
            _name = string.Format("{0}.{1}", _fileName, _selectedExtension);
        _InitData(_name);

        while (!robot.DoneLoad)
            yield return null;

        _3Dcamera.SendMessage("BottomOfGrid");
        CheckHideEventOnly();
        yield return new WaitForEndOfFrame();
        ProgressDone();
        _FileIO = false;
    }

    /// <summary>
    /// With a known path the design is saved at once. Otherwise the dialog's path goes through the
    /// overwrite check. _FileIO is released by _SaveDGN or by a cancel path.
    /// </summary>
    private IEnumerator SaveFile()
    {
        if (_FileIO) yield break;
        _FileIO = true;

        if (_currentFilePath.Length == 0)
        {
            _OpenWinform("Save", () =>
            {
                StartCoroutine(_CheckSaveFile(_fileFullPath));
            }, () =>
            {
                _FileIO = false;
            });
        }
        else
            StartCoroutine(_SaveDGN(_currentFilePath));
    }

    /// <summary>
    /// Always asks for a path, even when the design already has one.
    /// </summary>
    private IEnumerator SaveAsFile()
    {
        if (_FileIO) yield break;
        _FileIO = true;

        _OpenWinform("Save", () =>
        {
            StartCoroutine(_CheckSaveFile(_fileFullPath));
        }, () =>
        {
            _FileIO = false;
        });
    }

    /// <summary>
    /// Asks before replacing an existing file. Cancel puts back the path that the file dialog
    /// replaced and releases the _FileIO guard taken by the caller.
    /// </summary>
    private IEnumerator _CheckSaveFile(string _filePath)
    {
        if (File.Exists(_filePath))
        {
            confirmWindow.textViewer.Text = "File already exists. Overwrite?";
            confirmWindow.onOK = () =>
            {
                StartCoroutine(_SaveDGN(_filePath));
            };
            confirmWindow.onCancel = () =>
            {
                _RestoreFilePath();
                _FileIO = false;
                Debug.Log("Cancel save");
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();

            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();
        }
        else
            StartCoroutine(_SaveDGN(_filePath));
    }

    /// <summary>
    /// Records the path, writes the design and clears Edited. It shows a confirmation for 1.5
    /// seconds and then deletes the temp file, which the saved file now makes redundant.
    /// </summary>
    private IEnumerator _SaveDGN(string _filePath)
    {
        _currentFilePath = _filePath;
        robot.Save(_filePath);
        Edited = false;

        if (!string.IsNullOrEmpty(_fileName))
            _OpenedFileName.text = string.Format("{0}.{1}", _fileName, _selectedExtension);

        _FileIO = false;

        messageWindow.titleText.text = "Saved File";
        messageWindow.textViewer.Text = string.Format("{0}.{1}", _fileName, _selectedExtension);
        messageWindow.Open();
        // _FileIO is already released, so another save can begin during this wait.
        yield return new WaitForSeconds(1.5f);

        if (messageWindow.IsOpened)
            messageWindow.Close();

        if (File.Exists(tempFileName))
            File.Delete(tempFileName);
    }

    /// <summary>
    /// Waits one frame so that the change which set Edited is complete before the temp copy is
    /// written. Each assignment of true starts its own write.
    /// </summary>
    private IEnumerator _SaveTemp()
    {
        yield return null;
        robot.Save(tempFileName);
    }

    /// <summary>
    /// On start-up, offers to restore a temp file left behind by an unsaved session. Declining
    /// deletes it. Then a file passed for direct loading is opened, unless the temp file was
    /// restored.
    /// </summary>
    private IEnumerator _CheckTempFile()
    {
        while (confirmWindow.IsOpened)
            yield return new WaitForEndOfFrame();

        if (File.Exists(tempFileName))
        {
            confirmWindow.textViewer.Text = "A Temp file is found. Would you like to restore it?";
            confirmWindow.onOK = () =>
            {
                _directlyLoading = false;
                StartCoroutine(_OpenFile(tempFileName));
            };
            confirmWindow.onCancel = () =>
            {
                File.Delete(tempFileName);
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();

            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();
        }

        // A file passed for direct loading opens only if its extension is exactly .dgn, and only
        // once. Restoring the temp file cancels it.
        if (_directlyLoading && Path.GetExtension(_fileFullPath) == ".dgn")
            StartCoroutine(OpenFile(_fileFullPath));
        _directlyLoading = false;
    }

    private IEnumerator ImportRobot()
    {
        yield break;
    }

    /// <summary>
    /// Writes an export to the path chosen in the dialog. It then restores the dialog path fields,
    /// so the design's own save target stays as it was.
    /// </summary>
    private IEnumerator ExportRobot()
    {
        _OpenWinform("Save", () =>
        {
            robot.Export(_fileFullPath);
            _RestoreFilePath();
        }, null);
        yield break;
    }

    public void OnClickOpenHomepage()
    {
        OpenURL("http://www.vendor.example");
    }

    public void OnClickOpenSupport()
    {
        OpenURL("http://support.vendor.example");
    }

    private IEnumerator QuitProgram()
    {
        Application.Quit();
        yield break;
    }

    /// <summary>
    /// Shows the robot info window with the current thumbnail and waits until it closes. If the
    /// info changed, the title is updated, with the placeholder shown for an empty name, and the
    /// design is marked edited.
    /// </summary>
    private IEnumerator EditRobotInfo()
    {
        if (robot.image != null)
            RobotInfo.Instance._image.mainTexture = robot.image;
        else
            RobotInfo.Instance._image.mainTexture = defaultImage;

        _robotInfoWindow.Open();
        while (_robotInfoWindow.IsOpened)
            yield return new WaitForEndOfFrame();

        if (RobotInfo.Instance._changed)
        {
            string rName = RobotInfo.Instance.RobotName;
            if (string.IsNullOrEmpty(rName))
                _robotName.text = "Input robot name";
            else
                _robotName.textonly = rName;
            Edited = true;
        }
        _isMoving = false;
    }

    /// <summary>
    /// Makes the design's 240×240 thumbnail. The current camera pose becomes the robot's saved
    /// view. The camera renders once off screen with a full viewport, background-coloured pixels
    /// are made transparent, and the camera's target and viewport are then restored.
    /// </summary>
    private void Capture()
    {
        gizmo.ClearObject();
        robot.viewPos = _orbitControl.CachedTransform.position - robot.CachedTransform.position;
        robot.viewLookAtPos = _orbitControl.lookAtPos - robot.CachedTransform.position;

        int size = 240;
        int width = size;
        int height = size;
        RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        rt.antiAliasing = 2;

        Camera cam = _3Dcamera;
        Rect before = cam.rect;
        cam.rect = new Rect(0f, 0f, 1f, 1f);
        RenderTexture prevTarget = cam.targetTexture;
        cam.targetTexture = rt;

        // The robot's image is reused when it already has the right size. Otherwise a new texture
        // is created.
        if (robot.image == null)
            robot.image = new Texture2D(width, height, TextureFormat.ARGB32, false);
        else if (robot.image.width != width || robot.image.height != height)
            robot.image = new Texture2D(width, height, TextureFormat.ARGB32, false);

        cam.Render();
        RenderTexture.active = rt;
        robot.image.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);

        Color background = cam.backgroundColor;
        for (int y = 0; y < robot.image.height; y++)
        {
            for (int x = 0; x < robot.image.width; x++)
            {
                // A pixel whose RGBA distance from the background colour is under 0.01 becomes
                // fully transparent. For example, a pixel off by 0.005 in one channel is cleared,
                // while one off by 0.02 stays.
                if (Vector4.Distance(background, robot.image.GetPixel(x, y)) < 0.01f)
                    robot.image.SetPixel(x, y, new Color(0f, 0f, 0f, 0f));
            }
        }
        robot.image.Apply();

        cam.targetTexture = prevTarget;
        cam.rect = before;
        // Renders once more with the original target and viewport.
        cam.Render();
        RenderTexture.active = null;
        DestroyImmediate(rt);

        if (robot.image != null && _InfoPreviewImage != null)
            _InfoPreviewImage.mainTexture = robot.image;

        Edited = true;
    }
    #endregion

    #region Animation
    /// <summary>
    /// The first slider callback only stops the show and is otherwise ignored. After that, slider
    /// moves seek.
    /// </summary>
    private bool _isFirstSliderChange = true;

    #region Camera

    /// <summary>
    /// Puts the orbit camera back to the robot's saved view, which is stored relative to the robot
    /// root, so the view follows the robot if the root moves.
    /// </summary>
    private void ResetView()
    {
        _orbitControl.Reset(robot.viewPos + robot.CachedTransform.position, robot.viewLookAtPos + robot.CachedTransform.position);
    }

    /// <summary>
    /// Animates the camera to aim at the robot root. The view popups show Free because the angle no
    /// longer matches a named view.
    /// </summary>
    private void LookAtOrigin()
    {
        _orbitControl.AnimateReset(robot.CachedTransform.position);
        _viewPopupAssembly.selection = "Free";
        _viewPopupHistory.selection = "Free";
    }

    private void LookAtObject()
    {
        LookAtObject(null);
    }

    /// <summary>
    /// Aims the camera at the given object or at the selection. Several objects give the average of
    /// their positions; for example, (0,0,0) and (4,2,0) give (2,1,0). An empty selection does
    /// nothing.
    /// </summary>
    private void LookAtObject(BaseObject a_bo)
    {
        if (a_bo != null)
        {
            Debug.Log("LookAt : " + a_bo.name);
            _orbitControl.AnimateReset(a_bo.CachedTransform.position);
        }
        else
        {
            if (_selectedObjects.Count == 0) return;

            // The rotated mesh bounds gathered in this loop do not change the target, which is the
            // plain average of positions.
            if (_selectedObjects.Count > 1)
            {
                Vector3 vMax = new Vector3(-1000000, -1000000, -1000000);
                Vector3 vMin = new Vector3(1000000, 1000000, 1000000);
                Vector3 vCenter = Vector3.zero;
                foreach (BaseObject bo in _selectedObjects)
                {
                    Transform trans = bo.CachedTransform;
                    vCenter += trans.position;

                    MeshFilter mesh = trans.GetComponent<MeshFilter>();
                    if (mesh != null)
                    {
                        Mesh m = mesh.sharedMesh;

                        if (m != null)
                        {
                            Vector3 __max = trans.position + trans.rotation * m.bounds.max;
                            if (vMax.x < __max.x) vMax.x = __max.x;
                            if (vMax.y < __max.y) vMax.y = __max.y;
                            if (vMax.z < __max.z) vMax.z = __max.z;
                            Vector3 __min = trans.position + trans.rotation * m.bounds.min;
                            if (vMin.x > __min.x) vMin.x = __min.x;
                            if (vMin.y > __min.y) vMin.y = __min.y;
                            if (vMin.z > __min.z) vMin.z = __min.z;
                        }
                    }
                }
                Vector3 center = vCenter / _selectedObjects.Count;
                _orbitControl.AnimateReset(center);
            }
            else
            {
                BaseObject selected = _selectedObjects[0];
                _orbitControl.AnimateReset(selected.CachedTransform.position);
            }
        }
        _viewPopupAssembly.selection = "Free";
        _viewPopupHistory.selection = "Free";
    }

    /// <summary>
    /// Only exact angle pairs count as named views; any other orbit shows Free. The pairs are the
    /// ones SetView uses, so choosing a view from the popup shows its name again.
    /// </summary>
    private void JudgeViewpoint()
    {
        if (_orbitControl.xAngle == 0 && _orbitControl.yAngle == 90)
        {
            _viewPopupAssembly.selection = "Top";
            _viewPopupHistory.selection = "Top";
        }
        else if (_orbitControl.xAngle == 0 && _orbitControl.yAngle == -90)
        {
            _viewPopupAssembly.selection = "Bottom";
            _viewPopupHistory.selection = "Bottom";
        }
        else if (_orbitControl.xAngle == -90 && _orbitControl.yAngle == 0)
        {
            _viewPopupAssembly.selection = "Right";
            _viewPopupHistory.selection = "Right";
        }
        else if (_orbitControl.xAngle == 90 && _orbitControl.yAngle == 0)
        {
            _viewPopupAssembly.selection = "Left";
            _viewPopupHistory.selection = "Left";
        }
        else if (_orbitControl.xAngle == 0 && _orbitControl.yAngle == 0)
        {
            _viewPopupAssembly.selection = "Front";
            _viewPopupHistory.selection = "Front";
        }
        else if (_orbitControl.xAngle == 180 && _orbitControl.yAngle == 0)
        {
            _viewPopupAssembly.selection = "Back";
            _viewPopupHistory.selection = "Back";
        }
        else
        {
            _viewPopupAssembly.selection = "Free";
            _viewPopupHistory.selection = "Free";
        }
    }

    #region MoveButton

    private CameraMove _currentMove = CameraMove.None;
    /// <summary>
    /// Seconds a camera move button must be held before the move repeats every frame.
    /// </summary>
    [SerializeField]
    protected float _pressSpeed = 0.1f;
    protected float _accumulcatedTime = 0;
    protected bool _CameraMoveButtonPressed = false;

    /// <summary>
    /// Called by a camera move button on press. The code is cast to CameraMove, and the first step
    /// is taken immediately.
    /// </summary>
    private void MoveCameraPressed(int a_code)
    {
        _currentMove = (CameraMove)a_code;
        _CameraMoveButtonPressed = true;
        MoveCamera();
    }

    /// <summary>
    /// Called on release. It stops the repeat, resets the timer, and makes the orbit control take
    /// the moved position as its new look-at point.
    /// </summary>
    private void MoveCameraReleased(int a_code)
    {
        _CameraMoveButtonPressed = false;
        _accumulcatedTime = 0;
        _currentMove = CameraMove.None;
        _orbitControl.ChangeLookAtPos();
    }

    /// <summary>
    /// Each step shifts CameraOffset by one unit along the chosen direction. An unknown direction
    /// adds zero.
    /// </summary>
    private void MoveCamera()
    {
        Vector3 vMove;

        switch (_currentMove)
        {
            case CameraMove.Up:
                vMove = Vector3.up;
                break;
            case CameraMove.Down:
                vMove = Vector3.down;
                break;
            case CameraMove.Left:
                vMove = Vector3.left;
                break;
            case CameraMove.Right:
                vMove = Vector3.right;
                break;
            default:
                vMove = Vector3.zero;
                break;
        }
        _orbitControl.CameraOffset += vMove;
    }

    /// <summary>
    /// Moves the orbit to the named view by its x and y angles. Unknown names do nothing.
    /// </summary>
    private void SetView(string a_text)
    {
        if (a_text.Equals("Top"))
            _orbitControl.Move(0, 90);
        else if (a_text.Equals("Bottom"))
            _orbitControl.Move(0, -90);
        else if (a_text.Equals("Right"))
            _orbitControl.Move(-90, 0);
        else if (a_text.Equals("Left"))
            _orbitControl.Move(90, 0);
        else if (a_text.Equals("Front"))
            _orbitControl.Move(0, 0);
        else if (a_text.Equals("Back"))
            _orbitControl.Move(180, 0);
    }

    #endregion

    #endregion

    #region ToolWindow

    /// <summary>
    /// World position of the latest copy when it was created. OnMouseUp shifts the copied events by
    /// the distance from here to where the copy is placed.
    /// </summary>
    private Vector3 copiedPosition = Vector3.zero;

    /// <summary>
    /// Groups the objects under _BaseTransform. Member events get group-relative views, and their
    /// Move events are re-saved from local transforms. The group's default events go at the
    /// smallest non-negative member event index, or eventCount - 1 if there is none; for example,
    /// member indices 3, 7 and -1 give 3. Undo is recorded as a Group step.
    /// </summary>
    private void GroupingObject(BaseObject[] a_bos)
    {
        Group group = robot.CreateGroup(_BaseTransform, a_bos);
        // event settings
        int _eventIndex = robot.aniSlideShow.eventCount - 1;
        AniSlideEvent[] _events = group.GetComponentsInChildren<AniSlideEvent>();
        foreach (AniSlideEvent evt in _events)
        {
            evt.SaveGroupView();
            if (evt.type == AniSlideEvent.Type.Move)
                evt.SaveMoveChange(evt.CachedTransform.localPosition, evt.CachedTransform.localRotation);

            // Negative indices are skipped when choosing the group's event position.
            if (evt.Index < _eventIndex && evt.Index >= 0)
                _eventIndex = evt.Index;
        }
        AddDefaultEvent(group.CachedGameObject, _eventIndex);

        SelectObject(group.GetComponent<BaseObject>(), false);
        DrawObjectList();
        RefreshObjectList();
        SetState(UndoStatus.Group, a_bos);
    }

    private void GroupingObject()
    {
        GroupingObject(_selectedObjects.ToArray());
    }
    /// <summary>
    /// Removes the group's own events from the order while summing their move offsets and noting
    /// VisibleAll and negative indices. After the group is destroyed, its members' events are
    /// either moved to the group's slot or just have their views shifted by that offset. Indices
    /// are renumbered at the end.
    /// </summary>
    private void UngroupingObject(Group a_group)
    {
        if (a_group == null) return;

        Vector3 _moveDelta = Vector3.zero;
        bool _isVisibleAll = false;
        bool _isDefaultEvent = false;
        int _eventIndex = robot.aniSlideShow.eventCount - 1;
        AniSlideEvent[] _events = a_group.GetComponents<AniSlideEvent>();
        foreach (AniSlideEvent evt in _events)
        {
            robot.aniSlideShow.eventOrders.Remove(evt);
            if (evt != null && evt.type == AniSlideEvent.Type.Move)
                _moveDelta += evt.endMovePos - evt.startMovePos;
            if (evt != null && evt.type == AniSlideEvent.Type.VisibleAll)
                _isVisibleAll = true;
            if (evt.Index < _eventIndex && evt.Index >= 0)
                _eventIndex = evt.Index;
            if (evt.Index < 0)
                _isDefaultEvent = true;
        }
        // A parent group that has a VisibleAll event also counts as the negative-index case, so
        // member events are not moved.
        if (a_group.CachedTransform.parent != robot.CachedTransform)
        {
            AniSlideEvent[] _parentEvents = a_group.CachedTransform.parent.GetComponents<AniSlideEvent>();
            foreach (AniSlideEvent evt in _parentEvents)
                if (evt != null && evt.type == AniSlideEvent.Type.VisibleAll)
                    _isDefaultEvent = true;
        }

        AniSlideEvent[] _childEvents = a_group.GetComponentsInChildren<AniSlideEvent>();
        BaseObject[] _bos = a_group.GetComponentsInChildren<BaseObject>();
        // Includes the group object itself. Each copy level drops by one, stopping at 0.
        foreach (BaseObject bo in _bos)
        {
            if (bo._copiedLevel > 0) --bo._copiedLevel;
        }

        List<AniSlideEvent> _childEventList = new List<AniSlideEvent>();
        ClearSelection();
        robot.DestroyGroup(a_group);
        if (_isVisibleAll)
        {
            // 편집중이 아니면 자식 이벤트를 상위로 옮김
            if (!_isDefaultEvent)
            {
                foreach (AniSlideEvent evt in _childEvents)
                {
                    if (evt.CachedTransform == a_group.CachedTransform ||
                        evt.Index < _eventIndex && evt.Index >= 0) continue;


                    BaseObject bo = evt.GetComponent<BaseObject>();
                    // Members whose copy level is still above 0 after the decrement keep their
                    // place.
                    if (bo._copiedLevel > 0) continue;

                    _childEventList.Add(evt);
                }
                // Member events are re-inserted in sorted order at the group's index, and each
                // view is shifted by the group's total move.
                _childEventList.Sort(new AniSlideEventSort());
                foreach (AniSlideEvent evt in _childEventList)
                {
                    robot.aniSlideShow.InsertEvent(_eventIndex, evt);
                    evt.SaveViewMove(_moveDelta);
                }
            }
        }
        else
        {
            foreach (AniSlideEvent evt in _childEvents)
            {
                if (evt.CachedTransform == a_group.CachedTransform ||
                    evt.Index < _eventIndex) continue;

                evt.SaveViewMove(_moveDelta);
                if (evt.type == AniSlideEvent.Type.Move)
                    evt.SaveMoveChange(evt.CachedTransform.localPosition, evt.CachedTransform.localRotation);
            }
        }
        robot.aniSlideShow.SetEventIndex();
        DrawObjectList();
    }

    /// <summary>
    /// Records the direct children for undo before the group disappears. A group must be selected.
    /// </summary>
    private void UngroupingObject()
    {
        List<BaseObject> _childObjects = new List<BaseObject>();
        foreach (Transform tr in _selectedGroup.CachedTransform)
        {
            BaseObject bo = tr.GetComponent<BaseObject>();
            if (bo != null)
                _childObjects.Add(bo);
        }

        SetState(UndoStatus.UnGroup, _childObjects.ToArray());
        UngroupingObject(_selectedGroup);
    }

    /// <summary>
    /// Deletes the selected objects with their children. Holes and ports cannot be deleted. The
    /// events of every object in the subtrees leave the order before the objects are recorded as a
    /// Delete step and removed, and indices are then renumbered.
    /// </summary>
    private void DeleteObject()
    {
        if (_selectedObjects.Count == 0) return;
        if (_selectedSnap != null || _selectedPort != null) return;

        BaseObject[] selectedObjects = _selectedObjects.ToArray();

        ClearSelection();
        foreach (BaseObject bo in selectedObjects)
        {
            // GetComponentsInChildren includes each object itself, so its own events are removed
            // too.
            AniSlideEvent[] evts = bo.GetComponentsInChildren<AniSlideEvent>();
            foreach (AniSlideEvent evt in evts)
                robot.aniSlideShow.eventOrders.Remove(evt);
        }

        // Recorded before deletion, because SetState reads the transforms.
        SetStatePrev(UndoStatus.Delete, selectedObjects);
        robot.DeleteObject(selectedObjects);
        robot.aniSlideShow.SetEventIndex();
        DrawObjectList();
    }

    private BaseObject _hidedObject;

    private void HideObject()
    {
        if (_selectedObjects.Count == 0) return;

        foreach (BaseObject bo in _selectedObjects)
            HideObjectSub(bo);

        ClearSelection();
        _hided = true;
        DrawObjectList();
    }

    /// <summary>
    /// Recursively marks the object and its descendants invisible. Hole and port children are
    /// deactivated, so the pick raycasts can no longer hit them.
    /// </summary>
    private void HideObjectSub(BaseObject a_bo)
    {
        if (a_bo == null) return;

        a_bo.visible = false;

        foreach (Transform tr in a_bo.CachedTransform)
        {
            BaseObject bo = tr.GetComponent<BaseObject>();
            if (bo != null)
                HideObjectSub(bo);

            // Holes and ports are switched off directly rather than through visible, since they
            // are not counted as objects here.
            Hole hole = tr.GetComponent<Hole>();
            Port port = tr.GetComponent<Port>();
            if (hole != null)
                hole.CachedGameObject.SetActive(false);
            else if (port != null)
                port.CachedGameObject.SetActive(false);
        }
    }

    private void ShowObjectSub()
    {
        ShowObjectSub(_hidedObject);
    }

    /// <summary>
    /// Inverse of HideObjectSub: it recursively shows the object and reactivates its holes and
    /// ports.
    /// </summary>
    private void ShowObjectSub(BaseObject a_bo)
    {
        if (a_bo == null) return;

        a_bo.visible = true;

        foreach (Transform tr in a_bo.CachedTransform)
        {
            BaseObject bo = tr.GetComponent<BaseObject>();
            if (bo != null)
                ShowObjectSub(bo);

            Hole hole = tr.GetComponent<Hole>();
            Port port = tr.GetComponent<Port>();
            if (hole != null)
                hole.CachedGameObject.SetActive(true);
            else if (port != null)
                port.CachedGameObject.SetActive(true);
        }
    }

    private void GroupEdit()
    {
        if (_selectedGroup == null) return;

        GroupEdit(_selectedGroup.CachedTransform);
    }

    /// <summary>
    /// Enters a group for editing. The base becomes the group and the camera aims at it. The view
    /// gizmo moves to viewport (0.86, 0.68), the sibling subtrees are hidden, and the object list
    /// switches to the group's members.
    /// </summary>
    private void GroupEdit(Transform a_base)
    {
        Debug.Log("1.GroupEdit");
        if (a_base == null) return;

        // Viewport fractions from the bottom-left, so the view gizmo sits near the top right.
        // RestoreGizmoPosition puts it back on exit.
        Vector2 pos = new Vector2(0.86f, 0.68f);
        viewGizmo.SetGizmoPosition(pos);

        Group group = a_base.GetComponent<Group>();
        if (group == null) return;

        _BaseTransform = a_base;

        LookAtObject(a_base.GetComponent<BaseObject>());

        for (int i = 0; i < a_base.parent.childCount; i++)
        {
            BaseObject bo = a_base.parent.GetChild(i).GetComponent<BaseObject>();
            if (bo != null)
            {
                if (bo.CachedTransform == a_base)
                {
                    ShowObjectSub(bo);
                    if (_groupEditWindow != null)
                    {
                        _groupEditWindow.titleText.text = bo.name;
                        if (!_groupEditWindow.IsOpened)
                            _groupEditWindow.Open();
                    }
                    // The group object itself is marked invisible after its members are shown, so
                    // only the members stay visible and pickable.
                    bo.visible = false;
                }
                else
                    HideObjectSub(bo);
            }
        }
        ClearSelection();
        DrawObjectList(_BaseTransform);

        ResetBasePlane();
        _groupEditing = true;
    }

    private void GroupEditDone()
    {
        GroupEditDone(false);
    }

    /// <summary>
    /// Regroups the edited group. If the group sits directly under the robot, normal editing
    /// resumes. Otherwise the parent group is entered, and with a_force this repeats until the
    /// robot root is the base.
    /// </summary>
    private void GroupEditDone(bool a_force)
    {
        if (_BaseTransform == null) return;

        robot.ReGroup(_BaseTransform);
        // For nested groups, GroupEdit(parent) makes the parent the new base, and the recursive
        // call then closes that one in turn.
        if (_BaseTransform.parent == robot.CachedTransform)
        {
            robot.ReadyToEdit();
            ClearSelection();
            _BaseTransform = robot.CachedTransform;
            DrawObjectList();
            _groupEditing = false;
            _hided = false;
            viewGizmo.RestoreGizmoPosition();
            if (_groupEditWindow != null && _groupEditWindow.IsOpened)
                _groupEditWindow.Close();
        }
        else
        {
            GroupEdit(_BaseTransform.parent);
            if (a_force)
                GroupEditDone(true);
        }

        ResetBasePlane();
    }

    private void DrawObjectList()
    {
        DrawObjectList(_BaseTransform);
    }
    /// <summary>
    /// Lists the active direct children of a_base that carry a BaseObject. Attribute 0 is the icon
    /// (part image, group icon or none) and attribute 1 is the object that the pick handlers read
    /// back. Hidden objects appear disabled.
    /// </summary>
    private void DrawObjectList(Transform a_base)
    {
        _ObjectList.Clear();

        if (a_base == null) return;

        int itemNum = 0;
        string debugName;
        for (int i = 0; i < a_base.childCount; i++)
        {
            BaseObject bo = a_base.GetChild(i).GetComponent<BaseObject>();
            // Inactive children, such as a discarded placement or deleted objects kept for undo,
            // are left out.
            if (bo != null && bo.CachedGameObject.activeSelf)
            {
                DataListItem item = new DataListItem(2);
                Part part = bo.GetComponent<Part>();
                Group group = bo.GetComponent<Group>();
                if (part != null)
                {
                    item.attributes[0] = part.image;
                    debugName = part.name;
                }
                else if (group != null)
                {
                    item.attributes[0] = groupIcon;
                    debugName = group.name;
                }
                else debugName = string.Empty;
                // Holes, ports and other non-part objects are listed with an empty tooltip and no
                // icon.
                item.attributes[1] = bo;

                _ObjectList.AddItem();
                _ObjectList.Bind(itemNum, item);
                _ObjectList.items[itemNum].IsEnabled = bo.visible;
                _ObjectList.items[itemNum++].tooltipText = debugName;  // For debug
            }
        }
        _ObjectList.UpdateItems();
    }

    /// <summary>
    /// Highlights the rows of selected parts and groups. Selecting another kind resets all
    /// highlights instead. With nothing selected, rows are enabled by visibility, and while _hided
    /// is set, rows of invisible objects are disabled.
    /// </summary>
    private void RefreshObjectList()
    {
        if (_selectedObjects.Count > 0)
        {
            foreach (BaseObject bo in _selectedObjects)
            {
                Part part = bo.GetComponent<Part>();
                Group group = bo.GetComponent<Group>();
                // Non-part objects have no rows of their own, so their selection clears the list's
                // highlights.
                if (part != null || group != null)
                    for (int i = 0; i < _ObjectList.items.Count; i++)
                    {
                        DataListItem data = _ObjectList.items[i].GetData();
                        BaseObject model = (BaseObject)data.attributes[1];
                        if (model != null && model == bo)
                        {
                            _ObjectList.items[i].SelectedState = SelectedState.Selected1;
                            _ObjectList.PickedItems.Add(_ObjectList.items[i]);
                            break;
                        }
                    }
                else
                    for (int i = 0; i < _ObjectList.items.Count; i++)
                    {
                        _ObjectList.items[i].SelectedState = SelectedState.Deselected;
                        _ObjectList.ResetPickedItems();
                    }
            }
        }
        else if (_selectedObjects.Count == 0)
        {
            for (int i = 0; i < _ObjectList.items.Count; i++)
            {
                DataListItem data = _ObjectList.items[i].GetData();
                BaseObject model = (BaseObject)data.attributes[1];

                if (model != null)
                    _ObjectList.items[i].IsEnabled = model.visible;
            }
        }
        // Runs after the selection pass, so with _hided set, invisible rows end up disabled even
        // if they were highlighted.
        if (_hided)
        {
            for (int i = 0; i < _ObjectList.items.Count; i++)
            {
                DataListItem data = _ObjectList.items[i].GetData();
                BaseObject model = (BaseObject)data.attributes[1];
                if (model != null && !model.visible)
                    _ObjectList.items[i].IsEnabled = false;
            }
        }
        else
        {
            for (int i = 0; i < _ObjectList.items.Count; i++)
            {
                DataListItem data = _ObjectList.items[i].GetData();
                BaseObject model = (BaseObject)data.attributes[1];
                if (model != null && model.visible)
                { }
            }
        }
    }

    /// <summary>
    /// Applies the part browser's choice. A robot with no events first gets default events for
    /// every existing object. Add creates a part under the base for the mouse to place. Change
    /// swaps the selected part's model after recording a Change step.
    /// </summary>
    private void AddPart()
    {
        if (_partBrowser.selectedPart == null)
        {
            Debug.Log("No Select");
            return;
        }
        // Default events must exist for every existing object before new ones are added.
        if (robot.aniSlideShow.eventCount == 0)
            MakeDefaultHistory(robot.CachedGameObject);

        if (_addFlag == AddFlag.Add)
        {
            _addedPart = robot.AddPart(_partBrowser.selectedPart);
            _addedPart.CachedTransform.parent = _BaseTransform;
        }
        else if (_addFlag == AddFlag.Change)
        {
            SetState(UndoStatus.Change, _selectedPart.GetComponent<BaseObject>());
            robot.ChangePart(_selectedPart, _partBrowser.selectedPart);
        }

        ClearSelection();
        if (_rotationWindow != null)
            _rotationWindow.Open();
        _addFlag = AddFlag.None;
        DrawObjectList();
    }

    /// <summary>
    /// Copies the selection for placing with the mouse. A single part is copied as a part; anything
    /// else, including one group, is copied into a new group.
    /// </summary>
    private void CopyObjects()
    {
        if (_selectedObjects.Count == 0) return;

        if (_selectedPart == null && _selectedGroup == null)
            return;
        if (robot.aniSlideShow.eventCount == 0)
            MakeDefaultHistory(robot.CachedGameObject);

        BaseObject _copiedObj;
        // Several objects, or a group, become an _addedGroup, which OnMouseUp places and shifts
        // events for.
        if (_selectedObjects.Count == 1 && _selectedPart != null)
        {
            _addedPart = robot.CopyObject(_selectedObjects[0]);
            _addedPart.CachedTransform.parent = _BaseTransform;
            _copiedObj = _addedPart.GetComponent<BaseObject>();
        }
        else
        {
            _addedGroup = robot.CopyObjects(_selectedObjects.ToArray());
            _addedGroup.CachedTransform.parent = _BaseTransform;
            _copiedObj = _addedGroup.GetComponent<BaseObject>();
        }
        // The placement plane is set to the copy's height so it slides at the same level, since
        // _basePlane is the negated y. The start position is kept for shifting copied events.
        _basePlane = -_copiedObj.CachedTransform.position.y;
        copiedPosition = _copiedObj.CachedTransform.position;

        if (_rotationWindow != null)
            _rotationWindow.Open();

        ClearSelection();
        DrawObjectList();
    }

    /// <summary>
    /// Applies the connector browser's choice. Add attaches a fixer at each selected hole or a
    /// cable at the selected port, and records the attached objects as one Add step. Change swaps
    /// the selected fixer or cable's definition after a Change step.
    /// </summary>
    private void AddConnector()
    {
        if (robot.aniSlideShow.eventCount == 0)
            MakeDefaultHistory(robot.CachedGameObject);

        List<BaseObject> _attachedObjects = new List<BaseObject>();

        if (_addFlag == AddFlag.Add)
        {
            if (_connectorBrowser._connectType == ConnectorSelectWindow.ConnectType.Fixer)
            {
                Vector3 vMove = Vector3.zero;
                foreach (BaseObject bo in _selectedObjects)
                {
                    SnapPoint sPoint = bo.CachedTransform.parent.GetComponent<SnapPoint>();
                    // AttachFixer returns null when the fixer cannot go in this hole, and it
                    // accumulates the offset used for the slide-in animation into vMove.
                    Fixer fixer = robot.AttachFixer(_connectorBrowser.selectedPart, sPoint, ref vMove, _connectorBrowser.attachFully);
                    Debug.Log("selected part : " + _connectorBrowser.selectedPart.name);

                    if (fixer == null)
                    {
                        confirmWindow.textViewer.Text = "Fixer can not connect. Fixer is larger in diameter than the hole.";
                        if (!confirmWindow.IsOpened)
                            confirmWindow.Open();
                        else
                            confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
                    }
                    else
                    {
                        AddDefaultEvent(fixer.CachedGameObject);
                        BaseObject baseObject = fixer.GetComponent<BaseObject>();
                        baseObject.SetCopiedLevel(_BaseTransform);
                        _attachedObjects.Add(baseObject);
                    }
                }
                // All fixers attached in one command are animated together with the shared offset.
                _animationEffector.Linear(_attachedObjects.ToArray(), vMove);
                UIAudioManager.PlaySound(_magneticSoundIndex);
            }
            else if (_connectorBrowser._connectType == ConnectorSelectWindow.ConnectType.Cable)
            {
                Vector3 vMove = Vector3.zero;
                // The cable is animated from its position plus vMove back to its attached
                // position.
                Cable cable = robot.AttachCable(_connectorBrowser.selectedPart, _selectedPort, ref vMove);
                _animationEffector.Linear(cable.CachedTransform, cable.CachedTransform.position + vMove, cable.CachedTransform.rotation, cable.CachedTransform.position, cable.CachedTransform.rotation);
                UIAudioManager.PlaySound(_magneticSoundIndex);

                AddDefaultEvent(cable.CachedGameObject);
                BaseObject baseObject = cable.GetComponent<BaseObject>();
                baseObject.SetCopiedLevel(_BaseTransform);
                _attachedObjects.Add(baseObject);
            }
            // Nothing is recorded if every attach failed.
            if (_attachedObjects.Count != 0)
                SetStatePrev(UndoStatus.Add, _attachedObjects.ToArray());
        }
        else if (_addFlag == AddFlag.Change)
        {
            // The xml definition is replaced and the object rebuilt in Design mode. The Change
            // step that SetState pushes keeps the old and new definitions.
            if (_connectorBrowser._connectType == ConnectorSelectWindow.ConnectType.Fixer)
            {
                SetState(UndoStatus.Change, _selectedFixer.GetComponent<BaseObject>());
                _selectedFixer.xml = _connectorBrowser.selectedPart;
                _selectedFixer.Change(LoadOption.Design);
            }
            else if (_connectorBrowser._connectType == ConnectorSelectWindow.ConnectType.Cable)
            {
                SetState(UndoStatus.Change, _selectedCable.GetComponent<BaseObject>());
                _selectedCable.xml = _connectorBrowser.selectedPart;
                _selectedCable.Change(LoadOption.Design);
            }
        }

        ClearSelection();
        _addFlag = AddFlag.None;
        DrawObjectList();
    }

    private IEnumerator SnapTriggerOff(SnapObject[] soArray)
    {
        // wait until snap detection.(fixedUpdate)
        yield return new WaitForFixedUpdate();
        foreach (SnapObject so in soArray)
            so.SetSnapTrigger(false, _BaseTransform);
        yield break;
    }

    /// <summary>
    /// Fills the position and rotation fields only for exactly one object; otherwise they are
    /// blanked. Values are world position and Euler angles.
    /// </summary>
    private void GetTransform(List<BaseObject> a_object)
    {
        Vector3 translation = Vector3.zero;
        _objectRotaion = Vector3.zero;
        if (a_object != null && a_object.Count == 1)
        {
            BaseObject bo = a_object[0];
            if (bo != null)
            {
                translation = bo.CachedTransform.position;
                _objectRotaion = bo.CachedTransform.rotation.eulerAngles;
            }

            // The formats give up to three decimals for position and whole degrees for rotation.
            // For example, 12.34567 shows 12.346 and 89.6 shows 90.
            _position[0].text = translation.x.ToString("####0.###");
            _position[1].text = translation.y.ToString("####0.###");
            _position[2].text = translation.z.ToString("####0.###");

            _rotation[0].text = _objectRotaion.x.ToString("##0");
            _rotation[1].text = _objectRotaion.y.ToString("##0");
            _rotation[2].text = _objectRotaion.z.ToString("##0");
        }
        else
        {
            for (int i = 0; i < _position.Length; i++)
                _position[i].text = string.Empty;
            for (int i = 0; i < _rotation.Length; i++)
                _rotation[i].text = string.Empty;
        }
    }

    /// <summary>
    /// Applies a typed value to the first selected object. The field's GameObject name must contain
    /// Pos or Rot and X, Y or Z. Empty text counts as 0, and text that does not convert is logged
    /// and ignored. The change is recorded as an undo step.
    /// </summary>
    private void SetTransform(GameObject a_object)
    {
        if (a_object == null || _selectedObjects.Count == 0)
            return;

        UINumericInput2 uinput = a_object.GetComponent<UINumericInput2>();
        if (uinput == null) return;

        string _fieldName = a_object.name;
        BaseObject bo = _selectedObjects[0];
        float value = 0;
        // Convert.ToSingle parses with the current culture.
        if (!string.IsNullOrEmpty(uinput.text))
        {
            try
            {
                value = System.Convert.ToSingle(uinput.text);
            }
            catch (System.Exception e)
            {
                Debug.Log("Exception : " + e);
                return;
            }
        }

        // Position is set directly in world space on the chosen axis.
        if (_fieldName.Contains("Pos"))
        {
            SetState(UndoStatus.From, bo);

            Vector3 _pos = bo.CachedTransform.position;
            if (_fieldName.Contains("X"))
                bo.CachedTransform.position = new Vector3(value, _pos.y, _pos.z);
            else if (_fieldName.Contains("Y"))
                bo.CachedTransform.position = new Vector3(_pos.x, value, _pos.z);
            else if (_fieldName.Contains("Z"))
                bo.CachedTransform.position = new Vector3(_pos.x, _pos.y, value);
        }
        else if (_fieldName.Contains("Rot"))
        {
            // Rotation turns by the difference from the angle shown, about the gizmo's axis. For
            // example, shown 30 and typed 75 turns by 45, and _objectRotaion then holds 75.
            SetState(UndoStatus.From, bo);
            float degree = 0;
            if (_fieldName.Contains("X"))
            {
                degree = value - _objectRotaion.x;
                _objectRotaion.x += degree;
                gizmo.RotateOffset(gizmo.xAxis, degree);
            }
            else if (_fieldName.Contains("Y"))
            {
                degree = value - _objectRotaion.y;
                _objectRotaion.y += degree;
                gizmo.RotateOffset(gizmo.yAxis, degree);
            }
            else if (_fieldName.Contains("Z"))
            {
                degree = value - _objectRotaion.z;
                _objectRotaion.z += degree;
                gizmo.RotateOffset(gizmo.zAxis, degree);
            }
        }
        bo.SaveTransform();
        SetState(UndoStatus.To, bo);

        if (gizmo.enabled)
            gizmo.Refresh();
    }

    /// <summary>
    /// Rules in order: exactly 2 or 4 picks; each named select or magnetic; the first two holes on
    /// two different parts; and with four, the third on the first's part and the fourth on the
    /// second's. For example, parts A,B,A,B give Movable and A,B,B,A give WrongOrder.
    /// </summary>
    private HoleCondition CheckHolesToMove()
    {
        // Any count other than 2 or 4, including 0, is WrongNumber.
        if (_selectedObjects.Count != 2 && _selectedObjects.Count != 4)
            return HoleCondition.WrongNumber;

        foreach (BaseObject bo in _selectedObjects)
            if (!bo.name.Equals("select") && !bo.name.Equals("magnetic"))
                return HoleCondition.NotMovable;

        BaseObject _object = _selectedObjects[0];
        SnapPoint sp1 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
        Hole hole1 = sp1.CachedTransform.parent.GetComponent<Hole>();
        Part part1 = hole1.owner.GetComponent<Part>();

        _object = _selectedObjects[1];
        SnapPoint sp2 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
        Hole hole2 = sp2.CachedTransform.parent.GetComponent<Hole>();
        Part part2 = hole2.owner.GetComponent<Part>();
        if (part1 == null || part2 == null)
            return HoleCondition.WrongPart;
        if (part1.Equals(part2))
            return HoleCondition.SamePart;

        if (_selectedObjects.Count == 2)
            return HoleCondition.Movable;

        SnapPoint sp3 = null;
        SnapPoint sp4 = null;
        Hole hole3;
        Part part3;

        _object = _selectedObjects[2];
        sp3 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
        hole3 = sp3.CachedTransform.parent.GetComponent<Hole>();
        part3 = hole3.owner.GetComponent<Part>();

        _object = _selectedObjects[3];
        sp4 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
        Hole hole4 = sp4.CachedTransform.parent.GetComponent<Hole>();
        Part part4 = hole4.owner.GetComponent<Part>();

        if (part3 == null || part4 == null)
            return HoleCondition.WrongPart;

        // The first and third picks must share a part, and so must the second and fourth.
        if (!part1.Equals(part3) || !part2.Equals(part4))
            return HoleCondition.WrongOrder;

        return HoleCondition.Movable;
    }

    /// <summary>
    /// True when every selected object is named select or attach. An empty selection also yields
    /// true.
    /// </summary>
    private bool CheckHolesToAttach()
    {
        foreach (BaseObject bo in _selectedObjects)
            if (!bo.name.Equals("select") && !bo.name.Equals("attach"))
                return false;

        return true;
    }

    /// <summary>
    /// Turns the unplaced object 90 degrees in world space about a camera-relative axis and stores
    /// the local rotation on the object. The To step returns early while placing, so nothing is
    /// pushed here.
    /// </summary>
    private void RotateObject(KeyCode a_code, GameObject a_go)
    {
        if (a_go == null) return;

        BaseObject bo = a_go.GetComponent<BaseObject>();
        SetState(UndoStatus.From, bo);
        Vector3 axis = FindRotateAxis(a_code);
        float angle = 90f;
        bo.CachedTransform.Rotate(axis, angle, Space.World);
        bo.rotation = bo.CachedTransform.localRotation;
        SetState(UndoStatus.To, bo);
    }

    /// <summary>
    /// Right and Left spin about world up and down. Up and Down tip about a horizontal axis picked
    /// from the camera's yaw in 90-degree sectors centred on 0, 90, 180 and 270. For example, at
    /// yaw 100 Up uses back and Down uses forward; yaws of 315 and above or under 45 use right and
    /// left.
    /// </summary>
    private Vector3 FindRotateAxis(KeyCode a_code)
    {
        Vector3 axis = new Vector3();
        float cameraAngle = _3Dcamera.transform.rotation.eulerAngles.y;

        if (a_code == KeyCode.RightArrow)
            axis = Vector3.up;
        else if (a_code == KeyCode.LeftArrow)
            axis = Vector3.down;
        else if (a_code == KeyCode.UpArrow)
        {
            // Sector bounds include the lower edge and exclude the upper one, so a yaw of exactly
            // 45 already counts as the 90-degree sector.
            if (cameraAngle >= 45f && cameraAngle < 135f)
                axis = Vector3.back;
            else if (cameraAngle >= 135f && cameraAngle < 225f)
                axis = Vector3.left;
            else if (cameraAngle >= 225f && cameraAngle < 315f)
                axis = Vector3.forward;
            else
                axis = Vector3.right;
        }
        else if (a_code == KeyCode.DownArrow)
        {
            if (cameraAngle >= 45f && cameraAngle < 135f)
                axis = Vector3.forward;
            else if (cameraAngle >= 135f && cameraAngle < 225f)
                axis = Vector3.right;
            else if (cameraAngle >= 225f && cameraAngle < 315f)
                axis = Vector3.back;
            else
                axis = Vector3.left;
        }
        else
            axis = Vector3.zero;

        return axis;
    }

    /// <summary>
    /// Buttons 1 to 4 turn the selection like Up, Down, Left and Right. Other numbers, or a hidden
    /// gizmo, do nothing.
    /// </summary>
    private void RotateObjectByButton(int a_num)
    {
        if (!gizmo.visible)
        {
            Debug.Log("Gizmo is none");
            return;
        }
        if (a_num > 4 || a_num < 1) return;

        if (_selectedPart != null || _selectedGroup != null)
        {
            SetState(UndoStatus.From);
            if (a_num == 1)
                gizmo.RotateOffset(FindRotateAxis(KeyCode.UpArrow), _unitRotAngle);
            else if (a_num == 2)
                gizmo.RotateOffset(FindRotateAxis(KeyCode.DownArrow), _unitRotAngle);
            else if (a_num == 3)
                gizmo.RotateOffset(FindRotateAxis(KeyCode.LeftArrow), _unitRotAngle);
            else if (a_num == 4)
                gizmo.RotateOffset(FindRotateAxis(KeyCode.RightArrow), _unitRotAngle);
            gizmo.SaveTransform();
            SetState(UndoStatus.To);
            GetTransform(_selectedObjects);
        }
    }

    /// <summary>
    /// Completes any pending hinge undo step, then takes a From snapshot of the top snap parent of
    /// the selected fixer or hole and opens the hinge window.
    /// </summary>
    private void OpenHIngeWindow()
    {
        if (_undo)
        {
            SetState(UndoStatus.To, _undoBaseObject);
            _undoBaseObject = null;
            _undo = false;
        }

        if (_selectedFixer != null)
            _undoBaseObject = SnapObject.GetFinalParent(_selectedFixer.GetComponent<SnapObject>(), _BaseTransform).GetComponent<BaseObject>();
        if (_selectedSnap != null)
            _undoBaseObject = SnapObject.GetFinalParent(_selectedSnap.GetComponent<SnapObject>(), _BaseTransform).GetComponent<BaseObject>();
        if (_undoBaseObject != null)
            SetState(UndoStatus.From, _undoBaseObject);

        if (_hingeWindow != null)
            _hingeWindow.Open();
    }

    /// <summary>
    /// Resets and closes the hinge and rotation windows. If the hinge moved anything, the matching
    /// To step is recorded, completing the pair that OpenHIngeWindow started.
    /// </summary>
    private void CloseHingeWindow()
    {
        if (_hingeWindow != null)
        {
            _hingeAngle.Degree = 0;
            _hingeAngle.UpdateLabel();
            _hingeWindow.Close();
        }
        if (_rotationWindow != null)
            _rotationWindow.Close();

        if (_undo && _undoBaseObject != null)
        {
            SetState(UndoStatus.To, _undoBaseObject);
            _undoBaseObject = null;
            _undo = false;
        }
    }

    /// <summary>
    /// Snaps the first hole's part onto the second hole. The picks are checked with
    /// CheckHolesToMove, and each failure shows a message and waits for it to close. The moving
    /// object is the top snap parent of hole 1; it animates to the target from SnapMove2, and with
    /// four holes a second pass aligns it using holes 3 and 4.
    /// </summary>
    private IEnumerator MovePart()
    {
        if (_isMoving)
        {
            Debug.Log("BLOCK moving");
            yield break;
        }

        _isMoving = true;
        HoleCondition holeCheck;
        holeCheck = CheckHolesToMove();
        if (holeCheck == HoleCondition.NotMovable)
        {
            confirmWindow.textViewer.Text = "Hall is not movable. After selecting 2/4 holes of different part, Press Move button.";
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();
            _isMoving = false;
            yield break;
        }

        if (holeCheck == HoleCondition.WrongNumber)
        {
            confirmWindow.textViewer.Text = "2 or 4 holes should be selected.";
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();
            _isMoving = false;
            yield break;
        }

        // The first two snap points are read before the WrongPart check. That check needs the 2 or
        // 4 count that has already passed.
        BaseObject _object = _selectedObjects[0];
        SnapPoint sp1 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
        _object = _selectedObjects[1];
        SnapPoint sp2 = _object.CachedTransform.parent.GetComponent<SnapPoint>();

        if (holeCheck == HoleCondition.WrongPart)
        {
            confirmWindow.textViewer.Text = "This hole does not support the move.";
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();
            _isMoving = false;
            yield break;
        }

        if (holeCheck == HoleCondition.SamePart)
        {
            confirmWindow.textViewer.Text = "You can not move between the same parts.";
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();
            _isMoving = false;
            yield break;
        }

        SnapPoint sp3 = null;
        SnapPoint sp4 = null;
        if (_selectedObjects.Count == 4)
        {
            Debug.Log("4 hole select");
            _object = _selectedObjects[2];
            sp3 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
            _object = _selectedObjects[3];
            sp4 = _object.CachedTransform.parent.GetComponent<SnapPoint>();
            if (holeCheck == HoleCondition.WrongOrder)
            {
                confirmWindow.textViewer.Text = "1st and 3rd hole are same part.(2nd, 4th too)";
                if (!confirmWindow.IsOpened)
                    confirmWindow.Open();
                else
                    confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
                while (confirmWindow.IsOpened)
                    yield return new WaitForEndOfFrame();
                _isMoving = false;
                yield break;
            }
        }

        // The top snap parent of hole 1 is the object that moves and the object recorded for undo.
        SnapObject so1 = SnapObject.GetFinalParent(sp1.GetComponent<SnapObject>(), _BaseTransform);
        Vector3 sPos = so1.CachedTransform.position;
        Quaternion sRot = so1.CachedTransform.rotation;
        BaseObject m_bo = so1.GetComponent<BaseObject>();
        if (m_bo != null)
            SetState(UndoStatus.From, m_bo);
        else
            Debug.Log("Undo : BaseObject is null");

        // SnapMove2 returns a target object whose pose is the destination. Null means no move: the
        // selection and undo are left as they are.
        GameObject go = SnapObject.SnapMove2(sp1, sp2, _BaseTransform);
        Transform goTrans = go != null ? go.transform : null;
        if (go != null)
        {
            _animationEffector.Linear(so1.CachedTransform, sPos, sRot, goTrans.position, goTrans.rotation);
            while (_animationEffector.IsRunning())
                yield return new WaitForEndOfFrame();

            so1.CachedTransform.position = goTrans.position;
            so1.CachedTransform.rotation = goTrans.rotation;

            // The four-hole pass starts from the pose reached by the first pass.
            if (sp3 != null && sp4 != null)
            {
                sPos = so1.CachedTransform.position;
                sRot = so1.CachedTransform.rotation;
                go = SnapObject.SnapMove2(sp1, sp3, sp4, _BaseTransform);
                goTrans = go != null ? go.transform : null;
                if (go == null)
                {
                    confirmWindow.textViewer.Text = "Failed to move the selected hole.";
                    if (!confirmWindow.IsOpened)
                        confirmWindow.Open();
                    else
                        confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
                    while (confirmWindow.IsOpened)
                        yield return new WaitForEndOfFrame();
                }
                else
                {
                    _animationEffector.Linear(so1.CachedTransform, sPos, sRot, goTrans.position, goTrans.rotation);
                    while (_animationEffector.IsRunning())
                        yield return new WaitForEndOfFrame();

                    so1.CachedTransform.position = goTrans.position;
                    so1.CachedTransform.rotation = goTrans.rotation;
                }
            }

            UIAudioManager.PlaySound(_magneticSoundIndex);
            BaseObject bo1 = so1.GetComponent<BaseObject>();
            bo1.SaveTransform();
            SetState(UndoStatus.To, m_bo);

            // The snap trigger stays on for half a second after the move, so snap contacts at the
            // new pose can be picked up.
            so1.snapTrigger = true;
            yield return new WaitForSeconds(0.5f);
            so1.snapTrigger = false;

            ClearSelection();
        }

        _isMoving = false;
        yield break;
    }

    /// <summary>
    /// Moves the design to the origin as one undo step over every active top-level object.
    /// _centerToOrigin keeps SetState from adding the group event correction.
    /// </summary>
    private IEnumerator CenterToOrigin()
    {
        _centerToOrigin = true;
        StartCoroutine(ProgressUI("Move to Center"));
        yield return null;
        List<BaseObject> m_bolist = new List<BaseObject>();
        foreach (Transform child in robot.CachedTransform)
        {
            BaseObject m_bo = null;
            m_bo = child.GetComponent<BaseObject>();
            if (m_bo != null && m_bo.CachedGameObject.activeSelf)
            {
                m_bolist.Add(m_bo);
            }
        }

        SetState(UndoStatus.From, m_bolist.ToArray());
        robot.MoveToCenter();
        SetState(UndoStatus.To, m_bolist.ToArray());
        if (gizmo.visible)
            gizmo.Refresh();
        _centerToOrigin = false;
        ProgressDone();
        yield break;
    }

    /// <summary>
    /// Puts the placement plane at the base transform's height. For example, a base at y 12 gives
    /// _basePlane -12, which is the plane y = 12.
    /// </summary>
    private void ResetBasePlane()
    {
        _basePlane = -_BaseTransform.position.y;
    }

    #endregion

    #region EVENTS

    /// <summary>
    /// Kind of edit for the selected event, read by _ExitEventEdit and SaveEvent.
    /// </summary>
    public enum EventState
    {
        Add, Edit, None
    }
    /// <summary>
    /// Changes to the event selection also toggle dragging in the event list: reordering is off
    /// while an event is being edited.
    /// </summary>
    [HideInInspector]
    public SelectionType EventSelection
    {
        get
        {
            return _eventSelection;
        }
        set
        {
            _eventSelection = value;
            if (_eventSelection == SelectionType.EventEdited)
                _EventList.useDragdropOrScroll = false;
            else
                _EventList.useDragdropOrScroll = true;
        }
    }

    /// <summary>
    /// Asks first. The dialog callbacks only set a flag, which is read once the window closes. OK
    /// removes every event from the order and destroys each event component on the robot. The
    /// selection state ends as None whatever the answer.
    /// </summary>
    private IEnumerator DeleteAllEvents()
    {
        if (robot.aniSlideShow.eventCount > 0)
        {
            // Captured by both lambdas, so whichever button closes the window decides.
            bool _ok = false;
            confirmWindow.textViewer.Text = "Are you sure you want to delete all events?";
            confirmWindow.onOK = () =>
            {
                _ok = true;
            };
            confirmWindow.onCancel = () =>
            {
                _ok = false;
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();

            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();

            if (_ok)
            {
                robot.aniSlideShow.RemoveEventAll();
                AniSlideEvent[] events = robot.GetComponentsInChildren<AniSlideEvent>();
                foreach (AniSlideEvent e in events)
                    Destroy(e);
                ClearSelection();
                _selectedEvent = null;
                Edited = true;
                _eventEdited = false;
            }
            DrawEventList();
        }
        EventSelection = SelectionType.None;
    }

    /// <summary>
    /// Asks, then removes events below the current one and selects the event that becomes current,
    /// putting its object on the gizmo when it is a Move event.
    /// </summary>
    private IEnumerator DeleteBelowEvent()
    {
        if (robot.aniSlideShow.eventCount > 0)
        {
            bool _ok = false;
            confirmWindow.textViewer.Text = "Are you sure you want to delete event?";
            confirmWindow.onOK = () =>
            {
                _ok = true;
            };
            confirmWindow.onCancel = () =>
            {
                _ok = false;
            };
            if (!confirmWindow.IsOpened)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
            while (confirmWindow.IsOpened)
                yield return new WaitForEndOfFrame();

            if (_ok)
            {
                robot.aniSlideShow.RemoveBelowEvent();
                AniSlideEvent e = robot.aniSlideShow.currentEvent;
                if (e == null)
                    ClearSelection();
                else
                {
                    SelectObject(e.GetComponent<BaseObject>(), false);
                    if (e.type == AniSlideEvent.Type.Move)
                        gizmo.AddObject(e.GetComponent<BaseObject>(), false);
                }
                _selectedEvent = e;
                Edited = true;
                _eventEdited = false;
            }
        }
        yield break;
    }

    /// <summary>
    /// Rebuilds the event rows in slide-show order. Visibility events are not listed, so a hide
    /// event rides with its move event. Attributes are icon, event, and number text.
    /// </summary>
    private void DrawEventList()
    {
        _EventList.Clear();

        int itemNum = 0;
        string debugName;
        Texture texture = null;
        for (int i = 0; i < robot.aniSlideShow.eventCount; i++)
        {
            AniSlideEvent aniEvent = robot.aniSlideShow.eventOrders[i];
            if (aniEvent == null) continue;
            if(aniEvent.type == AniSlideEvent.Type.Visible) continue;
            if(aniEvent.type == AniSlideEvent.Type.VisibleAll) continue;
            Part part = aniEvent.GetComponent<Part>();
            Group group = aniEvent.GetComponent<Group>();
            Fixer fixer = aniEvent.GetComponent<Fixer>();
            Cable cable = aniEvent.GetComponent<Cable>();
            if (group != null)
            {
                texture = groupIcon;
                debugName = group.name;
            }
            else if (part != null)
            {
                texture = part.image;
                debugName = part.name;
            }
            else if (fixer != null)
            {
                texture = fixer.image;
                debugName = fixer.name;
            }
            else if (cable != null)
            {
                texture = cable.image;
                debugName = cable.name;
            }
            else
            {
                debugName = string.Empty;
            }
            DataListItem item = new DataListItem(3);
            item.attributes[0] = texture;
            item.attributes[1] = aniEvent;
            // Numbers run in reverse of the index. For example, with 5 events, index 0 shows # 5
            // and index 4 shows # 1.
            item.attributes[2] = "# " + (robot.aniSlideShow.eventCount - aniEvent.Index);

            _EventList.AddItem();
            _EventList.Bind(itemNum, item);
            _EventList.items[itemNum++].tooltipText = debugName;  // For debug
        }

        _EventList.UpdateItems();
    }

    /// <summary>
    /// The target is the selected group, part, fixer or cable, in that order of preference. The
    /// event then becomes the one being edited, and the gizmo holds the object to move.
    /// </summary>
    private void AddMoveEvent()
    {
        GameObject objectToAdd = null;
        if (_selectedGroup != null)
            objectToAdd = _selectedGroup.CachedGameObject;
        else if (_selectedPart != null)
            objectToAdd = _selectedPart.CachedGameObject;
        else if (_selectedFixer != null)
            objectToAdd = _selectedFixer.CachedGameObject;
        else if (_selectedCable != null)
            objectToAdd = _selectedCable.CachedGameObject;

        if (objectToAdd == null) return;

        // With an event selected, Add appends a new Move event and Edit stores the object's end
        // pose in the existing one.
        if (_selectedEvent != null)
        {
            if (_eventFlag == EventState.Add)
            {
                AniSlideEvent e = robot.aniSlideShow.AddEvent(objectToAdd, AniSlideEvent.Type.Move);
                robot.aniSlideShow.currentEvent = e;
                _selectedEvent = e;
            }
            else if (_eventFlag == EventState.Edit)
            {
                _selectedEvent.SaveEndMove();
            }
        }
        else
        {
            // Without a selected event, the new event is added relative to _prevEventIndex, the
            // point SelectObject prepared for ToEditEvent.
            robot.aniSlideShow.currentIndexNC = _prevEventIndex;
            AniSlideEvent e = robot.aniSlideShow.AddEvent(objectToAdd, AniSlideEvent.Type.Move);
            robot.aniSlideShow.currentEvent = e;
            _selectedEvent = e;
        }

        gizmo.AddObject(_selectedEvent.GetComponent<BaseObject>(), false);
        _eventEdited = true;
        _visibleSelectedGUI = true;

        DrawEventList();
        EventSelection = SelectionType.EventEdited;
    }

    private void AddHideEvent()
    {
        AddHideEvent(false);
    }
    /// <summary>
    /// Makes sure the object has a visibility event, refreshing its view if it already exists.
    /// Unless the call is automatic, it also makes sure there is a Move event. SaveEvent's
    /// automatic call leaves _selectedEvent unchanged.
    /// </summary>
    private void AddHideEvent(bool a_auto)
    {
        GameObject objectToAdd = null;
        if (_selectedGroup != null)
            objectToAdd = _selectedGroup.CachedGameObject;
        else if (_selectedPart != null)
            objectToAdd = _selectedPart.CachedGameObject;
        else if (_selectedFixer != null)
            objectToAdd = _selectedFixer.CachedGameObject;
        else if (_selectedCable != null)
            objectToAdd = _selectedCable.CachedGameObject;

        if (objectToAdd == null) return;

        // Later components overwrite earlier ones, so the last visibility event and the last Move
        // event found are used.
        AniSlideEvent[] events = objectToAdd.GetComponents<AniSlideEvent>();
        AniSlideEvent hideEvent = null;
        AniSlideEvent moveEvent = null;
        foreach (AniSlideEvent evt in events)
        {
            if (evt.type == AniSlideEvent.Type.Visible)
            {
                hideEvent = evt;
                evt.SaveView();
            }
            if (evt.type == AniSlideEvent.Type.VisibleAll)
            {
                hideEvent = evt;
                evt.SaveView();
            }
            if (evt.type == AniSlideEvent.Type.Move)
                moveEvent = evt;
        }

        if (hideEvent == null)
        {
            hideEvent = robot.aniSlideShow.AddEvent(objectToAdd, AniSlideEvent.Type.Visible);
            _eventEdited = true;
        }
        // Manual hide requests also create the missing move, so the object's hide step has a move
        // partner in the list.
        if (moveEvent == null && !a_auto)
        {
            moveEvent = robot.aniSlideShow.AddEvent(objectToAdd, AniSlideEvent.Type.Move);
            _eventEdited = true;
        }

        if (!a_auto)
        {
            _selectedEvent = hideEvent;
            robot.aniSlideShow.currentEvent = _selectedEvent;
        }

        DrawEventList();
        EventSelection = SelectionType.EventEdited;
    }
    /// <summary>
    /// Adds a VisibleAll event for the selected group and selects it as the edited event.
    /// </summary>
    private void AddGroupHideEvent()
    {
        GameObject objectToAdd = null;
        if (_selectedGroup != null)
            objectToAdd = _selectedGroup.CachedGameObject;

        if (objectToAdd == null) return;
        AniSlideEvent hideEvent = robot.aniSlideShow.AddEvent(objectToAdd, AniSlideEvent.Type.VisibleAll);

        robot.aniSlideShow.currentEvent = hideEvent;
        SelectObject(hideEvent.GetComponent<BaseObject>(), false);
        _selectedEvent = hideEvent;
        _eventEdited = true;
        DrawEventList();
    }

    /// <summary>
    /// Like AddMoveEvent, but InsertEvent places the move in the order and the object is selected
    /// again with the gizmo on it.
    /// </summary>
    private void InsertMoveEvent()
    {
        GameObject objectToAdd = null;
        if (_selectedGroup != null)
            objectToAdd = _selectedGroup.CachedGameObject;
        else if (_selectedPart != null)
            objectToAdd = _selectedPart.CachedGameObject;
        else if (_selectedFixer != null)
            objectToAdd = _selectedFixer.CachedGameObject;
        else if (_selectedCable != null)
            objectToAdd = _selectedCable.CachedGameObject;

        if (objectToAdd == null) return;

        AniSlideEvent e = robot.aniSlideShow.InsertEvent(objectToAdd, AniSlideEvent.Type.Move);
        robot.aniSlideShow.currentEvent = e;
        SelectObject(e.GetComponent<BaseObject>(), false);
        _selectedEvent = e;

        gizmo.AddObject(e.GetComponent<BaseObject>(), false);
        _eventEdited = true;
        DrawEventList();
        EventSelection = SelectionType.EventEdited;
    }

    private void InsertHideEvent()
    {
        GameObject objectToAdd = null;
        if (_selectedGroup != null)
            objectToAdd = _selectedGroup.CachedGameObject;
        else if (_selectedPart != null)
            objectToAdd = _selectedPart.CachedGameObject;
        else if (_selectedFixer != null)
            objectToAdd = _selectedFixer.CachedGameObject;
        else if (_selectedCable != null)
            objectToAdd = _selectedCable.CachedGameObject;

        if (objectToAdd == null) return;

        AniSlideEvent e = robot.aniSlideShow.InsertEvent(objectToAdd, AniSlideEvent.Type.Visible);
        robot.aniSlideShow.currentEvent = e;
        SelectObject(e.GetComponent<BaseObject>(), false);
        _selectedEvent = e;
        DrawEventList();
        EventSelection = SelectionType.EventEdited;
    }

    /// <summary>
    /// Rebuilds the slide-show order from the list's new row order. For each listed Move event, it
    /// carries along any leading visibility events, the move itself, and a same-object visibility
    /// event right after it. It then keeps the object's last hide no earlier than its last move,
    /// appends the rest, and refreshes the indices.
    /// </summary>
    private void EventOnDrop()
    {
        List<AniSlideEvent> eventOrder = new List<AniSlideEvent>();

        // hide event를 move 앞에 두기 위해서 
        for (int i = 0; i < _EventList.items.Count; i++)
        {
            DataListItem data = _EventList.items[i].GetData();
            AniSlideEvent listEvent = (AniSlideEvent)data.attributes[1];
            if (listEvent == null)
            {
                Debug.Log("m_event is null");
                continue;
            }

            // The count is re-read after each pass because events are removed from eventOrders as
            // they are taken.
            int count = robot.aniSlideShow.eventCount;
            for (int j = 0; j < count; j++)
            {
                AniSlideEvent evt = robot.aniSlideShow.eventOrders[j];
                if (evt == null) break;
                if (evt.type == AniSlideEvent.Type.Visible || evt.type == AniSlideEvent.Type.VisibleAll)
                {
                    eventOrder.Add(evt);
                    robot.aniSlideShow.eventOrders.Remove(evt);
                    // Remove shifts the next entry into slot j, so j is stepped back to read it.
                    --j;
                }
                else
                    break;
            }

            count = robot.aniSlideShow.eventCount;
            // Finds this row's Move event in the remaining order. A visibility event of the same
            // object directly after it moves with it.
            for (int j = 0; j < count; j++)
            {
                AniSlideEvent evt = robot.aniSlideShow.eventOrders[j];
                if (listEvent.type == AniSlideEvent.Type.Move && listEvent == evt)
                {
                    BaseObject owner = listEvent.GetComponent<BaseObject>();
                    eventOrder.Add(evt);
                    robot.aniSlideShow.eventOrders.Remove(evt);
                    if (j < robot.aniSlideShow.eventCount)
                    {
                        evt = robot.aniSlideShow.eventOrders[j];
                        if (evt.type == AniSlideEvent.Type.Visible ||
                            evt.type == AniSlideEvent.Type.VisibleAll)
                        {
                            if (evt.GetComponent<BaseObject>() == owner)
                            {
                                eventOrder.Add(robot.aniSlideShow.eventOrders[j]);
                                robot.aniSlideShow.eventOrders.RemoveAt(j);
                            }
                        }
                    }
                    break;
                }
            }
            // If the object's last hide ended up before its last move, it is moved to that move's
            // position. For example, hide at 1 and move at 3 puts the hide at slot 3 after its
            // removal.
            AniSlideEvent[] events = listEvent.CachedGameObject.GetComponents<AniSlideEvent>();
            AniSlideEvent lastHideEvent = null;
            int lastMoveEventPos = -1;
            foreach (AniSlideEvent evt in events)
            {
                if (evt.type == AniSlideEvent.Type.Move && eventOrder.IndexOf(evt) > lastMoveEventPos)
                    lastMoveEventPos = eventOrder.IndexOf(evt);
                else if (evt.type == AniSlideEvent.Type.Visible ||
                        evt.type == AniSlideEvent.Type.VisibleAll)
                    lastHideEvent = evt;
            }
            // The hide is reordered only when it is already in the new order.
            if (lastHideEvent != null && eventOrder.Contains(lastHideEvent) && eventOrder.IndexOf(lastHideEvent) < lastMoveEventPos)
            {
                eventOrder.Remove(lastHideEvent);
                eventOrder.Insert(lastMoveEventPos, lastHideEvent);
            }
        }

        // Events not reached through a listed row keep their relative order at the end.
        if (robot.aniSlideShow.eventCount > 0)
        {
            for (int i = 0; i < robot.aniSlideShow.eventCount; i++)
                eventOrder.Add(robot.aniSlideShow.eventOrders[i]);
        }

        robot.aniSlideShow.eventOrders = eventOrder;
        robot.aniSlideShow.SetShowIndex();

        DrawEventList();
        // The pick handler ignores its argument and reads the list's current first pick.
        _EventList.onPick(null);
    }

    /// <summary>
    /// Discards an event edit. A just-added event is deleted. An existing one reloads its view and
    /// start pose and then its end pose.
    /// </summary>
    private IEnumerator _ExitEventEdit()
    {
        Debug.Log("_seleted event : " + _selectedEvent.name + ", type : " + _selectedEvent.type);
        gizmo.ClearObject();
        if (_eventFlag == EventState.Add)
            DeleteEvent();
        else
        {
            LoadEvent();
            _selectedEvent.LoadEndMove();
        }
        EventSelection = _selectedEvent != null ? SelectionType.Event : SelectionType.None;
        _eventEdited = false;
        _eventFlag = EventState.None;
        yield break;
    }

    /// <summary>
    /// Commits the edited event. The view is saved, and a Move event stores its start pose. The
    /// index becomes its position in the order, a visibility partner is ensured, and the design is
    /// marked edited.
    /// </summary>
    private void SaveEvent()
    {
        if (_selectedEvent == null) return;

        _selectedEvent.SaveView();

        if (_selectedEvent.type == AniSlideEvent.Type.Move)
        {
            Vector3 _old = _selectedEvent.startMovePos;

            _selectedEvent.SaveStartMove();

            Group eventGroup = _selectedEvent.GetComponent<Group>();

            if (eventGroup != null)
            {
                // Member events of a group, other than the group's own and those before it, shift
                // their views by the change of start. For example, a start moved from (0,0,0) to
                // (0,5,0) shifts them by (0,5,0).
                Vector3 deltapos = _selectedEvent.startMovePos - _old;
                AniSlideEvent[] _events = eventGroup.GetComponentsInChildren<AniSlideEvent>();
                foreach (AniSlideEvent evt in _events)
                {
                    if (evt.CachedTransform == eventGroup.CachedTransform ||
                        evt.Index < _selectedEvent.Index) continue;
                    evt.SaveViewMove(deltapos);
                }
            }
        }
        // Index is resynced with the event's actual position in the order.
        _selectedEvent.Index = robot.aniSlideShow.eventOrders.IndexOf(_selectedEvent);
        AddHideEvent(true);
        gizmo.ClearObject();
        EventSelection = SelectionType.Event;
        Edited = true;
        _eventEdited = false;
        _eventFlag = EventState.None;
    }

    /// <summary>
    /// Restores the event's camera view and, for a Move event, puts the object at the move's start
    /// and refreshes the gizmo.
    /// </summary>
    private void LoadEvent()
    {
        _selectedEvent.LoadView();
        if (_selectedEvent.type == AniSlideEvent.Type.Move)
        {
            _selectedEvent.LoadStartMove();
            gizmo.Refresh();
        }
        _eventEdited = false;
    }

    /// <summary>
    /// Removes the selected event. If exactly one event component is then left on the object, it is
    /// removed too, and for a group the later member events shift by the deleted move's offset.
    /// Otherwise the object's last hide is pulled up to directly after its last move. Finally the
    /// current move event, if any, is selected.
    /// </summary>
    private void DeleteEvent()
    {
        if (_selectedEvent == null) return;

        BaseObject object_model = _selectedEvent.GetComponent<BaseObject>();
        Vector3 _moveDelta = _selectedEvent.endMovePos - _selectedEvent.startMovePos;
        int deletedEventIndex = _selectedEvent.Index;
        robot.aniSlideShow.RemoveEvent();
        AniSlideEvent[] _events = object_model.GetComponents<AniSlideEvent>();
        // The offset and index are read before removal because the event may be gone afterwards.
        if (_events.Length == 1)
        {
            robot.aniSlideShow.RemoveEvent(_events[0]);
            Group _group = object_model.GetComponent<Group>();
            if (_group != null)
            {
                AniSlideEvent[] _childEvents = _group.GetComponentsInChildren<AniSlideEvent>();
                foreach (AniSlideEvent evt in _childEvents)
                {
                    if (evt.CachedTransform == _group.CachedTransform ||
                        evt.Index < deletedEventIndex) continue;

                    evt.SaveViewMove(_moveDelta);
                }
            }
        }
        else
        {
            // Finds the order position of the object's last Move event and the last visibility
            // event among its components.
            AniSlideEvent lastHideEvent = null;
            int lastMoveEventPos = -1;
            foreach (AniSlideEvent evt in _events)
            {
                if (evt.type == AniSlideEvent.Type.Move && robot.aniSlideShow.eventOrders.IndexOf(evt) > lastMoveEventPos)
                    lastMoveEventPos = robot.aniSlideShow.eventOrders.IndexOf(evt);
                else if (evt.type == AniSlideEvent.Type.Visible ||
                        evt.type == AniSlideEvent.Type.VisibleAll)
                    lastHideEvent = evt;
            }
            // The hide moves only if it sits more than one slot behind. For example, with the last
            // move at 3 and the hide at 6, the hide is moved to 4.
            if (lastHideEvent != null && robot.aniSlideShow.eventOrders.Contains(lastHideEvent) && robot.aniSlideShow.eventOrders.IndexOf(lastHideEvent) > lastMoveEventPos + 1)
            {
                robot.aniSlideShow.eventOrders.Remove(lastHideEvent);
                robot.aniSlideShow.eventOrders.Insert(lastMoveEventPos + 1, lastHideEvent);
                robot.aniSlideShow.SetEventIndex();
            }
        }
        DrawEventList();
        AniSlideEvent currentMoveEvent = robot.aniSlideShow.currentMoveEvent;
        if (currentMoveEvent == null)
        {
            ClearSelection();
            
        }
        else
        {
            SelectObject(currentMoveEvent.GetComponent<BaseObject>(), false, currentMoveEvent);

        }
        _selectedEvent = currentMoveEvent;
        Edited = true;
        _eventEdited = false;
    }

    /// <summary>
    /// Puts a Move event's object back at its pose before this move. That is the start of the
    /// object's latest earlier Move event in the order, or its saved transform when there is none.
    /// The gizmo is refreshed and the event marked edited.
    /// </summary>
    private void ResetEvent()
    {
        if (_selectedEvent != null && _selectedEvent.type == AniSlideEvent.Type.Move)
        {
            AniSlideEvent[] _events = _selectedEvent.CachedGameObject.GetComponents<AniSlideEvent>();
            AniSlideEvent _prevMove = null;
            foreach (AniSlideEvent evt in _events)
            {
                // IndexOf(null) is -1, so for the first candidate the only test is being earlier
                // than the selected event.
                int eventIndex = robot.aniSlideShow.eventOrders.IndexOf(evt);
                int prevMoveIndex = robot.aniSlideShow.eventOrders.IndexOf(_prevMove);
                if (evt.type != AniSlideEvent.Type.Move || eventIndex == -1) continue;

                if (eventIndex < _selectedEvent.Index && eventIndex > prevMoveIndex)
                {
                    _prevMove = evt;
                }
            }
            if (_prevMove != null)
                _prevMove.LoadStartMove();
            else
                _selectedEvent.GetComponent<BaseObject>().LoadTransform();

            if (gizmo.MovableObjectCount != 0)
                gizmo.Refresh();
        }
        _eventEdited = true;
    }

    /// <summary>
    /// For each object whose only event is a visibility event in the order, a Move event is added
    /// at that event's index and copies its view. After loading, every listed object then has a
    /// move entry.
    /// </summary>
    private void CheckHideEventOnly()
    {
        BaseObject[] object_models = robot.GetComponentsInChildren<BaseObject>();
        foreach (BaseObject bo in object_models)
        {
            AniSlideEvent[] _events = bo.GetComponents<AniSlideEvent>();
            if (_events.Length == 1)
            {
                int eventIndex = robot.aniSlideShow.eventOrders.IndexOf(_events[0]);
                if (eventIndex >= 0)
                    if (_events[0].type == AniSlideEvent.Type.VisibleAll || _events[0].type == AniSlideEvent.Type.Visible)
                    {
                        AniSlideEvent moveEvent = robot.aniSlideShow.AddEvent(bo.CachedGameObject, AniSlideEvent.Type.Move, _events[0].Index);
                        moveEvent.ViewAlign(_events[0]);
                    }
            }
        }
    }

    private void ViewAlign()
    {
        ViewAlign(true);
    }

    /// <summary>
    /// Loads the view of the nearest Move event before (prev) or after the current one, stepping
    /// over visibility events. When none is found, the view is not changed.
    /// </summary>
    private void ViewAlign(bool a_prev)
    {
        AniSlideEvent target = null;
        if (a_prev)
        {
            target = robot.aniSlideShow.prevEvent;

            if (target == null)
                return;
            while (target.type == AniSlideEvent.Type.Visible || target.type == AniSlideEvent.Type.VisibleAll)
            {
                target = robot.aniSlideShow.PrevEvent(target);

                if (target == null)
                    break;
            }
        }
        else
        {
            target = robot.aniSlideShow.nextEvent;

            if (target == null)
                return;
            while (target.type == AniSlideEvent.Type.Visible || target.type == AniSlideEvent.Type.VisibleAll)
            {
                target = robot.aniSlideShow.NextEvent(target);

                if (target == null)
                    break;
            }
        }

        if (target != null)
            target.LoadView();
        
        Debug.Log("align index : " + _selectedEvent.Index + " , next : " + (target != null ? target.Index : -1));
    }

    private void AddDefaultEvent(GameObject a_go)
    {
        AddDefaultEvent(a_go,false);
    }

    /// <summary>
    /// Decides where a new object's default events go. In group edit they go right after the
    /// group's own events, at the highest order position plus one. If the group has a VisibleAll
    /// event, they go among the negative indices instead, and the second argument is then not used.
    /// </summary>
    private void AddDefaultEvent(GameObject a_go, bool a_visibleAll)
    {
        int _eventIndex = 0;
        bool _containsVisibleAll = false;

        // At the robot root, new default events use index 0.
        if (_BaseTransform != robot.CachedTransform)
        {
            AniSlideEvent[] _events = _BaseTransform.GetComponents<AniSlideEvent>();
            if (_events != null)
            {
                foreach (AniSlideEvent evt in _events)
                {
                    if (evt.type == AniSlideEvent.Type.VisibleAll)
                        _containsVisibleAll = true;

                    int evtIndex = robot.aniSlideShow.eventOrders.IndexOf(evt) + 1;

                    if (evtIndex > _eventIndex)
                        _eventIndex = evtIndex;
                }
            }
        }

        if (!_containsVisibleAll)
        {
            AddDefaultEvent(a_go, _eventIndex, a_visibleAll);
        }
        else
        {
            // The running maximum starts at -eventCount. A member event above it and below 0
            // becomes the new maximum and is then lowered by 2. For example, with 10 events and
            // member indices -3, -5, -1 in that order, -3 becomes -5 and -1 becomes -3, leaving
            // the maximum at -1.
            _eventIndex = robot.aniSlideShow.eventCount * -1;
            AniSlideEvent[] _events = _BaseTransform.GetComponentsInChildren<AniSlideEvent>();
            foreach (AniSlideEvent evt in _events)
            {
                // The group's own events are skipped; only its members' negative indices shift.
                if (evt.CachedTransform != _BaseTransform && evt.Index > _eventIndex && evt.Index < 0)
                {
                    _eventIndex = evt.Index;
                    evt.Index -= 2;
                }
            }
            Debug.Log("index : " + _eventIndex);
            AddDefaultEvent(a_go, _eventIndex - 1, false);
        }
    }

    private void AddDefaultEvent(GameObject a_go, int a_index)
    {
        AddDefaultEvent(a_go, a_index, false);
    }

    /// <summary>
    /// Makes a visibility event (or VisibleAll) at a_index and a Move event at a_index, or at
    /// a_index + 1 when a_index is negative. It then sets the move's default distance from the
    /// object type and marks the design and event as edited.
    /// </summary>
    private void AddDefaultEvent(GameObject a_go, int a_index, bool a_visibleAll)
    {
        if (a_go == null) return;

        AniSlideEvent evt;
        Vector3 deltaPos = Vector3.zero;
        // In group edit with a non-negative index, both views are shifted by the group's move
        // start, which is the last Move event's start on the base.
        if (_BaseTransform != robot.CachedTransform && a_index >= 0)
        {
            AniSlideEvent[] _events = _BaseTransform.GetComponents<AniSlideEvent>();
            if (_events != null)
            {
                foreach (AniSlideEvent event_ in _events)
                {
                    if (event_.type == AniSlideEvent.Type.Move)
                        deltaPos = event_.startMovePos;
                }
            }
        }

        if (a_visibleAll)
            evt = robot.aniSlideShow.MakeEvent(a_go, AniSlideEvent.Type.VisibleAll, a_index);
        else
            evt = robot.aniSlideShow.MakeEvent(a_go, AniSlideEvent.Type.Visible, a_index);
        if (evt == null) return;
        evt.SaveViewMove(deltaPos);
        
        // Negative indices are numbered upward, so the move goes one above its visibility event.
        // For example, -2 gives the move -1.
        if (a_index < 0)
            evt = robot.aniSlideShow.MakeEvent(a_go, AniSlideEvent.Type.Move, a_index + 1);
        else 
            evt = robot.aniSlideShow.MakeEvent(a_go, AniSlideEvent.Type.Move, a_index);

        Fixer fixer = a_go.GetComponent<Fixer>();
        Cable cable = a_go.GetComponent<Cable>();
        Part part = a_go.GetComponent<Part>();

        evt.SaveViewMove(deltaPos);

        // Parts with an axis snap point, and parts whose key contains a specific name, get named
        // move presets. Fixers and cables move 40 times their depth, and everything else uses the
        // default.
        if (part != null)
        {
            SnapPoint _sp = part.GetComponentInChildren<SnapPoint>();
            if (_sp != null && _sp.snapType == SnapPoint.SnapType.Axis)
                evt.SaveDefaultMove("LoNeY");
            else if (part.key.Contains("idea_CM10Horn"))
                evt.SaveDefaultMove("LoNeZ");
            else
                evt.SaveDefaultMove();
        }
        else if (fixer != null)
            evt.SaveDefaultMove(fixer.Depth * 40f);
        else if (cable != null)
            evt.SaveDefaultMove(cable.Depth * 40f);
        else
            evt.SaveDefaultMove();

        Edited = true;
        _eventEdited = true;
    }

    private void MakeDefaultHistory(GameObject a_go)
    {
        MakeDefaultHistory(a_go, 0);
    }

    /// <summary>
    /// Gives objects under a_go default events, skipping the robot root. Objects are taken by GUID
    /// from 0 up to the highest seen, then objects whose GUID was already taken, in traversal
    /// order. For example, GUIDs 2, 0, 2 give 0, then the first 2, then the second 2.
    /// </summary>
    private void MakeDefaultHistory(GameObject a_go, int a_index)
    {
        BaseObject[] bodies = a_go.GetComponentsInChildren<BaseObject>();
        if (bodies == null) return;

        Hashtable _objectsByGuid = new Hashtable();
        List<GameObject> _duplicateGuidObjects = new List<GameObject>();
        int _maxGUID = 0;
        int _currGUID = -1;
        foreach (BaseObject bo in bodies)
        {
            if (bo.CachedTransform == robot.CachedTransform) continue;

            Part part = bo.GetComponent<Part>();
            Fixer fixer = bo.GetComponent<Fixer>();
            Cable cable = bo.GetComponent<Cable>();
            Group group = bo.GetComponent<Group>();

            if (part != null)
                _currGUID = part.guid;
            if (fixer != null)
                _currGUID = fixer.guid;
            if (cable != null)
                _currGUID = cable.guid;
            if (group != null)
                _currGUID = group.guid;

            // An object with none of the four components keeps the key -1. Only the first such
            // object is stored, and since the loop below starts at 0, negative keys never get
            // events.
            if (!_objectsByGuid.ContainsKey(_currGUID))
            {
                _objectsByGuid.Add(_currGUID, bo.CachedGameObject);
            }
            else if (_currGUID != -1 && _objectsByGuid.ContainsKey(_currGUID))
            {
                Debug.Log("ID 중복");
                _duplicateGuidObjects.Add(bo.CachedGameObject);
            }

            if (_currGUID > _maxGUID) _maxGUID = _currGUID;
            _currGUID = -1;
        }

        // GUIDs missing in the range are skipped, so sparse numbering is fine.
        for (int i = 0; i <= _maxGUID; i++)
        {
            if (_objectsByGuid.ContainsKey(i))
                AddDefaultEvent((GameObject)_objectsByGuid[i], a_index);
        }

        // Duplicates get their events after all unique GUIDs.
        for (int i = 0; i < _duplicateGuidObjects.Count; i++)
            AddDefaultEvent(_duplicateGuidObjects[i], a_index);
    }

    /// <summary>
    /// Highlights the row of _selectedEvent, scrolls to it, and sets the slide show's index to the
    /// event. A selected event is required.
    /// </summary>
    private void RefreshHistoryEvents()
    {
        _EventList.ResetPickedItems();
        for (int i = 0; i < _EventList.items.Count; i++)
        {
            DataListItem data = _EventList.items[i].GetData();
            AniSlideEvent evt = (AniSlideEvent)data.attributes[1];
            if (evt != null && evt == _selectedEvent)
            {
                _EventList.items[i].SelectedState = SelectedState.Selected1;
                _EventList.PickedItems.Add(_EventList.items[i]);
                break;
            }
        }
        // The NC setter is used here as in SelectObject.
        robot.aniSlideShow.currentIndexNC = _selectedEvent.Index;
        _EventList.AutoScroll();
    }
    #region PLAY

    /// <summary>
    /// True while playing. The play button's icon and tooltip mirror it.
    /// </summary>
    public bool _playing = false;

    public UICommonButton _playButton;
    public UISlider _playSlider;
    public UILabel _currentLabel;
    public UILabel _countLabel;
    public SelectionWindow _playInfo;

    private void PlaySlideShow()
    {
        robot.aniSlideShow.Play();
    }

    private void PauseSlideShow()
    {
        robot.aniSlideShow.Stop();
    }

    /// <summary>
    /// Toggles play and pause when there are events. labelColorControllers[0] is shown while
    /// stopped and [1] while playing, matching StopSlideShow and ChangePlaySpeed.
    /// </summary>
    private void PPSlideShow()
    {
        if (robot.aniSlideShow.eventCount == 0) return;
        _playInfo.Open();
        if (!_playing)
        {
            _playing = true;
            robot.aniSlideShow.Play();
            _playButton.tooltipText = "Pause playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(false);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(true);
        }
        else
        {
            _playing = false;
            robot.aniSlideShow.Stop();
            _playButton.tooltipText = "Start playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the slider (0 to 1) to an index: step = a_step × eventCount, index = eventCount − step,
    /// truncated. For example, with 5 events, 0.4 gives step 2 and index 3. Only indices 0 to
    /// eventCount − 1 seek, so a slider at 0 (index 5) does nothing.
    /// </summary>
    private void OnSliderChange(float a_step)
    {
        if (_isFirstSliderChange)
        {
            _isFirstSliderChange = false;
            StopSlideShow();
            return;
        }
        // The slider position from the current index uses the same formula as the play counters in
        // OnDraw.
        float newValue = a_step * robot.aniSlideShow.eventCount;
        float currentValue = robot.aniSlideShow.eventCount - robot.aniSlideShow.currentIndex;
        if (newValue != currentValue)
        {
            int _val = (int)(robot.aniSlideShow.eventCount - newValue);
            if (_val >= 0 && _val < robot.aniSlideShow.eventCount)
            {
                _playing = false;
                robot.aniSlideShow.Stop();
                _playButton.tooltipText = "Start playing";
                _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
                _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);

                _mouseInput = true;
                robot.aniSlideShow.currentIndex = _val;
                OnPlayingEventChanged(robot.aniSlideShow.currentEvent);
            }
        }
    }

    /// <summary>
    /// Stops playback, resets the index to -1 (before the first slide), closes the info panel,
    /// returns the camera to the saved view, and clears the shown object.
    /// </summary>
    private void StopSlideShow()
    {
        _playing = false;
        _playButton.tooltipText = "Start playing";
        _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
        _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);

        _playInfo.Close();
        robot.aniSlideShow.Stop();
        // -1 is the index that OnDraw shows as eventCount + 1, the same value as the count label.
        robot.aniSlideShow.currentIndex = -1;
        ResetView();
        OnPlayingEventChanged(null);
    }

    /// <summary>
    /// Steps back one slide and shows its object. Without a current event it only stops playing and
    /// logs.
    /// </summary>
    private void PrevSlide()
    {
        _playing = false;
        _playButton.tooltipText = "Start playing";
        _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
        _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);

        _mouseInput = true;
        if (robot.aniSlideShow.currentEvent == null)
        {
            Debug.Log("Current Event is null");
            return;
        }
        robot.aniSlideShow.PrevSlide();
        OnPlayingEventChanged(robot.aniSlideShow.currentEvent);
    }

    private void NextSlide()
    {
        _playing = false;
        _playButton.tooltipText = "Start playing";
        _playButton.labelColorControllers[0].CachedGameObject.SetActive(true);
        _playButton.labelColorControllers[1].CachedGameObject.SetActive(false);

        _mouseInput = true;
        if (robot.aniSlideShow.currentEvent == null)
        {
            Debug.Log("Current Event is null");
            return;
        }
        robot.aniSlideShow.NextSlide();
        OnPlayingEventChanged(robot.aniSlideShow.currentEvent);
    }

    public UIPopupList _playSpeedPopup;

    /// <summary>
    /// Strips every x from labels such as 2x and parses the rest. Text that does not parse is
    /// ignored.
    /// </summary>
    private void ChangePlaySpeed(string a_text)
    {
        string num = System.Text.RegularExpressions.Regex.Replace(a_text, @"x", string.Empty);
        float result;
        bool success = float.TryParse(num, out result);
        if (!success) return;
        ChangePlaySpeed(result);
    }
    /// <summary>
    /// Zero and negative speeds are ignored. Setting a speed also starts playback.
    /// </summary>
    private void ChangePlaySpeed(float a_speed)
    {
        if (a_speed > 0)
        {
            robot.aniSlideShow._playSpeed = a_speed;
            _playing = true;
            _playButton.tooltipText = "Pause playing";
            _playButton.labelColorControllers[0].CachedGameObject.SetActive(false);
            _playButton.labelColorControllers[1].CachedGameObject.SetActive(true);
            robot.aniSlideShow.Play();
        }
    }

    private void ExportPlay()
    {
    }

    /// <summary>
    /// Points the selection fields at the event's part, fixer or cable, so OnDraw's play branch
    /// shows it. With null, or an event with none of these, the info is hidden.
    /// </summary>
    private void OnPlayingEventChanged(AniSlideEvent e)
    {
        _visibleSelectedGUI = false;
        _selectedPart = null;
        _selectedFixer = null;
        _selectedCable = null;
        _selectedTable = null;
        if (e != null)
        {
            _selectedPart = e.GetComponent<Part>();
            if (_selectedPart != null)
            {
                _visibleSelectedGUI = true;
                _selectedTable = e.GetComponent<CtrlTable>();
            }
            else
            {
                _selectedFixer = e.GetComponent<Fixer>();
                if (_selectedFixer != null)
                    _visibleSelectedGUI = true;
                else
                {
                    _selectedCable = e.GetComponent<Cable>();
                    if (_selectedCable != null)
                        _visibleSelectedGUI = true;
                }
            }
        }
    }

    #endregion

    #region SCREENSHOT
    /// <summary>
    /// RenderTexture를 Save해봅시다.
    /// </summary>
    void ScreenShot()
    {
        // Only raises the flag. The image is produced in OnLateUpdate.
        takeHiResShot = true;
    }

    /// <summary>
    /// Renders a 1024×768 screenshot after the gizmo is cleared. The name is Screenshot/&lt;design
    /// name&gt;_&lt;n&gt;.png; on a clash the number increases, and without a design name the retry
    /// names become Screenshot_&lt;n&gt;. The camera viewport is restored afterwards.
    /// </summary>
    protected override void OnLateUpdate()
    {
        base.OnLateUpdate();
        if (takeHiResShot)
        {
            gizmo.ClearObject();

            // A relative folder, resolved against the process's working directory and created if
            // missing.
            string DefaultPath = "Screenshot";

            if (!Directory.Exists(DefaultPath))
            {
                Directory.CreateDirectory(DefaultPath);
            }

            string filename;
            if (_fileName.Length != 0)
                filename = DefaultPath + "/" + _fileName + "_" + screenshotNumber++ + ".png";
            else
                filename = DefaultPath + "/" + _OpenedFileName.text + "_" + screenshotNumber++ + ".png";

            // The number increases until a free name is found, so existing screenshots are never
            // overwritten.
            while (File.Exists(filename))
            {
                if (_fileName.Length != 0)
                    filename = DefaultPath + "/" + _fileName + "_" + screenshotNumber++ + ".png";
                else
                    filename = DefaultPath + "/Screenshot_" + screenshotNumber++ + ".png";
            }

            int resWidth = 1024;
            int resHeight = 768;


            //backup
            Rect before = _3Dcamera.rect;
            // The full viewport is used for the off-screen render; the old rect is restored at the
            // end.
            _3Dcamera.rect = new Rect(0f, 0f, 1f, 1f);

            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            _3Dcamera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

            _3Dcamera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0f, 0f, resWidth, resHeight), 0, 0);

            _3Dcamera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);

            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);

            if (Application.isEditor)
            {
                File.WriteAllBytes(filename, bytes);
                Debug.Log("Screenshot : " + filename);
            }
            else
            {
                File.WriteAllBytes(filename, bytes);
                Debug.Log("Screenshot : " + filename);
            }

            _3Dcamera.rect = before;//restore
            takeHiResShot = false;
        }
    }
    #endregion

    #endregion

    #endregion

    #region UNDO_REDO

    /// <summary>
    /// Passed to every command so undo and redo can act on the scene.
    /// </summary>
    private undoManager _undoManger = new undoManager();
    private List<methodCommand> _commands = new List<methodCommand>();
    private List<methodCommand> _commandsRedo = new List<methodCommand>();
    private int _undoCount = 0;

    /// <summary>
    /// Setting either count refreshes the enabled state of the undo and redo buttons.
    /// </summary>
    public int UndoCount
    {
        get
        {
            return _undoCount;
        }
        set
        {
            _undoCount = value;
            UndoRedoButtonEnableCheck();
        }
    }
    private int _redoCount = 0;

    public int RedoCount
    {
        get
        {
            return _redoCount;
        }
        set
        {
            _redoCount = value;
            UndoRedoButtonEnableCheck();
        }
    }

    /// <summary>
    /// Scratch values for the poses read during SetState.
    /// </summary>
    private Vector3 _fromPosition = new Vector3();
    private Quaternion _fromRotation = new Quaternion();
    private Vector3 _toPosition = new Vector3();
    private Quaternion _toRotation = new Quaternion();

    /// <summary>
    /// Snapshot taken by the last From-type SetState. The next To-type call completes it, so From
    /// and To must pair up over the same number of objects.
    /// </summary>
    private Soldier[] _army = null;
    /// <summary>
    /// Set while the hinge slider has moved since the hinge window opened. It tells OpenHIngeWindow
    /// and CloseHingeWindow to record the pending To step.
    /// </summary>
    private bool _undo = false;
    /// <summary>
    /// Top snap parent whose From pose is pending for a pivot drag or a hinge move.
    /// </summary>
    private BaseObject _undoBaseObject = null;

    /// <summary>
    /// 최대 Undo 스탭 변수
    /// </summary>
    private int _MaxUndoCount = 50;

    public enum UndoStatus
    {
        From, To, Group, UnGroup, Add, Delete, Change
    }

    /// <summary>
    /// Undo Command 지정 Method
    /// </summary>
    /// <param name="a_status">Undo Status</param>
    private void SetStatePrev(UndoStatus a_status)
    {
        if (_selectedObjects.Count == 0) return;
        SetStatePrev(a_status, _selectedObjects.ToArray());
    }
    private void SetStatePrev(UndoStatus a_status, BaseObject a_bo)
    {
        if (a_bo == null) return;
        BaseObject[] bos = new BaseObject[1];
        bos[0] = a_bo;

        SetStatePrev(a_status, bos);
    }
    /// <summary>
    /// Expands to every BaseObject in the given subtrees, each once, so undoing an add or delete
    /// also covers children. For example, group G with parts P1 and P2 gives [G, P1, P2].
    /// </summary>
    private void SetStatePrev(UndoStatus a_status, BaseObject[] a_bos)
    {
        List<BaseObject> _total = new List<BaseObject>();
        BaseObject[] _children = null;
        foreach (BaseObject bo in a_bos)
        {
            _children = bo.GetComponentsInChildren<BaseObject>();
            foreach (BaseObject child in _children)
                if (!_total.Contains(child))
                    _total.Add(child);
        }

        SetState(a_status, _total.ToArray());
    }

    private void SetState(UndoStatus a_status)
    {
        if (_selectedObjects.Count == 0) return;
        SetState(a_status, _selectedObjects.ToArray());
    }

    private void SetState(UndoStatus a_status, BaseObject a_bo)
    {
        if (a_bo == null) return;
        BaseObject[] bos = new BaseObject[1];
        bos[0] = a_bo;

        SetState(a_status, bos);
    }

    /// <summary>
    /// From records start poses. To reads end poses, corrects the event views, and pushes a
    /// MoveCommand if anything moved. Group, UnGroup, Add, Delete and Change do both in one call
    /// and push their own command type. Every push marks the design edited and clears redo.
    /// </summary>
    private void SetState(UndoStatus a_status, BaseObject[] a_bos)
    {
        // 처음부터 add일 경우 
        if (_addedPart != null || _addedGroup != null)
        {
            // While an object is being placed, To steps are skipped; the placement is recorded
            // later as an Add.
            if (a_status == UndoStatus.To)
                return;
        }

        // From, Group, UnGroup, Add, Delete, Change
        Transform _transform;
        if (a_status == UndoStatus.From || a_status == UndoStatus.Group || a_status == UndoStatus.UnGroup || a_status == UndoStatus.Add || a_status == UndoStatus.Delete || a_status == UndoStatus.Change)
        {
            _army = new Soldier[a_bos.Length];
            for (int i = 0; i < a_bos.Length; i++)
            {
                _transform = a_bos[i].CachedTransform;
                _fromPosition = _transform.position;
                _fromRotation = _transform.rotation;
                _army[i] = new Soldier(a_bos[i], _fromPosition, _fromRotation);
            }
        }
        // To, Group, UnGroup, Add, Delete, Change
        if (a_status == UndoStatus.To || a_status == UndoStatus.Group || a_status == UndoStatus.UnGroup || a_status == UndoStatus.Add || a_status == UndoStatus.Delete || a_status == UndoStatus.Change)
        {
            // When the count differs from the last From snapshot, nothing is recorded.
            if (_army.Length != a_bos.Length) return;

            bool _move = false;
            Vector3 _fPos = Vector3.zero;
            Vector3 _fLookAt = Vector3.zero;
            Vector3 _tPos = Vector3.zero;
            Vector3 _tLookAt = Vector3.zero;
            for (int i = 0; i < a_bos.Length; i++)
            {
                _transform = a_bos[i].CachedTransform;
                _toPosition = _transform.position;
                _toRotation = _transform.rotation;
                _move |= _army[i].SetDestination(_toPosition, _toRotation);

                if (a_status == UndoStatus.To)
                {
                    Vector3 deltaPos = _army[i]._toPosition - _army[i]._fromPosition;
                    // The rotation change is the difference of Euler angles. For example, yaw
                    // going from 10 to 40 gives a 30-degree yaw.
                    Quaternion deltaRot = Quaternion.Euler(_army[i]._toRotation.eulerAngles - _army[i]._fromRotation.eulerAngles);

                    Vector3 _groupMoveDelta = Vector3.zero;
                    // Inside an entered group, the group's move (start − end of its Move events)
                    // is added back to the event views. CenterToOrigin turns this off.
                    if (_BaseTransform != robot.CachedTransform && !_centerToOrigin)
                    {
                        AniSlideEvent[] _events = _BaseTransform.GetComponents<AniSlideEvent>();
                        if (_events != null)
                        {
                            foreach (AniSlideEvent evt in _events)
                                if (evt.type == AniSlideEvent.Type.Move)
                                    _groupMoveDelta += evt.startMovePos - evt.endMovePos;
                        }
                    }
                    AniSlideEvent[] events = a_bos[i].GetComponentsInChildren<AniSlideEvent>();

                    foreach (AniSlideEvent evt in events)
                    {
                        if (evt == null) continue;
                        if (evt.CachedTransform == a_bos[i].CachedTransform)
                        {
                            _fPos = evt.viewPos;
                            _fLookAt = evt.viewLookAtPos;
                            // A single object's own event views are re-captured from the camera
                            // and shifted by the group correction. For several objects they are
                            // shifted by that object's move. Move events also store the position
                            // change.
                            if (a_bos.Length == 1)
                            {
                                evt.SaveView();
                                evt.SaveViewMove(_groupMoveDelta);
                            }
                            else
                            {
                                evt.SaveViewMove(deltaPos, deltaRot);
                            }
                            // Views of child events shift with their ancestor by the same move and
                            // by the group correction.
                            if (evt.type == AniSlideEvent.Type.Move)
                            {
                                evt.SaveMoveDelta(deltaPos);
                            }
                        }
                        else
                        {
                            evt.SaveViewMove(deltaPos, deltaRot);
                            evt.SaveViewMove(_groupMoveDelta);
                        }
                        _tPos = evt.viewPos;
                        _tLookAt = evt.viewLookAtPos;
                    }
                    _army[i]._fromViewPosition = _fPos;
                    _army[i]._fromLookAtPosition = _fLookAt;
                    _army[i]._toViewPosition = _tPos;
                    _army[i]._toLookAtPosition = _tLookAt;
                }
            }

            // Group and UnGroup commands keep the parent of the first object, which is the group
            // object itself for both.
            if (a_status == UndoStatus.Group)
                _commands.Add(new GroupCommand(_undoManger, _army, a_bos[0].CachedTransform.parent.gameObject));
            else if (a_status == UndoStatus.UnGroup)
                _commands.Add(new UnGroupCommand(_undoManger, _army, a_bos[0].CachedTransform.parent.gameObject));
            else if (a_status == UndoStatus.Add)
                _commands.Add(new AddCommand(_undoManger, _army));
            else if (a_status == UndoStatus.Delete)
                _commands.Add(new DeleteCommand(_undoManger, _army));
            else if (a_status == UndoStatus.Change)
            {
                // Change uses _selState to choose which model pair to record. Any other selection
                // type records nothing.
                if (_selState == SelectionType.SinglePart)
                    _commands.Add(new ChangeCommand(_undoManger, a_bos[0].CachedGameObject, _selectedPart.xml, _partBrowser.selectedPart));
                else if (_selState == SelectionType.SingleFixer)
                    _commands.Add(new ChangeCommand(_undoManger, a_bos[0].CachedGameObject, _selectedFixer.xml, _connectorBrowser.selectedPart));
                else if (_selState == SelectionType.SingleCable)
                    _commands.Add(new ChangeCommand(_undoManger, a_bos[0].CachedGameObject, _selectedCable.xml, _connectorBrowser.selectedPart));
                else
                    return;
            }
            else if (_move)
                _commands.Add(new MoveCommand(_undoManger, _army));
            else
            {
                Debug.Log("die alone");
                return;
            }
            Edited = true;
            // UndoStep 이 Max보다 크거나 같으면 맨 처음 Undo를 지운다.
            if (_MaxUndoCount == UndoCount)
            {
                // At the cap the oldest command is dropped, and objects only it still held are
                // destroyed. The count stays at 50.
                DeleteListObject(_commands[0], true);
                _commands.RemoveAt(0);
                Debug.Log("Current State : " + _undoCount + " by Do, State : " + a_status);
            }
            else
            {
                // Undo에 약속 Add 하는 Flag를 추가한다.
                UndoCount++;
                Debug.Log("Current State : " + _undoCount + " by Do, State : " + a_status);
            }
            ClearRedoList();
            _3Dcamera.SendMessage("BottomOfGrid");
        }
    }

    /// <summary>
    /// Closes selection and hinge, then reverts the newest command and moves it to the redo list.
    /// The temp file is rewritten either way.
    /// </summary>
    public void Undo()
    {
        ClearSelection();
        CloseHingeWindow();
        if (UndoCount > 0)
        {
            _commands[--UndoCount].UnExcute();
            _commandsRedo.Add(_commands[UndoCount]);
            RedoCount++;
            _commands.RemoveAt(UndoCount);
            Debug.Log("Current State : " + _undoCount + " by Undo");
        }
        
        StartCoroutine(_SaveTemp());
        _3Dcamera.SendMessage("BottomOfGrid");
    }

    /// <summary>
    /// Re-applies the newest undone command and moves it back to the undo list.
    /// </summary>
    public void Redo()
    {
        ClearSelection();
        CloseHingeWindow();
        if (RedoCount > 0)
        {
            _commandsRedo[--RedoCount].Excute();
            _commands.Add(_commandsRedo[RedoCount]);
            UndoCount++;
            _commandsRedo.RemoveAt(RedoCount);
            Debug.Log("Current State : " + UndoCount + " by Redo");
        }
        
        StartCoroutine(_SaveTemp());
        _3Dcamera.SendMessage("BottomOfGrid");
    }

    /// <summary>
    /// Dropped redo commands are discarded with a_undo false, which destroys objects created by Add
    /// or Group steps that are currently undone.
    /// </summary>
    private void ClearRedoList()
    {
        foreach (methodCommand m_command in _commandsRedo)
            DeleteListObject(m_command, false);
        _commandsRedo.Clear();
        RedoCount = 0;
    }
    /// <summary>
    /// Dropped undo commands destroy the objects held by Delete and UnGroup steps, which could only
    /// come back through undo.
    /// </summary>
    private void ClearUndoList()
    {
        foreach (methodCommand m_command in _commands)
            DeleteListObject(m_command, true);
        _commands.Clear();
        UndoCount = 0;
    }

    private void UndoRedoButtonEnableCheck()
    {
        if (_undoButton != null)
            _undoButton.IsEnabled = !(UndoCount == 0);
        if (_redoButton != null)
            _redoButton.IsEnabled = !(RedoCount == 0);
    }

    // undo state 와 redo에 따라 gameobject delete
    private void DeleteListObject(methodCommand a_com, bool a_undo)
    {
        // On the undo side, a Delete command holds the deleted objects and an UnGroup command
        // holds the removed group object, so both are destroyed once the command is dropped. On
        // the redo side, Group and Add commands are handled the same way.
        if (a_undo)
        {
            // case group!!
            if (a_com.State == methodCommand.UndoStatus.UnGroup)
            {
                if (a_com._gameObject != null)
                    Destroy(a_com._gameObject);
            }
            // case delete ...
            if (a_com.State == methodCommand.UndoStatus.Delete)
            {
                for (int i = 0; i < a_com._army.Length; i++)
                {
                    if (a_com._army[i]._baseObject != null)
                        if (a_com._army[i]._baseObject.CachedGameObject != null)
                            Destroy(a_com._army[i]._baseObject.CachedGameObject);
                }
            }
        }
        else
        {
            // case group!!
            if (a_com.State == methodCommand.UndoStatus.Group)
            {
                if (a_com._gameObject != null)
                    Destroy(a_com._gameObject);
            }
            // case add fixer or part..
            if (a_com.State == methodCommand.UndoStatus.Add)
            {
                for (int i = 0; i < a_com._army.Length; i++)
                {
                    if (a_com._army[i]._baseObject != null)
                        if (a_com._army[i]._baseObject.CachedGameObject != null)
                            Destroy(a_com._army[i]._baseObject.CachedGameObject);
                }
            }
        }
    }

    /// <summary>
    /// After undo or redo changes the scene, this tidies up. If the entered group became inactive,
    /// group edit goes up one level. Visibility is restored unless objects are hidden or a group is
    /// being edited, and then selection, the list and event indices are rebuilt.
    /// </summary>
    private void RestOfUndo()
    {
        if (_groupEditing && !_BaseTransform.gameObject.activeInHierarchy)
        {
            if (_BaseTransform.parent == robot.CachedTransform)
            {
                robot.ReadyToEdit();
                _BaseTransform = robot.CachedTransform;
                _groupEditing = false;
                viewGizmo.RestoreGizmoPosition();
                if (_groupEditWindow != null && _groupEditWindow.IsOpened)
                    _groupEditWindow.Close();
            }
            else
            {
                GroupEdit(_BaseTransform.parent);
            }
        }
        if (!_hided && !_groupEditing)
        {
            robot.ReadyToEdit();
        }
        ClearSelection();
        DrawObjectList();
        robot.aniSlideShow.SetEventIndex();
    }
    #endregion
}
