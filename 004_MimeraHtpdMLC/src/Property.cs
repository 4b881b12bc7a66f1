using System;
using System.Collections.Generic;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// A value of a property type, with one text value per field, addressed by field name.
	/// </summary>
	public class Property : IXSerializable
	{
		private PropertyType type;
		private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Used by the deserializer.
		/// </summary>
		public Property()
		{
		}

		public Property(PropertyType type)
		{
			this.type = type;
		}

		public string Name
		{
			get { return type.Name; }
		}

		public PropertyType Type
		{
			get { return type; }
		}

		public string Description
		{
			get { return type.Description; }
		}

		/// <summary>
		/// Gets the unit of the first field.
		/// </summary>
		public string Unit
		{
			get { return type.Fields[0].Unit; }
		}

		/// <summary>
		/// Gets the data type of the first field.
		/// </summary>
		public PropertyDataType PrincipalDataType
		{
			get { return type.Fields[0].DataType; }
		}

		/// <summary>
		/// Gets or sets the value of the first field.
		/// </summary>
		public string Value
		{
			get { return GetValue(type.Fields[0].Name); }
			set { SetValue(type.Fields[0].Name, value); }
		}

		/// <summary>
		/// Gets the value of a field, or null when none is set.
		/// </summary>
		public string GetValue(string fieldName)
		{
			string value;
			return values.TryGetValue(fieldName, out value) ? value : null;
		}

		public void SetValue(string fieldName, string value)
		{
			values[fieldName] = value;
		}

		public Property Clone()
		{
			Property clone = new Property(type);
			clone.values = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
			return clone;
		}

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("property");
			type.Serialize(writer);
			writer.CurrentNode = writer.CreateElement("values");
			foreach (KeyValuePair<string, string> value in values)
			{
				writer.CurrentNode = writer.CreateElement("value");
				writer.CreateAttribute("field").Value = value.Key;
				writer.CurrentNode.InnerText = value.Value;
				writer.SetPreviousNode();
			}
			writer.SetPreviousNode();
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("property"))
				throw new XmlException("Wrong type of node");
			type = PropertyType.CreateAndDeserialize(reader);
			values.Clear();
			foreach (XmlNode node in reader.CurrentNode.SelectNodes("values/value"))
			{
				values[node.Attributes["field"].Value] = node.InnerText;
			}
		}
	}
}
