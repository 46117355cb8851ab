/*
 * Static readers for attributes of an XmlElement. Each returns its default when the element is
 * null or lacks the attribute; otherwise it converts the attribute text, and the numeric, bool and
 * enum readers throw on text they cannot parse.
 */
using System;
using System.Xml;
using UnityEngine;

public class AlralioXmlUtils
{
    /// <summary>
    /// Enum.Parse matches names case-sensitively and also accepts numeric text, so an unknown name
    /// throws instead of falling back to defaultValue.
    /// </summary>
    public static T ReadAttrEnum<T>(XmlElement e, string name, T defaultValue = default(T))
    {
        if (e != null && e.HasAttribute(name))
        {
            return (T)Enum.Parse(typeof(T), e.GetAttribute(name));
        }
        return defaultValue;
    }

    public static T ReadAttrEnumCombin<T>(XmlElement e, string name, T defaultValue = default(T))
    {
        if (e != null && e.HasAttribute(name))
        {
            var str = e.GetAttribute(name).Trim();
            if (str == string.Empty)
            {
                return defaultValue;
            }
            // Flags written as A|B are parsed one by one and combined with OR as ints; with A = 1
            // and B = 4 the result is 5. An empty or whitespace-only attribute returns
            // defaultValue.
            var vs = str.Split('|');
            int result = 0;
            for (int i = 0; i < vs.Length; ++i)
            {
                T e1 = (T)Enum.Parse(typeof(T), vs[i]);

                int v = Convert.ToInt32(e1);
                result = result | v;

            }
            return (T)Enum.ToObject(typeof(T), result);
        }
        return defaultValue;
    }

    public static int ReadAttrInt(XmlElement e, string name, int defaultValue = 0)
    {
        if (e != null && e.HasAttribute(name))
        {
            return int.Parse(e.GetAttribute(name));
        }
        return defaultValue;
    }

    public static bool ReadAttrBool(XmlElement e, string name, bool defaultValue = false)
    {
        if (e != null && e.HasAttribute(name))
        {
            string str = e.GetAttribute(name);
            // Only these exact spellings are recognized, and any other text goes to int.Parse, so
            // 2 gives true, -1 gives false and TRUE throws.
            if (str == "true" || str == "True" || str == "yes" || str == "on" || str == "1")
            {
                return true;
            }
            else if (str == "false" || str == "False" || str == "no" || str == "off" || str == "0")
            {
                return false;
            }
            else
            {
                return int.Parse(e.GetAttribute(name)) > 0;
            }
        }
        return defaultValue;
    }

    public static float ReadAttrFloat(XmlElement e, string name, float defaultValue = 0)
    {
        if (e != null && e.HasAttribute(name))
        {
            // The invariant culture makes 1.5 parse the same on machines whose locale uses a comma
            // as the decimal separator.
            return float.Parse(e.GetAttribute(name), System.Globalization.CultureInfo.InvariantCulture);
        }
        return defaultValue;
    }

    public static string ReadAttrStr(XmlElement e, string name, string defaultValue = "")
    {
        if (e != null && e.HasAttribute(name))
        {
            // An attribute that is present but empty returns the empty string, not defaultValue.
            return e.GetAttribute(name);
        }
        return defaultValue;
    }

    // separator with ','
    public static string[] ReadAttrStrList(XmlElement e, string name, char split = ',', string[] defaultValue = null)
    {
        if (e != null && e.HasAttribute(name))
        {
            var str = e.GetAttribute(name);
            if (str != string.Empty)
            {
                // Empty parts are kept, so a,,b gives three entries with an empty middle one; the
                // split argument lets callers choose another separator.
                return str.Split(new char[1] { split });
            }
            else
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }
}
