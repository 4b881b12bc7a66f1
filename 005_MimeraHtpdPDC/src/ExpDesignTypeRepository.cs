namespace Mimera.Htpd.PDC
{
    using System;
    using System.Collections.Generic;
    using Mimera.Htpd.DMC;
    using Mimera.Htpd.MLC;

    /// <summary>
    /// Query the templates for suitable experimental designs.
    /// </summary>
    public static class ExpDesignTypeRepository
    {
        #region ExpDesignTypes

        /// <summary>
        /// ExpDesignType collection.
        /// </summary>
        private static List<ExpDesignType> expDesignTypesCache;

        /// <summary>
        /// Gets the ExpDesignType collection.
        /// </summary>
        private static List<ExpDesignType> ExpDesignTypes
        {
            get
            {
                return expDesignTypesCache;
            }
        }

        /// <summary>
        /// Get list of experimental designs compatible with current state.
        /// </summary>
        /// <param name="workspace">Workspace with selected plate type.</param>
        /// <param name="numberOfFactors">Number of root factors to be included in design.</param>
        /// <returns>List of experimental designs.</returns>
        public static ExpDesignType[] GetDesignTypes(Workspace workspace, int numberOfFactors)
        {
            // The cache is reloaded from disk on every query, so templates edited on disk are
            // picked up without restarting.
            RefreshExpDesigns(workspace);
            List<ExpDesignType> expDesignTypes = new List<ExpDesignType>();
            if (null == workspace.Study)
            {
                return expDesignTypes.ToArray();
            }

            if (null == workspace.PlateType)
            {
                return expDesignTypes.ToArray();
            }

            PhysicalPlateTypes plateType = workspace.PlateType.Type;
            string patternType = workspace.PlateType.Pattern;
            // These plate types occupy one template placeholder for the plate folder, so a
            // template needs one more placeholder than there are root factors.
            if (plateType == PhysicalPlateTypes.ResinScreening
                || plateType == PhysicalPlateTypes.AI)
            {
                ++numberOfFactors; // Plate folder will be root factor
            }

            foreach (var designType in ExpDesignTypes)
            {
                if (designType.RequiredPlateType == plateType
                    && designType.FactorPlaceholders.Length == numberOfFactors)
                {
                    bool hasMatchingLayout = false;
                    foreach (var layout in designType.Layouts)
                    {
                        hasMatchingLayout = layout.HasPlaceholderMatchingPattern(patternType);
                        if (hasMatchingLayout)
                        {
                            break;
                        }
                    }

                    if (hasMatchingLayout)
                    {
                        expDesignTypes.Add(designType);
                    }
                }
            }

            return expDesignTypes.ToArray();
        }

        /// <summary>
        /// Reloads the ExpDesigns from the templates directory.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        public static void RefreshExpDesigns(Workspace workspace)
        {
            // This replaces the whole cache; the template added below for an opened batch is
            // rebuilt each time and is not kept across refreshes.
            expDesignTypesCache = TemplateBroker.GetExpDesignTypes(ConfigDataLocation.BasePath + @"\templates\");

            // When editing a batch opened from file, add the template that belonged to 
            // that file if it didn't already exist on disk.
            if (null != workspace && null != workspace.ExperimentalDesign)
            {
                bool found = false;
                foreach (ExpDesignType designType in expDesignTypesCache)
                {
                    if (designType.Name == workspace.ExperimentalDesign.Name)
                    {
                        found = true;
                        break;
                    }
                }

                // A batch whose template is no longer on disk still gets a matching design type,
                // so it can be edited; it is rebuilt from the design's own stored template data.
                if (false == found)
                {
                    List<FactorPlaceholder> placeholders = new List<FactorPlaceholder>();
                    for (int i = 0; i < workspace.ExperimentalDesign.Factors.Length; ++i)
                    {
                        placeholders.Add(workspace.ExperimentalDesign.GetPlaceholder(i));
                    }

                    ExpDesignType opendedDesignType = new ExpDesignType(
                        workspace.ExperimentalDesign.ExperimentalDesignType.Name,
                        workspace.ExperimentalDesign.ExperimentalDesignType.Description,
                        workspace.ExperimentalDesign.ExperimentalDesignType.RequiredPlateType,
                        workspace.ExperimentalDesign.ExperimentalDesignType.Replicates,
                        workspace.ExperimentalDesign.ExperimentalDesignType.FactorPlaceholders,
                        workspace.ExperimentalDesign.ExperimentalDesignType.Layouts,
                        workspace.ExperimentalDesign.ExperimentalDesignType.PreferredDesign);
                    expDesignTypesCache.Add(opendedDesignType);
                }
            }
        }
        #endregion
    }
}
