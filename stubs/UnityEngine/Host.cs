// Stand-in for the Unity player's host side (UnityEngine.StandIn, not Unity API): scenes, frames, touches, keys, reset, screen dump.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        /// Every line logged through Debug, and the error lines among them.
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        public static void RegisterScene(string name, Action build) { Engine.sScenes[name] = build; }

        /// Loads a scene at once (the player's first scene).
        public static void LoadScene(string name) { Engine.LoadSceneNow(name); }

        public static void Step() { Engine.Step(); }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds * 60f);
            for (int i = 0; i < frames; i++) Engine.Step();
        }


        public static void TouchDown(Vector2 screenPoint) { Input.sPendingDown = true; Input.sPendingPosition = screenPoint; }
        public static void TouchMove(Vector2 screenPoint) { Input.sPendingPosition = screenPoint; }
        public static void TouchUp() { Input.sPendingUp = true; }

        /// A finger down at the screen point for one frame, lifted the next.
        public static void Tap(Vector2 screenPoint)
        {
            TouchDown(screenPoint);
            Step();
            TouchUp();
            Step();
        }

        /// The key is down for one frame.
        public static void PressKey(KeyCode key)
        {
            Input.sKeysDown.Add(key);
            Step();
        }

        /// Clears the scene, time, input, prefs kept in memory and loaded resources (for tests).
        public static void Reset()
        {
            Engine.Reset();
            Engine.sScenes.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.EndFrame();
            Input.sTouch = null;
            PlayerPrefs.Reset();
            Resources.sCache.Clear();
            Log.Clear();
            Errors.Clear();
        }

        /// The active objects below the named one (all roots when null), one a line, indented: name,
        /// world position of non-UI objects, screen pixel of UI objects' centres, sprite name, Text contents.
        public static string Dump(string name = null)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> tops = Engine.Roots();
            if (!string.IsNullOrEmpty(name))
            {
                var found = Engine.AllSceneObjects().LastOrDefault(g => g.activeInHierarchy
                    && (g.name == name || PathOf(g.transform).EndsWith("/" + name)));
                if (found == null) return "nothing named " + name + "\n";
                tops = new[] { found };
            }
            foreach (var top in tops) if (top.activeInHierarchy) Dump(top.transform, 0, sb);
            return sb.ToString();
        }

        internal static string PathOf(Transform t) { return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name; }

        static void Dump(Transform t, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(t.name);
            if (!(t is RectTransform))
            {
                var p = t.position;
                sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##})", p.x, p.y));
            }
            else if (t.GetComponentInParent<GraphicRaycaster>() is GraphicRaycaster raycaster)
            {
                var p = raycaster.WorldToScreen(t.position);
                sb.Append(string.Format(CultureInfo.InvariantCulture, " @({0:0}, {1:0})", p.x, p.y));
            }
            var sr = t.GetComponent<SpriteRenderer>();
            if (sr != null && sr.enabled && sr.sprite != null) sb.Append(" [").Append(sr.sprite.name).Append(']');
            var image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.overrideSprite != null) sb.Append(" [").Append(image.overrideSprite.name).Append(']');
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append(" \"").Append((text.text ?? "").Replace("\n", "\\n")).Append('"');
            sb.Append('\n');
            foreach (Transform c in t) if (c.gameObject.activeSelf) Dump(c, depth + 1, sb);
        }

        /// Invokes onClick of the newest active, interactable Button whose scene path ends with the name and that a touch
        /// at its centre would reach (on screen, not under another graphic); false when none.
        public static bool Click(string name)
        {
            var button = Engine.SceneObjects(typeof(Button), false).Cast<Button>()
                .Where(b => b.interactable && (b.name == name || PathOf(b.transform).EndsWith("/" + name)) && Reachable(b))
                .OrderBy(b => b.GetInstanceID()).LastOrDefault();
            if (button == null) return false;
            button.onClick.Invoke();
            return true;
        }

        static bool Reachable(Button button)
        {
            var raycaster = button.GetComponentInParent<GraphicRaycaster>();
            if (raycaster == null) return false;
            var point = raycaster.WorldToScreen(button.transform.position);
            if (point.x < 0 || point.x >= Screen.width || point.y < 0 || point.y >= Screen.height) return false;
            var hits = new List<EventSystems.RaycastResult>();
            EventSystems.EventSystem.Raycast(new EventSystems.PointerEventData(null) { position = point }, hits);
            return hits.Count > 0 && hits[0].gameObject.transform.IsChildOf(button.transform);
        }
    }
}
