// Stand-in for Unity's uGUI and events (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): data holders; nothing is drawn, raycasts hit graphics by their rects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    internal sealed class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        internal readonly List<PersistentCall> mPersistent = new List<PersistentCall>();
    }

    /// Listeners set in a prefab (target object + method name) run first, then those added by code.
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }
        public void RemoveListener(UnityAction call) { mListeners.Remove(call); }
        public void RemoveAllListeners() { mListeners.Clear(); }

        public void Invoke()
        {
            foreach (var call in mPersistent.ToArray())
            {
                var go = call.target as GameObject ?? (call.target as Component)?.gameObject;
                if (go == null) continue;
                if (call.method == "SetActive") { go.SetActive((bool)call.argument); continue; }
                // Any MonoBehaviour on the target's object that answers the method takes the call,
                // and only the first one does, whereas Unity calls the method on the exact
                // component stored as the target.
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (Engine.CallMessage(mb, call.method, call.argument)) break;
            }
            foreach (var listener in mListeners.ToArray())
            {
                try { listener(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        /// <summary>
        /// This is always null in this stub, while Unity returns the currently selected object.
        /// </summary>
        public GameObject currentSelectedGameObject { get { return null; } }
        void OnEnable() { current = this; }

        /// The graphics under the point from every active raycaster, the one drawn on top first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { Raycast(eventData, raycastResults); }

        internal static void Raycast(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in Engine.SceneObjects(typeof(BaseRaycaster), false))
                if (raycaster.enabled) raycaster.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int sortingOrder;
        public int depth;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        Sprite mOverrideSprite;
        public float fillAmount = 1f;

        /// What is shown: the override when one is set, else sprite.
        public Sprite overrideSprite
        {
            get { return mOverrideSprite != null ? mOverrideSprite : sprite; }
            set { mOverrideSprite = value; }
        }

        public void SetNativeSize()
        {
            if (overrideSprite != null && rectTransform != null) rectTransform.sizeDelta = overrideSprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;

        string[] Lines { get { return (text ?? string.Empty).Split('\n'); } }
        /// <summary>
        /// Both sizes are estimated from the character count and font size here, unlike Unity,
        /// which measures the text with its font.
        /// </summary>
        public float preferredWidth { get { return Lines.Max(l => l.Length) * fontSize * 0.5f; } }
        public float preferredHeight { get { return Lines.Length * fontSize * 1.2f; } }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }
        public float scaleFactor = 1f;
        public float dynamicPixelsPerUnit = 1f;
        public float defaultSpriteDPI = 96f;
        public float referencePixelsPerUnit = 100f;
        public Unit physicalUnit = Unit.Points;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// Adds the active graphics of its canvas whose rect holds the screen point, canvases drawn in sorting order,
        /// graphics in hierarchy order; a disabled canvas hides its graphics.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.enabled || !gameObject.activeInHierarchy) return;
            var world = ScreenToWorld(eventData.position);
            int depth = 0;
            foreach (var graphic in GetComponentsInChildren<Graphic>())
            {
                depth++;
                var nearest = graphic.GetComponentInParent<Canvas>();
                // Every enabled graphic can be hit in this stub, while Unity also skips graphics
                // whose raycastTarget is off.
                if (!graphic.enabled || graphic.rectTransform == null || !Shown(graphic.transform)) continue;
                if (!graphic.rectTransform.rect.Contains(graphic.transform.InverseTransformPoint(world))) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    sortingOrder = canvas.sortingOrder * 10000 + (nearest != canvas ? nearest.sortingOrder : 0),
                    depth = depth,
                });
            }
        }

        bool Shown(Transform t)
        {
            for (; t != transform.parent; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas c && !c.enabled) return false;
            return true;
        }

        // the canvas covers the screen: its rect is the screen scaled
        Vector2 Size { get { return ((RectTransform)transform).sizeDelta; } }

        internal Vector3 ScreenToWorld(Vector2 p)
        {
            return transform.TransformPoint(new Vector3((p.x / Screen.width - 0.5f) * Size.x, (p.y / Screen.height - 0.5f) * Size.y, 0));
        }

        internal Vector2 WorldToScreen(Vector3 world)
        {
            var local = transform.InverseTransformPoint(world);
            return new Vector2((local.x / Size.x + 0.5f) * Screen.width, (local.y / Size.y + 0.5f) * Screen.height);
        }
    }
}
