/*
 * Holds the data behind a plate-loading form: a collection matrix, an optional blank matrix and a
 * blank definition, all typed by the CollectionDataType passed in. Matrices arrive from text files
 * or clipboard text through ParserService, and a clipboard paste is laid onto an 8 by 12 plate
 * that skips wells missing from the selected layout. A cell region such as "B2:D5", set from the
 * grid, a text box or Init, selects blank cells whose median and spread CalculateData recomputes.
 * Every change is reported through events, and CalculationChanged follows each recalculation.
 */
namespace Mimera.Htpd.Gui.DataProviders
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Mimera.Htpd.Gui.Component.LoadData;
    using Mimera.Htpd.MLC;
    using Mimera.Htpd.PDC;
    using MlcDataType = Mimera.Htpd.MLC.DataType;

    public class FormLoadingDataProvider : BaseDataProvider,
        IDataLoad
    {
        /// <summary>
        /// Fixed at construction; its Type picks the unit and the file parsing branch, and its
        /// Value names the matrix to read from a parsed file.
        /// </summary>
        private readonly CollectionDataType settingType;
        private bool isPartial;
        private float[][] collectionData;
        /// <summary>
        /// One-level undo slot, filled just before a file or clipboard load replaces collectionData
        /// and read back by RevertToLastCollection.
        /// </summary>
        private float[][] prevCollectionData;
        private float[][] blankData;
        private string selectedRegion;
        /// <summary>
        /// Either null or a two-element start/stop pair from SetRegion; for a single-cell region
        /// both entries are the same cell.
        /// </summary>
        private CellItem[] selectedCells;
        /// <summary>
        /// NaN stands for "no blank value", which is how GetDefinitionType recognises
        /// BlankDefinitionType.None.
        /// </summary>
        private float blankValue;
        private float calcMedian;
        private float calcMaxError;
        private float calcAverageError;
        private ExpProtocolStepTypes phase;
        private int step;
        private BlankDefinitionType definitionType;

        public FormLoadingDataProvider(Workspace workspace, CollectionDataType type)
        {
            this.Workspace = workspace;
            this.settingType = type;
        }

        /// <summary>
        /// Maps the setting type to its display unit, with an empty unit for generic data; any
        /// other type throws.
        /// </summary>
        public string CollectionPlateUnit
        {
            get
            {
                switch (this.settingType.Type)
                {
                    case MlcDataType.Absorbance: return "AU";
                    case MlcDataType.Concentration: return "µg/µL";
                    case MlcDataType.Mass: return "µg";
                    case MlcDataType.Generic: return "";
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        public bool IsPartialBlankPlate
        {
            get { return this.isPartial; }
            set { this.isPartial = value; }
        }

        public ExpProtocolStepTypes Phase
        {
            get { return this.phase; }
            set { this.phase = value; }
        }

        public int Step
        {
            get { return this.step; }
            set { this.step = value; }
        }

        public float[][] CollectionData
        {
            get { return this.collectionData; }
            set
            {
                this.collectionData = value;
                this.PerformCollectionDataChanged();
            }
        }

        public float[][] BlankData
        {
            get { return this.blankData; }
            set
            {
                this.blankData = value;
                this.PerformBlankDataChanged();
            }
        }

        public string DataType
        {
            get { return this.settingType.Name; }
        }

        public CollectionDataType SettingsType
        {
            get { return this.settingType; }
        }

        public string SelectedRegion
        {
            get { return this.selectedRegion; }
        }

        public CellItem[] SelectedBlankCells
        {
            get { return this.selectedCells; }
        }

        public float SelectionMedian
        {
            get { return this.calcMedian; }
        }

        public float SelectionMaxError
        {
            get { return this.calcMaxError; }
        }

        public float SelectionAverageError
        {
            get { return this.calcAverageError; }
        }

        /// <summary>
        /// Setting None also clears the blank value to NaN and the region text, but not
        /// selectedCells; every accepted value raises CalculationChanged.
        /// </summary>
        public BlankDefinitionType BlankDefinitionType
        {
            get { return this.definitionType; }
            set
            {
                this.definitionType = value;
                switch (value)
                {
                    case BlankDefinitionType.None:
                        this.blankValue = float.NaN;
                        this.selectedRegion = "";
                        this.PerformCalculationChanged();
                        break;
                    case BlankDefinitionType.BlankData:
                    case BlankDefinitionType.AverageOfSelectedCells:
                        this.PerformCalculationChanged();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>
        /// NaN is refused because it is reserved as the marker for no blank value.
        /// </summary>
        public float PredeterminedBlankValue
        {
            get { return this.blankValue; }
            set
            {
                if (float.IsNaN(value))
                {
                    throw new ArgumentException("invalid blank value", "value");
                }

                this.blankValue = value;
            }
        }

        public bool IsWellEnabledInLayout(string row, int column)
        {
            return this.Workspace.ExperimentalDesign.SelectedPlateLayout.HaveWell(row, column);
        }

        public event EventHandler CalculationChanged;

        public event EventHandler RegionChanged;

        public event EventHandler GridSelectionChanged;

        public event EventHandler CollectionDataChanged;

        public event EventHandler BlankDataChanged;

        /// <summary>
        /// Assigns fields directly, so no data-changed events fire; only the CalculationChanged
        /// from SetRegion's recalculation is raised. The definition type is derived, e.g.
        /// blankValue 0.05 with region "A1:B2" gives AverageOfSelectedCells.
        /// </summary>
        public void Init(float[][] collectionData, float[][] blankData,
            float blankValue, string region)
        {
            this.collectionData = collectionData;
            this.blankData = blankData;
            this.blankValue = blankValue;
            this.definitionType = GetDefinitionType(blankValue, region);

            this.SetRegion(region);
        }

        public void SetRegionFromGrid(string region)
        {
            this.SetRegion(region);
            this.PerformGridSelectionChanged();
        }

        public void SetRegionFromTextBox(string region)
        {
            this.SetRegion(region);
            this.PerformRegionChanged();
        }

        /// <summary>
        /// Absorbance data is looked up by the setting's Value, with a second lookup as fallback;
        /// if both are null an InvalidWavelengthException is thrown.
        /// </summary>
        public void UpdateCollectionFromFile(string fileName)
        {
            var data = ParserService.LoadFromTextFile(fileName);
            float[][] formattedData;
            switch (this.settingType.Type)
            {
                default:
                    throw new InvalidOperationException();
                case MlcDataType.Absorbance:
                    formattedData = data[this.settingType.Value];
                    if (formattedData == null)
                    {
                        formattedData = data[""];
                        if (formattedData == null)
                        {
                            throw new InvalidWavelengthException();
                        }
                    }

                    // The old matrix is kept before the swap so RevertToLastCollection can bring
                    // it back.
                    this.prevCollectionData = this.collectionData;
                    this.collectionData = formattedData;

                    // A full (non-partial) blank plate must match the collection in row count and
                    // in the length of the first row.
                    if (this.blankData != null && !this.isPartial)
                    {
                        if (this.collectionData.Length != this.blankData.Length)
                        {
                            throw new InvalidBlankDataException();
                        }

                        if (this.collectionData.Length != 0
                            && this.collectionData[0].Length != this.blankData[0].Length)
                        {
                            throw new InvalidBlankDataException();
                        }
                    }

                    break;
                case MlcDataType.Concentration:
                case MlcDataType.Mass:
                case MlcDataType.Generic:
                    formattedData = data[""];
                    if (formattedData == null)
                    {
                        throw new FormatException();
                    }

                    this.collectionData = formattedData;
                    break;
            }

            this.collectionData = formattedData;
            this.PerformCollectionDataChanged();
        }

        /// <summary>
        /// Same shape rule as a file load, applied after the pasted text has been laid onto the
        /// plate grid.
        /// </summary>
        public void UpdateCollectionFromClipboard(string clipboardText)
        {
            var data = ParserService.LoadFromText(clipboardText);
            this.prevCollectionData = this.collectionData;
            this.collectionData = this.FormatDataFromClipboard(data[""]);

            if (this.blankData != null && !this.isPartial)
            {
                if (this.collectionData.Length != this.blankData.Length)
                {
                    throw new InvalidBlankDataException();
                }

                if (this.collectionData.Length != 0 && this.collectionData[0].Length != this.blankData[0].Length)
                {
                    throw new InvalidBlankDataException();
                }
            }

            this.PerformCollectionDataChanged();
        }

        /// <summary>
        /// Uses the matrix named by the setting's Value when the file has one, otherwise the
        /// fallback matrix; a null result throws.
        /// </summary>
        public void UpdateBlankFromFile(string fileName)
        {
            var data = ParserService.LoadFromTextFile(fileName);
            var value = (float[][])null;
            if (data.HasMatrix(this.settingType.Value))
            {
                value = data[this.settingType.Value];
            }
            else
            {
                value = data[""];
            }

            if (value == null)
            {
                throw new InvalidWavelengthException();
            }

            this.SetBlankData(value);
        }

        public void UpdateBlankFromClipboard(string clipboardText)
        {
            var data = ParserService.LoadFromText(clipboardText);
            var formattedData = this.FormatDataFromClipboard(data[""]);
            this.SetBlankData(formattedData);
        }

        public void ResetBlank()
        {
            this.blankData = null;
            this.selectedRegion = "";
            this.selectedCells = null;
            this.CalculateData();
            this.PerformBlankDataChanged();
            this.PerformCollectionDataChanged();
            this.PerformRegionChanged();
        }

        public void ResetCollection()
        {
            this.CollectionData = null;
            this.PerformCollectionDataChanged();
        }

        public void RevertToLastCollection()
        {
            this.collectionData = this.prevCollectionData;
        }

        /// <summary>
        /// Loading a blank selects the whole plate "A1:H12", so the statistics are recomputed over
        /// every blank well before BlankDataChanged fires.
        /// </summary>
        private void SetBlankData(float[][] data)
        {
            this.blankData = data;
            this.SetRegionFromTextBox("A1:H12");
            this.PerformBlankDataChanged();
        }

        /// <summary>
        /// Fills wells in row-major order and puts NaN in wells absent from the layout or past the
        /// end of the input. E.g. if A1 is not in the layout, A2 receives data[0][0].
        /// </summary>
        private float[][] FormatDataFromClipboard(float[][] data)
        {
            var result = DataMatrix.CreateEmptyMatrix(8, 12);

            var inputRow = 0;
            var inputCol = 0;
            for (var row = 0; row < result.Length; row++)
            {
                var rowHasData = false;
                // Converts the zero-based row index to its letter, 0 to "A".
                var rowString = ((char)(row + 65)).ToString(CultureInfo.InvariantCulture);
                for (var col = 0; col < result[row].Length; col++)
                {
                    // Running out of input or hitting a disabled well leaves NaN without consuming
                    // a value, so the next enabled well takes the same input cell.
                    if (inputRow >= data.Length
                        || inputCol >= data[inputRow].Length
                        || !this.Workspace.ExperimentalDesign.SelectedPlateLayout.HaveWell(rowString, col + 1))
                    {
                        result[row][col] = float.NaN;
                    }
                    else
                    {
                        result[row][col] = data[inputRow][inputCol];
                        inputCol++;
                        rowHasData = true;
                    }
                }

                // The input row advances only when this plate row took at least one value, so a
                // plate row made only of disabled wells does not skip an input row.
                if (rowHasData)
                {
                    inputCol = 0;
                    inputRow++;
                }
            }

            return result;
        }

        /// <summary>
        /// Accepts one cell or a "start:stop" pair; surrounding whitespace is trimmed and more than
        /// one colon throws FormatException. Null or empty clears the selection; the statistics are
        /// recomputed either way.
        /// </summary>
        private void SetRegion(string region)
        {
            if (!String.IsNullOrEmpty(region))
            {
                var trimmedRegion = region.Trim();
                var items = trimmedRegion.Split(':');
                if (items.Length < 1 || items.Length > 2)
                {
                    throw new FormatException();
                }

                var start = ParseCellItem(items[0]);
                var stop = items.Length == 1 ? start : ParseCellItem(items[1]);

                this.selectedRegion = trimmedRegion;
                this.selectedCells = new[] { start, stop };
            }
            else
            {
                this.selectedRegion = null;
                this.selectedCells = null;
            }

            this.CalculateData();
        }

        /// <summary>
        /// Needs a row letter followed by a column number: "b3" becomes row 1 (zero-based) and
        /// column 3 (one-based). Int32.Parse throws if the column part is not an integer.
        /// </summary>
        private static CellItem ParseCellItem(string value)
        {
            if (value.Length < 2)
            {
                throw new FormatException();
            }

            var row = Char.ToUpperInvariant(value[0]) - 65;
            var column = Int32.Parse(value.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return new CellItem(row, column);
        }

        /// <summary>
        /// Collects the non-NaN blank values inside the selected rectangle, then sets the median,
        /// largest signed deviation and mean signed deviation, all NaN when nothing is collected.
        /// </summary>
        private void CalculateData()
        {
            var values = new List<float>();

            if (this.SelectedBlankCells != null)
            {
                var start = this.SelectedBlankCells[0];
                var stop = this.SelectedBlankCells[1];

                if (this.blankData != null)
                {
                    for (var row = 0; row < this.blankData.Length; row++)
                    {
                        // Rows are zero-based and compared directly, while columns below are
                        // one-based, hence col + 1; a start row after the stop row collects
                        // nothing.
                        if (row >= start.Row)
                        {
                            if (row > stop.Row)
                            {
                                break;
                            }

                            for (var col = 0; col < this.blankData[row].Length; col++)
                            {
                                if (col + 1 >= start.Column)
                                {
                                    if (col + 1 > stop.Column)
                                    {
                                        break;
                                    }

                                    if (!float.IsNaN(this.blankData[row][col]))
                                    {
                                        values.Add(this.blankData[row][col]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Even counts average the two middle values: sorted 0.1, 0.2, 0.3, 0.4 gives (0.3 +
            // 0.2) / 2 = 0.25; odd counts take the middle one.
            var median = float.NaN;

            if (values.Count > 0)
            {
                values.Sort();
                if ((values.Count & 1) == 1)
                {
                    median = values[values.Count / 2];
                }
                else
                {
                    median = (values[values.Count / 2] + values[(values.Count / 2) - 1]) / 2.0F;
                }
            }

            this.calcMedian = median;
            this.calcMaxError = float.NaN;
            this.calcAverageError = float.NaN;

            // Deviations keep their sign. For values 1, 2, 5 the median is 2, the deviations are
            // -1, 0 and 3, so max error is 3 and average error is 2 / 3.
            if (values.Count > 0 && !float.IsNaN(this.calcMedian))
            {
                this.calcAverageError = 0.0F;
                foreach (float value in values)
                {
                    var error = value - median;
                    this.calcAverageError += error;

                    // The NaN test lets the first deviation seed the maximum, since any comparison
                    // with NaN is false.
                    if (error > this.calcMaxError || float.IsNaN(this.calcMaxError))
                    {
                        this.calcMaxError = error;
                    }
                }

                this.calcAverageError /= values.Count;
            }

            this.PerformCalculationChanged();
        }

        private void PerformCalculationChanged()
        {
            if (this.CalculationChanged != null)
            {
                this.CalculationChanged(this, EventArgs.Empty);
            }
        }

        private void PerformRegionChanged()
        {
            if (this.RegionChanged != null)
            {
                this.RegionChanged(this, EventArgs.Empty);
            }
        }

        private void PerformGridSelectionChanged()
        {
            if (this.GridSelectionChanged != null)
            {
                this.GridSelectionChanged(this, EventArgs.Empty);
            }
        }

        private void PerformCollectionDataChanged()
        {
            if (this.CollectionDataChanged != null)
            {
                this.CollectionDataChanged(this, EventArgs.Empty);
            }
        }

        private void PerformBlankDataChanged()
        {
            if (this.BlankDataChanged != null)
            {
                this.BlankDataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// NaN blank value means None; a valid value without a region means BlankData; a value plus
        /// a region means AverageOfSelectedCells.
        /// </summary>
        private static BlankDefinitionType GetDefinitionType(float blankValue, string selectedRegion)
        {
            if (float.IsNaN(blankValue))
            {
                return BlankDefinitionType.None;
            }

            if (String.IsNullOrEmpty(selectedRegion))
            {
                return BlankDefinitionType.BlankData;
            }

            return BlankDefinitionType.AverageOfSelectedCells;
        }

        #region IDisposable Members

        /// <summary>
        /// Drops all event subscribers so the form's handlers are no longer referenced; the
        /// disposed flag makes repeated calls return early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.CalculationChanged = null;
                this.RegionChanged = null;
                this.GridSelectionChanged = null;
                this.CollectionDataChanged = null;
                this.BlankDataChanged = null;
                this.selectedCells = null;
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
