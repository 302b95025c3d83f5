using UnityEngine;

/// <summary>
/// Maps the UI's scene units to screen pixels. The UI is laid out for a scene of referenceHeight
/// units at a 1.6 aspect ratio, fitted into the screen: on screens wider than 1.6 the height
/// fits, below it the width does (OrbitControl._GetHeightReverse is the inverse of HeightScale).
/// </summary>
public class ScreenResolution : SingletonBase<ScreenResolution>
{
	public const float ReferenceAspect = 1.6f;

	/// <summary>
	/// The UI root, whose scale turns UI sizes into world sizes (UITextEditor2's gizmo).
	/// </summary>
	public UIRoot rootUI;

	/// <summary>
	/// The scene's reference height in UI units.
	/// </summary>
	public float referenceHeight = 800f;

	private static float _sceneHeight = 800f;

	protected override void OnAwake()
	{
		_sceneHeight = referenceHeight;
	}

	protected override void OnStart()
	{
		_sceneHeight = referenceHeight;
	}

	/// <summary>
	/// The reference scene size in UI units, e.g. 1280 x 800.
	/// </summary>
	public static Vector2 SceneSize
	{
		get
		{
			return new Vector2(_sceneHeight * ReferenceAspect, _sceneHeight);
		}
	}

	public static Vector2 ScreenSize
	{
		get
		{
			return new Vector2(Screen.width, Screen.height);
		}
	}

	/// <summary>
	/// Pixels per scene unit: 1024 x 768 gives 640 / 800 = 0.8.
	/// </summary>
	public static float HeightScale
	{
		get
		{
			if (Screen.width <= 0 || Screen.height <= 0 || _sceneHeight <= 0f)
				return 1f;

			float ratio = (float)Screen.width / Screen.height;
			float effectiveHeight = (ratio >= ReferenceAspect) ? Screen.height : Screen.width / ReferenceAspect;
			return effectiveHeight / _sceneHeight;
		}
	}
}
