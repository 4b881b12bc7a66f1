namespace Mimera.Htpd.DMC
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    using Mimera.Htpd.MLC;

    /// <summary>
    /// Responisble for working with method definitions to retrieve 
    /// repeat times, plate types, plate property values, and the
    /// list of experimental design types
    /// </summary>
    public static class TemplateBroker
    {
        /// <summary>
        /// Get a list of plate type file located in the plate folder
        /// </summary>
        /// <param name="path">The path to the plate folder</param>
        /// <returns>A string of file paths</returns>
        public static string[] GetPlateTypeFiles(string path)
        {
            // get list of plate files
            var list = new List<string>();
            // Only the top folder is searched; sub-folders are not included.
            foreach (string file in Directory.GetFiles(path, "*.plate"))
            {
                list.Add(file);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Return platetype based on a file
        /// </summary>
        /// <param name="plateFilePath"> The path to the plate file</param>
        /// <returns>The plate type object</returns>
        public static PlateType GetPlateType(string plateFilePath)
        {
            var plateDoc = new XmlDocument();
            plateDoc.Load(plateFilePath);

            // A loaded document always has a root, so this is only a guard; a missing required
            // attribute below throws NullReferenceException.
            if (plateDoc.DocumentElement == null)
            {
                return null;
            }

            string name = plateDoc.DocumentElement.Attributes["name"].Value;
            string code = plateDoc.DocumentElement.Attributes["code"].Value;
            string plateTypeAttributeValue = plateDoc.DocumentElement.Attributes["type"].Value;

            var platetype = (PhysicalPlateTypes)Enum.Parse(typeof(PhysicalPlateTypes), plateTypeAttributeValue, true);
            int rows = Convert.ToInt32(plateDoc.DocumentElement.Attributes["rows"].Value, CultureInfo.InvariantCulture);
            int columns = Convert.ToInt32(plateDoc.DocumentElement.Attributes["columns"].Value, CultureInfo.InvariantCulture);
            var categories = new List<string>();

            // A double-slash path searches the whole document, not just under the root, so
            // category elements anywhere are collected.
            XmlNodeList nodes = plateDoc.DocumentElement.SelectNodes("//platecategory/category");
            if (nodes != null)
            {
                foreach (XmlNode categoryNode in nodes)
                {
                    categories.Add(categoryNode.InnerText);
                }
            }
            return new PlateType(name, code, rows, columns, categories.ToArray(), platetype);
        }

        /// <summary>
        /// Get the properties listed in the plate file
        /// </summary>
        /// <param name="plateFilePath">The path of the plate file</param>
        /// <returns>A string with properties</returns>
        public static string[] GetPlateProperties(string plateFilePath)
        {
            var plateDoc = new XmlDocument();
            plateDoc.Load(plateFilePath);

            var list = new List<string>();

            if (plateDoc.DocumentElement == null)
            {
                return list.ToArray();
            }

            XmlNodeList propNodes = plateDoc.DocumentElement.SelectNodes("//properties/property");
            if (propNodes == null)
            {
                return list.ToArray();
            }

            foreach (XmlNode propertyNode in propNodes)
            {
                list.Add(propertyNode.Attributes["name"].Value);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Load the values of the properties represented in the plate folder
        /// </summary>
        /// <param name="property">The property</param>
        /// <param name="plateFilePath">The path of the plate folder</param>
        public static void LoadPlatePropertyValues(Property property, string plateFilePath)
        {
            var plateDoc = new XmlDocument();
            plateDoc.Load(plateFilePath);

            if (plateDoc.DocumentElement == null)
            {
                return;
            }

            // The property name is put into the XPath without escaping; an apostrophe in the name
            // breaks the query.
            XmlNode node = plateDoc.DocumentElement.SelectSingleNode("//properties/property[@name='" + property.Name + "']");
            if (node == null)
            {
                return;
            }

            // Only fields that have a matching attribute element are set; fields with no match
            // keep their current values.
            foreach (PropertyFieldType field in property.Type.Fields)
            {
                XmlNode attrNode = node.SelectSingleNode("attribute[@name='" + field.Name + "']");
                if (attrNode != null)
                {
                    property.SetValue(field.Name, attrNode.InnerText);
                }
            }
        }

        /// <summary>
        /// Get all the experimental details from the tmpl files in the design folder
        /// and return a list with design detials.
        /// </summary>
        /// <param name="path">The path to the design folder</param>
        /// <returns>A List of Design templates</returns>
        public static List<ExpDesignType> GetExpDesignTypes(string path)
        {
            var designTypes = new List<ExpDesignType>();
            foreach (string file in Directory.GetFiles(path, "*.tmpl"))
            {
                // Templates that fail validation are skipped silently, so the result can hold
                // fewer entries than there are files; other exceptions still propagate.
                try
                {
                    ExpDesignType design = GetExpDesignType(file);
                    designTypes.Add(design);
                }
                catch (InvalidConfigurationException)
                {
                }
            }

            return designTypes;
        }

        /// <summary>
        /// Get the design information based on a provided tmpl file
        /// </summary>
        /// <param name="filePath">The path to the design file</param>
        /// <returns>The experimental design</returns>
        public static ExpDesignType GetExpDesignType(string filePath)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(filePath);
           
                if (doc.DocumentElement == null)
                {
                    return null;
                }

                // The design element must be a direct child of the root; if it is missing, the
                // next line throws NullReferenceException, which is not wrapped.
                var designNode = doc.DocumentElement.SelectSingleNode("design");

                string name = designNode.Attributes["name"].Value;
                string repeat = designNode.Attributes["replicates"].Value;
                var plateType = (PhysicalPlateTypes)Enum.Parse(typeof(PhysicalPlateTypes), designNode.Attributes["type"].Value, true);
                bool preferred = Boolean.Parse(designNode.Attributes["preferred"].Value);
                string description = doc.DocumentElement.SelectSingleNode("design/description").InnerText;

                var list = new List<FactorPlaceholder>();
                XmlNodeList factorNodes = doc.DocumentElement.SelectNodes("design/factors/factor");
                if (factorNodes != null)
                {
                    foreach (XmlNode factorNode in factorNodes)
                    {
                        int id = Int32.Parse(factorNode.Attributes["id"].Value, CultureInfo.InvariantCulture);

                        // Factor ids must run 1, 2, 3… in document order; for example ids 1, 3 are
                        // rejected at the second factor.
                        if (id != list.Count + 1)
                        {
                            throw new InvalidConfigurationException("Factor placeholder id's out of order");
                        }

                        int numberOfLevels = Int32.Parse(factorNode.Attributes["levels"].Value, CultureInfo.InvariantCulture);

                        // Level counts must not increase from one factor to the next: 3, 3, 2 is
                        // accepted, 2, 3 is rejected.
                        if (list.Count > 0 && numberOfLevels > list[list.Count - 1].Levels)
                        {
                            throw new InvalidConfigurationException("Factor placeholders are out of order; number of factor levels must be non-increasing");
                        }

                        var factor = new FactorPlaceholder(id, numberOfLevels);

                        list.Add(factor);
                    }
                }

                // Layouts are read from the same document as the design.
                return new ExpDesignType(name, description, plateType, repeat, list.ToArray(), GetPlateLayouts(doc), preferred);
            }
            catch (XmlException e)
            {
                throw new InvalidConfigurationException("Invalid design/layout file", e);
            }
            catch (FormatException e)
            {
                throw new InvalidConfigurationException("Invalid design/layout file", e);
            }
        }

        /// <summary>
        /// The get plate layouts.
        /// </summary>
        /// <param name="filePath"> The file path.</param>
        /// <returns>The <see cref="PlateLayout[]"/>.</returns>
        public static PlateLayout[] GetPlateLayouts(string filePath)
        {
            // A missing file gives an empty array rather than an exception.
            if (File.Exists(filePath) == false)
            {
                return new PlateLayout[0];
            }

            var layoutDoc = new XmlDocument();
            layoutDoc.Load(filePath);

            if (layoutDoc.DocumentElement == null)
            {
                return new PlateLayout[0];
            }

            return GetPlateLayouts(layoutDoc);
        }

        /// <summary>
        /// The get plate layouts.
        /// </summary>
        /// <param name="doc"> The doc.</param>
        /// <returns>The <see cref="PlateLayout[]"/>.</returns>
        private static PlateLayout[] GetPlateLayouts(XmlDocument doc)
        {
            var layouts = new List<PlateLayout>();
            // A double-slash path matches layout elements at any depth.
            XmlNodeList layoutNodes = doc.DocumentElement.SelectNodes("//layout");

            if (layoutNodes != null)
            {
                foreach (XmlNode node in layoutNodes)
                {
                    var layoutdoc = new XmlDocument();

                    // Each layout is copied into its own document so that PlateLayout sees the
                    // layout element as the root.
                    layoutdoc.LoadXml(node.OuterXml);

                    var layout = new PlateLayout(layoutdoc);
                    layouts.Add(layout);
                }
            }

            return layouts.ToArray();
        }
    }
}
