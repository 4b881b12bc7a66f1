/*
 * Shows four factor-level overview boxes, each bound to one of the first four providers of a
 * FactorLevelsMasterDataProvider. Init may run only once. The control holds the master provider
 * and disposes it along with the four boxes.
 */
using System.Windows;
using System.Windows.Forms;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.Gui.Component;

namespace Mimera.Htpd.Gui.Controls
{
	public partial class ExperimentalDesignFactorLevelControllerControl : UserControl
	{
		FactorLevelsMasterDataProvider dataProvider;

		public ExperimentalDesignFactorLevelControllerControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
		}

		public void Init(FactorLevelsMasterDataProvider provider)
		{
			// A second call throws, so only one master provider is ever bound.
			if (dataProvider != null) throw new DataProviderExistsException();
			dataProvider = provider;
			// there can only be 4 factors
			overview1.Init((IExperimentalFactorLevelOverview)dataProvider.Providers[0]);
			// Fewer than four providers throws on indexing, and a provider that is not an
			// IExperimentalFactorLevelOverview fails the cast.
			overview2.Init((IExperimentalFactorLevelOverview)dataProvider.Providers[1]);
			overview3.Init((IExperimentalFactorLevelOverview)dataProvider.Providers[2]);
			overview4.Init((IExperimentalFactorLevelOverview)dataProvider.Providers[3]);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				overview1.Dispose();
				overview1 = null;
				overview2.Dispose();
				overview2 = null;
				overview3.Dispose();
				overview3 = null;
				overview4.Dispose();
				overview4 = null;

				if (dataProvider != null)
				{
					// The master provider is disposed here.
					dataProvider.Dispose();
					dataProvider = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
