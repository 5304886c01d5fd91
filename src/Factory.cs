using UnityEngine;
public class Factory : MonoBehaviour
{
    private static Factory _instance;
    public static Factory Instance
    {
        get { return _instance; }
    }

    [SerializeField]
    private GameObject _bubblePrefab;

    int count;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so the most recently awakened Factory
        // becomes Instance.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public GameObject CreateBubble()
    {
        GameObject b = Instantiate(_bubblePrefab);
        // The count is pre-incremented, so names run bubble1, bubble2, and so on for each Factory
        // object.
        b.name = "bubble" + (++count);
        return b;
    }

}
