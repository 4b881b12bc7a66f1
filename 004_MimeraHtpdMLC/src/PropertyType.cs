using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	#region types
    /// <summary>
    /// Various property data types.
    /// </summary>
    public enum PropertyDataType
    {
        /// <summary>A double value.</summary>
        Numerical,

        /// <summary>A value of any string.</summary>
        Textual,

        /// <summary>Reserved for future use.</summary>
        Selection,

        /// <summary>Reserved for future use.</summary>
        SampleLoading
    }

    /// <summary>
    /// Determines whether a property value can be overridden on a phase.
    /// </summary>
    public enum PropertyPhaseBindingType
    {
        /// <summary>The property is optional on a phase and can be overridden.</summary>
        Optional,

        /// <summary>The property is mandatory on a phase and cannot be overriden.</summary>
        Default
    }
    #endregion types

    /// <summary>
    /// Describes a kind of property as a named, ordered list of fields; custom types have an empty
    /// field name and are not localized.
    /// </summary>
    public class PropertyType : IXSerializable, IEquatable<PropertyType>
    {
        /// <summary>
        /// Creates new property type.
        /// </summary>
        /// <param name="name">Name of this property type.</param>
        /// <param name="description">A short description.</param>
        /// <param name="fields">List of fields contained by this property type.</param>
        /// <param name="isCustom"><c>true</c> if this property type is custom defined.</param>
        public PropertyType(string name, string description,
            IEnumerable<PropertyFieldType> fields, bool isCustom)
        {
            this.name = name;
            this.description = description;
            this.fields = new List<PropertyFieldType>(fields);
            this.isCustom = isCustom;
        }

        #region construction
        private PropertyType()
        {
            fields = new List<PropertyFieldType>();
        }
        #endregion construction

        #region properties
        public string Name
        {
            get
            {
                // Falls back to "Custom factor" for display only; serialization and equality still
                // use the raw name.
                return (string.IsNullOrEmpty(name)) ? "Custom factor" : name;
            }
        }

        public string Description
        {
            get { return description; }
        }

        public bool IsQuantitative
        {
            // Decided by the first field alone; a type with no fields throws here.
            get { return fields[0].DataType == PropertyDataType.Numerical; }
        }

        public bool IsCustomPropertyType
        {
            get { return isCustom; }
        }

        public IList<PropertyFieldType> Fields
        {
            get { return fields; }
        }
        #endregion
        #region public
        public override string ToString()
        {
            // Uses the raw name, so an unnamed type shows an empty name, not "Custom factor".
            return string.Format("name={0}, field count={1}{2}", name, fields.Count, isCustom ? ", custom" : "");
        }

        public PropertyFieldType GetFieldByName(string name)
        {
            foreach (PropertyFieldType field in fields)
            {
                // Field names match case-insensitively; an unknown name throws instead of
                // returning null.
                if (field.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) return field;
            }
            throw new ArgumentOutOfRangeException("name");
        }

        /// <summary>Create a numerical custom type of property.</summary>
        /// <remarks>The field name is empty. Thus the type is not localized.</remarks>
        /// <param name="name">Name of property type.</param>
        /// <param name="unit">Unit of the numerical value.</param>
        /// <returns>A no localized custom property type</returns>
        public static PropertyType CreateNumericalCustomType(string name, string unit)
        {
            PropertyType propertyType = new PropertyType();
            propertyType.name = name;
            propertyType.description = string.Empty;
            propertyType.isCustom = true;
            // The last argument is the field's position within the type; single-field types use 0.
            propertyType.fields.Add(new PropertyFieldType(string.Empty, PropertyDataType.Numerical, unit, new string[] { }, string.Empty, 0));
            
            return propertyType;
        }

        /// <summary>Create a textual custom type of property.</summary>
        /// <remarks>The field name is empty. Thus the type is not localized.</remarks>
        /// <param name="name">Name of property type.</param>
        /// <returns>A no localized custom property type</returns>
        public static PropertyType CreateTextualCustomType(string name)
        {
            PropertyType propertyType = new PropertyType();
            propertyType.name = name;
            propertyType.description = string.Empty;
            propertyType.isCustom = true;
            propertyType.fields.Add(new PropertyFieldType(string.Empty, PropertyDataType.Textual, string.Empty, new string[] { }, string.Empty, 0));

            return propertyType;
        }

        /// <summary>Create a custom type of property.</summary>
        /// <remarks>The field name is empty. Thus the type is not localized.</remarks>
        /// <param name="name">Name of property type.</param>
        /// <param name="numericalFieldName">Name of the field containing the numerical value.</param>
        /// <param name="numericalFieldUnit">Unit of the numerical value.</param>
        /// <param name="textFieldName">Name of the field containing the text.</param>
        /// <returns>A no localized custom property type</returns>
        public static PropertyType CreateNumericalAndTextualCustomType(string name, string numericalFieldName, string numericalFieldUnit, string textFieldName)
        {
            PropertyType propertyType = new PropertyType();
            propertyType.name = name;
            propertyType.description = string.Empty;
            propertyType.isCustom = true;
            propertyType.fields.Add(new PropertyFieldType(numericalFieldName, PropertyDataType.Numerical, numericalFieldUnit, new string[] { }, string.Empty, 0));
            // Numerical field first at index 0, so IsQuantitative reports true for this type.
            propertyType.fields.Add(new PropertyFieldType(textFieldName, PropertyDataType.Textual, string.Empty, new string[] { }, string.Empty, 1));

            return propertyType;
        }

        public static PropertyType CreateAndDeserialize(XSerializeReader reader)
        {
            PropertyType propertyType = new PropertyType();
            propertyType.Deserialize(reader);
            return propertyType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyType);
        }

        public override int GetHashCode()
        {
            // Name hashed ignoring case, matching Equals; a null name throws.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(name);
        }

        #endregion public
        #region private
        private List<PropertyFieldType> fields;
        private bool isCustom;
        private string name;
        private string description;
        #endregion
        #region IXSerializable methods
        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateAttribute("name").Value = name;
            writer.CreateAttribute("custom").Value = isCustom.ToString(CultureInfo.InvariantCulture);
            writer.CurrentNode = writer.CreateElement("description");
            writer.CurrentNode.InnerText = Description;
            writer.SetPreviousNode();
            writer.CreateRootElement("fields");

            foreach (PropertyFieldType field in fields)
            {
                field.Serialize(writer);
            }
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            name = reader.ReadAttributeString("name");

            // Files without the custom attribute load as built-in types.
            if (reader.CurrentNode.Attributes["custom"] != null)
                isCustom = reader.ReadAttributeBoolean("custom");
            else
                isCustom = false;

            XmlNode descriptionNode = reader.CurrentNode.SelectSingleNode("description");
            if (descriptionNode != null)
            {
                reader.SetCurrentNode(descriptionNode);
                description = reader.CurrentNode.InnerText;
                reader.SetPreviousNode();
            }
            else
                description = string.Empty;

            // Cleared so repeated deserialization into the same instance does not append fields.
            fields.Clear();

            // A missing "fields" element passes null here and the following child enumeration
            // fails.
            reader.SetCurrentNode(reader.CurrentNode.SelectSingleNode("fields"));

            foreach (XmlNode node in reader.CurrentNode.ChildNodes)
            {
                reader.SetCurrentNode(node);
                // Each field gets its position from the count so far, matching the order in the
                // file.
                fields.Add(PropertyFieldType.CreateAndDeserialize(reader, fields.Count));
                reader.SetPreviousNode();
            }

            reader.SetPreviousNode();
        }
        #endregion IXSerializable methods
        #region IEquatable<PropertyType> methods
        public bool Equals(PropertyType other)
        {
            if (other == null)
            {
                return false;
            }

            // Two PropertyType instances are equals if they have the same name, desciption, custom flag and list of fields.
            if (!name.Equals(other.name, StringComparison.OrdinalIgnoreCase) ||
                !description.Equals(other.description) ||
                !isCustom.Equals(other.isCustom) ||
                !fields.Count.Equals(other.fields.Count))
            {
                return false;
            }

            for (int index = 0; index < fields.Count; ++index)
            {
                // Fields must match in the same order; the same fields in another order are
                // unequal.
                if (!fields[index].Equals(other.fields[index]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion IEquatable<PropertyType> methods
    }
}
