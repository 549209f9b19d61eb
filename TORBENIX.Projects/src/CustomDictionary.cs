/*
 * Makes a Dictionary writable by XmlSerializer. WriteXml copies the pairs, in enumeration order,
 * into a key list and a value list and writes them as a Keys element followed by a Values element,
 * each holding one serialized List. ReadXml reads the two lists back in the same order and adds
 * the pair at each index i, so key i always goes with value i.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace TORBENIX.Projects
{
    [Serializable]
    public class CustomDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Scratch lists shared by WriteXml and ReadXml; WriteXml clears them before filling,
        /// ReadXml replaces them with the deserialized lists.
        /// </summary>
        private List<TKey> _keyList = new List<TKey>();
        private XmlSerializer xser_keyList;
        private List<TValue> _valueList = new List<TValue>();
        private XmlSerializer xser_valueList;

        public void WriteXml(XmlWriter writer)
        {
            Type type = new List<TKey>().GetType();
            Type type2 = new List<TValue>().GetType();
            this.xser_keyList = new XmlSerializer(type);
            this.xser_valueList = new XmlSerializer(type2);
            this._keyList.Clear();
            this._valueList.Clear();
            foreach (KeyValuePair<TKey, TValue> current in this)
            {
                this._keyList.Add(current.Key);
                this._valueList.Add(current.Value);
            }
            XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the list serializer from
            // writing xsi and xsd namespace declarations.
            xmlSerializerNamespaces.Add("", "");
            writer.WriteStartElement("Keys");
            this.xser_keyList.Serialize(writer, this._keyList, xmlSerializerNamespaces);
            writer.WriteEndElement();
            writer.WriteStartElement("Values");
            this.xser_valueList.Serialize(writer, this._valueList, xmlSerializerNamespaces);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            Type type = new List<TKey>().GetType();
            Type type2 = new List<TValue>().GetType();
            this.xser_keyList = new XmlSerializer(type);
            this.xser_valueList = new XmlSerializer(type2);
            // Steps past the start tag of the element that wraps this dictionary; the last
            // ReadEndElement after Values consumes its end tag, leaving the reader behind this
            // object.
            reader.Read();
            reader.ReadStartElement("Keys");
            this._keyList = (List<TKey>)this.xser_keyList.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadStartElement("Values");
            this._valueList = (List<TValue>)this.xser_valueList.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadEndElement();
            for (int i = 0; i < this._valueList.Count; i++)
            {
                // Dictionary.Add throws ArgumentException for a key already present, including one
                // that was in the dictionary before ReadXml ran.
                this.Add(this._keyList[i], this._valueList[i]);
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public CustomDictionary()
        {
        }
    }
}
