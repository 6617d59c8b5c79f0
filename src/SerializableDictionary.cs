/*
 * Makes a dictionary XML-serializable by writing its entries as a list of key/value structs and
 * reading them back into the same dictionary, since XmlSerializer does not handle dictionaries
 * directly.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;

public class SerializableDictionary<TKey, TValue> 
	: Dictionary<TKey, TValue>, IXmlSerializable
{

	//Provide the classic explicit parameterless constructor for derived classes so they can participate in XML serialization
	public SerializableDictionary() {}
	
	#region Methods

	#region IXmlSerializable Members
		
	public virtual void WriteXml(System.Xml.XmlWriter writer) {
		XmlSerializerForDictionary.WriteXml<TKey, TValue>(writer, this);
	}
	
	public virtual void ReadXml(System.Xml.XmlReader reader) {
		XmlSerializerForDictionary.ReadXml<TKey, TValue>(reader, this);
	}
	
	public virtual XmlSchema GetSchema() {
		return (null);
	}
		
	#endregion
	
	#endregion
}

public class XmlSerializerForDictionary
{		
	public static void WriteXml<TKey, TValue>(XmlWriter writer, IDictionary<TKey, TValue> dict) {
		var values = new List<Pair<TKey, TValue>>(dict.Count);
		foreach(KeyValuePair<TKey, TValue> pair in dict) {
			values.Add(new Pair<TKey, TValue>(pair));
		}

        var SerializedObject = new XmlSerializer(values.GetType());
		SerializedObject.Serialize(writer, values);
	}

	public static void ReadXml<TKey, TValue>(XmlReader reader, IDictionary<TKey, TValue> dict) {
		// The first Read moves past the dictionary's own start element to the list, and the last
		// moves past its end element. Entries are added, so a duplicate key or a key already
		// present throws.
		reader.Read();
        var SerializedObject = new XmlSerializer(typeof(List<Pair<TKey, TValue>>));
		var values = (List<Pair<TKey, TValue>>)SerializedObject.Deserialize(reader);
		foreach(var p in values) {
			dict.Add(p.Key, p.Value);
		}
		reader.Read();
	}
		
	/// <summary>
	/// Public fields, because XmlSerializer writes public members.
	/// </summary>
	public struct Pair<TKey2, TValue2> {
		public Pair(KeyValuePair<TKey2, TValue2> pair) {
			Key = pair.Key;
			Value = pair.Value;
		}
		
		public TKey2 Key;
		public TValue2 Value;
	}
}
