namespace Mimera.Htpd.Gui {
    /// <summary>
    /// This structure represent a well in a 96-well microtiter plate. It refers to the wells in the "blank" positions of the plate.
    /// When a HTPD experiment is loaded, the experiment plate is located on a pedestal that has blank locations for 1 - 6 columns.
    /// </summary>
    public struct WellItem {
        // Row of the blank plate specified as A... or H
        private readonly string row;
        // Column number of the blank plate, between 1 and 6.
        private readonly int column;

        /// <summary>
        /// Initializes a new instance with the specified values for row and column.
        /// </summary>
        /// <param name="row">The specified row of a blank plate.</param>
        /// <param name="column">The specified between 1 and 6.</param>
        public WellItem(string row, int column) {
            // Neither row nor column is checked, so values outside A to H or 1 to 6 are stored
            // unchanged.
            this.row = row;
            this.column = column;
        }

        /// <summary>
        /// Row of the blank plate
        /// </summary>
        public string Row {
            // A default-constructed WellItem has a null Row and a Column of 0, which is outside
            // the stated 1 to 6 range.
            get { return row; }
        }

        /// <summary>
        /// Column number of the blank plate
        /// </summary>
        public int Column {
            get { return column; }
        }
    }
}
