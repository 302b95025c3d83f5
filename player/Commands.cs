// The start (player/): the typed lines that stand for the user's mouse, keys and clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Runs one typed line at a time against the running scene, as the engine player would turn the
	/// user's input into NGUI messages and input state:
	/// click NAME [ctrl] [shift] [alt], dclick NAME, drag NAME TARGET, type NAME TEXT, key KEY [ctrl] [shift] [alt],
	/// mouse X Y [down|up|move|rdown|rup] [ctrl] [shift] [alt] (pixels, y from the top),
	/// wheel NOTCHES [ctrl] [shift] [alt], pinch PIXELS, wait SECONDS,
	/// show, quit. After each line it runs frames until the coroutines the line started have
	/// settled, or a second has passed.
	/// </summary>
	public class Commands
	{
		const int FramesPerSecond = 60;

		static readonly FieldInfo RunningField = typeof(UnityEngine.Coroutine).GetField("s_Running", BindingFlags.NonPublic | BindingFlags.Static);

		readonly TextWriter _out;

		public Commands(TextWriter output)
		{
			_out = output;
		}

		/// <summary>
		/// Runs the line; false when it asks to quit (or the program has quit).
		/// </summary>
		public bool Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return true;

			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			string verb = words[0].ToLowerInvariant();
			HashSet<object> before = Running();
			try
			{
				switch (verb)
				{
					case "click":
					case "dclick":
						Held(words, 2, true);
						Click(Arg(words, 1), verb == "dclick");
						Held(words, 2, false);
						break;
					case "drag":
						Drag(Arg(words, 1), Arg(words, 2));
						break;
					case "type":
						Type(Arg(words, 1), Rest(line, 2));
						break;
					case "key":
						Key(words);
						break;
					case "mouse":
						Mouse(words);
						break;
					case "wheel":
						Held(words, 2, true);
						Wheel(Number(Arg(words, 1)));
						Held(words, 2, false);
						break;
					case "pinch":
						Pinch(Number(Arg(words, 1)));
						break;
					case "wait":
						Host.Frames(Mathf.Max(1, Mathf.RoundToInt(Number(Arg(words, 1)) * FramesPerSecond)));
						return !Host.QuitRequested;
					case "show":
						ScreenText.Write(_out);
						return true;
					case "quit":
						return false;
					default:
						throw new ArgumentException("unknown command: " + words[0]);
				}
			}
			catch (ArgumentException e)
			{
				_out.WriteLine("error: " + e.Message);
				return true;
			}
			Settle(before);
			return !Host.QuitRequested;
		}

		static string Arg(string[] words, int index)
		{
			if (index >= words.Length)
				throw new ArgumentException("missing argument to " + words[0]);
			return words[index];
		}

		/// <summary>
		/// The rest of the line after the first count words.
		/// </summary>
		static string Rest(string line, int count)
		{
			string rest = line;
			for (int i = 0; i < count; i++)
			{
				rest = rest.TrimStart();
				int space = rest.IndexOfAny(new char[] { ' ', '\t' });
				rest = space < 0 ? string.Empty : rest.Substring(space + 1);
			}
			return rest;
		}

		static float Number(string text)
		{
			float value;
			if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				throw new ArgumentException("not a number: " + text);
			return value;
		}

		/// <summary>
		/// An active object by name, or by a path of names such as "PartBrowser/Parts/Item2".
		/// </summary>
		static GameObject Find(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go == null)
				throw new ArgumentException("no active object named " + name);
			return go;
		}

		/// <summary>
		/// NGUI's press, then in the next frame the release and the click (and the double click).
		/// The pointer then rests on the widget (over the menu) until the next mouse line.
		/// </summary>
		void Click(string name, bool twice)
		{
			GameObject go = Find(name);
			if (Scene.Pointer != null)
				Scene.Pointer.enabled = true;
			UICamera.hoveredObject = go;
			UICamera.selectedObject = go;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Host.Frame();
			if (go == null)
				return;
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (go != null)
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			if (twice && go != null)
				go.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// NGUI's drag and drop: the object is pressed and dragged, and dropped on target.
		/// </summary>
		void Drag(string name, string targetName)
		{
			GameObject go = Find(name);
			GameObject target = Find(targetName);
			if (Scene.Pointer != null)
				Scene.Pointer.enabled = true;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Host.Frame();
			Vector3 delta = target.transform.position - go.transform.position;
			go.SendMessage("OnDrag", new Vector2(delta.x, delta.y), SendMessageOptions.DontRequireReceiver);
			Host.Frame();
			UICamera.hoveredObject = target;
			target.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
			if (go != null)
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Replaces the text of an NGUI input (focused, then sent as typed keys: backspaces for the
		/// old text, then the new; an input that reports after a quiet time gets that time), or of an
		/// IMGUI text editor (focused, then typed). On a popup it picks the item of that text, on a
		/// slider it sets the value (0 to 1), on the hinge slider it drags to that angle.
		/// </summary>
		void Type(string name, string text)
		{
			GameObject go = Find(name);
			UIInput input = go.GetComponent<UIInput>();
			if (input != null)
			{
				input.selected = true;
				string keys = new string('\b', input.text.Length) + text;
				if (keys.Length > 0)
					go.SendMessage("OnInput", keys, SendMessageOptions.DontRequireReceiver);
				float quiet = input is UITextInput2 ? ((UITextInput2)input)._threshold :
					input is UINumericInput2 ? ((UINumericInput2)input)._threshold : 0f;
				Host.Frames(Mathf.CeilToInt(quiet * FramesPerSecond) + 2);
				return;
			}
			UIPopupList popup = go.GetComponent<UIPopupList>();
			if (popup != null)
			{
				if (!popup.items.Contains(text))
					throw new ArgumentException(name + " has no item " + text);
				popup.selection = text;
				return;
			}
			UISlider slider = go.GetComponent<UISlider>();
			if (slider != null)
			{
				slider.sliderValue = Number(text);
				return;
			}
			UIAngleSlider angleSlider = go.GetComponent<UIAngleSlider>();
			if (angleSlider != null)
			{
				go.SendMessage("OnDrag", new Vector2(Number(text) - angleSlider.Degree, 0f), SendMessageOptions.DontRequireReceiver);
				return;
			}
			UITextEditor2 editor = go.GetComponent<UITextEditor2>();
			if (editor == null)
				throw new ArgumentException(name + " takes no text");
			editor.Focus();
			Host.Frame();
			for (int i = editor.Text.Length; i > 0; i--)
			{
				Input.SetKey(KeyCode.Backspace, true);
				Input.SetKey(KeyCode.Backspace, false);
			}
			Input.AddInputString(text);
			Host.Frame();
		}

		/// <summary>
		/// Presses the key (with the modifiers) in one frame and releases it in the next. Return and
		/// Backspace also reach the NGUI input that has the focus, as typed characters.
		/// </summary>
		void Key(string[] words)
		{
			KeyCode key = KeyOf(Arg(words, 1));
			List<KeyCode> mods = Modifiers(words, 2);
			foreach (KeyCode mod in mods)
				Input.SetKey(mod, true);
			Input.SetKey(key, true);
			GameObject focus = UICamera.selectedObject;
			if (focus != null && focus.GetComponent<UIInput>() != null)
			{
				if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
					focus.SendMessage("OnInput", "\n", SendMessageOptions.DontRequireReceiver);
				else if (key == KeyCode.Backspace)
					focus.SendMessage("OnInput", "\b", SendMessageOptions.DontRequireReceiver);
			}
			Host.Frame();
			Input.SetKey(key, false);
			foreach (KeyCode mod in mods)
				Input.SetKey(mod, false);
		}

		static KeyCode KeyOf(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0]))
				return KeyCode.Alpha0 + (name[0] - '0');
			KeyCode key;
			if (!Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
				throw new ArgumentException("unknown key: " + name);
			return key;
		}

		/// <summary>
		/// Holds (down) or lets go of the modifier keys named from words[start] on: they are held
		/// a frame before the click, mouse or wheel line acts, as the user's finger is on the key first.
		/// </summary>
		static void Held(string[] words, int start, bool down)
		{
			List<KeyCode> mods = Modifiers(words, start);
			foreach (KeyCode mod in mods)
				Input.SetKey(mod, down);
			if (mods.Count > 0 && down)
				Host.Frame();
		}

		/// <summary>
		/// The modifier keys named from words[start] on: ctrl, shift, alt.
		/// </summary>
		static List<KeyCode> Modifiers(string[] words, int start)
		{
			List<KeyCode> mods = new List<KeyCode>();
			for (int i = start; i < words.Length; i++)
			{
				switch (words[i].ToLowerInvariant())
				{
					case "ctrl":
						mods.Add(KeyCode.LeftControl);
						break;
					case "shift":
						mods.Add(KeyCode.LeftShift);
						break;
					case "alt":
						mods.Add(KeyCode.LeftAlt);
						break;
					default:
						throw new ArgumentException("unknown modifier: " + words[i]);
				}
			}
			return mods;
		}

		/// <summary>
		/// Moves the mouse and presses or releases a button. Over the mobile screen the full-screen
		/// InputScreen also gets NGUI's press, drag, release and click.
		/// </summary>
		void Mouse(string[] words)
		{
			Held(words, 4, true);
			Vector3 previous = Input.mousePosition;
			Vector3 position = new Vector3(Number(Arg(words, 1)), Screen.height - Number(Arg(words, 2)), 0f);
			string action = words.Length > 3 ? words[3].ToLowerInvariant() : "move";
			InputScreen screen = UnityEngine.Object.FindObjectOfType(typeof(InputScreen)) as InputScreen;
			GameObject touch = screen != null ? screen.gameObject : null;

			if (Scene.Pointer != null)
				Scene.Pointer.enabled = false;
			UICamera.hoveredObject = touch;
			Input.SetMousePosition(position);
			switch (action)
			{
				case "move":
					if (touch != null && (Input.GetMouseButton(0) || Input.GetMouseButton(1)))
						touch.SendMessage("OnDrag", (Vector2)(position - previous), SendMessageOptions.DontRequireReceiver);
					break;
				case "down":
				case "rdown":
					Input.SetMouseButton(action == "down" ? 0 : 1, true);
					UICamera.selectedObject = touch;
					if (touch != null)
						touch.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
					_pressPosition = position;
					break;
				case "up":
				case "rup":
					Input.SetMouseButton(action == "up" ? 0 : 1, false);
					if (touch != null)
					{
						touch.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
						if (position == _pressPosition)
							touch.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					}
					break;
				default:
					throw new ArgumentException("unknown mouse action: " + words[3]);
			}
			Host.Frame();
			Held(words, 4, false);
		}

		Vector3 _pressPosition;

		void Wheel(float notches)
		{
			Input.SetMouseScroll(notches * 0.1f);
			InputScreen screen = UnityEngine.Object.FindObjectOfType(typeof(InputScreen)) as InputScreen;
			if (screen != null)
				screen.gameObject.SendMessage("OnScroll", notches * 0.1f, SendMessageOptions.DontRequireReceiver);
			Host.Frame();
		}

		/// <summary>
		/// Two fingers either side of the screen's centre spread apart by pixels (negative: pinched
		/// together): they touch down, move and lift, and the full-screen InputScreen gets NGUI's
		/// drag of the move.
		/// </summary>
		void Pinch(float pixels)
		{
			InputScreen screen = UnityEngine.Object.FindObjectOfType(typeof(InputScreen)) as InputScreen;
			Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Vector2 half = new Vector2(50f, 0f);
			Vector2 move = new Vector2(pixels / 2f, 0f);
			Input.SetTouches(Finger(0, centre - half, Vector2.zero, TouchPhase.Began), Finger(1, centre + half, Vector2.zero, TouchPhase.Began));
			Host.Frame();
			Input.SetTouches(Finger(0, centre - half - move, -move, TouchPhase.Moved), Finger(1, centre + half + move, move, TouchPhase.Moved));
			if (screen != null)
				screen.gameObject.SendMessage("OnDrag", move, SendMessageOptions.DontRequireReceiver);
			Host.Frame();
			Input.SetTouches(Finger(0, centre - half - move, Vector2.zero, TouchPhase.Ended), Finger(1, centre + half + move, Vector2.zero, TouchPhase.Ended));
			Host.Frame();
		}

		static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
		{
			Touch touch = new Touch();
			touch.fingerId = id;
			touch.position = position;
			touch.deltaPosition = delta;
			touch.phase = phase;
			return touch;
		}

		/// <summary>
		/// The coroutines running now. The engine stand-in keeps them in an internal list, which the
		/// host reads here as Unity's player would know its own.
		/// </summary>
		static HashSet<object> Running()
		{
			HashSet<object> set = new HashSet<object>();
			IEnumerable running = RunningField != null ? RunningField.GetValue(null) as IEnumerable : null;
			if (running != null)
			{
				foreach (object c in running)
					set.Add(c);
			}
			return set;
		}

		/// <summary>
		/// Runs frames until no coroutine started since before is running, at most a second.
		/// </summary>
		static void Settle(HashSet<object> before)
		{
			for (int i = 0; i < FramesPerSecond && !Host.QuitRequested; i++)
			{
				Host.Frame();
				bool busy = false;
				foreach (object c in Running())
				{
					if (!before.Contains(c))
					{
						busy = true;
						break;
					}
				}
				if (!busy)
					return;
			}
		}
	}
}
