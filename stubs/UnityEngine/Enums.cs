// A stand-in for the Unity engine, written for this project: small engine enums (messages, hide flags, space).
using System;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}
}
