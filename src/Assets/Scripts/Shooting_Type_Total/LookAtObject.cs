/*
 * Turns this transform about Z toward the player each frame, optionally clamped to an arc of range
 * degrees from startAngle, which isWithinLimit also tests.
 */
using UnityEngine;

public class LookAtObject : MonoBehaviour
{
	Transform lookAtTrans;
	public bool allowRestriction;
	[HideInInspector]
	public float startAngle;

	public Transform trans;
	[HideInInspector]
	public float turnSpeed = 10f;
	[HideInInspector]
	public float range = 360;

	// Use this for initialization
	void Awake ()
	{
		trans = transform;

		lookAtTrans = PlayerController.Instance.trans;
	}
	
	void Update ()
	{
		// Cross-product Z is the sine of the angle to the target, so a target 90° to the left with
		// turnSpeed 10 adds 10° this frame.
		float zRotation = Vector3.Cross(trans.right, (lookAtTrans.position - trans.position).normalized).z * turnSpeed;

		zRotation = trans.localEulerAngles.z + zRotation;
		if (zRotation < 0)
			zRotation += 360;

		if (allowRestriction)
		{
			//startAngle
			if (zRotation < startAngle)
				zRotation += 360;

			if (zRotation > startAngle && zRotation < startAngle + range)
			{

			}
			else//outside
			{
				if (Mathf.Abs(startAngle - trans.localEulerAngles.z) > Mathf.Abs((startAngle + range) - zRotation))
					zRotation = (startAngle + range);
				else
					zRotation = startAngle;
			}
		}

		trans.localEulerAngles = new Vector3(trans.localEulerAngles.x, trans.localEulerAngles.y, zRotation);
	}

	public bool isWithinLimit(Vector2 globalNormDir)
	{
		globalNormDir.Normalize();
		float angleZ = Quaternion.FromToRotation(Vector3.right, globalNormDir).eulerAngles.z;
		if(angleZ < startAngle) angleZ += 360;
		// Bounds are exclusive: with startAngle 0 and range 180, direction (0,1) gives 90 and
		// passes, while exactly 0 fails.
		if (angleZ > startAngle && angleZ < startAngle + range)
			return true;
		
		return false;
	}
}
