/*
 * Hosts a plate-loading step control and a calibration-curve control, feeding both from one
 * combined provider passed to Init and disposing that provider along with the child controls when
 * the control is disposed.
 */
using System;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.DataProviders;

namespace Mimera.Htpd.Gui.Controls
{
    public partial class PlateDataViewControl : UserControl
    {
        public PlateDataViewControl()
        {
            InitializeComponent();
        }

        public void Init(DataLoadingAndCalibrationDataProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            // Init may run only once: a second call throws even if it passes the same provider, so
            // the child controls are never initialized twice.
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }

            dataProvider = provider;

            // Each child control gets its own part of the combined provider.
            collectionPlateStepControllerControl1.Init(dataProvider.DataLoadingDataProvider);
            calibrationCurveControllerControl1.Init(dataProvider.CalibrationDataProvider);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing)
            {
                collectionPlateStepControllerControl1.Dispose();
                collectionPlateStepControllerControl1 = null;

                calibrationCurveControllerControl1.Dispose();
                calibrationCurveControllerControl1 = null;

                hlpPlates.Dispose();
                hlpPlates = null;

                hlpCurves.Dispose();
                hlpCurves = null;

                // The provider is still null if Init never ran. Once set, it is disposed here, so
                // callers should not use it after this control is disposed.
                if (dataProvider != null)
                {
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
