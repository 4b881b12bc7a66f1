using System;
using System.Collections.Generic;
using System.Xml;
using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// The experimental protocol: its steps, kept in protocol order, and the data types collected.
	/// </summary>
	public class ExpProtocol : IXSerializable
	{
		private readonly List<ExpProtocolStep> steps = new List<ExpProtocolStep>();
		private readonly List<CollectionDataType> collectionDataTypes = new List<CollectionDataType>();

		public ExpProtocolStep[] Steps
		{
			get { return steps.ToArray(); }
		}

		public CollectionDataType[] CollectionDataTypes
		{
			get { return collectionDataTypes.ToArray(); }
		}

		/// <summary>
		/// Gets the steps whose type is in the given types; a composite type (EqLoad, ...) stands
		/// for its parts.
		/// </summary>
		public ExpProtocolStep[] GetSteps(ExpProtocolStepTypes types)
		{
			const ExpProtocolStepTypes eqLoad = ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading;
			if ((types & ExpProtocolStepTypes.EqLoad) != 0)
				types |= eqLoad;
			if ((types & ExpProtocolStepTypes.EqLoadWash) != 0)
				types |= eqLoad | ExpProtocolStepTypes.Wash;
			if ((types & ExpProtocolStepTypes.EqLoadWashElution) != 0)
				types |= eqLoad | ExpProtocolStepTypes.Wash | ExpProtocolStepTypes.Elution;
			if ((types & ExpProtocolStepTypes.EqLoadWashIntWashElution) != 0)
				types |= eqLoad | ExpProtocolStepTypes.Wash | ExpProtocolStepTypes.IntWash | ExpProtocolStepTypes.Elution;
			return steps.FindAll(step => (step.Type & types) != 0).ToArray();
		}

		/// <summary>
		/// Gets the step of that type whose runs include the given number, or null.
		/// </summary>
		public ExpProtocolStep GetStep(ExpProtocolStepTypes type, int number)
		{
			return steps.Find(step => step.Type == type && step.StartNumber <= number && number < step.StartNumber + step.Repeat);
		}

		/// <summary>
		/// Adds a step at the end and returns its index.
		/// </summary>
		public int AddStep(ExpProtocolStep step)
		{
			steps.Add(step);
			return steps.Count - 1;
		}

		public void InsertStep(int index, ExpProtocolStep step)
		{
			steps.Insert(index, step);
		}

		public void RemoveStep(ExpProtocolStep step)
		{
			steps.Remove(step);
		}

		public void AddCollectionDataType(CollectionDataType dataType)
		{
			collectionDataTypes.Add(dataType);
		}

		public void RemoveCollectionDataType(string name)
		{
			collectionDataTypes.Remove(GetCollectionDataType(name));
		}

		/// <summary>
		/// Gets the collection data type of that name, or null.
		/// </summary>
		public CollectionDataType GetCollectionDataType(string name)
		{
			return collectionDataTypes.Find(dataType => dataType.Name == name);
		}

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("protocol");
			writer.CurrentNode = writer.CreateElement("collectionsettings");
			foreach (CollectionDataType dataType in collectionDataTypes)
			{
				dataType.Serialize(writer);
			}
			writer.SetPreviousNode();
			writer.CurrentNode = writer.CreateElement("steps");
			foreach (ExpProtocolStep step in steps)
			{
				step.Serialize(writer);
			}
			writer.SetPreviousNode();
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("protocol"))
				throw new XmlException("Wrong type of node");
			collectionDataTypes.Clear();
			foreach (XmlNode node in reader.CurrentNode.SelectNodes("collectionsettings/collectionsetting"))
			{
				reader.SetCurrentNode(node);
				CollectionDataType dataType = new CollectionDataType();
				dataType.Deserialize(reader);
				collectionDataTypes.Add(dataType);
				reader.SetPreviousNode();
			}
			steps.Clear();
			foreach (XmlNode node in reader.CurrentNode.SelectNodes("steps/step"))
			{
				reader.SetCurrentNode(node);
				ExpProtocolStep step = new ExpProtocolStep();
				step.Deserialize(reader);
				steps.Add(step);
				reader.SetPreviousNode();
			}
		}
	}
}
