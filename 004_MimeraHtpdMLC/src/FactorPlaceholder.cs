using System;
using System.Globalization;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
    /// <summary>
    /// This class is an internal placeholder for different factor objects
    /// </summary>
    public class FactorPlaceholder : IXSerializable
    {
        /// <summary>
        /// The id matches FactorLevelSetup.PlaceholderId, tying the physical plates to their factor
        /// setup.
        /// </summary>
        private int levels;
        private int placeholderId;
        public FactorPlaceholder(int id, int levels)
        {
            this.levels = levels;
            placeholderId = id;
        }

        /// <summary>
        /// Used by the deserializer; levels and id stay 0 until Deserialize fills them.
        /// </summary>
        public FactorPlaceholder()
        {
        }

        /// <summary>
        /// The number of levels in the factor
        /// </summary>
        public int Levels
        {
            get { return levels; }
        }

        /// <summary>
        /// The id of the placeholder. Used to corellate the physical plates defining factor correlation with
        /// the correct factor setup.
        /// </summary>
        public int PlaceholderId
        {
            get { return placeholderId; }
        }

        #region IXSerializable Members

        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("factor");
            writer.CreateAttribute("levels").Value = levels.ToString(CultureInfo.InvariantCulture);
            writer.CreateAttribute("id").Value = placeholderId.ToString(CultureInfo.InvariantCulture);
            // One step back leaves the "factor" root, restoring the writer's position before the
            // call.
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("factor"))
            {
                throw new System.Xml.XmlException("Wrong type of node");
            }
            // Unlike the other readers, this never moves the reader's current node, so the
            // caller's position is unchanged.
            placeholderId = reader.ReadAttributeInt32("id");
            levels = reader.ReadAttributeInt32("levels");
        }

        #endregion
    }
}
