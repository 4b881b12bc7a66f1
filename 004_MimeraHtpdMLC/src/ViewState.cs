/*
 * Keeps view settings as an in-memory map from string keys to string values. AddSetting overwrites
 * an existing key, GetSetting returns an empty string for an unknown key, and IsEmpty is true when
 * there are no entries. Serialize writes only an empty ViewState element, and Deserialize only
 * checks the node name, so settings are not carried through save and load.
 */
using System.Collections.Generic;

using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
    /// Encapsulates different view data.
    /// </summary>
    public class ViewState : IXSerializable
    {
        private Dictionary<string, string> settings;

        #region public properties
        /// <summary>
        /// Determines if there is only an uninitialized instance.
        /// </summary>
        public bool IsEmpty
        {
            get { return settings.Count == 0; }
        }
        #endregion // public properties

        #region constructor
        /// <summary>
        /// Constructs an uninitialized instance of ViewState.
        /// </summary>
        public ViewState()
        {
            settings = new Dictionary<string, string>();
        }
        #endregion // constructor

        #region public methods
        public void AddSetting(string key, string value)
        {
            // Indexer assignment replaces an existing value, where Dictionary.Add would throw on a
            // duplicate key.
            settings[key] = value;
        }

        public string GetSetting(string key)
        {
            // A missing key and a stored empty value both come back as string.Empty.
            return settings.ContainsKey(key) ? settings[key] : string.Empty;
        }

        /// <summary>
        /// Clear the setings
        /// </summary>
        public void Clear()
        {
            settings.Clear();
        }
        #endregion // public methods

        #region IXSerializable
        public void Serialize(XSerializeWriter writer)
        {
            writer.CreateRootElement("ViewState");
            writer.SetPreviousNode();
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("ViewState"))
            {
                throw new System.Xml.XmlException("Wrong type of node");
            }            
        }
        #endregion // IXSerializable

    }
}
