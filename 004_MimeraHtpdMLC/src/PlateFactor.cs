using System;
using System.Collections;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// Represents a factor used in the plate layout
	/// </summary>
	public class PlateFactor : IXSerializable
	{
        private int levels;
        private readonly Hashtable values;
        private PropertyType type;
        private ExpProtocolStepTypes variedInStep;
        private string pattern;

		/// <summary>
		/// Creates a empty plate factor to be filled by deserializing
		/// </summary>
		public PlateFactor()
		{
			// The readonly table is filled in place by Deserialize, since it cannot be replaced
			// after construction.
			this.values = new Hashtable();
            // "0" is the pattern a new empty factor keeps until loaded; Deserialize then replaces
            // it with whatever the "pattern" attribute holds.
            pattern = "0";
		}

		/// <summary>
		/// Creates a factor containing a plate property type and its values for this specific layout
		/// </summary>
		/// <param name="levels">the different levels used for this factor</param>
		/// <param name="values">the specific values used for this factor in this layout</param>
		/// <param name="type">the plate property type used for this factor</param>
		/// <param name="variedInStep">the step in the protocol the factor is expected to change for a new level</param>
		public PlateFactor(int levels, Hashtable values, PropertyType type, ExpProtocolStepTypes variedInStep, string pattern)
		{
			this.levels = levels;
			// The caller's table is kept, not copied, so later changes to it show up in this
			// factor. The expected layout is field name mapped to a table of level mapped to
			// value.
			this.values = values;
			this.type = type;
			this.variedInStep = variedInStep;
            this.pattern = pattern;
        }

        public string Pattern
        {
            get { return pattern; }
        }
		public int Levels
		{
			get
			{
				return levels;
			}
		}

		/// <summary>
		/// Gets the factor description
		/// Note: Name is defined by the type description
		/// </summary>
		public string Description
		{
			get { return type.Description; }
		}

		/// <summary>
		/// Gets or sets the step the factor is supposed to vary within
		/// </summary>
		public ExpProtocolStepTypes VariedInStep
		{
			get { return variedInStep; }
			set { variedInStep = value; }
		}

		/// <summary>
		/// Name is composed of the type name
		/// </summary>
		public string Name
		{
			get { return type.Name; }
		}

		/// <summary>
		/// Gets the property type (containing e.g. name of well, conc field, datatype, flags...)
		/// </summary>
		public PropertyType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the value for a specific level and field name. Returns (string)null if no value is found.
		/// </summary>
		/// <param name="fieldName">the name of field (e.g. "conc")</param>
		/// <param name="level">the level to return the value for</param>
		/// <returns>the value if found or (string)null if not found</returns>
		public string GetValue(string fieldName, int level)
		{
			// An unknown field name and a missing level both give null; a field whose stored value
			// is not a Hashtable throws an InvalidCastException instead.
			Hashtable fieldValues = (Hashtable)values[fieldName];
			if (fieldValues == null || fieldValues[level] == null)
			{
				return null;
			}
			return fieldValues[level].ToString();
		}
		#region IXSerializable Members

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("factor");
			type.Serialize(writer);
			// The flags enum is written by name, e.g. "A, B"; Enum.Parse on load accepts the same
			// comma form.
			writer.CreateAttribute("step").Value = variedInStep.ToString();
            writer.CreateAttribute("pattern").Value = pattern;
            foreach( PropertyFieldType field in type.Fields )
			{
				// Moves into the field node that type.Serialize wrote, so the type must be
				// serialized before the values. A field name containing a quote breaks this XPath.
				writer.CurrentNode = writer.CurrentNode.SelectSingleNode("fields/field[@name='" + field.Name + "']");
				if (values[field.Name] == null)
				{
					writer.SetPreviousNode();
					continue;
				}
				writer.CurrentNode = writer.CreateElement("values");
				// A field with no value table is written without a "values" element, as it is
				// loaded.
				foreach( DictionaryEntry value in (Hashtable)values[field.Name] )
				{
					writer.CurrentNode = writer.CreateElement("value");
					writer.CreateAttribute("level").Value = value.Key.ToString();
					writer.CurrentNode.InnerText = value.Value.ToString();
					writer.SetPreviousNode();
				}
				writer.SetPreviousNode();
				// Two steps back leave "values" and then the field node; the last step after the
				// loop leaves the "factor" root.
				writer.SetPreviousNode();
			}
            writer.SetPreviousNode();
        }

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("factor"))
			{
				throw new System.Xml.XmlException("Wrong type of node");
			}
			// The step is read first from the "factor" node itself; CreateAndDeserialize may move
			// the reader, so it must come after the attribute reads.
			variedInStep = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), reader.ReadAttributeString("step"));
            pattern = reader.ReadAttributeString("pattern");
			type = PropertyType.CreateAndDeserialize(reader);
			foreach( PropertyFieldType field in type.Fields )
			{
				reader.SetCurrentNode(reader.CurrentNode.SelectSingleNode("fields/field[@name='" + field.Name + "']"));
				
				Hashtable fieldValues = new Hashtable();

				XmlNode selectSingleNode = reader.CurrentNode.SelectSingleNode("values");
			    // A field without a "values" element gets no table, so GetValue returns null for
			    // it instead of throwing.
			    if (selectSingleNode != null)
			    {
			        reader.SetCurrentNode(selectSingleNode);
				    // Levels are counted from the stored nodes rather than read from an attribute,
				    // so a load sets levels to however many values the last field with a "values"
				    // element had.
				    int i = 0; //to count levels should there be a xml misalignment (should not happen as xml schema in place)
				    foreach( XmlNode node in reader.CurrentNode.ChildNodes )
				    {
					    reader.SetCurrentNode(node);
					    int level = reader.ReadAttributeInt32("level");
					    string value = reader.ReadElementString();
					    fieldValues[level] = value;
					    reader.SetPreviousNode();
					    i ++;
				    }
				    levels = i;
				    values[field.Name] = fieldValues;
				    reader.SetPreviousNode();
                }
			    // Always leaves the field node, whether or not values were present.
			    reader.SetPreviousNode();
			}
		}
		#endregion
	}
}
