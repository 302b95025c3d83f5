/*
 * Maps an integer servo value to rotation about the local z axis, angleRange degrees spread over
 * valueRange steps. Setting GoalValue clamps it, then turns the transform by the difference from
 * the present value; with fixedBody false, the parent is also turned around this servo's axis.
 * Refresh reads the current rotation back into a value.
 */
using UnityEngine;

public class ServoController : CachedComponentBase {
	public float angleRange = 360f;
	public float maxSpeed = 60f;
	public int valueRange = 1024;
	public int centerValue = 512;
	public int minValue = 0;
	public int maxValue = 1023;
	int _goalValue;
	int _presentValue;
	public bool fixedBody = true;
	public int GoalValue {
		get{ return _goalValue;}
		set{ 
			_goalValue = Mathf.Clamp(value, minValue, maxValue);
			// With the defaults, going from 512 to 768 gives 256 × 360 / 1024 = 90, applied as a
			// −90 degree turn.
			float angle = (_goalValue - _presentValue) * angleRange / valueRange;
			this.CachedTransform.Rotate(0f, 0f, -angle, Space.Self);
			if(!fixedBody) this.CachedTransform.parent.RotateAround(this.CachedTransform.position, this.CachedTransform.forward, angle);
			_presentValue = _goalValue;
		}
	}
	public int PresentValue {
		get {return _presentValue;}
	}
	/// <summary>
	/// Sets present and goal to the same value, so the next GoalValue turns relative to the current
	/// pose.
	/// </summary>
	public void Refresh()
	{
		// localEulerAngles.z is 0 to 360; above 180 it is a turn the other way, so 270 reads as
		// -90.
		float z = this.CachedTransform.localEulerAngles.z;
		if(z > 180f) z -= 360f;
		float value = -z * valueRange / angleRange;
		// m keeps the sign of value, so rounding is to the nearest step with halves away from
		// zero: 2.6 gives 3, −2.6 gives −3, and −2.5 gives −3.
		float m = value % 1;
		if(m > -0.5f && m < 0.5f)
		{
			value -= m;
		}
		else if(m >= 0.5f)
		{
			value += 1f - m;
		}	
		else
		{
			value -= 1f + m;
		}
		// A z of 270 reads as −90, giving value 256, so the present value becomes 512 + 256 = 768.
		_presentValue = centerValue + (int)(value);
		_goalValue = _presentValue;
	}
}
