using System.Drawing;

namespace Mimera.Htpd.Gui {
    /// <summary>
    /// This class represents an curve displayed and printed in a <see cref="SingleChartControl"/>.
    /// </summary>
    public class ChartItem {
        /// <summary>
		/// The x values (independent values or abscissa).
		/// </summary>
		public double[] XValues;

		/// <summary>
		/// The y values (dependent values or ordinate).
		/// </summary>
		public double[] YValues;

		/// <summary>
		/// The title displayed in the legend.
		/// </summary>
		public string Title = string.Empty;

		/// <summary>
		/// The label for the Horizontal Axis.
		/// </summary>
		public string XLabel = string.Empty;

		/// <summary>
		/// The label for the Vertical Axis.
		/// </summary>
		public string YLabel = string.Empty;

		/// <summary>
		/// The color for the curve.
		/// </summary>
		public Color Color = Color.Black;

		/// <summary>
		/// Required X minimum value.
		/// </summary>
		public double XMin;

		/// <summary>
		/// Required X maximum value.
		/// </summary>
		public double XMax = 1;

		/// <summary>
		/// Required Y minimum value.
		/// </summary>
		public double YMin;

		/// <summary>
		/// Required Y maximum value.
		/// </summary>
		public double YMax = 1;

        /// <summary>
        /// Show item name in the legend
        /// </summary>
        public bool ShowInLegend;

		/// <summary>
		/// Initializes new instances with default values.
		/// </summary>
		public ChartItem() {
			// Both arrays share one empty instance; this is harmless only because a zero-length
			// array cannot be written to, so replace each field rather than filling it.
			XValues = YValues = new double[0];
		}

		/// <summary>
		/// Initializes new instances with specified values for the <see cref="XValues"/> and <see cref="YValues"/> properties.
		/// </summary>
		public ChartItem(double[] x, double[] y) {
			// The arrays are kept as given, not copied, and their lengths are not compared; a
			// caller that changes them later changes this item.
			XValues = x;
			YValues = y;
		}

		/// <summary>
		/// Returns true if the <see cref="XValues"/> and <see cref="YValues"/> arrays are empty.
		/// </summary>
		public bool IsEmpty {
			// Only XValues is checked, so an item with x values but no y values still counts as
			// non-empty.
			get { 
                // A null XValues, which the two-argument constructor accepts, throws here instead
                // of reading as empty.
                return XValues.Length == 0; 
            }
		}
    }
}
