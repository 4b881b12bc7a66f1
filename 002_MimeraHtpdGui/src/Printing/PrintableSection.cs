/*
 * Holds the ordered items that a derived section adds through AddItem, and exposes them for
 * printing along with the space to leave after the section. Disposing the section disposes every
 * item it added.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    public abstract class PrintableSection : IDisposable
    {
        public IEnumerable<IPrintableItem> PrintableItems
        {
            get { return items; }
        }

        public virtual float SpaceAfterSection
        {
            get { return PrintingHelp.SectionSpacing; }
        }

        protected virtual void Dispose(bool disposing)
        {
            // After the first disposal the list is null, so later Dispose calls skip the loop and
            // PrintableItems returns null.
            if (disposing && items != null)
            {
                foreach (var item in items)
                {
                    item.Dispose();
                }
                items = null;
            }
        }

        private List<IPrintableItem> items = new List<IPrintableItem>();

        protected void AddItem(IPrintableItem item)
        {
            items.Add(item);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
