/*
 * Destroys its GameObject two seconds of scaled game time after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DestroyDelay : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(DestroySelf());
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(2);
        Destroy(this.gameObject);
    }
}
