using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// Used to wrap multiple values for a specific factor level in a list.
	/// </summary>
	public class FactorLevel : IXSerializable
    {
        private int level;
        private string[] fieldValues;
        private bool addedByUser;
        private List<FactorLevelSetup> dependentFactors;

        /// <summary>
        /// Default constructor - used by serializer
        /// </summary>
        public FactorLevel()
        {
            // -1 marks a level not yet assigned; the serializer overwrites it.
            level = -1;
            fieldValues = new string[0];
            dependentFactors = new List<FactorLevelSetup>();
            // Levels are taken as user-added unless the creator clears the flag. The flag is never
            // written to XML, so every loaded level reads as user-added.
            AddedByUser = true;
        }

        /// <summary>
        /// Constructs a new list containing a complete set of values for a specific level of a factor.
        /// </summary>
        /// <param name="level">The factor level (e.g. volume = 200ul)</param>
        /// <param name="numberOfFields">Number of fields, i.e. different values needed in the level (e.g. barcode, conc)</param>
        public FactorLevel(int level, int numberOfFields)
            : this()
        {
            this.level = level;
            // All slots start null; Serialize writes a null value as an empty "value" element,
            // which loads back as an empty string, not null.
            fieldValues = new string[numberOfFields];
        }

        public override string ToString()
        {
            // string.Join shows null fields as empty, so "a//c" means the middle field is unset.
            return string.Format(CultureInfo.InvariantCulture, "level={0} #dep={1} values={2}", level, dependentFactors.Count, string.Join("/", fieldValues));
        }
        /// <summary>
        /// Gets the level set for this list
        /// </summary>
        public int Level
        {
            get { return level; }
        }

		/// <summary>
		/// Gets the values for the specific level
		/// </summary>
		public string[] FieldValues
        {
            // The live array is returned, not a copy, so callers can fill the fields in place;
            // their number is fixed at construction.
            get { return fieldValues; }
        }

        /// <summary>
        /// Gets the factors that are dependent on the value of this factor
        /// </summary>
        public FactorLevelSetup[] DependentFactors
        {
            // A copy is returned; dependants must be added through AddDependentFactor.
            get { return dependentFactors.ToArray(); }
        }

        /// <summary>
        /// If the level is added by the user or automatically generated
        /// </summary>
        public bool AddedByUser
        {
            get { return addedByUser; }
            set { addedByUser = value; }
        }

        /// <summary>
        /// Returns the dependent factor object for a specific factor
        /// If no dependent factor was found, an ArgumentException is thrown
        /// </summary>
        /// <param name="factor">the factor object to look for</param>
        /// <returns>The dependent factor</returns>
        public FactorLevelSetup GetDependentFactor(Factor factor)
        {
            foreach (FactorLevelSetup dependent in dependentFactors)
            {
                // Matched by placeholder id only, so a Factor and a dependent setup correspond
                // when their ids are equal.
                if (dependent.PlaceholderId == factor.PlaceholderId)
                {
                    return dependent;
                }
            }
            // Throws rather than returning null when the level has no dependant for that factor.
            throw new ArgumentException("Invalid factor", "factor");
        }

        /// <summary>
        /// Add a dependent Factor Level to this Factor Level
        /// </summary>
        /// <param name="setup">the factor setup that is dependent on this factor</param>
        public void AddDependentFactor(FactorLevelSetup setup)
        {
            // No duplicate check; a second setup with the same placeholder id is never returned by
            // GetDependentFactor.
            dependentFactors.Add(setup);
        }
        #region IXSerializable Members

        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("factorvalue");
            writer.CreateAttribute("level").Value = level.ToString(CultureInfo.InvariantCulture);
            writer.CurrentNode = writer.CreateElement("values");
            foreach (string value in fieldValues)
            {
                writer.CurrentNode = writer.CreateElement("value");
                writer.CurrentNode.InnerText = value;
                writer.SetPreviousNode();
            }
            // Steps out of "values"; the step inside the loop only leaves each "value".
            writer.SetPreviousNode();
            writer.CurrentNode = writer.CreateElement("dependants");
            foreach (FactorLevelSetup factor in dependentFactors)
            {
                factor.Serialize(writer);
            }
            // The first step leaves "dependants" and the second leaves the "factorvalue" root,
            // restoring the writer's position.
            writer.SetPreviousNode();
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("factorvalue"))
            {
                throw new System.Xml.XmlException("Wrong type of node");
            }
            level = reader.ReadAttributeInt32("level");
            List<string> tempFieldValues = new List<string>();
            reader.SetCurrentNode("values");
            // Only the text of each child is read and element names are not checked, so the order
            // of the child nodes sets the order of the fields.
            foreach (XmlNode node in reader.CurrentNode.ChildNodes)
            {
                tempFieldValues.Add(node.InnerText);
            }
            fieldValues = tempFieldValues.ToArray();
            reader.SetPreviousNode();
            // Dependants are rebuilt through FactorLevelSetup, which can hold further levels with
            // their own dependants, so loading follows the tree as deep as it is stored.
            List<FactorLevelSetup> tempDependentFactors = new List<FactorLevelSetup>();

            reader.SetCurrentNode("dependants");
            foreach (XmlNode node in reader.CurrentNode.ChildNodes)
            {
                reader.SetCurrentNode(node);
                FactorLevelSetup setup = new FactorLevelSetup();
                setup.Deserialize(reader);
                tempDependentFactors.Add(setup);
                reader.SetPreviousNode();
            }
            dependentFactors = tempDependentFactors;
            reader.SetPreviousNode();
        }

        #endregion
    }
}
