using UnityEngine;

/// <summary>
/// Plays the UI's sounds, chosen by index from a clip list, through an AudioSource on the same
/// object.
/// </summary>
public class UIAudioManager : MonoBehaviour
{
	public AudioClip[] clips;

	private static UIAudioManager _instance;
	private AudioSource _source;

	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	/// <summary>
	/// Nothing happens without a manager in the scene, or for an index without a clip.
	/// </summary>
	public static void PlaySound(int index)
	{
		if (_instance == null)
			_instance = FindObjectOfType(typeof(UIAudioManager)) as UIAudioManager;
		if (_instance == null)
			return;

		_instance.Play(index);
	}

	private void Play(int index)
	{
		if (clips == null || index < 0 || index >= clips.Length || clips[index] == null)
			return;

		if (_source == null)
			_source = GetComponent<AudioSource>();
		if (_source == null)
			_source = gameObject.AddComponent<AudioSource>();
		_source.PlayOneShot(clips[index]);
	}
}
