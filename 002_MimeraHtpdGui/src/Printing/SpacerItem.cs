/*
 * Blank printable item that only reserves vertical space: it reports a fixed height, taken from
 * PrintingHelp.PaddingSize by default or passed to the constructor, and draws nothing.
 */
#region

using System;
using System.Drawing;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    public class SpacerItem : IPrintableItem
    {
        public SpacerItem()
        {
            height = PrintingHelp.PaddingSize;
        }

        public SpacerItem(float height)
        {
            this.height = height;
        }

        /// <summary>
        /// Ignores the graphics and bounds, so the height is the same at any width.
        /// </summary>
        public float Height(Graphics graphics, RectangleF bounds)
        {
            return height;
        }

        public bool KeepWithNext
        {
            get { return false; }
        }

        public void Print(Graphics graphics, RectangleF bounds, bool useColor)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private float height;
    }
}
