namespace Mimera.Htpd.MLC
{
    /// <summary>
    /// Kinds of collected data.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Values are explicit so persisted numbers keep their meaning if members are reordered.
        /// </summary>
        Empty = 0,
        Absorbance = 1,
        Concentration = 2,
        Mass = 3,
        Generic = 4
    }
}
