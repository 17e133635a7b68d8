/*
 * Rotates the object by 90 degrees in steps with a tween. It waits initialDelay before the first
 * step and intervalDelay after each step completes.
 */
using UnityEngine;
using DG.Tweening;

public class IntervalRotatingObject : MonoBehaviour {
    public enum Direction { Clockwise, AntiClockwise }

    public Direction direction;
    public float time = 1f;
    public float initialDelay;
    public float intervalDelay = 1f;
    public Ease ease = Ease.Linear;
    [Range(0, 3)]
    public int startsFromInterval;

    void Awake() {
        // The start angle is a quarter-turn count, for example 2 gives 180 degrees.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, startsFromInterval * 90);
        Invoke("intervalRotate", initialDelay);
    }

    void intervalRotate() {
        // Clockwise subtracts 90 degrees. The next step is scheduled only on completion, so one
        // cycle takes time plus intervalDelay.
        gameObject.transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + (90 * (direction == Direction.Clockwise ? -1 : 1))), time, RotateMode.FastBeyond360).SetEase(ease).OnComplete(() => {
            Invoke("intervalRotate", intervalDelay);
        });
    }
}
