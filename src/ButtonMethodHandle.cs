using UnityEngine;

/// <summary>
/// The shared default target and method name for GUIButtonControllers that leave theirs unset.
/// </summary>
public class ButtonMethodHandle : SingletonBase<ButtonMethodHandle>
{
	public GameObject _targetObject;
	public string _methodName;
}
