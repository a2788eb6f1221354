// Stand-in for the SimpleJSON plug-in (JSON, JSONNode, JSONClass, JSONArray, JSONData): a JSON tree
// that the scripts read by key and index and build by assignment; real parsing and writing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6, None = 7 }

    public class JSONNode : IEnumerable
    {
        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual JSONNode this[string aKey] { get => null; set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;
        public virtual JSONNodeType Tag => JSONNodeType.None;
        public virtual bool IsNull => false;

        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) => Add(null, aItem);
        public virtual JSONNode Remove(string aKey) => null;
        public virtual JSONNode Remove(int aIndex) => null;
        public virtual JSONNode Remove(JSONNode aNode) => aNode;
        public virtual bool HasKey(string aKey) => false;
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }
        public IEnumerable<JSONNode> Childs => Children;
        public virtual IEnumerable<string> Keys { get { yield break; } }
        public virtual IEnumerable<JSONNode> Values => Children;
        public virtual IEnumerator GetEnumerator() => Children.GetEnumerator();

        public virtual int AsInt
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? (int)v : 0;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }

        public virtual long AsLong
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? (long)v : 0;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }

        public virtual float AsFloat
        {
            get => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
            set => Value = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0d;
            set => Value = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public virtual bool AsBool
        {
            get => bool.TryParse(Value, out bool v) ? v : !string.IsNullOrEmpty(Value);
            set => Value = value ? "true" : "false";
        }

        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONClass AsObject => this as JSONClass;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        /// <summary>
        /// The prefix argument is ignored here and the result is the compact ToString, while
        /// SimpleJSON uses it to indent a multi-line output.
        /// </summary>
        public virtual string ToJSON(int prefix) => ToString();

        internal virtual void Write(StringBuilder sb) => sb.Append("null");

        internal static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s ?? "")
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            return sb.ToString();
        }

        public static implicit operator JSONNode(string s) => new JSONData(s);
        /// <summary>
        /// A missing key gives "" here, since a JSONLazyCreator is not a null reference; SimpleJSON
        /// tests with its own ==, which counts a JSONLazyCreator as null, so it gives null there.
        /// </summary>
        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator JSONNode(int n) => new JSONData(n);
        public static implicit operator JSONNode(long n) => new JSONData(n);
        public static implicit operator JSONNode(float n) => new JSONData(n);
        public static implicit operator JSONNode(double n) => new JSONData(n);
        public static implicit operator JSONNode(bool b) => new JSONData(b);
        public static implicit operator int(JSONNode d) => d?.AsInt ?? 0;
        public static implicit operator float(JSONNode d) => d?.AsFloat ?? 0f;
        public static implicit operator bool(JSONNode d) => d?.AsBool ?? false;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a is JSONLazyCreator || a.IsNull;
            bool bNull = b is null || b is JSONLazyCreator || (b is JSONNode n && n.IsNull);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        public static JSONNode Parse(string aJSON) => new Parser(aJSON).ParseDocument();
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNodeType Tag => JSONNodeType.Array;

        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator(this) : list[aIndex];
            set { if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value; }
        }

        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this); set => list.Add(value); }
        public override int Count => list.Count;
        public override void Add(string aKey, JSONNode aItem) => list.Add(aItem ?? new JSONNull());
        public override JSONNode Remove(int aIndex) { if (aIndex < 0 || aIndex >= list.Count) return null; JSONNode n = list[aIndex]; list.RemoveAt(aIndex); return n; }
        public override JSONNode Remove(JSONNode aNode) { list.Remove(aNode); return aNode; }
        public override IEnumerable<JSONNode> Children => list.ToList();
        public override IEnumerator GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator<JSONNode> IEnumerable<JSONNode>.GetEnumerator() => list.ToList().GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); list[i].Write(sb); }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNodeType Tag => JSONNodeType.Object;

        int IndexOf(string key) => items.FindIndex(kv => kv.Key == key);

        public override JSONNode this[string aKey]
        {
            get { int i = IndexOf(aKey); return i >= 0 ? items[i].Value : new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= items.Count ? null : items[aIndex].Value;
            set { if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = new KeyValuePair<string, JSONNode>(items[aIndex].Key, value); }
        }

        public override int Count => items.Count;

        public override void Add(string aKey, JSONNode aItem)
        {
            aItem ??= new JSONNull();
            if (aKey == null) aKey = Guid.NewGuid().ToString();
            int i = IndexOf(aKey);
            if (i >= 0) items[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        public override JSONNode Remove(string aKey) { int i = IndexOf(aKey); if (i < 0) return null; JSONNode n = items[i].Value; items.RemoveAt(i); return n; }
        public override JSONNode Remove(int aIndex) { if (aIndex < 0 || aIndex >= items.Count) return null; JSONNode n = items[aIndex].Value; items.RemoveAt(aIndex); return n; }
        public override JSONNode Remove(JSONNode aNode) { int i = items.FindIndex(kv => ReferenceEquals(kv.Value, aNode)); if (i >= 0) items.RemoveAt(i); return aNode; }
        public override bool HasKey(string aKey) => IndexOf(aKey) >= 0;
        public override IEnumerable<JSONNode> Children => items.Select(kv => kv.Value).ToList();
        public override IEnumerable<string> Keys => items.Select(kv => kv.Key).ToList();
        public override IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator<KeyValuePair<string, JSONNode>> IEnumerable<KeyValuePair<string, JSONNode>>.GetEnumerator() => items.ToList().GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append('"').Append(Escape(items[i].Key)).Append("\":");
                items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONData : JSONNode
    {
        string data;
        JSONNodeType kind;

        public JSONData(string aData) { data = aData ?? ""; kind = JSONNodeType.String; }
        public JSONData(int aData) { data = aData.ToString(CultureInfo.InvariantCulture); kind = JSONNodeType.Number; }
        public JSONData(long aData) { data = aData.ToString(CultureInfo.InvariantCulture); kind = JSONNodeType.Number; }
        public JSONData(float aData) { data = aData.ToString("R", CultureInfo.InvariantCulture); kind = JSONNodeType.Number; }
        public JSONData(double aData) { data = aData.ToString("R", CultureInfo.InvariantCulture); kind = JSONNodeType.Number; }
        public JSONData(bool aData) { data = aData ? "true" : "false"; kind = JSONNodeType.Boolean; }
        internal JSONData(string raw, JSONNodeType kind) { data = raw; this.kind = kind; }

        public override JSONNodeType Tag => kind;
        public override string Value { get => data; set { data = value ?? ""; kind = JSONNodeType.String; } }
        public override int AsInt { get => base.AsInt; set { data = value.ToString(CultureInfo.InvariantCulture); kind = JSONNodeType.Number; } }
        public override float AsFloat { get => base.AsFloat; set { data = value.ToString("R", CultureInfo.InvariantCulture); kind = JSONNodeType.Number; } }
        public override bool AsBool { get => base.AsBool; set { data = value ? "true" : "false"; kind = JSONNodeType.Boolean; } }

        internal override void Write(StringBuilder sb)
        {
            if (kind == JSONNodeType.String) sb.Append('"').Append(Escape(data)).Append('"');
            else sb.Append(data);
        }
    }

    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override bool IsNull => true;
        public override string Value { get => "null"; set { } }
        public override bool AsBool { get => false; set { } }
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    /// <summary>What a missing key or index gives: equal to null, and assigning into it creates the value in its parent.</summary>
    public class JSONLazyCreator : JSONNode
    {
        JSONNode parent;
        readonly string key;

        public JSONLazyCreator(JSONNode aNode) { parent = aNode; }
        public JSONLazyCreator(JSONNode aNode, string aKey) { parent = aNode; key = aKey; }

        T Set<T>(T node) where T : JSONNode
        {
            if (key == null) parent.Add(node); else parent.Add(key, node);
            parent = null;
            return node;
        }

        public override JSONNode this[int aIndex] { get => new JSONLazyCreator(this); set => Set(new JSONArray()).Add(value); }
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set => Set(new JSONClass()).Add(aKey, value); }
        public override void Add(string aKey, JSONNode aItem) { if (aKey == null) Set(new JSONArray()).Add(aItem); else Set(new JSONClass()).Add(aKey, aItem); }
        public override string Value { get => ""; set => Set(new JSONData(value)); }
        public override JSONArray AsArray => Set(new JSONArray());
        public override JSONClass AsObject => Set(new JSONClass());
        public override int AsInt { get => 0; set => Set(new JSONData(value)); }
        public override float AsFloat { get => 0f; set => Set(new JSONData(value)); }
        public override bool AsBool { get => false; set => Set(new JSONData(value)); }
        internal override void Write(StringBuilder sb) { }
        public override string ToString() => "";
    }

    class Parser
    {
        readonly string s;
        int p;

        public Parser(string text) { s = text ?? ""; }

        void Ws() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

        public JSONNode ParseDocument()
        {
            Ws();
            if (p >= s.Length) return null;
            JSONNode n = ParseValue();
            return n;
        }

        JSONNode ParseValue()
        {
            Ws();
            if (p >= s.Length) throw new FormatException("JSON Parse: unexpected end");
            char c = s[p];
            if (c == '{')
            {
                JSONClass o = new JSONClass();
                p++; Ws();
                if (p < s.Length && s[p] == '}') { p++; return o; }
                while (true)
                {
                    Ws();
                    // Keys must be quoted here, or a FormatException is thrown; SimpleJSON's own
                    // parser also takes a bare word before ':' as a key.
                    string k = ParseString();
                    Ws();
                    if (p >= s.Length || s[p] != ':') throw new FormatException("JSON Parse: expected ':' at " + p);
                    p++;
                    o.Add(k, ParseValue());
                    Ws();
                    if (p < s.Length && s[p] == ',') { p++; continue; }
                    if (p < s.Length && s[p] == '}') { p++; return o; }
                    throw new FormatException("JSON Parse: expected ',' or '}' at " + p);
                }
            }
            if (c == '[')
            {
                JSONArray a = new JSONArray();
                p++; Ws();
                if (p < s.Length && s[p] == ']') { p++; return a; }
                while (true)
                {
                    a.Add(ParseValue());
                    Ws();
                    if (p < s.Length && s[p] == ',') { p++; continue; }
                    if (p < s.Length && s[p] == ']') { p++; return a; }
                    throw new FormatException("JSON Parse: expected ',' or ']' at " + p);
                }
            }
            if (c == '"' || c == '\'') return new JSONData(ParseString());
            int start = p;
            while (p < s.Length && ",}] \t\r\n".IndexOf(s[p]) < 0) p++;
            string tok = s.Substring(start, p - start);
            if (tok == "null") return new JSONNull();
            if (tok == "true" || tok == "false") return new JSONData(tok, JSONNodeType.Boolean);
            if (double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return new JSONData(tok, JSONNodeType.Number);
            return new JSONData(tok);
        }

        string ParseString()
        {
            char q = s[p];
            if (q != '"' && q != '\'') throw new FormatException("JSON Parse: expected string at " + p);
            p++;
            StringBuilder sb = new StringBuilder();
            while (p < s.Length && s[p] != q)
            {
                char c = s[p++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[p++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(p, 4), 16)); p += 4; break;
                    default: sb.Append(e); break;
                }
            }
            p++;
            return sb.ToString();
        }
    }
}
