#region

using System.Drawing;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    /// <summary>
    /// Drawing resources shared by all printing items; they live as long as the program and are
    /// never disposed. Sizes are in the print units of 1/100 inch.
    /// </summary>
    public static class PrintingHelp
    {
        public static readonly float SectionSpacing = 20f;
        public static readonly float PaddingSize = 5f;
        public static readonly Pen PenThinLine = new Pen(Color.Black, 1f);
        public static readonly Brush BrushText = Brushes.Black;
        public static readonly Font FontNormal = new Font(FontFamily.GenericSansSerif, 10f);
        public static readonly Font FontNormalBold = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
        public static readonly Font FontNormalItalic = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Italic);
        public static readonly Font FontHeader1 = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
        public static readonly Font FontHeader2 = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
        public static readonly Font FontHeader3 = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
    }
}
