using System;
using System.Collections.Generic;
using Mimera.Htpd.XSerializer;
using System.Xml;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// This object defines a study layout, i.e. a series of predefined factors that should be available in this 
	/// study
	/// </summary>
	public class StudyType : IComparable<StudyType>, IXSerializable
	{
        private List<StudyTypeFactor> factors;
        private bool isDefaultStudy;
        private PhysicalPlateTypes supportedPlateTypes;

        /// <summary>
        /// used by deserializer
        /// </summary>
        internal StudyType()
        {
            // The deserializing constructor leaves name, description, default flag and plate types
            // unset until Deserialize fills them.
            factors = new List<StudyTypeFactor>();
        }

        /// <summary>
        /// Constructs a new study layout
        /// </summary>
        /// <param name="isDefault"></param>
        /// <param name="plateTypes"></param>
        public StudyType(string name, string description, bool isDefault, PhysicalPlateTypes plateTypes)
            : this()
        {
            this.name = name;
            this.description = description;
            this.isDefaultStudy = isDefault;
            this.supportedPlateTypes = plateTypes;
        }

        /// <summary>
        /// Gets the name of the study layout
        /// </summary>
        public string Name { get { return name; } set { name = value; } }

        private string name;

        /// <summary>
        /// Gets the description of the study layout
        /// </summary>
        public string Description { get { return description; } set { description = value; } }

        private string description;

        /// <summary>
        /// Gets all factors in a read-only array
        /// </summary>
        public StudyTypeFactor[] Factors { get { return factors.ToArray(); } set { factors = new List<StudyTypeFactor>(value); } }

        /// <summary>
        /// Whether or not the study is a default study
        /// Default studies are guaranteed to be there, even without an application supporting them
        /// </summary>
        public bool IsDefault { get { return isDefaultStudy; } set { isDefaultStudy = value; } }

        /// <summary>
        /// Gets the supported plate types for this study
        /// </summary>
        public PhysicalPlateTypes SupportedPlateTypes 
        {
            get { return supportedPlateTypes; }
        }

        /// <summary>
        /// Returns the factor with the name specified. Case-insensitive!
        /// </summary>
        /// <param name="factor">the name of the factor to look for</param>
        /// <returns>the factor object containing this name</returns>
        public StudyTypeFactor GetFactor(string factor)
        {
            foreach (StudyTypeFactor fact in factors)
            {
                // Names match ignoring case, so "Vol" and "vol" find the same factor; the first
                // match in sorted order wins.
                if (fact.Name.Equals(factor, StringComparison.OrdinalIgnoreCase))
                {
                    return fact;
                }
            }
            // Returns null when not found, unlike the FactorLevel lookups, which throw.
            return null;
        }

        /// <summary>
        /// Add a new factor to the study layout
        /// </summary>
        /// <param name="appFactor">the factor to add</param>
        public void AddFactor(StudyTypeFactor appFactor)
        {
            // The whole list is sorted again after every add, ordering by Order first and then by
            // name ignoring case.
            factors.Add(appFactor);
            // List.Sort is not stable, but CompareTo differs for any two factors unless they share
            // both order and name (ignoring case).
            factors.Sort(delegate(StudyTypeFactor f1, StudyTypeFactor f2)
            {
                return f1.CompareTo(f2);
            });
        }

        /// <summary>
        /// Removes a factor from the list
        /// </summary>
        /// <param name="appFactor">the factor to remove</param>
        public bool RemoveFactor(StudyTypeFactor appFactor)
        {
            // Removes by reference equality, since StudyTypeFactor does not override Equals; a
            // rebuilt equal-looking factor is not found.
            return factors.Remove(appFactor);
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Returns whether or not a specific factor is registered for this study layout
        /// </summary>
        /// <param name="factor">the name of the factor to look for</param>
        /// <returns>true or false dependant on existance</returns>
        public bool HasFactor(string factor)
        {
            foreach (StudyTypeFactor fact in factors)
            {
                if (fact.Name.Equals(factor, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes an existing factor and replace it with a new
        /// </summary>
        /// <param name="oldFactor">the original valued</param>
        /// <param name="newFactor">the value to put in its place</param>
        public void ReplaceFactor(StudyTypeFactor oldFactor, StudyTypeFactor newFactor)
        {
            // The new factor takes the old one's slot without sorting, so an equal Order keeps the
            // list ordered as long as the names sort the same way.
            if (oldFactor.Order != newFactor.Order)
            {
                throw new PreconditionException("assuming that the order is the same - otherwise the factors will be out of order");
            }
            int index = factors.IndexOf(oldFactor);
            if (index < 0)
            {
                throw new ArgumentException("factor not found", "oldFactor");
            }
            factors[index] = newFactor;
        }
        #region IComparable<StudyType> Members

        /// <summary>
        /// Implements IComparable
        /// </summary>
        public int CompareTo(StudyType other)
        {
            // Name comparison ignoring case; a null name sorts before any other, and a null other
            // throws.
            return string.Compare(this.name, other.name, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region IXSerializable Members

        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("study");
            writer.CreateAttribute("name").Value = name;
            // Written as "True"/"False"; ReadAttributeBoolean must accept that form on load.
            writer.CreateAttribute("default").Value = this.isDefaultStudy.ToString();
            // A combined flags value is written comma-separated; the read passes true, which is
            // assumed to allow that form.
            writer.CreateAttribute("type").Value = this.supportedPlateTypes.ToString();
            writer.CurrentNode = writer.CreateElement("description");
            // A null description writes an empty element, which loads back as an empty string.
            writer.CurrentNode.InnerText = description;
            writer.SetPreviousNode();
            writer.CurrentNode = writer.CreateElement("factors");
            foreach (StudyTypeFactor factor in factors)
            {
                factor.Serialize(writer);
            }
            writer.SetPreviousNode();
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("study"))
            {
                throw new XmlException("Wrong type of node");
            }
            this.name = reader.ReadAttributeString("name");
            this.isDefaultStudy = reader.ReadAttributeBoolean("default");
            this.supportedPlateTypes = (PhysicalPlateTypes)reader.ReadAttributeEnum("type", typeof(PhysicalPlateTypes), true);
            reader.SetCurrentNode("description");
            this.description = reader.ReadElementString();
            reader.SetPreviousNode();
            reader.SetCurrentNode("factors");
            List<StudyTypeFactor> tempFactors = new List<StudyTypeFactor>();
            // An empty "factors" element gives an empty list rather than keeping the old factors.
            if (reader.CurrentNode.HasChildNodes)
            {
                foreach (XmlNode node in reader.CurrentNode.ChildNodes)
                {
                    reader.SetCurrentNode(node);
                    StudyTypeFactor factor = new StudyTypeFactor();
                    factor.Deserialize(reader);
                    tempFactors.Add(factor);
                    reader.SetPreviousNode();
                }
            }
            // Loaded factors keep the order the file holds; they are not sorted again as AddFactor
            // would.
            factors = tempFactors;
            reader.SetPreviousNode();
        }
        #endregion
    }

}
