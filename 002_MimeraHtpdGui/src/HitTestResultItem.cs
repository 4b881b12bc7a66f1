namespace Mimera.Htpd.Gui {
    /// <summary>
    /// This structure contains a x and y value from a mouse click on a <see cref="SingleChartControl"/> that intersects with a curve.
    /// </summary>
    public struct HitTestResultItem {
        /// <summary>
        /// Represent the x value that is active in the <see cref="SingleChartControl"/> that initiated the hit test event.
        /// </summary>
        public readonly int X;
        /// <summary>
        /// Represents the y value in curve data at the position of the <see cref="SingleChartControl"/> hit test event.
        /// </summary>
        public readonly float Y;

        /// <summary>
        /// Y is a float while X is an int, so a double curve value passed in loses precision.
        /// </summary>
        public HitTestResultItem(int x, float y) {
            X = x;
            Y = y;
        }
    }
}
