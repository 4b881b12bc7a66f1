using Mimera.Htpd.MLC;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.PDC
{
	public static class SerializationService
	{
		/// <summary>
		/// Reads the plate factor of a .plate file, or null when the plate has none (or several).
		/// </summary>
		public static PlateFactor ReadFactorFromPlate(string plateFile)
		{
			using (XSerializeReader reader = new XSerializeReader(plateFile))
			{
				System.Xml.XmlNodeList factorList = reader.CurrentNode.SelectNodes("./factor");
				if (factorList == null || factorList.Count != 1)
				{
					return null;
				}
				reader.SetCurrentNode(factorList[0]);
				PlateFactor factor = new PlateFactor();
				factor.Deserialize(reader);
				return factor;
			}
		}
	}
}
