/*
 * Spins this transform endlessly about Z with a tween, one full turn per time seconds starting
 * from startsFrom, while optionally holding one other transform at its starting world rotation.
 */
using DG.Tweening;
using UnityEngine;

public class RotatingObject : MonoBehaviour
{
    public enum Direction
    {
        Clockwise,
        AntiClockwise
    }

    public Direction direction;
    public Transform maintainRotationOf;

    Quaternion initialRotationOf;
    public float initialDelay;
    [Range(0, 360)]
    public float startsFrom;

    //time it takes to make a full rotation
    public float time = 1f;
    public Ease ease = Ease.Linear;

    void Awake()
    {
        if (maintainRotationOf != null)//this is made to keep a chilid object from rotating
            initialRotationOf = maintainRotationOf.rotation;

        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,
            transform.localEulerAngles.y, startsFrom);


        // LocalAxisAdd adds ±360° each loop; clockwise uses the negative sign.
        transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x,
                                            transform.localEulerAngles.y, 360 * (direction == Direction.Clockwise ? -1 : 1)),
                time, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(ease);
    }

    void LateUpdate()
    {
        // Runs after the tween moves the parent, restoring the world rotation captured in Awake.
        if (maintainRotationOf != null)
            maintainRotationOf.rotation = initialRotationOf;
    }
}
