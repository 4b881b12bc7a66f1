#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    /// <summary>
    /// Prints its sections one after the other onto the pages' margin bounds. An item that does not
    /// fit the rest of a page starts the next one, and an item that keeps with the next moves along
    /// with it. The document owns its sections.
    /// </summary>
    public class SectionRenderingPrintDocument : PrintDocument
    {
        private readonly bool useColor;
        private List<PrintableSection> sections = new List<PrintableSection>();
        private IPrintableItem[][] items;
        private int section;
        private int item;
        private int pageCount;
        private int numberOfPages;

        public SectionRenderingPrintDocument(bool useColor)
        {
            this.useColor = useColor;
        }

        public event EventHandler NumberOfPagesChanged;

        /// <summary>
        /// The page count of the last print or preview pass; 0 before the first one.
        /// </summary>
        public int NumberOfPages
        {
            get { return numberOfPages; }
        }

        public void Add(PrintableSection printableSection)
        {
            sections.Add(printableSection);
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            items = sections.Select(s => s.PrintableItems.ToArray()).ToArray();
            section = 0;
            item = 0;
            pageCount = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            pageCount++;
            RectangleF page = e.MarginBounds;
            float y = page.Top;
            bool pageEmpty = true;
            for (; section < items.Length; section++, item = 0)
            {
                IPrintableItem[] sectionItems = items[section];
                for (; item < sectionItems.Length; item++)
                {
                    // Measures the item together with the items it keeps with.
                    float height = sectionItems[item].Height(e.Graphics, new RectangleF(page.X, y, page.Width, page.Bottom - y));
                    float needed = height;
                    for (int next = item; sectionItems[next].KeepWithNext && next + 1 < sectionItems.Length; next++)
                    {
                        needed += sectionItems[next + 1].Height(e.Graphics, new RectangleF(page.X, y + needed, page.Width, page.Bottom - y));
                    }
                    // An empty page takes the item even when it is too tall, so printing always advances.
                    if (!pageEmpty && y + needed > page.Bottom)
                    {
                        e.HasMorePages = true;
                        return;
                    }
                    sectionItems[item].Print(e.Graphics, new RectangleF(page.X, y, page.Width, height), useColor);
                    y += height;
                    pageEmpty = false;
                }
                y += sections[section].SpaceAfterSection;
            }
            e.HasMorePages = false;
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
            if (pageCount != numberOfPages)
            {
                numberOfPages = pageCount;
                if (NumberOfPagesChanged != null)
                    NumberOfPagesChanged(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && sections != null)
            {
                foreach (var s in sections)
                {
                    s.Dispose();
                }
                sections = null;
                NumberOfPagesChanged = null;
            }
            base.Dispose(disposing);
        }
    }
}
