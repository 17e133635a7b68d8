/*
 * Drives a 2D player body: each physics step applies a queued or input-driven jump, keeps or ends
 * wall hugging, tries a wall jump, reads touch input for sideways wall checks and direction
 * changes, then sets horizontal velocity. Collision callbacks decide grounding with two downward
 * raycasts, start or schedule the end of wall hugging, and trigger death or level completion.
 * LateUpdate carries the body along with a moving platform or hugged wall, while Update eases the
 * trail length and toggles max-speed smoke. State is shared through instance fields and the static
 * IsDead, EndPointReached and Instance, with InputController supplying input and EventListeners
 * receiving notifications.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayerController : MonoBehaviour
{

	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public Rigidbody2D rigid;
	[HideInInspector]
	public SpriteRenderer spRend;
	[HideInInspector]
	public TrailRenderer trail;
	Transform trailRoot;
	/// <summary>
	/// Value that updateTrailTime eases trail.time toward; it is set to TRAIL_MIN_TIME on landing
	/// and to TRAIL_MAX_TIME on a jump or on leaving the ground.
	/// </summary>
	float targetTrailTime;
	public const float TRAIL_MIN_TIME = 2;
	public const float TRAIL_MAX_TIME = 3;
	/// <summary>
	/// Local x of the trail root; move() puts it on the side opposite the motion, at -0.841 when
	/// moving right and +0.841 when moving left.
	/// </summary>
	public const float TRAIL_ROOT_POS = 0.841f;
	public Transform faceTrans;
	[HideInInspector]
	public Animator anim;


	[Header ("Physics Material")]
	public PhysicsMaterial2D physMatNormal;
	public PhysicsMaterial2D physMatWallHug;
	[HideInInspector]
	public BoxCollider2D boxColl;
	/// <summary>
	/// Shared raycast result, overwritten by every cast in checkIsGrounded and processInput.
	/// </summary>
	RaycastHit2D hit2d;

	public bool isGrounded;
	/// <summary>
	/// Recomputed before each cast in checkIsGrounded and processInput, so the inspector value only
	/// lasts until the first cast.
	/// </summary>
	public float groundCheckRaycastLength = 0.3f;
	public float skinWidth = 0.1f;
	Vector2 groundCheckPos;

	public bool hasJumped;
	public LayerMask standableLayer;

	/// <summary>
	/// Minimum seconds between jumps; reset sets lastJumpedAt to the current time, so no jump is
	/// possible for 0.2 s after a reset.
	/// </summary>
	public const float JUMP_INTERVAL = 0.2f;
	float lastJumpedAt;

	[Header ("Movement")]
	public float accelertaion = 1000.0f;
	public float maxXSpeed = 30.0f;
	public float increaseRunSpeedAfterSeconds = 0.5f;
	/// <summary>
	/// Time of the last startMaxSpeedStartCounter call; move() turns on max speed once
	/// increaseRunSpeedAfterSeconds pass with full grounded input.
	/// </summary>
	float fullSpeedRunStartedAt;
	public bool maxSpeedReached;
	public float speedForReachingMaxSpeed = 10.0f;
	public float maxDownwardSpeed = -40.0f;
	public ParticleSystem maxSpeedSmoke;
	ParticleSystem.EmissionModule maxSpeedSmokeEmission;
	public ParticleSystem maxSpeedIndicator;
	bool maxSpeedDisabled;

	[Header ("Jump")]
	public float jumpSpeed = 30.0f;
	/// <summary>
	/// Nonzero value queued by jumpOnNextFixedUpdate; FixedUpdate consumes it once and clears it to
	/// 0.
	/// </summary>
	float nextFixedUpdateJumpSpeed;

	[Header ("Wall Jump")]
	public float wallJumpSpeed = 25.0f;

	/// <summary>
	/// Set in LateUpdate when the touch ends after a jump; move() then cuts a slow upward velocity
	/// to zero, giving a shorter jump.
	/// </summary>
	bool hasLiftedFingerAfterJumping;
	/// <summary>
	/// Example: a release while rising at 12 zeroes y at once; a release while rising at 25 lets
	/// the rise go on until y falls below 18, then zeroes it.
	/// </summary>
	const float MIN_JUMP_FALL_VELOCITY = 18f;

	public bool isHuggingWall;
	Bounds huggingWallBounds;
	public enum Direction
	{
		Up,
		Down,
		Left,
		Right}

	;
	public Direction wallDirection;
	/// <summary>
	/// Read through hasJumpedFromWall(); cleared on landing and when a new hug starts.
	/// </summary>
	bool _hasJumpedFromWall;
	float lastWallJumpedAt;
	/// <summary>
	/// Seconds after a wall jump during which processInput may redirect the jump once.
	/// </summary>
	const float MOVEMENT_SPEED_MAX_FOR_WALL_JUMP_TIME = 0.5f;
	const float Y_VELOCITY_FOR_WALL_CLIMB = 20f;
	/// <summary>
	/// Seconds that gravityScale stays 0 after hugging a new wall, before the Invoke of
	/// resetGravityScale restores it.
	/// </summary>
	const float GRAVITY_STOP_TIME_FOR_WALL_HUGGING = 0.5f;
	Direction wallJumpedFrom;
	bool changedDirectionAfterWallJump;

	public const float SLIDE_DOWN_SPEED_WHILE_HUGGING = -0.5f;
	[HideInInspector]
	public Collider2D huggedCollider;
	float startedHuggingAt;
	/// <summary>
	/// Set by the sideways raycasts in processInput; while set, an input away from the wall within
	/// TIME_TO_IGNORE_WALL_JUMP_AFTER_FALLING_HUG ends the hug instead of wall jumping.
	/// </summary>
	bool huggedWhileFalling;
	const float TIME_TO_IGNORE_WALL_JUMP_AFTER_FALLING_HUG = 0.1f;
	/// <summary>
	/// When a hug starts on this same object, startedWallHugging skips the gravity stop, spark and
	/// sound; it is cleared on landing, jumping and wall jumping.
	/// </summary>
	GameObject lastHuggedObject;

	public const float HEIGHT_VARIATION = 0.5f;
	public const float MAX_Y_VELOCITY_FOR_HEIGT_VARIATION = 20f;

	/// <summary>
	/// Platform tracking: the last position and bounds max of the body stood on, compared each
	/// LateUpdate to find how far it moved.
	/// </summary>
	Rigidbody2D standingOnRigid;
	Collider2D standingOnColl;
	Vector3 standingOnLastPos;
	Vector3 standingOnLastMaxBounds;
	Vector3 standingOnLastPosOffset;

	public static bool EndPointReached = false;

	Vector3 initialPos;
	[HideInInspector]
	public bool isActive;
	/// <summary>
	/// Time until which move() zeroes horizontal velocity while airborne; landing clears it.
	/// </summary>
	float inActiveFor;
	const float INACTIVE_FOR_SWIPING_UP = 0.7f;

	public static bool IsDead;
	/// <summary>
	/// Set in die and read by TimePassedAfterDeath.
	/// </summary>
	static float DeadAt;

	[Header ("Particles")]
	public ParticleSystem destroyedParticle;
	PoolableObject fallParticle;
	PoolableObject sparkParticle;
	public ParticleSystem teleportOutParticle;

	public const string SHOW_FACE = "show_face";



	/// <summary>
	/// Caches components and sets the static Instance; needs a TrailRenderer child with a parent
	/// transform, an assigned maxSpeedSmoke and an existing LevelSpecifics.Instance.
	/// </summary>
	void Awake ()
	{
		Instance = this;

		// cache
		rigid = GetComponent<Rigidbody2D> ();
		boxColl = GetComponent<BoxCollider2D> ();
		spRend = GetComponent<SpriteRenderer> ();
		anim = GetComponent<Animator> ();
		trail = GetComponentInChildren<TrailRenderer> ();
		// The trail's parent is the transform that move() shifts to flip the trail side.
		trailRoot = trail.transform.parent;
		trail.sortingLayerID = spRend.sortingLayerID;

		maxSpeedSmokeEmission = maxSpeedSmoke.emission;

		trans = gameObject.transform;

		initialPos = trans.position;
		maxSpeedDisabled = LevelSpecifics.Instance.maxSpeedDisabled;
	}

	/// <summary>
	/// Puts the player back at its start position, hidden and inactive, then schedules
	/// setAsVisible; setAsVisible in turn schedules activation 0.6 s later.
	/// </summary>
	public void reset ()
	{
		IsDead = false;
		EndPointReached = false;
		gameObject.SetActive (false);

		isGrounded = false;
		lastJumpedAt = Time.time;

		isHuggingWall = false;

		trans.position = initialPos;
		rigid.velocity = Vector2.zero;

		setAsDeactivated ();

		spRend.enabled = false;
		trail.enabled = false;

		faceTrans.gameObject.SetActive (false);

		// Delay is 0 on a restarted level, otherwise 1 s with the holding pose or 1.3 s without;
		// e.g. a first load without it becomes visible at 1.3 s and active at 1.9 s.
		Invoke ("setAsVisible", LevelController.IsRestartedLevel ? 0f : (LevelSpecifics.Instance.showMobileHoldingPose ? 1f : 1.3f));
	}

	void setAsVisible ()
	{
		gameObject.SetActive (true);

		Invoke ("setAsActivated", 0.6f);
	}

	void setAsActivated ()
	{
		setPlayerActive ();
	}

	void setAsDeactivated ()
	{
		setPlayerActive (false);
	}

	/// <summary>
	/// Sprite, trail and collider follow the same flag; the face is shown only when the SHOW_FACE
	/// preference is 1 and val is true.
	/// </summary>
	void setPlayerActive (bool val = true)
	{
		isActive = val;
		spRend.enabled = val;
		trail.enabled = val;
		boxColl.enabled = val;
		faceTrans.gameObject.SetActive (PlayerPrefs.GetInt (SHOW_FACE, 0) == 1 ? val : false);

		EventListeners.PlayerActiveStateChanged (val);
	}


	void Update ()
	{
		changeScaleBasedOnVelocity ();

		updateTrailTime ();
	}

	/// <summary>
	/// Runs after Update, so platform carrying uses the positions that physics produced for this
	/// frame.
	/// </summary>
	void LateUpdate ()
	{
		updatePosBasedOnMovingPlatform ();

		if (!InputController.IsTouching && hasJumped && !hasLiftedFingerAfterJumping) {
			hasLiftedFingerAfterJumping = true;
		}
	}

	/// <summary>
	/// Order matters: jump before hugging and wall jump, processInput before move, since move
	/// builds on the velocity the earlier steps set; when inactive, velocity and input are zeroed
	/// first so the later steps see no input.
	/// </summary>
	void FixedUpdate ()
	{
		if (!isActive) {
			rigid.velocity = Vector2.zero;
			InputController.InputValue = Vector2.zero;
		}

		if (nextFixedUpdateJumpSpeed != 0f) {
			jump (nextFixedUpdateJumpSpeed);
			nextFixedUpdateJumpSpeed = 0f;
		} else {
			jump ();
		}
		wallHugging ();
		wallJump ();
		processInput ();
		move ();
	}

	/// <summary>
	/// Moves the player by the displacement of what it stands on or hugs, applied to both the
	/// rigidbody and the transform so they stay in step.
	/// </summary>
	void updatePosBasedOnMovingPlatform ()
	{
		if (isGrounded) {
			if (standingOnRigid != null) {
				if (standingOnLastMaxBounds != standingOnColl.bounds.max || standingOnRigid.transform.position != standingOnLastPos) {
					standingOnLastPosOffset = standingOnRigid.transform.position - standingOnLastPos;

					// A body whose transform did not move but whose collider bounds max changed
					// still carries the player by the bounds change.
					if (standingOnLastPosOffset == Vector3.zero) {
						standingOnLastPosOffset = standingOnColl.bounds.max - standingOnLastMaxBounds;
					}

					// Removes any gap between the transform and rigidbody positions so that gap is
					// not added twice.
					standingOnLastPosOffset -= trans.position - (Vector3)rigid.position;

					if (InputController.InputValue.x != 0f) {
						// When input points against the platform motion, e.g. right while it moves
						// left, the body's own velocity times deltaTime is added to the offset.
						if (InputController.InputValue.x > 0f && standingOnLastPosOffset.x < 0f || InputController.InputValue.x < 0f && standingOnLastPosOffset.x > 0f) {
							standingOnLastPosOffset += (Vector3)rigid.velocity * Time.deltaTime;
						}
					}


					rigid.position = rigid.position + (Vector2)standingOnLastPosOffset;
					trans.position += standingOnLastPosOffset;

					standingOnLastPos = standingOnRigid.transform.position;
					standingOnLastMaxBounds = standingOnColl.bounds.max;
				}
			}
		} else if (isHuggingWall) {
			// Only the wall's x shift is applied (y is zeroed), so a wall moving vertically does
			// not lift or drop the player.
			if (huggingWallBounds.center != huggedCollider.bounds.center) {
				standingOnLastPosOffset = huggedCollider.bounds.center - huggingWallBounds.center;
				standingOnLastPosOffset.y = 0f;
				rigid.position = rigid.position + (Vector2)standingOnLastPosOffset;
				trans.position += standingOnLastPosOffset;
				huggingWallBounds = huggedCollider.bounds;
			}
		}
	}

	/// <summary>
	/// Upward speed above 0.1 while grounded ends grounding at once; otherwise two downward rays
	/// are cast from the top corners of the box.
	/// </summary>
	void checkIsGrounded ()
	{
		if (!isActive)
			return;

		if (rigid.velocity.y > 0.1f && isGrounded) {
			isGrounded = false;
		} else {

			groundCheckPos = new Vector2 (boxColl.bounds.center.x - boxColl.bounds.extents.x, boxColl.bounds.center.y + boxColl.bounds.extents.y);
			// Starts at the top and reaches 0.3 minus skinWidth below the bottom; e.g. extents.y
			// 0.5 and skinWidth 0.1 give length 1.2, ending 0.2 below the box.
			groundCheckRaycastLength = boxColl.bounds.extents.y * 2f - skinWidth + 0.3f;
			hit2d = Physics2D.Raycast (groundCheckPos, Vector2.down, groundCheckRaycastLength, standableLayer);
			if (hit2d.collider == null) {
				groundCheckPos.x += boxColl.bounds.extents.x * 2f;
				hit2d = Physics2D.Raycast (groundCheckPos, Vector2.down, groundCheckRaycastLength, standableLayer);
			}

			if (!isGrounded && hit2d.collider != null) {
				// A hit only counts as ground when the collider's top is below the player's
				// center, so a tall side wall struck by the ray does not ground the player.
				if (hit2d.collider.bounds.max.y < boxColl.bounds.center.y) {
					hasLanded (hit2d);
				}
			}

			if (isGrounded && hit2d.collider == null) {
				isGrounded = false;
				targetTrailTime = TRAIL_MAX_TIME;
			}
		}
	}

	/// <summary>
	/// Ends any hug, records a moving platform when the hit has a rigidbody, resets jump flags, and
	/// adjusts input origin or the max-speed timer depending on horizontal speed.
	/// </summary>
	void hasLanded (RaycastHit2D hit2d)
	{
		stoppedWallHugging ();

		isGrounded = true;

		if (hit2d.rigidbody != null) {
			standingOnRigid = hit2d.rigidbody;
			standingOnLastPos = standingOnRigid.transform.position;
			standingOnColl = hit2d.collider;
			standingOnLastMaxBounds = standingOnColl.bounds.max;
		} else {
			standingOnRigid = null;
		}

		// Checked before the next step zeroes vertical velocity, so spark, puff and haptics only
		// play when the player arrived moving vertically.
		if (Mathf.Abs (rigid.velocity.y) > 0f) {
			playSparkParticle (new Vector2 (trans.position.x, boxColl.bounds.min.y), Direction.Up);
			playSmokePuffParticleUnderneath ();
			HapticVibration.TriggerSelection ();
		}
		rigid.velocity = new Vector2 (rigid.velocity.x, 0f);
		hasJumped = false;
		_hasJumpedFromWall = false;
		MasterAudio.PlaySoundAndForget ("Land");
		lastHuggedObject = null;
		targetTrailTime = TRAIL_MIN_TIME;
		hasLiftedFingerAfterJumping = false;

		// At or above max speed with input, the input origin is shifted to the side opposite the
		// motion; below it, the max-speed run timer restarts.
		if (Mathf.Abs (rigid.velocity.x) >= maxXSpeed) {
			if (InputController.InputValue.x != 0f) {
				if (InputController.InputValue.x > 0f) {
					InputController.SetOriginToLeft ();
				} else {
					InputController.SetOriginToRight ();
				}
			}
		} else {
			startMaxSpeedStartCounter ();
		}
	}

	/// <summary>
	/// A zero force queues nothing, because FixedUpdate treats 0 as no queued jump.
	/// </summary>
	public void jumpOnNextFixedUpdate(float force)
	{
		nextFixedUpdateJumpSpeed = force;
	}

	/// <summary>
	/// A forced jump sets isGrounded so it works in the air, but it still needs JUMP_INTERVAL since
	/// the last jump; it leaves hasJumped false, so no PlayerJumped event and no early-release cut.
	/// </summary>
	void jump (float force = 0.0f)
	{
		if (force != 0f) {
			isGrounded = true;
		}

		if (InputController.InputValue.y > 0.0f || force != 0f) {
			if (isGrounded && Time.time > lastJumpedAt + JUMP_INTERVAL) {
				isGrounded = false;

				// Above 30% of maxXSpeed (9 with the default 30) the input origin is shifted
				// behind the motion.
				if (Mathf.Abs (rigid.velocity.x) > maxXSpeed * 0.3f) {
					if (InputController.InputValue.x > 0f) {
						InputController.SetOriginToLeft ();
					} else {
						InputController.SetOriginToRight ();
					}
				}

				// With maxXSpeed 30 and input.x 1, x becomes 31 after max speed was reached,
				// otherwise 15; y is jumpSpeed or the forced value.
				rigid.velocity = new Vector2 (maxSpeedReached ? (maxXSpeed + 1f) * InputController.InputValue.x : maxXSpeed / 2f * InputController.InputValue.x, force == 0f ? jumpSpeed : force);

				if (force == 0f) {
					hasJumped = true;
					EventListeners.PlayerJumped ();
				} else {
					hasJumped = false;
				}

				lastJumpedAt = Time.time;
				lastHuggedObject = null;

				MasterAudio.PlaySoundAndForget ("Jump");

				playSmokePuffParticleUnderneath ();
				HapticVibration.TriggerSelection ();

				targetTrailTime = TRAIL_MAX_TIME;

				hasLiftedFingerAfterJumping = false;
			}
		}
	}

	/// <summary>
	/// Stops the body, swaps to the wall-hug material and records the wall bounds for
	/// updatePosBasedOnMovingPlatform; gravity stop, wall side, spark and sound only happen for a
	/// new hug on a different object.
	/// </summary>
	void startedWallHugging (Collision2D coll)
	{
		if (!isActive)
			return;

		hasJumped = false;
		_hasJumpedFromWall = false;
		startedHuggingAt = Time.time;
		huggedCollider = coll.collider;
		boxColl.sharedMaterial = physMatWallHug;
		changedDirectionAfterWallJump = true;
		hasLiftedFingerAfterJumping = false;
		huggingWallBounds = huggedCollider.bounds;

		rigid.velocity = Vector2.zero;

		if (!isHuggingWall) {
			if (lastHuggedObject == null || lastHuggedObject != huggedCollider.gameObject) {
				rigid.gravityScale = 0;
				if (IsInvoking ("resetGravityScale"))
					CancelInvoke ("resetGravityScale");
				Invoke ("resetGravityScale", GRAVITY_STOP_TIME_FOR_WALL_HUGGING);

				// A contact point right of the player's position means the wall is on the Right;
				// the spark faces away from it.
				wallDirection = coll.contacts [0].point.x > trans.position.x ? Direction.Right : Direction.Left;
				playSparkParticle (coll.contacts [0].point, wallDirection == Direction.Right ? Direction.Left : Direction.Right);

				MasterAudio.PlaySoundAndForget ("Wall Touch");
			}
		}

		lastHuggedObject = huggedCollider.gameObject;
		isHuggingWall = true;
		EventListeners.StartedHuggingWall (huggedCollider);
	}

	/// <summary>
	/// Keeps the released wall in lastHuggedObject, restores the normal material and sets gravity
	/// back to 1 right away.
	/// </summary>
	void stoppedWallHugging ()
	{
		isHuggingWall = false;

		if (huggedCollider != null) {
			lastHuggedObject = huggedCollider.gameObject;
		}
		huggedWhileFalling = false;
		huggedCollider = null;
		boxColl.sharedMaterial = physMatNormal;
		resetGravityScale ();
	}

	/// <summary>
	/// Ends the hug when the wall collider is disabled or the touch ends; otherwise holds y at the
	/// slide speed once gravity is back, or at 0 during the gravity stop.
	/// </summary>
	void wallHugging ()
	{
		if (!isHuggingWall)
			return;

		if (isHuggingWall && !huggedCollider.enabled) {
			stoppedWallHugging ();
			return;
		}

		if (InputController.IsTouching) {
			rigid.velocity = new Vector2 (rigid.velocity.x, rigid.gravityScale == 1f ? SLIDE_DOWN_SPEED_WHILE_HUGGING : 0f);
		} else {
			stoppedWallHugging ();
		}
	}

	void resetGravityScale ()
	{
		rigid.gravityScale = 1;
	}

	/// <summary>
	/// Input pointing away from the wall launches at (±wallJumpSpeed/3, wallJumpSpeed), e.g.
	/// (±8.33, 25) with the default 25; the side test uses the wall's transform x, not its bounds.
	/// </summary>
	void wallJump ()
	{
		if (!isHuggingWall || huggedCollider == null || !huggedCollider.enabled)
			return;

		bool jumpCondition = false;

		if (huggedCollider.transform.position.x > trans.position.x) {
			if (InputController.InputValue.x < 0f) {
				if (huggedWhileFalling && Time.time < startedHuggingAt + TIME_TO_IGNORE_WALL_JUMP_AFTER_FALLING_HUG) {
					stoppedWallHugging ();
					return;
				}
				rigid.velocity = new Vector2 (-wallJumpSpeed / 3f, wallJumpSpeed);
				jumpCondition = true;
			}
		} else if (huggedCollider.transform.position.x < trans.position.x && InputController.InputValue.x > 0f) {
			if (huggedWhileFalling && Time.time < startedHuggingAt + TIME_TO_IGNORE_WALL_JUMP_AFTER_FALLING_HUG) {
				stoppedWallHugging ();
				return;
			}
			rigid.velocity = new Vector2 (wallJumpSpeed / 3f, wallJumpSpeed);
			jumpCondition = true;
		}

		if (jumpCondition) {
			hasJumped = true;
			_hasJumpedFromWall = true;
			isGrounded = false;
			lastJumpedAt = Time.time;
			lastWallJumpedAt = Time.time;
			changedDirectionAfterWallJump = false;
			hasLiftedFingerAfterJumping = false;
			resetGravityScale ();

			// wallJumpedFrom records the side of the wall left behind, which processInput uses to
			// redirect the jump.
			if (InputController.InputValue.x > 0f) {
				InputController.SetOriginToLeft ();
				wallJumpedFrom = Direction.Left;
			} else {
				InputController.SetOriginToRight ();
				wallJumpedFrom = Direction.Right;
			}
			EventListeners.WallJump (huggedCollider);
			stoppedWallHugging ();

			// Cleared after stoppedWallHugging set it, so the same wall can be hugged again with
			// full effect.
			lastHuggedObject = null;

			MasterAudio.PlaySoundAndForget ("Jump");
		}
	}

	public bool hasJumpedFromWall ()
	{
		return _hasJumpedFromWall;
	}

	/// <summary>
	/// Handles a fresh touch with no horizontal input while falling, then stops or redirects
	/// horizontal motion when input opposes it.
	/// </summary>
	void processInput ()
	{
		if (!isGrounded && InputController.IsTouching && InputController.InputValue.x == 0) {
			// Within 0.15 s of the touch, rays of skinWidth plus 0.3 from the top corners look for
			// a wall at the side; a wall to the right sets the origin to the left, and a wall to
			// the left sets it to the right.
			if (rigid.velocity.y <= 0 && Time.time < InputController.TouchStarted + 0.15f) {
				groundCheckPos = new Vector2 (boxColl.bounds.max.x, boxColl.bounds.max.y);
				groundCheckRaycastLength = skinWidth + 0.3f;
				hit2d = Physics2D.Raycast (groundCheckPos, Vector2.right, groundCheckRaycastLength, standableLayer);
				if (hit2d.collider != null) {
					huggedWhileFalling = true;
					InputController.SetOriginToLeft ();
				} else {
					groundCheckPos = new Vector2 (boxColl.bounds.min.x, boxColl.bounds.max.y);
					hit2d = Physics2D.Raycast (groundCheckPos, Vector2.right * -1f, groundCheckRaycastLength, standableLayer);
					if (hit2d.collider != null) {
						huggedWhileFalling = true;
						InputController.SetOriginToRight ();
					}
				}
			}
		}

		// Velocity and input disagree, or input is zero: x stops when grounded, after lifting the
		// finger post-jump, or when not touching; the max-speed timer restarts either way.
		if (rigid.velocity.x > 0.0f && InputController.InputValue.x <= 0f || rigid.velocity.x < 0.0f && InputController.InputValue.x >= 0f) {
			if (isGrounded || hasLiftedFingerAfterJumping || !InputController.IsTouching) {
				rigid.velocity = new Vector2 (0f, rigid.velocity.y);
			}
			startMaxSpeedStartCounter ();

			// change wall jump direction if user slides
			if (!isGrounded && Time.time < lastWallJumpedAt + MOVEMENT_SPEED_MAX_FOR_WALL_JUMP_TIME && !changedDirectionAfterWallJump && InputController.IsTouching && lastWallJumpedAt - InputController.TouchStarted > 0f) {
				bool canMoveJustRotated = false;
				if (InputController.InputValue.x >= 0f && wallJumpedFrom == Direction.Right) {
					InputController.SetOriginToLeft ();
					canMoveJustRotated = true;
				} else if (InputController.InputValue.x <= 0f && wallJumpedFrom == Direction.Left) {
					InputController.SetOriginToRight ();
					canMoveJustRotated = true;
				}
				if (canMoveJustRotated) {
					changedDirectionAfterWallJump = true;
					rigid.velocity = new Vector2 (rigid.velocity.x, Y_VELOCITY_FOR_WALL_CLIMB);
					MasterAudio.PlaySoundAndForget ("Jump");
				}
			}
		}
	}

	/// <summary>
	/// Builds a target x velocity from input, max-speed ramping, kept momentum and clamps, then
	/// writes it and flips trail and face to match the direction.
	/// </summary>
	void move ()
	{
		if (inActiveFor > Time.time) {
			if (isGrounded) {
				inActiveFor = 0f;
			} else {
				rigid.velocity = new Vector2 (0f, rigid.velocity.y);
				return;
			}
		}

		if (hasLiftedFingerAfterJumping && hasJumped) {
			if (rigid.velocity.y > 0f) {
				if (rigid.velocity.y < MIN_JUMP_FALL_VELOCITY) {
					rigid.velocity = new Vector2 (rigid.velocity.x, 0f);
				}
			}
		}
		// A target velocity rather than an increment; e.g. input.x 0.5 at a 0.02 s step gives 0.5
		// × 1000 × 0.02 = 10.
		float addedVelocity = InputController.InputValue.x * accelertaion * Time.fixedDeltaTime;

		if (isGrounded && Mathf.Abs (InputController.InputValue.x) == 1f && !maxSpeedDisabled) {
			if (Mathf.Abs (addedVelocity) > 0f && (Time.time > fullSpeedRunStartedAt + increaseRunSpeedAfterSeconds)) {
				if (!maxSpeedReached) {
					maxSpeedReached = true;
					maxSpeedIndicator.Play ();
					MasterAudio.PlaySoundAndForget ("Max Speed Reached");
					HapticVibration.TriggerSelection ();
				}
				// Eases toward ±(maxXSpeed+1); e.g. from 20 toward 31 with factor 10 × 0.02 = 0.2
				// gives 22.2.
				addedVelocity = Mathf.Lerp (rigid.velocity.x, InputController.InputValue.x > 0f ? maxXSpeed + 1f : -maxXSpeed - 1f, speedForReachingMaxSpeed * Time.fixedDeltaTime);
			}
		}

		if (!isGrounded || maxSpeedReached) {
			// Airborne or at max speed, a smaller target does not slow motion that input does not
			// oppose; e.g. velocity 15 with input 0 keeps 15.
			if (Mathf.Abs (addedVelocity) < Mathf.Abs (rigid.velocity.x)) {
				if (InputController.InputValue.x >= 0f && rigid.velocity.x > 0f || InputController.InputValue.x <= 0f && rigid.velocity.x < 0f) {
					addedVelocity = rigid.velocity.x;
				}
			}
		}

		// Below max, the target is clamped to ±(maxXSpeed+1); at or above max it may not exceed
		// the current speed.
		if (Mathf.Abs (rigid.velocity.x) < maxXSpeed) {
			if (Mathf.Abs (addedVelocity) > maxXSpeed) {
				addedVelocity = Mathf.Clamp (addedVelocity, -maxXSpeed - 1f, maxXSpeed + 1f);
			}
		} else if (Mathf.Abs (addedVelocity) > Mathf.Abs (rigid.velocity.x)) {
			addedVelocity = rigid.velocity.x;
		}

		// Less than full input while under max speed restarts the timer, so reaching max speed
		// needs unbroken full input.
		if (Mathf.Abs (InputController.InputValue.x) != 1 && Mathf.Abs (addedVelocity) < Mathf.Abs (maxXSpeed)) {
			startMaxSpeedStartCounter ();
		}
		rigid.velocity = new Vector2 (addedVelocity, rigid.velocity.y);

		if (rigid.velocity.x > 0f) {
			trailRoot.localPosition = new Vector3 (-TRAIL_ROOT_POS, trailRoot.localPosition.y, 0f);
			faceTrans.localScale = new Vector3 (1f, 1f, 1f);
		}
		if (rigid.velocity.x < 0f) {
			trailRoot.localPosition = new Vector3 (TRAIL_ROOT_POS, trailRoot.localPosition.y, 0f);
			faceTrans.localScale = new Vector3 (-1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Ends any hug and blocks horizontal control for 0.7 s while airborne; landing lifts the block
	/// early.
	/// </summary>
	public void inactiveForSwipingUp ()
	{
		if (isHuggingWall) {
			stoppedWallHugging ();
		}
		inActiveFor = Time.time + INACTIVE_FOR_SWIPING_UP;
	}

	void startMaxSpeedStartCounter ()
	{
		fullSpeedRunStartedAt = Time.time;
		maxSpeedReached = false;
	}

	/// <summary>
	/// Moves trail.time a fraction of the way each frame; e.g. speed 5 with a 0.016 s frame closes
	/// 8% of the gap.
	/// </summary>
	void updateTrailTime ()
	{
		trail.time = Mathf.Lerp (trail.time, targetTrailTime, Time.deltaTime * trailUpdateSpeed);
	}

	public float trailUpdateSpeed = 5;

	/// <summary>
	/// Disables the player, hides the object it collided with, shows the teleport particle and
	/// signals level completion.
	/// </summary>
	public void reachedEndPoint (Collision2D coll)
	{
		Debug.Log ("Reached Endpoint");
		EndPointReached = true;

		setAsDeactivated ();

		boxColl.enabled = false;
		teleportOutParticle.gameObject.SetActive (true);
		coll.gameObject.SetActive (false);

		MasterAudio.PlaySoundAndForget ("End Reached");

		HapticVibration.TriggerSuccess ();


		EventListeners.LevelCompleted ();
	}

	/// <summary>
	/// A null collision means a fall death; otherwise the sound is chosen by tag, and a tag outside
	/// the four listed plays no death sound.
	/// </summary>
	public void die (Collision2D coll)
	{
		IsDead = true;
		DeadAt = Time.time;

		setAsDeactivated();

		destroyedParticle.gameObject.SetActive(true);

		if (coll != null) {
			if (coll.gameObject.CompareTag ("Spike")) {
				MasterAudio.PlaySoundAndForget ("Death Spike");
			} else if (coll.gameObject.CompareTag ("Blade")) {
				MasterAudio.PlaySoundAndForget ("Death Blade");
			} else if (coll.gameObject.CompareTag ("Laser")) {
				MasterAudio.PlaySoundAndForget ("Death Laser");
			} else if (coll.gameObject.CompareTag ("Missile")) {
				MasterAudio.PlaySoundAndForget ("Missile Hit");
			}
		} else {
			MasterAudio.PlaySoundAndForget ("Fall Death");
		}

		HapticVibration.TriggerHeavyImpact ();

		EventListeners.PlayerDied ();
	}

	/// <summary>
	/// Strictly greater; e.g. DeadAt 10, time 11.5 and secondPassed 1 give true.
	/// </summary>
	public static bool TimePassedAfterDeath( float secondPassed)
	{
		return Time.time - DeadAt > secondPassed;
	}

	public static void TouchedInvalidArea()
	{
	}

	public void playSmokePuffParticleUnderneath ()
	{
		// Each call takes a new object from the pool and places it at the bottom of the player's
		// box.
		fallParticle = LevelController.Instance.poolPuffParticle.retrieveObject ();
		fallParticle.transform.position = new Vector3 (trans.position.x, boxColl.bounds.min.y, trans.position.z);
		fallParticle.gameObject.SetActive (true);
	}

	public void playSparkParticle (Vector2 pos, Direction dir)
	{
		sparkParticle = LevelController.Instance.poolSparkParticle.retrieveObject ();
		sparkParticle.transform.position = new Vector3 (pos.x, pos.y, trans.position.z);

		// Rotates the spark to face dir: Up and Down turn about x, Left and Right about y.
		if (dir == Direction.Down) {
			sparkParticle.transform.localEulerAngles = new Vector3 (90, 0, 0);
		} else if (dir == Direction.Up) {
			sparkParticle.transform.localEulerAngles = new Vector3 (-90, 0, 0);
		} else if (dir == Direction.Right) {
			sparkParticle.transform.localEulerAngles = new Vector3 (0, 90, 0);
		} else if (dir == Direction.Left) {
			sparkParticle.transform.localEulerAngles = new Vector3 (0, -90, 0);
		}

		sparkParticle.gameObject.SetActive (true);
		HapticVibration.TriggerSelection ();
	}

	/// <summary>
	/// Only switches max-speed smoke emission: rate 5 per distance when grounded at or above
	/// maxXSpeed, otherwise 0.
	/// </summary>
	void changeScaleBasedOnVelocity ()
	{
		if (Mathf.Abs (rigid.velocity.x) >= maxXSpeed && isGrounded) {
			maxSpeedSmokeEmission.rateOverDistance = new ParticleSystem.MinMaxCurve (5);
		} else {
			maxSpeedSmokeEmission.rateOverDistance = new ParticleSystem.MinMaxCurve (0);
		}
	}

	/// <summary>
	/// Environment contact rechecks grounding; when airborne, a collider taller than the player
	/// that overlaps it vertically and lies in the input direction starts a hug and cancels a
	/// pending end.
	/// </summary>
	void OnCollisionEnter2D (Collision2D coll)
	{

		if (coll.gameObject.layer == LevelController.LAYER_ENVIRONMENT) {
			checkIsGrounded ();

			if (!isGrounded) {
				if (coll.collider.bounds.extents.y > boxColl.bounds.extents.y) {
					if (coll.collider.bounds.min.y < boxColl.bounds.max.y) {
						if (coll.collider.bounds.max.y > boxColl.bounds.min.y) {
							if (InputController.InputValue.x > 0f && coll.collider.bounds.center.x > boxColl.bounds.center.x || InputController.InputValue.x < 0f && coll.collider.bounds.center.x < boxColl.bounds.center.x) {
								if (IsInvoking ("stoppedWallHugging"))
									CancelInvoke ("stoppedWallHugging");
								startedWallHugging (coll);
							}
						}
					}
				}
			}
		} else if (coll.gameObject.layer == LevelController.LAYER_OBSTACLE || coll.gameObject.layer == LevelController.LAYER_LASER) {
			die (coll);
		} else if (coll.gameObject.layer == LevelController.LAYER_ENDPOINT) {
			reachedEndPoint (coll);
		}
	}

	/// <summary>
	/// Leaving the hugged wall ends the hug at once when there is no vertical overlap; otherwise
	/// the end is scheduled 0.4 s later, and touching the wall again with input cancels it.
	/// </summary>
	void OnCollisionExit2D (Collision2D coll)
	{

		if (coll.gameObject.layer == LayerMask.NameToLayer ("Environment")) {
			checkIsGrounded ();
			if (huggedCollider != null && coll.gameObject == huggedCollider.gameObject) {
				// if coll isnt anymore in range
				if (huggedCollider.bounds.min.y > boxColl.bounds.max.y || huggedCollider.bounds.max.y < boxColl.bounds.min.y) {
					stoppedWallHugging ();
					return;
				} else {
					Invoke ("stoppedWallHugging", 0.4f);
				}
			}
		}
	}

	/// <summary>
	/// Same hug test as on entry, but only while not already hugging, so pressing toward a wall
	/// already in contact starts a hug.
	/// </summary>
	void OnCollisionStay2D (Collision2D coll)
	{
		if (coll.gameObject.layer == LevelController.LAYER_ENVIRONMENT && !isGrounded && !isHuggingWall) {
			if (coll.collider.bounds.extents.y > boxColl.bounds.extents.y) {
				if (coll.collider.bounds.min.y < boxColl.bounds.max.y) {
					if (coll.collider.bounds.max.y > boxColl.bounds.min.y) {
						if (InputController.InputValue.x > 0f && coll.collider.bounds.center.x > boxColl.bounds.center.x || InputController.InputValue.x < 0f && coll.collider.bounds.center.x < boxColl.bounds.center.x) {
							if (IsInvoking ("stoppedWallHugging"))
								CancelInvoke ("stoppedWallHugging");
							startedWallHugging (coll);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Set in Awake, so it refers to the last PlayerController to wake.
	/// </summary>
	public static PlayerController Instance;

}
