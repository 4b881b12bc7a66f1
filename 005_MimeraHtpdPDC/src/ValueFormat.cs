namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// How FactorLevelService formats numerical factor values.
	/// </summary>
	public enum ValueFormat
	{
		/// <summary>General format, invariant culture.</summary>
		None,

		/// <summary>Three decimals ("F3").</summary>
		ForDisplay,

		/// <summary>Up to three decimals ("0.###").</summary>
		ForGraph
	}
}
