/*
 * Moves a shot bubble across the board and predicts its path for aiming. Both jobs share
 * NormalShootStep, which circle-casts from a point along a direction and returns the bubble or
 * wall struck together with the circle's centre at contact. Prediction loops over these steps at
 * once, while a real shot chains one iTween move per step through oncomplete callbacks. Beam shots
 * use BeamShootStep, which runs to the farthest hit. The trail made at shot time is kept in a
 * field until DestroyTrailDelay removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Bubble))]
public class BubbleMovement : MonoBehaviour
{
    private const float SHOOTING_VELOCITY = 30f;
    private GameObject _trail;

    public Bubble bubble { get; private set; }

    void Awake()
    {
        bubble = GetComponent<Bubble>();
    }

    /// <summary>
    /// Returns the points the bubble centre passes through, starting at its current position. The
    /// Vector2 argument is widened to a Vector3 with z of zero for the helpers.
    /// </summary>
    public Vector3[] PredictPath(Vector2 velocity)
    {
        if (bubble.superPower == Bubble.SuperPower.Beam)
        {
            return PredictBeamPath(velocity);
        }
        return PredictNormalPath(velocity);
    }

    private Vector3[] PredictNormalPath(Vector3 dir)
    {
        var myPos = transform.position;
        Vector2 pos = new Vector2(myPos.x, myPos.y);
        Vector2 velocity = new Vector2(dir.x, dir.y);
        var bouncePath = new List<Vector3>();
        Vector2 beforeStepPos = default(Vector2);
        bouncePath.Add(myPos);
        // Each pass adds one stop point. The loop ends when nothing is hit, when a bubble is hit,
        // or at TopBorder or BottomCollectBorder. Any other collider is bounced off, and the next
        // cast starts from the stop point with the bounced velocity.
        while (true)
        {
            var hit = NormalShootStep(pos, velocity, ref beforeStepPos);
            if (hit == null)
            {
                break;
            }
            bouncePath.Add(beforeStepPos);
            /* For collect ball path*/
            if (hit.Value.collider.gameObject.layer == LayerMask.NameToLayer("Bubbles"))
            {
                break;
            }
            if(hit.Value.collider.name == "TopBorder" || hit.Value.collider.name == "BottomCollectBorder")
            {
                break;
            }
            velocity = velocity.FullyBounce(hit.Value.normal.normalized);
            pos = beforeStepPos;
        }
        return bouncePath.ToArray();
    }

    private Vector3[] PredictBeamPath(Vector3 dir)
    {
        Vector2 beforeStepPos = default(Vector2);
        // Only the end point is used here. If the cast hits nothing, beforeStepPos keeps its
        // default value.
        var hit = BeamShootStep(transform.position, dir, ref beforeStepPos);        
        return new Vector3[] { transform.position, beforeStepPos };
    }

    void ChangeSort()
    {
        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.BUBBLE_SORTING_ORDER;
    }

    void AddTrail()
    {
        // Loads the trail prefab from Resources and parents it at the bubble's centre. It then
        // switches on the child whose name matches each of the bubble's colours.
        _trail = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "BubbleTrail"));
        _trail.transform.parent = transform;
        _trail.transform.localPosition = Vector3.zero;

        if (bubble.bubbleModel.colors != null)
        {
            for(int i=0; i < bubble.bubbleModel.colors.Length; i++)
            {
                _trail.transform.Find(bubble.bubbleModel.colors[i].ToString()).gameObject.SetActive(true);
            }
        }
    }

    public void ShootBubble(Vector2 dir)
    {
        // Beam bubbles skip the tween and the trail and hand the direction straight to
        // BubbleStopped.
        if(bubble.superPower == Bubble.SuperPower.Beam)
        {
            bubble.BubbleStopped(dir);
            return;
        }
        
        AddTrail();
        // The sorting order changes a tenth of a second after the shot, called by name through
        // Invoke.
        Invoke("ChangeSort", 0.1f);
        GameMain.Instance.PlaySound("shoot");
        MoveNormalSegment(dir);
    }

    private void MoveNormalSegment(Vector2 dir)
    {
        Vector2 stepEnd = default(Vector2);
        var hit = NormalShootStep(bubble.transform.position, dir, ref stepEnd);

        // The tween is named so it can be found by name. Setting speed instead of time makes the
        // duration follow the segment length: a 6-unit segment takes 0.2 s at 30.
        var ht = new Hashtable
        {
            { "name", "BubbleMovement" },
            { "position", new Vector3(stepEnd.x, stepEnd.y, bubble.transform.position.z) },
            { "speed", SHOOTING_VELOCITY},
            { "easetype", iTween.EaseType.linear}
        };

        // A wall other than the two named borders means another leg, and the callback re-enters
        // MoveNormalSegmentSecond with the bounced direction. Otherwise the flight ends with
        // BubbleEndBottom at the bottom border, or with BubbleStopped given the direction scaled
        // by the speed.
        if (hit != null && hit.Value.collider.gameObject.layer != LayerMask.NameToLayer("Bubbles")
            && hit.Value.collider.gameObject.name != "TopBorder"
            && hit.Value.collider.gameObject.name != "BottomCollectBorder")
        {
            ht.Add("oncompletetarget", gameObject);
            ht.Add("oncompleteparams", dir.FullyBounce(hit.Value.normal));
            ht.Add("oncomplete", "MoveNormalSegmentSecond");

        }
        else
        {
            /* Normal Segment Ending */
            ht.Add("oncompletetarget", bubble.gameObject);
            if(hit != null && hit.Value.collider.gameObject.name == "BottomCollectBorder")
            {
                ht.Add("oncomplete", "BubbleEndBottom");
            }
            else
            {
                ht.Add("oncompleteparams", dir * SHOOTING_VELOCITY);
                ht.Add("oncomplete", "BubbleStopped");
            }  
        }

        iTween.MoveTo(gameObject, ht);
    }

    /// <summary>
    /// Callback for each rebound leg. It repeats the first segment's logic plus a rebound sound,
    /// and keeps chaining itself until a bubble, a named border or no hit ends the flight.
    /// </summary>
    private void MoveNormalSegmentSecond(Vector2 dir)
    {
        GameMain.Instance.PlaySound("rebound");

        Vector2 stepEnd = default(Vector2);
        var hit = NormalShootStep(bubble.transform.position, dir, ref stepEnd);

        var ht = new Hashtable
        {
            { "name", "BubbleMovement" },
            { "position", new Vector3(stepEnd.x, stepEnd.y, bubble.transform.position.z) },
            { "speed", SHOOTING_VELOCITY},
            { "easetype", iTween.EaseType.linear}
        };

        if (hit != null && hit.Value.collider.gameObject.layer != LayerMask.NameToLayer("Bubbles")
            && hit.Value.collider.gameObject.name != "TopBorder"
            && hit.Value.collider.gameObject.name != "BottomCollectBorder")
        {
            ht.Add("oncompletetarget", gameObject);
            ht.Add("oncompleteparams", dir.FullyBounce(hit.Value.normal));
            ht.Add("oncomplete", "MoveNormalSegmentSecond");

        }
        else
        {
            /* Normal Segment Ending */
            ht.Add("oncompletetarget", bubble.gameObject);
            if (hit != null && hit.Value.collider.gameObject.name == "BottomCollectBorder")
            {
                ht.Add("oncomplete", "BubbleEndBottom");
            }
            else
            {
                ht.Add("oncompleteparams", dir * SHOOTING_VELOCITY);
                ht.Add("oncomplete", "BubbleStopped");
            }
        }

        iTween.MoveTo(gameObject, ht);
    }

    /// <summary>
    /// Makes a single tween to the farthest hit on the beam line. BeamUpdate is called every frame
    /// and BubbleStopped at the end.
    /// </summary>
    private void MoveBeam(Vector2 dir)
    {
        Vector2 stepEnd = default(Vector2);
        var hit = BeamShootStep(bubble.transform.position, dir, ref stepEnd);

        var ht = new Hashtable
        {
            {"name", "BubbleMovement"},
            {"position", new Vector3(stepEnd.x, stepEnd.y, transform.position.z)},
            {"speed", SHOOTING_VELOCITY},
            {"easetype", iTween.EaseType.linear},
            {"oncompletetarget", bubble.gameObject},
            {"oncomplete", "BubbleStopped"},
            {"oncompleteparams", dir * SHOOTING_VELOCITY},
            {"onupdatetarget", bubble.gameObject},
            {"onupdate", "BeamUpdate"},
            {"onupdateparams", dir * SHOOTING_VELOCITY},
        };

        iTween.MoveTo(gameObject, ht);
    }

    /// <summary>
    /// Finds where a bubble moving from pos along velocity first stops. stepEnd is the contact
    /// point pushed out along the normal by the collider radius: a hit at (0, 5) with normal (0,
    /// -1) and radius 0.5 gives (0, 4.5). stepEnd is untouched when nothing is hit.
    /// </summary>
    private RaycastHit2D? NormalShootStep(Vector2 pos, Vector2 velocity, ref Vector2 stepEnd)
    {
        var bubbleRadius = bubble.collider.radius;
        RaycastHit2D? hit = null;

        // The first cast uses the pre-shot radius and falls back to the collider radius when it
        // misses. The target bubble can therefore be chosen with either size.
        var hitCast = Physics2D.CircleCast(pos, Bubble.radiusBeforeShoot, velocity, Mathf.Infinity, LayerMask.GetMask("Bubbles"));
        if (hitCast.collider == null)
        {
            hitCast = Physics2D.CircleCast(pos, bubbleRadius, velocity, Mathf.Infinity, LayerMask.GetMask("Bubbles"));
        }

        var hitCast2 = Physics2D.CircleCast(pos, bubbleRadius, velocity, Mathf.Infinity, LayerMask.GetMask("Bounds"));
        if (hitCast.collider != null)
        {
            // CircleCastAll orders hits by distance, so a wall nearer than the chosen bubble wins.
            // Otherwise the matching hit from this collider-radius cast is used. If neither
            // matches, hit stays null.
            var hits = Physics2D.CircleCastAll(pos, bubbleRadius, velocity, Mathf.Infinity, LayerMask.GetMask("Bubbles", "Bounds"));

            foreach (var castHit in hits)
            {
                if (hit != null)
                {
                    continue;
                }
                if (castHit.collider.gameObject.layer == LayerMask.NameToLayer("Bounds"))
                {
                    hit = castHit;
                    break;
                }
                else if (castHit.collider == hitCast.collider)
                {
                    hit = castHit;
                    break;
                }
            }
        }
        else if (hitCast2.collider != null)
        {
            hit = hitCast2;
        }

        if (hit != null && hit.HasValue)
        {
            stepEnd = hit.Value.point + hit.Value.normal.normalized * bubbleRadius;
        }

        return hit;
    }

    /// <summary>
    /// Sweeps through every bubble and wall on the line and returns only the last, farthest hit,
    /// setting stepEnd as NormalShootStep does. With no hits it returns null and leaves stepEnd
    /// unchanged.
    /// </summary>
    private RaycastHit2D? BeamShootStep(Vector2 pos, Vector2 velocity, ref Vector2 stepEnd)
    {
        var bubbleRadius = bubble.collider.radius;

        var hits = Physics2D.CircleCastAll(pos, bubbleRadius, velocity, Mathf.Infinity, LayerMask.GetMask("Bubbles", "Bounds"));
        int count = 0;
        foreach (var castHit in hits)
        {
            if (count == hits.Length - 1)
            {
                stepEnd = castHit.point + castHit.normal.normalized * bubbleRadius;
                return castHit;
            }
            count++;
        }
        return null;
    }

    internal void DestroyTrailDelay()
    {
        StartCoroutine(DestroyTrail());
    }

    /// <summary>
    /// Waits 0.2 s before destroying the trail.
    /// </summary>
    IEnumerator DestroyTrail()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(_trail);
    }
}
