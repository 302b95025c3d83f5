using UnityEngine;

/// <summary>
/// Caches the component's transform and GameObject on first use. It declares no Awake of its own,
/// so the subclasses' private Awake methods need no base call.
/// </summary>
public class CachedComponentBase : MonoBehaviour
{
	private Transform _cachedTransform;
	private GameObject _cachedGameObject;

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null)
				_cachedTransform = transform;
			return _cachedTransform;
		}
	}

	public GameObject CachedGameObject
	{
		get
		{
			if (_cachedGameObject == null)
				_cachedGameObject = gameObject;
			return _cachedGameObject;
		}
	}
}
