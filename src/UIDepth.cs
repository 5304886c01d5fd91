/*
 * Sets draw order for a subtree. ApplySortingOrderInViewTree visits each UIDepth and passes it a
 * root order. Start applies root 0 only if no root order was applied earlier.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour {

    public int order;
    public bool isUI = false;

    private int rootOrder = -1;

    void Start() {
        if (rootOrder < 0) {
            SetOrder(rootOrder = 0);
        }
    }

    private void SetOrder(int rootOrder) {

        if (isUI) {
            var c = GetComponent<Canvas>();
            if (c == null) c = gameObject.AddComponent<Canvas>();
            c.overrideSorting = true;
            // UI elements get an absolute order, so order 3 under root 10 sorts at 13.
            c.sortingOrder = this.order + rootOrder;
        } else {
            // Shifts renderers by the change in root order, treating the unset -1 as 0: a change
            // from 0 to 10 adds 10, then 10 to 15 adds 5.
            SetRenderOrder(transform, rootOrder - Mathf.Max(this.rootOrder, 0));
        }

        this.rootOrder = rootOrder;
    }

    private static void SetRenderOrder(Transform t, int rootOrderDelta)
    {
        var sprite = t.GetComponent<Renderer>();
        if (sprite != null) {
            sprite.sortingOrder = sprite.sortingOrder + rootOrderDelta;
        }

        for (int i = 0; i < t.childCount; i++)
        {
            SetRenderOrder(t.GetChild(i), rootOrderDelta);
        }
    }

    public static void ApplySortingOrderInViewTree(Transform t, int rootOrder) {
        var ui = t.GetComponent<UIDepth>();
        if (ui != null)
        {
            ui.SetOrder(rootOrder);
        }

        for (int i = 0; i < t.childCount; i++)
        {
            ApplySortingOrderInViewTree(t.GetChild(i), rootOrder);
        }
    }
}
