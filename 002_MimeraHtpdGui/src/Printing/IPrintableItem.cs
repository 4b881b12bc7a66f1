#region

using System;
using System.Drawing;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    /// <summary>
    /// One piece of a printed section. Height is measured at the width of the bounds, before Print
    /// draws the item in bounds of that height.
    /// </summary>
    public interface IPrintableItem : IDisposable
    {
        float Height(Graphics graphics, RectangleF bounds);

        bool KeepWithNext { get; }

        void Print(Graphics graphics, RectangleF bounds, bool useColor);
    }
}
