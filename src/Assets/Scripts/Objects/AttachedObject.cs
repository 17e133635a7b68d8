/*
 * Keeps an object glued to one side of a collider at a fixed gap along one axis. Start measures
 * the gap from the collider's bounds edge on the chosen side. LateUpdate then re-places the object
 * at that same gap from the edge's current position and leaves the other axes as they are.
 */
using UnityEngine;

public class AttachedObject : MonoBehaviour {

    public Collider2D attachToCollider;
    public enum AttachTo {
        Left,
        Right,
        Top,
        Bottom
    }
    public AttachTo attachToSide;

    private float offset;

    // Use this for initialization
    void Start () {
        // The offset is measured outward from the side, for example Top with bounds max.y 2 and
        // object y 2.5 gives 0.5. If max.y later becomes 3, the object goes to 3.5.
        if(attachToSide == AttachTo.Top) {
            offset = transform.position.y - attachToCollider.bounds.max.y;
        } else if (attachToSide == AttachTo.Bottom) {
            offset = attachToCollider.bounds.min.y - transform.position.y;
        } else if (attachToSide == AttachTo.Right) {
            offset = transform.position.x - attachToCollider.bounds.max.x;
        } else if (attachToSide == AttachTo.Left) {
            offset = attachToCollider.bounds.min.x - transform.position.x;
        }
    }

    /// <summary>
    /// LateUpdate runs after every Update, so it picks up bounds that moved or resized earlier in
    /// the frame.
    /// </summary>
    void LateUpdate() {
        if(attachToSide == AttachTo.Top) {
            transform.position = new Vector3(transform.position.x, attachToCollider.bounds.max.y + offset, transform.position.z);
        } else if (attachToSide == AttachTo.Bottom) {
            transform.position = new Vector3(transform.position.x, attachToCollider.bounds.min.y - offset, transform.position.z);
        } else if (attachToSide == AttachTo.Right) {
            transform.position = new Vector3(attachToCollider.bounds.max.x + offset, transform.position.y, transform.position.z);
        } else if (attachToSide == AttachTo.Left) {
            transform.position = new Vector3(attachToCollider.bounds.min.x - offset, transform.position.y, transform.position.z);
        }
    }
}
