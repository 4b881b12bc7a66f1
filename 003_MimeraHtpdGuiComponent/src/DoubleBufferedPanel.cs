using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// An override panel to remove flickering.
    /// </summary>
    public class DoubleBufferedPanel : Panel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DoubleBufferedPanel()
        {
            this.DoubleBuffered = true;
            // User painting in WM_PAINT through a back buffer removes flicker on redraw.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }
    }
}
