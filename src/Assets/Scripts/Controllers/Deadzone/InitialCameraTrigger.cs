/*
 * Applies its limits and view mode at load, before any collider enters.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class InitialCameraTrigger: CameraTrigger {
	protected override void init(){
		DeadzoneCamera.Instance.triggerPosEnter (this);
	}
}
