using System.Linq;

namespace Mimera.Htpd.XSerializer
{
    /// <summary>
    /// Interface for xml serializable class for writing.
    /// </summary>
    public interface IXSerializable
    {
        /// <summary>
        /// Serializes a class data.
        /// </summary>
        /// <param name="writer">XmlSerializeWriter for serializing xml file</param>
        void Serialize(XSerializeWriter writer);

        /// <summary>
        /// Deserializes a class data from xml file
        /// </summary>
        /// <param name="reader">XmlSerializerReader for deserializing xml file</param>
        void Deserialize(XSerializeReader reader);
    }
}
