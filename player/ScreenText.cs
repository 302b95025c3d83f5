// The start (player/): the screen written out as text (the "show" command).
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Writes what the screen shows, a line per thing: the mode; the shown UI, walked from the UI
	/// root over active objects, with each open window (its title), labels, inputs, editors,
	/// checkboxes, toggles, popups, sliders and list rows (label and [tooltip]; picked rows marked "*"), indented under
	/// their window; closed windows are left out. Then the robot's object tree: type, object name,
	/// display name, guid, world position and rotation, and "hidden" for an invisible object.
	/// </summary>
	public static class ScreenText
	{
		/// <summary>
		/// Writes four sections in order: the mode, the UI tree, the camera and the robot tree. A
		/// section whose object is missing is left out.
		/// </summary>
		public static void Write(TextWriter w)
		{
			GUIMainBase screen = GUIMainBase.Instance;
			// A mobile screen gives its mode through a public property. Any other screen has its
			// mode read by reflection from the private _currentMode field declared on GUIMain2013.
			GUIMobile mobile = screen as GUIMobile;
			if (mobile != null)
				w.WriteLine("mode: " + mobile.CurrentMode);
			else if (screen != null)
				w.WriteLine("mode: " + typeof(GUIMain2013).GetField("_currentMode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen));

			UIRoot root = Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
			if (root != null)
			{
				// The walk starts at the root's children at depth 0, so the root itself gets no
				// line.
				foreach (Transform child in root.transform)
					Widget(w, child.gameObject, 0);
			}

			OrbitControl orbit = Object.FindObjectOfType(typeof(OrbitControl)) as OrbitControl;
			if (orbit != null)
				w.WriteLine("camera pos " + Vec(orbit.transform.position) + " look " + Vec(orbit.lookAtPos));

			Robot robot = Robot.Instance;
			if (robot != null)
			{
				// currentIndex is -1 when every event is done.
				w.WriteLine("robot \"" + robot.name + "\" events " + robot.aniSlideShow.eventCount + " step " + robot.aniSlideShow.currentIndex);
				foreach (Transform child in robot.transform)
					Part(w, child, 1);
			}
		}

		static void Widget(TextWriter w, GameObject go, int depth)
		{
			// Only activeSelf is checked, since an inactive parent already stops the walk before
			// its children.
			if (!go.activeSelf)
				return;

			Window window = go.GetComponent<Window>();
			// The title label is printed on the window's own line, so later it is skipped both as
			// a label and as a child to walk.
			GameObject title = window != null && window.titleText != null ? window.titleText.gameObject : null;
			if (window != null)
			{
				// Returning here drops a closed window together with its whole subtree.
				if (!window.IsOpened)
					return;
				Line(w, depth, "window " + go.name, title != null && window.titleText.text.Length > 0 ? window.titleText.text : null);
				// The window's contents are indented one step (two spaces) deeper than the window
				// line.
				depth++;
			}

			UIInput input = go.GetComponent<UIInput>();
			UIList3 list = go.GetComponent<UIList3>();
			UITextEditor2 editor = go.GetComponent<UITextEditor2>();
			UIPopupList popup = go.GetComponent<UIPopupList>();
			UICheckbox check = go.GetComponent<UICheckbox>();
			UIToggleButton toggle = go.GetComponent<UIToggleButton>();
			UISlider slider = go.GetComponent<UISlider>();
			UILabel label = go.GetComponent<UILabel>();
			// Inputs and lists return early, so their children are never walked.
			if (input != null)
			{
				Line(w, depth, "input " + go.name, input.text);
				return;
			}
			if (list != null)
			{
				Line(w, depth, "list " + go.name, list.items.Count + " rows");
				foreach (UIItemBase item in list.items)
				{
					string text = item.label != null ? item.label.text : string.Empty;
					// The tooltip is added only when it differs from the label. Trim drops the
					// leading space for an empty label, so tooltip "Open" alone gives "[Open]".
					if (!string.IsNullOrEmpty(item.tooltipText) && item.tooltipText != text)
						text = (text + " [" + item.tooltipText + "]").Trim();
					// Unpicked rows get two spaces, so their text lines up with picked rows.
					string mark = list.PickedItems.Contains(item) ? "* " : "  ";
					Line(w, depth + 1, mark + text + (item.IsEnabled ? string.Empty : " (disabled)"), null);
				}
				return;
			}
			// These checks are not exclusive: an object with several of these components gets a
			// line for each, and its children are still walked.
			if (editor != null)
				Line(w, depth, "editor " + go.name, editor.Text);
			if (popup != null)
				Line(w, depth, "popup " + go.name, popup.selection);
			if (check != null)
				Line(w, depth, "check " + go.name, check.isChecked ? "on" : "off");
			if (toggle != null)
				Line(w, depth, "toggle " + go.name, toggle.IsChecked ? "on" : "off");
			if (slider != null)
				Line(w, depth, "slider " + go.name, slider.sliderValue.ToString("0.##", CultureInfo.InvariantCulture));
			if (label != null && !string.IsNullOrEmpty(label.text) && go != title)
				Line(w, depth, go.name, label.text);

			foreach (Transform child in go.transform)
			{
				if (child.gameObject != title)
					Widget(w, child.gameObject, depth);
			}
		}

		static void Line(TextWriter w, int depth, string what, string text)
		{
			// A null text prints only what, with no colon. Each newline in text becomes " / ", so
			// every entry stays on one line.
			w.WriteLine(new string(' ', depth * 2) + what + (text == null ? string.Empty : ": " + text.Replace("\n", " / ")));
		}

		static void Part(TextWriter w, Transform t, int depth)
		{
			// An inactive object, or one without a BaseComponent, is skipped together with all its
			// children.
			if (!t.gameObject.activeSelf)
				return;
			BaseComponent bc = t.GetComponent<BaseComponent>();
			if (bc == null)
				return;
			BaseObject bo = t.GetComponent<BaseObject>();
			Line(w, depth, bc.GetType().Name + " " + t.name + " \"" + bc.name + "\" guid " + bc.guid +
				" pos " + Vec(t.position) + " rot " + Vec(t.rotation.eulerAngles) +
				(bo != null && !bo.visible ? " hidden" : string.Empty), null);
			foreach (Transform child in t)
				Part(w, child, depth + 1);
		}

		static string Vec(Vector3 v)
		{
			return "(" + Num(v.x) + "," + Num(v.y) + "," + Num(v.z) + ")";
		}

		static string Num(float f)
		{
			// Rounds to hundredths, e.g. 1.236 becomes 123.6, then 124, then 1.24.
			float r = Mathf.Round(f * 100f) / 100f;
			// A value such as -0.004 rounds to negative zero. Assigning 0f stores plain zero, so
			// the text cannot carry a minus sign.
			if (r == 0f)
				r = 0f;
			return r.ToString("0.##", CultureInfo.InvariantCulture);
		}
	}
}
