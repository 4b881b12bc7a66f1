namespace Mimera.Htpd.MLC
{
    /// <summary>
    /// Kinds of calibration.
    /// </summary>
    public enum CalibrationType
    {
        /// <summary>
        /// Values are explicit so any stored integer keeps its meaning if members are reordered.
        /// </summary>
        StandardCurve = 0,
        SpecifiedFactor = 1
    }
}
