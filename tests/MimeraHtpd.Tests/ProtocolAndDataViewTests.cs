/*
 * Drives the protocol, lab instruction, plate data and mass balance views over a workspace set up
 * the way File > New does, then checks workspace contents and StateMachine flags. NewWorkspace
 * saves the default study and a design with ranged factors, then refreshes all states. LoadPlate
 * feeds a tab-separated text plate through the same load dialog provider the Plate Data view uses.
 * Find and All walk control trees so tests can reach unnamed buttons, grids and text boxes. Modal
 * dialogs are answered from a Timer tick, and printing is driven by invoking PrintDocument's
 * protected handlers through reflection.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mimera.Htpd.Gui;
using Mimera.Htpd.Gui.Component.ExperimentalProtocol;
using Mimera.Htpd.Gui.Component.LoadData;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Xunit;

namespace Mimera.Htpd.Tests
{
    // The protocol, lab instruction and mass balance views and the plate data dialogs.
    public class ProtocolAndDataViewTests
    {
        /// <summary>
        /// Name of the concentration data item that the default protocol's steps carry and that
        /// loaded plates are addressed by.
        /// </summary>
        const string Conc = "Product conc (µg/µL)";

        // File > New with the default generic study, plate and design; the two factors (sample concentration and volume) set to ranges.
        static Workspace NewWorkspace()
        {
            // Configuration files are read from the test output folder.
            ConfigDataLocation.BasePath = AppDomain.CurrentDomain.BaseDirectory;
            var main = new MainDataProvider();
            main.NewWorkspace();
            Workspace ws = main.CurrentWorkspace;
            // The study view is initialised before the provider saves, as when the user leaves the
            // step with its defaults.
            using (var view = new TypeOfStudyViewControl())
            {
                var study = new TypeOfStudyDataProvider(ws);
                view.Init(study);
                study.SaveToWorkspace();
            }
            using (var design = new ExperimentalDesignDataProvider(ws))
            {
                // Factor 1 spans 1 to 4 and factor 2 spans 50 to 200; each config is disposed once
                // its levels are taken.
                float[][] ranges = { new[] { 1f, 4f }, new[] { 50f, 200f } };
                for (int i = 0; i < 2; i++)
                {
                    FactorLevelsDataProvider factor = design.FactorLevelsDataProvider.Providers[i];
                    using (var config = factor.ConfigDataProvider)
                    {
                        config.RangeMin = ranges[i][0];
                        config.RangeMax = ranges[i][1];
                        factor.UpdateFactorLevelValues(config);
                    }
                }
                design.SaveToWorkspace();
            }
            // States are refreshed once everything is saved, so the validity flags describe the
            // finished workspace.
            StateMachine.UpdateAllStates(ws);
            return ws;
        }

        // What the Plate Data view does on a plate click: the dialog on the step's provider, a text file loaded, written back on OK.
        static void LoadPlate(Workspace ws, string step, string dataType, float value, float blank = float.NaN)
        {
            string path = Path.GetTempFileName();
            // The invariant culture makes the decimal separator '.' whatever the machine's
            // culture.
            string row = string.Join("\t", Enumerable.Repeat(value.ToString(CultureInfo.InvariantCulture), 12));
            // Eight CRLF-separated rows of twelve tab-separated equal values make a full 96-well
            // plate.
            File.WriteAllText(path, string.Join("\r\n", Enumerable.Repeat(row, 8)));
            using (var loading = new DataLoadingDataProvider(ws))
            using (var form = new FormLoadPlateData())
            using (var plate = loading.GetFormDataProvider(step, dataType))
            {
                form.Init(plate);
                plate.UpdateCollectionFromFile(path);
                // NaN means no blank; any other value sets a predetermined blank.
                if (!float.IsNaN(blank))
                {
                    plate.BlankDefinitionType = BlankDefinitionType.Predetermined;
                    plate.PredeterminedBlankValue = blank;
                }
                // Writes the loaded plate, and the blank if one was set, into the step's data
                // item, as the view does on OK.
                loading.UpdateExpDataItem(plate);
            }
            // The temporary file is removed after the providers and dialog are disposed.
            File.Delete(path);
        }

        static T Find<T>(Control parent) where T : Control
        {
            // Depth-first search: the control itself if it is a T, otherwise the first match among
            // its children in order, or null if there is none.
            return parent as T ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        static Control[] All(Control c)
        {
            // The control and all its descendants, each parent before its children.
            return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All)).ToArray();
        }

        // An absorbance at 280 nm data type, collected in every step.
        static CollectionDataType AddA280(Workspace ws)
        {
            // An absorbance type named 280, enabled in each protocol step so that any step can
            // load it.
            var a280 = new CollectionDataType(DataType.Absorbance, "280");
            ws.ExperimentalProtocol.AddCollectionDataType(a280);
            ExpProtocolService.AddDataTypeToAllProtocolSteps(ws, a280);
            return a280;
        }

        [Fact]
        public void InsertedWashStepJoinsTheProtocolInOrderAndItsVolumeDecidesValidity()
        {
            Workspace ws = NewWorkspace();
            using (var view = new ExperimentalProtocolViewControl())
            {
                view.Init(new ExperimentalProtocolDataProvider(ws));
                // Kept to check that the redraw after the insert disposes it.
                PhaseControl oldStep = Find<PhaseControl>(view);
                // Clicks the step selector's context menu entry whose Tag is Wash.
                Find<PhaseSelectionControl>(view).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => (string)i.Tag == "Wash").PerformClick();
                // The new wash lands after the existing one and before Elution, so it is named
                // Wash 2 and sits at index 4.
                Assert.Equal(new[] { "General information", "Equilibration", "Loading", "Wash 1", "Wash 2", "Elution" }, ws.ExperimentalProtocol.Steps.Select(s => s.Name));
                // The redraw releases the step buttons it replaces.
                Assert.True(oldStep.IsDisposed);

                // The new step is selected: its required wash volume is the only editable field.
                TextBox volume = Find<PropertyItemControl>(view).Controls.OfType<TextBox>().Single();
                // An empty volume makes the protocol invalid; 300 makes it valid again and is
                // stored as typed text in step 4.
                volume.Text = "";
                Assert.False(StateMachine.Instance.GetState(StateProperty.ProtocolIsValid));
                volume.Text = "300";
                Assert.True(StateMachine.Instance.GetState(StateProperty.ProtocolIsValid));
                Assert.Equal("300", ws.ExperimentalProtocol.Steps[4].Properties["Wash volume"].Value);
            }
        }

        [Fact]
        public void ValuePerLoadingConditionInATableIsValid()
        {
            // One sample volume per loading condition, keyed by the CT column.
            var table = new DataTable();
            table.Columns.Add("CT");
            table.Columns.Add("Sample volume");
            table.Rows.Add("F001", "100");
            table.Rows.Add("F002", "150");
            PropertyItem item = PropertyItem.CreateNumberOrTable("Sample volume", "", true, false, "µL", "", true, table);
            // The control is created over the item, and AllFieldsValid is read while the control
            // exists.
            using (new PropertyItemControl(item))
            {
                Assert.True(item.AllFieldsValid);
            }
        }

        [Fact]
        public void LabInstructionsOfAValidWorkspaceRunOverSeveralPages()
        {
            Workspace ws = NewWorkspace();
            var provider = new LabInstructionsDataProvider(ws);
            using (var view = new LabInstructionsViewControl())
            using (var bitmap = new Bitmap(850, 1100))
            using (var g = Graphics.FromImage(bitmap))
            {
                view.Init(provider);
                // A preview pass as a print controller runs it (mono has none without an installed printer).
                PrintDocument document = provider.Document;
                // OnBeginPrint, OnPrintPage and OnEndPrint are protected, so they are invoked by
                // reflection in the order a print run uses.
                Action<string, EventArgs> call = (name, e) => typeof(PrintDocument).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(document, new object[] { e });
                call("OnBeginPrint", new PrintEventArgs());
                PrintPageEventArgs page;
                do
                {
                    // Page bounds are 850 x 1100 hundredths of an inch and the margins take 100 on
                    // each side, leaving a 650 x 900 area; new args are made for each page because
                    // the handler sets HasMorePages on them.
                    page = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
                    call("OnPrintPage", page);
                }
                while (page.HasMorePages);
                call("OnEndPrint", new PrintEventArgs());
                // More than one page shows the instructions overflowed the first page.
                Assert.True(provider.NumberOfPages > 1);
            }
        }

        [Fact]
        public void TextPlateLoadedForAStepLandsInItsDataAndMakesMassData()
        {
            Workspace ws = NewWorkspace();
            Assert.False(StateMachine.Instance.GetState(StateProperty.SomeMassDataExists));
            LoadPlate(ws, "Elution 1", Conc, 0.25f);
            // [7][11] is well H12, the last value of the 8 x 12 file, so the whole plate was read.
            Assert.Equal(0.25f, ws.ExperimentalData.Get(ExpProtocolStepTypes.Elution, 1).GetDataItem(Conc).CollectionMatrix.GetDataPoints()[7][11]);
            Assert.True(StateMachine.Instance.GetState(StateProperty.SomeMassDataExists));
        }

        [Fact]
        public void StandardCurveOfExactDataGivesTheFactorAndCanBeEditedAgain()
        {
            Workspace ws = NewWorkspace();
            // Absorbance = 0.05 + 0.5 * concentration, read in 200 µL: 0.5 / 200 = 0.0025 AU/µg.
            string conc = "", signal = "";
            // Column c holds concentration 0.1c and signal 0.05 + 0.05c, e.g. c = 4 gives 0.4 and
            // 0.25, in every row.
            for (int r = 0; r < 8; r++)
            {
                conc += string.Join("\t", Enumerable.Range(0, 12).Select(c => (0.1 * c).ToString(CultureInfo.InvariantCulture))) + "\r\n";
                signal += string.Join("\t", Enumerable.Range(0, 12).Select(c => (0.05 + 0.05 * c).ToString(CultureInfo.InvariantCulture))) + "\r\n";
            }
            using (var plotter = new StandardCurvePlotterDataProvider(ws))
            {
                Calibration curve = new Calibration("Sample", "Absorbance at 280 nm");
                // Pass 0 pastes and accepts; pass 1 reopens on a clone of the accepted curve and
                // accepts it unchanged, so the factor must survive an edit with no changes.
                for (int edit = 0; edit < 2; edit++)
                {
                    using (var form = new FormCalibrationCurve(plotter, curve.Clone()))
                    {
                        form.Show();
                        // The buttons sit one level inside the child containers of the first
                        // GroupBox.
                        Button[] buttons = Find<GroupBox>(form).Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).ToArray();
                        if (edit == 0)
                        {
                            // The upper Paste button (Top < 40) takes the absorbance text and the
                            // lower one takes the concentrations.
                            Clipboard.SetText(signal);
                            buttons.Single(b => b.Text == "Paste" && b.Top < 40).PerformClick();
                            Clipboard.SetText(conc);
                            buttons.Single(b => b.Text == "Paste" && b.Top > 40).PerformClick();
                        }
                        // OK sits in a FlowLayoutPanel placed directly on the form.
                        form.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "OK").PerformClick();
                        Assert.Equal(DialogResult.OK, form.DialogResult);
                        curve = form.Curve;
                    }
                    Assert.Equal(0.0025, curve.CalibrationFactor, 9);
                }
            }
        }

        [Fact]
        public void CalibrationMadeInPlateDataTurnsTheAbsorbancePlateValidAtOnce()
        {
            Workspace ws = NewWorkspace();
            CollectionDataType a280 = AddA280(ws);
            // Elution A280 is loaded at 0.5 with a predetermined blank of 0.05, but no calibration
            // exists yet.
            LoadPlate(ws, "Elution 1", a280.Name, 0.5f, 0.05f);
            using (var view = new PlateDataViewControl())
            {
                view.Init(new DataLoadingAndCalibrationDataProvider(ws));
                // Valid means some plate grid for the A280 type is drawn in Full mode.
                Func<bool> valid = () => All(view).OfType<PlateGridControl>().Any(g => g.DataType == a280.Name && g.PlateGridDrawMode == PlateGridMode.Full);
                Assert.False(valid());
                // The curve dialog is modal: a timer fills in a specified factor and presses OK.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    // Stopped first so the tick runs only once, even though the modal dialog keeps
                    // the message loop running.
                    timer.Stop();
                    Control[] form = All(Application.OpenForms.OfType<FormCalibrationCurve>().Single());
                    RadioButton factor = form.OfType<RadioButton>().Single(r => r.Text.StartsWith("Specified"));
                    factor.Checked = true;
                    // Types the specified factor 0.005 into the text box beside the radio button.
                    factor.Parent.Controls.OfType<TextBox>().Single().Text = "0.005";
                    form.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                };
                timer.Start();
                // Opens the modal dialog; it returns once the timer has pressed OK, and the grid
                // must show Full by then.
                All(view).OfType<CalibrationCurveControl>().Single().Controls.OfType<Button>().Single().PerformClick();
                Assert.True(valid());
            }
        }

        [Fact]
        public void AbsorbanceLoadDialogShowsTheWholeSamplePlateBesideTheBlankSettings()
        {
            Workspace ws = NewWorkspace();
            CollectionDataType a280 = AddA280(ws);
            using (var loading = new DataLoadingDataProvider(ws))
            using (var form = new FormLoadPlateData())
            using (var plate = loading.GetFormDataProvider("Elution 1", a280.Name))
            {
                form.Init(plate);
                form.Show();
                // Both groups are found by their captions.
                Control sample = All(form).OfType<GroupBox>().Single(g => g.Text == "Load the plate data");
                Control blank = All(form).OfType<GroupBox>().Single(g => g.Text == "Define background level");
                DataGridView plateGrid = Find<DataGridView>(sample);
                Rectangle grid = plateGrid.RectangleToScreen(plateGrid.ClientRectangle);
                // Both rectangles are in screen coordinates; the grid's right edge must not pass
                // the blank group's left edge, and the message shows both rectangles when the
                // check fails.
                Assert.True(grid.Right <= blank.RectangleToScreen(blank.ClientRectangle).Left, grid + " runs under " + blank.RectangleToScreen(blank.ClientRectangle));
            }
        }

        [Fact]
        public void MassBalanceTableGivesTheMassOfAWellInAStep()
        {
            Workspace ws = NewWorkspace();
            // Every well of each step gets one concentration: 0.5 for loading, 0.05 for wash and
            // 0.2 for elution.
            LoadPlate(ws, "Loading 1", Conc, 0.5f);
            LoadPlate(ws, "Wash 1", Conc, 0.05f);
            LoadPlate(ws, "Elution 1", Conc, 0.2f);
            using (var view = new MassBalanceViewControl())
            {
                view.Init(new MassBalanceViewDataProvider(ws));
                DataTable table = (DataTable)Find<DataGridView>(view).DataSource;
                // Finds well A1 by its row letter and its column number.
                DataRow a1 = table.Rows.Cast<DataRow>().Single(r => (string)r["Row"] == "A" && Convert.ToInt32(r["Column"]) == 1);
                // 0.2 µg/µL eluted in the default 200 µL.
                Assert.Equal(40f, (float)a1["Elution 1 (µg)"], 3);
            }
        }
    }
}
