/*
 * Draws this object's recent positions as a line, newest first, shifting older points further
 * along x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerTrail : MonoBehaviour
{
    public LineRenderer lr;
    public float speed;

    private const int MAX_QUEUE = 100;
    private const int LINE_POSITION_COUNT = 100;
    private Queue<Vector3> q;
    private Vector3[] positions;
    Transform trans;
    // Use this for initialization
    void Start()
    {
        q = new Queue<Vector3>();
        trans = transform;
        for (int i = 0; i < LINE_POSITION_COUNT; i++)
        {
            q.Enqueue(trans.position);
        }
        lr.positionCount = LINE_POSITION_COUNT;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // After the first frame the queue stays at 101 entries, so index 100 is always the newest.
        if (q.Count > MAX_QUEUE)
            q.Dequeue();

        q.Enqueue(trans.position);

        positions = q.ToArray();

        for (int i = 0; i < LINE_POSITION_COUNT; i++)
        {
            // With speed 5, i = 50 adds 2.5; the edit changes only the array copy, not the queue.
            positions[LINE_POSITION_COUNT - i].x += (speed / LINE_POSITION_COUNT) * i;
            lr.SetPosition(i, positions[LINE_POSITION_COUNT - i]);
        }
    }
}
