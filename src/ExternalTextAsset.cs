/*
 * Holds one language file's name, raw bytes and text.
 */
using UnityEngine;

public class ExternalTextAsset
{
	public string name;
	public byte[] bytes;	
	public string text;
}
