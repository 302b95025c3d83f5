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
		AudioClip m_Clip;
		float m_Volume = 1f;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = value; }
		}

		public bool isPlaying
		{
			get { return false; }
		}

		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
