// The start (player/): builds in code the objects that the screens' scenes held, wired as the scenes wired them.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds the desktop screen (GUIMain2013) or the mobile one (GUIMobile) with every object its
	/// scene held. Each part of the scene is made under an inactive root, its fields set, and the
	/// roots are activated in the order their Awake methods need one another: the systems, the 3D
	/// world, the UI, then the screen. The screen's component is added first of all, so its Start
	/// (which sets up its cameras and lists) runs before the Start of any widget that reports to it.
	/// </summary>
	public static partial class Scene
	{
		/// <summary>
		/// Makes root the program's data folder: the build output's Assets is copied to root/Assets
		/// (files overwritten, others such as design.tmp kept) and becomes Application.dataPath;
		/// root/persistent becomes Application.persistentDataPath. Returns root/work, the folder
		/// the program is meant to work in.
		/// </summary>
		public static string PrepareData(string root)
		{
			string assets = Path.Combine(root, "Assets");
			Copy(Path.Combine(AppContext.BaseDirectory, "Assets"), assets);
			string persistent = Path.Combine(root, "persistent");
			string work = Path.Combine(root, "work");
			Directory.CreateDirectory(persistent);
			Directory.CreateDirectory(work);
			Application.dataPath = assets;
			Application.persistentDataPath = persistent;
			return work;
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			if (!Directory.Exists(from))
				return;
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			foreach (string dir in Directory.GetDirectories(from))
				Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		/// <summary>
		/// The UI sits apart from the 3D world, in front of the UI camera.
		/// </summary>
		static readonly Vector3 UIPosition = new Vector3(0f, 5000f, 0f);

		/// <summary>
		/// The UI's collider on layer Menu, under the pointer while it rests on a widget: the player
		/// enables it for a click on a widget and disables it when the mouse moves, so the screen's
		/// checks of "the mouse is over the menu" see what the user's pointer would.
		/// </summary>
		internal static Collider Pointer;

		/// <summary>
		/// What both screens share: the screen object, the systems, the 3D world and the dialogs.
		/// </summary>
		class Common
		{
			public GameObject screen;
			public GameObject systems;
			public GameObject world;
			public GameObject ui;
			public Localization localization;
			public Camera camera3D;
			public Camera cameraUI;
			public OrbitControl orbit;
			public Robot robot;
			public UIConfirmWindow confirm;
			public UIConfirmWindow message;
			public UIFileWindow file;
		}

		/// <summary>
		/// Starts the scene with the screen component T, then the systems, the world and the UI
		/// root, all inactive.
		/// </summary>
		static Common Begin<T>() where T : GUIMainMiddle
		{
			RegisterPrefabs();

			Common c = new Common();
			c.screen = Build.Root(typeof(T).Name);
			c.screen.AddComponent<T>();

			c.systems = Build.Root("Systems");
			Transform sys = c.systems.transform;
			PlatformPluginsManager plugins = Build.Add<PlatformPluginsManager>(sys, "PlatformPlugins");
			plugins.localizations = LoadAll<TextAsset>("Localization");
			c.localization = Build.Add<Localization>(sys, "Localization");
			Build.Add<UpdateCheck>(sys, "UpdateCheck");
			Build.Add<WMPlayer>(sys, "WMPlayer");
			ButtonMethodHandle handle = Build.Add<ButtonMethodHandle>(sys, "ButtonMethodHandle");
			handle._targetObject = c.screen;
			handle._methodName = "MethodHandle";
			Build.Add<UIAudioManager>(sys, "Audio");
			Build.Add<DGNCategoryDataHelper>(sys, "GalleryData");

			c.world = Build.Root("World");
			Root3D root3D = Build.Add<Root3D>(c.world.transform, "Root3D");
			c.camera3D = Build.Add<Camera>(root3D.transform, "Camera3D");
			c.camera3D.transform.position = new Vector3(0f, 120f, -160f);
			c.camera3D.transform.LookAt(Vector3.zero);
			c.orbit = c.camera3D.gameObject.AddComponent<OrbitControl>();
			c.camera3D.gameObject.AddComponent<ViewGrid>();
			c.camera3D.gameObject.AddComponent<AniEffect>();
			c.cameraUI = Build.Add<Camera>(root3D.transform, "CameraUI");
			c.cameraUI.orthographic = true;
			c.cameraUI.transform.position = UIPosition + new Vector3(0f, 0f, -10f);
			root3D.camera3D = c.camera3D;
			root3D.cameraUI = c.cameraUI;

			GameObject robot = Build.Node(c.world.transform, "Robot");
			robot.AddComponent<AniSlideShow>();
			c.robot = robot.AddComponent<Robot>();

			c.ui = Build.Root("UI");
			c.ui.transform.position = UIPosition;
			UIRoot uiRoot = c.ui.AddComponent<UIRoot>();
			GameObject pointer = Build.Node(c.ui.transform, "Pointer");
			pointer.layer = LayerMask.NameToLayer("Menu");
			BoxCollider box = pointer.AddComponent<BoxCollider>();
			box.size = new Vector3(100000f, 100000f, 1f);
			box.enabled = false;
			Pointer = box;
			Build.Add<ScreenResolution>(sys, "ScreenResolution").rootUI = uiRoot;
			return c;
		}

		/// <summary>
		/// The dialogs of GUIMainBase and GUIMainMiddle, and the list of windows that hold the mouse.
		/// </summary>
		static void Dialogs(Common c, GUIMainMiddle screen, params Window[] toCheckOpen)
		{
			Transform ui = c.ui.transform;
			c.confirm = ConfirmWindow(ui, "ConfirmWindow", true);
			c.message = ConfirmWindow(ui, "MessageWindow", false);
			screen.confirmWindow = c.confirm;
			screen.messageWindow = c.message;
			screen.progressWindow = Build.Window<Window>(ui, "ProgressWindow", string.Empty);
			screen.dimWindow = Build.Window<Window>(ui, "DimWindow", string.Empty);
			screen.promptWindow = Build.Window<Window>(ui, "PromptWindow", string.Empty);

			c.file = Build.Window<UIFileWindow>(ui, "FileWindow", "Open");
			c.file.list = Build.List(c.file.transform, "List", null);
			c.file.nameInput = Build.Input<UIInput>(c.file.transform, "Name", null, null);
			Build.OkCancel(c.file, true);
			screen.fileWindow = c.file;

			Window[] windows = new Window[toCheckOpen.Length + 1];
			toCheckOpen.CopyTo(windows, 0);
			windows[toCheckOpen.Length] = c.file;
			Build.Set(screen, "_toCheckOpen", windows);
		}

		static UIConfirmWindow ConfirmWindow(Transform ui, string name, bool cancel)
		{
			UIConfirmWindow window = Build.Window<UIConfirmWindow>(ui, name, "Confirm Window");
			window.textViewer = Build.Add<UITextViewer>(window.transform, "Text");
			window.textViewer.label = Build.ChangingLabel(window.textViewer.transform, "Label", string.Empty);
			Build.OkCancel(window, cancel);
			return window;
		}

		/// <summary>
		/// A language popup: Localization fills it with the tables' languages and changes to the one
		/// picked.
		/// </summary>
		static void LanguagePopup(Common c, Transform parent)
		{
			UIPopupList popup = Build.Popup(parent, "Language", new string[0], null, c.localization.gameObject, "ChangeLanguage");
			c.localization.languageSelection = popup;
		}

		/// <summary>
		/// Activates the roots in order; each root's Awake methods run then. Start runs in the first
		/// frame, which the caller runs.
		/// </summary>
		static void Finish(Common c)
		{
			c.systems.SetActive(true);
			c.world.SetActive(true);
			c.ui.SetActive(true);
			c.screen.SetActive(true);
		}

		static T[] LoadAll<T>(string path) where T : UnityEngine.Object
		{
			UnityEngine.Object[] assets = Resources.LoadAll(path, typeof(T));
			T[] result = new T[assets.Length];
			for (int i = 0; i < assets.Length; i++)
				result[i] = (T)assets[i];
			return result;
		}

		/// <summary>
		/// An icon from Resources Texture/, or a blank one under that name.
		/// </summary>
		static Texture2D Icon(string name)
		{
			Texture2D texture = Resources.Load("Texture/" + name, typeof(Texture2D)) as Texture2D;
			if (texture == null)
			{
				texture = new Texture2D(8, 8);
				texture.name = name;
			}
			return texture;
		}
	}
}
