/*
 * Delegate type for a handler given the clicked GameObject.
 */
using UnityEngine;

public delegate void OnClickDelegate(GameObject go);
