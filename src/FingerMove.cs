/*
 * Slides the object at speed for moveTime seconds, reverses, slides back, then deactivates itself.
 * ResetParam rearms the timers for the next activation.
 */
using UnityEngine;

public class FingerMove : MonoBehaviour
{
	public bool pause = false;
	public float moveTime;
	public Vector3 speed;
	private float currentTime = 0;
	private int counter = 0;
	
	
	void Update()
	{
		if (currentTime < moveTime)
		{
			transform.position += speed * Time.deltaTime;
			currentTime += Time.deltaTime;
		}
		else
		{
			speed = -speed;
			currentTime = 0;
            counter++;
            // After two legs the speed has been flipped twice, so it points in its original
            // direction again.
            if (counter >= 2)
            {
                counter = 0;
                pause = true;
                this.gameObject.SetActive(false);
            }
		}
	}
	
	public void ResetParam()
	{
		 currentTime = 0;
		 counter = 0;
		 pause = false;
	}
}
