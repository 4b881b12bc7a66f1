namespace Mimera.Htpd.MLC
{
	using System;
	using System.Globalization;
	using System.Xml;

	using Mimera.Htpd.XSerializer;

	/// <summary>
	/// Represents a set of AI model fit data points.
	/// </summary>
	public class AIModelFit : IXSerializable
	{
		private double qMax;
		private double k;
		private double maxError;
		private double rmsError;
		private string conditionTag;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		private AIModelFit()
		{
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="conditionTag">The condition of the derived model fit.</param>
		/// <param name="Qmax">Q maximum</param>
		/// <param name="K">K constant.</param>
		/// <param name="maxError">maximum error</param>
		/// <param name="rmsError">root-mean-square error</param>
		public AIModelFit(string conditionTag, double Qmax, double K, double maxError, double rmsError)
		{
			this.conditionTag = conditionTag;
			this.qMax = Qmax;
			this.k = K;
			this.maxError = maxError;
			this.rmsError = rmsError;
		}

		/// <summary>
		/// Gets the condition details of the adjustable item.
		/// </summary>
		public string ConditionTag
		{
			get { return this.conditionTag; }
		}

		/// <summary>
		/// Q Max
		/// </summary>
		public double Qmax
		{
			get { return qMax; }
		}

		/// <summary>
		/// K Fit constant
		/// </summary>
		public double K
		{
			get { return k; }
		}

		/// <summary>
		/// Maximum error
		/// </summary>
		public double MaxError
		{
			get { return maxError; }
		}

		/// <summary>
		/// RMS error
		/// </summary>
		public double RmsError
		{
			get { return rmsError; }
		}

		/// <summary>
		/// Creates and deserializes a new instance from XML data.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		/// <returns>A new instance of <see cref="AIModelFit"/>.</returns>
		public static AIModelFit CreateAndDeserialize(XSerializeReader reader)
		{
			// The private constructor leaves every field at its default until Deserialize fills
			// it, so this factory is the only way to build an empty instance from XML.
			AIModelFit modelFit = new AIModelFit();
			modelFit.Deserialize(reader);
			return modelFit;
		}

		/// <summary>
		/// Serializes to XML data.
		/// </summary>
		/// <param name="writer">An XML writer.</param>
		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("aiitem");
			writer.CreateAttribute("condition").Value = this.conditionTag;
			// Invariant culture keeps the decimal point fixed, so a file written under one locale
			// reads back under another.
			writer.CreateAttribute("qmax").Value = this.qMax.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute("k").Value = this.k.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute("maxerror").Value = this.maxError.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute("rmserror").Value = this.rmsError.ToString(CultureInfo.InvariantCulture);

			writer.SetPreviousNode();
		}

		/// <summary>
		/// Deserializes from XML data.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("aiitem"))
				throw new XmlException("Wrong type of node");

			// An "index" attribute marks fit data in an older layout; the method returns early and
			// leaves every field at its default, so the condition tag stays null and all numbers
			// stay zero.
			if (reader.CurrentNode.Attributes.GetNamedItem("index") != null)
				return;		// ignore old fit data

			this.conditionTag = reader.ReadAttributeString("condition");
			this.qMax = reader.ReadAttributeDouble("qmax");
			this.k = reader.ReadAttributeDouble("k");
			this.maxError = reader.ReadAttributeDouble("maxerror");
			this.rmsError = reader.ReadAttributeDouble("rmserror");
		}
	}
}
