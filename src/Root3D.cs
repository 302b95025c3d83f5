using UnityEngine;

/// <summary>
/// The scene root that holds the 3D camera and the UI camera.
/// </summary>
public class Root3D : SingletonBase<Root3D>
{
	public Camera camera3D;
	public Camera cameraUI;

	public Transform Camera3DTransform
	{
		get
		{
			return camera3D != null ? camera3D.transform : null;
		}
	}
}
