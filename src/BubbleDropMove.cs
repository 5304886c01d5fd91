/*
 * Moves the object down by a random 0.2 to 0.3 local units on every fixed physics step, with the
 * speed chosen once in Awake.
 */
using UnityEngine;

public class BubbleDropMove : MonoBehaviour
{

    Vector3 speed;
    // Use this for initialization
    void Awake()
    {
        speed = new Vector3(0, -Random.Range(0.2f, 0.3f), 0);
    }

    void FixedUpdate()
    {
        transform.localPosition += speed;
    }
}
