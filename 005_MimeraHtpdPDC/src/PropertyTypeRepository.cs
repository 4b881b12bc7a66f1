using System;
using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// The property and factor types of factors.xml, read once and cached.
	/// </summary>
	public static class PropertyTypeRepository
	{
		private static PropertyType[] propertyTypes;

		public static PropertyType[] GetPropertyTypes()
		{
			if (propertyTypes == null)
			{
				propertyTypes = DataConfigBroker.GetPropertyTypes(ConfigDataLocation.BasePath + "\\factors.xml");
			}
			return propertyTypes;
		}

		/// <summary>
		/// Creates a factor of the named type, or null when no type has that name; the caller sets
		/// the step it is varied in.
		/// </summary>
		public static Factor CreateFactor(string name)
		{
			PropertyType type = GetPropertyType(name);
			return type == null ? null : new Factor(type, ExpProtocolStepTypes.None, false);
		}

		/// <summary>
		/// Creates a property of the named type with its fields at their default values, or null
		/// when no type has that name.
		/// </summary>
		public static Property CreateProperty(string name)
		{
			PropertyType type = GetPropertyType(name);
			if (type == null)
			{
				return null;
			}
			Property property = new Property(type);
			foreach (PropertyFieldType field in type.Fields)
			{
				property.SetValue(field.Name, field.DefaultValue);
			}
			return property;
		}

		private static PropertyType GetPropertyType(string name)
		{
			foreach (PropertyType type in GetPropertyTypes())
			{
				if (type.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return type;
				}
			}
			return null;
		}
	}
}
