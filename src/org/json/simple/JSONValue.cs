using System;

namespace org.json.simple
{
    /// <summary>
    /// Turns single values into JSON text. Strings are quoted and escaped, numbers and booleans
    /// give their Java text, maps and lists print as objects and arrays, null gives "null", and
    /// any other object gives its ToString() unquoted.
    /// </summary>
    public class JSONValue : java.lang.Object
    {
        public static string toJSONString(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string)
            {
                return "\"" + escape((string)value) + "\"";
            }
            if (value is java.lang.Double)
            {
                java.lang.Double d = (java.lang.Double)value;
                // JSON has no text for infinities or NaN.
                return (d.isInfinite() || d.isNaN()) ? "null" : d.toString();
            }
            if (value is java.lang.Long || value is java.lang.Integer || value is java.lang.Boolean)
            {
                return value.ToString();
            }
            if (value is JSONAware)
            {
                return ((JSONAware)value).toJSONString();
            }
            if (value is java.util.Map)
            {
                return JSONObject.toJSONString((java.util.Map)value);
            }
            if (value is java.util.List)
            {
                return JSONArray.toJSONString((java.util.List)value);
            }
            return value.ToString();
        }

        // Writes the same text as toJSONString(value).
        public static void writeJSONString(object value, java.io.Writer w)
        {
            w.write(toJSONString(value));
        }

        // Escapes a string for use between JSON quotes; the quotes themselves are not added.
        // Null gives null. Control characters, 0x7F-0x9F and 0x2000-0x20FF become \uXXXX.
        public static string escape(string s)
        {
            if (s == null)
            {
                return null;
            }
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case '"':
                        stringBuffer.append("\\\"");
                        break;
                    case '\\':
                        stringBuffer.append("\\\\");
                        break;
                    case '/':
                        stringBuffer.append("\\/");
                        break;
                    case '\b':
                        stringBuffer.append("\\b");
                        break;
                    case '\f':
                        stringBuffer.append("\\f");
                        break;
                    case '\n':
                        stringBuffer.append("\\n");
                        break;
                    case '\r':
                        stringBuffer.append("\\r");
                        break;
                    case '\t':
                        stringBuffer.append("\\t");
                        break;
                    default:
                        if (c < '\u0020' || (c >= '\u007f' && c <= '\u009f') || (c >= '\u2000' && c <= '\u20ff'))
                        {
                            stringBuffer.append("\\u");
                            stringBuffer.append(((int)c).ToString("X4"));
                        }
                        else
                        {
                            stringBuffer.append(c);
                        }
                        break;
                }
            }
            return stringBuffer.toString();
        }
    }
}
