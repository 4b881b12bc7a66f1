using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using MLC = Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
    public sealed class ExpConditionMap : IDisposable
    {
        const string mementoPrefix = "@";
        const int levelWidth = 3; // width of level field in tag
        const char missingLevel = '*'; // used in tag for factors missing for some wells
        
        string tagPrefix; // identifies the identity of the map
        MLC.Factor[] factors;
        string[] wells;
        string[] conditionTags;

        Dictionary<string, List<string>> wellsByCondition; // condition tags to well names
        Dictionary<string, string> conditionByWell; // well names to condition tag

        #region Constructor

        /// <summary>
        /// Instances are only built through the static Create methods, which fill every field.
        /// </summary>
        ExpConditionMap()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Implements Dispose() method of IDisposable interface.
        /// <para>Releases all resources used by this instance.</para>
        /// </summary>
        /// <remarks>Call Dispose() when you are finished using the ExpConditionMap.
        /// After calling Dispose() you need to create a new instance to be able to use ExpConditionMap</remarks>
        public void Dispose()
        {
            // Releasing the arrays and dictionaries makes any further lookup on this instance
            // throw.
            this.tagPrefix = String.Empty;
            this.factors = null;
            this.wells = null;
            this.conditionTags = null;
            this.wellsByCondition = null;
            this.conditionByWell = null;
        }

        public MLC.Factor[] Factors
        {
            get { return this.factors; }
        }

        public string[] ConditionTags
        {
            get { return this.conditionTags; }
        }

        public string[] Wells
        {
            get { return this.wells; }
        }

        public static string MementoPrefix
        {
            get { return mementoPrefix; }
        }

        public string[] GetWellsByConditionTag(string conditionTag)
        {
            try
            {
                // Returns a copy, so callers cannot change the map's own list of wells.
                return this.wellsByCondition[conditionTag].ToArray();
            }
            catch (KeyNotFoundException)
            {
                throw new ArgumentException("Invalid condition tag", "conditionTag");
            }
        }

        public string GetConditionTagByWell(string well)
        {
            try
            {
                return this.conditionByWell[well];
            }
            catch (KeyNotFoundException)
            {
                throw new ArgumentException("Invalid well", "well");
            }
        }

        public int? GetFactorLevelByWell(MLC.Factor factor, string well)
        {
            string conditionTag = this.GetConditionTagByWell(well);
            return this.GetFactorLevelByCondition(factor, conditionTag);
        }

        public int? GetFactorLevelByCondition(MLC.Factor factor, string conditionTag)
        {
            // Find the numeric code corresponding to the factor
            int factorNum = Array.IndexOf(this.factors, factor);
            if (factorNum < 0) throw new ArgumentException("Factor not included in the condition map", "factor");

            // Safety check for tag and map type
            if (!conditionTag.StartsWith(this.tagPrefix, StringComparison.Ordinal))
                throw new ArgumentException("Tag type mismatch", "conditionTag");

            try
            {
                // Each factor occupies levelWidth characters in factor order after the prefix,
                // e.g. prefix "F", factorNum 2 and levelWidth 3 give the field at index 7 of
                // length 3.
                string levelDesc = conditionTag.Substring(this.tagPrefix.Length + factorNum * levelWidth, levelWidth);
                // A missing level is written as all '*' characters, so testing the first one is
                // enough.
                if (levelDesc[0] == missingLevel)
                    return null;
                else
                    return int.Parse(levelDesc, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new ArgumentException("Malformed condition tag", "conditionTag");
            }
        }

        /// <summary>
        /// Returns condition values packed into a string.
        /// It is the only way to obtain "memento" string which can safely be stored in
        /// a well annotation variable (on the other hand, the library let the user derive
        /// the memento strings directly without restrictions). 
        /// </summary>
        /// <param name="values">consists of pairs of condition tags and corresponding value strings.
        /// Dictionary should not contain duplicates, use an empty dictionary for empty result.</param>
        /// <returns>String with "@A|val1|val2||val4|..." where each value stands for value of the
        /// corresponding condition of the map.</returns>
        public string PackValues(Dictionary<string, string> values)
        {
            
            foreach (string k in values.Keys)
            {
                // Raise malformed input error
                if (Array.BinarySearch(this.conditionTags, k) < 0)
                    throw new ArgumentException("Invalid condition tag: " + k, "values");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(mementoPrefix);
            sb.Append(this.tagPrefix);
            sb.Append('|');
            // Values are written in the order of conditionTags, one field per tag, so the position
            // of a field is what names its condition; a tag with no entry still gets an empty
            // field.
            foreach (string t in this.conditionTags)
            {
                if(values.ContainsKey(t))
                {
                    // Regex.Escape turns a '|' inside a value into "\|", so the separator only
                    // ever appears unescaped between fields; UnpackValues skips the character
                    // after each backslash for the same reason.
                    sb.Append(Regex.Escape(values[t]));
                }
                sb.Append('|');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a dictionary condition tag to value from the "memento" string.
        /// </summary>
        /// <remarks>
        /// All values in the "memento" must belong to the current map, otherwise
        /// the exception is thrown.
        /// If the memento is empty return empty dictionary.
        /// </remarks>
        public Dictionary<string, string> UnpackValues(string memento)
        {
            if (memento.Length == 0)
            {
                return new Dictionary<string, string>();
            }
            // The map's prefix makes a memento packed by a full, loading or visible map unreadable
            // by the other kinds.
            string typeIdPrefix = mementoPrefix + this.tagPrefix + '|';
            // Raise exception if memento was not appropriately generated
            if (!memento.StartsWith(typeIdPrefix, StringComparison.Ordinal))
                throw new ArgumentException("Exp condition type mismatch/invalid memento", "memento");

            Dictionary<string, string> result = new Dictionary<string, string>();
            int beginIdx = typeIdPrefix.Length;
            foreach (string k in this.conditionTags)
            {
                // Find the end of the substring
                int endIdx = beginIdx;
                // A backslash always starts a two-character escape, so the character after it is
                // stepped over and an escaped '|' never ends the field.
                while (endIdx < memento.Length && memento[endIdx] != '|')
                {
                    if (memento[endIdx] == '\\')
                    {
                        endIdx++;
                    }
                    endIdx++;
                }
                // Raise exception if the string is invalid
                if (endIdx >= memento.Length)
                    throw new ArgumentException("Invalid memento", "memento");

                // An empty field is left out of the result instead of being stored as an empty
                // string, so a value packed as "" does not come back.
                if (beginIdx < endIdx)
                {
                    result[k] = Regex.Unescape(memento.Substring(beginIdx, endIdx - beginIdx));
                }

                beginIdx = endIdx + 1;
            }

            // After the last condition the parse must land exactly on the end; extra text means
            // the memento was packed for a map with more conditions.
            if (beginIdx != memento.Length)
                throw new ArgumentException("Invalid memento", "memento");
            return result;
        }

        /// <summary>
        /// Returns a value from the "memento" string which "belongs" to the provided condition.
        /// </summary>
        /// <remarks>
        /// Throws exception if the "memento" does not belong to this condition map.
        /// Returns null if memento does not provide a corresponding value.
        /// </remarks>
        /// <exception cref="ArgumentException">not valid memento or condition</exception>
        public string UnpackValue(string memento, string conditionTag)
        {
            if (memento.Length == 0)
            {
                return null;
            }
            string typeIdPrefix = mementoPrefix + this.tagPrefix + '|';
            // Raise exception if memento was not appropriately generated
            if (!memento.StartsWith(typeIdPrefix, StringComparison.Ordinal))
                throw new ArgumentException("Exp condition type mismatch/invalid memento", "memento");

            int conditionNum = Array.BinarySearch(this.conditionTags, conditionTag);
            if (conditionNum < 0)
                throw new ArgumentException("Invalid condition tag", "conditionTag");

            int beginIdx = typeIdPrefix.Length;
            // Fields before the wanted one are only scanned past, so the cost grows with the
            // position of the tag in conditionTags.
            for (int i = 0; i <= conditionNum; ++i)
            {
                // Find the end of the substring
                int endIdx = beginIdx;
                while (endIdx < memento.Length && memento[endIdx] != '|')
                {
                    if (memento[endIdx] == '\\')
                    {
                        endIdx++;
                    }
                    endIdx++;
                }
                // Raise exception if the string is invalid
                if (endIdx >= memento.Length)
                    throw new ArgumentException("Invalid memento", "memento");

                if (i == conditionNum)
                {
                    if (beginIdx < endIdx)
                    {
                        return Regex.Unescape(memento.Substring(beginIdx, endIdx - beginIdx));
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    beginIdx = endIdx + 1;
                }
            }
            // Only reached if the loop ends without hitting i == conditionNum, which the loop
            // bound does not allow once BinarySearch succeeded.
            throw new ArgumentException("Invalid memento", "memento");
        }

        #endregion

        #region Static methods

        public static ExpConditionMap CreateFullMap(MLC.ExpDesign expDesign)
        {
            if (expDesign.Factors == null || expDesign.SelectedPlateLayout == null) 
                throw new ArgumentException("Invalid experimental design", "expDesign");

            return CreateMap("F", expDesign.Factors, expDesign);
        }

        public static ExpConditionMap CreateLoadingConditionsMap(MLC.ExpDesign expDesign)
        {
            if (expDesign.Factors == null || expDesign.SelectedPlateLayout == null)
                throw new ArgumentException("Invalid experimental design", "expDesign");

            List<MLC.Factor> builder = new List<MLC.Factor>();
            foreach (MLC.Factor f in expDesign.Factors)
            {
                bool loadingFactor = false;

                // 1)
                if ((ExpProtocolService.ConvertStepTypeFromCombined(f.VariedInStep) & MLC.ExpProtocolStepTypes.Loading) == MLC.ExpProtocolStepTypes.Loading)
                    loadingFactor = true;

                // HasRootFactorInDesign only counts a root factor that is not hidden, so this
                // branch also covers designs whose only root factor is hidden.
                if (!ExpConditionMap.HasRootFactorInDesign(expDesign))
                {
                    // 2) (no root factor in the design)
                    if (f.IsRoot)
                        loadingFactor = true;
                }
                else
                {
                    // 2) (there is the root factor in the design)
                    // a) hidden root factor
                    if (f.IsRoot && f.Hidden)
                        loadingFactor = true;

                    // b) visible root factor that is not varied in loading itself: it joins when
                    // another factor is, as that factor's levels are set per root level
                    if (f.IsRoot && !f.Hidden && !loadingFactor)
                    {
                        foreach (MLC.Factor factorDesc in expDesign.Factors)
                        {
                            if (!factorDesc.IsRoot && ((ExpProtocolService.ConvertStepTypeFromCombined(factorDesc.VariedInStep) & MLC.ExpProtocolStepTypes.Loading) == MLC.ExpProtocolStepTypes.Loading))
                            {
                                loadingFactor = true;
                                break;
                            }
                        }
                    }
                }

                if (loadingFactor)
                    builder.Add(f);
            }
            
            return CreateMap("L", builder.ToArray(), expDesign);
        }

        /// <exception cref="System.InvalidOperationException">
        /// if the experimental design has not been set, because the root factor can not exist in this case
        /// </exception>
        public static bool HasRootFactorInDesign(MLC.ExpDesign design)
        {
            if (design == null)
            {
                throw new InvalidOperationException("experimental design not set");
            }

            // Accessing design.Factors throws if it is null; the Create methods check it before
            // reaching this call.
            foreach (MLC.Factor factorDesc in design.Factors)
            {
                if (factorDesc.IsRoot && !factorDesc.Hidden)
                    return true;
            }

            return false;
        }

        public static ExpConditionMap CreateVisibleFactorsMap(MLC.ExpDesign expDesign)
        {
            if (expDesign.Factors == null || expDesign.SelectedPlateLayout == null)
                throw new ArgumentException("Invalid experimental design", "expDesign");

            List<MLC.Factor> builder = new List<MLC.Factor>();
            foreach (MLC.Factor f in expDesign.Factors)
            {
                if (!f.Hidden)
                    builder.Add(f);
            }

            return CreateMap("V", builder.ToArray(), expDesign);
        }

        /// <summary>
        /// Creates condition map from the selected plate layout of the design.
        /// </summary>
        /// <param name="prefix">Prefix for the serialized values, distinguish different condition maps.</param>
        /// <param name="factors">Factors whose levels make up the condition tags.</param>
        /// <param name="expDesign">Describes experimental design, a map of layout factors will be created based on current design.</param>
        private static ExpConditionMap CreateMap(string prefix, MLC.Factor[] factors, MLC.ExpDesign expDesign)
        {
            // Get unique values of placeholders for each factor
            List<int> placeholders = new List<int>();
            foreach (MLC.Factor f in factors)
            {
                // A level has to fit in levelWidth digits; with levelWidth 3 a placeholder with
                // 1000 or more levels is refused so fields cannot grow and shift later ones.
                if (expDesign.GetPlaceholder(f.PlaceholderId).Levels >= Math.Pow(10, levelWidth))
                {
                    throw new MLC.PreconditionException("Too many factor levels");
                }
                placeholders.Add(f.PlaceholderId);
            }

            // Generate condition map based on the layout
            ExpConditionMap result = new ExpConditionMap();
            result.tagPrefix = prefix;
            result.factors = factors;
            result.wells = expDesign.SelectedPlateLayout.GetWells();
            // Wells are put in row-then-column order, so each list in wellsByCondition is filled
            // in that same order.
            Array.Sort(result.wells, new WellStringComparer());
            result.wellsByCondition = new Dictionary<string, List<string>>();
            result.conditionByWell = new Dictionary<string, string>();

            // For each well in this layout
            foreach (string well in result.wells)
            {
                StringBuilder conditionTag = new StringBuilder(result.tagPrefix);

                // Assemble the tag based on the levels of factors in each well,
                // first number corresponds to the level of the first factor in the factor list
                for (int i = 0; i < placeholders.Count; ++i)
                {
                    int? level = expDesign.SelectedPlateLayout.GetLevel(placeholders[i], well);
                    if (level.HasValue)
                    {
                        // Pads the level with zeros to levelWidth, e.g. level 7 becomes "007", so
                        // every field has fixed width and tags compare field by field.
                        conditionTag.Append(string.Format(CultureInfo.InvariantCulture, "{0:d" + levelWidth.ToString() + "}", level.Value));
                    }
                    else
                    {
                        conditionTag.Append(new string(missingLevel, levelWidth));
                    }
                }
                string conditionTagOut = conditionTag.ToString();

                // Assign the well to this tag
                if (result.wellsByCondition.ContainsKey(conditionTagOut))
                {
                    result.wellsByCondition[conditionTagOut].Add(well);
                }
                else
                {
                    List<string> wellList = new List<string>();
                    wellList.Add(well);
                    result.wellsByCondition.Add(conditionTagOut, wellList);
                }
                // Dictionary.Add throws on a repeated name, so the layout must not return the same
                // well twice.
                result.conditionByWell.Add(well, conditionTagOut);
            }

            // Keep unique tags alphabetically sorted
            List<string> sortedTags = new List<string>(result.wellsByCondition.Keys);
            // The sort puts conditionTags in the order that PackValues, UnpackValues and
            // UnpackValue rely on for BinarySearch and field positions.
            sortedTags.Sort();
            result.conditionTags = sortedTags.ToArray();

            return result;
        }

        #endregion
    }

    class WellStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            //string compare
            int rowCompare = x[0].CompareTo(y[0]);
            if (rowCompare != 0)
                return rowCompare;

            //int compare
            int xIntValue = Int32.Parse(x.Substring(1), CultureInfo.InvariantCulture);
            int yIntValue = Int32.Parse(y.Substring(1), CultureInfo.InvariantCulture);
            return xIntValue.CompareTo(yIntValue);
        }
    }
}
