// Stand-in for Codeplex.Data.DynamicJson, which is not served by any registry: a small dynamic JSON
// object that hands parsing and writing to Newtonsoft.Json. Only the forms the project uses: new
// DynamicJson() with member sets, Parse, IsDefined, member get/set, arrays (foreach, index, object[]
// cast) and ToString. Numbers come back as double, objects and arrays as DynamicJson.
using System;
using System.Collections;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Codeplex.Data
{
    /// <summary>
    /// A JSON object or array reached through dynamic members.
    /// </summary>
    public class DynamicJson : DynamicObject
    {
        private readonly JContainer m_token;

        /// <summary>
        /// Creates an empty JSON object.
        /// </summary>
        public DynamicJson()
        {
            m_token = new JObject();
        }

        private DynamicJson(JContainer token)
        {
            m_token = token;
        }

        /// <summary>
        /// Parses JSON text.
        /// </summary>
        /// <param name="json">JSON text</param>
        /// <returns>a DynamicJson for an object or array, else the plain value</returns>
        public static dynamic Parse(string json)
        {
            // Dates stay text: the callers test each value with "is string".
            using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToValue(JToken.ReadFrom(reader));
            }
        }

        /// <summary>
        /// Tells whether the object has a member of that name.
        /// </summary>
        public bool IsDefined(string name)
        {
            JObject obj = m_token as JObject;
            return obj != null && obj.Property(name) != null;
        }

        /// <summary>
        /// Gets the JSON text.
        /// </summary>
        public override string ToString()
        {
            return m_token.ToString(Formatting.None);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            JObject obj = m_token as JObject;
            JToken value = obj == null ? null : obj[binder.Name];
            if (value == null)
            {
                result = null;
                return false;
            }
            result = ToValue(value);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            JObject obj = m_token as JObject;
            if (obj == null)
            {
                return false;
            }
            obj[binder.Name] = ToToken(value);
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = ToValue(m_token[indexes[0]]);
            return true;
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            if (binder.Type.IsAssignableFrom(typeof(object[])))
            {
                result = m_token.Children().Select(ToValue).ToArray();
                return true;
            }
            result = null;
            return false;
        }

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                case JTokenType.Array:
                    return new DynamicJson((JContainer)token);
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }

        private static JToken ToToken(object value)
        {
            DynamicJson json = value as DynamicJson;
            if (json != null)
            {
                return json.m_token;
            }
            if (value is IEnumerable && !(value is string))
            {
                return new JArray(((IEnumerable)value).Cast<object>().Select(ToToken).ToArray());
            }
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
    }
}
