/*
 * A platform that reacts to the player once. On first contact it shakes, emits sparks at the
 * contact point and schedules fallDown after delay seconds. fallDown turns off the collider,
 * slides it 50 units down over 1 s and deactivates it.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(BoxCollider2D))]
public class FallingObject : MonoBehaviour {
    public float delay = 1f;
    private bool activated;
    private BoxCollider2D boxColl;

    void Awake() {
        boxColl = GetComponent<BoxCollider2D>();
    }

    void fallDown() {
        boxColl.enabled = false;
        // Stops the running shake tween without completing it, so it cannot fight the fall tween.
        DOTween.Kill(transform, false);
        gameObject.transform.DOLocalMoveY(transform.localPosition.y - 50f, 1f).SetEase(Ease.InSine).OnComplete(() => {
            gameObject.SetActive(false);
            // Runs after deactivation and moves it a further 50 units down, 100 below where the
            // fall began.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 50, transform.localPosition.z);
        });
    }

    void OnCollisionEnter2D(Collision2D coll) {
        if(coll.gameObject.layer == LevelController.LAYER_PLAYER) {
            if(activated == false) {
                Invoke("fallDown", delay);
                gameObject.transform.DOLocalMoveY(transform.localPosition.y + 0.08f, 0.1f).SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutElastic);
                if(coll.contacts.Length > 0) {
                    // The direction goes from player to platform, and its larger axis picks the
                    // spark direction; for example, (0.3, -0.9) gives Down.
                    Vector2 normal = ((Vector2)transform.position - (Vector2)PlayerController.Instance.trans.position).normalized;
                    PlayerController.Direction dir;
                    if(Mathf.Abs(normal.y) > Mathf.Abs(normal.x)) {
                        if(normal.y > 0) {
                            dir = PlayerController.Direction.Up;
                        } else {
                            dir = PlayerController.Direction.Down;
                        }
                    } else {
                        if(normal.x > 0) {
                            dir = PlayerController.Direction.Right;
                        } else {
                            dir = PlayerController.Direction.Left;
                        }
                    }
                    PlayerController.Instance.playSparkParticle(coll.contacts[0].point, dir);
                }
            }
            // Set on every player hit, so only the first contact schedules the fall and the shake.
            activated = true;
        }
    }
}
