/*
 * Shows the provider's plate categories in a combo box and the plate types of the selected
 * category in a list, each type as its name plus its article number in brackets. User choices are
 * written to the provider as indexes. The provider's ApplicationChanged refills both lists, and
 * CategoryChanged refills only the plate types. The updating flag stops these refills from being
 * sent back as user choices. A category picked by the user is also reported to listeners through
 * CategorySelected.
 */
using System;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
    /// <summary>
    /// Lets the user choose a plate category and a plate type of that category.
    /// </summary>
    public class PlateTypeSelectionControl : UserControl
    {
        private IPlateTypeSelection dataProvider;
        private ComboBox cboCategory;
        private ListBox lstPlateTypes;
        // Set while the lists are refilled, so the refill is not taken for a user's choice.
        private bool updating;

        /// <summary>
        /// Fires when the user picks another category.
        /// </summary>
        public event EventHandler<PlateCategoryEventArgs> CategorySelected;

        public PlateTypeSelectionControl()
        {
            lstPlateTypes = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            cboCategory = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            Label lblCategory = new Label { Dock = DockStyle.Top, Text = "Plate category", Height = 18 };
            Label lblPlate = new Label { Dock = DockStyle.Top, Text = "Plate type", Height = 18, Padding = new Padding(0, 5, 0, 0) };
            // These are added in reverse of their on-screen order because WinForms docks controls
            // from the last added to the first. lblCategory goes to the very top, then the combo,
            // then lblPlate, and the list fills what is left.
            Controls.Add(lstPlateTypes);
            Controls.Add(lblPlate);
            Controls.Add(cboCategory);
            Controls.Add(lblCategory);
            cboCategory.SelectedIndexChanged += OnCategorySelected;
            lstPlateTypes.SelectedIndexChanged += OnPlateTypeSelected;
        }

        /// <summary>
        /// Provider can only be set once else an exception will be thrown.
        /// </summary>
        public void Init(IPlateTypeSelection provider)
        {
            if (dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;
            dataProvider.ApplicationChanged += OnApplicationChanged;
            dataProvider.CategoryChanged += OnCategoryChanged;
            // Fills both lists from the provider's current state right away; the events cover only
            // later changes.
            FillCategories();
        }

        private void FillCategories()
        {
            updating = true;
            cboCategory.Items.Clear();
            cboCategory.Items.AddRange(dataProvider.Categories);
            // A stored index beyond the new item count is not applied. The combo is left without a
            // selection instead of throwing.
            if (dataProvider.SelectedCategoryIndex < cboCategory.Items.Count)
                cboCategory.SelectedIndex = dataProvider.SelectedCategoryIndex;
            updating = false;
            // Plate types depend on the category, so they are always refilled after the
            // categories.
            FillPlateTypes();
        }

        private void FillPlateTypes()
        {
            updating = true;
            lstPlateTypes.Items.Clear();
            foreach (PlateTypeItem item in dataProvider.PlateTypes)
                lstPlateTypes.Items.Add(item.Name + "  (" + item.ArticleNumber + ")");
            // Same guard as for the categories: an index past the end of the list is left
            // unselected.
            if (dataProvider.SelectedPlateTypeIndex < lstPlateTypes.Items.Count)
                lstPlateTypes.SelectedIndex = dataProvider.SelectedPlateTypeIndex;
            updating = false;
        }

        private void OnApplicationChanged(object sender, EventArgs e)
        {
            FillCategories();
        }

        private void OnCategoryChanged(object sender, EventArgs e)
        {
            FillPlateTypes();
        }

        private void OnCategorySelected(object sender, EventArgs e)
        {
            if (updating || cboCategory.SelectedIndex < 0)
                return;

            // The provider answers with CategoryChanged, which refills the plate types.
            dataProvider.SelectedCategoryIndex = cboCategory.SelectedIndex;
            if (CategorySelected != null)
                CategorySelected(this, new PlateCategoryEventArgs((string)cboCategory.SelectedItem));
        }

        private void OnPlateTypeSelected(object sender, EventArgs e)
        {
            if (updating || lstPlateTypes.SelectedIndex < 0)
                return;

            // A plain index write; unlike a category pick, it raises no event to listeners.
            dataProvider.SelectedPlateTypeIndex = lstPlateTypes.SelectedIndex;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the event's subscriber list, so no listener is called or referenced after
                // disposal.
                CategorySelected = null;
                if (dataProvider != null)
                {
                    dataProvider.ApplicationChanged -= OnApplicationChanged;
                    dataProvider.CategoryChanged -= OnCategoryChanged;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
