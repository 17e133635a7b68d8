/*
 * Launches the player upward when they land on the pad while not hugging a wall. It then plays a
 * springy Y-scale wobble. The activated flag ignores further hits for one second.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(BoxCollider2D))]
public class BouncingPad : MonoBehaviour {
    public int upwardForce = 70;

    [HideInInspector]
    public bool activated;

    void setAsDeactivated() {
        activated = false;
    }

    void OnCollisionEnter2D(Collision2D coll) {
        // Requires the player layer, no launch within the last second, and a player not hugging a
        // wall. Any other collision is ignored.
        if(coll.gameObject.layer == LevelController.LAYER_PLAYER && activated == false && PlayerController.Instance.isHuggingWall == false) {
            PlayerController.Instance.jumpOnNextFixedUpdate(upwardForce);
            // The scale is snapped back to one so a new wobble always starts from rest.
            DOTween.Kill(gameObject, false);
            gameObject.transform.localScale = Vector3.one;

            // Each step starts when the previous one completes: 0.2, 1.9, 0.5, 1.6, 0.8, 1.25,
            // then 1. The whole wobble takes 0.39 seconds.
            gameObject.transform.DOScaleY(0.2f, 0.07f).SetEase(Ease.OutBounce).OnComplete(() => {
                gameObject.transform.DOScaleY(1.9f, 0.07f).SetEase(Ease.OutBounce).OnComplete(() => {
                    gameObject.transform.DOScaleY(0.5f, 0.05f).SetEase(Ease.OutBounce).OnComplete(() => {
                        gameObject.transform.DOScaleY(1.6f, 0.05f).SetEase(Ease.OutBounce).OnComplete(() => {
                            gameObject.transform.DOScaleY(0.8f, 0.05f).SetEase(Ease.OutBounce).OnComplete(() => {
                                gameObject.transform.DOScaleY(1.25f, 0.05f).SetEase(Ease.OutBounce).OnComplete(() => {
                                    gameObject.transform.DOScaleY(1f, 0.05f).SetEase(Ease.OutBounce);
                                });
                            });
                        });
                    });
                });
            });

            // The one-second lockout outlasts the wobble, so a single landing cannot launch twice.
            Invoke("setAsDeactivated", 1f);
            activated = true;
        }
    }
}
