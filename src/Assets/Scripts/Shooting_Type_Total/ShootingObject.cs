/*
 * Pooled projectile that flies along its local right axis, optionally homing on the player, and
 * hides itself after a collision or, when not homing, after 4 s. OnEnable resets its visuals each
 * time it is taken from the pool and plays the chosen firing sound; setSpeedAndTurn must run
 * before activation for speed and homing to apply.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class ShootingObject : PoolableObject
{
    const float HIDE_AFTER = 4f;	//Время до "смерти"
    public enum OutAudio			//Звук выстрела
    {
        Missile,
        Blade,
    }
    
    private TrailRenderer trail;
    private SpriteRenderer sr;
    private Collider2D coll2d;
    private bool isDestroyed;
    public bool hasTrail = true;			//Есть ли у данного объекта трейл

    [HideInInspector]
    public Rigidbody2D rigid;				//Rigidbody2D
    public ParticleSystem particleBurst;	//Частицы брызгов (Если умирает)

    float speed;							//Скорость
    float turnSpeed;						//Скорость вращения

    bool isHoming;
    public OutAudio outAudio;

    Transform playerTrans;

    void Awake()
    {
        trail = GetComponent<TrailRenderer>();
        sr = GetComponentInChildren<SpriteRenderer>();
        coll2d = GetComponentInChildren<Collider2D>();
    }

    void hide()
    {
        gameObject.SetActive(false);
        particleBurst.gameObject.SetActive(false);
        if (hasTrail)
            trail.Clear();
    }

    void OnEnable()
    {
        isDestroyed = false;
        sr.enabled = true;
        coll2d.enabled = true;

        if (hasTrail)
        {
            trail.Clear();
            trail.enabled = true;
        }

        // Homing projectiles get no timed hide and stay active until they collide.
        if (!isHoming)
        {
            Invoke("hide", HIDE_AFTER);
        }

        if (outAudio == OutAudio.Missile)
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Missile Shoot");
        else if (outAudio == OutAudio.Blade)
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Blade Shoot");
    }

    void FixedUpdate()
    {
        // Velocity is reapplied each physics step, so any impulse is overwritten by speed along
        // the current facing.
        rigid.velocity = transform.right * speed;

        if (isHoming && !isDestroyed)
        {
            // The sign flip turns toward the player, by at most turnSpeed degrees per step.
            float zRotation = Vector3.Cross(transform.right, (transform.position - playerTrans.position).normalized).z * turnSpeed;
            zRotation = transform.localEulerAngles.z - zRotation;
            transform.localEulerAngles = new Vector3(0, 0, zRotation);
        }
    }

    public void setAsNotHoming()
    {
        isHoming = false;
    }

    public void setSpeedAndTurn(float speed, float turnSpeed)
    {
        isHoming = true;
        this.speed = speed;
        this.turnSpeed = turnSpeed;
        isHoming = turnSpeed != 0;

        playerTrans = PlayerController.Instance.trans;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // isDestroyed ignores further contacts during the frame before hiding.
        if (isDestroyed)
            return;

        if (IsInvoking("hide"))
            CancelInvoke("hide");

        rigid.velocity = Vector2.zero;
        rigid.angularVelocity = 0;
		
		isDestroyed = true;
        sr.enabled = false;
        if (hasTrail)
            trail.enabled = false;

        // The hit particle is placed and shown only when the collision reports a contact point.
        PoolableObject hp = LevelController.Instance.poolHitParticle.retrieveObject();
        if (coll.contacts.Length > 0)
        {
            hp.transform.position = coll.contacts[0].point;
            hp.gameObject.SetActive(true);
        }

        // Hiding waits one frame via the coroutine; hide also deactivates particleBurst and clears
        // the trail.
        StartCoroutine("hideNextFrame");
    }

    System.Collections.IEnumerator hideNextFrame()
    {
        yield return null;

        hide();
    }
}
