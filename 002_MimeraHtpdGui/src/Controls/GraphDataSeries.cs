namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// Value type, so assigning a series copies the bounds, but XValues and YValues arrays stay
    /// shared between copies.
    /// </summary>
    public struct GraphDataSeries
    {
        public float[] XValues;
        public float[] YValues;
        public string SeriesName;
        public bool IsGroupMeanSeries;

        public double MaxY;
        public double MaxX;
        public double MinX;
        public double MinY;

        public GraphDataSeries(string name, float[] x, float[] y, bool isGroupMeanSeries)
        {
            XValues = x;
            YValues = y;
            SeriesName = name;
            IsGroupMeanSeries = isGroupMeanSeries;

            MaxY = 1; // Trend graphs with no experiments should ideally show scale of 0.00-1.00
            MaxX = 1; // Trend graphs with no experiments should ideally show scale of 0.00-1.00
            // Minimums default to -1, so an empty series spans -1 to 1 until bounds are set.
            MinX = -1;
            MinY = -1;
        }
    }
}
