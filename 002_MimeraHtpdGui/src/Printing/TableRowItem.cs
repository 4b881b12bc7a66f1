/*
 * Prints one table row by splitting the given bounds into equal-width columns, one per item, and
 * handing each item its column. The row's height is the tallest item measured at its column width,
 * so shorter items leave empty space below them.
 */
#region

using System;
using System.Drawing;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    public class TableRowItem : IPrintableItem
    {
        private IPrintableItem[] items;

        public TableRowItem(IPrintableItem[] items)
        {
            this.items = items;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in items)
                {
                    item.Dispose();
                }
            }
            items = null;
        }

        public float Height(Graphics graphics, RectangleF bounds)
        {
            // Items are measured at the same column widths that Print will use, so wrapping text
            // reports its wrapped height.
            var columns = GetColumnBounds(bounds);
            var height = 0f;
            for (var i = 0; i < items.Length; i++)
            {
                var itemHeight = items[i].Height(graphics, columns[i]);
                if (itemHeight > height)
                {
                    height = itemHeight;
                }
            }
            return height;
        }

        public bool KeepWithNext
        {
            get { return false; }
        }

        public void Print(Graphics graphics, RectangleF bounds, bool useColor)
        {
            var columns = GetColumnBounds(bounds);
            for (var i = 0; i < items.Length; i++)
            {
                items[i].Print(graphics, columns[i], useColor);
            }
        }

        private RectangleF[] GetColumnBounds(RectangleF marginBounds)
        {
            var retval = new RectangleF[items.Length];
            for (var i = 0; i < items.Length; i++)
            {
                // Column i starts i column widths from the left. For example, width 180 across 3
                // items gives columns 60 wide at offsets 0, 60 and 120.
                retval[i] = new RectangleF(marginBounds.X + i*marginBounds.Width/items.Length, marginBounds.Y,
                    marginBounds.Width/items.Length, marginBounds.Height);
            }
            return retval;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
