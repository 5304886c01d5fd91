/*
 * Base component with empty, overridable hooks for an animation's start, progress and end.
 */
using UnityEngine;

public class UIAnimationListener : MonoBehaviour {

	public virtual void OnAnimationStart(UIAnimation anim){}

	public virtual void OnAnimation(UIAnimation anim){}
	
	public virtual void OnAnimationEnd(UIAnimation anim){}
}
