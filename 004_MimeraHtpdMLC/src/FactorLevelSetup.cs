using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
    /// <summary>
    /// Represents a factor to a study
    /// </summary>
    public class FactorLevelSetup : IXSerializable
    {
        private int placeholderId;
        private List<FactorLevel> factorValues;
        private float minRange;
        private float maxRange;

        public FactorLevelSetup()
        {
            // -1 marks a setup not yet tied to a physical plate; the parameterless constructor is
            // also the one the deserializer uses before reading the real id.
            this.placeholderId = -1;
            this.factorValues = new List<FactorLevel>();
            // NaN means no range has been set; any comparison against a NaN bound is false, so
            // callers must test with float.IsNaN rather than compare.
            minRange = Single.NaN;
            maxRange = Single.NaN;
        }

        /// <summary>
        /// Constructs a new factor setup object with empty factor values
        /// </summary>
        /// <param name="placeholderId">the id that correlates the physical plate to the factor setup data</param>
        public FactorLevelSetup(int placeholderId)
            : this()
        {
            this.placeholderId = placeholderId;
        }

        /// <summary>
        /// This id is what correlates the physical plate to the factor setup data
        /// </summary>
        public int PlaceholderId
        {
            get { return placeholderId; }
        }

        /// <summary>
        /// Gets all factor values in a read-only manner
        /// If you want to add new values use the method AddFactorValue(...)
        /// </summary>
        public FactorLevel[] FactorValues
        {
            // A copy is returned, so changing the array does not change the setup; AddFactorValue
            // is the only way to add a level.
            get { return factorValues.ToArray(); }
        }

        /// <summary>
        /// The range minimum value if the factor is a continous one 
        /// </summary>
        public float RangeMin { get { return minRange; } set { minRange = value;} }

        /// <summary>
        /// The range maximum value if the factor is a continous one 
        /// </summary>
        public float RangeMax { get { return maxRange; } set { maxRange = value; } }


        /// <summary>
        /// The first level whose Level matches is returned; duplicate levels are not rejected, so
        /// later duplicates are never found.
        /// </summary>
        public FactorLevel GetFactorLevel(int level)
        {
            foreach (FactorLevel value in factorValues)
            {
                if (value.Level == level)
                {
                    return value;
                }
            }
            // Throws rather than returning null, so callers must ask only for levels that were
            // added.
            throw new ArgumentException("Invalid factor level", "level");
        }

        /// <summary>
        /// Adds a new factor value to the factor
        /// </summary>
        /// <param name="value">the value to add</param>
        public void AddFactorValue(FactorLevel value)
        {
            factorValues.Add(value);
        }

        public override string ToString()
        {
            // Invariant culture keeps the decimal point fixed; an unset range prints as "NaN-NaN".
            return String.Format(CultureInfo.InvariantCulture, "id={0} n={1} range={2}-{3}", placeholderId, factorValues.Count, minRange, maxRange);
        }
        #region IXSerializable Members

        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("factorlevelsetup");
            writer.CreateAttribute("placeholderId").Value = placeholderId.ToString(CultureInfo.InvariantCulture);
            // Invariant culture writes NaN as "NaN", so an unset range survives a save and load
            // cycle as long as the reader also parses invariantly.
            writer.CreateAttribute("min").Value = minRange.ToString(CultureInfo.InvariantCulture);
            writer.CreateAttribute("max").Value = maxRange.ToString(CultureInfo.InvariantCulture);
            writer.CurrentNode = writer.CreateElement("factorvalues");
            foreach (FactorLevel level in factorValues)
            {
                level.Serialize(writer);
            }
            // Two steps back are needed: one out of "factorvalues" and one out of the
            // "factorlevelsetup" root, leaving the writer where it was before the call.
            writer.SetPreviousNode();
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("factorlevelsetup"))
            {
                throw new System.Xml.XmlException("Wrong type of node");
            }
            placeholderId = reader.ReadAttributeInt32("placeholderId");
            minRange = reader.ReadAttributeSingle("min");
            maxRange = reader.ReadAttributeSingle("max");
            // Levels are collected in a separate list and swapped in only after every child has
            // been read, so a failure partway leaves the old levels in place.
            List<FactorLevel> tempFactorValues = new List<FactorLevel>();
            reader.SetCurrentNode("factorvalues");
            // Every child node is treated as a "factorvalue"; any other node, a comment included,
            // makes FactorLevel.Deserialize throw.
            foreach (XmlNode node in reader.CurrentNode.ChildNodes)
            {
                reader.SetCurrentNode(node);
                FactorLevel factorValue = new FactorLevel();
                factorValue.Deserialize(reader);
                tempFactorValues.Add(factorValue);
                reader.SetPreviousNode();
            }
            factorValues = tempFactorValues;
            // This steps out of "factorvalues" only; the reader stays on "factorlevelsetup", the
            // node it was on when called.
            reader.SetPreviousNode();
        }
        #endregion
    }
}
