/*
 * Nudges a bubble briefly in the direction of the forces applied to it, then moves it back. Forces
 * added during a frame are summed, and one coroutine per batch applies them at the end of that
 * frame. isRunning blocks new forces from the start of the outward move until the return move
 * completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Bubble))]
public class RippleEffector : MonoBehaviour
{
    private const float OFFSET_DISTANCE = 0.2f;
    private bool _hasSchedule;
    private const float duration = 0.1f;
    private Vector2 _force = Vector2.zero;

    public bool isRunning { get; private set; }

    public void AddForce(Vector2 force)
    {
        if (isRunning) return;

        _force += force;

        if (!_hasSchedule)
        {
            StartCoroutine(ScheduleRipple());
            _hasSchedule = true;
        }
    }

    private IEnumerator ScheduleRipple()
    {
        yield return new WaitForEndOfFrame();

        Ripple();
        isRunning = true;
        _force = Vector2.zero;
        _hasSchedule = false;
    }

    void Ripple()
    {
        // Only the direction of the summed force counts, so any non-zero force moves the bubble
        // 0.2 units. Opposite forces that cancel give a zero offset.
        Vector3 offset = _force.normalized * OFFSET_DISTANCE;

        iTween.MoveBy(gameObject,
            new Hashtable
            {
                {"amount", offset},
                {"time", duration},
                {"easetype", iTween.EaseType.easeOutQuad},
                {"oncompletetarget", gameObject},
                {"oncomplete", "OnCompleteForward"},
                {"oncompleteparams", -offset}
            });
    }

    void OnCompleteForward(object offset)
    {
        iTween.MoveBy(gameObject,
            new Hashtable
            {
                {"amount", offset},
                {"time", duration},
                {"easetype", iTween.EaseType.easeOutQuad},
                {"oncompletetarget", gameObject},
                {"oncomplete", "OnCompleteBackward"}
            });
    }

    void OnCompleteBackward()
    {
        isRunning = false;
    }
}
