/*
 * Moves an orthographic camera in LateUpdate so the player stays inside a deadzone rectangle,
 * measured as an offset from the camera's position. Each frame, updatePosition pushes the target
 * only as far as the player has left the deadzone. It then clamps that target to the active limits
 * and to the BottomLimit floor, and eases toward it with SmoothDamp. CameraTrigger areas set or
 * clear the limits and switch the view mode, which selects one of five preset deadzone rectangles.
 * The triggers and BottomLimit reach the camera through Instance, and updatePosition needs
 * bottomLimitZone to be registered.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DeadzoneCamera : MonoBehaviour {
	public PlayerController target;

	public Rect deadzone;
	public Vector3 smoothPos;
	
	[Header("Limits")]
	public CameraLimit leftLimit;
	public CameraLimit rightLimit;
	public CameraLimit topLimit;
	public CameraLimit bottomLimit;
	
	public Camera cam;
	protected Vector3 _currentVelocity;
	public BottomLimit bottomLimitZone;
	bool fastTransitionTriggered;

	public static DeadzoneCamera Instance;

	public float cameraSpeed = .1f, cameraMaxSpeed = 5f;

	Vector3 current;
	const float VISIBLE_CAMERA_WIDTH = 56.25f;
	void Awake(){
		Instance = this;
		cam = GetComponent<Camera> ();
		// On screens narrower than about 9:16, the size is recomputed so the visible width stays
		// 56.25 units; for example, aspect 0.5 gives size 56.25/0.5/2 = 56.25, and the width is 2
		// × 56.25 × 0.5.
		if( (float)Screen.width / (float)Screen.height  < 0.56f ){
			cam.orthographicSize = VISIBLE_CAMERA_WIDTH / ( (float)Screen.width / (float)Screen.height ) / 2f;
		}

		// Left-handed mode negates the z offset and turns the camera 180° about y, so the scene is
		// seen from behind and left and right swap.
		if( SettingsWindow.IsLeftHanded() ){
			cam.transform.localPosition = new Vector3( cam.transform.localPosition.x, cam.transform.localPosition.y, -cam.transform.localPosition.z);
			cam.transform.localEulerAngles = new Vector3( 0f, 180f, 0f);
		}
	}
	
	public void Start(){
		target = PlayerController.Instance;
	
		smoothPos = transform.position;
		smoothPos.z = transform.position.z;
		_currentVelocity = Vector3.zero;
		if( !cam.orthographic ){
			Debug.LogError ("deadzone script require an orthographic camera!");
			Destroy(this);
		}

		setViewMode (viewMode);

		// If the player starts below the deadzone, the camera snaps so that it sits 1 unit below
		// the player.
		if( viewMode == ViewMode.Normal ){
			if( target.trans.position.y - transform.position.y < deadzone.yMin ){
				transform.position = new Vector3( transform.position.x, target.trans.position.y - 1f, transform.position.z );
			}
		}
	}
	
	public void updatePosition(){
		if( PlayerController.IsDead || PlayerController.EndPointReached ) return;
		current = transform.position;

		float dx = target.trans.position.x - transform.position.x;
		float dy = target.trans.position.y - transform.position.y;

		// After a view mode change, the camera holds still while the player is outside the new
		// deadzone on a side with no active limit and is above the floor. The flag clears once
		// neither condition holds.
		if( viewModeChanged ){
			if( (!leftLimit.isActive && dx < deadzone.xMin) || (!rightLimit.isActive && dx > deadzone.xMax) || (!bottomLimit.isActive && dy < deadzone.yMin) || (!topLimit.isActive && dy > deadzone.yMax) ){
				if( target.trans.position.y > bottomLimitZone.bottom )
					return;
			}
			viewModeChanged = false;
		}

		smoothPos = current;
		// Only the overshoot is added: with xMax 2 and dx 5, the target moves right by 3, which
		// leaves the player on the deadzone edge.
		if (dx < deadzone.xMin) {
			smoothPos.x += dx - deadzone.xMin;
		} else if (dx > deadzone.xMax) {
			smoothPos.x += dx - deadzone.xMax;
		}
		if (dy < deadzone.yMin) {
			smoothPos.y += dy - deadzone.yMin;
		} else if (dy > deadzone.yMax) {
			smoothPos.y += dy - deadzone.yMax;
		}
		
		// limits
		if (leftLimit.isActive && smoothPos.x < leftLimit.value) {
			smoothPos.x = leftLimit.value;
		} else if (rightLimit.isActive && smoothPos.x > rightLimit.value) {
			smoothPos.x = rightLimit.value;
		}
		
		if (bottomLimit.isActive && smoothPos.y < bottomLimit.value) {
			smoothPos.y = bottomLimit.value;
		} else if (topLimit.isActive && smoothPos.y > topLimit.value) {
			smoothPos.y = topLimit.value;
		}
		
		// bottom fix
		if( smoothPos.y < bottomLimitZone.bottom ){
			smoothPos.y = bottomLimitZone.bottom;
			if( cam.WorldToViewportPoint( target.trans.position ).y < 0f ){
				PlayerController.Instance.die( null );
			}
		}

		// velocity
		if( fastTransitionTriggered ){
			if( (current - smoothPos).sqrMagnitude < 0.5f ){
				fastTransitionTriggered = false;
			}
		}else{
			current.x = smoothPos.x;
			current.y = smoothPos.y;
		}

		// Maximum speed doubles when the camera moves left, that is, when its current x is greater
		// than the target x.
		transform.position = Vector3.SmoothDamp( current, smoothPos, ref _currentVelocity, cameraSpeed, ( current.x - smoothPos.x > 0 ) ? cameraMaxSpeed * 2 : cameraMaxSpeed );
	}

	// triggers
	public void triggerPosEnter(CameraTrigger ct){
		fastTransitionTriggered = true;
		if (ct.leftLimit.isActive) {
			leftLimit.isActive = true;
			leftLimit.value = ct.leftLimit.value;
		}
		if (ct.rightLimit.isActive) {
			rightLimit.isActive = true;
			rightLimit.value = ct.rightLimit.value;
		}
		if (ct.topLimit.isActive) {
			topLimit.isActive = true;
			topLimit.value = ct.topLimit.value;
		}
		if (ct.bottomLimit.isActive) {
			bottomLimit.isActive = true;
			bottomLimit.value = ct.bottomLimit.value;
		}
		setViewMode( ct.viewMode, ct.forceViewMode );
	}
	
	/// <summary>
	/// Clears each limit the trigger marks active, regardless of which trigger set it, and leaves
	/// the view mode unchanged.
	/// </summary>
	public void triggerPosExit(CameraTrigger ct){
		fastTransitionTriggered = true;
		if (ct.leftLimit.isActive) {
			leftLimit.isActive = false;
			leftLimit.value = 0f;
		}
		if (ct.rightLimit.isActive) {
			rightLimit.isActive = false;
			rightLimit.value = 0f;
		}
		if (ct.topLimit.isActive) {
			topLimit.isActive = false;
			topLimit.value = 0f;
		}
		if (ct.bottomLimit.isActive) {
			bottomLimit.isActive = false;
			bottomLimit.value = 0f;
		}
	}
	
	public void FixedUpdate(){
		
	}
	
	public void LateUpdate(){
		updatePosition ();
	}

	// ViewModes
	public enum ViewMode{ Normal, Down, Up, Middle , HalfVertical};
	[Header("View Mode")]
	public ViewMode viewMode;
	public Rect normalDeadZone;
	public Rect downDeadZone;
	public Rect upDeadZone;
	public Rect middleDeadZone;
	public Rect halfVerticalZone;

	bool viewModeChanged;

	/// <summary>
	/// Passing force skips the hold after a mode change, so the camera follows the new deadzone at
	/// once.
	/// </summary>
	public void setViewMode( ViewMode v, bool force = false ){
		if( viewMode != v && !force){
			viewModeChanged = true;
		}
		viewMode = v;
		// Deadzone
		if( viewMode == ViewMode.Normal ){
			deadzone = normalDeadZone;
		}else if( viewMode == ViewMode.Down )
			deadzone = downDeadZone;
		else if( viewMode == ViewMode.Up )
			deadzone = upDeadZone;		
		else if( viewMode == ViewMode.Middle )
			deadzone = middleDeadZone;
		else if( viewMode == ViewMode.HalfVertical )
			deadzone = halfVerticalZone;
	}
}
