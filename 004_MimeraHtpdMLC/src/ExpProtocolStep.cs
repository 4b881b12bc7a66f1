/*
 * Holds one protocol step's settings and round-trips them through XML as a "step" element. The
 * element carries type, name, repeat and start attributes, a "properties" child with one element
 * per property, and a "collect" child listing the names of collected data types. Repeat and
 * StartNumber together give the run numbers the step covers, from StartNumber up to StartNumber +
 * Repeat - 1. EnableDataCollection adds a name only when it is absent. Deserialize replaces every
 * value it reads from the element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// One step of the experimental protocol: its type, repeat count, step properties and the
	/// names of the data types collected after it.
	/// </summary>
	public class ExpProtocolStep : IXSerializable
	{
		private ExpProtocolStepTypes type;
		private string name = "";
		/// <summary>
		/// The defaults describe a single run numbered 1; with repeat 3 and start 4, the step
		/// covers runs 4, 5 and 6, which is the range ExpProtocol.GetStep matches against.
		/// </summary>
		private int repeat = 1;
		private int startNumber = 1;
		private readonly PropertyCollection properties = new PropertyCollection();
		private readonly List<string> collectedDataTypes = new List<string>();

		/// <summary>
		/// ExpProtocol.Deserialize uses this constructor; type keeps its default until Deserialize
		/// reads the "type" attribute.
		/// </summary>
		internal ExpProtocolStep()
		{
		}

		public ExpProtocolStep(ExpProtocolStepTypes type)
		{
			this.type = type;
		}

		public ExpProtocolStepTypes Type
		{
			get { return type; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets how many times the step is run.
		/// </summary>
		public int Repeat
		{
			get { return repeat; }
			set { repeat = value; }
		}

		/// <summary>
		/// Gets or sets the number of the first run among the steps of this type.
		/// </summary>
		public int StartNumber
		{
			get { return startNumber; }
			set { startNumber = value; }
		}

		public PropertyCollection Properties
		{
			get { return properties; }
		}

		public string[] CollectedDataTypes
		{
			get { return collectedDataTypes.ToArray(); }
		}

		/// <summary>
		/// Gets the property of that name, or null.
		/// </summary>
		public Property GetProperty(string propertyName)
		{
			// The PropertyCollection indexer matches names ignoring case, so "Volume" and "volume"
			// find the same property.
			return properties[propertyName];
		}

		public void EnableDataCollection(string dataTypeName)
		{
			if (!collectedDataTypes.Contains(dataTypeName))
				collectedDataTypes.Add(dataTypeName);
		}

		public void DisableDataCollection(string dataTypeName)
		{
			collectedDataTypes.Remove(dataTypeName);
		}

		public bool IsDataCollectionEnabled(string dataTypeName)
		{
			return collectedDataTypes.Contains(dataTypeName);
		}

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("step");
			writer.CreateAttribute("type").Value = type.ToString();
			writer.CreateAttribute("name").Value = name;
			writer.CreateAttribute("repeat").Value = repeat.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute("start").Value = startNumber.ToString(CultureInfo.InvariantCulture);
			// Each nested element is made current by assigning CurrentNode and is left again with
			// SetPreviousNode once its children are written.
			writer.CurrentNode = writer.CreateElement("properties");
			foreach (Property property in properties)
			{
				property.Serialize(writer);
			}
			writer.SetPreviousNode();
			writer.CurrentNode = writer.CreateElement("collect");
			foreach (string dataType in collectedDataTypes)
			{
				// The datatype elements never become current, so no step back is needed after each
				// one.
				writer.CreateElement("datatype").InnerText = dataType;
			}
			writer.SetPreviousNode();
			// This last step back pairs with CreateRootElement and leaves the writer on the node
			// the caller had.
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("step"))
				throw new XmlException("Wrong type of node");
			// The two-argument Enum.Parse is case-sensitive and throws ArgumentException on a name
			// that is not in ExpProtocolStepTypes.
			type = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), reader.ReadAttributeString("type"));
			name = reader.ReadAttributeString("name");
			repeat = reader.ReadAttributeInt32("repeat");
			startNumber = reader.ReadAttributeInt32("start");
			properties.Clear();
			foreach (XmlNode node in reader.CurrentNode.SelectNodes("properties/property"))
			{
				reader.SetCurrentNode(node);
				Property property = new Property();
				property.Deserialize(reader);
				properties.Add(property);
				reader.SetPreviousNode();
			}
			collectedDataTypes.Clear();
			// Names are read directly from each node's text, so the reader is never moved here.
			// Unlike EnableDataCollection, this loop adds every name it finds without checking for
			// duplicates.
			foreach (XmlNode node in reader.CurrentNode.SelectNodes("collect/datatype"))
			{
				collectedDataTypes.Add(node.InnerText);
			}
		}
	}
}
