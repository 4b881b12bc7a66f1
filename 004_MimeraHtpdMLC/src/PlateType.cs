using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	#region types
	/// <summary>
    /// Types of physical plates
    /// </summary>
    [Flags]
    public enum PhysicalPlateTypes
    {
        /// <summary> Invalid value.</summary>
        None = 0,

        /// <summary>The kind of plate is not relevant.</summary>
        Generic = 1 << 0,

        /// <summary>Generic Advanced API study.</summary>
        AI = 1 << 1,

        /// <summary>Resin screening array for Advanced API</summary>
        ResinScreening = 1 << 2,
    }
    #endregion types

    /// <summary>
	/// Types of physical plates used in AI studies.
	/// </summary>
	public class PlateType : IXSerializable
	{
		#region construction
		/// <summary>Method to instantiate a custom plate</summary>
		/// <param name="name">Name of the plate.</param>
		/// <param name="code">Unique code of the plate. This code will be stored with instances.</param>
		/// <param name="rows">Number of rows.</param>
		/// <param name="columns">Number of columns</param>
		/// <param name="plateCategories">Categories of the current plate type.</param>
		/// <param name="type">Type of the plate</param>
		public PlateType(string name, string code, int rows, int columns, string[] plateCategories, PhysicalPlateTypes type) : this()
		{
			this.name = name;
			this.code = code;
			this.rows = rows;
			this.columns = columns;
            this.plateCategories = plateCategories;
            this.type = type;
		}

        /// <summary>Method to instantiate a custom plate which contains a secret factor</summary>
        /// <param name="name">Name of the plate.</param>
        /// <param name="code">Unique code of the plate. This code will be stored with instances.</param>
        /// <param name="rows">Number of rows.</param>
        /// <param name="columns">Number of columns</param>
        /// <param name="plateCategories">Categories of the current plate type.</param>
        /// <param name="type">Type of the plate</param>
        /// <param name="factor">The defined secret factor</param>
        public PlateType(string name, string code, int rows, int columns, string[] plateCategories, PhysicalPlateTypes type, PlateFactor factor) : this(name, code, rows, columns, plateCategories, type)
		{
			this.plateFactor = factor;
		}

        internal PlateType()
		{
			properties = new PropertyCollection();
            // Defaults describe a 96-well plate, 8 rows by 12 columns, used until Deserialize
            // overwrites them.
            this.rows = 8;
            this.columns = 12;
		}
		#endregion construction

		#region properties

		/// <summary>Retrieves the name for the plate type.</summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>Retrieves the code for the plate type.</summary>
		public string Code
		{
			get { return code; }
		}

        /// <summary>Retrieves the categories of the plate type.</summary>
        public string[] PlateCategories
        {
            get { return plateCategories; }
        }

        public int Wells
        {
            // Derived, not stored; for the 8 by 12 default this is 96.
            get { return rows * columns; }
        }

        public int Rows
        {
            get { return rows; }
        }

        public int Columns
        {
            get { return columns; }
        }

		public PropertyCollection Properties
		{
			get { return properties; }
		}

		public PlateFactor Factor
		{
            get { return plateFactor; }
            set { plateFactor = value; }
		}

		public string Pattern
		{
		    // Empty string rather than null when no factor is set, so pattern comparisons need no
		    // null check.
		    get { return plateFactor != null ? plateFactor.Pattern : ""; }
		}

		public PhysicalPlateTypes Type
		{
			get { return type; }
		}

	    #endregion properties

		#region public

		public bool BelongsToCategory(string category)
		{
			// A null or empty category matches every plate, acting as "no filter".
			if (string.IsNullOrEmpty(category))
			{
				return true;
			}

			foreach (string plateCategory in plateCategories)
			{
				// Category match is case-sensitive, unlike property lookup by name.
				if (plateCategory.Equals(category))
				{
					return true;
				}
			}

			return false;
		}

		public override string ToString()
		{
			return Name;
		}

		public Property GetProperty (string name)
		{
			foreach (Property property in properties)
			{
				// Returns the first property whose name matches ignoring case, or null when none
				// matches.
				if (property.Name.Equals (name, StringComparison.OrdinalIgnoreCase))
				{
					return property;
				}
			}

			return null;
		}
		#endregion public
		#region private
        private string name;
        private string code;
        private string[] plateCategories;
        private int rows;
        private int columns;
		private PropertyCollection properties;
		private PlateFactor plateFactor;
		private PhysicalPlateTypes type;
		#endregion private
		#region IXSerializable methods
		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("plate");
			writer.CreateAttribute("name").Value = name;
			// Stored as the enum member name; a combination of flags has no single name and writes
			// null.
			writer.CreateAttribute("type").Value = Enum.GetName(typeof(PhysicalPlateTypes), type);
			writer.CreateAttribute("code").Value = code;
			writer.CreateAttribute("rows").Value = rows.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute("columns").Value = columns.ToString(CultureInfo.InvariantCulture);
			// Categories nest under "platecategory"; a null category array throws here.
			writer.CurrentNode = writer.CreateElement("platecategory");
            foreach (string category in plateCategories)
            {
                writer.CreateElement("category").InnerText = category;
            }
			writer.SetPreviousNode();

			writer.CurrentNode = writer.CreateElement("properties");
			foreach (Property property in properties)
			{
				property.Serialize(writer);
			}
			writer.SetPreviousNode();

			if (plateFactor != null)
			{
				plateFactor.Serialize(writer);
			}
			// Closes the "plate" root element opened at the start of this method.
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("plate"))
			{
				throw new XmlException("Wrong type of node");
			}

			name = reader.ReadAttributeString("name");
			code = reader.ReadAttributeString("code");
			string typeString = reader.ReadAttributeString("type");
			if (!string.IsNullOrEmpty(typeString))
			{
				// Parsed ignoring case; a missing type attribute leaves the value from
				// construction, None by default.
				type = (PhysicalPlateTypes)Enum.Parse(typeof(PhysicalPlateTypes), typeString, true);
			}
            rows = reader.ReadAttributeInt32("rows");
            columns = reader.ReadAttributeInt32("columns");

            // parse categories
		    List<string> tempPlateCategories = new List<string>();
            XmlNodeList categoryNodeList = reader.CurrentNode.SelectNodes("./platecategory/category");
            if (categoryNodeList != null)
            {
                foreach (XmlNode categoryNode in categoryNodeList)
                {
                    tempPlateCategories.Add(categoryNode.InnerText);
                }
            }
            plateCategories = tempPlateCategories.ToArray();

			// look for properties
			XmlNodeList propertyNodeList = reader.CurrentNode.SelectNodes("./properties/property");
			if (propertyNodeList != null)
			{
				foreach (XmlNode node in propertyNodeList)
				{
					reader.SetCurrentNode(node);
					Property p = new Property();
					p.Deserialize(reader);
                    // Properties are appended, so deserializing twice into the same instance
                    // duplicates them.
                    this.properties.Add(p);
					reader.SetPreviousNode();
				}
			}

			XmlNodeList factorList = reader.CurrentNode.SelectNodes("./factor");
			// A factor is read only when exactly one is present; zero or several leave the current
			// factor unchanged.
			if (factorList != null && factorList.Count == 1)
			{
				reader.SetCurrentNode(factorList[0]);
                PlateFactor factor = new PlateFactor();
				factor.Deserialize(reader);
				plateFactor = factor;
				reader.SetPreviousNode();
			}
		}
		#endregion IXSerializable methods
	}
}
