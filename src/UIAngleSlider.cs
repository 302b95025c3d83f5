using UnityEngine;

/// <summary>
/// A hinge-angle slider: dragging it sideways turns Degree, one degree per pixel, between -180
/// and 180, and shows the angle on the label. Setting Degree from code leaves the label as it is
/// until UpdateLabel is called.
/// </summary>
public class UIAngleSlider : CachedComponentBase
{
	public UILabel label;

	private const float MinDegree = -180f;
	private const float MaxDegree = 180f;
	private const float DegreesPerPixel = 1f;

	[SerializeField]
	private float _degree;

	public float Degree
	{
		get { return _degree; }
		set { _degree = Mathf.Clamp(value, MinDegree, MaxDegree); }
	}

	/// <summary>
	/// Shows the angle in whole degrees, for example "-45".
	/// </summary>
	public void UpdateLabel()
	{
		if (label != null)
			label.text = Mathf.RoundToInt(_degree).ToString();
	}

	void OnDrag(Vector2 delta)
	{
		Degree = _degree + delta.x * DegreesPerPixel;
		UpdateLabel();
	}
}
