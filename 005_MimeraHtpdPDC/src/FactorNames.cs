namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// A class of static strings that holds the factor names for those factors used in the FPLC simulation
	/// </summary>
	public static class FactorNames
	{
		/// <summary>
		/// The name of size exclusion chromatography resin
		/// </summary>
		public static string Resin
		{
			// These strings are used as factor names; changing the text breaks any lookup, saved
			// design or exported file that matches on the old name.
			get { return "Resin"; }
		}

		/// <summary>
		/// The name of the sample
		/// </summary>
		public static string Sample
		{
			get { return "Sample"; }
		}

		/// <summary>
		/// The name of the sample concentration
		/// </summary>
		public static string SampleConcentration
		{
			// Names contain spaces and are compared as whole strings, so casing and spacing must
			// stay identical.
			get { return "Sample concentration"; }
		}

		/// <summary>
		/// The name of the sample volume
		/// </summary>
		public static string SampleVolume
		{
			get { return "Sample volume"; }
		}

		/// <summary>
		/// The name of the equilibration buffer volume
		/// </summary>
		public static string EquilibrationVolume
		{
			get { return "Equilibration volume"; }
		}

		/// <summary>
		/// The name of the wash buffer volume
		/// </summary>
		public static string WashVolume
		{
			get { return "Wash volume"; }
		}

		/// <summary>
		/// The name of the intermediate wash buffer volume
		/// </summary>
		public static string IntWashVolume
		{
			// The abbreviated text is part of the name itself, so it must be kept exactly as
			// written to match existing factors.
			get { return "Int. wash volume"; }
		}

		/// <summary>
		/// The name of the elution buffer volume
		/// </summary>
		public static string ElutionVolume
		{
			get { return "Elution volume"; }
		}

		/// <summary>
		/// The name of the strip buffer volume
		/// </summary>
		public static string StripVolume
		{
			get { return "Strip volume"; }
		}
	}
}
