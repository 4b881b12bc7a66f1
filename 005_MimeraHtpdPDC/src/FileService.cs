/*
 * Writes DataTable and DataSet contents to tab-separated text files and builds a plate-layout
 * export for automation. ExportPlateLayoutForAutomation fills a 14-column DataTable with STEP and
 * FACTOR marker rows, each followed by per-well value grids from GetFactorMatrix. It then hands
 * the table to the DataTable overload of SaveToFile. Both SaveToFile overloads format rows through
 * CreateContent, which emits one line per row with a tab after every cell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
    /// <summary>
    /// File service
    /// </summary>
    public static class FileService
    {
        /// <summary>
        /// Save data set to file
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="includeColumnHeaders"></param>
        /// <param name="filePath"></param>
        public static void SaveToFile(DataSet dataSet, bool includeColumnHeaders, string filePath)
        {
            // Tables are joined one after another in collection order with no separator between
            // them. When includeColumnHeaders is true, a header line repeats at the start of each
            // table's block.
            StringBuilder stringBuilder = new StringBuilder();

            foreach (DataTable dataTable in dataSet.Tables)
            {
                stringBuilder.Append(CreateContent(dataTable, includeColumnHeaders));
            }

            // FileMode.Create replaces any existing file at filePath. This overload uses
            // StreamWriter's default encoding, while the DataTable overload writes
            // Encoding.Unicode, so the same text yields different bytes.
            using (FileStream fileStream = File.Open(filePath, FileMode.Create))
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(stringBuilder.ToString());
                    streamWriter.Close();
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Save data table to file
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="includeColumnHeaders"></param>
        /// <param name="filePath"></param>
        public static void SaveToFile(DataTable dataTable, bool includeColumnHeaders, string filePath)
        {
            using (FileStream fileStream = File.Open(filePath, FileMode.Create))
            {
                // Encoding.Unicode is UTF-16 little-endian, and the automation export is saved
                // through this overload, so its file is UTF-16 as well.
                using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Unicode))
                {
                    string content = CreateContent(dataTable, includeColumnHeaders);
                    streamWriter.Write(content);
                    streamWriter.Close();
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Export plate layout for automation with dilution
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="filePath"></param>
        public static void ExportPlateLayoutForAutomation(Workspace workspace, string filePath)
        {
            DataTable dataTable = new DataTable();

            dataTable.Locale = CultureInfo.InvariantCulture;

            // The 14 columns only set the table width, because the export is saved without headers
            // and their names never reach the file. Each matrix row holds the plate columns plus
            // one label cell, so a plate wider than 13 columns gives more values than the table
            // has columns, and DataTable.Rows.Add rejects such a row.
            for (int i = 0; i < 14; i++)
            {
                dataTable.Columns.Add(i.ToString(CultureInfo.InvariantCulture));
            }

            ExpProtocolStepTypes stepTypeCombined = ExpProtocolStepTypes.None;

            // Collects the step types that any factor is varied in, so that only those steps are
            // visited below.
            foreach (Factor factor in workspace.ExperimentalDesign.Factors)
            {
                stepTypeCombined |= ExpProtocolService.ConvertStepTypeFromCombined(factor.VariedInStep);
            }

            // The order of Enum.GetValues decides the order of the STEP blocks in the file.
            foreach (object obj in Enum.GetValues(typeof(ExpProtocolStepTypes)))
            {
                // Parsing the name back gives a typed flag value; None is excluded
                // below because it is not a single step to export.
                ExpProtocolStepTypes stepType = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), obj.ToString());

                if (stepType != ExpProtocolStepTypes.None && (stepTypeCombined & stepType) == stepType)
                {
                    foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.GetSteps(stepType))
                    {
                        // A row built from one value, or from none, fills its other cells with
                        // DBNull, which CreateContent writes as empty text. Marker and blank lines
                        // therefore still end up with 14 tabs each.
                        dataTable.Rows.Add(new[] { string.Format("STEP {0}", step.Name) });
                        dataTable.Rows.Add();

                        foreach (Factor factor in workspace.ExperimentalDesign.Factors)
                        {
                            // A factor whose VariedInStep includes several steps is written once
                            // under each matching step.
                            if ((factor.VariedInStep & stepType) == stepType)
                            {
                                foreach (PropertyFieldType fieldType in factor.Type.Fields)
                                {
                                    string name = null;

                                    // Example: a single-field factor named Salt with unit mM gives
                                    // "FACTOR Salt (mM)". A multi-field factor writes one block
                                    // per field, using that field's name and unit instead.
                                    if (factor.Type.Fields.Count == 1)
                                    {
                                        name = factor.Name;

                                        if (!string.IsNullOrEmpty(factor.Unit))
                                        {
                                            name += string.Format(" ({0})", factor.Unit);
                                        }
                                    }
                                    else
                                    {
                                        name = fieldType.Name;

                                        if (!string.IsNullOrEmpty(fieldType.Unit))
                                        {
                                            name += string.Format(" ({0})", fieldType.Unit);
                                        }
                                    }

                                    dataTable.Rows.Add(new[] { string.Format("FACTOR {0}", name) });

                                    foreach (string[] array in GetFactorMatrix(workspace, factor, fieldType.Index))
                                    {
                                        dataTable.Rows.Add(array);
                                    }

                                    // The blank row closes the factor block so the next FACTOR
                                    // header stands apart.
                                    dataTable.Rows.Add();
                                }
                            }
                        }
                    }
                }
            }

            SaveToFile(dataTable, false, filePath);
        }

        /// <summary>
        /// Builds the grid for one field of one factor. The first array is an empty corner cell
        /// followed by the numbers 1 to Columns. After it comes one array per plate row, starting
        /// with a letter label. The result holds Rows+1 arrays, each Columns+1 long.
        /// </summary>
        private static string[][] GetFactorMatrix(Workspace workspace, Factor factor, int fieldIndex)
        {
            List<string[]> result = new List<string[]>();
            List<string> columns = new List<string>();
            columns.Add(string.Empty);

            for (int i = 1; i <= workspace.PlateType.Columns; i++)
            {
                columns.Add(i.ToString(CultureInfo.InvariantCulture));
            }

            result.Add(columns.ToArray());

            using (FactorLevelService factorLevelService = new FactorLevelService(workspace.ExperimentalDesign))
            {
                for (int rowIndex = 0; rowIndex < workspace.PlateType.Rows; rowIndex++)
                {
                    List<string> values = new List<string>();
                    // Row index 0 becomes "A" and row index 2 becomes "C".
                    values.Add(((char)('A' + rowIndex)).ToString(CultureInfo.InvariantCulture));

                    for (int columnIndex = 1; columnIndex <= workspace.PlateType.Columns; columnIndex++)
                    {
                        // The row index passed to GetLevel is 0-based, while the column index is
                        // 1-based, following the loop bounds here.
                        int? factorLevelIndex = workspace.ExperimentalDesign.SelectedPlateLayout.GetLevel(factor.PlaceholderId, rowIndex, columnIndex);

                        // A well stays empty when it has no level for this factor or lacks a
                        // required root level.
                        string value = string.Empty;

                        if (factorLevelIndex != null)
                        {
                            // With a root factor but no HIC root factor, the value is chosen by
                            // both the root level and the factor level found at the same well. A
                            // well without a root level gets no value.
                            if (factorLevelService.HasRootFactor && factorLevelService.HasHICRootFactor == false)
                            {
                                int? rootFactorLevelIndex = workspace.ExperimentalDesign.SelectedPlateLayout.GetLevel(factorLevelService.RootFactor.PlaceholderId, rowIndex, columnIndex);

                                if (rootFactorLevelIndex != null)
                                {
                                    value = factorLevelService.GetValue(factor, fieldIndex, (int)rootFactorLevelIndex, (int)factorLevelIndex, ValueFormat.None);
                                }
                            }
                            else if (factorLevelService.HasRootFactor && factorLevelService.HasHICRootFactor)
                            {
                                ExpDesign design = workspace.ExperimentalDesign;

                                // On ResinScreening plates the value also needs the HIC-design
                                // root level at the well, and all three levels are passed on.
                                // Other plate types use only the root level.
                                if (workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
                                {
                                    int? rootFactorLevelIndex = design.SelectedPlateLayout.GetLevel(factorLevelService.RootFactor.PlaceholderId, rowIndex, columnIndex);
                                    int? rootFactorLevelIndex2 = design.SelectedPlateLayout.GetLevel(factorLevelService.RootFactorInHicDesign.PlaceholderId, rowIndex, columnIndex);

                                    if (factorLevelIndex != null && rootFactorLevelIndex != null && rootFactorLevelIndex2 != null)
                                    {
                                        value = factorLevelService.GetValue(factor, fieldIndex, (int)rootFactorLevelIndex, (int)factorLevelIndex, ValueFormat.None, (int)rootFactorLevelIndex2);
                                    }
                                }
                                else
                                {
                                    int? rootFactorLevelIndex = design.SelectedPlateLayout.GetLevel(factorLevelService.RootFactor.PlaceholderId, rowIndex, columnIndex);

                                    if (factorLevelIndex != null && rootFactorLevelIndex != null)
                                    {
                                        value = factorLevelService.GetValue(factor, fieldIndex, (int)rootFactorLevelIndex, (int)factorLevelIndex, ValueFormat.None);
                                    }
                                }
                            }
                            else
                            {
                                // Without a root factor, the value comes from the factor level
                                // alone.
                                value = factorLevelService.GetValue(factor, fieldIndex, (int)factorLevelIndex, ValueFormat.None);
                            }
                        }

                        values.Add(value);
                    }

                    result.Add(values.ToArray());
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Formats the table as text with one line per row and an optional caption line first.
        /// Cells are tab-terminated rather than tab-separated.
        /// </summary>
        private static string CreateContent(DataTable dataTable, bool includeColumnHeaders)
        {
            StringBuilder content = new StringBuilder();
            StringBuilder line = new StringBuilder();

            if (includeColumnHeaders)
            {
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Caption falls back to the column name when no caption is set.
                    line.Append(dataTable.Columns[i].Caption + "\t");
                }

                content.AppendLine(line.ToString());
            }

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                line = new StringBuilder();

                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    // Every cell, including the last, is followed by a tab, so a 14-column row
                    // yields 14 tabs. DBNull and null cells both come out as empty text.
                    line.Append(dataTable.Rows[i][j]?.ToString() + "\t");
                }

                // AppendLine adds Environment.NewLine, so line endings follow the platform the
                // export runs on.
                content.AppendLine(line.ToString());
            }

            return content.ToString();
        }
    }
}
