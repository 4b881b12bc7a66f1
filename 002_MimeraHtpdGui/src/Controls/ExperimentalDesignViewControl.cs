using System;
using System.Drawing;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.Gui.DataProviders;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// The Experimental Design step: factors on top, the design list in the middle, the factor
    /// levels below.
    /// </summary>
    public class ExperimentalDesignViewControl : UserControl
    {
        private ExperimentalDesignDataProvider dataProvider;
        private ExperimentalDesignFactorControllerControl factors;
        private ExperimentalDesignSelectionControllerControl designSelection;
        private ExperimentalDesignFactorLevelControllerControl factorLevels;

        public ExperimentalDesignViewControl()
        {
            AutoScroll = true;
            factors = new ExperimentalDesignFactorControllerControl { Location = new Point(0, 0) };
            designSelection = new ExperimentalDesignSelectionControllerControl { Location = new Point(0, 155), Width = 786 };
            factorLevels = new ExperimentalDesignFactorLevelControllerControl { Location = new Point(0, 155 + designSelection.Height + 5) };
            Controls.Add(factors);
            Controls.Add(designSelection);
            Controls.Add(factorLevels);
        }

        /// <summary>
        /// Only one call is allowed per instance; a second call throws DataProviderExistsException.
        /// </summary>
        public void Init(ExperimentalDesignDataProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            if (dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;

            // The factor boxes select the stored factors on Init; while loading, the providers do
            // not take that for a user's change.
            StateMachine.Instance.IsLoading = true;
            try
            {
                factors.Init(dataProvider.FactorSelectionDataProvider);
                designSelection.Init(dataProvider.DesignSelectionDataProvider);
                factorLevels.Init(dataProvider.FactorLevelsDataProvider);
            }
            finally
            {
                StateMachine.Instance.IsLoading = false;
            }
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
