using System;

namespace org.json.simple
{
    /// <summary>
    /// A HashMap that prints itself as a JSON object. get, put, containsKey and remove are the
    /// HashMap ones. Keys are printed as JSON strings from their text, values through JSONValue.
    /// </summary>
    [Serializable]
    public class JSONObject : java.util.HashMap, JSONAware
    {
        public JSONObject()
        {
        }

        // Returns JSON text, so string concatenation and logging give JSON rather than the default
        // map form.
        public override string toString()
        {
            return this.toJSONString();
        }

        public virtual string toJSONString()
        {
            return toJSONString(this);
        }

        // Gives "null" for a null map and "{}" for an empty one. Pairs come in the map's
        // iteration order, separated by commas, with no white space.
        public static string toJSONString(java.util.Map map)
        {
            if (map == null)
            {
                return "null";
            }
            bool flag = true;
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            java.util.Iterator iterator = ((java.util.HashMap)map).entrySet().iterator();
            stringBuffer.append('{');
            while (iterator.hasNext())
            {
                if (flag)
                {
                    flag = false;
                }
                else
                {
                    stringBuffer.append(',');
                }
                java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
                stringBuffer.append(keyText(entry.getKey()));
                stringBuffer.append(':');
                stringBuffer.append(JSONValue.toJSONString(entry.getValue()));
            }
            stringBuffer.append('}');
            return stringBuffer.toString();
        }

        // A key is always written as a quoted string; a null key becomes "null" in quotes.
        private static string keyText(object key)
        {
            string text = (key == null) ? "null" : key.ToString();
            return "\"" + JSONValue.escape(text) + "\"";
        }
    }
}
