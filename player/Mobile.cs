// The start (player/): the mobile screen's scene (GUIMobile).
using UnityEngine;

namespace Player
{
	public static partial class Scene
	{
		/// <summary>
		/// The mobile screen: the gallery, preview and play windows (one shown at a time), the
		/// full-screen InputScreen that turns drags and the wheel into camera moves, the dialogs and
		/// the systems behind them.
		/// </summary>
		public static GUIMobile BuildMobile()
		{
			// Begin adds the GUIMobile component to the screen root before anything else and
			// leaves the systems, world and UI roots inactive, so GetComponent finds it here.
			Common c = Begin<GUIMobile>();
			GUIMobile s = c.screen.GetComponent<GUIMobile>();
			GameObject target = c.screen;
			Transform ui = c.ui.transform;
			s.robot = c.robot;

			// The handler names are plain strings called on the screen object, so renaming one of
			// GUIMobile's handlers means changing the string here too.
			InputScreen input = Build.Add<InputScreen>(ui, "InputScreen");
			input.target = target;
			input.pressFunctionName = "OnScreenMousePress";
			input.clickFunctionName = "OnScreenMouseClick";
			input.dragFunctionName = "OnScreenMouseDrag";
			input.scrollFunctionName = "OnScreenMouseScroll";

			MobileGalleryWindow gallery = Gallery<MobileGalleryWindow>(ui, target);
			gallery.categoryName = Build.Label(gallery.transform, "CategoryName", string.Empty);
			Build.Commands(gallery.transform, target, MethodName.OpenFile, MethodName.Quit);
			LanguagePopup(c, gallery.transform);
			s._galleryWindow = gallery;

			// The preview window has no script of its own; its two buttons only send OpenPlay and
			// OpenGallery to the screen.
			s._previewWindow = Build.Window<Window>(ui, "PreviewWindow", "Preview");
			s._robotName = Build.LocalLabel(s._previewWindow.transform, "RobotName");
			Build.Sender(s._previewWindow.transform, "OpenPlay", target, "OpenPlay");
			Build.Sender(s._previewWindow.transform, "OpenGallery", target, "OpenGallery");

			s._playWindow = PlayWindow(ui, c);
			Build.Sender(s._playWindow.transform, "OpenPreview", target, "OpenPreview");
			Build.Sender(s._playWindow.transform, "OpenGallery", target, "OpenGallery");

			// No extra windows are passed, so the screen's _toCheckOpen list holds only the file
			// window.
			Dialogs(c, s);
			// Finish activates the systems, world, UI and screen in that order; Start methods wait
			// for the first frame, which Program.Main runs.
			Finish(c);
			return s;
		}

		static PlayWindow PlayWindow(Transform ui, Common c)
		{
			PlayWindow w = Build.Window<PlayWindow>(ui, "PlayWindow", "Play");
			GameObject self = w.gameObject;
			Build.Set(w, "robot", c.robot);
			// The robot's slide show reports to this window's object, not to the screen.
			c.robot.GetComponent<AniSlideShow>().messageObject = self;
			w._orbitControl = c.orbit;
			w.groupIcon = Icon("Group");
			w._robotName = Build.LocalLabel(w.transform, "RobotName");
			// These buttons send MethodHandle to the play window itself rather than to the screen.
			w._prevButton = StateCommand(w.transform, MethodName.PrevSlide, self);
			w._playButton = PlayButton(StateCommand(w.transform, MethodName.PlaySlide, self));
			w._stopButton = StateCommand(w.transform, MethodName.StopSlide, self);
			w._nextButton = StateCommand(w.transform, MethodName.NextSlide, self);
			// PausePlay is a plain command, so no field keeps it.
			Build.Command(w.transform, MethodName.PausePlay, self);
			w._playSlider = Build.Slider(w.transform, "PlaySlider", self, "OnSliderChange");
			w._playSpeed = Build.Popup(w.transform, "Speed", Speeds, "1x", self, "ChangePlaySpeed");
			w._total = Build.Label(w.transform, "Total", string.Empty);
			w._current = Build.Label(w.transform, "Current", string.Empty);
			w._pauseWindow = Build.Window<Window>(w.transform, "PauseWindow", "Pause");
			w._playInfo = Build.Panel(w.transform, "PlayInfo", self);
			return w;
		}

		/// <summary>
		/// A play window button: it sends MethodHandle(method) to the play window.
		/// </summary>
		static UIStateButton StateCommand(Transform parent, MethodName method, GameObject target)
		{
			// The button's object is named after the MethodName value's text.
			UIStateButton button = Build.Add<UIStateButton>(parent, method.ToString());
			GUIButtonController c = Build.Controller(button, target, "MethodHandle", GUIButtonController.Trigger.OnClick);
			// With useProperty set, the controller passes _property, the MethodName, as
			// MethodHandle's argument.
			c.useProperty = true;
			c._property = method;
			return button;
		}
	}
}
