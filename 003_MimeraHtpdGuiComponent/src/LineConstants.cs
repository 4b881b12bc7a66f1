namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// Line Type.
    /// </summary>
    public enum LineType
    {
        /// <summary>
        /// Solid is pinned to zero, so a LineType field that is never assigned reads as Solid.
        /// </summary>
        Solid = 0,
        Gradient,
        Sunken
    }

    /// <summary>
    /// Line Direction.
    /// </summary>
    public enum LineDirection
    {
        Vertical = 0,
        Horizontal,
    }
}
