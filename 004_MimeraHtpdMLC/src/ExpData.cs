using System;
using System.Collections.Generic;
using System.Collections; 
using Mimera.Htpd.XSerializer;
using System.Xml;

namespace Mimera.Htpd.MLC
{
	/// <summary>
	/// Collection class with reference to a collection plate
	/// </summary>
	public class ExpData : CollectionBase, IXSerializable
	{
		/// <summary>
		/// Adds a new value, returns the index it was added to
		/// </summary>
		/// <param name="stepData">The value to add</param>
		/// <returns>The index it was placed at (e.g. for a sorted list). Not certain that value is added.</returns>
		public int Add(ExpDataFromStep stepData)
		{
			List.Add(stepData);
			// The list is sorted before the index is taken, so the index returned is the new
			// position after sorting.
			Sort();
			int index =  List.IndexOf(stepData);
			// After every change the steps are numbered again: each run of the same step type
			// counts up from 1 in sorted order.
			UpdateStepNumbers();
			return index;
		}

		public void AddRange(ExpDataFromStep[] stepData)
		{
			foreach( ExpDataFromStep obj in stepData )
			{
				List.Add(obj);
			}
			Sort();
			UpdateStepNumbers();
		}

		/// <summary>
		/// Numbers count along the sorted list; if one step type appears in two separate runs, each
		/// run starts again at 1.
		/// </summary>
		private void UpdateStepNumbers()
		{
			ExpDataFromStep prevStepData = null;
			IEnumerator e = InnerList.GetEnumerator();
			while( e.MoveNext() )
			{
				ExpDataFromStep curStepData = (ExpDataFromStep)e.Current;
				//newly opened step found
				if( prevStepData == null || prevStepData.StepType != curStepData.StepType )
				{
					curStepData.Number = 1;
				}
				else
				{
					curStepData.Number = prevStepData.Number + 1;
				}
				prevStepData = curStepData;
			}
		}

		/// <summary>
		/// Returns the best matched ExpDataFromStep from the step type and number. Never returns a null value
		/// unless class is empty.
		/// </summary>
		/// <param name="stepType">the step type to look for</param>
		/// <param name="number">the number to look for. Do not assume that 1 means the first one, as the number describes
		/// the iteration of a specific step type.</param>
		/// <returns>an data type from step if found, if not it matches max number lower than input value</returns>
		public ExpDataFromStep Get(ExpProtocolStepTypes stepType, int number)
		{
			ExpDataFromStep prev = null;
			foreach( ExpDataFromStep stepData in Get(stepType) )
			{
				// Steps are in sorted order, so a jump past the requested number returns the
				// closest lower one; a number below the first returns the first.
				if( prev != null && stepData.Number > number )
				{
					return prev;
				}
				if( stepData.Number == number )
				{
					return stepData;
				}
				prev = stepData;
			}
			// Returns the last step of that type when the number is beyond all of them, and null
			// only when there is no step of that type.
			return prev;
		}

		/// <summary>
		/// Gets all ExpDataFromStep objects for a specific step type
		/// </summary>
		/// <param name="stepType">the step type to look within</param>
		/// <returns>an array with all matching results, empty array if none found</returns>
		public ExpDataFromStep[] Get(ExpProtocolStepTypes stepType)
		{
			List<ExpDataFromStep> result = new List<ExpDataFromStep>();
			foreach( ExpDataFromStep stepData in this )
			{
				if( stepData.StepType == stepType )
				{
					result.Add(stepData);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Removes a single step from the collection step list - and updates all step numbers if neccessary
		/// </summary>
		/// <param name="stepType">the step type to remove</param>
		/// <param name="number">the number to remove</param>
		public void Delete(ExpProtocolStepTypes stepType, int number)
		{
			// Get picks the closest match, so a step with another number is left alone.
			ExpDataFromStep stepData = Get(stepType, number);
			if( stepData == null || stepData.Number != number )
			{
				return;
			}
			InnerList.Remove(stepData);
			UpdateStepNumbers();
		}
		/// <summary>
		/// Removes a repeated step from the collection step list - and updates all step numbers if neccessary
		/// </summary>
		/// <param name="stepType">the step type to remove</param>
		/// <param name="number">the number to remove</param>
		public void Delete(ExpProtocolStepTypes stepType, int number, int repeats)
		{
			// Numbers are not renumbered until the loop ends, so each i still refers to the
			// numbering from before this call.
			for( int i = number; i < number + repeats; i ++ )
			{
				ExpDataFromStep stepData = Get(stepType, i);
				if( stepData != null && stepData.Number == i )
				{
					InnerList.Remove(stepData);
				}
			}
			UpdateStepNumbers();
		}

		public void Sort()
		{
			// ArrayList.Sort needs ExpDataFromStep to implement IComparable, or it throws.
			InnerList.Sort();
		}

		public ExpDataFromStep this[int index]
		{
			get
			{
				return (ExpDataFromStep)InnerList[index];
			}
		}

		#region IXSerializable Members

		public void Serialize(XSerializeWriter writer)
		{
			writer.CreateRootElement("collectionsteps");
			foreach( object o in this )
			{
				((ExpDataFromStep)o).Serialize(writer);
			}
			writer.SetPreviousNode();
		}

		public void Deserialize(XSerializeReader reader)
		{
			if (!reader.CurrentNode.Name.Equals("collectionsteps"))
			{
				throw new System.Xml.XmlException("Wrong type of node");
			}
			// Clear empties the list before loading, so data from an earlier load does not remain.
			Clear();
			foreach( XmlNode node in reader.CurrentNode.ChildNodes )
			{
				reader.SetCurrentNode(node);
				ExpDataFromStep stepData = new ExpDataFromStep();
				stepData.Deserialize(reader);
				// Add sorts and renumbers each step as it comes, so the stored order does not
				// matter.
				Add(stepData);
				reader.SetPreviousNode();
			}
			UpdateStepNumbers();
		}
		#endregion
	}
}
