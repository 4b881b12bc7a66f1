using System;
using System.Collections.Generic;
using System.Text;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.Printing {
    /// <summary>
    /// Class that describes the Experiment protocol section.
    /// </summary>
    public class ExperimentalProtocolSection : PrintableSection {
        public ExperimentalProtocolSection(Workspace workspace) {
            AddItem(new TextItem("Experimental Protocol", 2));
            AddItem(new TextItem("For detailed instructions of plate handling, see PreDictor™ Plates Instructions."));

            foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.Steps) {
                // add some space between the steps
                AddItem(new SpacerItem(PrintingHelp.SectionSpacing));

                // The blotting note is printed once, before the first incubation step, which in
                // the protocol follows the last equilibration step.
                if (step.Type == ExpProtocolStepTypes.Loading && step.StartNumber == 1)
                {
                    string note = "Note:" + Environment.NewLine + "Blot the bottom of the PreDictor plate on a soft paper tissue after the last equilibration step, before sample loading/incubation, to minimize risk of leakage through the filter in the plate. Blotting may be added in other steps as well.";
                    AddItem(new TextItem(note));
                    
                    AddItem(new SpacerItem(PrintingHelp.SectionSpacing));
                }


                // add step name
                AddItem(new TextItem(step.Name, 3));

                // create the entries for this step from experimental factors in the step + step properties
                List<Entry> entries = new List<Entry>();
                // Factor and property entries are sorted together by name, while the data
                // collection entry is added after sorting so it always comes last in the step.
                entries.AddRange(CreateFactorEntries(step.Type, workspace.ExperimentalDesign));
                entries.AddRange(CreatePropertyEntries(step.Properties));
                // sort them in alphabetical ordering
                entries.Sort();

                // add entries from data collection
                entries.AddRange(CreateDataCollectionEntries(workspace.ExperimentalData, step));
                    
                // add them to a table
                TableItem stepTable = new TableItem(2);
                // The indent sets each step's settings apart from its step title.
                stepTable.Indentation = 50f;

                foreach (Entry entry in entries) {
					TextItem entityValue = new TextItem(entry.Value);
					entityValue.Italic = entry.ItalicValue;
					stepTable.AddRow(new TextItem(entry.Entity), entityValue);
                }

                // add table
                AddItem(stepTable);
            }
        }
        
        private static Entry[] CreateFactorEntries(ExpProtocolStepTypes stepType, ExpDesign expDesign) {
            List<Entry> entries = new List<Entry>();
            foreach (Factor factor in expDesign.Factors) {
                // See if the factor is varied in this step
                if ((factor.VariedInStep & stepType) == stepType) {
                    entries.Add(new Entry(factor.Name, "Experimental factor", true));
                }
            }
            return entries.ToArray();
        }

        private static Entry[] CreatePropertyEntries(PropertyCollection properties) {
            List<Entry> entries = new List<Entry>();
            foreach (Property property in properties) {
                foreach (PropertyFieldType field in property.Type.Fields) {
                    string value = property.GetValue(field.Name);
                    if (!string.IsNullOrEmpty(value)) {
                        bool italic = false;
                        // Only add non empty value
                        if (!string.IsNullOrEmpty(field.Unit)) {
                            value = value + " " + field.Unit;
                        }
                        // A mapped value carrying the memento prefix prints as a fixed italic
                        // phrase instead of its stored text.
                        if (field.DataType == PropertyDataType.SampleLoading && value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal)) {
                            value = "Specified by loading condition";
                            italic = true;
                        }
                        // name for entry is: 'name of property' or 'name of property' - 'name of header'
                        if (property.Type.Fields.Count == 1) {
                            entries.Add(new Entry(property.Name, value, italic));
                        } else {
                            entries.Add(new Entry(field.Name, value, italic));
                        }
                    }
                }
            }
            return entries.ToArray();
        }
        /// <summary>
        /// Creates an array of data collection entries for step type and step number if there are any data to collect in the step.
        /// </summary>
        /// <param name="expData">The experimental data items associated with this experiment.</param>
        /// <param name="step">The experimental protocol step.</param>
        /// <returns>An array of data collection entries for step. Empty array if no data to collect in the step.</returns>
        private static Entry[] CreateDataCollectionEntries(ExpData expData, ExpProtocolStep step) {
            List<Entry> entries = new List<Entry>();
            // Data is looked up by step type and start number, so two steps of the same type get
            // their own data.
            ExpDataFromStep dataFromStep = expData.Get(step.Type, step.StartNumber);
            if (dataFromStep != null) {
                // get all data items from this step and parse them to a string value for the entry
                StringBuilder buffer = new StringBuilder();
                foreach (ExpDataItem dataItem in dataFromStep.DataItems){
                    // AppendLine leaves a line break after the last data type, which adds an empty
                    // line at the bottom of the cell.
                    buffer.AppendLine(dataItem.DataType);
                }

                entries.Add(new Entry("Data collection", buffer.ToString(), false));
            }
            return entries.ToArray();
        }
        private class Entry : IComparable<Entry> {
            public string Entity;
            public string Value;
            public bool ItalicValue;
            public Entry(string entity, string value, bool italicValue) {
                Entity = entity;
                Value = value;
                ItalicValue = italicValue;
            }

            /// <summary>
            /// Sorting ignores case and compares by ordinal, so the order does not depend on the
            /// culture setting.
            /// </summary>
            public int CompareTo(Entry other) {
                return string.Compare(Entity, other.Entity, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
