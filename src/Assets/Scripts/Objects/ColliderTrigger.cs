/*
 * Turns player contact into two inspector events: collision or trigger enter fires triggerEvent,
 * and collision or trigger exit fires triggerExitEvent. Only objects tagged "Player" count, so the
 * same script works on solid and trigger colliders.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class ColliderTrigger : MonoBehaviour {

    public UnityEvent triggerEvent;
    public UnityEvent triggerExitEvent;

    void OnCollisionEnter2D(Collision2D coll) {
        if(coll.gameObject.CompareTag("Player")) {
            triggerEvent.Invoke();
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if(coll.gameObject.CompareTag("Player")) {
            triggerEvent.Invoke();
        }
    }

    void OnCollisionExit2D(Collision2D coll) {
        if(coll.gameObject.CompareTag("Player")) {
            triggerExitEvent.Invoke();
        }
    }

    void OnTriggerExit2D(Collider2D coll) {
        if(coll.gameObject.CompareTag("Player")) {
            triggerExitEvent.Invoke();
        }
    }
}
