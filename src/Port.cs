/*
 * A connector child of a part: its renderer shows the normal or select material according to its
 * BaseObject's selected flag, and is enabled according to its visible flag. Awake applies both
 * once; without a BaseObject neither method changes anything. Pin describes one electrical pin by
 * type and limits.
 */
using UnityEngine;
using System;
[RequireComponent (typeof (MeshRenderer))]
public class Port : CachedComponentBase {
	public string key;
	public string name;
	[SerializeField]
	public Pin[] pins;
	public Mesh mesh;
	public Material normalMaterial;
	public Material selectMaterial;
	public GameObject snapPoint;
	[HideInInspector]
	public GameObject owner;
	void Awake()
	{
		SelectedChanged();
		VisibleChanged();
	}
	void SelectedChanged()
	{
		BaseObject baseObject = GetComponent<BaseObject>();
		if(baseObject == null)
		{
			return;
		}
		if(baseObject.selected)
		{
			this.renderer.sharedMaterial = this.selectMaterial;
		}
		else
		{
			this.renderer.sharedMaterial = this.normalMaterial;
		}
	}
	void VisibleChanged()
	{
		BaseObject baseObject = GetComponent<BaseObject>();
		if(baseObject == null)
		{
			return;
		}
		this.renderer.enabled = baseObject.visible;
	}
}
/// <summary>
/// Defaults are maxVoltage 5, minVoltage 0 and maxCurrent 1.
/// </summary>
[Serializable]
public class Pin
{
	public Pin.Type type;
	public float maxVoltage = 5f;
	public float minVoltage = 0f;
	public float maxCurrent = 1f;
	
	/// <summary>
	/// Values run from VCC as 0 up to NC as 12.
	/// </summary>
	public enum Type : int
	{
		VCC = 0,
		GND,
		ADC,
		IN,
		OUT,
		M_plus,
		M_minus,
		D_plus,
		D_minus,
		DATA,
		RX,
		TX,
		NC
	}
}
