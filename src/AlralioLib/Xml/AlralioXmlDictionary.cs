/*
 * Three string-keyed Dictionary types implement IXmlSerializable so XmlSerializer can read and
 * write them in a custom layout. The two non-generic classes store each entry as a child element
 * whose name is the key and whose text is the value, and the int variant parses that text on read.
 * The generic class writes each value with its own XmlSerializer; on read it takes each key from a
 * child's name attribute and deserializes that child as TValue. Each ReadXml expects the reader on
 * the wrapper element and leaves it just past the wrapper's end tag, or stops at end of input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Object = System.Object;

/*
 * Custom Xml Serialize
 * 
 * Format:
 * <?xml version="1.0" encoding="utf-8"?>
 * 
 * <root> 
 *      <Item name="key1">  <---- Dictionary's Item key
 *          < ... > value   <---- Dictionary's Item value
 *      </Item>
 *      <Item name="key2">
 *          < ... > value
 *      </Item>
 * </root>
 * 
 *
 * Example:
 * 
 *     [Serializable]
 *     [XmlRoot("AlralioXmlDictionary_Item")]
 *     public class MyData_Dic_Item : AlralioXmlDictionary_Item<MyData>
 *     { 
 *       
 *     }
 * 
 */

// note: the root's name must be "Content". Just a class name tips.
[System.Serializable]
[XmlRoot("AlralioXmlDictionary_Content")]
public class AlralioXmlDictionary_Content : Dictionary<string, string>, IXmlSerializable
{
   
    public XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(XmlReader reader)
    {
        // IsEmptyElement must be read before Read(): a <root/> has no end tag, so once the reader
        // steps over it nothing more belongs to this dictionary.
        bool isEmpty = reader.IsEmptyElement;
        reader.Read();
        if (isEmpty)
        {
            return;
        }

        while (true)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                string name = reader.LocalName;
                // This reads the element's text and moves past its end tag, so the loop lands on
                // the next sibling with no extra Read. A repeated element name makes Add throw.
                string value = reader.ReadElementContentAsString();
                this.Add(name, value);
            }
            else if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.Read();
                break;
            }
            else
            {
                bool bret = reader.Read();
                if (!bret)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each key becomes an element name, so keys must be valid XML names or the writer throws; for
    /// example, key hp with value 10 is written as &lt;hp&gt;10&lt;/hp&gt;.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        foreach (var e in this)
        {
            writer.WriteElementString(e.Key, e.Value);
        }
    }

}

// note: the root's name must be "Content". Just a class name tips.
[System.Serializable]
[XmlRoot("AlralioXmlDictionary_Content")]
public class AlralioXmlDictionary_ContentInt : Dictionary<string, int>, IXmlSerializable
{
    public XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(XmlReader reader)
    {
        bool isEmpty = reader.IsEmptyElement;
        reader.Read();
        if (isEmpty)
        {
            return;
        }

        while (true)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                string name = reader.LocalName;
                string value = reader.ReadElementContentAsString();
                // Empty text maps to 0, so <hp/> reads as 0, while <hp>abc</hp> makes int.Parse
                // throw and aborts the read.
                this.Add(name, value == string.Empty ? 0 : int.Parse(value));
            }
            else if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.Read();
                break;
            }
            else
            {
                bool bret = reader.Read();
                if (!bret)
                {
                    break;
                }
            }
        }
    }

    public void WriteXml(XmlWriter writer)
    {
        foreach (var e in this)
        {
            writer.WriteElementString(e.Key, e.Value.ToString());
        }
    }

}

[Serializable]
[XmlRoot("AlralioXmlDictionary_Item")]
public class AlralioXmlDictionary_Item<TValue> : Dictionary<string, TValue>, IXmlSerializable
{
    /// <summary>
    /// When false, any child element with a non-empty name attribute is taken as an entry; a
    /// subclass can set it to true to accept only elements named itemName.
    /// </summary>
    protected bool checkItemName = false;
    protected string itemName = "Item";

    public XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(XmlReader reader)
    {
        bool isEmpty = reader.IsEmptyElement;
        reader.Read();
        if (isEmpty)
        {
            return;
        }

        while (true)
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                // With checking on, elements of another name fall through to the generic Read
                // below, which steps into them rather than over them.
                if (!checkItemName || (checkItemName && reader.LocalName==itemName))
                {
                    // An element whose name attribute is missing or empty is stepped into by one
                    // Read, so its children are then scanned as if they were siblings.
                    string key = reader["name"];
                    if (key != null && key != string.Empty)
                    {
                        // The element's name must match the root name XmlSerializer expects for
                        // TValue, or Deserialize throws. Deserialize consumes the whole element,
                        // so continue goes straight on to the next node.
                        XmlSerializer xs = new XmlSerializer(typeof(TValue));
                        TValue value = (TValue)xs.Deserialize(reader);
                        this.Add(key, value);
                    }
                    else
                    {
                        bool bret = reader.Read();
                        if (!bret)
                        {
                            break;
                        }
                    }
                    continue;
                }
            }
            
            // break the while-loop to compatible some error conditions
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.Read();
                break;
            }
            else
            {
                bool bret = reader.Read();
                if (!bret)
                {
                    break;
                }
            }
        }
    }

    public void WriteXml(XmlWriter writer)
    {
        // less xml-namespaces(default xmlns="...";xmlns:xsi="...";xmlns:xsd="...").
        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
        ns.Add("", "");

        foreach (var item in this)
        {
            XmlSerializer xe = new XmlSerializer(typeof(TValue));
            // The key is not written here, and ReadXml takes keys from a name attribute, so that
            // attribute has to come from TValue's own serialized form.
            xe.Serialize(writer, item.Value, ns);
        }
    }
}
