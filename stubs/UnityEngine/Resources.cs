// Stand-in for Unity's Resources folder, prefab/asset deserialisation and Instantiate (UnityEngine): JSON prefabs and assets under Assets/Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        static string sRoot;
        static readonly string[] sExtensions = { ".prefab", ".asset", ".png", ".wav", ".csv", ".txt", ".json" };

        /// Assets/Resources, found by walking up from the current directory (then from the program's own folder).
        internal static string Root
        {
            get
            {
                if (sRoot != null) return sRoot;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        var candidate = Path.Combine(dir.FullName, "Assets", "Resources");
                        if (Directory.Exists(candidate)) return sRoot = candidate;
                    }
                }
                throw new DirectoryNotFoundException("Assets/Resources not found above " + Directory.GetCurrentDirectory());
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// Unity searches every folder named Resources and loads imported assets; here only the one
        /// Assets/Resources folder is searched, for the file extensions listed above.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            foreach (var ext in sExtensions)
            {
                var file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                bool wantsTexture = typeof(Texture).IsAssignableFrom(type);
                var key = path + ext + (wantsTexture ? "|texture" : "");
                if (!sCache.TryGetValue(key, out var asset))
                {
                    asset = LoadFile(file, ext, wantsTexture);
                    asset.name = Path.GetFileName(path);
                    sCache[key] = asset;
                }
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject template && typeof(Component).IsAssignableFrom(type)) return template.GetComponent(type);
            }
            return null;
        }

        static Object LoadFile(string file, string ext, bool wantsTexture)
        {
            switch (ext)
            {
                // Prefabs and assets are read as JSON text here, while Unity's own .prefab and
                // .asset files are YAML.
                case ".prefab": return Serializer.LoadPrefab(File.ReadAllText(file));
                case ".asset": return Serializer.LoadAsset(File.ReadAllText(file));
                case ".png":
                    var bytes = File.ReadAllBytes(file);
                    // Only the image's width and height are taken from the file; the bytes are not
                    // used for pixel data, unlike Unity, which imports the image itself.
                    int w = ReadBigEndian(bytes, 16), h = ReadBigEndian(bytes, 20);
                    var texture = new Texture2D(w, h);
                    if (wantsTexture) return texture;
                    // The sprite always covers the whole texture, and no sprite import settings
                    // such as pivot or pixels per unit are applied as they are in Unity.
                    return new Sprite { texture = texture, rect = new Rect(0, 0, w, h) };
                // A .wav file gives an empty AudioClip and is never read, unlike Unity, which
                // imports the audio data.
                case ".wav": return new AudioClip();
                // Unity also imports files such as .bytes and .xml as TextAssets, and those
                // extensions are not searched here.
                default: return new TextAsset(File.ReadAllText(file));
            }
        }

        static int ReadBigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }

    public static class JsonUtility
    {
        /// The fields Unity would serialise, as JSON (enums as numbers, object references as null).
        public static string ToJson(object obj)
        {
            var stream = new MemoryStream();
            // Unity writes a reference to a UnityEngine.Object as an object holding its instance
            // ID rather than as null.
            using (var writer = new Utf8JsonWriter(stream)) Serializer.Write(writer, obj, true);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        /// <summary>
        /// Unity returns the file's raw bytes, whereas here the stored text is encoded again as
        /// UTF-8.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
}

namespace UnityEngine.StandIn
{
    /// Builds prefabs and assets from their JSON, and deep-copies objects for Instantiate.
    internal static class Serializer
    {
        static readonly JsonDocumentOptions sOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static Dictionary<string, Type> sTypes;

        static Type FindType(string name)
        {
            if (sTypes == null)
            {
                try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                sTypes = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) { sTypes[t.FullName] = t; sTypes.TryAdd(t.Name, t); }
                }
            }
            return sTypes.TryGetValue(name, out var found) ? found : throw new InvalidDataException("Unknown type " + name);
        }

        // ---- loading ----
        internal static GameObject LoadPrefab(string json)
        {
            using var doc = JsonDocument.Parse(json, sOptions);
            var pending = new List<(Component, JsonElement)>();
            var root = BuildNode(doc.RootElement, null, pending);
            foreach (var (component, node) in pending) Assign(component, node, root);
            return root;
        }

        internal static ScriptableObject LoadAsset(string json)
        {
            using var doc = JsonDocument.Parse(json, sOptions);
            var asset = ScriptableObject.CreateInstance(FindType(doc.RootElement.GetProperty("type").GetString()));
            Assign(asset, doc.RootElement, null);
            return asset;
        }

        static GameObject BuildNode(JsonElement n, Transform parent, List<(Component, JsonElement)> pending)
        {
            bool isRect = n.TryGetProperty("rect", out var rect);
            var go = new GameObject(n.TryGetProperty("name", out var name) ? name.GetString() : "GameObject", isRect, true);
            if (parent != null) { go.transform.mParent = parent; parent.mChildren.Add(go.transform); }
            if (n.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (n.TryGetProperty("layer", out var layer)) go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
            if (n.TryGetProperty("active", out var active)) go.mActiveSelf = active.GetBoolean();
            var t = go.transform;
            if (n.TryGetProperty("position", out var p)) t.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (n.TryGetProperty("rotation", out var r)) t.localRotation = Quaternion.Euler((Vector3)Convert(r, typeof(Vector3), null));
            if (n.TryGetProperty("scale", out var s)) t.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (isRect)
            {
                var rt = (RectTransform)t;
                if (rect.TryGetProperty("sizeDelta", out var size)) rt.sizeDelta = (Vector2)Convert(size, typeof(Vector2), null);
                if (rect.TryGetProperty("anchoredPosition", out var ap)) rt.anchoredPosition = (Vector2)Convert(ap, typeof(Vector2), null);
            }
            if (n.TryGetProperty("components", out var components))
            {
                foreach (var c in components.EnumerateArray())
                {
                    var component = (Component)Activator.CreateInstance(FindType(c.GetProperty("type").GetString()), true);
                    component.mGameObject = go;
                    go.mComponents.Add(component);
                    if (component is Behaviour b && c.TryGetProperty("enabled", out var en)) b.mEnabled = en.GetBoolean();
                    if (component is Renderer rd && c.TryGetProperty("enabled", out var ren)) rd.enabled = ren.GetBoolean();
                    pending.Add((component, c));
                }
            }
            if (n.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) BuildNode(child, go.transform, pending);
            return go;
        }

        static void Assign(object target, JsonElement node, GameObject root)
        {
            foreach (var prop in node.EnumerateObject())
            {
                if (prop.Name == "type" || prop.Name == "enabled") continue;
                var (type, set) = Member(target.GetType(), prop.Name);
                if (set == null) throw new InvalidDataException(target.GetType().Name + " has no field " + prop.Name);
                set(target, Convert(prop.Value, type, root));
            }
        }

        static (Type, Action<object, object>) Member(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, flags);
                if (f != null) return (f.FieldType, f.SetValue);
                var p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite) return (p.PropertyType, p.SetValue);
            }
            return (null, null);
        }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt32());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t);
            if (t == typeof(LayerMask))
                return (LayerMask)(v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.GetMask(v.EnumerateArray().Select(e => e.GetString()).ToArray()));
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Vector2Int) || t == typeof(Rect))
            {
                var f = v.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                float At(int i, float d) { return i < f.Length ? f[i] : d; }
                if (t == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (t == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (t == typeof(Vector2Int)) return new Vector2Int((int)At(0, 0), (int)At(1, 0));
                if (t == typeof(Rect)) return new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var s = v.GetString();
                if (s.StartsWith("@")) return Resources.Load(s.Substring(1), t) ?? throw new InvalidDataException("Missing resource " + s);
                return Resolve(root, s, t);
            }
            if (t.IsArray)
            {
                var items = v.EnumerateArray().ToArray();
                var array = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], t.GetElementType(), root), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in v.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0], root));
                return list;
            }
            var instance = Activator.CreateInstance(t, true);
            if (instance is UnityEventBase ev)
            {
                foreach (var call in v.EnumerateArray())
                {
                    var target = (GameObject)Resolve(root, call.GetProperty("target").GetString(), typeof(GameObject));
                    object arg = null;
                    if (call.TryGetProperty("arg", out var a))
                        arg = a.ValueKind == JsonValueKind.True || a.ValueKind == JsonValueKind.False ? a.GetBoolean()
                            : a.ValueKind == JsonValueKind.Number ? (object)a.GetSingle() : a.GetString();
                    ev.mPersistent.Add(new PersistentCall { target = target, method = call.GetProperty("method").GetString(), argument = arg });
                }
                return ev;
            }
            Assign(instance, v, root);
            return instance;
        }

        static object Resolve(GameObject root, string reference, Type t)
        {
            if (root == null || !reference.StartsWith("#")) throw new InvalidDataException("Bad reference " + reference);
            var path = reference.Substring(1);
            var found = path.Length == 0 ? root.transform : root.transform.Find(path);
            if (found == null) throw new InvalidDataException("No object at " + reference);
            if (t == typeof(GameObject) || t == typeof(Object)) return found.gameObject;
            if (t.IsInstanceOfType(found)) return found;
            return found.GetComponent(t) ?? throw new InvalidDataException("No " + t.Name + " at " + reference);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>(), false);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var clone = CopyHierarchy(sourceGo.transform, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
            foreach (var pair in map) if (pair.Value is GameObject g) g.mTemplate = false;
            if (parent == null) Engine.AddRoot(clone);
            else { clone.transform.mParent = parent; parent.mChildren.Add(clone.transform); }
            var all = new List<GameObject>();
            AddPreOrder(clone.transform, all);
            foreach (var go in all)
                foreach (var b in go.mComponents.OfType<Behaviour>().ToArray())
                    if (!b.mDestroyed && go.activeInHierarchy) Engine.Activate(b);
            return map[original];
        }

        static void AddPreOrder(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.mChildren) AddPreOrder(c, list);
        }

        static GameObject CopyHierarchy(Transform source, Dictionary<Object, Object> map)
        {
            var src = source.gameObject;
            var go = new GameObject(src.name, source is RectTransform, true) { tag = src.tag, layer = src.layer };
            go.mActiveSelf = src.mActiveSelf;
            go.transform.CopyLocal(source);
            if (source is RectTransform rt) ((RectTransform)go.transform).sizeDelta = rt.sizeDelta;
            map[src] = go;
            map[source] = go.transform;
            foreach (var c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.mGameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).mEnabled = b.mEnabled;
                go.mComponents.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.mChildren)
            {
                var childCopy = CopyHierarchy(child, map);
                childCopy.transform.mParent = go.transform;
                go.transform.mChildren.Add(childCopy.transform);
            }
            return go;
        }

        static readonly Type[] sStopTypes = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        /// Engine components copy every field; game scripts and [Serializable] classes copy what Unity would serialise.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool allFields)
        {
            for (var t = src.GetType(); t != null && !sStopTypes.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!allFields && !IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static void Write(Utf8JsonWriter w, object value, bool root = false)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case Object _ when !root: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum e: w.WriteNumberValue(System.Convert.ToInt64(e)); return;
                case IList list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            if (value.GetType().IsPrimitive) { w.WriteNumberValue(System.Convert.ToDouble(value)); return; }
            w.WriteStartObject();
            for (var t = value.GetType(); t != null && !sStopTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(value));
                }
            w.WriteEndObject();
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case UnityEventBase ev:
                    var evCopy = (UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
                    foreach (var call in ev.mPersistent)
                        evCopy.mPersistent.Add(new PersistentCall { target = (Object)CopyValue(call.target, map), method = call.method, argument = call.argument });
                    return evCopy;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (!IsSerializable(type)) return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map, false);
            return instance;
        }
    }
}
