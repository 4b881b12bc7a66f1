using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Mimera.Htpd.MLC;


namespace Mimera.Htpd.PDC
{
  /// <summary>
  /// Coordinates experimental design related business logic operations.
  /// </summary>
  public class FactorLevelService : IDisposable
  {
    #region construction and finalization

    /// <summary>
    /// Initializes a new instance of the <see cref="FactorLevelService"/> class based on the specified experimental design.
    /// </summary>

    public FactorLevelService(ExpDesign design)
    {
      // A null design is accepted here. HasRootFactor and HasHICRootFactor then throw
      // InvalidOperationException, and RootFactor returns null.
      this.design = design;
    }

    #endregion
    #region methods

    public int GetNumberOfLevels(Factor factor)
    {
      // The level count comes from the factor's placeholder, not from its stored level setup.
      return design.GetPlaceholder(factor.PlaceholderId).Levels;
    }

    public string GetValue(Factor factor, int fieldIndex, int level, ValueFormat format)
    {
      if (factor == null)
      {
        throw new ArgumentNullException("factor");
      }
      if (fieldIndex < 0 || fieldIndex >= factor.Type.Fields.Count)
      {
        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
      }

      // Root factors pass this check. Any other factor in a design with a root must be read
      // through an overload that takes a root level.
      if (this.HasRootFactor && !factor.IsRoot)
      {
        throw new PreconditionException("Trying to get the value of a root-dependent factor without specifying root factor level");
      }

      if (this.HasHICRootFactor && !factor.IsRoot)
      {
        throw new PreconditionException("Trying to get the value of a hic root-dependent factor without specifying root factor level");
      }
      return FormatFactorValue(this.design.GetFactorLevelSetup(factor).GetFactorLevel(level).FieldValues[fieldIndex],
        factor.Type.Fields[fieldIndex].DataType, format);

    }

    /// <summary>
    /// Gets the value of a specific field of a factor at a specific level in string format.
    /// </summary>
    public string GetValue(Factor factor, int fieldIndex, int rootLevel, int level, ValueFormat format)
    {
      if (factor == null)
      {
        throw new ArgumentNullException("factor");
      }
      if (fieldIndex < 0 || fieldIndex >= factor.Type.Fields.Count)
      {
        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
      }
      if (!this.HasRootFactor)
      {
        throw new PreconditionException("Trying to get the value of a factor which does NOT depend on root while specifying a root factor level");
      }
      // A hidden root factor keeps its values in its top-level setup, so it is read without a root
      // level.
      if (factor.IsRoot && factor.Hidden == true)
      {

        return GetValue(factor, fieldIndex, level, format);
      }

      //for hic plate return values of the root factor which does not have hidden property 
      if (this.HasHICRootFactor && !this.WhetherPlateTypeIsScreening() && factor.IsRoot && factor.Hidden == false)
      {
        return GetValue(factor, fieldIndex, level, format);
      }
      // Values[0] is taken as the root factor's setup. The factor's values sit under the root
      // level given by rootLevel.
      return FormatFactorValue(this.design.Values[0].GetFactorLevel(rootLevel).GetDependentFactor(factor).GetFactorLevel(level).FieldValues[fieldIndex],
        factor.Type.Fields[fieldIndex].DataType, format);

    }

    //for HIC exp to get concentration dependent factors
    public string GetValue(Factor factor, int fieldIndex, int rootLevel, int level, ValueFormat format, int rootLevelInHICPlate)
    {
      if (factor == null)
      {
        throw new ArgumentNullException("factor");
      }
      if (fieldIndex < 0 || fieldIndex >= factor.Type.Fields.Count)
      {
        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
      }
      if (!this.HasRootFactor)
      {
        throw new PreconditionException("Trying to get the value of a factor which does NOT depend on root while specifying a root factor level");
      }
      if (!this.HasHICRootFactor)
      {
        throw new PreconditionException("Trying to get the value of a factor which does NOT depend on hic root while specifying a root factor level");
      }

      if (factor.IsRoot && factor.Hidden == true)
      {

        return GetValue(factor, fieldIndex, level, format);
      }
      // A non-hidden root goes through the five-argument overload. On a Screening96 plate that
      // overload looks it up as a dependent of the hidden root at rootLevel. On other plates it
      // reads the top-level setup.
      if (factor.IsRoot && factor.Hidden == false)
      {
        return GetValue(factor, fieldIndex, rootLevel, level, format);
      }
      // This is the three-tier path: root level, then the HIC root's setup, then its level
      // rootLevelInHICPlate, then the requested factor.
      return FormatFactorValue(this.design.Values[0].GetFactorLevel(rootLevel).GetDependentFactor(RootFactorInHicDesign)
        .GetFactorLevel(rootLevelInHICPlate).GetDependentFactor(factor).GetFactorLevel(level).FieldValues[fieldIndex],
        factor.Type.Fields[fieldIndex].DataType, format);

    }



