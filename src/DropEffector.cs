/*
 * Lets a bubble fall off the board. Drop adds a Rigidbody2D so physics takes over, pushes the
 * bubble with a small random force pointing anywhere from left through down to right, and destroys
 * it four seconds later.
 */
using UnityEngine;

[RequireComponent(typeof(Bubble))]
public class DropEffector : MonoBehaviour
{
    private Bubble _bubble;
    private Renderer[] _renderers;

    public bool isRunning { get; private set; }

    void Awake()
    {
        _bubble = GetComponent<Bubble>();
    }

    void Start()
    {
        _renderers = GetComponentsInChildren<Renderer>();
    }

    public void Drop()
    {
        var rigidbody = gameObject.AddComponent<Rigidbody2D>();

        Quaternion quaternion = Quaternion.Euler(0, 0, Random.Range(0f, 180f));
        Vector3 dir = quaternion * Vector3.left * Random.Range(0.3f, 0.8f);
        rigidbody.AddForce(dir);

        Destroy(gameObject, 4);
    }

}
