/*
 * Keeps calibrations in a list that is searched linearly by sample and data type. It writes them
 * as children of a "calibrations" element and reads them back in document order. Add never checks
 * for an existing match, so Get returns the first one added for a given pair.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// The calibrations of a workspace, keyed by sample and data type.
	/// </summary>
	public class CalibrationCollection : IXSerializable
	{
		private readonly List<Calibration> calibrations = new List<Calibration>();

		/// <summary>
		/// Gets the calibration for the sample and data type, or null.
		/// </summary>
		public Calibration Get(string sample, string dataType)
		{
			return calibrations.Find(c => c.Sample == sample && c.DataType == dataType);
		}

		public void Add(Calibration calibration)
		{
			calibrations.Add(calibration);
		}

		public void Remove(string sample, string dataType)
		{
			// Only the first match that Get finds is removed; a second calibration added for the
			// same pair stays.
			calibrations.Remove(Get(sample, dataType));
		}

		public void Clear()
		{
			calibrations.Clear();
		}

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("calibrations");
			foreach (Calibration calibration in calibrations)
			{
				calibration.Serialize(writer);
			}
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("calibrations"))
				throw new XmlException("Wrong type of node");
			// Clearing first makes deserialization replace the current content instead of merging
			// into it.
			calibrations.Clear();
			foreach (XmlNode node in reader.CurrentNode.ChildNodes)
			{
				reader.SetCurrentNode(node);
				Calibration calibration = new Calibration();
				calibration.Deserialize(reader);
				calibrations.Add(calibration);
				// This pairs with SetCurrentNode above, so the reader is back on the
				// "calibrations" node before the next child is read.
				reader.SetPreviousNode();
			}
		}
	}
}