    public void SetValue(Factor factor, int fieldIndex, int level, String value)
    {
      if (factor == null)
      {
        throw new ArgumentNullException("factor");
      }
      if (fieldIndex < 0 || fieldIndex >= factor.Type.Fields.Count)
      {
        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
      }

      // Hidden factors are rejected before any root check, including hidden root factors.
      if (factor.Hidden)
      {
        throw new ReadOnlyException("trying to assign a value to a read-only factor");
      }

      if (this.HasRootFactor && !factor.IsRoot)
      {
        throw new PreconditionException("Trying to set the value of a root-dependent factor without specifying root factor level");
      }
      FactorLevel fLevel = this.design.GetFactorLevelSetup(factor).GetFactorLevel(level);
      fLevel.FieldValues[fieldIndex] = value;
      // Marks the level as user-entered. HasUserDefinedValue and the copy logic read this flag.
      fLevel.AddedByUser = true;
    }

    /// <summary>
    /// Sets the value of a specific field of a factor at a specific level.
    /// </summary>
    public void SetValue(Factor factor, int fieldIndex, int rootLevel, int level, String value)
    {
      if (factor == null)
      {
        throw new ArgumentNullException("factor");
      }
      if (fieldIndex < 0 || fieldIndex >= factor.Type.Fields.Count)
      {
        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
      }

      if (factor.Hidden)
      {
        throw new ReadOnlyException("trying to assign a value to a read-only factor");
      }


      if (!this.HasRootFactor)
      {
        throw new PreconditionException("Trying to set the value of a factor which does NOT depend on root while specifying a root factor level");
      }
      if (factor.IsRoot && factor.Hidden == true)
      {

        SetValue(factor, fieldIndex, level, value);
        return;
      }
      //for hic plate set values of the root factor which does not have hidden property
      if (this.HasHICRootFactor && !this.WhetherPlateTypeIsScreening() && factor.IsRoot && factor.Hidden == false)
      {
        SetValue(factor, fieldIndex, level, value);
        return;
      }
      FactorLevel fLevel = this.design.Values[0].GetFactorLevel(rootLevel).GetDependentFactor(factor).GetFactorLevel(level);
      fLevel.FieldValues[fieldIndex] = value;
      fLevel.AddedByUser = true;
    }

    //for HIC EXP to set concentration dependent factors
    public void SetValue(Factor factor, int fieldIndex, int rootLevel, int level, String value, int rootLevelInHicPlate)
    {
      if (factor == null)
      {
        throw new ArgumentNullException("factor");
      }
      if (fieldIndex < 0 || fieldIndex >= factor.Type.Fields.Count)
      {
        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
      }

      if (factor.Hidden)
      {
        throw new ReadOnlyException("trying to assign a value to a read-only factor");
      }


      if (!this.HasRootFactor)
      {
        throw new PreconditionException("Trying to set the value of a factor which does NOT depend on root while specifying a root factor level");
      }
      if (!this.HasHICRootFactor)
      {
        throw new PreconditionException("Trying to set the value of a factor which does NOT depend on root in design while specifying a root factor level");
      }

      // Root factors have no HIC nesting and are written through the five-argument overload.
      if (factor.IsRoot)
      {

        SetValue(factor, fieldIndex, rootLevel, level, value);
        return;
      }


      design.Values[0].GetFactorLevel(rootLevel).GetDependentFactor(RootFactorInHicDesign)
        .GetFactorLevel(rootLevelInHicPlate).GetDependentFactor(factor).GetFactorLevel(level)
        .FieldValues[fieldIndex] = value;

    }


