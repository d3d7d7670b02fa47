// Stand-in for MiniJSON (stubs/MiniJSON): Json.Deserialize through Newtonsoft.Json into plain .NET objects.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long, other
        /// numbers double; strings, booleans and null as they are. Null text gives null.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }

            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToObject(JToken.ReadFrom(reader));
            }
        }

        private static object ToObject(JToken token)
        {
            if (token is JObject obj)
            {
                var map = new Dictionary<string, object>();
                foreach (var pair in obj)
                {
                    map[pair.Key] = ToObject(pair.Value);
                }

                return map;
            }

            if (token is JArray array)
            {
                var list = new List<object>(array.Count);
                foreach (var item in array)
                {
                    list.Add(ToObject(item));
                }

                return list;
            }

            return ((JValue)token).Value;
        }
    }
}
