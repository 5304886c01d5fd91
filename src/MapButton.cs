/*
 * Slides a map navigation button off screen and back with iTween, by a distance computed in Start
 * from the canvas and camera sizes. Hide always restarts from the recorded start position, while
 * Show moves back from wherever the button currently is.
 */
using UnityEngine;
using System.Collections;

public class MapButton : MonoBehaviour
{
    public enum OrientationType
    {
        Right,
        Left,
    }

    float mMoveDist;

    public OrientationType m_Orientation = OrientationType.Right;

    Vector3 mStartPosition;

    Canvas mCanvas;

    Camera mCamera;

    /// <summary>
    /// Tracks the slide state so repeated Hide or Show calls do not stack moves.
    /// </summary>
    bool isHide = false;

	// Use this for initialization
	void Start () {
        mCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        mCanvas = GameObject.FindWithTag("MainCanvas").GetComponent<Canvas>();

        // Canvas units per world unit: half the canvas height divided by the camera's orthographic
        // size; for example, height 1920 and size 9.6 give 100.
        float ratio;
        //camera 正交
        ratio = (mCanvas.transform as RectTransform).rect.height / 2 / (mCamera != null ? mCamera.orthographicSize : 9.6f);
      
        // The button width plus a 20 unit margin, converted to world units; a width of 180 at
        // ratio 100 gives 2.
        mMoveDist = ((transform as RectTransform).rect.width + 20) / ratio;
        mStartPosition = transform.position;
    }

    public void Show()
    {
        // Runs only when no tween is active and the button is hidden, so a Show during the
        // slide-out is ignored.
        if (iTween.Count(gameObject) == 0 && isHide)
        {
            // Left-oriented buttons move right by the distance and right-oriented ones move left,
            // reversing Hide.
            iTween.MoveTo(gameObject, new Hashtable() {
            {"position",new Vector3(transform.position.x - ((m_Orientation == OrientationType.Left) ? -mMoveDist : mMoveDist),transform.position.y, transform.position.z)},
            {"speed",10f},
            {"easetype", iTween.EaseType.linear}});
            isHide = false;
        }
    }

    public void Hide()
    {
        if (isHide)
            return;

        // Any running tween is stopped and the position reset, so Hide always starts from the
        // start position.
        if(iTween.Count(gameObject) != 0)
            iTween.Stop(gameObject);

        transform.position = mStartPosition;
        iTween.MoveTo(gameObject, new Hashtable()
        {
            {"position",new Vector3(transform.position.x + ((m_Orientation == OrientationType.Left) ? -mMoveDist : mMoveDist), transform.position.y, transform.position.z)},
            {"speed",10f},
            {"easetype", iTween.EaseType.linear}});
        isHide = true;
    }
}
