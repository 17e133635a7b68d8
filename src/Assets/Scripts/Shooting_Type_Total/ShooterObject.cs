/*
 * Fires pooled ShootingObject projectiles from this transform on a repeating timer. Each shot is a
 * pre-charge that dims the tracking line and pauses angleRestriction, then after 0.3 s retrieves
 * and launches a projectile, then after 0.4 s restores the line. Firing is suppressed outside the
 * hit area when hitAreaEnabled is set, and in shootIfPlayerIsSeen mode a half-second raycast check
 * restarts the shot timer on sight and shots stop once the player has gone unseen for more than 1
 * s. LateUpdate redraws a tracking line whose length follows a raycast along trans.right.
 */
using UnityEngine;
using DG.Tweening;

public class ShooterObject : MonoBehaviour
{
    ShootingObject so;
    float lastShotAt;
    const float DISABLE_AFTER_NOT_SEEEN = 1f;

    public bool shootIfPlayerIsSeen;
    const float PLAYER_CHECK_INTERVAL = 1 / 2f;
    public LookAtObject angleRestriction;

    //TrackingLine
    public LineRenderer trackingLine;
    const float TRACKING_LINE_LENGTH = 200;
    Color trackingLineColor;
    Color trackingLineOffColor;
    Transform trackingLineTrans;
    float lastUpdatedLineAt;
    const float LINE_UPDATE_INTERVAL = 1 / 5f;
    float lastAngleAtLineDrawn;
    const float LINE_UPDATE_ANGLE_DIFF = 0.3f;

    const float PRE_CHARGE_UP_TIME = 0.3f;
    const float POST_CHARGE_UP_TIME = 0.4f;

    public Transform trans;
    [HideInInspector]
    public bool isInsideHitArea = false;
    public bool hitAreaEnabled;
    public PoolManager poolManager;
    public float speed = 100f;
    public float turnSpeed = 30f;
    public float initialDelay = 1f;
    public float intervalDelay = 1f;
    public float scale = 1f;

    float lastSawPlayerAt = -9999f;

    void Awake()
    {
        trans = gameObject.transform;
        isInsideHitArea = false;

        if (trackingLine != null)
        {
            trackingLineTrans = trackingLine.transform;
            trackingLineColor = trackingLine.startColor;
            trackingLineOffColor = new Color(trackingLineColor.r, trackingLineColor.g, trackingLineColor.b, 0);

            // A forced draw still returns early when hitAreaEnabled is set, since isInsideHitArea
            // is false at this point.
            drawTrackingLine(true);
        }

        if (angleRestriction != null)
        {
            angleRestriction.turnSpeed = 20;
        }

        // These overrides run before InvokeRepeating, so the shot rate uses 1.3 s.
        if (shootIfPlayerIsSeen)
        {
            speed = 100;
            intervalDelay = 1.3f;
        }

        InvokeRepeating("shoot", initialDelay, intervalDelay);

        if (!hitAreaEnabled)
        {
            isInsideHitArea = true;
        }
        else
        {
            // Starts outside the hit area: clears isInsideHitArea, cancels sight checks and fades
            // the tracking line.
            OnExitHitArea();
        }

        if (shootIfPlayerIsSeen && isInsideHitArea)
            InvokeRepeating("checkIfPlayerIsSeen", PLAYER_CHECK_INTERVAL, PLAYER_CHECK_INTERVAL);
    }

    //In late update angle of trans is already pointing to the next position that will hit the player, before updating its metrics
    void LateUpdate()
    {
        drawTrackingLine();
    }

    //draws a tracking line, whose length will be a length of a raycast
    void drawTrackingLine(bool forced = false)
    {
        if (hitAreaEnabled && !isInsideHitArea)
            return;

        // Redraws only when forced or when the Z angle changed by over 0.3° and either 0.2 s
        // passed or the change exceeds 3°, limiting raycasts while turning slowly.
        if (trackingLine != null
            && (forced
                || (Mathf.Abs(lastAngleAtLineDrawn - trans.eulerAngles.z) > LINE_UPDATE_ANGLE_DIFF
                            && (Time.time > lastUpdatedLineAt + LINE_UPDATE_INTERVAL
                                || Mathf.Abs(lastAngleAtLineDrawn - trans.eulerAngles.z) > 3f))))
        {
            RaycastHit2D ray = Physics2D.Raycast(trackingLineTrans.position,
                                                 trans.right, TRACKING_LINE_LENGTH, LevelController.Instance.laserHitLayerMask);

            if (ray.collider != null)
            {
                float len = Vector2.Distance(trackingLineTrans.position, ray.point);
                setTrackingLineLength(len);
            }
            else
            {
                // When nothing is hit within 200 units the line is drawn at full length.
                setTrackingLineLength(TRACKING_LINE_LENGTH);
            }

            lastUpdatedLineAt = Time.time;
            lastAngleAtLineDrawn = trans.eulerAngles.z;
        }
    }

