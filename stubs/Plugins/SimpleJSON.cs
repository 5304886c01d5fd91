// Stand-in for the SimpleJSON parser: wraps what System.Text.Json's JsonDocument reads in a small node tree.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (var doc = JsonDocument.Parse(text, options)) return JSONNode.From(doc.RootElement);
        }
    }

    public class JSONNode
    {
        readonly string value;

        internal JSONNode(string value) { this.value = value; }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var p in e.EnumerateObject()) obj.items[p.Name] = From(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (var item in e.EnumerateArray()) arr.items.Add(From(item));
                    return arr;
                case JsonValueKind.String: return new JSONNode(e.GetString());
                case JsonValueKind.Null: return new JSONNode(null);
                default: return new JSONNode(e.GetRawText()); // numbers, true, false
            }
        }

        public virtual JSONNode this[string key] { get { return null; } }
        public virtual JSONNode this[int index] { get { return null; } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return value; } }

        public float AsFloat
        {
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
        }

        public int AsInt
        {
            get { return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (int)AsFloat; }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode node) { return node == (object)null ? null : node.Value; }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();

        public JSONArray() : base("") { }

        /// <summary>
        /// Out-of-range indexes also give null rather than SimpleJSON's placeholder node.
        /// </summary>
        public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : null; } }
        public override int Count { get { return items.Count; } }
    }

    public class JSONObject : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public JSONObject() : base("") { }

        /// <summary>
        /// A missing or null key gives null here, while SimpleJSON returns a placeholder node whose
        /// Value is empty and AsInt zero; with this stub, reading those from a missing key needs a
        /// null check.
        /// </summary>
        public override JSONNode this[string key] { get { return key != null && items.TryGetValue(key, out var n) ? n : null; } }
        public override int Count { get { return items.Count; } }
    }
}
