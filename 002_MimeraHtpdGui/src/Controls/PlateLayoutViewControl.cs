using System;
using System.Drawing;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Component.PhysicalLayout;
using Mimera.Htpd.Gui.DataProviders;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// The Plate Layout step: the design's layouts on the left, the plate map of the selected one
    /// on the right.
    /// </summary>
    public class PlateLayoutViewControl : UserControl
    {
        private PlateLayoutDataProvider dataProvider;
        private PlateLayoutSelectionControl layoutSelection;
        private PlateLayoutDisplayControl layoutDisplay;

        public PlateLayoutViewControl()
        {
            layoutSelection = new PlateLayoutSelectionControl { Dock = DockStyle.Left, Width = 250 };
            layoutDisplay = new PlateLayoutDisplayControl { Dock = DockStyle.Fill };
            Controls.Add(layoutDisplay);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(layoutSelection);
            Padding = new Padding(10);
            // The size the view is designed for, so no docked child starts out squeezed to nothing.
            Size = new Size(730, 654);
        }

        /// <summary>
        /// Only one call is allowed per instance; a second call throws DataProviderExistsException.
        /// </summary>
        public void Init(PlateLayoutDataProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            if (dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;
            layoutSelection.Init(dataProvider.PlateLayoutSelectionDataProvider);
            layoutDisplay.Init(dataProvider.PlateLayoutVisualizationDataProvider);
        }

        protected override void Dispose(bool disposing)
        {
            // The provider is owned here and disposed together with the view.
            if (disposing && dataProvider != null)
            {
                dataProvider.Dispose();
                dataProvider = null;
            }
            base.Dispose(disposing);
        }
    }
}