    void setTrackingLineLength(float len)
    {
        // The line's second point lies along local X, matching the trans.right raycast.
        trackingLine.SetPosition(1, new Vector3(len, 0, 0));
    }

    void checkIfPlayerIsSeen()
    {
        //see if raylines hit the player (but not close objects)
        Vector2 dist = PlayerController.Instance.trans.position - trans.position;
        Vector2 globalNormDir = dist.normalized;

        // isWithinLimit normalizes the vector itself, so the raw offset can be passed.
        if (angleRestriction != null)
        {
            //do not shoot if player is out of restriction
            if (!angleRestriction.isWithinLimit(dist))
                return;
        }
		
		RaycastHit2D ray = Physics2D.Raycast(trans.position, globalNormDir, dist.magnitude,
											 LevelController.Instance.playerSeenLayerMask);
		
        if (ray) 
        {
			if (ray.collider != null && ray.collider.gameObject == PlayerController.Instance.gameObject)
            {
                //if we were not shooting already
                if (Time.time > lastShotAt + intervalDelay)
                {
                    lastSawPlayerAt = Time.time;

                    //start shooting immediately
                    if (IsInvoking("shoot"))
                        CancelInvoke("shoot");

                    InvokeRepeating("shoot", 0f, intervalDelay);
                }

                //keep shooting
                lastSawPlayerAt = Time.time;
            }
        }
    }

    void shoot()
    {
        if (!isInsideHitArea)
            return;//do not shoot

        // In sight mode, shot ticks more than 1 s after the last sighting do nothing, while the
        // repeating invoke keeps running.
        if (shootIfPlayerIsSeen && Time.time > lastSawPlayerAt + DISABLE_AFTER_NOT_SEEEN)//cannot see player for too long
            return;

        if (PlayerController.IsDead || PlayerController.EndPointReached)
            return;
        //Pre Charge
        if (trackingLine != null)
        {
            trackingLine.widthMultiplier = 0.5f;
            trackingLine.startColor = new Color(trackingLineColor.r, trackingLineColor.g, trackingLineColor.b, 0.2f);
            trackingLine.endColor = trackingLine.startColor;

            // Turning is paused for the charge; it is re-enabled only by
            // resetTrackingLineProperties, which is scheduled only when a tracking line exists.
            if (angleRestriction != null)
                angleRestriction.enabled = false;
        }

        Invoke("_shoot", PRE_CHARGE_UP_TIME);
    }

    void _shoot()
    {
        //Real Shoot
        so = (ShootingObject)poolManager.retrieveObject();
        so.transform.rotation = trans.rotation;
        so.transform.localPosition = Vector3.zero;
        so.transform.localScale = Vector3.one * scale;

        so.transform.position = trans.position;
        so.rigid.velocity = so.transform.right * speed;
        // Passing turnSpeed also switches the projectile into homing unless turnSpeed is zero.
        so.setSpeedAndTurn(speed, turnSpeed);

        // Activating last lets the projectile's OnEnable see the homing state just set.
        so.gameObject.SetActive(true);

        lastShotAt = Time.time;

        if (trackingLine != null)
        {
            Invoke("resetTrackingLineProperties", POST_CHARGE_UP_TIME);
        }
    }

    void resetTrackingLineProperties()
    {
        trackingLine.widthMultiplier = 0.3f;
        trackingLine.startColor = trackingLineColor;
        trackingLine.endColor = trackingLineColor;

        if (angleRestriction != null)
            angleRestriction.enabled = true;
    }

    public void OnEnterHitArea()
    {
        isInsideHitArea = true;
        if (shootIfPlayerIsSeen)
        {
            // Cancelling first keeps repeated entries from stacking several check timers.
            if (IsInvoking("checkIfPlayerIsSeen"))
                CancelInvoke("checkIfPlayerIsSeen");

            InvokeRepeating("checkIfPlayerIsSeen", PLAYER_CHECK_INTERVAL, PLAYER_CHECK_INTERVAL);
        }
    }

    public void OnExitHitArea()
    {
        isInsideHitArea = false;
        if (shootIfPlayerIsSeen)
        {
            if (IsInvoking("checkIfPlayerIsSeen"))
                CancelInvoke("checkIfPlayerIsSeen");

            // Fades both line colours to transparent over 1 s.
            if (trackingLine != null)
                trackingLine.DOColor(new Color2(trackingLineColor, trackingLineColor),
                                     new Color2(trackingLineOffColor, trackingLineOffColor), 1).SetEase(Ease.InOutBack);
        }
    }
}
