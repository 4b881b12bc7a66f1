/*
 * Describes one field of a property type as an immutable value: name, data type, unit, offered
 * choices, default and position. Serialize writes it as a "field" element with attributes and one
 * "choice" child per choice. CreateAndDeserialize builds a new instance from such an element and
 * takes the position from its caller rather than from the XML. Equality compares every member, and
 * choices are compared by their joined text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// One field of a property type, written as a "field" element under "fields".
	/// </summary>
	public class PropertyFieldType : IEquatable<PropertyFieldType>
	{
		private readonly string name;
		private readonly PropertyDataType dataType;
		private readonly string unit;
		private readonly string[] choices;
		private readonly string defaultValue;
		/// <summary>
		/// The index is not written by Serialize; after a round trip it is whatever position the
		/// caller of CreateAndDeserialize passes in.
		/// </summary>
		private readonly int index;

		public PropertyFieldType(string name, PropertyDataType dataType, string unit, string[] choices, string defaultValue, int index)
		{
			this.name = name;
			this.dataType = dataType;
			this.unit = unit;
			this.choices = choices;
			this.defaultValue = defaultValue;
			this.index = index;
		}

		public string Name
		{
			get { return name; }
		}

		public PropertyDataType DataType
		{
			get { return dataType; }
		}

		public string Unit
		{
			get { return unit; }
		}

		/// <summary>
		/// Gets the values offered for a Selection field.
		/// </summary>
		public string[] Choices
		{
			get { return choices; }
		}

		public string DefaultValue
		{
			get { return defaultValue; }
		}

		/// <summary>
		/// Gets the position of the field within its property type.
		/// </summary>
		public int Index
		{
			get { return index; }
		}

		public void Serialize(XSerializeWriter writer)
		{
			writer.CurrentNode = writer.CreateElement("field");
			writer.CreateAttribute("name").Value = name;
			writer.CreateAttribute("type").Value = dataType.ToString();
			writer.CreateAttribute("unit").Value = unit;
			writer.CreateAttribute("default").Value = defaultValue;
			foreach (string choice in choices)
			{
				// Choice elements are created under "field" without becoming current, so only the
				// field itself needs a step back.
				writer.CreateElement("choice").InnerText = choice;
			}
			// This leaves the "field" element that was made current at the start of the method.
			writer.SetPreviousNode();
		}

		/// <summary>
		/// Reads the "field" element that is the current node; the reader is not moved.
		/// </summary>
		public static PropertyFieldType CreateAndDeserialize(XSerializeReader reader, int index)
		{
			if (!reader.CurrentNode.Name.Equals("field"))
				throw new XmlException("Wrong type of node");
			List<string> choices = new List<string>();
			foreach (XmlNode node in reader.CurrentNode.SelectNodes("choice"))
			{
				choices.Add(node.InnerText);
			}
			// The third argument makes the data type parse ignore case, so "numerical" and
			// "Numerical" both work; a name that is not in PropertyDataType throws. All reads come
			// from the current node, which is never moved.
			return new PropertyFieldType(reader.ReadAttributeString("name"),
				(PropertyDataType)Enum.Parse(typeof(PropertyDataType), reader.ReadAttributeString("type"), true),
				reader.ReadAttributeString("unit"), choices.ToArray(), reader.ReadAttributeString("default"), index);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as PropertyFieldType);
		}

		public bool Equals(PropertyFieldType other)
		{
			// Choices are compared as strings joined with "\n", so order matters: {"a","b"}
			// differs from {"b","a"}, yet {"a","b"} equals the single choice "a\nb".
			return other != null && name == other.name && dataType == other.dataType && unit == other.unit
				&& defaultValue == other.defaultValue && index == other.index
				&& string.Join("\n", choices) == string.Join("\n", other.choices);
		}

		public override int GetHashCode()
		{
			// The hash uses only name and index, both of which Equals also compares, so equal
			// fields hash alike; a null name is hashed as the empty string.
			return (name ?? "").GetHashCode() ^ index;
		}
	}
}
