/*
 * Describes one factor slot on the factor-levels overview: the factor's name, a one-line summary
 * of its configured levels, whether those levels are valid, and its min/max range. Init binds the
 * slot to a factor, or to null for an unused slot. It then looks up the factor's placeholder and
 * caches range pairs in minMaxArray. UpdateFactorLevelValues saves an edited configuration and
 * rebuilds that cache. The shape of the cache follows the design: one pair with no root factor,
 * one pair per root level with a root factor, and, for HIC root factors, pairs per root level, per
 * root and sub level, or a single pair. Each query opens its own FactorLevelService or
 * ValidationService on the workspace and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using System.Globalization;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class FactorLevelsDataProvider : BaseDataProvider, IExperimentalFactorLevelOverview, IDisposable
    {
        /// <summary>
        /// Null when the slot is unused. IsRangeDefined, RangeMin and RangeMax read minMaxArray[0],
        /// so they need Init with a non-null factor first, because an unused slot has an empty
        /// array.
        /// </summary>
        private Factor currentFactor;
        private FactorPlaceholder currentPlaceholder;
        /// <summary>
        /// Built by GenerateMinMaxArray. The range properties read only its first pair.
        /// </summary>
        private MinMaxValue[] minMaxArray;
        /// <summary>
        /// The master provider passes 1 to 4. The value is handed on to each configuration
        /// provider.
        /// </summary>
        private int factorNumber;

        public FactorLevelsDataProvider(Workspace workspace, int factorNumber)
        {
            Workspace = workspace;
            this.factorNumber = factorNumber;
        }

        /// <summary>
        /// A new configuration provider is built on every read. Edits made in it reach the
        /// workspace only when it is passed back to UpdateFactorLevelValues.
        /// </summary>
        public IExperimentalFactorConfig ConfigDataProvider
        {
            get
            {
                ExperimentalDesignFactorLevelConfigurationDataProvider configurationDataProvider = new ExperimentalDesignFactorLevelConfigurationDataProvider(Workspace);
                configurationDataProvider.Init(currentFactor);
                configurationDataProvider.FactorNumber = factorNumber;

                return configurationDataProvider;
            }
        }
        public bool HasRootFactor
        {
            get
            {
                using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign))
                {
                    return service.HasRootFactor;
                }
            }
        }
        public string FactorName
        {
            get
            {
                if (!IsInUse)
                {
                    return "<Not used>";
                }
                return currentFactor.Name;
            }
        }
        public string FactorValueString
        {
            get
            {
                if (!IsInUse)
                {
                    return "";
                }
                return GetFactorValueString();
            }
        }
        public bool IsNotConfigured
        {
            get
            {
                if (!IsInUse)
                {
                    return false;
                }

                using (ValidationService service = new ValidationService(Workspace))
                {
                    // True when validation finds any invalid level for this factor. An unused slot
                    // reports false above.
                    return !service.CheckIfAllFactorLevelsAreValid(currentFactor);
                }
            }
        }
        public bool IsInUse
        {
            get
            {
                return currentFactor != null;
            }
        }
        public bool IsRangeDefined
        {
            get
            {
                float min = minMaxArray[0].Min;
                float max = minMaxArray[0].Max;

                // A range counts as defined only when neither bound of the first pair is NaN.
                return !float.IsNaN(min) && !float.IsNaN(max);
            }
        }
        public float RangeMin
        {
            get { return minMaxArray[0].Min; }
        }
        public float RangeMax
        {
            get { return minMaxArray[0].Max; }
        }

        public void UpdateFactorLevelValues(IExperimentalFactorConfig dataProvider)
        {
            // Only providers of the type built by ConfigDataProvider are accepted. Any other
            // implementation is silently ignored.
            ExperimentalDesignFactorLevelConfigurationDataProvider exLowDataProvider = dataProvider as ExperimentalDesignFactorLevelConfigurationDataProvider;

            if (exLowDataProvider == null)
            {
                return;
            }

            // The values are saved before the cache is rebuilt, so the new ranges are the ones
            // read.
            exLowDataProvider.SaveToWorkspace();
            GenerateMinMaxArray();
            PerformRefresh();
        }

        public void Init(Factor factor)
        {
            currentFactor = factor;
            // The placeholder is looked up in the workspace design by the factor's PlaceholderId,
            // so a non-null factor needs a workspace design.
            currentPlaceholder = factor == null ? null : Workspace.ExperimentalDesign.GetPlaceholder(factor.PlaceholderId);
            GenerateMinMaxArray();
            PerformRefresh();
        }

        /// <summary>
        /// Example: without a HIC root factor but with a root factor of 3 levels, the list holds 3
        /// pairs read at level indices 1 to 3. Without any root factor it holds one pair.
        /// </summary>
        private void GenerateMinMaxArray()
        {
            List<MinMaxValue> list = new List<MinMaxValue>();
            if (currentFactor != null)
            {
                using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign))
                {
                    if (service.HasHICRootFactor)
                    {
                        if (service.WhetherPlateTypeIsScreening())
                        {
                            GenerateMinMaxArrayForFactorInScreeningHicPlate(list, service);
                        }
                        else
                        {
                            GenerateMinMaxArrayForFactorInSingleMediumHicPlate(list, service);
                        }
                    }
                    else if (service.HasRootFactor && !service.HasHICRootFactor)
                    {
                        Factor rootFactor = service.RootFactor;
                        int numLevels = service.GetNumberOfLevels(rootFactor);
                        for (int levelIdx = 1; levelIdx <= numLevels; levelIdx++)
                        {
                            float min = service.GetRangeMinValue(currentFactor.PlaceholderId, levelIdx);
                            float max = service.GetRangeMaxValue(currentFactor.PlaceholderId, levelIdx);
                            list.Add(new MinMaxValue(min, max));
                        }
                    }
                    else
                    {
                        float min = service.GetRangeMinValue(currentFactor.PlaceholderId);
                        float max = service.GetRangeMaxValue(currentFactor.PlaceholderId);
                        list.Add(new MinMaxValue(min, max));
                    }
                }
            }
            minMaxArray = list.ToArray();
        }

        /// <summary>
        /// The HIC design root itself gets one pair per root level. Any other factor gets one pair
        /// per root and sub level, in root-major order. For example, 2 root levels and 3 HIC root
        /// levels give 6 pairs: (1,1), (1,2), (1,3), (2,1), and so on.
        /// </summary>
        private void GenerateMinMaxArrayForFactorInScreeningHicPlate(List<MinMaxValue> list, FactorLevelService service)
        {
            Factor rootFactor = service.RootFactor;
            int numLevels = service.GetNumberOfLevels(rootFactor);

            for (int rootLevelIdx = 1; rootLevelIdx <= numLevels; rootLevelIdx++)
            {
                if (currentFactor == service.RootFactorInHicDesign)
                {
                    float min = service.GetRangeMinValue(currentFactor.PlaceholderId, rootLevelIdx);
                    float max = service.GetRangeMaxValue(currentFactor.PlaceholderId, rootLevelIdx);
                    list.Add(new MinMaxValue(min, max));
                }
                else
                {
                    int levels = service.GetNumberOfLevels(service.RootFactorInHicDesign);
                    for (int subLevelIdx = 1; subLevelIdx <= levels; subLevelIdx++)
                    {
                        float min = service.GetRangeMinValue(currentFactor.PlaceholderId, rootLevelIdx, subLevelIdx);
                        float max = service.GetRangeMaxValue(currentFactor.PlaceholderId, rootLevelIdx, subLevelIdx);
                        list.Add(new MinMaxValue(min, max));
                    }
                }
            }
        }

        /// <summary>
        /// The HIC design root itself gets a single pair, read through the getters that skip the
        /// root-factor check. Any other factor gets one pair per root level.
        /// </summary>
        private void GenerateMinMaxArrayForFactorInSingleMediumHicPlate(List<MinMaxValue> list, FactorLevelService service)
        {
            if (currentFactor == service.RootFactorInHicDesign)
            {
                float min = service.GetRangeMinValueIgnoreHasRootFactorCheck(currentFactor.PlaceholderId);
                float max = service.GetRangeMaxValueIgnoreHasRootFactorCheck(currentFactor.PlaceholderId);
                list.Add(new MinMaxValue(min, max));
            }
            else
            {
                Factor rootFactor = service.RootFactor;
                int numLevels = service.GetNumberOfLevels(rootFactor);
                for (int levelIdx = 1; levelIdx <= numLevels; levelIdx++)
                {
                    float min = service.GetRangeMinValue(currentFactor.PlaceholderId, levelIdx);
                    float max = service.GetRangeMaxValue(currentFactor.PlaceholderId, levelIdx);
                    list.Add(new MinMaxValue(min, max));
                }
            }
        }

        /// <summary>
        /// Checked in priority order: not configured, then any root factor ("Multiple values
        /// configured"), then a defined range shown as "min to max unit" in invariant culture, and
        /// otherwise a list of every level. For example, 2 levels of a two-field type give "a b, c
        /// d".
        /// </summary>
        private string GetFactorValueString()
        {
            if (IsNotConfigured)
            {
                return "Not configured yet";
            }

            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign))
            {
                if (service.HasRootFactor)
                {
                    return "Multiple values configured";
                }

                if (IsRangeDefined)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} to {1} {2}", RangeMin, RangeMax, currentFactor.Unit);
                }

                StringBuilder sb = new StringBuilder();
                // Level columns run from 1 to Levels inclusive.
                for (int col = 1; col < currentPlaceholder.Levels + 1; col++)
                {
                    StringBuilder innerSb = new StringBuilder();
                    foreach (PropertyFieldType field in currentFactor.Type.Fields)
                    {
                        innerSb.Append(" " + service.GetValue(currentFactor, field.Index, col, ValueFormat.ForDisplay));
                    }
                    // Substring(1) drops the leading space of the first field. Substring(2) below
                    // drops the leading ", " of the first level.
                    sb.Append(", " + innerSb.ToString().Substring(1));
                }

                return sb.ToString().Substring(2);
            }
        }

        /// <summary>
        /// This provider holds nothing of its own to release beyond what the base handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            base.Dispose(disposing);
        }

        private struct MinMaxValue
        {
            public readonly float Min;
            public readonly float Max;

            public MinMaxValue(float min, float max)
            {
                Min = min;
                Max = max;
            }
        }
    }
}
