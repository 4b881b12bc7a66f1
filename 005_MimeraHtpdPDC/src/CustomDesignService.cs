/*
 * Converts between a tab-separated plate layout file and a CustomDesign, and writes a CustomDesign
 * out as an XML template. ReadCustomPlateLayoutFile takes rows from ReadLines. The header row
 * names the factors from column 2 on. Each later row gives a set name and well type in columns 0
 * and 1 followed by one level per factor. Afterwards, wells are grouped by identical level
 * sequences to estimate replicates. SaveCustomPlateLayout first builds a design section in which
 * each factor's distinct numeric levels are sorted and numbered from 1. It then builds a layout
 * section that writes each well's level as that number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;
using static System.Environment;

namespace Mimera.Htpd.PDC
{
    public static class CustomDesignService
    {
        /// <summary>
        /// Expects a header row, and every data row needs at least two columns. An empty file skips
        /// the loop but then fails when lines[0] is read further down.
        /// </summary>
        public static CustomDesign ReadCustomPlateLayoutFile(String fileName)
        {
            CustomDesign design = new CustomDesign();
            String[][] lines = ReadLines(fileName);

            // Starts at 1 because row 0 is the header that supplies factor names.
            for (int i = 1; i < lines.Length; i++)
            {
                String setName = lines[i][0];
                String wellType = lines[i][1];
                Boolean isValidLine = false;
                // This first pass only decides whether the row has any usable level. A cell counts
                // when its converted value does not print as "NaN", and rows with no such cell are
                // dropped entirely.
                for (var j = 2; j < lines[i].Length; j++)
                {
                    float levelValue;
                    levelValue = ConverterProvider.ToSingle(lines[i][j]);                    
                    string valueToUse = levelValue.ToString(CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(valueToUse) && valueToUse != "NaN")
                    {
                        isValidLine = true;
                        break;
                    }
                }
                if (isValidLine)
                {
                    // The second pass records every factor column for a kept row. Cells that are
                    // not usable are stored as an empty string, so the well stays in the design
                    // with no level for that factor.
                    for (int j = 2; j < lines[i].Length; j++)
                    {
                        String factorName = lines[0][j];
                        design.AddFactor(factorName);

                        float levelValue;
                        levelValue = ConverterProvider.ToSingle(lines[i][j]);
                        string valueToUse = levelValue.ToString(CultureInfo.InvariantCulture);
                        if (string.IsNullOrEmpty(valueToUse) || valueToUse == "NaN")
                        {
                            design.SpecifyFactorLevel(setName, wellType, factorName, string.Empty);
                        }
                        else
                        {
                            // Levels are stored as invariant-culture text of the converted float,
                            // for example "2.5". SaveCustomPlateLayout later parses and matches
                            // them in this same form.
                            design.SpecifyFactorLevel(setName, wellType, factorName, valueToUse);
                        }

                    }
                }
            }

            // Counts the header columns beyond set name and well type, even if no data row was
            // kept.
            design.Factors = lines[0].Length - 2;

            // Count replicates
            // Get wells
            Hashtable wells = new Hashtable();
            foreach (WellDesignItem validItem in design.DesignItems)
            {
                // The well key is the row text joined directly to the column text, for example "B"
                // + "7" gives "B7".
                string wellCoord = validItem.Row + validItem.Column;
                if (!wells.ContainsKey(wellCoord))
                {
                    wells[wellCoord] = new List<String>();
                }
                ((List<String>)wells[wellCoord]).Add(validItem.Level);
            }

            // Group wells by their sequence of levels
            Hashtable wordsCountTable = new Hashtable();
            String word = "";
            // Builds, for each distinct level sequence, the list of well keys that share it.
            foreach (string key in wells.Keys)
            {
                word = "";
                foreach (String str in ((List<String>)wells[key]))
                {
                    // Each level ends with a separator, so "1"+"23" and "12"+"3" form two words.
                    word += str + ";";
                }

                if (!wordsCountTable.ContainsKey(word))
                {
                    wordsCountTable[word] = new List<String>();
                }
                ((List<String>)wordsCountTable[word]).Add(key);
            }

            // Replicates is the size of the group of the last well visited; with no design items
            // word stays empty, the lookup finds no group and Replicates is left as it was.
            if (wordsCountTable.ContainsKey(word))
                design.Replicates = ((List<String>)wordsCountTable[word]).Count.ToString(CultureInfo.InvariantCulture);

            return design;
        }

        /// <summary>
        /// Writes a template root containing a design element (name, replicates, a Generic type,
        /// preferred set to False), a description and a per-factor level summary. It then writes a
        /// layouts element with one layout listing each factor's wells.
        /// </summary>
        public static void SaveCustomPlateLayout(CustomDesign design, String path)
        {
            XmlDocument dom = new XmlDocument();

            // An empty standalone argument leaves the standalone attribute out of the declaration.
            XmlDeclaration dec = dom.CreateXmlDeclaration("1.0", "utf-8", String.Empty);
            dom.AppendChild(dec);

            XmlElement template = dom.CreateElement("template");
            dom.AppendChild(template);

            XmlElement designElement = dom.CreateElement("design");
            template.AppendChild(designElement);

            XmlAttribute att = dom.CreateAttribute("name");
            att.Value = design.Name;
            designElement.Attributes.Append(att);

            att = dom.CreateAttribute("replicates");
            att.Value = design.Replicates;
            designElement.Attributes.Append(att);

            att = dom.CreateAttribute("type");
            att.Value = PhysicalPlateTypes.Generic.ToString();
            designElement.Attributes.Append(att);

            att = dom.CreateAttribute("preferred");
            att.Value = "False";
            designElement.Attributes.Append(att);

            XmlElement descriptionDesign = dom.CreateElement("description");
            descriptionDesign.InnerText = design.Description;
            designElement.AppendChild(descriptionDesign);


            XmlElement factors = dom.CreateElement("factors");
            designElement.AppendChild(factors);

            // Factor Names
            int id = 1;
            // Maps each factor name to a table from level text to its 1-based rank. The layout
            // loop below reads this table to turn well levels into indices.
            Hashtable factorNameDictionary = new Hashtable();
            foreach (string factorName in design.FactorNames)
            {
                WellDesignItem[] factorLayout = design.GetFactorLayout(factorName);
                List<float> levels = new List<float>();
                foreach (WellDesignItem item in factorLayout)
                {
                    if (!string.IsNullOrEmpty(item.Level))
                    {
                        // Level text must be a number in invariant format, or this conversion
                        // throws.
                        float levelValue = Convert.ToSingle(item.Level, CultureInfo.InvariantCulture);
                        if (!levels.Contains(levelValue))
                        {
                            levels.Add(levelValue);
                        }
                    }
                }
                // Ascending order fixes the numbering. For example, levels 10, 2.5, 2.5 and 5
                // become [2.5, 5, 10], customnames becomes "2.5,5,10", and the ranks are 2.5→1,
                // 5→2, 10→3.
                levels.Sort();

                XmlElement factor = dom.CreateElement("factor");
                factors.AppendChild(factor);

                att = dom.CreateAttribute("levels");
                att.Value = levels.Count.ToString(CultureInfo.InvariantCulture);
                factor.Attributes.Append(att);

                att = dom.CreateAttribute("id");
                att.Value = id.ToString(CultureInfo.InvariantCulture);
                factor.Attributes.Append(att);

                att = dom.CreateAttribute("customnames");
                var stb = new StringBuilder();
                Hashtable levelIndexByValue = new Hashtable();
                int levelValueIndex = 1;
                foreach (float item in levels)
                {
                    stb.Append("," + item.ToString(CultureInfo.InvariantCulture));
                    // The key is the float re-formatted as invariant text. The later lookup uses
                    // the raw Level string, so it only finds a rank when that string already has
                    // this exact form, as the reader produces.
                    levelIndexByValue[item.ToString(CultureInfo.InvariantCulture)] = levelValueIndex;
                    levelValueIndex++;
                }
                // Drops the leading comma; a factor with no non-empty levels leaves an empty
                // string.
                att.Value = stb.Length > 0 ? stb.ToString().Substring(1) : string.Empty;
                factor.Attributes.Append(att);

                factorNameDictionary[factorName] = levelIndexByValue;
                id++;
            }


            // Layouts sit beside the design element under the template root, not inside it.
            XmlElement layerLayouts = dom.CreateElement("layouts");
            template.AppendChild(layerLayouts);

            XmlElement designLayout = dom.CreateElement("layout");
            layerLayouts.AppendChild(designLayout);

            att = dom.CreateAttribute("name");
            att.Value = design.Name;
            designLayout.Attributes.Append(att);

            XmlElement descriptionDesignLayout = dom.CreateElement("description");
            descriptionDesignLayout.InnerText = design.Description;
            designLayout.AppendChild(descriptionDesignLayout);

            XmlElement layoutFactors = dom.CreateElement("factors");
            designLayout.AppendChild(layoutFactors);

            // Numbering restarts at 1 so each layout factor reuses the id given to the same name
            // above, provided FactorNames yields the same order both times.
            int factorId = 1;
            // Factors
            foreach (string factorName in design.FactorNames)
            {
                XmlElement layoutFactor = dom.CreateElement("factor");
                layoutFactors.AppendChild(layoutFactor);

                att = dom.CreateAttribute("id");
                att.Value = factorId.ToString(CultureInfo.InvariantCulture);
                layoutFactor.Attributes.Append(att);

                WellDesignItem[] buildInDesignWellItems = design.GetFactorLayout(factorName);
                Hashtable levelValuesDictionary = (Hashtable)factorNameDictionary[factorName];
                foreach (WellDesignItem item in buildInDesignWellItems)
                {
                    // Wells without a level are left out of the layout, matching their exclusion
                    // from the level list.
                    if (!string.IsNullOrEmpty(item.Level))
                    {
                        XmlElement well = dom.CreateElement("well");
                        layoutFactor.AppendChild(well);

                        att = dom.CreateAttribute("row");
                        att.Value = item.Row;
                        well.Attributes.Append(att);

                        att = dom.CreateAttribute("column");
                        att.Value = item.Column;
                        well.Attributes.Append(att);

                        att = dom.CreateAttribute("level");
                        // Writes the 1-based rank rather than the value. For example, a well at
                        // level 10 in the example above is written as level="3".
                        att.Value = levelValuesDictionary[item.Level].ToString();
                        well.Attributes.Append(att);
                    }
                }
                factorId++;
            }

            // Nothing reaches disk before this call, so an exception while building the document
            // leaves any existing file unchanged.
            dom.Save(path);
        }

        /// <summary>
        /// Returns one string array per non-blank line, split on tabs, and rows may differ in
        /// length.
        /// </summary>
        private static String[][] ReadLines(String filename)
        {
            string fileContent;
            // Read the lines
            using (StreamReader csvReader = new StreamReader(filename))
            {
                // The whole file is read into memory before splitting.
                fileContent = csvReader.ReadToEnd();
            }

            // Splitting on CR and LF separately turns each CRLF into an extra empty entry. These,
            // along with genuinely blank lines, are skipped below.
            String[] rows = fileContent.Split('\r', '\n');
            var allRowEntries = new List<string[]>(); // Allow for dynamic sizing to accomodate all rows in file being different length
            foreach (String row in rows)
            {
                if (string.IsNullOrEmpty(row)) continue;
                string[] entries = row.Split('\t');
                allRowEntries.Add(entries);
            }
            return allRowEntries.ToArray(); // Convert to jagged array
        }
    }
}
