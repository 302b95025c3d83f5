/*
 * Shared identity fields (key, name, series, author, category) plus an inspector-hidden guid.
 */
using UnityEngine;
public class BaseComponent : CachedComponentBase {
	public string key;
	public string name;
	public string series;
	public string author;
	public string category;
	[HideInInspector]
	public int guid;
}
