// A small replacement for the NGUI library, written for this project from its callers: the root of the UI, and its broadcast.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of the UI. Its scale turns UI units into world units.
/// </summary>
public class UIRoot : CachedComponentBase
{
	/// <summary>
	/// Sends the message with the argument to every active object.
	/// </summary>
	public static void Broadcast(string funcName, object param)
	{
		Object[] behaviours = Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour));
		List<GameObject> targets = new List<GameObject>();
		HashSet<GameObject> seen = new HashSet<GameObject>();
		foreach (Object obj in behaviours)
		{
			MonoBehaviour mb = obj as MonoBehaviour;
			if (mb == null)
				continue;
			GameObject go = mb.gameObject;
			if (go == null || !go.activeInHierarchy || !seen.Add(go))
				continue;
			targets.Add(go);
		}

		foreach (GameObject go in targets)
		{
			// An object destroyed by an earlier receiver is skipped.
			if (go == null)
				continue;
			if (param == null)
				go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			else
				go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
		}
	}
}
