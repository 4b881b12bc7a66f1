/*
 * Builds the printable experimental design section from a workspace: a table with the design name
 * and description and the plate layout name, then a factor-level listing. For single-category HIC
 * plate types, the resin name inside the layout name is swapped for the plate factor's resin
 * value. The factor listing takes one of three shapes, chosen by the root factors that a
 * FactorLevelService reports. Every levels cell is built from one-based level values, deduplicated
 * and joined with commas. Items are appended in order through AddItem, so the order of calls here
 * is the printed order.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.Printing {
    /// <summary>
    /// Class that describes the Experiment design section.
    /// </summary>
    public class ExperimentalDesignSection : PrintableSection {
        /// <summary>
        /// Compared exactly and case-sensitively against the plate type's only category; either
        /// match turns on resin renaming of the plate layout name.
        /// </summary>
        private const string HicCategoryHigh = "Screening HIC high hydrophobicity";
        private const string HicCategoryLow = "Screening HIC low hydrophobicity";
        /// <summary>
        /// Order matters: the first name found inside the layout name wins, and its position i maps
        /// to plate factor level i + 1. Renaming only runs when the plate factor has exactly as
        /// many levels as this array has entries, which is four.
        /// </summary>
        private string[] AiexResin = new string[] { "Capto Q", "Capto DEAE", "Q Sepharose Fast Flow", "Capto adhere" };

        public ExperimentalDesignSection(Workspace workspace) {
            // add the header for experimental design...
            AddItem(new TextItem("Experimental Design", 2));
            
            // create table
            TableItem expDesgTable = new TableItem(2);
            // 1) experiment description (id)
            string designLabel = "Design type:";
           

            TextItem key = new TextItem(designLabel);
			key.Bold = true;
			// Name and description share one cell, split onto two lines.
			TextItem value = new TextItem(workspace.ExperimentalDesign.Name + Environment.NewLine + workspace.ExperimentalDesign.Description);
            expDesgTable.AddRow(key, value);
            // 2) plate layout
            string plateLayoutLabel = "Plate layout:";
            
            // Starts as the plain layout name. It is only rewritten when the plate type, its
            // categories and its factor are all set and the single category is one of the two HIC
            // categories.
            string plateLayout = workspace.ExperimentalDesign.SelectedPlateLayout.Name;
            if(workspace.PlateType != null && workspace.PlateType.PlateCategories != null && workspace.PlateType.Factor != null){
                if(workspace.PlateType.PlateCategories.Length == 1){
                    if(workspace.PlateType.PlateCategories[0] == HicCategoryHigh || workspace.PlateType.PlateCategories[0] == HicCategoryLow){
                        plateLayout = ChangeResinNamesForHICPlates(workspace);
                    }                    
                }
            }

            key = new TextItem(plateLayoutLabel);
            key.Bold = true;
            value = new TextItem(plateLayout);
            expDesgTable.AddRow(key, value);
            // add table
            AddItem(expDesgTable);

            // 3) factor table
            AddItem(new SpacerItem(PrintingHelp.SectionSpacing));
            AddItem(new TextItem("Factor Levels", 3));            

            // The service is disposed once the listing is built. A root factor with no HIC root
            // gives the one-root table. With both, resin screening plates get the nested two-root
            // table and other plates get the one-root table. Anything without a root factor, even
            // one with a HIC root, gets the flat table.
            using(FactorLevelService service = new FactorLevelService(workspace.ExperimentalDesign)){
                if (service.HasRootFactor && !service.HasHICRootFactor) {
                    ExperimentalDesignSectionOneRootFactor(workspace, service);
                } else if (service.HasRootFactor && service.HasHICRootFactor) {
                    if(workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening) {
                        ExperimentalDesignSectionTwoRootFactor(workspace, service);
                    } else {
                        ExperimentalDesignSectionOneRootFactor(workspace, service);
                    }
                } else {
                    // no root factor
                    ExperimentalDesignSectionNoRootFactor(workspace, service);
                }
            }
        }
        /// <summary>
        /// Lists the factor field's values over levels 1 to N with no root level. Blanks and
        /// repeats are folded by AddFactorLevel.
        /// </summary>
        private static string GetFactorValuesString(Factor factor, PropertyFieldType field, FactorLevelService service) {
            List<string> values = new List<string>();
            for (int i = 1; i <= service.GetNumberOfLevels(factor); ++i){
                AddFactorLevel(service.GetValue(factor, field.Index, i, ValueFormat.ForDisplay), values);
            }
            return string.Join(", ", values.ToArray());
        }
        /// <summary>
        /// Same as above, but each value is read at the given root level.
        /// </summary>
        private static string GetFactorValuesString(Factor factor, PropertyFieldType field, int rootLevel, FactorLevelService service) {
            List<string> values = new List<string>();
            for (int i = 1; i <= service.GetNumberOfLevels(factor); ++i) {
                AddFactorLevel(service.GetValue(factor, field.Index, rootLevel, i, ValueFormat.ForDisplay), values);
            }
            return string.Join(", ", values.ToArray());
        }
        /// <summary>
        /// For the HIC root factor itself, the HIC level is ignored and values come from the root
        /// level alone. Every other factor is read at both the root level and the HIC root level.
        /// </summary>
        private static string GetFactorValuesString(Factor factor, PropertyFieldType field, int rootLevel, FactorLevelService service, int rootLevelInHicPlate) {
            List<string> values = new List<string>();
            if (factor == service.RootFactorInHicDesign) {
                for (int i = 1; i <= service.GetNumberOfLevels(factor); ++i) {
                    AddFactorLevel(service.GetValue(factor, field.Index, rootLevel, i, ValueFormat.ForDisplay), values);
                }
            } else {
                for (int i = 1; i <= service.GetNumberOfLevels(factor); ++i) {
                    AddFactorLevel(service.GetValue(factor, field.Index, rootLevel, i, ValueFormat.ForDisplay, rootLevelInHicPlate), values);
                }
            }
            
            return string.Join(", ", values.ToArray());
        }
        /// <summary>
        /// Keeps first-seen order, shows null or empty values as &lt;undefined&gt; and drops
        /// repeats. Level values 10, empty, 10, 20 print as 10, &lt;undefined&gt;, 20. Comparison
        /// is case-sensitive, so 10 mL and 10 ml both stay.
        /// </summary>
        private static void AddFactorLevel(string value, List<string> values) {
            string str = value;
            if (string.IsNullOrEmpty(value)) {
                str = "<undefined>";
            }
            if (!values.Contains(str)) {
                values.Add(str);
            }
        }
        /// <summary>
        /// Two-column table with a bold header row, then one row for each field of each visible
        /// factor, named by MassTableService's column name.
        /// </summary>
        private void ExperimentalDesignSectionNoRootFactor(Workspace workspace, FactorLevelService service) {
            TableItem expDesgTable = new TableItem(2);
            expDesgTable.RowPadding = PrintingHelp.PaddingSize;
			TextItem[] texts = new TextItem[]{ new TextItem("Factor"), new TextItem("Levels") };
			foreach (TextItem text in texts) {
				text.Bold = true;
			}
			expDesgTable.AddRow(texts);

			foreach (Factor factor in workspace.ExperimentalDesign.Factors) {
				if (!factor.Hidden) {
					foreach (PropertyFieldType field in factor.Type.Fields) {
						TextItem factorName = new TextItem(MassTableService.GetColumnName(factor, field));
						expDesgTable.AddRow(factorName, new TextItem(GetFactorValuesString(factor, field, service)));
					}
				}
			}
			AddItem(expDesgTable);
		}
        /// <summary>
        /// Prints a bold three-column header, then one separate table per root level. Each table
        /// lists every field of every visible non-root factor, with levels read at that root level.
        /// The root value appears only in the first row of its block. A root level with no such
        /// fields still adds an empty table.
        /// </summary>
        private void ExperimentalDesignSectionOneRootFactor(Workspace workspace, FactorLevelService service) {
			TextItem[] texts = new TextItem[]{ new TextItem(service.RootFactor.Name), new TextItem("Factor"), new TextItem("Levels") };
			foreach (TextItem text in texts) {
                text.Bold = true;
            }   
             // create header
			TableItem header = new TableItem(3);
			header.RowPadding = PrintingHelp.PaddingSize;
			header.AddRow(texts);
			AddItem(header);

			int numRootLevels = service.GetNumberOfLevels(service.RootFactor);
			for (int i = 1; i <= numRootLevels; ++i) {
				TableItem row = new TableItem(3);
				row.RowPadding = PrintingHelp.PaddingSize;
				// get formatted value as string (RootLevelValue)
				List<string> values = new List<string>();
				foreach (PropertyFieldType field in service.RootFactor.Type.Fields) {
					AddFactorLevel(service.GetValue(service.RootFactor, field.Index, i, ValueFormat.ForDisplay), values);
				}

				// Root factor field values for this level, deduplicated and stacked one per line
				// in the first column.
				string rootValue = string.Join(Environment.NewLine, values.ToArray());
				foreach (Factor factor in workspace.ExperimentalDesign.Factors) {
					if (!factor.Equals(service.RootFactor) && !factor.Hidden) {
						foreach (PropertyFieldType field in factor.Type.Fields) {
							row.AddRow(new TextItem(rootValue), new TextItem(MassTableService.GetColumnName(factor, field)),
								new TextItem(GetFactorValuesString(factor, field, i, service)));
							// set rootValue to string.Empty to avoid printing it more than once
							rootValue = string.Empty;
						}
					}
				}
                AddItem(row);
			}
        }

        /// <summary>
        /// Works like the one-root layout, but within each root level the factor rows repeat once
        /// for each HIC root level j. With 2 HIC levels and 3 visible non-root fields, each
        /// root-level table gets 6 rows, and only its first row shows the root value.
        /// </summary>
        private void ExperimentalDesignSectionTwoRootFactor(Workspace workspace, FactorLevelService service) {
            TextItem[] texts = new TextItem[]{ new TextItem(service.RootFactor.Name), new TextItem("Factor"), new TextItem("Levels") };
			foreach (TextItem text in texts) {
                text.Bold = true;
            }   
            // create header
			TableItem header = new TableItem(3);
			header.RowPadding = PrintingHelp.PaddingSize;
			header.AddRow(texts);
			AddItem(header);

			int numRootLevels = service.GetNumberOfLevels(service.RootFactor);
			int numRootLevelsInHicPlate = service.GetNumberOfLevels(service.RootFactorInHicDesign);

			for (int i = 1; i <= numRootLevels; ++i) {
				TableItem row = new TableItem(3);
				row.RowPadding = PrintingHelp.PaddingSize;
				// get formatted value as string (RootLevelValue)
				List<string> values = new List<string>();
				foreach (PropertyFieldType field in service.RootFactor.Type.Fields) {
					AddFactorLevel(service.GetValue(service.RootFactor, field.Index, i, ValueFormat.ForDisplay), values);
				}

				string rootValue = string.Join(Environment.NewLine, values.ToArray());

				// Only the root factor is filtered out here, so the HIC root factor is also listed
				// once per j. Its values come from the overload branch that ignores j.
				for (int j = 1; j <= numRootLevelsInHicPlate; j++) {
					foreach (Factor factor in workspace.ExperimentalDesign.Factors) {
						if (!factor.Equals(service.RootFactor) && !factor.Hidden) {
							foreach (PropertyFieldType field in factor.Type.Fields) {
								row.AddRow(new TextItem(rootValue), new TextItem(MassTableService.GetColumnName(factor, field)),
									new TextItem(GetFactorValuesString(factor, field, i, service, j)));
								// set rootValue to string.Empty to avoid printing it more than once
								rootValue = string.Empty;
							}
						}
					}
				}

				AddItem(row);
			}
        }
        /// <summary>
        /// Returns the layout name with its matched resin name replaced by the plate factor's resin
        /// value. The name is returned unchanged when the level count is not four or no listed
        /// resin name occurs in it. The search is case-sensitive.
        /// </summary>
        private string ChangeResinNamesForHICPlates(Workspace workspace){
            string plateLayout = workspace.ExperimentalDesign.SelectedPlateLayout.Name;
            if(workspace.PlateType.Factor.Levels == AiexResin.Length){
                
                int resinIndex = -1;
                string configResinName = string.Empty;
                for(int i = 0; i < AiexResin.Length; i++){
                    if(plateLayout.Contains(AiexResin[i])){
                        resinIndex = i;
                        configResinName = AiexResin[i];
                        break;
                    }
                }
                
                if(resinIndex != -1){
                    plateLayout = ReplaceResinName(workspace, plateLayout, resinIndex, configResinName);
                }
            }

            return plateLayout;            
        }
        /// <summary>
        /// Turns the zero-based array index into a one-based factor level. At that level only, the
        /// first field whose name contains Resin type triggers a lookup of the factor's Resin type
        /// value, and every occurrence of the matched name is replaced with it. For example, a name
        /// containing Capto DEAE matches index 1, so level 2's value replaces it. If no field
        /// matches, the name is returned unchanged.
        /// </summary>
        private string ReplaceResinName(Workspace workspace, string plateLayoutName, int selectedPlateIndex, string configResinName){
            string plateLayout = string.Empty;
            
            plateLayout = plateLayoutName;
            selectedPlateIndex++;
            for(int i = 1; i <= workspace.PlateType.Factor.Levels; i++){
                if(selectedPlateIndex == (i)){
                    foreach(PropertyFieldType field in workspace.PlateType.Factor.Type.Fields){
                        if(field.Name.Contains("Resin type")){
                             string newRsinValue = workspace.PlateType.Factor.GetValue("Resin type", i);
                             plateLayout = plateLayoutName.Replace(configResinName, newRsinValue);
                             break;
                        }
                    }
                }
            }
            return plateLayout;
        }
    }
}
