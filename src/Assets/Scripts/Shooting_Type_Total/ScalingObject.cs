/*
 * Repeatedly stretches this object along Y to scaleTo, holds, shrinks back to its starting Y
 * scale, then waits before the next cycle.
 */
using DG.Tweening;
using UnityEngine;

public class ScalingObject : MonoBehaviour
{
    float initialYSize;
    public bool test;
    //To Max Size
    [Header("To Max")]
    public float timeToChangeToMax = 0.5f;
    public float scaleTo = 2f;
    public float maxSizeDuration = 3f;
    public Ease easeForMax = Ease.OutSine;

    //To Min Size
    [Header("To Min")]
    public float timeToChangeToMin = 0.5f;
    public float minSizeDuration = 3f;
    public Ease easeForMin = Ease.OutSine;

    public float initialDelay = 1f;

    void Awake()
    {
        initialYSize = transform.localScale.y;
        Invoke("changeSize", initialDelay);
    }

    //changes size of the object
    void changeSize()
    {
        if (gameObject == null)
            return;

        // Nested OnComplete callbacks chain the steps; with defaults one cycle is 0.5 s grow + 3 s
        // hold + 0.5 s shrink + 3 s wait = 7 s, after an initial 1 s.
        transform.DOScaleY(scaleTo, timeToChangeToMax).SetEase(easeForMax).OnComplete(() =>
        {
            if (gameObject == null)
                return;

            //change to initial values
            transform.DOScaleY(initialYSize, timeToChangeToMin).SetEase(easeForMin).SetDelay(maxSizeDuration).OnComplete(() =>
            {
                Invoke("changeSize", minSizeDuration);
            });
        });
    }
}
