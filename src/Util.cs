using UnityEngine;

/// <summary>
/// Angle and tween-duration helpers for the card animations; speeds are units or degrees per second.
/// </summary>
public class Util
{
	/// <summary>
	/// Maps any angle into -180..180, e.g. 350 to -10.
	/// </summary>
	public static float ClampAngle(float angle)
	{
		angle = angle % 360f;
		if (angle > 180f)
		{
			angle -= 360f;
		}
		else if (angle < -180f)
		{
			angle += 360f;
		}
		return angle;
	}

	public static float GetMovementTime(float speed, Vector3 from, Vector3 to)
	{
		return Vector3.Distance(from, to) / speed;
	}

	public static float GetRotateTime(float speed, float fromAngle, float toAngle)
	{
		return Mathf.Abs(ClampAngle(toAngle - fromAngle)) / speed;
	}
}
