/*
 * Prints a block of text that wraps within its bounds and takes its font from a level: 0 is body
 * text, optionally bold or italic, and 1 to 3 are header fonts. Height measures the text with the
 * same font and format that Print draws with, so the measured and printed sizes agree.
 */
#region

using System;
using System.Drawing;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    public class TextItem : IPrintableItem
    {
        private string text;
        private int level;
        private bool bold;
        private bool italic;

        public TextItem(string text)
        {
            this.text = text;
        }

        public TextItem(string text, int level)
        {
            this.text = text;
            this.level = level;
        }

        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public float Height(Graphics graphics, RectangleF bounds)
        {
            // The width is truncated to a whole number before measuring, so a column 60.7 wide
            // wraps as if it were 60 wide.
            return graphics.MeasureString(text, Font, (int) bounds.Width, Format).Height;
        }

        public bool KeepWithNext
        {
            // Reports true for levels 1 to 3 and false for body text.
            get { return level > 0; }
        }

        public void Print(Graphics graphics, RectangleF bounds, bool useColor)
        {
            graphics.DrawString(text, Font, PrintingHelp.BrushText, bounds, Format);
        }

        private Font Font
        {
            get
            {
                switch (level)
                {
                    case 0:
                        // Bold wins when both bold and italic are set. Header levels ignore both
                        // flags.
                        if (bold) return PrintingHelp.FontNormalBold;
                        if (italic) return PrintingHelp.FontNormalItalic;
                        return PrintingHelp.FontNormal;
                    case 1:
                        return PrintingHelp.FontHeader1;
                    case 2:
                        return PrintingHelp.FontHeader2;
                    case 3:
                        return PrintingHelp.FontHeader3;
                    // Any level outside 0 to 3, including a negative one, makes Font throw, so
                    // Height and Print fail for such items.
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        private static StringFormat Format
        {
            get
            {
                return new StringFormat
                {
                    Trimming = StringTrimming.Word,
                    FormatFlags = StringFormatFlags.LineLimit | StringFormatFlags.NoClip
                };
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
