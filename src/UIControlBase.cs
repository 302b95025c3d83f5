using UnityEngine;

/// <summary>
/// Base of the UI controls that are drawn outside NGUI. Its Unity messages call the OnAwake,
/// OnStart, OnUpdate and OnLateUpdate hooks. A control is open while it is active and enabled
/// and its window, if it has one, is open.
/// </summary>
public class UIControlBase : CachedComponentBase
{
	[SerializeField]
	private Vector2 _size = new Vector2(200f, 40f);

	private Window _window;

	/// <summary>
	/// The control's size in UI units.
	/// </summary>
	public Vector2 Size
	{
		get { return _size; }
		set { _size = value; }
	}

	/// <summary>
	/// The nearest Window on this object or its parents, or null.
	/// </summary>
	public Window window
	{
		get
		{
			if (_window == null)
			{
				Transform t = CachedTransform;
				while (t != null && _window == null)
				{
					_window = t.GetComponent<Window>();
					t = t.parent;
				}
			}
			return _window;
		}
	}

	public bool IsOpened
	{
		get
		{
			if (!enabled || !CachedGameObject.activeInHierarchy)
				return false;
			return window == null || window.IsOpened;
		}
	}

	void Awake()
	{
		OnAwake();
	}

	void Start()
	{
		OnStart();
	}

	void Update()
	{
		OnUpdate();
	}

	void LateUpdate()
	{
		OnLateUpdate();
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

	protected virtual void OnLateUpdate()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDrawGizmos()
	{
	}
}
