// Stand-in for NiceJson (stubs/NiceJson): JSON nodes over Newtonsoft.Json tokens; only the members src/ calls.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NiceJson
{
    public class JsonNode
    {
        internal readonly JToken token;

        internal JsonNode(JToken token)
        {
            this.token = token;
        }

        public static JsonNode ParseJsonString(string json)
        {
            // Strings stay strings: no date parsing.
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return Wrap(JToken.ReadFrom(reader));
            }
        }

        internal static JsonNode Wrap(JToken token)
        {
            if (token is JObject obj)
            {
                return new JsonObject(obj);
            }

            return token is JArray array ? new JsonArray(array) : new JsonNode(token);
        }

        internal static JToken Unwrap(JsonNode node)
        {
            return node == null ? JValue.CreateNull() : node.token;
        }

        public string ToJsonString()
        {
            return token.ToString(Formatting.None);
        }

        public static implicit operator JsonNode(string value)
        {
            return new JsonNode(new JValue(value));
        }

        public static implicit operator string(JsonNode node)
        {
            return (string)node?.token;
        }
    }

    public class JsonObject : JsonNode
    {
        public JsonObject() : base(new JObject())
        {
        }

        internal JsonObject(JObject obj) : base(obj)
        {
        }

        private JObject Obj => (JObject)token;

        public ICollection<string> Keys => ((IDictionary<string, JToken>)Obj).Keys;

        public JsonNode this[string key]
        {
            get => Obj.TryGetValue(key, out JToken value) ? Wrap(value) : null;
            set => Obj[key] = Unwrap(value);
        }

        public void Add(string key, JsonNode value)
        {
            Obj.Add(key, Unwrap(value));
        }
    }

    public class JsonArray : JsonNode
    {
        public JsonArray() : base(new JArray())
        {
        }

        internal JsonArray(JArray array) : base(array)
        {
        }

        public int Count => ((JArray)token).Count;

        public JsonNode this[int index] => Wrap(((JArray)token)[index]);

        public void Add(JsonNode value)
        {
            ((JArray)token).Add(Unwrap(value));
        }
    }
}
