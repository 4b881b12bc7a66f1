using System;

namespace Mimera.Htpd.Gui.Controls
{
	/// <summary>
	/// EventArgs that contains an index to a factor and to an additional factor.
	/// </summary>
	public class AdditionalExperimentalFactorEventArgs : EventArgs
	{
		private readonly int factorIndex; // the index of the factor which has been changed.
		private readonly int index;       // the index of additional factor that needs to be changed

		public AdditionalExperimentalFactorEventArgs(int factorIndex, int index)
		{
			this.factorIndex = factorIndex;
			this.index = index;
		}

		public int FactorIndex
		{
			get { return this.factorIndex; }
		}

		public int Index
		{
			get { return this.index; }
		}
	}
}
