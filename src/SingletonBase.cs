using UnityEngine;

/// <summary>
/// One scene instance of T, found on first access, so it can be reached during another object's
/// Awake. OnAwake runs once, from Awake or from the first access, whichever comes first.
/// </summary>
public class SingletonBase<T> : CachedComponentBase where T : SingletonBase<T>
{
	private static T _instance;
	private bool _initialized;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if (_instance != null)
					_instance.OnInitialize();
			}
			return _instance;
		}
	}

	public void OnInitialize()
	{
		if (_initialized)
			return;
		_initialized = true;
		OnAwake();
	}

	void Awake()
	{
		if (_instance == null)
			_instance = (T)this;
		OnInitialize();
	}

	void Start()
	{
		OnStart();
	}

	void Update()
	{
		OnUpdate();
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void OnApplicationQuit()
	{
	}
}
