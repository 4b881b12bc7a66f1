namespace Mimera.Htpd.PDC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Mimera.Htpd.DMC;
    using Mimera.Htpd.MLC;

    /// <summary>
    /// Business logic (and data access orchestration) related to experiment design.
    /// </summary>
    public static class ExpDesignService
    {
        #region Experimental Design creation from Plate Type (with optional plate factor), HIC root factor, etc.

        /// <summary>
        /// Create an empty experimental design based on plate selected event and root factors in Study.
        /// </summary>
        /// <param name="workspace">Workspace with plate type and first 2 study definitions completed.</param>
        /// <returns>Empty experimental design to match the plate type.</returns>
        public static ExpDesign CreateDefaultExpDesign(Workspace workspace)
        {
            List<Factor> rootFactors = new List<Factor>();
            foreach (StudyTypeFactor studyTypeFactor in workspace.Study.Factors)
            {
                if (studyTypeFactor.DefaultInSteps != 0)
                {
                    // As the root factors are directly from Study type factors, 
                    // there is no need to check for name uniqueness. 
                    // This check has been done when the study type was created.
                    Factor factor = PropertyTypeRepository.CreateFactor(studyTypeFactor.Name);
                    factor.VariedInStep = ExpProtocolService.ConvertStepTypeFromCombined(studyTypeFactor.DefaultInSteps);
                    rootFactors.Add(factor);
                }
            }

            // A null return means no template fits this plate and factor count, and callers must
            // handle that case.
            ExpDesignType[] expDesignTypes = 
                ExpDesignTypeRepository.GetDesignTypes(workspace, rootFactors.Count);
            if (expDesignTypes.Length == 0)
            {
                return null;
            }

            // One of the designs can be recommended by the template. If that is the case, 
            // we return it as default.
            ExpDesignType expDesignType = null;
            foreach (var t in expDesignTypes)
            {
                if (t.PreferredDesign)
                {
                    expDesignType = t;
                    break;
                }
            }

            // Use the first choice by default if no design is prefered.
            if (null == expDesignType)
            {
                expDesignType = expDesignTypes[0];
            }

            return CreateExpDesign(expDesignType, workspace.PlateType, rootFactors.ToArray());
        }

        /// <summary>
        /// Create an empty experimental design 
        /// based on a template selected by the user, plate type with plate factors, and root factors.
        /// </summary>
        /// <param name="expDesignType">The chosen experimental design type.</param>
        /// <param name="plateType">The chosen plate type.</param>
        /// <param name="factors">The list of root factors.</param>
        /// <returns>An empty experimental design with set design type, factors, factor level setups.</returns>
        public static ExpDesign CreateExpDesign(
            ExpDesignType expDesignType, PlateType plateType, Factor[] factors)
        {
            List<FactorLevelSetup> factorValues = new List<FactorLevelSetup>();
            int plateLayout = 0; // The index of the plate factor
            int qualitativeFactorPlaceHolderId = -1;
            bool isQualitativePresent = AnyQualitativeFactorIsSelected(factors, 
                                            ref qualitativeFactorPlaceHolderId);
            // The helper leaves the 0-based index of the first qualitative factor, or -1 when
            // there is none; adding 1 turns it into the 1-based placeholder id the HIC helpers
            // expect, so no qualitative factor gives 0 and the first one gives 1.
            qualitativeFactorPlaceHolderId = qualitativeFactorPlaceHolderId + 1;
            /* 
             * Check if qualitative factor is present, only one will be selected in the UI
             * Continue with the plate factor algorithm if the following conditions are met:
             * (a) A plate factor is found.
             * (b) No other qualitative factors are selected (HIC plate not selected);
             *     qualitative factors currently have levels 0, so cannot add plate levels.
             *     For 8 well HIC plate, levels are 1 for plate wells.
             * (c) There is a qualtiative plate factor (make sure we don't have a single factor plate
             *     along with a medium qualitative factor, although they may be compatible);
             *     in this case it is a single factor plate and 
             *     should use the same algo as Single Medium Plate present case.
             * (d) The design contains the plate as a root factor.
             */
            if (null != plateType.Factor
                && !isQualitativePresent 
                || (null != plateType.Factor 
                    && plateType.Type == PhysicalPlateTypes.AI)
                || (null != plateType.Factor && factors.Length <= 1))
            {
                // LabFactorial plates nest the other factors under each plate level, while other
                // plates list them side by side.
                bool LabFMXFactorsPresent = plateType.Type == PhysicalPlateTypes.ResinScreening;

                // Initial values in case the loop doesn't find the matching pattern (throws)
                plateLayout = -1;
                int plateFolderID = -1;

                // Find which layout has a placeholder matching the plate pattern.
                for (int index = 0; index < expDesignType.Layouts.Length; ++index)
                {
                    int? placeholderPlateId
                        = expDesignType.Layouts[index].GetPlaceholderMatchingPattern(plateType.Pattern);
                    if (placeholderPlateId.HasValue)
                    {
                        plateLayout = index;
                        plateFolderID = placeholderPlateId.Value;
                        break;
                    }
                }

                if (plateLayout < 0)
                {
                    throw new ArgumentException("Exp design type/plate type mismatch (plate pattern not present in design)");
                }

                // Create a FactorLevelSetup based on the plate factor
                // to describe plate layout. This must be added first to the
                // list of FactorLevelSetups.
                FactorLevelSetup plateFactorLevelSetup
                    = CreatePlateFactorLevelSetup(plateType.Factor, plateFolderID);

                // Generate FactorLevelSetup s based on the given data, but add
                // a placeholder for the plate folder in between the other factor data.
                // Some calculations rely on the folder id for plate folders being
                // correct, since they will make specific plate files.

                if (expDesignType.FactorPlaceholders.Length != factors.Length + 1)
                {
                    throw new ArgumentException("Wrong number of factors");
                }

                // replace plate factor place holder in between regular factor place holders with factors
                List<Factor> rootFactors = new List<Factor>();
                // j walks the caller's factors while k walks the template placeholders; k skips
                // the plate folder's placeholder once, so a template with placeholders 1, 2, 3 and
                // plate folder 2 gives factor 0 placeholder 1 and factor 1 placeholder 3.
                for (int j = 0, k = 0; j < factors.Length; j++)
                {
                    // If the plate factor level setup is here in the list
                    // of factor place holders, skip it because
                    // the plate factor level setup has already been added.
                    if (expDesignType.FactorPlaceholders[k].PlaceholderId == plateFolderID)
                    {
                        ++k;
                    }
                    int cPlaceholderId = expDesignType.FactorPlaceholders[k].PlaceholderId;
                    factors[j].PlaceholderId = cPlaceholderId;
                    factors[j].IsRoot = false;
                    // For a LabFactorial plate every plate level gets its own copy of each
                    // factor's empty setup as a dependent, so the factors nest under the plate
                    // instead of sitting beside it in factorValues.
                    if (LabFMXFactorsPresent)
                    {
                        foreach (FactorLevel fl in plateFactorLevelSetup.FactorValues)
                        {
                            fl.AddDependentFactor(CreateDefaultFactorLevelSetup(factors[j],
                                                  expDesignType.GetLevels(cPlaceholderId)));
                        }
                    }
                    else
                    {
                        factorValues.Add(CreateDefaultFactorLevelSetup(factors[j],
                                         expDesignType.GetLevels(cPlaceholderId)));
                    }
                    rootFactors.Add(factors[j]);
                    k++;
                }

                // Also add the plate factor last (even if there are no other factors)
                Factor plateFactorAsFactor = new Factor(plateType.Factor);
                plateFactorAsFactor.PlaceholderId = plateFolderID;
                // The plate factor is a root only on a LabFactorial plate, where the other factors
                // hang below its levels; otherwise it is a sibling of them.
                plateFactorAsFactor.IsRoot = LabFMXFactorsPresent;
                rootFactors.Add(plateFactorAsFactor);
                // The caller's array is replaced so that the uniqueness check and the resulting
                // design include the plate factor as well.
                factors = rootFactors.ToArray();

                // Finally add plate factor level setup last to list of factor level setups
                factorValues.Add(plateFactorLevelSetup);
            }
            // Microtiter Wellplate with 6 qualitative factors: Cmp1-5 and Simple CQA.
            else if (isQualitativePresent && factors.Length > 1)
            {
                if (null != plateType.Factor)
                {
                    ExpDesignHICScreeningPlate(expDesignType, plateType, ref factors, factorValues, 
                                   qualitativeFactorPlaceHolderId);
                }
                else 
                {
                    ExpDesignForSingleMediumHICPlate(expDesignType, factors, factorValues, 
                                   qualitativeFactorPlaceHolderId);
                }
            }
            else
            {
                // Without a plate factor, the placeholders map one to one onto the factors in
                // order.
                if (expDesignType.FactorPlaceholders.Length != factors.Length)
                {
                    throw new ArgumentException("Wrong number of factors");
                }
                for (int i = 0; i < factors.Length; ++i)
                {                   
                    int placeholderId = expDesignType.FactorPlaceholders[i].PlaceholderId;                 
                    factors[i].PlaceholderId = placeholderId;
                    factors[i].IsRoot = false;
                    factorValues.Add(CreateDefaultFactorLevelSetup(factors[i], 
                                                    expDesignType.GetLevels(placeholderId)));
                }
            }

            // The check runs after the plate factor has been appended, so a duplicate of the plate
            // factor is also caught.
            CheckUniqueFactors(factors);
            return new ExpDesign(expDesignType, plateLayout, factors, factorValues.ToArray());
        }

        /// <summary>
        /// The factor is treated as a quantitative factor if it is a null value or if 
        /// the data type is a string or a number..
        /// </summary>
        /// <param name="selectedFactor">Selected Plate Factor to be evaluted for quantitative factor.</param>
        /// <returns>True if quantitative or false if qualitative</returns>
        private static bool IsQuantitative(Factor selectedFactor)
        {
            /* 
             * A null value is treated as a quantitative factor so that an 
             * appropriate check can be performed to allow HIC root factor only when 
             * only selected plate factor is either a null value or quantativefactor.
             * The check thus also supports the single factor screening when the root factor is a
             * string
             */
            return ((null == selectedFactor) || (selectedFactor.PrincipalDataType == PropertyDataType.Numerical) ||
                 selectedFactor.PrincipalDataType == PropertyDataType.SampleLoading);
        }

        /// <summary>
        /// Checks if any of the factors selected in the Properties grid from 
        /// ExpDesignBuilder is qualitative.
        /// </summary>
        /// <param name="factors">Selected factors.</param>
        /// <param name="qualitativePlaceHolderIndex">if any factor is qualitative, returns the index of the placeholder
        ///                             for return use</param>
        /// <returns>if any factor is qualitative</returns>
        private static bool AnyQualitativeFactorIsSelected(Factor[] factors, ref int qualitativePlaceHolderIndex)
        {
            bool isQualitative = false;
            for (int i = 0; i < factors.Length; i++)
            {
                // Only the first qualitative factor is reported; any further ones are ignored.
                if (!IsQuantitative(factors[i]))
                {
                    qualitativePlaceHolderIndex = i;
                    isQualitative = true;
                    break;
                }
                else
                {
                    isQualitative = false;
                }
            }
            return isQualitative;
        }

        /// <summary>
        /// Microtiter Wellplate factor level setup (except HIC screening setup handling) 
        /// created in this method.
        /// </summary>
        /// <param name="expDesignType">Experiment design Type.</param>
        /// <param name="factors">The list of root factors to be proccessed.</param>
        /// <param name="factorValues">The list of root factor level setups to be populated.</param>
        /// <param name="hicFactorPlaceHolderId">The plate placeholder ID.</param>
        private static void ExpDesignForSingleMediumHICPlate(
                                                ExpDesignType expDesignType,
                                                Factor[] factors,
                                                List<FactorLevelSetup> factorValues,
                                                int hicFactorPlaceHolderId)
        {
            if (hicFactorPlaceHolderId < 0)
            {
                throw new ArgumentException("Wrong HIC Plate Holder ID");
            }
            if (null == expDesignType)
            {
                throw new ArgumentException("Wrong Experimental Design Type");
            }

            if (null == factors || null == factorValues)
            {
                throw new ArgumentNullException("Factors or Factor Values in ExpDesign single medium plate function is null");
            }
            if (expDesignType.FactorPlaceholders.Length != factors.Length)
            {
                throw new ArgumentException("Wrong number of factors");
            }

            // set factor Level setup for Root Factor.
            FactorLevelSetup designRootFactorSetup = new FactorLevelSetup(hicFactorPlaceHolderId);
            // The placeholder id is 1-based and the factors array is 0-based, so placeholder 3
            // selects factors[2].
            int rootFactorIndex = hicFactorPlaceHolderId - 1;
            // This check lets rootFactorIndex equal factors.Length, so only the array access on
            // the next line stops an index one past the end.
            if (rootFactorIndex < 0 || rootFactorIndex > factors.Length)
            {
                throw new ArgumentOutOfRangeException("Factor Length mismatch");
            }
            Factor theRootFactor = factors[rootFactorIndex];
            theRootFactor.PlaceholderId = hicFactorPlaceHolderId;
            theRootFactor.IsRoot = true;
            theRootFactor.Hidden = false;
            int numberOfLevels = expDesignType.GetLevels(hicFactorPlaceHolderId);
            int numberOfFields = theRootFactor.Type.Fields.Count;
            for (int level = 1; level <= numberOfLevels; ++level)
            {   
                string factorValue = string.Empty;
                if (theRootFactor.PrincipalDataType == PropertyDataType.Textual)
                {
                    factorValue = theRootFactor.Name + " " + level.ToString();
                }
                if (theRootFactor.PrincipalDataType == PropertyDataType.Numerical)
                {
                    factorValue = level.ToString();
                }
                FactorLevel factorLevelValue = new FactorLevel(level, numberOfFields);
                for (int field = 0; field < numberOfFields; ++field)
                {
                    factorLevelValue.FieldValues[field] = factorValue;
                    factorLevelValue.AddedByUser = false;
                }
                designRootFactorSetup.AddFactorValue(factorLevelValue);
            }

            // replace hic factor place holder in between regular factor place holders with factors
            for (int i = 0; i < factors.Length; ++i)
            {
                int placeholderId = expDesignType.FactorPlaceholders[i].PlaceholderId;
                if (placeholderId != hicFactorPlaceHolderId)
                {
                    factors[i].PlaceholderId = placeholderId;
                    factors[i].IsRoot = false;
                    foreach (FactorLevel f in designRootFactorSetup.FactorValues)
                    {
                        f.AddDependentFactor(CreateDefaultFactorLevelSetup(factors[i], 
                                                    expDesignType.GetLevels(placeholderId)));
                    }                
                }
            }

            // Finally add root factor level setup last to list of factor level setups
            factorValues.Add(designRootFactorSetup);

        }

        /// <summary>
        /// Creating Design inputs when the screening plate is selected in ExpDesignBuilder
        /// </summary>
        /// <param name="expDesignType">Experiment design Type.</param>
        /// <param name="plateType">Selected plate type.</param>
        /// <param name="factors">The list of root factors to be proccessed.</param>
        /// <param name="factorValues">The list of root factor level setups to be populated.</param>
        /// <param name="hicFactorPlaceHolderId">The plate placeholder ID.</param>
        private static void ExpDesignHICScreeningPlate(
                                                ExpDesignType expDesignType,
                                                PlateType plateType,
                                                ref Factor[] factors,
                                                List<FactorLevelSetup> factorValues,
                                                int hicFactorPlaceHolderId)
        {
            if (hicFactorPlaceHolderId < 0)
            {
                throw new ArgumentException("Wrong HIC Plate Holder ID");
            }
            if (null == expDesignType)
            {
                throw new ArgumentException("Wrong Experimental Design Type");
            }

            if (null == factors || null == factorValues)
            {
                throw new ArgumentNullException("Factors or Factor Values in ExpDesign single medium plate function is null");
            }
            int plateLayout = -1; // The index of the plate factor in the design
            int plateFolderID = GetPlateFolderID(expDesignType, plateType, ref plateLayout);
            
            // Adding 1 to the HicFactor placeholder blindly when the plate folder ID and the HIC factor
            // are greater than 320. This is not a valid check when multiple factors are present in the plate
            // The better logic is to check if the root factor is not already added in the design.
            // Once the placeholder ID collision is resolved, it will add the root factor at the end 
            // and not cause any unexpected behaviour 
            // This fix will resolve the Microtiter Medialess experiment design issue. 
            // Other check 
            // condition(hicFactorPlaceHolderId > plateFolderID) didnt work for 320.
            if (hicFactorPlaceHolderId >= plateFolderID)
            {
                hicFactorPlaceHolderId = hicFactorPlaceHolderId + 1;
            }
            if (plateFolderID == hicFactorPlaceHolderId)
            {
                throw new ArgumentException("The plate Root Factor and root factor in design should not be the same");
            }

            // set factor Level setup for Plate Factor.
            FactorLevelSetup plateFactorLevelSetup
                = CreatePlateFactorLevelSetup(plateType.Factor, plateFolderID);

            // As hicFactorPlaceHolderId which is explicitly picked for HIC factor is adding 1 
            // in multiple cases hence RootFactorIndex, if lessthan hicFactorPlaceHolderId, is the placeholder-1, 
            // if greater, is placeholder-2
            // This also supports when more than one factor is present in the experimental design. 
            int rootFactorIndexInHICDesign 
                            = FindHicRootFactorIndex(expDesignType, hicFactorPlaceHolderId, plateFolderID);
            // Build a dictionary tht maps factor with engine placeholders
            Dictionary<int, int> factorPlaceHolderMap 
                                    = GenerateFactorandPlaceHolderMapping(expDesignType, plateFolderID);
            
            List<FactorLevelSetup> designRootFactorLevels = new List<FactorLevelSetup>();
            GenarateFactorLevelsForHICRootFactorInDesign(expDesignType, factors, hicFactorPlaceHolderId, 
                                   plateFolderID, rootFactorIndexInHICDesign, designRootFactorLevels);

            // A mismatch here means the template has a different number of non-plate placeholders
            // than the caller supplied factors, and the lookup by index below would fail.
            if (factorPlaceHolderMap.Count != factors.Length)
            {   
                throw new IndexOutOfRangeException("The factor length and dictionary length should be the same");                
            }

            // Every generated HIC setup gets its own fresh dependent setups for the other factors,
            // so that later edits to one level do not share state with another.
            foreach (FactorLevelSetup hicFactorLevelInDesign in designRootFactorLevels)
            {
                // replace hic factor place holder in between regular factor place holders with factors
                for (int i = 0; i < factors.Length; ++i)
                {
                    // This is the factor for the root HIC factor'sPlaceholder id which is already added above.
                    // HISTORICALLY, it was changed when the Generation of factor Levels is modified 
                    if (rootFactorIndexInHICDesign != i)
                    {
                        // In case of Screening plate this shouldn't contain PlaceholderId 101-320
                        int placeholderId = factorPlaceHolderMap[i];
                        factors[i].PlaceholderId = placeholderId;
                        factors[i].IsRoot = false;
                        foreach (FactorLevel f in hicFactorLevelInDesign.FactorValues)
                        {
                            f.AddDependentFactor(CreateDefaultFactorLevelSetup(factors[i],
                                                 expDesignType.GetLevels(placeholderId)));
                        }
                    }
                }                
            }

            // Finally add root factor level setup last to list of factor level setups
            foreach (FactorLevelSetup f in designRootFactorLevels)
            {
                factorValues.Add(f);
            }

            // At this point factorvalues contains rootFactor combinations. It 
            // is overwritten for the below call as self fertilize root factor 
            // is not part of the Design and only part of the plate. After this, 
            // for loop is not required, so will be just doing an assignment.

            FactorLevelSetup[] actualDesignRootFactorLevels = factorValues.ToArray();
            // Each design root setup is attached to exactly one plate level in order, so the two
            // counts must match one to one.
            if (actualDesignRootFactorLevels.Length != plateFactorLevelSetup.FactorValues.Length)
            {   
                throw new IndexOutOfRangeException("The design root factor level length should always be the same as plate factor level length");                
            }
            int factorLevel = 0;
            foreach (FactorLevel f in plateFactorLevelSetup.FactorValues)
            {
                f.AddDependentFactor(actualDesignRootFactorLevels[factorLevel]);
                factorLevel++;
            }

            // In the case of Screening HIC plate , selfFertilize rootfactor isnt required. 
            // Hence clearing it and adding the plateFactorLevelSetup
            // Also add the plate factor last 
            factorValues.Clear();
            List<Factor> rootFactors = new List<Factor>();
            foreach (Factor f in factors)
            {
                rootFactors.Add(f);
            }
            Factor plateFactorAsFactor = new Factor(plateType.Factor);
            plateFactorAsFactor.PlaceholderId = plateFolderID;
            // Here the plate factor is a hidden root: it owns the nested HIC setups while the HIC
            // factor is the one the user sees.
            plateFactorAsFactor.IsRoot = true;
            plateFactorAsFactor.Hidden = true;
            rootFactors.Add(plateFactorAsFactor);
            factors = rootFactors.ToArray();

            // Finally add plate factor level setup last to list of factor level setups
            factorValues.Add(plateFactorLevelSetup);
        }

        /// <summary>
        /// Check whether design can accommodate plate type.
        /// </summary>
        /// <param name="design">Experimental design.</param>
        /// <param name="plate">Plate type.</param>
        /// <returns>Compatibility.</returns>
        public static bool AreCompatible(ExpDesignType design, PlateType plate)
        {
            // Check plate type
            if (plate.Type != design.RequiredPlateType)
            {
                return false;
            }

            // Check plate pattern
            if (!DesignMatchesPlatePattern(design, plate))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Update FactorLevelSetup in design from PlateFactor properties.
        /// </summary>
        /// <param name="design">Experimental design.</param>
        /// <param name="plateFactor">Plate factor.</param>
        public static void SetPlateFactorLevels(ExpDesign design, PlateFactor plateFactor)
        {
            if (null == plateFactor)
            {
                throw new ArgumentNullException("plateFactor");
            }

            // Check if the plate factor has been assigned to the design
            Factor designPlateFactor = design.GetFactor(plateFactor.Name);
            if (null == designPlateFactor)
            {
                throw new ArgumentException("Plate factor not found in design");
            }

            // Check that the types are the same
            if (!designPlateFactor.Type.Name.Equals(plateFactor.Type.Name, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Plate factor type does not match the design");
            }

            // Set the factor level setup
            FactorLevelSetup plateFactorLevelSetup = design.GetFactorLevelSetup(designPlateFactor);
            // Levels are 1-based; the count must match exactly so that every level in the setup
            // gets values from the plate.
            if (plateFactorLevelSetup.FactorValues.Length != plateFactor.Levels)
            {
                throw new ArgumentException("Number of factor levels mismatch between plate factor and design");
            }

            for (int level = 1; level <= plateFactor.Levels; ++level)
            {
                FactorLevel factorLevelValue = plateFactorLevelSetup.GetFactorLevel(level);
                foreach (PropertyFieldType field in plateFactor.Type.Fields)
                {
                    // The field's Index is used rather than the loop position, so the plate type's
                    // field order may differ from the order of the stored values.
                    factorLevelValue.FieldValues[field.Index] = plateFactor.GetValue(field.Name, level);
                }
            }
        }

        /// <summary>
        /// Check if an experimental design layout has a matching pattern for selected plate type.
        /// </summary>
        /// <param name="design">Experimental design.</param>
        /// <param name="plate">Plate type.</param>
        /// <returns>True or false.</returns>
        private static bool DesignMatchesPlatePattern(ExpDesignType design, PlateType plate)
        {
            foreach (var layout in design.Layouts)
            {
                if (layout.HasPlaceholderMatchingPattern(plate.Pattern))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create new factors from design.
        /// </summary>
        /// <param name="factor">Root factor.</param>
        /// <param name="numberOfLevels">Number of levels.</param>
        /// <returns>Empty level setup.</returns>
        private static FactorLevelSetup CreateDefaultFactorLevelSetup(Factor factor, int numberOfLevels)
        {
            FactorLevelSetup factorLevelSetup = new FactorLevelSetup(factor.PlaceholderId);
            int numberOfFields = factor.Type.Fields.Count;
            for (int level = 1; level <= numberOfLevels; ++level)
            {
                FactorLevel factorLevelValue = new FactorLevel(level, numberOfFields);
                for (int field = 0; field < numberOfFields; ++field)
                {
                    factorLevelValue.FieldValues[field] = string.Empty;
                }
                factorLevelSetup.AddFactorValue(factorLevelValue);
            }

            return factorLevelSetup;
        }

        /// <summary>
        /// Create new plate factor level setup from design.
        /// </summary>
        /// <param name="factor">Plate factor.</param>
        /// <param name="placeholderId">Plate placeholder id.</param>
        /// <returns>Level setup.</returns>
        private static FactorLevelSetup CreatePlateFactorLevelSetup(PlateFactor factor, int placeholderId)
        {
            FactorLevelSetup factorLevelSetup = new FactorLevelSetup(placeholderId);
            int numberOfFields = factor.Type.Fields.Count;
            for (int level = 1; level <= factor.Levels; ++level)
            {
                FactorLevel factorLevelValue = new FactorLevel(level, numberOfFields);
                for (int field = 0; field < numberOfFields; ++field)
                {
                    factorLevelValue.FieldValues[field] = factor.GetValue(factor.Type.Fields[field].Name, level);
                }
                factorLevelSetup.AddFactorValue(factorLevelValue);
            }

            return factorLevelSetup;
        }

        /// <summary>
        /// Check that specified factors are all unique.
        /// </summary>
        /// <param name="factors">Factors to check.</param>
        private static void CheckUniqueFactors(Factor[] factors)
        {
            for (int factorA = 0; factorA < factors.Length; ++factorA)
            {
                for (int factorB = factorA + 1; factorB < factors.Length; ++factorB)
                {
                    if (factors[factorA].Equals(factors[factorB]))
                    {
                        throw new ArgumentException ("Identical factors");
                    }
                }
            }
        }

        /// <summary>
        /// Creating Design inputs for the HIC Root factor.
        /// </summary>
        /// <param name="expDesignType">Experiment design Type.</param>
        /// <param name="factors">The list of root factors to be proccessed.</param>
        /// <param name="hicFactorPlaceHolderId">PlaceHolderID for HIC Root factor.</param>
        /// <param name="plateFactorPlaceholderId">The placeholderID for Plate for which the placeholderIDs are changed.</param>
        /// <param name="rootFactorIndexInHICDesign">Root Factor Index in the ExpDesignType factor placeholders Array</param>
        /// <param name="designRootFactorLevels">List of FactorLevelSetup object referring to the HIC factor.OUT PARAM.</param>
        private static void GenarateFactorLevelsForHICRootFactorInDesign(
            ExpDesignType expDesignType,
            Factor[] factors,
            int hicFactorPlaceHolderId,
            int plateFactorPlaceholderId,
            int rootFactorIndexInHICDesign,
            List<FactorLevelSetup> designRootFactorLevels)
        {
            if (null == factors || null == expDesignType 
                 || null == designRootFactorLevels)
            {
                throw new ArgumentNullException("Factors or Factor Values in ExpDesign single medium plate function is null");
            }

            /*
             * We may change the placeholder ID of HIC factor in the batch design object,
             * as we change the placeholder ID of the plate.
             */

            // In case of screening plate, number of levels for plate is 4^hicFactorLevels, but the number of wells is 96.
            // These kind of handling is required to handle the HIC screening Plate
            int plateLevels = expDesignType.GetLevels(plateFactorPlaceholderId);
            int hicFactorLevels = expDesignType.GetLevels(hicFactorPlaceHolderId);

            // Creating the required FactorLevelSetup which are equivalent to the number of plates
            for (int plateLevel = 0; plateLevel < plateLevels; ++plateLevel)
            {
                // set factor Level setup for HIC Root Factor.
                FactorLevelSetup designRootFactorLevelSetup 
                                                = new FactorLevelSetup(hicFactorPlaceHolderId);
                // Writing the placeholder and flags on every pass gives the same result; the
                // factor object is shared across all of these setups.
                Factor theRootFactor = factors[rootFactorIndexInHICDesign];
                theRootFactor.PlaceholderId = hicFactorPlaceHolderId;
                theRootFactor.IsRoot = true;
                theRootFactor.Hidden = false;
                int numberOfFields = theRootFactor.Type.Fields.Count;
                for (int level = 1; level <= hicFactorLevels; ++level)
                {
                    string factorValue = string.Empty;
                    // Category levels are labelled with the factor name and a number, as in
                    // "Medium 2"; String levels get just the number; any other type keeps empty
                    // values.
                    if (theRootFactor.PrincipalDataType == PropertyDataType.Textual)
                    {
                        factorValue = theRootFactor.Name + " " + level.ToString();
                    }
                    if (theRootFactor.PrincipalDataType == PropertyDataType.Numerical)
                    {
                        factorValue = level.ToString();
                    }
                    FactorLevel factorLevelValue = new FactorLevel(level, numberOfFields);
                    for (int field = 0; field < numberOfFields; ++field)
                    {
                        factorLevelValue.FieldValues[field] = factorValue;
                        factorLevelValue.AddedByUser = false;
                    }
                    designRootFactorLevelSetup.AddFactorValue(factorLevelValue);
                }
                designRootFactorLevels.Add(designRootFactorLevelSetup);
            }
        }

        /// <summary>
        /// Generate the Dictionary based on the Placeholders for the factors. 
        /// </summary>
        /// <param name="expDesignType">Experiment design Type.</param>
        /// <param name="plateFactorPlaceholderId">the place Holder ID for the plate.</param>
        /// <returns>A dictionary containing the factor Index and the placeholderID</returns>
        private static Dictionary<int, int> GenerateFactorandPlaceHolderMapping(ExpDesignType expDesignType, 
                                                                int plateFactorPlaceholderId)
        {
            Dictionary<int, int> factorList = new Dictionary<int, int>();
            int factorIndex = 0;
            foreach (FactorPlaceholder factorPlaceHolder in expDesignType.FactorPlaceholders)
            {
                int currentPlaceHolderFactor = factorPlaceHolder.PlaceholderId;
                if (currentPlaceHolderFactor != plateFactorPlaceholderId)
                {
                    factorList.Add(factorIndex, currentPlaceHolderFactor);
                    factorIndex++;
                }
            }
            return factorList;
        }

        private static int FindHicRootFactorIndex(ExpDesignType expDesignType, int hicFactorPlaceHolderId, 
                                                 int plateFactorPlaceholderId)
        {
            int hicRootFactorIndex = -1;
            bool isPlateFactorFound = false;
            int currentPlaceHolderId = -1;
            foreach (FactorPlaceholder factorPlaceHolder in expDesignType.FactorPlaceholders)
            {
                currentPlaceHolderId = factorPlaceHolder.PlaceholderId;
                if (currentPlaceHolderId == hicFactorPlaceHolderId)
                {
                    break;
                }
                if (currentPlaceHolderId == plateFactorPlaceholderId)
                {
                    isPlateFactorFound = true;
                }
                
            }
            if (isPlateFactorFound)
            {
                // The plate folder came before the HIC placeholder, and that placeholder was
                // already moved up by one, so two is subtracted to return to a 0-based factor
                // index; placeholder 102 gives 100.
                hicRootFactorIndex = currentPlaceHolderId - 2; // This index is 0 for placehoder id = 102, 
                                               //which should return the correct value as the Array index
                                               //is used which takes 0 as the first value .
            }
            else
            {
                // Without the plate in front, the placeholder id is 1-based, so one is subtracted.
                hicRootFactorIndex = currentPlaceHolderId - 1;                
            }
            // If no placeholder matches, the id of the last placeholder is used; an index that
            // ends up negative is rejected here.
            if (hicRootFactorIndex < 0)
            {   
                throw new ArgumentException("Could not find the index for the hic factor");
            }
            return hicRootFactorIndex;
        }

        private static int GetPlateFolderID(ExpDesignType expDesignType, PlateType plateType, ref int plateLayout)
        {
            // Initial values in case the loop doesn't find the matching pattern (throws)
            int plateFolderID = -1;
            
            // Find which layout has a placeholder matching the plate pattern.
            for (int index = 0; index < expDesignType.Layouts.Length; ++index)
            {
                int? placeholderPlateId
                    = expDesignType.Layouts[index].GetPlaceholderMatchingPattern(plateType.Pattern);
                if (placeholderPlateId.HasValue)
                {
                    plateLayout = index;
                    plateFolderID = placeholderPlateId.Value;
                    break;
                }
            }

            // This relies on the caller passing plateLayout as -1; a non-negative value coming in
            // would hide a pattern that was not found.
            if (plateLayout < 0)
            {
                throw new ArgumentException("Exp design type/plate type mismatch (plate pattern not present in design)");
            }
            return plateFolderID;
        }
        #endregion
    }
}
