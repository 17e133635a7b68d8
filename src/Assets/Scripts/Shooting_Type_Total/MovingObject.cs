using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class MovingObject : MonoBehaviour
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    public Direction direction;

    public float range;
    public float initialDelay;
    public bool loopDisabled;
    public float intervalDelay;
    [Range(0, 100)]
    public float startFrom;
    float startFromPerc; //start from in terms of percentage (0-1)

    int term; //0 - start point, 1 - end point

    float startPos;
    float endPos;

    float targetPos;

    Rigidbody2D rigid;

    public bool startWhenTriggered;
    bool isTriggered;

    //time it takes for an object to move
    public float time = 1f;

    public Ease ease = Ease.InOutSine;

    [FoldoutGroup("Events")]
    public UnityEvent evtReachedEnd, evtStartedFromEnd, evtReachedStart, evtStartedFromStart;

    void Awake()
    {
        rigid = GetComponentInChildren<Rigidbody2D>();
        rigid.isKinematic = true;
        startFromPerc = startFrom * 0.01f;
        //make the percentage between 0 and 1
        startFromPerc = startFromPerc > 0.5f ? 1 - (startFromPerc - 0.5f) * 2 : startFromPerc * 2;

        // move only ever runs through Invoke, so startPos and endPos are already set when it first
        // fires.
        if (!startWhenTriggered)
            triggered();

        if (direction == Direction.Horizontal)
        {
            startPos = transform.localPosition.x;
            endPos = transform.localPosition.x + range;
            //calculate start position in correspondence to given start percentage
            transform.localPosition = new Vector3(transform.localPosition.x + (endPos - startPos) * startFromPerc, transform.localPosition.y, transform.localPosition.z);
        }
        else if (direction == Direction.Vertical)
        {
            startPos = transform.localPosition.y;
            endPos = transform.localPosition.y + range;
            //calculate start position in correspondence to given start percentage
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + (endPos - startPos) * startFromPerc, transform.localPosition.z);
        }

        // term 1 makes the first move head back to startPos.
        if (startFrom >= 50)
        {
            //if start position 50 percents or more then really close to end position, then go to end position
            term = 1;
        }
    }

	public void triggered()
    {
        // A zero range would make the tween duration divide by zero. Later calls are ignored so
        // only one Invoke chain runs.
        if (range == 0 || isTriggered) return;

        isTriggered = true;

        Invoke("move", initialDelay);
    }

    /// <summary>
    /// Tween time scales with the distance left. For example, with range 4 and time 1, an object 2
    /// units from its target takes 0.5 s, so a mid-range start keeps the same speed.
    /// </summary>
    void move()
    {
		//inverse termin
        if (term == 0)
        {
            targetPos = endPos;
            term = 1;
        }
        else
        {
            targetPos = startPos;
            term = 0;
        }


		//if this moving object was detsroyed, do not tween anything further
        if (transform == null)
            return;

		//invoke an event
        if (term == 0)
            evtStartedFromEnd.Invoke();
        else
            evtStartedFromStart.Invoke();

		//animate
        if (direction == Direction.Horizontal)
            transform.DOLocalMoveX(targetPos, Mathf.Abs(targetPos - transform.localPosition.x) / Mathf.Abs(range) * time).SetEase(ease).OnComplete(() =>
            {
                onComplete();
            });
        else if (direction == Direction.Vertical)
            transform.DOLocalMoveY(targetPos, Mathf.Abs(targetPos - transform.localPosition.y) / Mathf.Abs(range) * time).SetEase(ease).OnComplete(() =>
            {
                onComplete();
            });
    }

    void onComplete()
    {
		//invoke an event
        if (term == 0)
            evtReachedStart.Invoke();
        else
            evtReachedEnd.Invoke();

        // With looping off, the object stops after one leg and fires only that leg's events.
        if (loopDisabled)
            return;

        Invoke("move", intervalDelay);
    }
}
