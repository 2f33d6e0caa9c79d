// Stand-in for the System.Json package, which no registry here serves: only the members that
// common/Tools/JsonConverter.cs calls, keeping System.Json's rules (a missing key throws, a JSON
// null reads as null, a string cast of a non-string throws). Parsing is handed on to
// Newtonsoft.Json.Linq.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public class JsonValue : IEnumerable
    {
        private readonly JToken token;

        private JsonValue(JToken token)
        {
            this.token = token;
        }

        private static JsonValue Wrap(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : new JsonValue(token);
        }

        public static JsonValue Parse(string jsonString)
        {
            // Dates stay strings, as System.Json reads them.
            return Wrap(JToken.ReadFrom(new JsonTextReader(new StringReader(jsonString)) { DateParseHandling = DateParseHandling.None }));
        }

        public JsonValue this[string key]
        {
            get
            {
                JObject obj = token as JObject ?? throw new InvalidOperationException("Not a JSON object");
                if (!obj.TryGetValue(key, out JToken value))
                {
                    throw new KeyNotFoundException(key);
                }
                return Wrap(value);
            }
        }

        public bool ContainsKey(string key)
        {
            return token is JObject obj && obj.ContainsKey(key);
        }

        // An array yields its elements; an object yields its key-value pairs, as System.Json does.
        public IEnumerator GetEnumerator()
        {
            if (token is JObject obj)
            {
                foreach (KeyValuePair<string, JToken> pair in obj)
                {
                    yield return new KeyValuePair<string, JsonValue>(pair.Key, Wrap(pair.Value));
                }
                yield break;
            }
            foreach (JToken item in token as JArray ?? throw new InvalidOperationException("Not a JSON collection"))
            {
                yield return Wrap(item);
            }
        }

        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }

        private object Primitive()
        {
            return token is JValue value ? value.Value : throw new InvalidCastException("Not a JSON primitive");
        }

        public static explicit operator string(JsonValue value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Primitive() as string ?? throw new InvalidCastException("Not a JSON string");
        }

        public static explicit operator int(JsonValue value)
        {
            return Convert.ToInt32(value.Primitive(), NumberFormatInfo.InvariantInfo);
        }

        public static explicit operator bool(JsonValue value)
        {
            return Convert.ToBoolean(value.Primitive(), NumberFormatInfo.InvariantInfo);
        }
    }
}
