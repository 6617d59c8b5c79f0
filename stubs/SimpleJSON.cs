// Stands in for SimpleJSON, the small JSON library that the game carries under the namespace SimpleJSONOld:
// a tree of objects, arrays and values, read from JSON text (Newtonsoft.Json does the parsing) and written
// back as JSON text. Values keep their text, so AsInt, AsFloat, AsDouble and AsBool also read numbers and
// booleans sent as strings. A missing key or index reads as an empty node that equals null, whose Value is ""
// and whose As* give 0 or false; assigning through it (or asking it AsArray/AsObject) adds it to its parent.
// A node compared with a string compares its Value; SaveToBase64 is the JSON text in base64.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSONOld
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }

    public class JSONNode
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }
        public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<string> Keys { get { return new string[0]; } }
        internal virtual IEnumerable<JSONNode> Children { get { return new JSONNode[0]; } }
        // A missing node or a JSON null.
        internal virtual bool IsNull { get { return false; } }

        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) { Add(null, aItem); }
        public virtual JSONNode Remove(string aKey) { return null; }
        public virtual JSONNode Remove(int aIndex) { return null; }
        public virtual JSONNode Remove(JSONNode aNode) { return null; }

        /// <summary>
        /// Walks a copy of the children, so adding or removing nodes inside a foreach does not
        /// throw here, unlike SimpleJSON, whose enumerator walks the live collection.
        /// </summary>
        public IEnumerator<JSONNode> GetEnumerator() { return Children.ToList().GetEnumerator(); }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONObject AsObject { get { return this as JSONObject; } }
        public virtual double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, Inv, out v) ? v : 0; } }
        public float AsFloat { get { return (float)AsDouble; } }

        public int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, Inv, out v) ? v : (int)AsDouble; }
        }

        public virtual bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
        }

        internal virtual void Write(StringBuilder sb) { }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        /// <summary>
        /// SimpleJSON's SaveToBase64 encodes its own binary form of the tree, not the JSON text.
        /// Strings made here therefore do not match the library's, and LoadFromBase64 here reads
        /// only base64 of JSON text.
        /// </summary>
        public string SaveToBase64() { return Convert.ToBase64String(Encoding.UTF8.GetBytes(ToString())); }

        public static JSONNode LoadFromBase64(string aBase64) { return Parse(Encoding.UTF8.GetString(Convert.FromBase64String(aBase64))); }

        // Blank text gives null; text that is not JSON throws.
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return From(JToken.ReadFrom(reader));
        }

        static JSONNode From(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var o = new JSONObject();
                    foreach (var p in (JObject)t) o.Add(p.Key, From(p.Value));
                    return o;
                case JTokenType.Array:
                    var a = new JSONArray();
                    foreach (var x in t) a.Add(From(x));
                    return a;
                case JTokenType.Null: return new JSONData((string)null);
                case JTokenType.Boolean: return new JSONData((bool)t);
                case JTokenType.Integer:
                case JTokenType.Float: return new JSONData(Convert.ToString(((JValue)t).Value, Inv), JSONData.Kind.Number);
                default: return new JSONData((string)t);
            }
        }

        public static bool operator ==(JSONNode a, object b)
        {
            var bn = b as JSONNode;
            bool aNull = ReferenceEquals(a, null) || a.IsNull, bNull = b == null || (bn != null && bn.IsNull);
            if (aNull || bNull) return aNull && bNull;
            var s = b as string;
            if (s != null) return a is JSONData && a.Value == s;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return ReferenceEquals(this, obj) || (obj == null && IsNull); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator JSONNode(int n) { return new JSONData(n); }
        public static implicit operator JSONNode(float n) { return new JSONData(n); }
        public static implicit operator JSONNode(double n) { return new JSONData(n); }
        public static implicit operator JSONNode(bool b) { return new JSONData(b); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static implicit operator int(JSONNode d) { return d == null ? 0 : d.AsInt; }
        public static implicit operator float(JSONNode d) { return d == null ? 0 : d.AsFloat; }
        public static implicit operator double(JSONNode d) { return d == null ? 0 : d.AsDouble; }
        public static implicit operator bool(JSONNode d) { return d == null ? false : d.AsBool; }
    }

    public class JSONObject : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { JSONNode n; return aKey != null && dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < dict.Count ? dict.GetAt(aIndex).Value : new JSONLazyCreator(this, null); }
            set { if (aIndex >= 0 && aIndex < dict.Count) dict.SetAt(aIndex, value ?? new JSONData((string)null)); else Add(value); }
        }

        public override int Count { get { return dict.Count; } }
        public override IEnumerable<string> Keys { get { return dict.Keys.ToList(); } }
        internal override IEnumerable<JSONNode> Children { get { return dict.Values; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            dict[aKey ?? dict.Count.ToString(Inv)] = aItem ?? new JSONData((string)null);
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode n;
            return aKey != null && dict.Remove(aKey, out n) ? n : null;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= dict.Count) return null;
            var n = dict.GetAt(aIndex).Value;
            dict.RemoveAt(aIndex);
            return n;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < dict.Count; i++)
                if (ReferenceEquals(dict.GetAt(i).Value, aNode)) return Remove(i);
            return null;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var p in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonConvert.ToString(p.Key)).Append(':');
                p.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONLazyCreator(this, null); }
            set { if (aIndex >= 0 && aIndex < list.Count) list[aIndex] = value ?? new JSONData((string)null); else Add(value); }
        }

        public override int Count { get { return list.Count; } }
        internal override IEnumerable<JSONNode> Children { get { return list; } }

        public override void Add(string aKey, JSONNode aItem) { list.Add(aItem ?? new JSONData((string)null)); }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= list.Count) return null;
            var n = list[aIndex];
            list.RemoveAt(aIndex);
            return n;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            int i = list.FindIndex(n => ReferenceEquals(n, aNode));
            return i < 0 ? null : Remove(i);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    // A value: a string, a number, a boolean or null, kept as its text.
    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        string data;
        Kind kind;

        public JSONData(string aData) : this(aData, aData == null ? Kind.Null : Kind.String) { }
        public JSONData(int aData) : this(aData.ToString(Inv), Kind.Number) { }
        public JSONData(float aData) : this(aData.ToString(Inv), Kind.Number) { }
        public JSONData(double aData) : this(aData.ToString(Inv), Kind.Number) { }
        public JSONData(bool aData) : this(aData ? "true" : "false", Kind.Bool) { }

        internal JSONData(string aData, Kind aKind)
        {
            data = aData;
            kind = aKind;
        }

        public override string Value
        {
            get { return data ?? ""; }
            set { data = value; kind = value == null ? Kind.Null : Kind.String; }
        }

        internal override bool IsNull { get { return kind == Kind.Null; } }

        public override bool AsBool { get { return kind == Kind.Number ? AsDouble != 0 : base.AsBool; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(kind == Kind.String ? JsonConvert.ToString(data) : kind == Kind.Null ? "null" : data);
        }
    }

    // What a missing key or index reads as: empty until something is assigned through it, which then puts
    // an object, array or value under that key of its parent (or at the end of a parent array).
    internal sealed class JSONLazyCreator : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        JSONNode made;

        internal JSONLazyCreator(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        JSONNode Make(JSONNode fresh)
        {
            if (made != null) return made;
            made = fresh;
            if (key == null) parent.Add(made);
            else parent[key] = made;
            return made;
        }

        public override JSONNode this[string aKey]
        {
            get { return made != null ? made[aKey] : new JSONLazyCreator(this, aKey); }
            set { Make(new JSONObject())[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return made != null ? made[aIndex] : new JSONLazyCreator(this, null); }
            set { Make(new JSONArray())[aIndex] = value; }
        }

        public override string Value
        {
            get { return made != null ? made.Value : ""; }
            set { if (made != null) made.Value = value; else Make(new JSONData(value)); }
        }

        public override int Count { get { return made != null ? made.Count : 0; } }
        public override IEnumerable<string> Keys { get { return made != null ? made.Keys : base.Keys; } }
        internal override IEnumerable<JSONNode> Children { get { return made != null ? made.Children : base.Children; } }
        internal override bool IsNull { get { return made == null; } }
        public override JSONArray AsArray { get { return Make(new JSONArray()) as JSONArray; } }
        public override JSONObject AsObject { get { return Make(new JSONObject()) as JSONObject; } }
        public override double AsDouble { get { return made != null ? made.AsDouble : 0; } }
        public override bool AsBool { get { return made != null && made.AsBool; } }

        public override void Add(string aKey, JSONNode aItem) { Make(aKey == null ? (JSONNode)new JSONArray() : new JSONObject()).Add(aKey, aItem); }
        public override JSONNode Remove(string aKey) { return made != null ? made.Remove(aKey) : null; }
        public override JSONNode Remove(int aIndex) { return made != null ? made.Remove(aIndex) : null; }
        public override JSONNode Remove(JSONNode aNode) { return made != null ? made.Remove(aNode) : null; }

        internal override void Write(StringBuilder sb) { if (made != null) made.Write(sb); }
    }
}
