/*
 * Relays an animation-end callback, called by name as a Unity animation event, to whoever
 * subscribed through the static Instance set in Awake.
 */
using System;
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
    public static AnimationEvent Instance { get; private set; }

    public event Action OnAnimationEndHnadler;

    private void Awake()
    {
        Instance = this;
    }

    void OnAnimationEnd()
    {
        if (OnAnimationEndHnadler != null)
        {
            OnAnimationEndHnadler();
        }
    }
}
