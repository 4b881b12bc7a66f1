namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// Liquid volumes of a filter plate well that the protein reaches besides the sample.
	/// </summary>
	public static class PreDictorPlate
	{
		/// <summary>Liquid held in the filter (µL).</summary>
		public const double AccessibleFilterLiquidVolume = 20;

		/// <summary>Fraction of the gel volume that is accessible liquid.</summary>
		public const double AccessibleGelVolumeFraction = 0.5;
	}
}
