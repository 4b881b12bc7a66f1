using System;
using System.Globalization;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// This object defines a factor within a study layout
	/// </summary>
	public class StudyTypeFactor : IXSerializable, IComparable<StudyTypeFactor>
	{
		internal StudyTypeFactor()
		{
		}

		/// <summary>
		/// Creates a new factor in the study template
		/// </summary>
		/// <param name="name">the name of the factor</param>
		/// <param name="optionalInSteps">the steps that the factor is legal within</param>
		public StudyTypeFactor(string name, ExpProtocolStepTypes optionalInSteps)
		{
			this.name = name;
			this.enabledInSteps = optionalInSteps;
			// 100 is the order a factor gets when none is given.
			this.order = 100;
		}

		/// <summary>
		/// Creates a new factor in the study template
		/// </summary>
		/// <param name="factorName">the name of the factor</param>
		/// <param name="optionalInSteps">the steps that the factor is legal within</param>
		/// <param name="defaultInSteps">the steps that the factor auto varies within</param>
		public StudyTypeFactor(string factorName, ExpProtocolStepTypes optionalInSteps, ExpProtocolStepTypes defaultInSteps, int order)
			: this(factorName, optionalInSteps)
		{
			this.defaultInSteps = defaultInSteps;
			this.order = order;
		}

		/// <summary>
		/// Returns the step(s) where the factor is predefined as varying
		/// </summary>
		public ExpProtocolStepTypes DefaultInSteps
		{
			get { return defaultInSteps; }
		}

		/// <summary>
		/// Gets the name of the factor
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the step(s) where the factor is expected to be varying
		/// </summary>
		public ExpProtocolStepTypes OptionalInSteps
		{
			get { return enabledInSteps; }
		}

		/// <summary>
		/// Gets the order attribute.
		/// </summary>
		/// <value>The order.</value>
		public int Order
		{
			get { return order; }
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Returns whether or not a specific phase in the acquisition stage is optional for the factor
		/// E.g. the factor "vol" may be expected to be enabled in the meas wavelength step
		/// </summary>
		/// <param name="phase">the step phase to look within</param>
		/// <returns>true if the phase is optional/legal for this factor, false if not</returns>
		public bool IsEnabledInPhase(ExpProtocolStepTypes phase)
		{
			// True only when every flag in phase is enabled, so a combined phase needs all of its
			// steps; passing 0 (no flags) always gives true.
			return (enabledInSteps & phase) == phase;
		}
		private ExpProtocolStepTypes defaultInSteps;
		private ExpProtocolStepTypes enabledInSteps;
		private string name;
		private int order;
		#region IXSerializable Members
		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("studyfactor");
			writer.CreateAttribute("name").Value = this.name;
			// Flags enums are written as their names, comma-separated when combined, and
			// Enum.Parse reads that form back.
			writer.CreateAttribute("phases").Value = this.enabledInSteps.ToString();
			writer.CreateAttribute("default").Value = this.defaultInSteps.ToString();
			writer.CreateAttribute("order").Value = this.order.ToString(CultureInfo.InvariantCulture);
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("studyfactor"))
			{
				throw new XmlException("Wrong type of node");
			}
			this.name = reader.ReadAttributeString("name");
			this.enabledInSteps = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), reader.ReadAttributeString("phases"));
			this.defaultInSteps = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), reader.ReadAttributeString("default"));
			this.order = reader.ReadAttributeInt32("order");
		}

		#endregion

		#region IComparable<StudyTypeFactor> Members

		public int CompareTo(StudyTypeFactor other)
		{
			// Order comes first, then the name ignoring case, which is how StudyType.AddFactor
			// sorts its factors.
			int cmp = this.order.CompareTo(other.order);
			if (cmp != 0)
			{
				return cmp;
			}
			return string.Compare(this.name, other.name, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

	}
}