    /// <summary>
    /// Get all the values of a factor based on ValueFormat.
    /// </summary>
    [Obsolete]
    public string[] GetAllValues(int placeholderId, ValueFormat valueFormat, bool addUnit)
    {
      List<string> values = new List<string>();
      Factor factor = this.design.GetFactor(placeholderId);
      // Screening96 plates with both a hidden and a visible root walk both root levels. Every
      // other rooted design walks one level.
      if (this.HasRootFactor && !this.HasHICRootFactor)
      {
        GetAllValuesOneRootFactor(placeholderId, valueFormat, addUnit, factor, values);
      }
      else if (this.HasRootFactor && this.HasHICRootFactor)
      {
        if (this.design.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
        {

          GetAllValuesTwoRootFactor(placeholderId, valueFormat, addUnit, factor, values);
        }
        else
        {
          GetAllValuesOneRootFactor(placeholderId, valueFormat, addUnit, factor, values);
        }

      }
      else
      {
        foreach (FactorLevel factorLevel in this.GetFactorLevelSetup(placeholderId).FactorValues)
        {
          string value = "";
          // Fields are joined last to first, each with a leading space and an optional unit. For
          // example, fields "0.5" (unit M) and "NaCl" under ForDisplay give "NaCl 0.500 M".
          for (int i = factor.Type.Fields.Count - 1; i >= 0; --i)
          {
            var field = factor.Type.Fields[i];
            string rawValue = factorLevel.FieldValues[field.Index];

            // Only strings that parse with the invariant culture are reformatted. Other text is
            // kept as it is.
            if (float.TryParse(rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float fParse))
            {
              rawValue = fParse.ToString(GetValueFormatString(valueFormat), CultureInfo.InvariantCulture);
            }

            value += " " + rawValue;

            if (addUnit && !string.IsNullOrEmpty(field.Unit)
                        && !string.IsNullOrEmpty(rawValue))
            {
              value += " " + field.Unit;
            }
          }
          // Duplicates are compared after trimming. The first occurrence keeps its place.
          if (!values.Contains(value.Trim()))
          {
            values.Add(value.Trim());
          }
        }
      }
      return values.ToArray();
    }


    private void GetAllValuesOneRootFactor(int placeholderId, ValueFormat valueFormat, bool addUnit, Factor factor, List<string> values)
    {
      Factor rootFactor = RootFactor;
      int count = this.GetNumberOfLevels(rootFactor);
      // Root levels are numbered from 1 to count inclusive.
      for (int i = 1; i <= count; ++i)
      {
        foreach (FactorLevel factorLevel in this.GetFactorLevelSetup(placeholderId, i).FactorValues)
        {
          string value = "";
          for (int j = factor.Type.Fields.Count - 1; j >= 0; --j)
          {
            var field = factor.Type.Fields[j];
            string rawValue = factorLevel.FieldValues[field.Index];

            if (float.TryParse(rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float fParse))
            {
              rawValue = fParse.ToString(GetValueFormatString(valueFormat), CultureInfo.InvariantCulture);
            }

            value += " " + rawValue;
            if (addUnit && !string.IsNullOrEmpty(field.Unit) && !string.IsNullOrEmpty(rawValue))
            {
              value += " " + field.Unit;
            }
          }
          if (!values.Contains(value.Trim()))
          {
            values.Add(value.Trim());
          }
        }
      }
    }

    private void GetAllValuesTwoRootFactor(int placeholderId, ValueFormat valueFormat, bool addUnit, Factor factor, List<string> values)
    {
      Factor rootFactor = RootFactor;
      int count = this.GetNumberOfLevels(rootFactor);
      Factor hicRootFactor = RootFactorInHicDesign;
      int hicRootFactorCount = this.GetNumberOfLevels(hicRootFactor);
      for (int i = 1; i <= count; ++i)
      {
        // The HIC root's level count is read once and applied to every outer root level.
        for (int k = 1; k <= hicRootFactorCount; ++k)
        {
          //for HIC 
          foreach (FactorLevel factorLevel in this.GetFactorLevelSetup(placeholderId, i, k).FactorValues)
          {
            string value = "";
            for (int j = factor.Type.Fields.Count - 1; j >= 0; --j)
            {
              var field = factor.Type.Fields[j];
              string rawValue = factorLevel.FieldValues[field.Index];

              if (float.TryParse(rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float fParse))
              {
                rawValue = fParse.ToString(GetValueFormatString(valueFormat), CultureInfo.InvariantCulture);
              }

              value += " " + rawValue;
              if (addUnit && !string.IsNullOrEmpty(field.Unit) && !string.IsNullOrEmpty(rawValue))
              {
                value += " " + field.Unit;
              }
            }
            if (!values.Contains(value.Trim()))
            {
              values.Add(value.Trim());
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets root factor range minimum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range minimum value shall be set.</param>
    /// <param name="value">Value to be set.</param>
    public void SetRangeMinValue(int placeholderId, float value)
    {
      // The plain range accessors only work on designs without any root. Rooted designs must pass
      // root levels.
      if (this.HasRootFactor)
      {
        throw new RootFactorException("Current design have a root factor");
      }
      if (this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design have a root factor in HIC Plate");
      }

      // Set the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      setup.RangeMin = value;
    }

    /// <summary>
    /// Sets root factor range minimum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range minimum value shall be set.</param>
    /// <param name="value">Value to be set.</param>
    public void SetRangeMinValueIgnoreHasRootFactorCheck(int placeholderId, float value)
    {
      // Set the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      setup.RangeMin = value;
    }

    /// <summary>
    /// Sets root factor range minimum value.
    /// This shall be used if the factor is dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range minimum value shall be set.</param>
    /// <param name="rootLevel">Level of the root factor.</param>
    /// <param name="value">Value to be set.</param>
    public void SetRangeMinValue(int placeholderId, int rootLevel, float value)
    {
      // The root factor's own range can be reached here as well, because Values[0] matches before
      // rootLevel is used.
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }

      // Set the value
      this.GetFactorLevelSetup(placeholderId, rootLevel).RangeMin = value;
    }

    public void SetRangeMinValue(int placeholderId, int rootLevel, float value, int RootLevelInHicPlate)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }
      if (!this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor in design");
      }

      // Set the value
      this.GetFactorLevelSetup(placeholderId, rootLevel, RootLevelInHicPlate).RangeMin = value;
    }


    /// <summary>
    /// Sets root factor range maximum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range maximum value shall be set.</param>
    /// <param name="value">Value to be set.</param>
    public void SetRangeMaxValueIgnoreHasRootFactorCheck(int placeholderId, float value)
    {
      // Set the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      setup.RangeMax = value;
    }

    /// <summary>
    /// Sets root factor range maximum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range maximum value shall be set.</param>
    /// <param name="value">Value to be set.</param>
    public void SetRangeMaxValue(int placeholderId, float value)
    {
      if (this.HasRootFactor)
      {
        throw new RootFactorException("Current design have a root factor");
      }
      if (this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design have a root factor in HIC Plate");
      }

      // Set the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      setup.RangeMax = value;
    }

    /// <summary>
    /// Sets root factor range maximum value.
    /// This shall be used if the factor is dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">Placeholder id of the factor whos range maximum value shall be set.</param>
    /// <param name="rootLevel">Root factor level indicator.</param>
    /// <param name="value">Value to be set.</param>
    public void SetRangeMaxValue(int placeholderId, int rootLevel, float value)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }

      // Set the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId, rootLevel);
      setup.RangeMax = value;
    }

    public void SetRangeMaxValue(int placeholderId, int rootLevel, float value, int rootLevelInHicPlate)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }
      if (!this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a  root factor in HIC plate");
      }

