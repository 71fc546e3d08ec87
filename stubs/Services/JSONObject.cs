// Stand-in for the JSON helper the scripts use (JSONObject); it hands the work on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    public JSONObject() { token = new JObject(); }
    public JSONObject(string json) { token = JToken.Parse(json); }
    JSONObject(JToken token) { this.token = token; }

    public void AddField(string name, string value) => ((JObject)token)[name] = value;
    public void AddField(string name, float value) => ((JObject)token)[name] = value;
    public void AddField(string name, int value) => ((JObject)token)[name] = value;

    public JSONObject GetField(string name) => token is JObject o && o[name] is JToken t ? new JSONObject(t) : null;

    /// <summary>The text of a string value.</summary>
    public string str => token.Type == JTokenType.String ? (string)token : null;

    public override string ToString() => token.ToString(Formatting.None);
}
