/*
 * Event data carrying the PropertyItem a row was built for, so handlers receive the item whose
 * value or selection changed.
 */
using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    public class PropertyItemEventArgs : EventArgs
    {
        private readonly PropertyItem item;

        public PropertyItemEventArgs(PropertyItem item)
        {
            this.item = item;
        }

        public PropertyItem Item
        {
            get
            {
                return this.item;
            }
        }
    }
}
