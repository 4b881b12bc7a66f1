using System;
using System.Drawing;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Component.TypeOfStudy;
using Mimera.Htpd.Gui.DataProviders;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// The Type of Study step: the study list and the plate type choice.
    /// </summary>
    public class TypeOfStudyViewControl : UserControl
    {
        private TypeOfStudyDataProvider dataProvider;
        private StudySelectionControl studySelection;
        private PlateTypeSelectionControl plateTypeSelection;

        public TypeOfStudyViewControl()
        {
            studySelection = new StudySelectionControl { Dock = DockStyle.Top, Height = 280 };
            plateTypeSelection = new PlateTypeSelectionControl { Dock = DockStyle.Fill };
            Controls.Add(plateTypeSelection);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 30, Text = "Select the plate type", Padding = new Padding(0, 10, 0, 0) });
            Controls.Add(studySelection);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 24, Text = "Select the type of study" });
            Padding = new Padding(10);
            // The size the view is designed for, so no docked child starts out squeezed to nothing.
            Size = new Size(730, 654);
        }

        /// <summary>
        /// Only one call is allowed per instance; a second call throws DataProviderExistsException.
        /// </summary>
        public void Init(TypeOfStudyDataProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            if (dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;
            dataProvider.SavingConfirmStudyChanged += OnSavingConfirmStudyChanged;

            // Selecting the stored study raises StudyChanged; while loading, the providers keep
            // the workspace's plate instead of taking it for a user's change.
            StateMachine.Instance.IsLoading = true;
            try
            {
                studySelection.Init(dataProvider.StudySelectionDataProvider);
                plateTypeSelection.Init(dataProvider.PlateTypeSelectionDataProvider);
            }
            finally
            {
                StateMachine.Instance.IsLoading = false;
            }
        }

        private void OnSavingConfirmStudyChanged(object sender, SavingConfirmStudyChangedEventArgs e)
        {
            e.Cancel = MessageBox.Show(e.Message + "\nDo you want to continue?", "Assist", MessageBoxButtons.YesNo,
                                       MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes;
        }

        protected override void Dispose(bool disposing)
        {
            // The provider is owned here and disposed together with the view.
            if (disposing && dataProvider != null)
            {
                dataProvider.SavingConfirmStudyChanged -= OnSavingConfirmStudyChanged;
                dataProvider.Dispose();
                dataProvider = null;
            }
            base.Dispose(disposing);
        }
    }
}
