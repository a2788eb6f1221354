// Stand-in for the stand-alone JSONObject plug-in: a parsed JSON value whose children (array
// items, or an object's fields in their order) are read by index; ToString writes it back as JSON.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    public JSONObject(string str)
    {
        try { token = string.IsNullOrEmpty(str) ? JValue.CreateNull() : JToken.Parse(str); }
        catch (Newtonsoft.Json.JsonReaderException) { token = JValue.CreateString(str); }
    }

    JSONObject(JToken token) { this.token = token; }

    List<JToken> Children => token is JObject o ? o.Properties().Select(p => p.Value).ToList() : token is JArray a ? a.ToList() : new List<JToken>();

    public int Count => Children.Count;

    public bool IsArray => token is JArray;

    public bool IsObject => token is JObject;

    public List<string> keys => token is JObject o ? o.Properties().Select(p => p.Name).ToList() : new List<string>();

    public List<JSONObject> list => Children.Select(c => new JSONObject(c)).ToList();

    public string str => token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);

    public JSONObject this[int index] => index >= 0 && index < Count ? new JSONObject(Children[index]) : null;

    public JSONObject this[string key] => token is JObject o && o[key] != null ? new JSONObject(o[key]) : null;

    public JSONObject GetField(string key) => this[key];

    public bool HasField(string key) => token is JObject o && o[key] != null;

    public override string ToString() => token.ToString(Newtonsoft.Json.Formatting.None);
}
