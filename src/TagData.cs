/*
 * Attaches an int and an unserialized object reference to a GameObject.
 */
using System;
using UnityEngine;

public class TagData : MonoBehaviour {
    public int data;

    [NonSerialized]
    public System.Object obj;
}
