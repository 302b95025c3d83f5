/*
 * Pairs a string key with an owner GameObject hidden from the inspector.
 */
using UnityEngine;

public class Hole : CachedComponentBase
{
	public string key;
	
	[HideInInspector]
	public GameObject owner;
}
