/*
 * A generic Dictionary that reads and writes itself as XML through IXmlSerializable. WriteXml
 * writes each entry as item/key/value, handing keys and values to XmlSerializers built for TKey
 * and TValue. ReadXml reads that same layout back and adds the entries to this dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

/// <summary>
/// Able to serialize/deserialize a generic dictionary.
/// </summary>
[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, IXmlSerializable
{
    #region IXmlSerializable Members
    public XmlSchema GetSchema()
    {
        // Returns no schema.
        return null;
    }
    public void ReadXml(System.Xml.XmlReader reader)
    {
        // <item><key>..</key><value>..</value></item> entries, as WriteXml writes them.
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
        // An empty <dictionary/> has no end tag. It must be consumed and left here, or the final
        // ReadEndElement would fail.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();
        if (wasEmpty)
            return;
        while (reader.NodeType != XmlNodeType.EndElement)
        {
            reader.ReadStartElement("item");
            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();
            // Dictionary.Add throws if the XML repeats a key.
            this.Add(key, value);
            reader.ReadEndElement();
            // This skips whitespace, so the loop test sees either the next item or the closing
            // tag.
            reader.MoveToContent();
        }
        reader.ReadEndElement();
    }
    public void WriteXml(System.Xml.XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
        // Items are written in the order the dictionary enumerates its keys.
        foreach (TKey key in this.Keys)
        {
            writer.WriteStartElement("item");
            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();
            writer.WriteStartElement("value");
            valueSerializer.Serialize(writer, this[key]);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
    #endregion
}
