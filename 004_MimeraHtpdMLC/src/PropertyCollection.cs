using System;
using System.Collections.Generic;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// A list of properties that can also be looked up by name.
	/// </summary>
	public class PropertyCollection : List<Property>
	{
		/// <summary>
		/// Gets the property of that name, ignoring case, or null when there is none.
		/// </summary>
		public Property this[string name]
		{
			get { return Find(property => property.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); }
		}
	}
}
