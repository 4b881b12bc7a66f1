/*
 * Reads XML configuration files through XmlDocument and XPath and builds MLC objects from them:
 * study types with their factors, plate-category to study-type groupings, property types, per-step
 * default repeat values and property-to-phase binding maps. Each public method loads its own file,
 * so there is no shared state and no required call order. XmlException and FormatException are
 * wrapped in InvalidConfigurationException. GetPlateCategoryMappings wraps every exception, while
 * the other methods let file errors, ArgumentException from Enum.Parse, OverflowException from
 * Int32.Parse and NullReferenceException from a missing attribute pass through unchanged.
 */
namespace Mimera.Htpd.DMC
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;


    using Mimera.Htpd.MLC;

    using Mimera.Htpd.XSerializer;

    /// <summary>
    /// Responsible for reading configuration files that MetaXpress DataDefintion Services
    /// uses to get configuration information about StudyTypes, PriorStudyType, and Properties
    /// and factors.
    /// </summary>
    public static class DataConfigBroker
    {
        /// <summary>
        /// Get a list of StudyTypes from the StudyTypes.xml file
        /// </summary>
        /// <param name="path">
        /// The full path to the studyTypes.xml file
        /// </param>
        /// <exception cref="InvalidConfigurationException">
        /// Thrown when file is not valid (or is empty).
        /// The exception passes along InnerException information
        /// </exception>
        /// <returns>
        /// List of StudyTypes
        /// </returns>
        public static Mimera.Htpd.MLC.StudyType[] GetStudyTypes(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                List<Mimera.Htpd.MLC.StudyType> studyTypes = new List<Mimera.Htpd.MLC.StudyType>();
                XmlNodeList studyTypeNodes = doc.SelectNodes("//studies/study");
                if (studyTypeNodes == null)
                {
                    return studyTypes.ToArray();
                }

                foreach (XmlNode studyTypeNode in studyTypeNodes)
                {
                    // The name, default and type attributes are required, and a missing one makes
                    // .Value throw NullReferenceException. Boolean.Parse accepts only true or
                    // false, ignoring case, and throws FormatException for anything else.
                    string name = studyTypeNode.Attributes["name"].Value;
                    bool defaultStudyType = Boolean.Parse(studyTypeNode.Attributes["default"].Value);
                    string type = studyTypeNode.Attributes["type"].Value;
                    // The plate type name is matched case-sensitively here, unlike the phase names
                    // below, and an unknown name throws ArgumentException.
                    PhysicalPlateTypes physicalPlateType = (PhysicalPlateTypes)Enum.Parse(typeof(PhysicalPlateTypes), type);
                    // A study without a description child makes SelectSingleNode return null, so
                    // InnerText throws.
                    string description = studyTypeNode.SelectSingleNode("description").InnerText;

                    Mimera.Htpd.MLC.StudyType studyType = new Mimera.Htpd.MLC.StudyType(name, description, defaultStudyType, physicalPlateType);
                    studyTypes.Add(studyType);


                    // The relative path reads only the factors of this study element, so factors
                    // from other studies are not mixed in.
                    XmlNodeList factorNodes = studyTypeNode.SelectNodes("factors/factor");
                    if (factorNodes == null)
                    {
                        continue;
                    }

                    foreach (XmlNode factorNode in factorNodes)
                    {
                        string factorName = factorNode.Attributes["name"].Value;

                        XmlAttribute orderAttribute = factorNode.Attributes["order"];
                        // A factor without an order attribute gets 100. An order such as "5" is
                        // parsed with invariant culture; non-numeric text throws FormatException,
                        // which is wrapped, and an out-of-range number throws OverflowException,
                        // which is not.
                        int order = 100;
                        if (orderAttribute != null)
                        {
                            order = Int32.Parse(orderAttribute.Value, CultureInfo.InvariantCulture);
                        }

                        // Both masks start at zero and collect one flag per phase by OR, so
                        // ExpProtocolStepTypes serves as a bit-flag set.
                        ExpProtocolStepTypes validSteps = 0;
                        ExpProtocolStepTypes defaultValidSteps = 0;

                        XmlNodeList stepNodes = factorNode.SelectNodes("phase");
                        if (stepNodes == null)
                        {
                            // Taking this branch means the factor is never added to the study
                            // type.
                            continue;
                        }

                        // I have to iterate through the stepNodes buffer
                        // to calculate all valid steps. I who them to build
                        // the studyTypeFactor
                        foreach (XmlNode stepNode in stepNodes)
                        {
                            // Phase names are matched case-insensitively. Example: two phase
                            // elements that parse to flags A and B, with default true and false,
                            // give validSteps = A|B and defaultValidSteps = A.
                            var stepType = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), stepNode.Attributes["name"].Value, true);
                            validSteps = validSteps | stepType;

                            // Every phase element needs a default attribute. A repeated phase name
                            // only sets the same bit again.
                            if (Boolean.Parse(stepNode.Attributes["default"].Value))
                            {
                                defaultValidSteps = defaultValidSteps | stepType;
                            }
                        }

                        var studyTypeFactor = new StudyTypeFactor(factorName, validSteps, defaultValidSteps, order);
                        studyType.AddFactor(studyTypeFactor);
                    }
                }
                return studyTypes.ToArray();
            }
            catch (XmlException e)
            {
                throw new InvalidConfigurationException("Invalid StudyTypes configuration", e);
            }
            catch (FormatException e)
            {
                throw new InvalidConfigurationException("Invalid StudyTypes configuration", e);
            }

        }

        /// <summary>
        /// Each PlateCategoryStudyType element yields one PlateCategory. That category holds the
        /// Name attribute of every Plate under any of its PlateCategoryName children, together with
        /// the study types listed under its studies/study children.
        /// </summary>
        public static PlateCategoriesStudyTypes GetPlateCategoryMappings(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                PlateCategoriesStudyTypes plateCategories = new PlateCategoriesStudyTypes();
                PlateCategory platecategory = new PlateCategory();


                XmlNodeList platecategoryStudyTypesNodes = doc.SelectNodes("//PlateCategoryStudyTypes/PlateCategoryStudyType");
                if (platecategoryStudyTypesNodes == null)
                {
                    return plateCategories;
                }

                foreach (XmlNode eachNode in platecategoryStudyTypesNodes)
                {
                    // These lists are new for each element, so plates and study types do not carry
                    // over from one category to the next.
                    List<string> plateNameValues = new List<string>();
                    List<Mimera.Htpd.MLC.StudyType> studyTypes = new List<Mimera.Htpd.MLC.StudyType>();

                    XmlNodeList plateCategoryNameNodes = eachNode.SelectNodes("PlateCategoryName");
                    if (plateCategoryNameNodes == null)
                    {
                        continue;
                    }

                    // Plates from several PlateCategoryName children are merged into one flat
                    // list, and duplicate names are kept.
                    foreach (XmlNode eachPlateCategoryNameNode in plateCategoryNameNodes)
                    {
                        XmlNodeList plateNodes = eachPlateCategoryNameNode.SelectNodes("Plate");
                        if (plateNodes == null)
                            continue;
                        foreach (XmlNode eachPlateNode in plateNodes)
                        {
                            plateNameValues.Add(eachPlateNode.Attributes["Name"].Value.ToString());

                        }

                    }

                    XmlNodeList studyTypeNodes = eachNode.SelectNodes("studies/study");
                    if (studyTypeNodes == null)
                    {
                        // This returns instead of continuing, so the result holds the categories
                        // built so far and skips this element and every later one.
                        return plateCategories;
                    }

                    foreach (XmlNode studyTypeNode in studyTypeNodes)
                    {
                        string name = studyTypeNode.Attributes["name"].Value;
                        bool defaultStudyType = Boolean.Parse(studyTypeNode.Attributes["default"].Value);
                        string type = studyTypeNode.Attributes["type"].Value;
                        PhysicalPlateTypes physicalPlateType = (PhysicalPlateTypes)Enum.Parse(typeof(PhysicalPlateTypes), type);
                        string description = studyTypeNode.SelectSingleNode("description").InnerText;

                        var studyType = new Mimera.Htpd.MLC.StudyType(name, description, defaultStudyType, physicalPlateType);
                        studyTypes.Add(studyType);

                        XmlNodeList factorNodes = studyTypeNode.SelectNodes("factors/factor");
                        if (factorNodes != null)
                        {
                            // Factors on this path go through GetStudyTypeFactors, which applies
                            // the same order default and phase masks as the inline loop in
                            // GetStudyTypes.
                            GetStudyTypeFactors(studyType, factorNodes);
                        }
                    }
                    // Each element gets its own PlateCategory, appended in document order.
                    platecategory = new PlateCategory();
                    platecategory.Platecategories = plateNameValues;
                    platecategory.PlateStudyTypes = studyTypes;
                    plateCategories.PlateCategories.Add(platecategory);

                }
                return plateCategories;
            }
            catch (XmlException e)
            {
                throw new InvalidConfigurationException("Invalid StudyTypes configuration XML Exception", e);
            }
            catch (FormatException e)
            {
                throw new InvalidConfigurationException("Invalid StudyTypes configuration XML Format Exception", e);
            }
            catch (Exception e)
            {
                // Because of this catch, ArgumentException from Enum.Parse, OverflowException and
                // NullReferenceException from a missing attribute or description also surface from
                // this method as InvalidConfigurationException.
                throw new InvalidConfigurationException("Invalid StudyTypes configuration Generic Exception", e);
            }

        }
        /// <summary>
        /// Adds one StudyTypeFactor to studyType for each factor element, using the same rules as
        /// the factor loop in GetStudyTypes. The only caller passes a checked non-null list and a
        /// newly built study type, so the guard does not fire from there. Exceptions thrown here
        /// reach that caller's catch blocks.
        /// </summary>
        private static void GetStudyTypeFactors(Mimera.Htpd.MLC.StudyType studyType, XmlNodeList factorNodes)
        {

            if (factorNodes == null || studyType == null)
            {
                throw new ArgumentNullException(" Null Arguments in the GetStudyTypeFactors function");
            }
            foreach (XmlNode factorNode in factorNodes)
            {
                string factorName = factorNode.Attributes["name"].Value;

                XmlAttribute orderAttribute = factorNode.Attributes["order"];
                int order = 100;
                if (orderAttribute != null)
                {
                    order = Int32.Parse(orderAttribute.Value, CultureInfo.InvariantCulture);
                }

                ExpProtocolStepTypes validSteps = 0;
                ExpProtocolStepTypes defaultValidSteps = 0;

                XmlNodeList stepNodes = factorNode.SelectNodes("phase");
                if (stepNodes == null)
                {
                    continue;
                }

                // I have to iterate through the stepNodes buffer
                // to calculate all valid steps. I who them to build
                // the studyTypeFactor
                foreach (XmlNode stepNode in stepNodes)
                {
                    var stepType = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), stepNode.Attributes["name"].Value, true);
                    validSteps = validSteps | stepType;

                    if (Boolean.Parse(stepNode.Attributes["default"].Value))
                    {
                        defaultValidSteps = defaultValidSteps | stepType;
                    }
                }

                var studyTypeFactor = new StudyTypeFactor(factorName, validSteps, defaultValidSteps, order);
                studyType.AddFactor(studyTypeFactor);
            }

        }
        /// <summary>
        /// Get the list of properties and factors used in StudyTypes.xml from factors.xml.
        /// </summary>
        /// <param name="path">
        /// The full path to the factors.xml file
        /// </param>
        /// <returns>
        /// List of property and factor types.
        /// </returns>
        public static Mimera.Htpd.MLC.PropertyType[] GetPropertyTypes(string path)
        {
            try
            {
                // The using block disposes the reader even when deserialization throws.
                using (XSerializeReader reader = new XSerializeReader(path))
                {
                    List<Mimera.Htpd.MLC.PropertyType> propertyTypes = new List<Mimera.Htpd.MLC.PropertyType>();
                    // This method reads through the reader's current node instead of an
                    // XmlDocument. The descendant search finds factor elements under any factors
                    // element.
                    XmlNodeList factorNodes = reader.CurrentNode.SelectNodes("//factors/factor");
                    foreach (XmlNode factorNode in factorNodes)
                    {
                        // CreateAndDeserialize is called with the reader pointed at the factor,
                        // and SetPreviousNode is called after each one before the next factor is
                        // selected.
                        reader.SetCurrentNode(factorNode);
                        propertyTypes.Add(Mimera.Htpd.MLC.PropertyType.CreateAndDeserialize(reader));
                        reader.SetPreviousNode();
                    }
                    return propertyTypes.ToArray();
                }
            }
            catch (XmlException e)
            {
                throw new InvalidConfigurationException("Invalid PropertyTypes configuration", e);
            }
            catch (FormatException e)
            {
                throw new InvalidConfigurationException("Invalid PropertyTypes configuration", e);
            }

        }

        /// <summary>
        /// Get the default repeat value in a time lapse step
        /// </summary>
        /// <param name="path">
        /// The full path to the stepTypes.xml file
        /// </param>
        /// <param name="stepTypeName">
        /// The name of the step type for which retrieve the default value of the repeat 
        /// </param>
        /// <returns>
        /// The default repeat value, or "0" when none is defined.
        /// </returns>
        public static string GetDefaultRepeatForStepType(string path, string stepTypeName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                // The step type name is placed into the XPath between single quotes and compared
                // exactly, case included. An unknown name gives "0" instead of an error.
                XmlNode stepTypeNode = doc.SelectSingleNode("//steptypes/steptype[@name='" + stepTypeName + "']"); // NON-NLS
                if (stepTypeNode == null)
                {
                    return "0";
                }

                // The value is returned as text with no numeric check. A matching steptype without
                // a defaultsteps attribute throws NullReferenceException, which is not wrapped.
                string defaultRepeatValue = stepTypeNode.Attributes["defaultsteps"].Value;
                if (string.IsNullOrEmpty(defaultRepeatValue))
                {
                    defaultRepeatValue = "0";
                }

                return defaultRepeatValue;
            }
            catch (XmlException e)
            {
                throw new InvalidConfigurationException("Invalid DefaultRepeatForStepType configuration", e);
            }
            catch (FormatException e)
            {
                throw new InvalidConfigurationException("Invalid DefaultRepeatForStepType configuration", e);
            }
        }

        /// <summary>
        /// Get the list of property name to phase linking (defaultbinding)
        /// </summary>
        /// <param name="path">
        /// The full path to the steptypes.xml file
        /// </param>
        /// <returns>
        /// List of property-phase mappings
        /// </returns>
        public static StepPropertyMap[] GetStepPropertyMappings(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
 
                List<StepPropertyMap> stepPropertyMaps = new List<StepPropertyMap>();
                XmlNodeList stepTypeNodes = doc.SelectNodes("//steptypes/steptype");
                if (stepTypeNodes == null)
                {
                    return stepPropertyMaps.ToArray();
                }

                foreach (XmlNode stepTypeNode in stepTypeNodes)
                {
                    // The steptype's name attribute is parsed case-insensitively as the phase.
                    var phase = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), stepTypeNode.Attributes["name"].Value, true);

                    // Only factor elements directly under each steptype are read.
                    XmlNodeList factorNodes = stepTypeNode.SelectNodes("factor");
                    if (factorNodes == null)
                    {
                        continue;
                    }

                    foreach (XmlNode factorNode in factorNodes)
                    {
                        string name = factorNode.Attributes["name"].Value;
                        // The binding type comes from the element's inner text, not from an
                        // attribute, and is matched case-insensitively.
                        var bindingType = (PropertyPhaseBindingType)Enum.Parse(typeof(PropertyPhaseBindingType), factorNode.InnerText, true);
                        // One map is created for each factor element, so a property listed under
                        // several steptypes yields several maps, one per phase, in document order.
                        var map = new StepPropertyMap(name, phase, bindingType);

                        stepPropertyMaps.Add(map);
                    }
                   }
                return stepPropertyMaps.ToArray();
            }
            catch (XmlException e)
            {
                throw new InvalidConfigurationException("Invalid StepPropertyMappings configuration", e);
            }
            catch (FormatException e)
            {
                throw new InvalidConfigurationException("Invalid StepPropertyMappings configuration", e);
            }

        }

    }

}
