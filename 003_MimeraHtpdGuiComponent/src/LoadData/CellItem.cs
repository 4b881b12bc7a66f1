using System.Globalization;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    /// <summary>
    /// One well of the plate grid. Row is 0-based ('A' is 0) and Column is 1-based, as in the well
    /// name, so ToString gives names such as "C7".
    /// </summary>
    public class CellItem
    {
        public CellItem(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }

        public int Column { get; }

        public override string ToString()
        {
            return ((char)('A' + Row)).ToString() + Column.ToString(CultureInfo.InvariantCulture);
        }
    }
}
