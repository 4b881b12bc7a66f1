using System;
using System.Drawing;
using System.Globalization;

namespace Mimera.Htpd.Gui.Printing {
    /// <summary>
    /// Printing item for application header section.
    /// </summary>
    internal class ApplicationHeaderItem : TableItem {
        /// <summary>
        /// Constructor for <see cref="ApplicationHeaderItem"/> class.
        /// </summary>
        /// <param name="filename">The filename of the experiment.</param>
        /// <param name="softwareName">The name of the software.</param>
        public ApplicationHeaderItem(string filename, string softwareName) : base(2) {
            // The labels are fixed English text and the date uses the invariant culture, so a
            // printout reads the same under any Windows language, for example "Mar 05, 2024".
            string printingDateLabel = "Printing date:";
            string printingDate = DateTime.Now.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture);
            
            // Each row pairs a bold label in the first column with its value in the second,
            // matching the two columns given to the base constructor.
            TextItem key = new TextItem(printingDateLabel);
            key.Bold = true;
            TextItem value = new TextItem(printingDate);
            AddRow(key, value);
            
            string fileNameLabel = "File name:";
            
            key = new TextItem(fileNameLabel);
            key.Bold = true;
            value = new TextItem(filename);
            AddRow(key, value);

            string createdUsingLabel = "Created using:";
            
            key = new TextItem(createdUsingLabel);
            key.Bold = true;
            value = new TextItem(softwareName);
            AddRow(key, value);
        }

        /// <summary>
        /// Gets the height of the printing item.
        /// </summary>
        /// <param name="graphics">The graphics context to print on.</param>
        /// <param name="bounds">The bounds of the graphics context to print within.</param>
        /// <returns>The height of the printing item.</returns>
        public override float Height(System.Drawing.Graphics graphics, RectangleF bounds) {
            // The width is narrowed by the padding on both sides to match the area Print uses, so
            // wrapped text is measured at the width it is drawn at.
            RectangleF innerBounds = new RectangleF(
                bounds.X + PrintingHelp.PaddingSize,
                bounds.Y,
                bounds.Width - 2 * PrintingHelp.PaddingSize,
                bounds.Height);

            // Padding is added above and below because Print insets on all four sides; if this and
            // Print drift apart, the frame clips the text or leaves a gap.
            return base.Height(graphics, innerBounds) + 2 * PrintingHelp.PaddingSize;
        }

        /// <summary>
        /// Prints the printing item.
        /// </summary>
        /// <param name="graphics">The graphics context to print on.</param>
        /// <param name="bounds">The bounds of the graphics context to print within.</param>
        /// <param name="useColor">Indicates whether color should be used for printing or not.</param>
        public override void Print(Graphics graphics, RectangleF bounds, bool useColor) {
            // draw rectangle around header
            graphics.DrawRectangle(PrintingHelp.PenThinLine, bounds.X, bounds.Y, bounds.Width, bounds.Height);

            // update inner bounds
            RectangleF innerBounds = new RectangleF(
                bounds.X + PrintingHelp.PaddingSize, 
                bounds.Y + PrintingHelp.PaddingSize, 
                bounds.Width - 2 * PrintingHelp.PaddingSize, 
                bounds.Height - 2 * PrintingHelp.PaddingSize);

            // call the base print method with the final bounds
            base.Print(graphics, innerBounds, useColor);
        }
    }
}
