// A stand-in for the Unity engine, written for this project: audio (inert, nothing is heard).
using System;

namespace UnityEngine
{
	/// <summary>A sound: only a name.</summary>
	public class AudioClip : Object
	{
	}

	/// <summary>A sound source. Playing is inert: nothing is heard and nothing stays playing.</summary>
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