      // Set the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId, rootLevel, rootLevelInHicPlate);
      setup.RangeMax = value;
    }

    /// <summary>
    /// Gets root factor range minimum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range minimum value shall be obtained.</param>
    /// <returns>float minimum value</returns>
    public float GetRangeMinValue(int placeholderId)
    {
      if (this.HasRootFactor)
      {
        throw new RootFactorException("Current design have a root factor");
      }
      if (this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design have a root factor in HIC Plate");
      }

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      return setup.RangeMin;
    }

    /// <summary>
    /// Gets root factor range minimum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range minimum value shall be obtained.</param>
    /// <returns>float minimum value</returns>
    public float GetRangeMinValueIgnoreHasRootFactorCheck(int placeholderId)
    {

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      return setup.RangeMin;
    }

    /// <summary>
    /// Gets root factor range minimum value.
    /// This shall be used if the factor is dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">Placeholder id of the factor whose range minimum value shall be obtained.</param>
    /// <param name="rootLevel">Root factor level indicator.</param>
    /// <returns>float minimum value</returns>
    public float GetRangeMinValue(int placeholderId, int rootLevel)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId, rootLevel);
      return setup.RangeMin;
    }

    public float GetRangeMinValue(int placeholderId, int rootLevel, int rootLevelInHicPlate)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }
      if (!this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a  root factor in HIC plate");
      }

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId, rootLevel, rootLevelInHicPlate);
      return setup.RangeMin;
    }

    /// <summary>
    /// Gets root factor range maximum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range maximum value shall be obtained.</param>
    /// <returns>float maximum value</returns>
    public float GetRangeMaxValue(int placeholderId)
    {
      if (this.HasRootFactor)
      {
        throw new RootFactorException("Current design have a root factor");
      }
      if (this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design have a root factor in HIC Plate");
      }

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      return setup.RangeMax;
    }

    /// <summary>
    /// Gets root factor range maximum value.
    /// This shall be used if the factor is not dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range maximum value shall be obtained.</param>
    /// <returns>float maximum value</returns>
    public float GetRangeMaxValueIgnoreHasRootFactorCheck(int placeholderId)
    {

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId);
      return setup.RangeMax;
    }



    /// <summary>
    /// Gets root factor range maximum value.
    /// This shall be used if the factor is dependent with its Root Factor.
    /// </summary>
    /// <param name="placeholderId">PlaceholderId of the factor whose range maximum value shall be obtained.</param>
    /// <param name="rootLevel">Root factor level indicator.</param>
    /// <returns>float maximum value</returns>
    public float GetRangeMaxValue(int placeholderId, int rootLevel)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId, rootLevel);
      return setup.RangeMax;
    }

    public float GetRangeMaxValue(int placeholderId, int rootLevel, int rootLevelInHicPlate)
    {
      if (!this.HasRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a root factor");
      }
      if (!this.HasHICRootFactor)
      {
        throw new RootFactorException("Current design doesnt have a  root factor in HIC plate");
      }

      // Get the value
      FactorLevelSetup setup = this.GetFactorLevelSetup(placeholderId, rootLevel, rootLevelInHicPlate);
      return setup.RangeMax;
    }

    /// <summary>
    /// Resets the factor level values to their default state (empty strings)
    /// </summary>
    public void ResetValues(Factor factor)
    {
      // With a root present, only setups that hang under the root's levels are cleared. The root's
      // own values are left untouched. Fields become empty strings, not null, and AddedByUser is
      // not changed.
      if (HasRootFactor)
      {
        foreach (FactorLevel value in this.design.Values[0].FactorValues)
        {
          foreach (var item in value.DependentFactors)
          {
            if (item.PlaceholderId == factor.PlaceholderId)
            {
              foreach (var level in item.FactorValues)
              {
                for (int i = 0; i < level.FieldValues.Length; i++)
                {
                  level.FieldValues[i] = "";
                }
              }
            }
          }
        }
      }
      else
      {
        // Without a root, only top-level setups with a matching placeholder are cleared.
        foreach (FactorLevelSetup setup in this.design.Values)
        {
          if (setup.PlaceholderId == factor.PlaceholderId)
          {
            foreach (var level in setup.FactorValues)
            {
              for (int i = 0; i < level.FieldValues.Length; i++)
              {
                level.FieldValues[i] = "";
              }
            }
          }
        }
      }
    }


    public static void CopyFactorLevelValues(ExpDesign source, ExpDesign target)
    {
      // The two designs must not share factors. Any factor that compares equal in both designs
      // aborts the copy before anything is written.
      foreach (Factor targetFactor in target.Factors)
      {
        foreach (Factor sourceFactor in source.Factors)
        {
          if (targetFactor == sourceFactor)
          {
            throw new PreconditionException("factors are mixed up");
          }
        }
      }

      // Nothing is copied when only one of the designs has dependent factors under its first root
      // level. This check reads Values[0].FactorValues[0] of both designs, so each needs at least
      // one setup with one level.
      if (source.Values[0].FactorValues[0].DependentFactors.Length > 0 != (target.Values[0].FactorValues[0].DependentFactors.Length > 0))
      {
        return;
      }


      bool isCopyNeeded = CheckWhetherFactorValueCopyIsRequired(source, target);

      if (!isCopyNeeded)
      {
        return;
      }

      Dictionary<int, int> sourceToTargetPlaceholderMapping = new Dictionary<int, int>();

      foreach (Factor sourceFactor in source.Factors)
      {
        foreach (Factor targetFactor in target.Factors)
        {
          // Each source factor maps to the first target factor, in target.Factors order, that has
          // an equal Type and VariedInStep and is not already mapped. This keeps the mapping
          // one-to-one. Source factors with no match are left out of the copy.
          if (sourceFactor.Type.Equals(targetFactor.Type)
            && sourceFactor.VariedInStep == targetFactor.VariedInStep
            && !sourceToTargetPlaceholderMapping.ContainsValue(targetFactor.PlaceholderId))
          {
            sourceToTargetPlaceholderMapping[sourceFactor.PlaceholderId] = targetFactor.PlaceholderId;
            break;
          }
        }
      }

      foreach (FactorLevelSetup sourceLevelSetup in source.Values)
      {
        if (sourceToTargetPlaceholderMapping.ContainsKey(sourceLevelSetup.PlaceholderId))
        {
          int targetId = sourceToTargetPlaceholderMapping[sourceLevelSetup.PlaceholderId];
          FactorLevelSetup targetSetup = null;
          foreach (FactorLevelSetup targetLevelSetup in target.Values)
          {
            if (targetLevelSetup.PlaceholderId == targetId)
            {
              targetSetup = targetLevelSetup;
              break;
            }
          }
          if (targetSetup != null)
          {
            CopyFactorValues(sourceLevelSetup, targetSetup, sourceToTargetPlaceholderMapping);
          }
        }
      }
    }

    /// <summary>
    /// In effect this returns true when both designs have the second nesting level or neither has
    /// it, and false when only one does.
    /// </summary>
    private static bool CheckWhetherFactorValueCopyIsRequired(ExpDesign source, ExpDesign target)
    {
      bool isCopyRequired = false;

      bool doesSourceContainTwoLevelFactor = WhetherFactorHasTwoLevel(source);
      bool doesTargetContainTwoLevelFactor = WhetherFactorHasTwoLevel(target);

      if (doesSourceContainTwoLevelFactor)
      {
        if (doesTargetContainTwoLevelFactor)
        {
          isCopyRequired = true;
        }
      }
      if (doesSourceContainTwoLevelFactor != doesTargetContainTwoLevelFactor)
      {
        isCopyRequired = false;
      }
      if (!doesSourceContainTwoLevelFactor && !doesTargetContainTwoLevelFactor)
      {
        isCopyRequired = true;
      }
      return isCopyRequired;
    }

    /// <summary>
    /// Only the first path is inspected: first setup, its first level, that level's first dependent
    /// setup, then its first level. True only when that last level has dependent factors of its
    /// own.
    /// </summary>
    private static bool WhetherFactorHasTwoLevel(ExpDesign expDesign)
    {
      bool hasTwoLevel = false;
      if (expDesign.Values != null && expDesign.Values.Length > 0)
      {
        var levels = expDesign.Values[0].FactorValues;

        if (levels != null && levels.Length > 0)
        {
          var levelSetup = levels[0].DependentFactors;

          if (levelSetup != null && levelSetup.Length > 0)
          {
            var factorValue = levelSetup[0].FactorValues;
            if (factorValue != null && factorValue.Length > 0)

            {
              var depentFactor = levelSetup[0].FactorValues[0].DependentFactors;
              if (depentFactor != null && depentFactor.Length > 0)
              {
                hasTwoLevel = true;
              }
              else
              {
                hasTwoLevel = false;
              }
            }

          }
        }
      }
      return hasTwoLevel;
    }

    /// <summary>
    /// Method to determine if the plate type of the design is a HD screening type plate.
    /// </summary>
    /// <returns>True, if the design is based on the screening type plate. False, otherwise</returns>
    public bool WhetherPlateTypeIsScreening()
    {
      if (this.design.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
      {
        return true;
      }
      return false;
    }


    #endregion
    #region helper methods

    private static string FormatFactorValue(string value, PropertyDataType dataType, ValueFormat format)
    {
      // A null field value is passed through as null rather than formatted.
      if (value == null)
        return null;

      switch (dataType)
      {
        case PropertyDataType.Numerical:
          {
            return FormatNumericalValue(value, format);
          }
        case PropertyDataType.Textual:
        case PropertyDataType.Selection:
          {
            return value;
          }
        case PropertyDataType.SampleLoading:
          {
            // Values with the memento prefix are not numbers and cannot be formatted.
            if (value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
            {
              throw new NotSupportedException("memento values cannot be formatted");
            }
            else
            {
              return FormatNumericalValue(value, format);
            }
          }
        default:
          throw new PreconditionException("don't know how to format this data type");
      }
    }

    private static string FormatNumericalValue(string value, ValueFormat format)
    {
      // An empty string yields an empty string. Any other non-numeric text makes float.Parse throw
      // FormatException.
      if (value.Length == 0)
        return String.Empty;
      //The input string may be an integer at all. Thus our first step is to
      //convert the string to a floating point before formatting it.

      float fValue = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);

      string formatString = string.Empty;
      // "F3" always shows three decimals, so 2.5 becomes "2.500". "0.###" drops trailing zeros, so
      // 2.5 becomes "2.5" and 0.12345 becomes "0.123". Any other format leaves the string empty,
      // which means general formatting.
      if (format == ValueFormat.ForDisplay)
      {
        formatString = FORMAT_DISPLAY;
      }
      else if (format == ValueFormat.ForGraph)
      {
        formatString = FORMAT_GRAPH;
      }

      return fValue.ToString(formatString, CultureInfo.InvariantCulture);
    }


    private static void CopyFactorValues(
      FactorLevelSetup sourceValue,
      FactorLevelSetup targetValue,
      Dictionary<int, int> sourceToTargetPlaceholderMapping
      )
    {
      // The range is copied before the NaN test below, so the source's range decides whether
      // values are regenerated or copied level by level.
      targetValue.RangeMin = sourceValue.RangeMin;
      targetValue.RangeMax = sourceValue.RangeMax;

      //if target is non vp continuous (cellNo, siRNA),
      //use BB-calculated range and step to generate values.
      if (!float.IsNaN(targetValue.RangeMin) && !float.IsNaN(targetValue.RangeMax))
      {
        for (int i = 0; i < targetValue.FactorValues.Length; ++i)
        {
          // Spreads the levels evenly from RangeMin to RangeMax. For example, 0 to 10 over 5
          // levels gives 0, 2.5, 5, 7.5 and 10. With a single level the divisor is zero, so the
          // float division yields NaN and "NaN" is written.
          float val = targetValue.RangeMin + i * (targetValue.RangeMax - targetValue.RangeMin) / (targetValue.FactorValues.Length - 1);

          targetValue.FactorValues[i].FieldValues[0] = val.ToString(CultureInfo.InvariantCulture);
          targetValue.FactorValues[i].AddedByUser = true;
        }
      }
      //else use source value if target is discrete
      else if (sourceValue.FactorValues.Length == targetValue.FactorValues.Length)
      {
        for (int i = 0; i < sourceValue.FactorValues.Length; ++i)
        {
          for (int j = 0; j < sourceValue.FactorValues[i].FieldValues.Length; ++j)
          {
            targetValue.FactorValues[i].FieldValues[j] = sourceValue.FactorValues[i].FieldValues[j];
            targetValue.FactorValues[i].AddedByUser = sourceValue.FactorValues[i].AddedByUser;
          }
        }
      }

      // Dependent factors are matched only when the level counts agree. Each target level is
      // looked up by the source level's Level number, not by its position.
      if (sourceValue.FactorValues.Length == targetValue.FactorValues.Length)
      {

        //match dependent factors if any exist
        foreach (FactorLevel sourceLevel in sourceValue.FactorValues)
        {
          FactorLevel targetLevel = targetValue.GetFactorLevel(sourceLevel.Level);

          foreach (FactorLevelSetup sourceSubSetup in sourceLevel.DependentFactors)
          {
            if (sourceToTargetPlaceholderMapping.ContainsKey(sourceSubSetup.PlaceholderId))
            {
              int targetId = sourceToTargetPlaceholderMapping[sourceSubSetup.PlaceholderId];
              FactorLevelSetup targetSubSetup = null;
              foreach (FactorLevelSetup setup in targetLevel.DependentFactors)
              {
                if (setup.PlaceholderId == targetId)
                {
                  targetSubSetup = setup;
                  break;
                }
              }
              if (targetValue != null && targetSubSetup != null)
              {
                CopyFactorValues(sourceSubSetup, targetSubSetup, sourceToTargetPlaceholderMapping);
              }
            }
          }
        }
      }

    }

    /// <summary>
    /// Gets the levelsetup of a factor based on its placeholderId
    /// </summary>
    private FactorLevelSetup GetFactorLevelSetup(int placeholderId)
    {
      foreach (FactorLevelSetup values in this.design.Values)
      {
        if (values.PlaceholderId == placeholderId)
          return values;
      }
      // Reached when no top-level setup carries this placeholder.
      throw new ArgumentOutOfRangeException("placeholderId");
    }

    /// <summary>
    /// Gets the levelsetup of a factor which is dependent with the root factor of the experiment
    /// </summary>
    private FactorLevelSetup GetFactorLevelSetup(int placeholderId, int rootLevel)
    {
      // The root factor's own setup is Values[0] and is returned whatever rootLevel is. An unknown
      // placeholder is also reported as an out-of-range rootLevel.
      if (design.Values[0].PlaceholderId == placeholderId)
      {
        return design.Values[0];
      }
      foreach (FactorLevel values in design.Values[0].FactorValues)
      {
        if (values.Level == rootLevel)
        {
          foreach (FactorLevelSetup setup in values.DependentFactors)
          {
            if (setup.PlaceholderId == placeholderId)
            {
              return setup;
            }
          }
        }
      }
      throw new ArgumentOutOfRangeException("rootLevel");

    }

    private FactorLevelSetup GetFactorLevelSetup(int placeholderId, int rootLevel, int HICRootLevel)
    {
      if (design.Values[0].PlaceholderId == placeholderId)
      {
        return design.Values[0];
      }

      foreach (FactorLevel values in design.Values[0].FactorValues)
      {
        if (values.Level == rootLevel)
        {

          // The HIC root's setup is taken to be the first dependent setup of each root level.
          if (values.DependentFactors[0].PlaceholderId == placeholderId)
          {
            return values.DependentFactors[0];
          }

          foreach (FactorLevel hicRootValues in values.DependentFactors[0].FactorValues)
          {
            if (hicRootValues.Level == HICRootLevel)
            {
              foreach (FactorLevelSetup setup in hicRootValues.DependentFactors)
              {
                if (placeholderId == setup.PlaceholderId)
                {
                  return setup;
                }
              }
            }
          }
        }
      }
      throw new ArgumentOutOfRangeException("rootLevel");
    }

    private static string GetValueFormatString(ValueFormat format)
    {
      switch (format)
      {
        case ValueFormat.ForDisplay:
          return FORMAT_DISPLAY;
        case ValueFormat.ForGraph:
          return FORMAT_GRAPH;
        default:
          // An empty format string gives the general numeric format.
          return "";
      }
    }


    /// <summary>
    /// Use this function to convert a string value of a well into RowColumnItem structure that contains row (text and index) and column (index and value) for that well.
    /// Example: well = "A1".
    /// </summary>
    public static RowColumnItem ConvertToRowColumn(string well)
    {
      // Splits the leading non-digits from the trailing digits. For example, "B12" becomes "B:12".
      Regex reg = new Regex(@"^(\D+)(\d{1,})$");
      // If the label does not match, Replace returns it unchanged with no colon. w[1] then throws
      // IndexOutOfRangeException.
      string[] w = reg.Replace(well, @"$1:$2").Split(new char[] { ':' });
      string rowLetter = w[0];
      int columnNumber = int.Parse(w[1], CultureInfo.InvariantCulture);
      // Only the first letter counts, and its code minus 65 ('A') is the row. For example, "A1"
      // gives row 0, column 1, and "C12" gives row 2, column 12.
      return new RowColumnItem(Convert.ToInt32((object)rowLetter[0], CultureInfo.InvariantCulture) - 65, columnNumber);
    }


    #endregion
    #region properties

    /// <summary>
    /// Gets a value indicating whether the design for the current plate has a root factor.
    /// Note: this function is currently used to check for root factors that does not consider 
    /// the hicRootFactors. That is currently the lab only supports concentration as a 2D root factor.
    /// </summary>
    public bool HasRootFactor
    {
      get
      {
        if (this.design == null)
        {
          throw new InvalidOperationException("experimental design not set");
        }
        foreach (Factor factor in this.design.Factors)
        {
          if (factor.IsRoot)
          {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the design for a HIC plate has a root factor.
    /// Note: this function is currently used to check for root factors that consider 
    /// the hicRootFactors. That is currently the lab only supports concentration as a 2D root factor.
    /// </summary>
    public bool HasHICRootFactor
    {
      get
      {
        if (this.design == null)
        {
          throw new InvalidOperationException("experimental design not set");
        }
        foreach (Factor factor in this.design.Factors)
        {
          // Requires IsRoot, so whenever this is true HasRootFactor is true as well.
          if (factor.IsRoot && !factor.Hidden)
          {
            return true;
          }
        }
        return false;
      }
    }

    public Factor RootFactor
    {
      get
      {
        if (design != null)
        {
          // On Screening96 the hidden root is the outer root and the visible one hangs below it.
          // Elsewhere the first root in Factors order is returned. Null is returned when there is
          // none.
          if (this.design.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
          {
            //return the dilution factor and not the sample volume fisrt.
            foreach (Factor factor in this.design.Factors)
            {
              if (factor.IsRoot && factor.Hidden)
              {
                return factor;
              }
            }
          }
          else
          {
            foreach (Factor factor in this.design.Factors)
            {
              if (factor.IsRoot)
              {
                return factor;
              }
            }
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Returns true as soon as it finds a level whose AddedByUser is false. It checks root levels,
    /// or dependent-factor levels when IsRootFactor is false.
    /// </summary>
    public bool HasUserDefinedValue(bool IsRootFactor)
    {
      if (IsRootFactor)
      {
        foreach (FactorLevel rootFactorLevel in design.GetFactorLevelSetup(RootFactor).FactorValues)
        {
          if (rootFactorLevel.AddedByUser == false)
          {
            return true;
          }
        }
        return false;
      }
      else
      {
        foreach (FactorLevel rootFactorLevel in design.GetFactorLevelSetup(RootFactor).FactorValues)
        {
          foreach (FactorLevelSetup depFactors in rootFactorLevel.DependentFactors)
          {
            foreach (FactorLevel factorLevel in depFactors.FactorValues)
            {
              if (factorLevel.AddedByUser == false)
              {
                return true;
              }
            }
          }
        }

        return false;
      }
    }

    public Factor RootFactorInHicDesign
    {
      get
      {
        
         if (design != null)
        {
          foreach (Factor factor in design.Factors)
          {
            if (factor.IsRoot && !factor.Hidden)
            {
              return factor;
            }
          }
        }
        return null;
      }
    }

    #endregion

    #region IDisposable member

    /// <summary>
    /// Disposes the FactorLevelService and releases all allocated memory immediately. The caller should not use the FactorLevelService afterwards.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Actual Dispose work.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Repeated calls do nothing. No resources are held, so disposing only sets the flag.
      if (this.disposed)
        return;

      this.disposed = true;
    }
    #endregion

    #region fields

    /// <summary>
    /// Used both by FormatNumericalValue and by the GetAllValues variants, so changing one affects
    /// every display path.
    /// </summary>
    const string FORMAT_DISPLAY = "F3";
    const string FORMAT_GRAPH = "0.###";

    readonly ExpDesign design;
    bool disposed;
    #endregion
  }

  /// <summary>
  /// Holds a zero-based row, its letter, and a column with its zero-based index. For example, row 0
  /// and column 3 give "A3" and ColumnIndex 2.
  /// </summary>
  public struct RowColumnItem
  {
    public readonly int RowIndex;
    public readonly string Row;
    public readonly int Column;
    public readonly int ColumnIndex;

    public RowColumnItem(int rowIndex, int column)
    {
      this.RowIndex = rowIndex;
      // Clamps the value used for the letter so that 65 + rowIndex cannot overflow. RowIndex was
      // already stored unclamped.
      if (rowIndex == int.MaxValue) rowIndex = int.MaxValue - 65;

      this.Row = ((char)(65 + rowIndex)).ToString(CultureInfo.InvariantCulture);
      this.Column = column;
      // Computing column - 1 at int.MinValue would overflow, so ColumnIndex stays pinned there.
      if (column > int.MinValue)
      {
        this.ColumnIndex = column - 1;
      }
      else
      {
        this.ColumnIndex = int.MinValue;
      }
    }

    public override string ToString()
    {
      return this.Row + this.Column.ToString(CultureInfo.InvariantCulture);
    }
  }

  /// <summary>
  /// Thrown by the range accessors when the design's root factors do not match the overload that
  /// was called.
  /// </summary>
  [Serializable]
  public class RootFactorException : Exception
  {
    public RootFactorException() { }
    public RootFactorException(string message) : base(message) { }
    public RootFactorException(string message, Exception inner) : base(message, inner) { }
    protected RootFactorException(
    SerializationInfo info,
    StreamingContext context) : base(info, context) { }
  }
}
