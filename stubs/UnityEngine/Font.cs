// A stand-in for the Unity engine, written for this project: fonts (a name only).
using System;

namespace UnityEngine
{
	/// <summary>A font: only a name; text is measured by GUIStyle, not by the font.</summary>
	public class Font : Object
	{
	}
}
