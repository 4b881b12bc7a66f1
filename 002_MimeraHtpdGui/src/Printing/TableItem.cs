/*
 * Lays out rows of printable items as a table with a fixed column count, optionally indented and
 * framed. Height measures each row at the indented width, caches that row height and returns the
 * total including padding. Print then places rows from those cached heights, so Height must run
 * with the same bounds before Print. Each row hands the column splitting to TableRowItem.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    public class TableItem : IPrintableItem
    {
        private class Row
        {
            public TableRowItem TableRowItem;
            public float Height;

            public Row(TableRowItem tableRowItem, float height)
            {
                TableRowItem = tableRowItem;
                Height = height;
            }
        }

        public TableItem(int columns)
        {
            this.columns = columns;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var r in rows)
                {
                    r.TableRowItem.Dispose();
                }
            }
            rows = null;
        }

        public float Indentation
        {
            get { return indentation; }
            set { indentation = value; }
        }

        public float RowPadding
        {
            get { return rowPadding; }
            set { rowPadding = value; }
        }

        public bool Border
        {
            get { return border; }
            set { border = value; }
        }

        public void AddRow(params IPrintableItem[] items)
        {
            if (items.Length != columns)
                throw new ArgumentException("Number of items does not match number of columns.", "items");

            // The row height starts as NaN until Height measures the row.
            rows.Add(new Row(new TableRowItem(items), float.NaN));
        }

        public virtual float Height(Graphics graphics, RectangleF bounds)
        {
            var height = 0f;
            // Example: bounds at X 10 with width 200 and indentation 20 give a row area at X 30
            // with width 180.
            var b = new RectangleF(bounds.X + indentation, bounds.Y, bounds.Width - indentation, bounds.Height);
            foreach (var r in rows)
            {
                r.Height = r.TableRowItem.Height(graphics, b);
                // Each row adds its padding once, so rows of height 12 and 20 with rowPadding 4
                // total 40.
                height += r.Height + rowPadding;
            }
            return height;
        }

        public virtual bool KeepWithNext
        {
            get { return false; }
        }

        public virtual void Print(Graphics graphics, RectangleF bounds, bool useColor)
        {
            if (border)
            {
                graphics.DrawRectangle(PrintingHelp.PenThinLine, bounds.X + indentation, bounds.Y,
                    bounds.Width - indentation, bounds.Height);
            }

            var r = new RectangleF(bounds.X + indentation, bounds.Y, bounds.Width - indentation, bounds.Height);

            var y = r.Y;

            foreach (var row in rows)
            {
                if (border)
                {
                    // The separator runs from the indented left edge to the full right edge, above
                    // every row including the first, where it lies on the frame's top.
                    graphics.DrawLine(PrintingHelp.PenThinLine, bounds.X + indentation, y, bounds.X + bounds.Width, y);
                }

                // Half the padding goes above the row and half below. With rowPadding 4, a 12-high
                // row starting at Y is drawn at Y+2 and the next row starts at Y+16, which matches
                // what Height counted.
                y += 0.5f*rowPadding;

                var rowRectangle = new RectangleF(r.X, y, r.Width, row.Height);

                row.TableRowItem.Print(graphics, rowRectangle, useColor);

                y += row.Height + 0.5f*rowPadding;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private int columns;
        private float indentation;
        private float rowPadding;
        private bool border;
        private List<Row> rows = new List<Row>();
    }
}
