// Stand-in for the embedded Chromium engine's namespaces Chromium.Remote and Chromium.Remote.Event (V8 values and the JS-call event).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Chromium.Remote
{
    /// <summary>A page value: null, undefined, string, int, double, bool, date, array or object with named properties.</summary>
    public class CfrV8Value
    {
        private readonly object value;
        private readonly bool undefined;
        private readonly List<CfrV8Value> items;
        private readonly Dictionary<string, CfrV8Value> properties;

        private CfrV8Value(object value, bool undefined, List<CfrV8Value> items, Dictionary<string, CfrV8Value> properties)
        {
            this.value = value;
            this.undefined = undefined;
            this.items = items;
            this.properties = properties;
        }

        public static CfrV8Value CreateString(string value)
        {
            return new CfrV8Value(value, false, null, null);
        }

        public static CfrV8Value CreateInt(int value)
        {
            return new CfrV8Value(value, false, null, null);
        }

        public static CfrV8Value CreateNull()
        {
            return new CfrV8Value(null, false, null, null);
        }

        public string StringValue
        {
            get { return value as string ?? ToString(); }
        }

        public int IntValue
        {
            get { return value is IConvertible ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0; }
        }

        public static explicit operator string(CfrV8Value value)
        {
            return value == null || value.undefined || (value.value == null && value.items == null && value.properties == null) ? null : value.ToString();
        }

        /// <summary>Turns a page value given as JSON (or a .NET value) into a V8 value.</summary>
        internal static CfrV8Value From(object value)
        {
            if (value is CfrV8Value v8)
            {
                return v8;
            }
            JToken token = value as JToken ?? (value == null ? JValue.CreateNull() : JToken.FromObject(value));
            switch (token.Type)
            {
                case JTokenType.Undefined:
                    return new CfrV8Value(null, true, null, null);
                case JTokenType.Null:
                    return CreateNull();
                case JTokenType.Array:
                    List<CfrV8Value> list = new List<CfrV8Value>();
                    foreach (JToken item in token)
                    {
                        list.Add(From(item));
                    }
                    return new CfrV8Value(null, false, list, null);
                case JTokenType.Object:
                    Dictionary<string, CfrV8Value> dic = new Dictionary<string, CfrV8Value>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dic[property.Name] = From(property.Value);
                    }
                    return new CfrV8Value(null, false, null, dic);
                case JTokenType.Integer:
                    long number = token.Value<long>();
                    return number >= int.MinValue && number <= int.MaxValue
                        ? new CfrV8Value((int)number, false, null, null)
                        : new CfrV8Value((double)number, false, null, null);
                case JTokenType.Float:
                    return new CfrV8Value(token.Value<double>(), false, null, null);
                case JTokenType.Boolean:
                    return new CfrV8Value(token.Value<bool>(), false, null, null);
                case JTokenType.Date:
                    return new CfrV8Value(token.Value<DateTime>(), false, null, null);
                default:
                    return CreateString(token.ToString());
            }
        }

        /// <summary>The value as JSON.</summary>
        internal JToken ToJToken()
        {
            if (undefined)
            {
                return JValue.CreateUndefined();
            }
            if (items != null)
            {
                JArray array = new JArray();
                foreach (CfrV8Value item in items)
                {
                    array.Add(item.ToJToken());
                }
                return array;
            }
            if (properties != null)
            {
                JObject obj = new JObject();
                foreach (KeyValuePair<string, CfrV8Value> property in properties)
                {
                    obj[property.Key] = property.Value.ToJToken();
                }
                return obj;
            }
            return value == null ? JValue.CreateNull() : new JValue(value);
        }

        /// <summary>A string as it is; undefined, null, numbers and booleans as script writes them; arrays and objects as JSON.</summary>
        public override string ToString()
        {
            if (undefined)
            {
                return "undefined";
            }
            if (value is string text)
            {
                return text;
            }
            if (value is bool flag)
            {
                return flag ? "true" : "false";
            }
            if (value is IFormattable formattable && !(value is DateTime))
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return ToJToken().ToString(Formatting.None).Trim('"');
        }
    }
}

namespace Chromium.Remote.Event
{
    public delegate void CfrV8HandlerExecuteEventHandler(object sender, CfrV8HandlerExecuteEventArgs e);

    /// <summary>A call of a registered function from the page: its arguments and the value it returns.</summary>
    public class CfrV8HandlerExecuteEventArgs : EventArgs
    {
        internal CfrV8HandlerExecuteEventArgs(CfrV8Value[] arguments)
        {
            Arguments = arguments;
        }

        public CfrV8Value[] Arguments { get; }

        public CfrV8Value[] Parameters
        {
            get { return Arguments; }
        }

        public CfrV8Value ReturnValue { get; private set; }

        /// <summary>Sets the value the page gets back; a .NET value is turned into a V8 value.</summary>
        public void SetReturnValue(object value)
        {
            ReturnValue = CfrV8Value.From(value);
        }
    }
}
