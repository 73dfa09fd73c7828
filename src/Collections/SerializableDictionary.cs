/*
 * Keeps key/value pairs in a dictionary that can also be read from and written to XML, with each
 * entry as an item element holding a key element and a value element. XmlSerializer instances
 * built for TKey and TValue handle the key and value contents. ReadXml expects exactly the layout
 * WriteXml produces, and it adds each pair it reads to whatever the dictionary already holds.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml;

namespace DorriTia.Collections
{
  // A generic Dictionary implementing IXmlSerializable for 
  // XML serialization.
  [XmlRoot("dictionary")]
  public class SerializableDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, IXmlSerializable
  {
    #region Constructors
    public SerializableDictionary()
      : base() { }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
      : base(dictionary) { }

    public SerializableDictionary(IEqualityComparer<TKey> comparer)
      : base(comparer) { }

    public SerializableDictionary(int capacity)
      : base(capacity) { }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary,
      IEqualityComparer<TKey> comparer)
      : base(dictionary, comparer) { }

    public SerializableDictionary(int capacity, IEqualityComparer<TKey> comparer)
      : base(capacity, comparer) { }
    #endregion Constructors

    #region IXmlSerializable Members
    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      // This is read before Read() moves past the wrapper, because an empty wrapper has no end tag
      // left to consume.
      bool wasEmpty = reader.IsEmptyElement;
      reader.Read();
      if (wasEmpty)
        return;

      while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
      {
        reader.ReadStartElement("item");

        reader.ReadStartElement("key");
        TKey key = (TKey)keySerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement("value");
        TValue value = (TValue)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();

        // Add throws on a key already in the dictionary, including a key read earlier from the
        // same XML.
        this.Add(key, value);

        reader.ReadEndElement();
        // Skips whitespace between items, so the loop test sees either the next item or the
        // wrapper's end tag.
        reader.MoveToContent();
      }
      reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      foreach (TKey key in this.Keys)
      {
        TValue value = this[key];

        writer.WriteStartElement("item");

        writer.WriteStartElement("key");
        keySerializer.Serialize(writer, key);
        writer.WriteEndElement();

        writer.WriteStartElement("value");
        valueSerializer.Serialize(writer, value);
        writer.WriteEndElement();

        writer.WriteEndElement();
      }
    }
    #endregion IXmlSerializable Members  
  }
}
