/*
 * Moves its 2D rigidbody right by speed units every physics step and logs the body's velocity.
 */
using UnityEngine;

public class Test2 : MonoBehaviour
{
    public Rigidbody2D rigid;

    public float speed = 1;
    // Use this for initialization

    void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        rigid.MovePosition(new Vector2(rigid.position.x + speed, rigid.position.y));
        Debug.Log(rigid.velocity);
    }
}
