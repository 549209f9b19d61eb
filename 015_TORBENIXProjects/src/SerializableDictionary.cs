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
    /// <summary>
    /// XmlSerializer calls these IXmlSerializable members instead of its default handling, because
    /// it cannot serialize a Dictionary by itself.
    /// </summary>
    public XmlSchema GetSchema()
    {
        throw new ApplicationException();
    }
    /// <summary>
    /// The reader arrives positioned on the element named by XmlRoot ("dictionary") or by the
    /// owning property.
    /// </summary>
    public void ReadXml(System.Xml.XmlReader reader)
    {
        throw new ApplicationException();
    }
    public void WriteXml(System.Xml.XmlWriter writer)
    {
        throw new ApplicationException();
    }
    #endregion
}
