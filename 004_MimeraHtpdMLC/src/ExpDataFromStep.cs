using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// The data collected after one run of one protocol step, one item per collected data type.
	/// Ordered by step type, then number.
	/// </summary>
	public class ExpDataFromStep : IXSerializable, IComparable
	{
		private ExpProtocolStepTypes stepType;
		private int number;
		private string dataTypeForAnalysis = "";
		private readonly List<ExpDataItem> dataItems = new List<ExpDataItem>();

		/// <summary>
		/// Used by the deserializer.
		/// </summary>
		public ExpDataFromStep()
		{
		}

		public ExpDataFromStep(ExpProtocolStepTypes stepType, int number)
		{
			this.stepType = stepType;
			this.number = number;
		}

		public ExpProtocolStepTypes StepType
		{
			get { return stepType; }
		}

		public int Number
		{
			get { return number; }
			set { number = value; }
		}

		/// <summary>
		/// Gets or sets the name of the data type used for analysis; empty when none.
		/// </summary>
		public string DataTypeForAnalysis
		{
			get { return dataTypeForAnalysis; }
			set { dataTypeForAnalysis = value; }
		}

		public ExpDataItem[] DataItems
		{
			get { return dataItems.ToArray(); }
		}

		/// <summary>
		/// Gets the item of the data type used for analysis, or null.
		/// </summary>
		public ExpDataItem DefaultDataItem
		{
			get { return GetDataItem(dataTypeForAnalysis); }
		}

		/// <summary>
		/// Adds an item for the data type unless there is one already.
		/// </summary>
		public void AddDataItem(string dataTypeName)
		{
			if (!HasDataItem(dataTypeName))
				dataItems.Add(new ExpDataItem(dataTypeName));
		}

		public void RemoveDataItem(string dataTypeName)
		{
			dataItems.Remove(GetDataItem(dataTypeName));
		}

		public bool HasDataItem(string dataTypeName)
		{
			return GetDataItem(dataTypeName) != null;
		}

		/// <summary>
		/// Gets the item of the data type, or null when there is none.
		/// </summary>
		public ExpDataItem GetDataItem(string dataTypeName)
		{
			return dataItems.Find(item => item.DataType == dataTypeName);
		}

		public int CompareTo(object obj)
		{
			ExpDataFromStep other = (ExpDataFromStep)obj;
			int result = ((int)stepType).CompareTo((int)other.stepType);
			return result != 0 ? result : number.CompareTo(other.number);
		}

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("collectionstep");
			writer.CreateAttribute("type").Value = stepType.ToString();
			writer.CreateAttribute("number").Value = number.ToString(CultureInfo.InvariantCulture);
			writer.CreateAttribute("analysis").Value = dataTypeForAnalysis;
			foreach (ExpDataItem item in dataItems)
			{
				item.Serialize(writer);
			}
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("collectionstep"))
				throw new XmlException("Wrong type of node");
			stepType = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), reader.ReadAttributeString("type"));
			number = reader.ReadAttributeInt32("number");
			dataTypeForAnalysis = reader.ReadAttributeString("analysis");
			dataItems.Clear();
			foreach (XmlNode node in reader.CurrentNode.ChildNodes)
			{
				reader.SetCurrentNode(node);
				ExpDataItem item = new ExpDataItem();
				item.Deserialize(reader);
				dataItems.Add(item);
				reader.SetPreviousNode();
			}
		}
	}
}
