/*
 * Recomputes the assigned laser's obstacle-clipped length on every LateUpdate.
 */
using UnityEngine;

public class LaserIndicatorObject : MonoBehaviour
{
	public Laser laser;
	void LateUpdate()
	{
		laser.updateLengthBasedOnHitObstacle();
	}
}
