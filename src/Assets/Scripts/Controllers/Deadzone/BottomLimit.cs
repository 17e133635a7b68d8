/*
 * Records its own y as the floor the deadzone camera never goes below.
 */
using UnityEngine;

public class BottomLimit : MonoBehaviour {
	[HideInInspector] public float bottom;
	
	// initialization
	void Awake () {
		bottom = transform.position.y;
		DeadzoneCamera.Instance.bottomLimitZone = this;
	}
}
