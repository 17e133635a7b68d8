/*
 * Turns the first screen touch into a virtual joystick and publishes the result as static fields:
 * horizontal input in InputValue.x from -1 to 1, and a jump request in InputValue.y. Each frame,
 * Update clears the raycast cache, lets checkTouch update _OriginalInputValue, moves the on-screen
 * joystick if it is enabled, then copies the value into InputValue (with x mirrored for
 * left-handed play) and raises ControlUpdated. The jump flag stays set until FixedUpdate or
 * PlayerJumped clears it. Start converts every distance given in inches to pixels with Screen.dpi,
 * so Start must run before any touch is handled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

public class InputController: MonoBehaviour {

	/// <summary>
	/// Value after left-handed mirroring; gameplay code reads this one.
	/// </summary>
	public static Vector2 InputValue;
	/// <summary>
	/// Raw value in screen terms, before mirroring; checkTouch and the joystick knob work on this
	/// one.
	/// </summary>
	private static Vector2 _OriginalInputValue;
	public static bool IsTouching;

	private Touch _touch;
	/// <summary>
	/// Screen-pixel point that the finger's horizontal offset is measured from; it is dragged along
	/// so the finger never gets more than just past joystickRadius away.
	/// </summary>
	private Vector2 joystickOrigin;
	public static bool TouchControl = false;
	public static float TouchStarted = 0f;
	private float leftOrigin;
	private float rightOrigin;
	private float inputX;
	private float inputY;	
	/// <summary>
	/// Signed horizontal intent, kept apart from inputX so that a fast flick against the current
	/// direction can be recognised.
	/// </summary>
	private float trueInputX;

	[Header("Test Input")]

	public bool showJoystickPosition;
	public GameObject inputTestHolder;
	public RectTransform testLeft;
	public RectTransform testRight;
	public RectTransform testDeadzone;

    /// <summary>
    /// Raycast cache shared by IsTouchingUIElement for one frame; Update resets _RayCasted.
    /// </summary>
    private static List<RaycastResult> _ListRayCastResult = new List<RaycastResult>();
    private static bool _RayCasted = false;
    private static PointerEventData _Pointer;

    private const float JOYSTICK_RADIUS = 0.25f; //In inch
    private const float JOYSTICK_DEADZONE_RADIUS = 0.05f; //In inch
    private const float JOYSTICK_SWIPE_RADIUS_FOR_RIGHTY = 0.03f; //In inch
    private const float JOYSTICK_SWIPE_RADIUS_FOR_LEFTY = 0.025f; //In inch
    private const float JOYSTICK_RADIUS_PADDING = 1.02f;
    private const float JOYSTICK_HORIZONTAL_SWIPE_SPEED = 7.5f; //IN inch/second
    private const float JOYSTICK_JUMP_SWIPE_SPEED = 1.2f; //IN inch/second
    private const float JOYSTICK_JUMP_SWIPE_SPEED_FOR_OVERCOMING_HORIZONTAL = 4f; //IN inch/second
    private const float SWIPE_SPEED_RATIO_FOR_JUMP = 2.35f; //Ratio of Vertical to Horizontal swipe speed
    private float joystickRadius;
    private float joystickDeadzoneRadius;
    private float joystickSwipeRadiusForRighty;
    private float joystickSwipeRadiusForLefty;

    public TextMeshProUGUI txtConsole;

	[Header("Joystick")]
	public RectTransform joystick;
	public RectTransform joystickKnob;
	public RectTransform joystickUISwipeArea;
    private Rect joystickUISwipeAreaSize;
    public Image imgJoystickSwipeArea;
    public Color invalidSwipeAreaColor;
    private Color normalSwipeAreaColor;

    private const float JOYSTICK_UI_RADIUS = 215f; //Change for resolution
    private const float JOYSTICK_UI_SMOOTHING_SPEED = 10f;
    private Vector2 joystickUIInitialPos;
    private Tweener tweenerJoystickKnob;
    public CanvasGroup joystickCanvasGroup;
    
    public bool OverlayJoystickArea;
    public GameObject joystickHideArea;

	public Image imgHudModal;
    public GameObject joystickThumb;

    public Image imgInvalidArea;
    public TextMeshProUGUI txtInvalidAreaHint;
    public RectTransform rectInvalidAreaHintHolder;
    private float invalidAreaY;
    private const float MIN_INVALID_AREA_IN_INCH = 2.4f;
    private float invalidAreaLastShowAt = -999f;
    public List<string> invalidAreaHints;
    private const float SHOW_INVALID_AREA_TEXT_FOR_SECONDS = 5f;
    private const float INVALID_AREA_LAST_SHOWN_DURATION = 2f;

    public const bool simulateMobileInput = false;

    private float simPrevDirectionVal;
    private float simDirectionChangedAt;
    private const float SIM_DIRECTION_CHANGE_DELAY = 0.15f;
       
    public const float ALLOW_RESTART_AFTER = 0.2f;
    public static bool InputDisabled = false;
    public static InputController Instance;

    void Start()
    {
        Instance = this;

        // Example: at 400 dpi the radius is 100 px, the deadzone 20 px, and the swipe thresholds
        // 12 px (right) and 10 px (left).
        joystickRadius = JOYSTICK_RADIUS * Screen.dpi;
        joystickDeadzoneRadius = JOYSTICK_DEADZONE_RADIUS * Screen.dpi;

        joystickSwipeRadiusForRighty = JOYSTICK_SWIPE_RADIUS_FOR_RIGHTY * Screen.dpi;
        joystickSwipeRadiusForLefty = JOYSTICK_SWIPE_RADIUS_FOR_LEFTY * Screen.dpi;

        normalSwipeAreaColor = imgJoystickSwipeArea.color;

        // Swipes above invalidAreaY are flagged; it is half the screen height, but never less than
        // 2.4 inches. Example at 400 dpi: 2400 px tall gives 3 in > 2.4, so 1200 px; 1600 px tall
        // gives 2 in, so 960 px.
        if ((Screen.height / Screen.dpi / 2) > MIN_INVALID_AREA_IN_INCH) {
            invalidAreaY = Screen.height / 2;
        } else {
            invalidAreaY = Screen.dpi * MIN_INVALID_AREA_IN_INCH;
        }

        joystickUIInitialPos = joystick.anchoredPosition;
        // Pixel rectangle built from the swipe area's anchors; with anchors 0.1 to 0.9 on a 1000
        // px wide screen it spans x 100 to 900. updateJoystickPosition clamps the joystick inside
        // it.
        joystickUISwipeAreaSize = new Rect(
            joystickUISwipeArea.anchorMin.x * Screen.width,
            joystickUISwipeArea.anchorMin.y * Screen.height,
            (joystickUISwipeArea.anchorMax.x * Screen.width) - (joystickUISwipeArea.anchorMin.x * Screen.width),
            (joystickUISwipeArea.anchorMax.y * Screen.height) - (joystickUISwipeArea.anchorMin.y * Screen.height)
        );
        // The joystick stays hidden until a touch makes it visible.
        joystickCanvasGroup.alpha = 0f;
        TouchControl = true;
        joystickHideArea.gameObject.SetActive(false);

        if (ConsoleWindow.HideJoystick)
        {
            joystickCanvasGroup.gameObject.SetActive(false);
            joystickUISwipeArea.gameObject.SetActive(false);
        }

        updateJoystickVisibility();
    }

	void Update() {
        // Forces the next IsTouchingUIElement call in this frame to raycast again.
        _RayCasted = false;

        checkTouch();
        if (showJoystickPosition)
            updateJoystickPosition();

        InputValue = _OriginalInputValue;
        // Left-handed mode flips only the published x; _OriginalInputValue keeps the screen
        // direction.
        if (SettingsWindow.IsLeftHanded())
            InputValue.x = -_OriginalInputValue.x;

        EventListeners.ControlUpdated();
    }

    /// <summary>
    /// Keyboard version of checkTouch: arrow or axis input moves, Space jumps, any key restarts
    /// after death, R or LeftShift restart with argument 0, holding any key counts as touching, and
    /// Escape presses the pause button when it is visible.
    /// </summary>
    private void checkKeyboard() {
        if (InputDisabled)
            return;

        _OriginalInputValue = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // GetKeyDown is true only on the frame Space is pressed, so this gives one jump request
        // per press.
        _OriginalInputValue.y = Input.GetKeyDown(KeyCode.Space) ? 1f : _OriginalInputValue.y;
        InputValue = _OriginalInputValue;
        if (Input.anyKeyDown && PlayerController.IsDead && PlayerController.TimePassedAfterDeath(ALLOW_RESTART_AFTER)) {
			LevelController.RestartLevel ();
		}
        if (Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.LeftShift)) {
            LevelController.RestartLevel(0);
        }

        if (!IsTouching && Input.anyKey)
        {
            TouchStarted = Time.time;
        }
        if (IsTouching && !Input.anyKey) {
			EventListeners.OnFingerLifted ();
		}
		IsTouching = Input.anyKey;

        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (LevelController.Instance.btnPause.gameObject.activeInHierarchy)
                LevelController.Instance.btnPause.onClick.Invoke();
        }
    }

	/// <summary>
	/// Reads only touch index 0; further fingers are ignored.
	/// </summary>
	private void checkTouch() {
        if (InputDisabled)
            return;

        if (Input.touchCount > 0) {
			_touch = Input.GetTouch (0);

            float speedX = 0f;
            float speedY = 0f;
            // Speeds are in inches per second. Example: 40 px in 0.01 s at 400 dpi is 10 in/s,
            // above the 7.5 in/s flick threshold.
            if (_touch.phase == TouchPhase.Moved || _touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled) {
                // With a zero deltaTime the speeds stay 0, which sends the jump test below to its
                // position-only fallback.
                if (_touch.deltaTime != 0)
                {
                    speedX = _touch.deltaPosition.x / Screen.dpi / _touch.deltaTime;
                    speedY = _touch.deltaPosition.y / Screen.dpi / _touch.deltaTime;
                }
            }

            if (_touch.phase == TouchPhase.Began) {

                // A touch that begins in the top half is rejected: IsTouching stays false, so its
                // later Moved and Ended phases return early. The warning fires only when no UI
                // element is under the finger, so buttons there still work.
                if (_touch.position.y > Screen.height / 2) {
                    IsTouching = false;
                    if (!IsTouchingUIElement (_touch.position)) {
						touchedInvalidArea ();
						HapticVibration.TriggerWarning ();
					}
					return;
				}

				joystickOrigin = _touch.position;
				// The UI joystick is placed where the finger landed; updateJoystickPosition clamps
				// it into the swipe area.
				joystickUIInitialPos = _touch.position;
				IsTouching = true;
                TouchStarted = Time.time;

                _OriginalInputValue = Vector2.zero;

				if (PlayerController.IsDead && PlayerController.TimePassedAfterDeath(ALLOW_RESTART_AFTER))
				{
					LevelController.RestartLevel ();
				}
			}
            else if (_touch.phase == TouchPhase.Moved) {

				if (!IsTouching)
					return;

				// A drag into the upper area after a wall jump gives the invalid-swipe warning,
				// but the input is still processed.
				if (_touch.position.y > invalidAreaY && PlayerController.Instance.hasJumpedFromWall()) {
					swipedInvalidArea (true);
				}

                float distanceFromOriginX = Mathf.Abs(_touch.position.x - joystickOrigin.x);
                // Fast flick: full direction at once. The origin is placed just beyond the radius
                // behind the finger, so a slower drag on the next frame lands in the
                // full-deflection branch.
                if (Mathf.Abs(speedX) > JOYSTICK_HORIZONTAL_SWIPE_SPEED)
                {                    
                    inputX = speedX > 0 ? 1 : -1;

                    joystickOrigin.x = _touch.position.x + joystickRadius * (speedX > 0 ? -JOYSTICK_RADIUS_PADDING : JOYSTICK_RADIUS_PADDING);

                    trueInputX = inputX;
                }
                else if (distanceFromOriginX > joystickDeadzoneRadius)
                {
                    // At or beyond the radius, the output is full strength and the origin is
                    // pulled along behind the finger.
                    if (distanceFromOriginX >= joystickRadius)
                    {
                        inputX = 1;

                        joystickOrigin.x = _touch.position.x + joystickRadius * (_touch.position.x > joystickOrigin.x ? -JOYSTICK_RADIUS_PADDING : JOYSTICK_RADIUS_PADDING);
                    }
                    else
                    {
                        // Between the deadzone and the radius, output ramps only from 0 to 0.5,
                        // then jumps to 1 at the edge. Example: radius 100, deadzone 20, distance
                        // 60 gives t = 40/80 and inputX = 0.25.
                        inputX = Mathf.Lerp(0, 0.5f, (distanceFromOriginX - joystickDeadzoneRadius) / (joystickRadius - joystickDeadzoneRadius));
                    }

                    inputX *= (_touch.position.x > joystickOrigin.x) ? 1 : -1;
                    trueInputX = inputX;
                }
                else
                {
                    // Inside the deadzone the distance is below the radius, so t is negative;
                    // Mathf.Lerp clamps t, which makes trueInputX 0.
                    inputX = 0;
                    trueInputX = Mathf.Lerp(0, 1, (distanceFromOriginX - joystickRadius) / joystickRadius);
                    trueInputX *= (_touch.position.x > joystickOrigin.x) ? 1 : -1;
                }

                // When the player is grounded at top speed and the finger drifts only slowly, the
                // direction is locked to the velocity sign and the origin is re-anchored, so small
                // wobbles do not slow the run.
                if (PlayerController.Instance.maxSpeedReached && PlayerController.Instance.isGrounded && Mathf.Abs(speedX) < JOYSTICK_JUMP_SWIPE_SPEED)
                {
                    inputX = PlayerController.Instance.rigid.velocity.x > 0 ? 1 : -1;
                    joystickOrigin.x = _touch.position.x + joystickRadius * (inputX > 0 ? -JOYSTICK_RADIUS_PADDING : JOYSTICK_RADIUS_PADDING);
                }

                // A quick horizontal flick (over 2.5 in/s) against the current intent, with
                // vertical speed under 4 in/s, is treated as a turn and cancels any jump for this
                // frame.
                if (Mathf.Abs(speedX) > (JOYSTICK_JUMP_SWIPE_SPEED + 1.3f) && ((trueInputX < 0 && speedX > 0) || (trueInputX > 0 && speedX < 0)) && speedY < JOYSTICK_JUMP_SWIPE_SPEED_FOR_OVERCOMING_HORIZONTAL)
                {
                    inputY = 0f;
                } else if (speedY != 0f)
                {
                    // A jump needs all three: upward speed over 1.2 in/s (or over 0.6 at top
                    // speed); upward movement this frame past the threshold for the swipe's
                    // direction; and a mostly vertical motion, dy × 2.35 > |dx|. Example: dy 20,
                    // dx 40 gives 47 > 40, which passes.
                    inputY = ((speedY > JOYSTICK_JUMP_SWIPE_SPEED || (speedY > 0.6f && PlayerController.Instance.maxSpeedReached)) && ((speedX > 0 && _touch.deltaPosition.y > joystickSwipeRadiusForRighty) || (speedX < 0 && _touch.deltaPosition.y > joystickSwipeRadiusForLefty)) && _touch.deltaPosition.y * SWIPE_SPEED_RATIO_FOR_JUMP > Mathf.Abs(_touch.deltaPosition.x)) ? 1 : 0;
                }
                else if ((inputX > 0f && _touch.deltaPosition.y > joystickSwipeRadiusForRighty) || (inputX < 0f && _touch.deltaPosition.y > joystickSwipeRadiusForLefty))
                {
                    // Reached only when speedY is 0, so the decision rests on movement alone, with
                    // the threshold chosen by the sign of inputX.
                    if (_touch.deltaPosition.y * SWIPE_SPEED_RATIO_FOR_JUMP > Mathf.Abs(_touch.deltaPosition.x))
                        inputY = 1f;
                }
                
				// The origin follows the finger vertically, so only horizontal offset drives
				// movement.
				joystickOrigin.y = _touch.position.y;

                _OriginalInputValue.x = inputX;

                // A 0 here keeps the previous y, so a jump request survives until FixedUpdate or
                // PlayerJumped clears it.
                inputY = (inputY == 0) ? _OriginalInputValue.y : inputY;
				_OriginalInputValue.y = inputY;
			}
			else if (_touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled) {
				if (!IsTouching)
					return;
				// Lifting the finger clears both axes and fires OnFingerLifted once, only for
				// touches that were accepted.
				inputY = 0f;
				_OriginalInputValue.x = 0f;
				_OriginalInputValue.y =	inputY;
				if (IsTouching) {
					EventListeners.OnFingerLifted ();
				}

				IsTouching = false;
			}
        } else {
			// With no touches, all input is cleared.
			_OriginalInputValue = Vector2.zero;
			IsTouching = false;
		}
    }

    void FixedUpdate()
    {
        // Clears the jump after each physics step, so a request is consumed by the next physics
        // tick.
        _OriginalInputValue.y = 0f;
        InputValue.y = 0f;
    }

    public void updateJoystickVisibility()
    {
        setJoystickVisibility(SettingsWindow.GetJoystick() == SettingsWindow.Value.On);
    }

    /// <summary>
    /// When hidden, the alpha is also set to 0, so the joystick does not reappear half-faded when
    /// it is enabled again.
    /// </summary>
    public void setJoystickVisibility(bool val)
    {
        showJoystickPosition = val;
        joystick.gameObject.SetActive(val);

        if (!val)
        {
            joystickCanvasGroup.alpha = 0f;
        }
    }

    private void updateJoystickPosition() {

        // Eases the knob toward x × 215 at about a tenth of the remaining gap per 0.01 s. It uses
        // unscaled time, so it still moves while the game is paused.
        joystickKnob.anchoredPosition = Vector2.Lerp(joystickKnob.anchoredPosition, new Vector2(_OriginalInputValue.x * JOYSTICK_UI_RADIUS, joystickKnob.anchoredPosition.y), JOYSTICK_UI_SMOOTHING_SPEED * Time.unscaledDeltaTime);

        joystick.anchoredPosition = joystickUIInitialPos;
        joystick.anchoredPosition = new Vector2(Mathf.Clamp(joystick.anchoredPosition.x, joystickUISwipeAreaSize.xMin, joystickUISwipeAreaSize.xMax), Mathf.Clamp(joystick.anchoredPosition.y, joystickUISwipeAreaSize.yMin, joystickUISwipeAreaSize.yMax));

        // Shown at 0.4 alpha while touching; any fade in progress is killed first. After release a
        // single 0.25 s fade starts; the IsTweening check stops it from restarting every frame.
        if (IsTouching) {
            if (DOTween.IsTweening(joystickCanvasGroup.gameObject))
            {
                DOTween.Kill(joystickCanvasGroup.gameObject);
            }

            joystickCanvasGroup.alpha = 0.4f; 
        } else if (joystickCanvasGroup.alpha > 0.01f && !DOTween.IsTweening(joystickCanvasGroup.gameObject)) {
            joystickCanvasGroup.DOFade (0f, 0.25f);
        }
    }

    /// <summary>
    /// Forces full right-side raw input (mirrored when left-handed) and puts the origin just beyond
    /// the radius on the opposite side of the current finger, so the next Moved frame keeps full
    /// deflection. Example, right-handed: origin = touch.x − radius × 1.02.
    /// </summary>
    public static void SetOriginToLeft () {
		InputValue.x = 1f;
        _OriginalInputValue.x = SettingsWindow.IsLeftHanded() ? -1 : 1;
		ResetOriginAt (Instance._touch.position.x + Instance.joystickRadius * JOYSTICK_RADIUS_PADDING * -_OriginalInputValue.x, Instance.joystickOrigin.y);
	}

	/// <summary>
	/// Mirror of SetOriginToLeft for the other side.
	/// </summary>
	public static void SetOriginToRight () {
		InputValue.x = -1f;
        _OriginalInputValue.x = SettingsWindow.IsLeftHanded() ? 1 : -1;
		ResetOriginAt (Instance._touch.position.x + Instance.joystickRadius * JOYSTICK_RADIUS_PADDING * -_OriginalInputValue.x, Instance.joystickOrigin.y);
	}

	public static void ResetOriginAt(float originX, float originY) {
		Instance.joystickOrigin.x = originX;
		Instance.joystickOrigin.y = originY;
	}

	/// <summary>
	/// Flashes the swipe area to the warning colour and back. SetUpdate(true) lets it run while
	/// time is scaled to 0.
	/// </summary>
	private void touchedInvalidArea () {
		imgJoystickSwipeArea.DOColor (invalidSwipeAreaColor, 0.3f).SetEase(Ease.OutBounce).SetUpdate(true).OnComplete (() => {
			imgJoystickSwipeArea.DOColor (normalSwipeAreaColor, 0.3f).SetEase(Ease.InBack).SetUpdate(true);
		});
	}

	/// <summary>
	/// Tutorial sequence: input is off and the joystick hidden while the HUD dims and a thumb fades
	/// in, slides to x 270 and fades out. Input and joystick visibility return only when the final
	/// modal fade completes.
	/// </summary>
	public void showThumbAnimation () {
		InputDisabled = true;
		setJoystickVisibility(false);
		imgHudModal.gameObject.SetActive (true);
		imgHudModal.DOFade (0.5f, 0.35f).SetEase (Ease.InCubic);
		imgJoystickSwipeArea.DOFade (0.5f, 0.5f).SetDelay (0.75f).SetEase (Ease.OutBounce).OnComplete (() => {
			joystickThumb.gameObject.SetActive(true);
			joystickThumb.GetComponent<Image>().DOFade(1, 1).OnComplete(() => {
				joystickThumb.GetComponent<RectTransform>().DOAnchorPosX(270, 1).SetEase(Ease.InOutCubic).SetDelay(0.5f).OnComplete (() => {
					joystickThumb.GetComponent<Image>().DOFade(0, 0.5f).SetDelay(0.5f).OnComplete(() => {
						Helper.DelayedFunc(() => {
							joystickThumb.gameObject.SetActive(false);
							imgJoystickSwipeArea.DOFade(0.1f, 1).SetEase (Ease.OutCubic).SetDelay(0.5f);
							imgHudModal.DOFade(0f, 0.5f).OnComplete (() => {
								InputDisabled = false;
								updateJoystickVisibility();
								imgHudModal.gameObject.SetActive (false);
							});
						}, 0.5f);
					});
				});
			});
		});
	}

	/// <summary>
	/// The colour flash plays on every call, but the haptic warning and the SwipedInvalidArea event
	/// happen at most once per 2 seconds. The event is raised only for scene indices 8 to 20.
	/// </summary>
	private void swipedInvalidArea (bool showHint = false) {
		touchedInvalidArea ();

        if (Time.time < invalidAreaLastShowAt + INVALID_AREA_LAST_SHOWN_DURATION)
            return;

		invalidAreaLastShowAt = Time.time;
		HapticVibration.TriggerWarning ();

        if ((SceneController.GetCurrentSceneIndex() > 20 || SceneController.GetCurrentSceneIndex() < 8))
            return;

        EventListeners.SwipedInvalidArea();
    }

	/// <summary>
	/// Bounces the knob 100 units up and back. Any running bounce is killed first, so repeated
	/// jumps restart cleanly from 0.
	/// </summary>
	private void jumpAnim () {
		joystickKnob.anchoredPosition = new Vector2 (joystickKnob.anchoredPosition.x, 0);
		if (tweenerJoystickKnob != null && tweenerJoystickKnob.IsPlaying ()) {
			tweenerJoystickKnob.Kill ();
		}
		tweenerJoystickKnob = joystickKnob.DOAnchorPosY (100, 0.2f).SetUpdate (true).OnComplete (() => {
			tweenerJoystickKnob = joystickKnob.DOAnchorPosY (0, 0.2f).SetEase (Ease.InBack).SetDelay (0.1f);
		}).SetEase (Ease.OutBack);
	}

    /// <summary>
    /// Only the first call in a frame raycasts, using that call's point. Later calls in the same
    /// frame return the cached result, even for a different point.
    /// </summary>
    public static bool IsTouchingUIElement(Vector2 point)
    {
        if (!_RayCasted)
        {
            _ListRayCastResult.Clear();
            _Pointer = new PointerEventData(EventSystem.current);
            _Pointer.position = point;
            EventSystem.current.RaycastAll(_Pointer, _ListRayCastResult);
            _RayCasted = true;
        }

        return _ListRayCastResult.Count != 0;
    }

    /// <summary>
    /// Consumes the jump request, so one swipe gives one jump, and plays the knob bounce.
    /// </summary>
    public static void PlayerJumped() {
        InputValue.y = 0f;
        _OriginalInputValue.y = 0f;
        Instance.jumpAnim();
    }
}
