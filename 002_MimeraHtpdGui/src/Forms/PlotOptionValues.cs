/*
 * Stores a minimum, a maximum and a steps value, each paired with a boolean flag, all readable and
 * writable through properties. The copy constructor duplicates all six fields. Equality, hashing
 * and the == and != operators look only at the three numbers, so two instances that differ only in
 * their flags count as equal.
 */
using System;

namespace Mimera.Htpd.Gui.Forms
{
	public class PlotOptionValues
	{
		double minimum;
		double maximum;
		double steps;
		bool minAuto;
		bool maxAuto;
		bool stepsAuto;
		
		public PlotOptionValues(double min, bool minCheck, double max, bool maxCheck, double steps, bool stepsCheck)
		{
			this.minimum = min;
			this.maximum = max;
			this.steps = steps;
			this.minAuto = minCheck;
			this.maxAuto = maxCheck;
			this.stepsAuto = stepsCheck;
		}
		
		/// <summary>
		/// Copies all six fields, so the copy can be changed without affecting the source instance;
		/// a null argument throws NullReferenceException.
		/// </summary>
		public PlotOptionValues(PlotOptionValues values)
		{
			this.minimum = values.minimum;
			this.minAuto = values.minAuto;
			this.maximum = values.maximum;
			this.maxAuto = values.maxAuto;
			this.steps = values.steps;
			this.stepsAuto = values.stepsAuto;
		}
		
		public double Maximum
		{
			get { return maximum;}
			set { maximum = value;}
		}
		
		public double Minimum
		{
			get { return minimum;}
			set { minimum = value;}
		}
		
		public double Steps
		{
			get { return steps;}
			set { steps = value;}
		}
		
		public bool MinAuto
		{
			get { return this.minAuto; }
			set { this.minAuto = value; }
		}
		
		public bool MaxAuto
		{
			get { return maxAuto; }
			set { maxAuto = value; }
		}
		
		public bool StepsAuto
		{
			get { return stepsAuto; }
			set { stepsAuto = value; }
		}
		
		/// <summary>
		/// The flags are ignored here. double.Equals treats NaN as equal to NaN, unlike ==, so two
		/// NaN minimums still match.
		/// </summary>
		public bool Equals(PlotOptionValues value)
		{
			if(ReferenceEquals(value, null))
				return false;
			if(this.Minimum.Equals(value.Minimum))
				if(this.Maximum.Equals(value.Maximum))
					return this.Steps.Equals(value.Steps);
			return false;
		}
		
		public override bool Equals(object obj)
		{
			if(obj is PlotOptionValues)
				return Equals((PlotOptionValues)obj);
			return false;
		}
		
		
		/// <summary>
		/// Ignores the flags just as Equals does, so instances that compare equal always produce
		/// the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Minimum.GetHashCode() ^ this.Maximum.GetHashCode() ^ this.Steps.GetHashCode();
		}

		/// <summary>
		/// Handles a null left operand here; a null right operand reaches Equals, which returns
		/// false.
		/// </summary>
		public static bool operator == (PlotOptionValues value1, PlotOptionValues value2)
		{
			if(ReferenceEquals(value1, null))
				return ReferenceEquals(value2, null);
			return value1.Equals(value2);
		}
		
		public static bool operator != (PlotOptionValues value1, PlotOptionValues value2)
		{
			return !(value1 == value2);
		}
	}
}
