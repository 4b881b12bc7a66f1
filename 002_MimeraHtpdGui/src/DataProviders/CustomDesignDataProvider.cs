/*
 * Checks a custom plate layout file against the expected factor count and a 96-well plate, then
 * turns the design it read into tables for display and writes it to a chosen path.
 * DoSetupValidation must run first: it reads the file, keeps the design and builds the list of
 * views, which are a plate overview, a factor level combination table and one well count table for
 * each pair of factors. Setting SelectedViewIndex builds the DataTable for that view from the kept
 * design and then raises SelectedViewChanged. SaveToWorkspace copies the name and description onto
 * the kept design and writes it to the path given to SetSavePath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class CustomDesignDataProvider : BaseDataProvider, ICustomDesign, IDisposable
    {
        /// <summary>
        /// One selectable view. Factor1 and Factor2 are set only for the
        /// well-per-factor-combination view and stay empty for the other two.
        /// </summary>
        private struct DisplayItem
        {
            public readonly CustomDesignDisplayType Type;
            public string Factor1, Factor2;
            public DisplayItem(CustomDesignDisplayType type)
            {
                Type = type;
                Factor1 = "";
                Factor2 = "";
            }
        }

        /// <summary>
        /// Orders level strings by their numeric value. A string that does not parse as a float
        /// counts as positive infinity, so "10", "2", "" sorts to "2", "10", "". Two strings that
        /// do not parse compare as equal. Parsing uses the current culture.
        /// </summary>
        private class FloatStringComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                float floatX;
                if (!Single.TryParse(x, out floatX)) floatX = Single.PositiveInfinity;
                float floatY;
                if (!Single.TryParse(y, out floatY)) floatY = Single.PositiveInfinity;
                return floatX.CompareTo(floatY);
            }
        }

        private string saveFilePath, sourceFilePath, name, description;
        private int factors;
        private string replicates;
        private CustomDesign currentDesign;
        /// <summary>
        /// Filled by DoSetupValidation. Views and SelectedViewIndex both index into this list, so
        /// their order must stay the same.
        /// </summary>
        private List<DisplayItem> displayItems; 
         
        private int selectedViewIndex;
        private DataTable displayTable;

        private CustomDesignDisplayType selectedView;

        private const string OVERVIEW = "Plate layout overview";
        private const string CONDITION = "Factor level combinations overview";
        private const string WELLFACTORCOMBO = "Wells per factor combination, {0} vs {1}";

        public CustomDesignDisplayType SelectedView
        {
            get { return selectedView; }
        }

        public string SourceFilePath
        {
            get
            {
                return sourceFilePath;
            }
            set
            {
                sourceFilePath = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public int Factors
        {
            get
            {
                return factors;
            }
            set
            {
                factors = value;
            }
        }

        /// <summary>
        /// Copied onto the design read by DoSetupValidation, which replaces whatever replicate
        /// value the file gave.
        /// </summary>
        public string Replicates
        {
            get { return replicates; }
            set { replicates = value; }
        }

        public string[] Views
        {
            get
            {
                List<string> result = new List<string>();
                // Names are produced in displayItems order, so position i in the returned array is
                // the view shown when SelectedViewIndex is set to i.
                foreach (DisplayItem item in displayItems)
                {
                    switch (item.Type)
                    {
                        case CustomDesignDisplayType.WellPerFactorCombo:
                            result.Add(GetComboViewName(item.Factor1, item.Factor2));
                            break;
                        case CustomDesignDisplayType.Conditions:
                            result.Add(CONDITION);
                            break;
                        case CustomDesignDisplayType.Overview:
                            result.Add(OVERVIEW);
                            break;
                        default: throw new InvalidOperationException();
                    }
                }
                return result.ToArray();
            }
        }

        public DataTable ValidationDataTable
        {
            get { return displayTable; }
        }

        public int SelectedViewIndex
        {
            get
            {
                return selectedViewIndex;
            }
            // The value must be a valid index into the view list built by DoSetupValidation.
            // Otherwise the list indexer in GenerateDataTable throws before any event is raised.
            set
            {
                selectedViewIndex = value;
                GenerateDataTable();
                PerformSelectedViewChanged();
            }
        }

        public static string OverviewViewName
        {
            get { return OVERVIEW; }
        }

        public static string ConditionsViewName
        {
            get { return CONDITION; }
        }

        public event EventHandler SelectedViewChanged;

        /// <summary>
        /// This needs a design from a successful DoSetupValidation and a path from SetSavePath. It
        /// returns true whenever the write call returns.
        /// </summary>
        public override bool SaveToWorkspace()
        {
            currentDesign.Name = name;
            currentDesign.Description = description;
            CustomDesignService.SaveCustomPlateLayout(currentDesign, saveFilePath);
            return true;
        }

        /// <summary>
        /// Sets the path where the design will be stored when trying to save this layout
        /// </summary>
        /// <param name="filePath">The path to save at</param>
        public void SetSavePath(string filePath)
        {
            saveFilePath = filePath;
        }

        /// <summary>
        /// Returns the error messages, or an empty array when the layout passes. The view list is
        /// reset first. If the file is missing or cannot be read, the method returns with that list
        /// empty and the kept design left unchanged. In every other case the design read from the
        /// file is kept, even when errors were found.
        /// </summary>
        public string[] DoSetupValidation()
        {
            List<string> result = new List<string>();
            displayItems = new List<DisplayItem>();
            if (!File.Exists(sourceFilePath))
            {
                result.Add("Cannot find the specified layout file.");
                return result.ToArray();
            }
            CustomDesign design;
            try
            {
                design = CustomDesignService.ReadCustomPlateLayoutFile(sourceFilePath);
            }
            catch
            {
                result.Add("Error reading from file. Please verify the content.");
                return result.ToArray();
            }
            DisplayItem displayItem;
            displayItem = new DisplayItem(CustomDesignDisplayType.Overview);
            displayItems.Add(displayItem);
            displayItem = new DisplayItem(CustomDesignDisplayType.Conditions);
            displayItems.Add(displayItem);
            // One combination view is added for each unordered pair of factors. With factors A, B
            // and C that gives A vs B, A vs C and B vs C, so five views in all.
            for (int i = 0; i < design.FactorNames.Length; i++)
            {
                String factor1 = design.FactorNames[i];
                if (design.FactorNames.Length > i + 1)
                {
                    for (int j = i + 1; j < design.FactorNames.Length; j++)
                    {
                        String factor2 = design.FactorNames[j];
                        displayItem = new DisplayItem(CustomDesignDisplayType.WellPerFactorCombo);
                        displayItem.Factor1 = factor1;
                        displayItem.Factor2 = factor2;
                        displayItems.Add(displayItem);
                    }
                }
            }
            // This compares the count the caller expects with the count found in the layout. It is
            // reported separately from the 1 to 4 range check below, so both messages can appear.
            if (factors != design.Factors)
            {
                result.Add(String.Format(CultureInfo.InvariantCulture, "Number of factors does not match. The layout contains {0} factors.",
                    design.Factors.ToString(CultureInfo.InvariantCulture)));
            }

            if (design.Factors > 4 || design.Factors == 0)
            {
                result.Add(String.Format(CultureInfo.InvariantCulture, "The design has {0} factors. The design has to have at least 1 factor and a maximum of 4.", 
                    design.Factors.ToString(CultureInfo.InvariantCulture)));
            }
            design.Replicates = replicates;

            foreach (string factorName in design.FactorNames)
            {
                try
                {
                    List<string> validatedFactorLayout = new List<string>();
                    WellDesignItem[] factorLayout = design.GetFactorLayout(factorName);
                    bool tempLevelFound = false;
                    // Each message is added only once, even if several wells break the same rule.
                    // The duplicate check is done per factor, so the same well may appear once in
                    // each factor's layout.
                    foreach (WellDesignItem item in factorLayout)
                    {
                        if (!String.IsNullOrEmpty(item.Level)) tempLevelFound = true;
                        string rowErrorMessage = String.Format(CultureInfo.InvariantCulture, "Row name {0} is invalid. Only A to H is valid row names.", item.Row);
                        string columnErrorMessage = String.Format(CultureInfo.InvariantCulture, "Column name {0} is invalid. Only 1 to 12 is valid column names.", item.Column);
                        string wellName = item.Row + item.Column;
                        string duplicateWellErrorMessage = String.Format(CultureInfo.InvariantCulture, "Well {0} occurs more than once.", wellName);
                        char[] rowChars = item.Row.ToCharArray();
                        // Row names longer than two characters are rejected here. Shorter names
                        // are judged by their first character only.
                        if (rowChars.Length > 2 && !result.Contains(rowErrorMessage))
                        {
                            result.Add(rowErrorMessage);
                        }
                        // This is the character code of the first letter. Codes 65 to 72 are 'A'
                        // to 'H' for the 8 rows of a 96-well plate. An empty row fails too.
                        int rowIndex = rowChars.Length > 0 ? Convert.ToInt32(rowChars[0]) : 0;
                        if (rowIndex < 65 || rowIndex > 72)
                        {
                            if (!result.Contains(rowErrorMessage))
                            {
                                result.Add(rowErrorMessage);
                            }
                        }
                        int columnIndex;
                        // A column that fails to parse leaves columnIndex at 0, so the range check
                        // below fails too; the repeated message is skipped. For example, row "B"
                        // with column "13" passes the row check but fails the 1 to 12 column
                        // range.
                        if (!Int32.TryParse(item.Column, NumberStyles.Integer, CultureInfo.InvariantCulture, out columnIndex) && !result.Contains(columnErrorMessage))
                        {
                            result.Add(columnErrorMessage);
                        }
                        if (columnIndex < 1 || columnIndex > 12)
                        {
                            if (!result.Contains(columnErrorMessage))
                            {
                                result.Add(columnErrorMessage);
                            }
                        }
                        if (validatedFactorLayout.Contains(wellName))
                        {
                            if (!result.Contains(duplicateWellErrorMessage))
                            {
                                result.Add(duplicateWellErrorMessage);
                            }
                        }
                        else
                        {
                            validatedFactorLayout.Add(wellName);
                        }
                    }
                    // A factor where every well has an empty level is reported as having no
                    // values.
                    if (!tempLevelFound) result.Add(factorName + " does not contains any values");
                }
                catch {}
            }
            currentDesign = design;
            return result.ToArray();
        }

        public System.Drawing.Color GetCellColor(int colorIndex)
        {
            return ColorService.GetDiagramColor(colorIndex);
        }

        public static string GetComboViewName(string factor1, string factor2)
        {
            return String.Format(CultureInfo.InvariantCulture, WELLFACTORCOMBO, factor1, factor2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                SelectedViewChanged = null;
                if (displayTable != null) displayTable.Dispose();
            }
            base.Dispose(disposing);
        }

        private void GenerateDataTable()
        {
            // Each call replaces the table with a new one. selectedView is updated here so it
            // always matches the table just built.
            displayTable = new DataTable();
            displayTable.Locale = CultureInfo.InvariantCulture;
            DisplayItem displayItem = displayItems[selectedViewIndex];
            selectedView = displayItem.Type;
            switch (displayItem.Type)
            {
                case CustomDesignDisplayType.WellPerFactorCombo:
                    GenerateWellPerFactorComboTable(displayItem.Factor1, displayItem.Factor2);
                    break;
                case CustomDesignDisplayType.Conditions:
                    GenerateConditionsTable();
                    break;
                case CustomDesignDisplayType.Overview:
                    GenerateOverviewTable();
                    break;
                default: throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Builds a cross table with factor1 levels as rows and factor2 levels as columns. Each
        /// cell counts the wells that carry both levels. For example, if level "1" of factor1 is in
        /// wells A1 and A2 and level "5" of factor2 is in A2 and A3, the cell holds 1. A zero count
        /// is stored as null so the cell shows empty.
        /// </summary>
        private void GenerateWellPerFactorComboTable(string factor1, string factor2)
        {
            WellDesignItem[] factor1Layout = currentDesign.GetFactorLayout(factor1);
            List<string> factor1Levels = GetLevels(factor1Layout);
            Dictionary<string, List<string>> factor1Lookup = GetWellsByLevelLookupTable(factor1Layout, factor1Levels);

            WellDesignItem[] factor2Layout = currentDesign.GetFactorLayout(factor2);
            List<string> factor2Levels = GetLevels(factor2Layout);
            Dictionary<string, List<string>> factor2Lookup = GetWellsByLevelLookupTable(factor2Layout, factor2Levels);

            // Add columns
            displayTable.Columns.Add(" ", typeof(string));
            foreach (string factor2Level in factor2Levels)
            {
                // An empty level is labelled "undefined" instead of being given a level number.
                string levelString = String.IsNullOrEmpty(factor2Level) ? " undefined" : " level " + factor2Level;
                displayTable.Columns.Add(factor2 + levelString, typeof(Int32));
            }
            // Add rows
            foreach (string factor1Level in factor1Levels)
            {
                List<object> row = new List<object>();
                string levelString = String.IsNullOrEmpty(factor1Level) ? " undefined" : " level " + factor1Level;
                row.Add(factor1 + levelString);
                List<string> wells = factor1Lookup[factor1Level];
                foreach (string factor2Level in factor2Levels)
                {
                    int count = 0;
                    foreach (string factor2Well in factor2Lookup[factor2Level])
                    {
                        if (wells.Contains(factor2Well))
                            count++;
                    }
                    if (count > 0)
                    {
                        row.Add(count);
                    }
                    else
                    {
                        row.Add(null);
                    }
                }
                displayTable.Rows.Add(row.ToArray());
            }
        }

        /// <summary>
        /// Returns the distinct levels sorted by numeric value, with levels that are not numbers
        /// placed last.
        /// </summary>
        private static List<string> GetLevels(WellDesignItem[] items)
        {
            List<string> result = new List<string>();
            if (items.Length != 0)
            {
                Array.ForEach(items, item =>
                {
                    if (!result.Contains(item.Level))
                    {
                        result.Add(item.Level);
                    }
                });
                result.Sort(new FloatStringComparer());
            }
            return result;
        }

        /// <summary>
        /// Maps each level to the well names, such as "A1", that carry it. Items with the same
        /// level are grouped whatever the order of the input.
        /// </summary>
        private static Dictionary<string, List<string>> GetWellsByLevelLookupTable(WellDesignItem[] items, List<string> levels)
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            Array.ForEach(items, item =>
            {
                if (!result.ContainsKey(item.Level))
                {
                    result.Add(item.Level, new List<string>());
                }
                result[item.Level].Add(item.Row + item.Column);
            });
            return result;
        }

        /// <summary>
        /// Builds one row for each distinct combination of levels. It has a numeric column per
        /// factor, then the number of wells with that combination and a comma-separated list of
        /// those wells.
        /// </summary>
        private void GenerateConditionsTable()
        {
            foreach (string factor in currentDesign.FactorNames)
            {
                displayTable.Columns.Add(factor, typeof(Single));
            }
            displayTable.Columns.Add("Number of wells", typeof(Int32));
            displayTable.Columns.Add("Wells");

            // Group wells by factor level combo
            Hashtable designByWell = new Hashtable();
            // Each well's levels are collected in the order DesignItems lists them, and they are
            // placed into the factor columns by that position.
            foreach (WellDesignItem item in currentDesign.DesignItems)
            {
                string well = item.Row + item.Column;
                if (!designByWell.ContainsKey(well))
                {
                    designByWell[well] = new List<string>();
                }
                ((List<string>)designByWell[well]).Add(item.Level);
            }

            // Group wells by combo and add entries to data table
            Hashtable allCombos = new Hashtable();
            foreach (Object wellObject in designByWell.Keys)
            {
                string well = wellObject.ToString();
                string levelCombo = "";
                foreach (string comboItem in (List<string>)designByWell[well])
                {
                    // Each level ends with a separator, so levels "1","23" and "12","3" stay apart.
                    levelCombo += comboItem + ";";
                }
                if (!allCombos.ContainsKey(levelCombo))
                {
                    List<object> row = new List<object>();
                    foreach (string rowItem in (List<string>)designByWell[well])
                    {
                        // null is used instead of empty/undefined it seems
                        if (!String.IsNullOrEmpty(rowItem))
                            row.Add(Convert.ToSingle(rowItem, CultureInfo.InvariantCulture));
                        else
                            row.Add(null);
                    }
                    // The last two slots hold the running well count and well list, so they stay
                    // at fixed offsets from the end whatever the number of factors.
                    row.Add(0); // Index length - 2
                    row.Add("");// Index length - 1

                    allCombos[levelCombo] = row;
                }
                List<object> combo = (List<object>)allCombos[levelCombo];
                string wellList = combo[combo.Count - 1].ToString();
                int count = (int)combo[combo.Count - 2];
                combo[combo.Count - 2] = count + 1;
                // Each well is appended with a leading ", ". For two wells A1 and B1 with the same
                // combination, this gives a count of 2 and the text ", A1, B1" at this point.
                combo[combo.Count - 1] = wellList + ", " + well;
            }

            // Generate datatable
            foreach (DictionaryEntry item in allCombos)
            {
                List<object> row = (List<object>)item.Value;
                string wellList = row[row.Count - 1].ToString();
                row[row.Count - 1] = wellList.Remove(0, 2);
                displayTable.Rows.Add(row.ToArray());
            }
        }

        /// <summary>
        /// Lays out rows A to H and columns 1 to 12, with an extra first column for the row letter.
        /// Each cell lists the levels of that well, one per line.
        /// </summary>
        private void GenerateOverviewTable()
        {
            // This table is hard coded for 96 well plates
            int columns = 12;
            for (int i = 0; i < columns + 1; i++)
            {
                if (i == 0)
                    displayTable.Columns.Add(" ");
                else
                    displayTable.Columns.Add(i.ToString(CultureInfo.InvariantCulture));
            }

            // Group wells by factor level 
            Hashtable designByWell = new Hashtable();
            foreach (WellDesignItem item in currentDesign.DesignItems)
            {
                string well = item.Row + item.Column;
                if (!designByWell.ContainsKey(well))
                {
                    designByWell[well] = new List<string>();
                }
                ((List<string>)designByWell[well]).Add(item.Level);
            }

            // Generate table
            for (int i = 0; i < 8; i++)
            {
                List<object> row = new List<object>();
                // 65 is the code of 'A', so i from 0 to 7 gives the row letters 'A' to 'H'.
                string rowIndexer = ((char)(i + 65)).ToString(CultureInfo.InvariantCulture);
                row.Add(rowIndexer);
                WellDesignItem[] rows = currentDesign.GetFactorLayoutsByPlateRow(rowIndexer);
                Hashtable columnLookup = new Hashtable();
                foreach (WellDesignItem itemRow in rows)
                {
                    // Add a placeholder
                    if (!columnLookup.ContainsKey(itemRow.Column))
                    {
                        columnLookup[itemRow.Column] = "";
                    }
                    // Every level, including the last one, is followed by a newline, so a well
                    // with levels "1" and "0.5" holds "1", newline, "0.5", newline here.
                    columnLookup[itemRow.Column] = columnLookup[itemRow.Column] + itemRow.Level + Environment.NewLine;
                }
                // Only columns "1" to "12" are looked up, so any other column name in the layout
                // is not shown. A column with no items stays empty.
                for (int j = 1; j < columns + 1; j++)
                {
                    if (!columnLookup.ContainsKey(j.ToString(CultureInfo.InvariantCulture)))
                    {
                        row.Add("");
                    }
                    else
                    {
                        string rowData = columnLookup[j.ToString(CultureInfo.InvariantCulture)].ToString();
                        // remove linebreak
                        row.Add(rowData.Substring(0, rowData.LastIndexOf(Environment.NewLine, StringComparison.Ordinal)));
                    }
                }
                displayTable.Rows.Add(row.ToArray());
            }
        }

        private void PerformSelectedViewChanged()
        {
            // The event is raised only when there are subscribers.
            if (SelectedViewChanged != null) SelectedViewChanged(this, EventArgs.Empty);
        }
    }
}
