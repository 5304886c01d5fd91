/*
 * Enlarges the main orthographic camera on screens taller than the reference aspect, keeping the
 * visible width fixed.
 */
using UnityEngine;

public class CameraAdjust : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        //调整摄像机大小
        float aspect = (float)Screen.height / (float)Screen.width;
        // For example, 1920x1080 gives 1.778 * 10.79 / 2 ≈ 9.59, which is under 9.6, so the size
        // is left as set.
        float fixSize = aspect * 10.79157f / 2;
        Debug.Log("fixSize:" + fixSize);
        if (fixSize > 9.6f)
            Camera.main.orthographicSize = fixSize;
	}

}
