// The start (player/): the desktop screen's scene (GUIMain2013).
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scene
	{
		/// <summary>
		/// The view popups of both pages use this list and start on Free.
		/// </summary>
		static readonly string[] Views = { "Free", "Top", "Bottom", "Right", "Left", "Front", "Back" };
		/// <summary>
		/// The speed popups of both screens use this list and start at 1x.
		/// </summary>
		static readonly string[] Speeds = { "1x", "2x", "3x", "4x", "5x" };

		/// <summary>
		/// The desktop screen: the menu bar and the mode tabs (Main, Preview, Assembly, History,
		/// Play) with their pages, the part and connector browsers, the robot info, settings,
		/// package, part list and release windows, the dialogs, and the systems behind them. Every
		/// command of GUIMain2013.MethodHandle has a button named after it; the methods the scene
		/// wired by name have their buttons, checkboxes, popups, inputs and slider.
		/// </summary>
		public static GUIMain2013 BuildDesktop()
		{
			Common c = Begin<GUIMain2013>();
			GUIMain2013 s = c.screen.GetComponent<GUIMain2013>();
			GameObject target = c.screen;
			Transform ui = c.ui.transform;
			Transform sys = c.systems.transform;

			// The part helper keeps the categories its component already holds; only the connector
			// helper gets its own pair, Fixer and Cable.
			PartDataHelper parts = DataHelper(sys, "PartData", "XML/Part", null);
			PartDataHelper connectors = DataHelper(sys, "ConnectorData", "XML", new string[] { "Fixer", "Cable" });
			// The packages are built after both helpers have refreshed, so the Basic Kit lists
			// whatever units the catalogue holds at that moment. An empty catalogue gives a kit
			// with no units.
			PartPackage package = Build.Add<PartPackage>(sys, "PartPackage");
			package.PartsData = parts;
			package.ConnectorsData = connectors;
			package.packages = new PackageData[] { Package("Basic Kit", parts, connectors),
				Kit("Starter Kit", "Frame_Plate", 4, "Servo", 1, "Rivet", 8, "Cable_Short", 2) };

			Texture2D defaultImage = Icon("Default");
			s.defaultImage = defaultImage;
			s.groupIcon = Icon("Group");
			s._3Dcamera = c.camera3D;
			s._2Dcamera = c.cameraUI;
			s.robot = c.robot;
			s.gizmo = Gizmo(c.world.transform);
			s.viewGizmo = ViewGizmo(c.world.transform, c.camera3D);

			// The title bar and the menu.
			Transform top = Build.Node(ui, "Top").transform;
			s._OpenedFileName = Build.Label(top, "FileName", string.Empty);
			s._robotName = Build.LocalLabel(top, "RobotName");
			Transform menu = Build.Node(ui, "Menu").transform;
			// Each command button is named after its MethodName, which the shortcut lookup below
			// relies on.
			Build.Commands(menu, target, MethodName.NewFile, MethodName.OpenFile, MethodName.SaveFile, MethodName.SaveAsFile,
				MethodName.Import, MethodName.Export, MethodName.MakeHistory, MethodName.Info, MethodName.Help, MethodName.Quit);
			// Undo and Redo are built separately because the screen keeps their buttons.
			s._undoButton = Build.Command(menu, MethodName.Undo, target);
			s._redoButton = Build.Command(menu, MethodName.Redo, target);
			// These buttons bypass MethodHandle and send a message named like the button to the
			// screen.
			foreach (string name in new string[] { "ScreenShot", "CheckForUpdates", "OnClickOpenHomepage", "OnClickOpenSupport", "QuitProgram" })
				Build.Sender(menu, name, target, name);
			// Command names and key texts alternate, so the length stays even. Each name must
			// match a button built above, so this stays after those buttons.
			string[] shortcuts = { "NewFile", "Ctrl+N", "OpenFile", "Ctrl+O", "SaveFile", "Ctrl+S", "SaveAsFile", "Ctrl+Shift+S", "Undo", "Ctrl+Z", "Redo", "Ctrl+Y" };
			// The loop steps by two: i is the name and i + 1 its key. For example, i = 6 gives
			// SaveAsFile with Ctrl+Shift+S.
			for (int i = 0; i < shortcuts.Length; i += 2)
				Build.Label(menu.Find(shortcuts[i]), "Shortcut", shortcuts[i + 1]).gameObject.AddComponent<UIShortcutLabel>();

			// The mode pages and their tabs.
			GameObject[] pages = new GameObject[5];
			// pages and modes are indexed together, and the code below takes pages by position: 0
			// Main, 1 Preview, 2 Assembly, 3 History, 4 Play. Reordering the modes moves every
			// page.
			string[] modes = { "Main", "Preview", "Assembly", "History", "Play" };
			for (int i = 0; i < pages.Length; i++)
				pages[i] = Build.Node(ui, modes[i] + "Page");
			s._menuTab = Build.Tabs(ui, "MenuTab", modes, pages);

			Transform main = pages[0].transform;
			GameObject galleryPage = Build.Node(main, "GalleryPage");
			s._mainTab = Build.Tabs(main, "MainTab", new string[] { "GalleryTab" }, new GameObject[] { galleryPage });
			s._galleryWindow = Gallery<GalleryWindow>(galleryPage.transform, target);
			Build.SavedOpen(s._galleryWindow);

			Transform preview = pages[1].transform;
			GameObject infoPage = Build.Node(preview, "InfoPage");
			s._infoTab = Build.Tabs(preview, "InfoTab", new string[] { "InfoTab" }, new GameObject[] { infoPage });
			s._InfoPreviewImage = Build.Texture(infoPage.transform, "PreviewImage");
			Build.Sender(infoPage.transform, "Capture", target, "Capture");

			// AssemblyPage must run before HistoryPage. It creates _helpWindow with an empty
			// second slot that HistoryPage fills. It also takes slot 0 of the grid and Show All
			// arrays, which HistoryPage extends to two. In the other order, HistoryPage would
			// index a null _helpWindow.
			AssemblyPage(s, c, pages[2].transform);
			HistoryPage(s, c, pages[3].transform);
			PlayPage(s, c, pages[4].transform, defaultImage);
			// This is an empty array rather than null: no objects are listed to disable.
			s._Disable = new GameObject[0];

			// The windows over the pages.
			s._partBrowser = PartBrowser(ui, target, parts, defaultImage);
			s._connectorBrowser = ConnectorBrowser(ui, target, connectors, defaultImage);
			s._robotInfoWindow = RobotInfoWindow(ui, c.cameraUI);
			UISettingWindow settings = Build.Window<UISettingWindow>(ui, "SettingWindow", "Setting");
			settings.hotkeys = Build.Toggle(settings.transform, "Hotkeys", true);
			settings.update = Build.Toggle(settings.transform, "Update", true);
			// The grid popups start with no items and no target.
			settings.gridInterval = Build.Popup(settings.transform, "GridInterval", new string[0], null, null, null);
			settings.gridColor = Build.Popup(settings.transform, "GridColor", new string[0], null, null, null);
			LanguagePopup(c, settings.transform);
			Build.OkCancel(settings, false);
			ReleaseWindow release = ReleaseNote(ui);
			PackageWindow packages = Packages(ui, parts, connectors);
			Window partList = PartListWindow(ui, c.robot, defaultImage);
			// Option and About run no code in MethodHandle; the button's controller opens the
			// window instead.
			OpensWindow(Build.Command(menu, MethodName.Option, target), settings);
			OpensWindow(Build.Command(menu, MethodName.About, target), release);
			// Package and Part List have no command, only an opener.
			Build.Opener(menu, "Package", packages);
			Build.Opener(menu, "PartList", partList);

			// Dialogs receives every window built above, so it must come after them all.
			Dialogs(c, s, s._partBrowser, s._connectorBrowser, s._robotInfoWindow, settings, release, packages, partList);
			Finish(c);
			return s;
		}

		/// <summary>
		/// A menu button whose command is empty in MethodHandle, and which opens its window.
		/// </summary>
		static void OpensWindow(UICommonButton button, Window window)
		{
			GUIButtonController c = button.GetComponent<GUIButtonController>();
			c._OpenTargetWindow = true;
			c._targetWindow = window;
		}

		/// <summary>
		/// This creates a catalogue helper, gives it one empty PartData per category and refreshes
		/// it at once. With null categories, the component's own m_category sets the count.
		/// </summary>
		static PartDataHelper DataHelper(Transform sys, string name, string path, string[] categories)
		{
			PartDataHelper helper = Build.Add<PartDataHelper>(sys, name);
			helper.path = path;
			if (categories != null)
				helper.m_category = categories;
			// There is one slot per category, so the Fixer and Cable pair gives two.
			helper.partData = new PartData[helper.m_category.Length];
			for (int i = 0; i < helper.partData.Length; i++)
				helper.partData[i] = new PartData();
			// The inspector's refreshAssets tick, run now so the browsers find the catalogue at Start.
			helper.refreshAssets = true;
			helper.SendMessage("Update");
			return helper;
		}

		/// <summary>
		/// One kit holding two of every catalogue entry.
		/// </summary>
		static PackageData Package(string key, params PartDataHelper[] helpers)
		{
			List<PackageUnit> units = new List<PackageUnit>();
			foreach (PartDataHelper helper in helpers)
			{
				// This walks every category of every helper in order, so units keep catalogue
				// order. A key present in both helpers is listed twice.
				foreach (PartData data in helper.partData)
				{
					foreach (PartDataUnit unit in data.unit)
					{
						PackageUnit u = new PackageUnit();
						u.Key = unit.key;
						u.Quantity = 2;
						units.Add(u);
					}
				}
			}
			PackageData package = new PackageData();
			package.Key = key;
			package.Units = units.ToArray();
			package.Quantity = 1;
			return package;
		}

		/// <summary>
		/// A kit of a few entries, given as key and quantity pairs.
		/// </summary>
		static PackageData Kit(string key, params object[] units)
		{
			// The arguments alternate a string key and an int quantity. An odd trailing key is
			// dropped by the halving, and a swapped pair throws InvalidCastException at the cast.
			// For example, the eight arguments of the Starter Kit give four units: four
			// Frame_Plate, one Servo, eight Rivet and two Cable_Short.
			PackageData package = new PackageData();
			package.Key = key;
			package.Units = new PackageUnit[units.Length / 2];
			for (int i = 0; i < package.Units.Length; i++)
			{
				package.Units[i] = new PackageUnit();
				package.Units[i].Key = (string)units[2 * i];
				package.Units[i].Quantity = (int)units[2 * i + 1];
			}
			package.Quantity = 1;
			return package;
		}

		/// <summary>
		/// Nine handles come from three parallel arrays. Names, collider centres and sizes must
		/// stay in the same order, since the fields below are assigned by index.
		/// </summary>
		static GizmoController Gizmo(Transform world)
		{
			GizmoController gizmo = Build.Add<GizmoController>(world, "Gizmo");
			// NameToLayer gives -1 when the project has no Gizmo layer, and Unity rejects -1 as a
			// layer.
			gizmo.gameObject.layer = LayerMask.NameToLayer("Gizmo");
			gizmo.pivot = Build.Node(gizmo.transform, "Pivot");
			gizmo.pivot.AddComponent<MeshRenderer>();
			Material normal = Build.Material("GizmoNormal");
			Material hilight = Build.Material("GizmoHilight");
			GizmoAxis[] axes = new GizmoAxis[9];
			string[] names = { "X", "Y", "Z", "RotateX", "RotateY", "RotateZ", "XY", "YZ", "ZX" };
			// Translate boxes are 30 long and centred at 15, so they run from the pivot out to 30
			// on their axis. Rotate boxes are 40 by 40 and 1 thin along the axis they turn about,
			// centred on the pivot. Plane handles are 10 by 10 squares spanning 0 to 10 on their
			// two axes.
			Vector3[] centers = { new Vector3(15, 0, 0), new Vector3(0, 15, 0), new Vector3(0, 0, 15), Vector3.zero, Vector3.zero, Vector3.zero,
				new Vector3(5, 5, 0), new Vector3(0, 5, 5), new Vector3(5, 0, 5) };
			Vector3[] sizes = { new Vector3(30, 3, 3), new Vector3(3, 30, 3), new Vector3(3, 3, 30), new Vector3(1, 40, 40), new Vector3(40, 1, 40),
				new Vector3(40, 40, 1), new Vector3(10, 10, 1), new Vector3(1, 10, 10), new Vector3(10, 1, 10) };
			for (int i = 0; i < axes.Length; i++)
			{
				GameObject go = Build.Node(gizmo.transform, names[i]);
				go.AddComponent<MeshRenderer>();
				BoxCollider box = go.AddComponent<BoxCollider>();
				box.center = centers[i];
				box.size = sizes[i];
				axes[i] = go.AddComponent<GizmoAxis>();
				axes[i].normalMaterial = normal;
				axes[i].hilightMaterial = hilight;
			}
			// Indices 0 to 2 move along an axis, 3 to 5 rotate, and 6 to 8 move in a plane,
			// matching the names above.
			gizmo.x_Translate = axes[0];
			gizmo.y_Translate = axes[1];
			gizmo.z_Translate = axes[2];
			gizmo.x_Rotate = axes[3];
			gizmo.y_Rotate = axes[4];
			gizmo.z_Rotate = axes[5];
			gizmo.xy_Translate = axes[6];
			gizmo.yz_Translate = axes[7];
			gizmo.zx_Translate = axes[8];
			return gizmo;
		}

		static ViewGizmo ViewGizmo(Transform world, Camera camera)
		{
			ViewGizmo view = Build.Add<ViewGizmo>(world, "ViewGizmo");
			view.gizmoCamera = camera;
			view.screenPos = new Vector2(0.93f, 0.12f);
			view.origin = Build.Node(view.transform, "Origin");
			view.xAxis = Build.Node(view.transform, "X");
			view.yAxis = Build.Node(view.transform, "Y");
			view.zAxis = Build.Node(view.transform, "Z");
			foreach (GameObject go in new GameObject[] { view.origin, view.xAxis, view.yAxis, view.zAxis })
				go.AddComponent<MeshRenderer>();
			return view;
		}

		/// <summary>
		/// The tools shared by the Assembly and History pages: grid and help checkboxes, the view
		/// popup, the Show All button and the camera pan buttons (pressed and released).
		/// </summary>
		static UIPopupList ViewTools(GUIMain2013 s, Transform page, GameObject target, HelpWindow help)
		{
			UICheckbox grid = Build.Check(page, "CheckGrid", true, target, "CheckGrid");
			// This runs once per page, so the arrays hold at most two entries. The first call
			// makes a one-entry array; the second keeps entry 0 and adds its own. A third call
			// would keep only entry 0 and its own.
			s._grids = s._grids == null ? new UICheckbox[] { grid } : new UICheckbox[] { s._grids[0], grid };
			// The help checkbox is stored on the page's help window, not on the screen.
			help._check = Build.Check(page, "CheckHelp", false, target, "CheckHelp");
			UICommonButton showAll = Build.Sender(page, "ShowAll", target, "ShowAll");
			showAll.label = Build.ChangingLabel(showAll.transform, "Label", string.Empty);
			s._ShowAll = s._ShowAll == null ? new UICommonButton[] { showAll } : new UICommonButton[] { s._ShowAll[0], showAll };
			// Four pan buttons, CameraMove0 to CameraMove3, each send one message on press and
			// another on release.
			for (int i = 0; i < 4; i++)
			{
				UICommonButton move = Build.Button(page, "CameraMove" + i);
				Build.Controller(move, target, "MoveCameraPressed", GUIButtonController.Trigger.OnPress);
				Build.Controller(move, target, "MoveCameraReleased", GUIButtonController.Trigger.OnRelease);
			}
			// The popup starts on Free and sends SetView to the screen.
			return Build.Popup(page, "ViewPopup", Views, "Free", target, "SetView");
		}

		static HelpWindow Help(Transform page, string name)
		{
			HelpWindow help = Build.Window<HelpWindow>(page, name, "Help");
			help._helpset = new List<HelpSet>();
			// There are two languages with two pages each, named Help_en1, Help_en2, Help_de1 and
			// Help_de2.
			foreach (string code in new string[] { "en", "de" })
			{
				HelpSet set = new HelpSet();
				set._code = code;
				set._helps = new List<UITexture>();
				for (int i = 1; i <= 2; i++)
					set._helps.Add(Build.Texture(help.transform, "Help_" + code + i));
				// The pages start hidden: the help window shows one at a time.
				set.CloseHelpTexture();
				help._helpset.Add(set);
			}
			help._prev = Build.Button(help.transform, "Prev");
			help._next = Build.Button(help.transform, "Next");
			return help;
		}

		static void AssemblyPage(GUIMain2013 s, Common c, Transform page)
		{
			GameObject target = c.screen;
			Build.Commands(page, target, MethodName.AddPart, MethodName.ChangePart, MethodName.Delete, MethodName.Hide,
				MethodName.Grouping, MethodName.Ungrouping, MethodName.GroupEdit, MethodName.Attach, MethodName.Move,
				MethodName.LookAtThis, MethodName.LookAtOrigin, MethodName.CenterToOrigin, MethodName.TransformToWorld,
				MethodName.TransformToLocal);
			Build.Check(page, "CheckMagnetic", true, target, "CheckMagnetic");
			HelpWindow help = Help(page, "AssemblyHelp");
			s._viewPopupAssembly = ViewTools(s, page, target, help);
			s._ObjectList = Build.List(page, "ObjectList", null);

			Transform transform = Build.Node(page, "Transform").transform;
			string[] axes = { "X", "Y", "Z" };
			s._position = new UINumericInput2[3];
			s._rotation = new UINumericInput2[3];
			// Pos and Rot share one loop, so both arrays follow X, Y, Z, and every input sends
			// SetTransform.
			for (int i = 0; i < 3; i++)
			{
				s._position[i] = Build.Input<UINumericInput2>(transform, "Pos" + axes[i], target, "SetTransform");
				s._rotation[i] = Build.Input<UINumericInput2>(transform, "Rot" + axes[i], target, "SetTransform");
			}

			BottomUI bottom = Build.Add<BottomUI>(page, "BottomAssembly");
			s._partWindow_Single = Build.Panel(bottom.transform, "SinglePartPanel", target);
			s._partWindow_Multi = Build.Panel(bottom.transform, "MultiPartPanel", target);
			s._partWindow_Group = Build.Panel(bottom.transform, "GroupPanel", target);
			s._partWindow_Connect = Build.Panel(bottom.transform, "ConnectorPanel", target);
			// The hole panel carries only Look At This, Attach and Move.
			s._partWindow_SnapAndPort = Build.Panel(bottom.transform, "HolePanel", target, MethodName.LookAtThis, MethodName.Attach, MethodName.Move);
			// The rotate buttons act on a selected part or group, so their panels hold them.
			foreach (SelectionWindow panel in new SelectionWindow[] { s._partWindow_Single, s._partWindow_Multi, s._partWindow_Group })
			{
				for (int i = 1; i <= 4; i++)
					Build.Sender(panel.transform, "Rotate" + i, target, "RotateObjectByButton");
			}
			// Each selection type maps to one panel. The connector panel serves all four fixer and
			// cable types, and the hole panel serves both hole types and the single port.
			bottom.panels = new BottomUI.Panel[]
			{
				BottomPanel(SelectionType.SinglePart, s._partWindow_Single),
				BottomPanel(SelectionType.MultiPart, s._partWindow_Multi),
				BottomPanel(SelectionType.Group, s._partWindow_Group),
				BottomPanel(SelectionType.SingleFixer, s._partWindow_Connect),
				BottomPanel(SelectionType.MultiFixer, s._partWindow_Connect),
				BottomPanel(SelectionType.SingleCable, s._partWindow_Connect),
				BottomPanel(SelectionType.MultiCable, s._partWindow_Connect),
				BottomPanel(SelectionType.SingleHole, s._partWindow_SnapAndPort),
				BottomPanel(SelectionType.MultiHole, s._partWindow_SnapAndPort),
				BottomPanel(SelectionType.SinglePort, s._partWindow_SnapAndPort),
			};
			s._BottomAssembly = bottom;

			s._groupEditWindow = Build.Window<Window>(page, "GroupEditWindow", string.Empty);
			Build.Sender(s._groupEditWindow.transform, "GroupEditDone", target, "GroupEditDone");
			s._rotationWindow = Build.Window<Window>(page, "RotationWindow", "Rotate");
			// The rotation window gets its own Rotate1 to Rotate4, which send the same message as
			// the panels' buttons.
			for (int i = 1; i <= 4; i++)
				Build.Sender(s._rotationWindow.transform, "Rotate" + i, target, "RotateObjectByButton");
			s._hingeWindow = Build.Window<Window>(page, "HingeWindow", "Hinge");
			s._hingeAngle = Build.Add<UIAngleSlider>(s._hingeWindow.transform, "HingeAngle");
			// The angle label starts at "0".
			s._hingeAngle.label = Build.Label(s._hingeAngle.transform, "Label", "0");
			// Slot 1 is left null for HistoryPage to fill.
			s._helpWindow = new Window[] { help, null };
		}

		static BottomUI.Panel BottomPanel(SelectionType type, SelectionWindow window)
		{
			BottomUI.Panel panel = new BottomUI.Panel();
			panel.type = type;
			panel.window = window;
			return panel;
		}

		static void HistoryPage(GUIMain2013 s, Common c, Transform page)
		{
			GameObject target = c.screen;
			Build.Commands(page, target, MethodName.AddEvent, MethodName.AddMoveEvent, MethodName.AddHideEvent,
				MethodName.InsertMoveEvent, MethodName.InsertHideEvent, MethodName.EditEvent, MethodName.SaveEvent,
				MethodName.LoadEvent, MethodName.ResetEvent, MethodName.ExitEventEdit, MethodName.DeleteEvent,
				MethodName.DeleteAllEvent, MethodName.SaveView, MethodName.ViewAlignPrev, MethodName.ViewAlignNext,
				MethodName.LookAtThis, MethodName.LookAtOrigin);
			Build.Sender(page, "AddGroupHideEvent", target, "AddGroupHideEvent");
			Build.Sender(page, "DeleteBelowEvent", target, "DeleteBelowEvent");
			HelpWindow help = Help(page, "HistoryHelp");
			s._viewPopupHistory = ViewTools(s, page, target, help);
			s._EventList = Build.List(page, "EventList", null);
			s._EventList.useDragdropOrScroll = true;

			BottomUI bottom = Build.Add<BottomUI>(page, "BottomHistory");
			// The event panel must stay first, because _historyInfo below is taken from index 0.
			bottom.panels = new BottomUI.Panel[]
			{
				BottomPanel(SelectionType.Event, Build.Panel(bottom.transform, "EventPanel", target)),
				BottomPanel(SelectionType.EventEdited, Build.Panel(bottom.transform, "EditPanel", target)),
				BottomPanel(SelectionType.ToEditEvent, Build.Panel(bottom.transform, "ToEditPanel", target)),
			};
			s._BottomHistory = bottom;
			s._historyInfo = bottom.panels[0].window;
			// This fills the slot AssemblyPage left null, so AssemblyPage must have created the
			// array first.
			s._helpWindow[1] = help;
		}

		static void PlayPage(GUIMain2013 s, Common c, Transform page, Texture defaultImage)
		{
			GameObject target = c.screen;
			// PrevSlide gets its own call so the play button, whose reference the screen keeps, is
			// built between it and the rest. Creation order stays Prev, Play, Stop, Next.
			Build.Commands(page, target, MethodName.PrevSlide);
			s._playButton = PlayButton(Build.Command(page, MethodName.PlaySlide, target));
			Build.Commands(page, target, MethodName.StopSlide, MethodName.NextSlide, MethodName.ExportPlay);
			Build.Sender(page, "PlaySlideShow", target, "PlaySlideShow");
			Build.Sender(page, "PauseSlideShow", target, "PauseSlideShow");
			s._playSlider = Build.Slider(page, "PlaySlider", target, "OnSliderChange");
			s._currentLabel = Build.Label(page, "Current", string.Empty);
			s._countLabel = Build.Label(page, "Count", string.Empty);
			s._playSpeedPopup = Build.Popup(page, "Speed", Speeds, "1x", null, null);
			s._playInfo = Build.Panel(page, "PlayInfo", target);
			s._playInfo._default = defaultImage;
		}

		/// <summary>
		/// The play button shows its first label while idle and its second while playing.
		/// </summary>
		static T PlayButton<T>(T button) where T : UICommonButton
		{
			button.tooltipText = "Start playing";
			button.labelColorControllers = new ColorController[]
			{
				Build.Add<ColorController>(button.transform, "PlayIcon"),
				Build.Add<ColorController>(button.transform, "PauseIcon"),
			};
			// The pause icon starts hidden, so only the play icon shows while idle.
			button.labelColorControllers[1].gameObject.SetActive(false);
			return button;
		}

		static T Gallery<T>(Transform parent, GameObject target) where T : GalleryWindow
		{
			T gallery = Build.Window<T>(parent, "GalleryWindow", "Gallery");
			gallery._categoryList = Build.List(gallery.transform, "Categories", null);
			gallery._robotList = Build.List(gallery.transform, "Robots", null);
			gallery.levelLabel = Build.LocalLabel(gallery.transform, "Level");
			gallery._image = Build.Texture(gallery.transform, "Image");
			gallery._label = Build.ChangingLabel(gallery.transform, "Name", string.Empty);
			gallery._examCount = Build.Label(gallery.transform, "Count", string.Empty);
			Build.Command(gallery.transform, MethodName.Gallery, target);
			return gallery;
		}

		/// <summary>
		/// A row with a check: the category and series lists of the browsers.
		/// </summary>
		static GameObject ToggleRow()
		{
			return Row<ToggleListItem>("ToggleRow");
		}

		static void Browser(SelectWindow w, GameObject target, string function, Texture defaultImage)
		{
			w._MainList = Build.List(w.transform, "Parts", null);
			w._image = Build.Texture(w.transform, "Image");
			w._label = Build.Label(w.transform, "Name", string.Empty);
			// The search box messages the window itself, not the screen.
			w._search = Build.Input<UITextInput2>(w.transform, "Search", w.gameObject, "_OnSearch");
			w._totalCount = Build.Label(w.transform, "Total", string.Empty);
			w._defaultTexture = defaultImage;
			// OkCancel must come first, because the next line attaches its controller to
			// w.okButton. The OK button then sends function, AddPart or AddConnector, to the
			// screen.
			Build.OkCancel(w, true);
			Build.Controller(w.okButton, target, function, GUIButtonController.Trigger.OnDelegate);
		}

		static PartSelectWindow PartBrowser(Transform ui, GameObject target, PartDataHelper data, Texture defaultImage)
		{
			PartSelectWindow w = Build.Window<PartSelectWindow>(ui, "PartBrowser", "Parts");
			// One row template serves both lists.
			GameObject row = ToggleRow();
			w._List_01 = Build.List(w.transform, "Categories", row);
			w._List_02 = Build.List(w.transform, "Series", row);
			// All categories starts off and all series starts on.
			w._toggleButton_01 = Build.Toggle(w.transform, "AllCategories", false);
			w._toggleButton_02 = Build.Toggle(w.transform, "AllSeries", true);
			w._remains = Build.Label(w.transform, "Remains", string.Empty);
			w._dataSet = data;
			Browser(w, target, "AddPart", defaultImage);
			return w;
		}

		static ConnectorSelectWindow ConnectorBrowser(Transform ui, GameObject target, PartDataHelper data, Texture defaultImage)
		{
			ConnectorSelectWindow w = Build.Window<ConnectorSelectWindow>(ui, "ConnectorBrowser", "Connectors");
			w._List_01 = Build.List(w.transform, "Series", ToggleRow());
			w._toggleButton_01 = Build.Toggle(w.transform, "AllSeries", true);
			w.fullyToggle = Build.Toggle(w.transform, "AttachFully", true);
			w._dataSet = data;
			Browser(w, target, "AddConnector", defaultImage);
			return w;
		}

		static Window RobotInfoWindow(Transform ui, Camera uiCamera)
		{
			Window w = Build.Window<Window>(ui, "RobotInfoWindow", "Robot Info");
			RobotInfo info = w.gameObject.AddComponent<RobotInfo>();
			info._image = Build.Texture(w.transform, "Image");
			info._InputLabel = Build.ChangingLabel(w.transform, "Hint", string.Empty);
			UITextEditor2[] editors = new UITextEditor2[3];
			string[] names = { "Name", "Author", "Description" };
			for (int i = 0; i < editors.Length; i++)
			{
				editors[i] = Build.Add<UITextEditor2>(w.transform, names[i]);
				editors[i].uiCamera = uiCamera;
				// Only Description (i = 2) is multiline, taking 200 characters; Name and Author
				// take 40. The editors stack 60 apart at y = 60, 0 and -60.
				editors[i].multiline = i == 2;
				editors[i].maxLength = i == 2 ? 200 : 40;
				editors[i].transform.localPosition = new Vector3(0f, 60f - 60f * i, 0f);
			}
			// Tab order wraps around: next of Description is Name, and prev of Name is (0 + 3 - 1)
			// % 3 = 2, Description.
			for (int i = 0; i < editors.Length; i++)
			{
				editors[i].next = editors[(i + 1) % editors.Length];
				editors[i].prev = editors[(i + editors.Length - 1) % editors.Length];
			}
			info._nameEditor = editors[0];
			info._authorEditor = editors[1];
			info._descEditor = editors[2];
			Build.OkCancel(w, true);
			return w;
		}

		static ReleaseWindow ReleaseNote(Transform ui)
		{
			ReleaseWindow w = Build.Window<ReleaseWindow>(ui, "ReleaseWindow", "Release Note");
			w.viewer = Build.Add<UITextViewer>(w.transform, "Note");
			w.viewer.label = Build.Label(w.viewer.transform, "Label", string.Empty);
			// Resources.Load gives null when the asset is missing, and the as cast keeps that
			// null.
			w.asset = Resources.Load("Text/ReleaseNote_en", typeof(TextAsset)) as TextAsset;
			w.noteUpdate = true;
			Build.OkCancel(w, false);
			return w;
		}

		static PackageWindow Packages(Transform ui, PartDataHelper parts, PartDataHelper connectors)
		{
			PackageWindow w = Build.Window<PackageWindow>(ui, "PackageWindow", "Packages");
			// One row template serves both lists, and the three buttons below message the window
			// itself.
			GameObject row = CountRow();
			w.PackagesList = Build.List(w.transform, "Packages", row);
			w.AddedPackagesList = Build.List(w.transform, "Added", row);
			w.PartsData = parts;
			w.ConnectorsData = connectors;
			foreach (string name in new string[] { "AddPackage", "DeletePackage", "ConfirmPackage" })
				Build.Sender(w.transform, name, w.gameObject, name);
			Build.OkCancel(w, false);
			return w;
		}

		static Window PartListWindow(Transform ui, Robot robot, Texture defaultImage)
		{
			Window w = Build.Window<Window>(ui, "PartListWindow", "Part List");
			PartList list = w.gameObject.AddComponent<PartList>();
			GameObject row = CountRow();
			list._categoryList = Build.List(w.transform, "Categories", row);
			list._partsList = Build.List(w.transform, "Parts", row);
			list._image = Build.Texture(w.transform, "Image");
			list._label = Build.Label(w.transform, "Name", string.Empty);
			list._totalLabel = Build.Label(w.transform, "Total", string.Empty);
			list.defaultImage = defaultImage;
			list.robot = robot;
			Build.OkCancel(w, false);
			return w;
		}
	}
}
