/*
 * Loads the names and descriptions of the provider's plate layouts once, in Init. It shows the
 * names in a list and the selected layout's description below it, and passes each user selection
 * to the provider as an index. The list and the cached items share indexes, so a list index maps
 * directly to a layout. The control disposes the provider along with itself.
 */
using System;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.PhysicalLayout
{
    /// <summary>
    /// Lists the plate layouts of a design and lets the user select one.
    /// </summary>
    public class PlateLayoutSelectionControl : UserControl
    {
        private ISelectPlateLayout dataProvider;
        /// <summary>
        /// Filled in Init in the provider's order, so list index i is layout i.
        /// </summary>
        private PlateLayoutItem[] items;
        private ListBox lstLayouts;
        private Label lblDescription;
        private bool updating;

        public PlateLayoutSelectionControl()
        {
            lstLayouts = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            lblDescription = new Label { Dock = DockStyle.Bottom, Height = 80, BackColor = System.Drawing.SystemColors.Info };
            Controls.Add(lstLayouts);
            Controls.Add(lblDescription);
            Controls.Add(new Label { Dock = DockStyle.Top, Text = "Plate layouts", Height = 18 });
            lstLayouts.SelectedIndexChanged += OnLayoutSelected;
        }

        /// <summary>
        /// Provider can only be set once else an exception will be thrown.
        /// </summary>
        public void Init(ISelectPlateLayout provider)
        {
            if (dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;
            items = new PlateLayoutItem[dataProvider.LayoutCount];
            // Keeps the initial selection below from being sent back to the provider as a user
            // choice.
            updating = true;
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new PlateLayoutItem(dataProvider.GetName(i), dataProvider.GetDescription(i));
                lstLayouts.Items.Add(items[i].Name);
            }
            lstLayouts.SelectedIndex = dataProvider.SelectedLayout;
            updating = false;
            // Called here because OnLayoutSelected returns early while updating is set.
            ShowDescription();
        }

        private void ShowDescription()
        {
            int i = lstLayouts.SelectedIndex;
            lblDescription.Text = i >= 0 ? items[i].Description : string.Empty;
        }

        private void OnLayoutSelected(object sender, EventArgs e)
        {
            // Skips refills and a cleared selection, which would give index -1.
            if (updating || lstLayouts.SelectedIndex < 0)
                return;

            dataProvider.SelectedLayout = lstLayouts.SelectedIndex;
            ShowDescription();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dataProvider != null)
            {
                dataProvider.Dispose();
                dataProvider = null;
            }
            base.Dispose(disposing);
        }
    }
}
