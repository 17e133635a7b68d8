/*
 * A trigger area that pushes its active limits and view mode to the deadzone camera when any
 * collider enters it. When a collider leaves, it clears those same limits.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CameraTrigger : MonoBehaviour {
	
	public CameraLimit leftLimit;
	public CameraLimit rightLimit;
	public CameraLimit topLimit;
	public CameraLimit bottomLimit;
	
	public DeadzoneCamera.ViewMode viewMode;
	public bool forceViewMode;
	
	private BoxCollider2D boxColl;
	
	void Awake(){
		boxColl = GetComponent<BoxCollider2D> ();
		boxColl.isTrigger = true;
		init ();
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		DeadzoneCamera.Instance.triggerPosEnter( this );
	}
	
	void OnTriggerExit2D(Collider2D other){
		DeadzoneCamera.Instance.triggerPosExit( this );
	}
	
	/// <summary>
	/// This hook runs at the end of Awake, so subclasses can act as soon as the trigger loads.
	/// </summary>
	protected virtual void init(){
		
	}
}
