/*
 * Lazily creates a persistent singleton that marks a set of bubbles by placing one pooled tip
 * object over each. ShowTip grows the pool from a Resources prefab only when it is given more
 * bubbles than there are pooled objects. It then positions and shows one object per bubble and
 * hides the rest, and a null or empty array hides everything. Pooled objects are children of the
 * controller and are kept for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeamTipController : MonoBehaviour
{
    private static BeamTipController instance;
    public static BeamTipController Instance
    {
        get
        {
            // The double-checked lock makes only the first access create the GameObject, which
            // then survives scene loads.
            if (instance == null)
            {
                lock (_lock)
                {
                    if (instance == null)
                    {
						var singleton = new GameObject("BeamTipController");
						instance = singleton.AddComponent<BeamTipController>();
        	            DontDestroyOnLoad(singleton);
                    }
                }
            }
            return instance;
        }
    }
    private static object _lock = new object();

    private const string path = "Bubbles/BeamTipBubble"; //导弹闪烁
	private List<GameObject> renderObjs = new List<GameObject>();

    public void ShowTip(Bubble[] bubbles)
    {
        if (bubbles == null || bubbles.Length == 0)
        {
            HideAll();
            return;
        }
        // The prefab is loaded only when the pool must grow; for example, 3 pooled objects and 5
        // bubbles adds 2.
        if (renderObjs.Count < bubbles.Length)
        {
            GameObject gameObj = Resources.Load<GameObject>(path);
            var count = bubbles.Length - renderObjs.Count;
            for(var i = 0; i < count; i++)
            {
                renderObjs.Add(Instantiate(gameObj, this.transform));
            }
        }
        for (int i = 0; i < renderObjs.Count; i++)
        {
            if (i < bubbles.Length)
            {
                renderObjs[i].transform.position = bubbles[i].transform.position;
                renderObjs[i].SetActive(true);
            }
            else
            {
                renderObjs[i].SetActive(false);
            }
        }
    }

    private void HideAll()
    {
        for (int i = 0; i < renderObjs.Count; i++)
        {
            renderObjs[i].SetActive(false);
        }
    }

}
