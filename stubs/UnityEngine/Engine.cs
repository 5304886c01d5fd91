// Stand-in for the Unity player loop (UnityEngine.StandIn): scene roots, lifecycle messages, coroutines, Invoke, deferred Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Engine
    {
        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time)> sInvokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float time)> sDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        internal static string sPendingScene;
        internal static int sFrame;
        static float sFixedAccumulator;

        internal static void Reset()
        {
            foreach (var root in sRoots.ToArray()) DestroyNow(root);
            sRoots.Clear(); sBehaviours.Clear(); sCoroutines.Clear(); sInvokes.Clear(); sDestroys.Clear();
            sPendingScene = null;
            sFrame = 0;
            sFixedAccumulator = 0;
        }

        // ---- scene roots ----
        internal static void AddRoot(GameObject go) { if (!sRoots.Contains(go)) sRoots.Add(go); }
        internal static void RemoveRoot(GameObject go) { sRoots.Remove(go); }
        internal static bool IsRoot(GameObject go) { return sRoots.Contains(go); }
        internal static IEnumerable<GameObject> Roots() { return sRoots.Where(g => !g.mDestroyed).ToArray(); }
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var root in Roots()) Collect(root.transform, list);
            return list;
        }
        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.mChildren) Collect(c, list);
        }
        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllSceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.GetComponents(type)) yield return c;
            }
        }

        // ---- activation and lifecycle ----
        internal static List<(GameObject go, bool active)> ActiveSnapshot(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go.transform, list);
            return list.Select(g => (g, g.activeInHierarchy)).ToList();
        }

        internal static void ApplyActivation(List<(GameObject go, bool active)> before)
        {
            foreach (var (go, wasActive) in before)
            {
                if (go.mDestroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == wasActive) continue;
                foreach (var c in go.mComponents.ToArray())
                {
                    if (!(c is Behaviour b) || b.mDestroyed) continue;
                    if (now) Activate(b); else Deactivate(b);
                }
            }
        }

        internal static void Activate(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (!b.mAwoken)
            {
                b.mAwoken = true;
                if (b is MonoBehaviour mb)
                {
                    sBehaviours.Add(mb);
                    Call(mb, "Awake");
                }
            }
            if (b.mEnabled && !b.mOnEnableCalled && !b.mDestroyed && b.gameObject.activeInHierarchy)
            {
                b.mOnEnableCalled = true;
                if (b is MonoBehaviour mb) Call(mb, "OnEnable");
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (b.mOnEnableCalled)
            {
                b.mOnEnableCalled = false;
                if (b is MonoBehaviour mb) Call(mb, "OnDisable");
            }
            if (b is MonoBehaviour owner) StopCoroutine(owner, null, null);
        }

        internal static void UpdateEnabledState(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.mEnabled) Activate(b);
            else if (b.mOnEnableCalled)
            {
                b.mOnEnableCalled = false;
                if (b is MonoBehaviour mb) Call(mb, "OnDisable");
            }
        }

        // ---- messages ----
        static MethodInfo FindMethod(Type type, string name)
        {
            if (sMethods.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
            }
            sMethods[(type, name)] = found;
            return found;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            var result = Invoke(mb, m, null);
            if (result is IEnumerator routine && name == "Start") StartCoroutine(mb, routine);
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                object arg = value;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                else if (arg != null && !pt.IsInstanceOfType(arg)) arg = ConvertArg(arg, pt);
                args = new[] { arg };
            }
            Invoke(mb, m, args);
            return true;
        }

        static object ConvertArg(object arg, Type pt)
        {
            if (arg is Vector3 v3 && pt == typeof(Vector2)) return (Vector2)v3;
            if (arg is Vector2 v2 && pt == typeof(Vector3)) return (Vector3)v2;
            return Convert.ChangeType(arg, pt);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { mOwner = owner, mRoutine = routine };
            sCoroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.mLastFrame = sFrame;
            try
            {
                if (!c.mRoutine.MoveNext()) { Finish(c); return; }
            }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            var y = c.mRoutine.Current;
            c.mWait = y;
            if (y is WaitForSeconds ws) c.mResumeTime = Time.time + ws.mSeconds;
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction)) c.mWait = StartCoroutine(c.mOwner, nested);
        }

        static void Finish(Coroutine c) { c.mDone = true; sCoroutines.Remove(c); }

        enum Phase { Fixed, Update, EndOfFrame }

        static void Resume(Phase phase)
        {
            foreach (var c in sCoroutines.ToArray())
            {
                if (c.mDone) continue;
                if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                switch (c.mWait)
                {
                    case WaitForFixedUpdate _: ready = phase == Phase.Fixed; break;
                    case WaitForEndOfFrame _: ready = phase == Phase.EndOfFrame; break;
                    case WaitForSeconds _: ready = phase == Phase.Update && Time.time + 1e-4f >= c.mResumeTime; break;
                    case Coroutine nested: ready = phase == Phase.Update && nested.mDone; break;
                    case CustomYieldInstruction custom: ready = phase == Phase.Update && !custom.keepWaiting; break;
                    default: ready = phase == Phase.Update && c.mLastFrame != sFrame; break;
                }
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (var c in sCoroutines.ToArray())
            {
                if (c.mOwner != (object)owner) continue;
                if (routine != null && c != (object)routine) continue;
                if (enumerator != null && c.mRoutine != enumerator) continue;
                Finish(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) { sInvokes.Add((owner, method, Time.time + delay)); }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var inv in sInvokes.ToArray())
            {
                if (Time.time + 1e-4f < inv.time) continue;
                sInvokes.Remove(inv);
                if (!inv.owner.mDestroyed) CallMessage(inv.owner, inv.method, null);
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
            sDestroys.Add((obj, delay > 0 ? Time.time + delay : -1f));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go.transform, all);
                var behaviours = all.SelectMany(g => g.mComponents.OfType<Behaviour>()).ToList();
                foreach (var b in behaviours) if (b.mOnEnableCalled) { b.mOnEnableCalled = false; if (b is MonoBehaviour mb) Call(mb, "OnDisable"); }
                foreach (var b in behaviours) if (b.mAwoken && b is MonoBehaviour mb) Call(mb, "OnDestroy");
                if (go.transform.mParent != null) go.transform.mParent.mChildren.Remove(go.transform);
                sRoots.Remove(go);
                foreach (var g in all)
                {
                    g.mDestroyed = true;
                    foreach (var c in g.mComponents) Forget(c);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is Behaviour b && b.mOnEnableCalled) { b.mOnEnableCalled = false; if (b is MonoBehaviour mb) Call(mb, "OnDisable"); }
                if (c is MonoBehaviour m && m.mAwoken) Call(m, "OnDestroy");
                c.gameObject.mComponents.Remove(c);
                Forget(c);
            }
            else obj.mDestroyed = true;
        }

        static void Forget(Component c)
        {
            c.mDestroyed = true;
            if (c is MonoBehaviour mb)
            {
                sBehaviours.Remove(mb);
                StopCoroutine(mb, null, null);
                CancelInvoke(mb, null);
            }
        }

        static void RunDestroys()
        {
            foreach (var d in sDestroys.ToArray())
            {
                if (d.time >= 0 && Time.time + 1e-4f < d.time) continue;
                sDestroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        // ---- the frame ----
        static IEnumerable<MonoBehaviour> Running()
        {
            return sBehaviours.ToArray().Where(b => !b.mDestroyed && b.mStarted && b.mEnabled && b.gameObject.activeInHierarchy);
        }

        internal static void Step()
        {
            sFrame++;
            Time.frameCount = sFrame;
            // Time advances by exactly 1/60 s per Step, so Time.time is frame/60 whatever the
            // wall-clock time; Unity measures real elapsed time.
            Time.time = (float)(sFrame / 60.0);
            Time.deltaTime = 1f / 60f;
            Input.BeginFrame();

            foreach (var b in sBehaviours.ToArray())
            {
                if (b.mDestroyed || b.mStarted || !b.mEnabled || !b.gameObject.activeInHierarchy) continue;
                b.mStarted = true;
                Call(b, "Start");
            }

            sFixedAccumulator += Time.deltaTime;
            while (sFixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                sFixedAccumulator -= Time.fixedDeltaTime;
                // Time.time keeps the frame's value during these fixed steps, while Unity's
                // Time.time inside FixedUpdate returns Time.fixedTime.
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Running()) Call(b, "FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Resume(Phase.Fixed);
                Time.deltaTime = 1f / 60f;
            }

            foreach (var b in Running()) Call(b, "Update");
            Resume(Phase.Update);
            RunInvokes();
            foreach (var b in Running()) Call(b, "LateUpdate");
            // OnGUI is called once per frame here; Unity calls it once per GUI event, typically a
            // layout and a repaint pass each frame plus one per input event.
            foreach (var b in Running()) Call(b, "OnGUI");
            Resume(Phase.EndOfFrame);
            RunDestroys();

            if (sPendingScene != null)
            {
                var scene = sPendingScene;
                sPendingScene = null;
                LoadSceneNow(scene);
            }
            Input.EndFrame();
        }

        internal static void LoadSceneNow(string scene)
        {
            if (!sScenes.TryGetValue(scene, out var build))
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var root in Roots()) if (!root.mKeepOnLoad) DestroyNow(root);
            build();
        }
    }
}
