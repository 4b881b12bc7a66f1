/*
 * Fits a two-parameter Langmuir isotherm (Qmax, K) to one dataset of adsorption measurements, and
 * builds a results table for a workspace. Measurements become free/bound concentration points by a
 * mass balance over the accessible liquid volume, which is the liquid volume plus the filter
 * liquid volume plus gel volume times the gel fraction. Those points seed an estimate that a
 * nonlinear minimizer refines against the sum of squared mass residuals. The minimizer works on a
 * point where K is held as its base-10 logarithm. GetAIDataTable is independent of the fitting: it
 * lays out one row per condition tag with factor field values and any stored fit results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Mimera.Htpd.PDC
{
    /// <summary>
    /// A data point of the method development curve.
    /// </summary>
    public struct AIDataPoint
    {
        /// <summary>
        /// Free (liquid) concentration, as computed in TransformMeasurements.
        /// </summary>
        public double C;
        /// <summary>
        /// Bound amount per unit gel volume, from the same mass balance.
        /// </summary>
        public double Q;

        public AIDataPoint(double c, double q)
        {
            this.C = c;
            this.Q = q;
        }
}

   /// <summary>
    /// The service to work with the AI model.
    /// </summary>
    public class AIModelService
    {
       /// <summary>
       /// Both values are added into every accessible-volume calculation below; the parameterless
       /// constructor sets them to zero, so the accessible volume is then just the dataset's liquid
       /// volume.
       /// </summary>
       private readonly double accessibleFilterLiquidVolume;
       private readonly double accessibleGelVolumeFraction;

       /// <summary>
       /// Constructor.
       /// </summary>
       public AIModelService() : 
          this(0, 0)
       {
       }

       /// <summary>
       /// Constructor.
       /// </summary>
       /// <param name="accessibleFilterLiquidVolume">Accessible filter liquid volume (mL)</param>
       /// <param name="accessibleGelVolumeFraction">Accessible gel volume, fraction</param>
       public AIModelService(double accessibleFilterLiquidVolume, double accessibleGelVolumeFraction)
       {
          this.accessibleFilterLiquidVolume = accessibleFilterLiquidVolume;
          this.accessibleGelVolumeFraction = accessibleGelVolumeFraction;
       }

       /// <summary>
       /// A new array is built on each call. Entries 0–1 hold the flowthrough Qmax and K headers,
       /// entries 2–3 the elution ones.
       /// </summary>
       public static string[] ResponseColumns
       {
          get { return new string[] { COLNAME_QMAX_FLOWTHROUGH, COLNAME_K_FLOWTHROUGH, COLNAME_QMAX_ELUTION, COLNAME_K_ELUTION }; }
       }

        /// <summary>
        /// Only points with non-negative c and q reach the estimator, because TransformMeasurements
        /// is called with includeInvalidPoints false. The result seeds FitModelParameters.
        /// </summary>
        public double[] EstimateModelParameters(MLC.AIDataSet dataSet)
        {
            var parameters = LangmuirAdsorptionIsotherm.EstimateParameters(TransformMeasurements(dataSet, false));
            // note: array order has to match the ResponseColumns array indexes.
            return new double[] { parameters.Qmax, parameters.K };
        }

        /// <summary>
        /// Objective passed to the minimizer: the squared-residual sum for one dataset, evaluated
        /// at a point of two coordinates, Qmax and log10 K.
        /// </summary>
        private class AIChiSquareFunction : IMinimizableFunction
        {
            private readonly AIModelService parent;
            private readonly MLC.AIDataSet dataset;

            public AIChiSquareFunction(AIModelService parent, MLC.AIDataSet dataset)
            {
                this.parent = parent;
                this.dataset = dataset;
            }

            public int Dimensions
            {
                get { return 2; }
            }

            public double EvaluateAt(double[] point)
            {
                // Flowthrough data is compared with the predicted liquid mass, eluate data with
                // the predicted bound mass; any other data type throws.
                switch (this.dataset.DataType)
                {
                    case MLC.AIDataSet.Type.Flowthrough:
                        double sum = 0.0;
                        for (int i = 0; i < this.dataset.MeasurementsCount; i++)
                        {
                            // Initial mass and liquid volume are shared by every measurement,
                            // while the gel volume is taken per measurement.
                            double d = this.dataset.FlowthroughMass(i) - this.parent.GetFlowthroughMass(this.dataset.InitialMass, this.dataset.LiquidVolume, this.dataset.GelVolume(i), PointToParameters(point));
                            sum += (d * d);
                        }
                        return sum; // not divided by # of measurements because it's a constant in the context of the following use cases
                    case MLC.AIDataSet.Type.Eluate:
                        double result = 0.0;
                        for (int i = 0; i < this.dataset.MeasurementsCount; i++)
                        {
                            double d = this.dataset.ElutedMass(i) - this.parent.GetBoundMass(this.dataset.InitialMass, this.dataset.LiquidVolume, this.dataset.GelVolume(i), PointToParameters(point));
                            result += (d * d);
                        }
                        return result;
                    default:
                        throw new InvalidOperationException();
                }
            }

            public static double[] PointToParameters(double[] point)
            {
                // Qmax is passed through Math.Abs, so negative trial values still give a positive
                // capacity, and exactly zero becomes 1e-6. K is rebuilt as a power of ten, so a
                // point value of -2 gives K = 0.01, and K stays positive.
                double[] parameters = new double[point.Length];
                // note: array order has to match the ResponseColumns array indexes.

                parameters[0] = point[0] == 0.0 ? 0.000001 : Math.Abs(point[0]);
                parameters[1] = Math.Pow(10, point[1]);
                return parameters;
            }

            public static double[] ParametersToPoint(double[] parameters)
            {
                double[] point = new double[parameters.Length];

                // Qmax is copied unchanged, so a positive Qmax survives the round trip through
                // PointToParameters.
                point[0] = parameters[0];
                // This inverts the power of ten; a K of zero gives negative infinity and a
                // negative K gives NaN as the starting coordinate.
                point[1] = Math.Log10(parameters[1]);

                return point;
            }
        }

        public double[] FitModelParameters(MLC.AIDataSet dataSet)
        {
            // Estimation runs outside the try block, so its exceptions propagate; only a failure
            // inside minimization is turned into a null result.
            double[] estimatedParameters = EstimateModelParameters(dataSet);

            double[] fittedParameters;
            try
            {
                AIChiSquareFunction function = new AIChiSquareFunction(this, dataSet);
                // The two arrays are given per dimension, first for Qmax and then for log10 K, so
                // a step of 0.1 in the second coordinate scales K by about 1.26.
                double[] fittedPoint = NonlinearMinimizationService.Minimize(function, AIChiSquareFunction.ParametersToPoint(estimatedParameters), new double[] { 1.0, 0.1 }, new double[] { 0.0001, 0.0001 });
                fittedParameters = AIChiSquareFunction.PointToParameters(fittedPoint);
            }
            catch (MLC.AlgorithmException)
            {
                // Callers must handle null as "no fit".
                return null;
            }

            return fittedParameters;
        }

        public double GetFlowthroughMass(double initialMass, double liquidVolume, double gelVolume, double[] parameters)
        {
            var langmuirParameters = new LangmuirAdsorptionIsotherm.Parameters(parameters[0], parameters[1]);
            // Example: liquid 200, filter liquid 10, gel 20 with fraction 0.5 gives 200 + 10 + 10
            // = 220, so the starting concentration is initialMass / 220. The equilibrium free
            // concentration times that volume gives the predicted free mass.
            var accessibleLiquidVolume = liquidVolume + this.accessibleFilterLiquidVolume + gelVolume * this.accessibleGelVolumeFraction;
            return accessibleLiquidVolume * LangmuirAdsorptionIsotherm.Cstar(langmuirParameters, initialMass / accessibleLiquidVolume, 0.0, accessibleLiquidVolume, gelVolume);
        }

        public double GetBoundMass(double initialMass, double liquidVolume, double gelVolume, double[] parameters)
        {
            var langmuirParameters = new LangmuirAdsorptionIsotherm.Parameters(parameters[0], parameters[1]);
            var accessibleLiquidVolume = liquidVolume + this.accessibleFilterLiquidVolume + gelVolume * this.accessibleGelVolumeFraction;
            // Same volume and starting concentration as GetFlowthroughMass, but the equilibrium
            // bound concentration is scaled by the gel volume to give bound mass.
            return gelVolume * LangmuirAdsorptionIsotherm.Qstar(langmuirParameters, initialMass / accessibleLiquidVolume, 0.0, accessibleLiquidVolume, gelVolume);
        }

        /// <summary>
        /// A single-point isotherm conversion using parameters ordered [Qmax, K]; no volumes are
        /// involved.
        /// </summary>
        public double GetCstar(double qstar, double[] parameters)
        {
            return LangmuirAdsorptionIsotherm.Cstar(new LangmuirAdsorptionIsotherm.Parameters(parameters[0], parameters[1]), qstar);
        }

        public double GetQstar(double cstar, double[] parameters)
        {
            return LangmuirAdsorptionIsotherm.Qstar(new LangmuirAdsorptionIsotherm.Parameters(parameters[0], parameters[1]), cstar);
        }

        /// <summary>
        /// Transforms flowthrough and/or elution into free/bound mass concentration data.
        /// </summary>
        public AIDataPoint[] TransformMeasurements(MLC.AIDataSet dataSet, bool includeInvalidPoints)
        {
            var points = new List<AIDataPoint>();
            for (int i = 0; i < dataSet.MeasurementsCount; i++)
            {
                // Same formula as GetFlowthroughMass, so the transformed points and the fitted
                // predictions use one consistent volume.
                var accessibleLiquidVolume = dataSet.LiquidVolume + this.accessibleFilterLiquidVolume + dataSet.GelVolume(i) * this.accessibleGelVolumeFraction;
                double c, q;
                switch (dataSet.DataType)
                {
                    case MLC.AIDataSet.Type.Flowthrough:
                        c = dataSet.FlowthroughMass(i) / accessibleLiquidVolume; 
                        // Whatever left the liquid is assumed bound. Example: initial mass 100,
                        // accessible volume 200, flowthrough 60, gel 10 gives c = 0.3 and q =
                        // (200/10)·(0.5 − 0.3) = 4, i.e. 40 bound.
                        q = 0.0 + (accessibleLiquidVolume / dataSet.GelVolume(i)) * (dataSet.InitialMass / accessibleLiquidVolume - c);

                        break;
                    case MLC.AIDataSet.Type.Eluate:
                        q = dataSet.ElutedMass(i) / dataSet.GelVolume(i);
                        // Eluate is the reverse balance. Example: eluted 40, gel 10 gives q = 4,
                        // then c = 0.5 − (10/200)·4 = 0.3 with the same volumes as above.
                        c = dataSet.InitialMass / accessibleLiquidVolume - (dataSet.GelVolume(i) / accessibleLiquidVolume) * (q - 0.0); // optionally minus bind-volume concentration here for sample flowthrough during protein binding step
                        break;
                    default:
                        throw new ArgumentException("Invalid data type", "dataSet");
                }

                // Negative values are dropped. So is NaN, which fails both comparisons, for
                // example from 0/0 when a gel volume and its measured mass are both zero. Passing
                // includeInvalidPoints keeps every point.
                if (includeInvalidPoints || (c >= 0.0 && q >= 0.0))
                {
                    points.Add(new AIDataPoint(c, q));
                }
            }
            return points.ToArray();
        }

        /// <summary>
        /// Columns are added in a fixed order: tag, number, each factor's fields, then four
        /// flowthrough fit columns, then four elution fit columns. The row loop fills cells by a
        /// running index that must advance in exactly that order.
        /// </summary>
        public static DataTable GetAIDataTable(MLC.Workspace workspace)
        {
            DataTable dt = new DataTable();
            dt.Locale = CultureInfo.InvariantCulture;

            // Both helpers are disposed when the block ends, so every lookup through them must
            // happen inside it.
            using (FactorLevelService flevelService = new FactorLevelService(workspace.ExperimentalDesign))
            using (var expConditionMap = ExpConditionMap.CreateVisibleFactorsMap(workspace.ExperimentalDesign))
            {
                // define the columns.
                dt.Columns.Add(COLNAME_CONDITION_TAG, typeof(string));
                dt.Columns.Add(COLNAME_CONDITION_NUMBER, typeof(int));

                foreach (var factor in expConditionMap.Factors)
                {
                    // A root factor aborts the whole table with an exception.
                    if (factor.IsRoot)
                    {
                        throw new MLC.PreconditionException("no root factor in an AI study");
                    }

                    foreach (var propertyField in factor.Type.Fields)
                    {
                        string columnName = MassTableService.GetColumnName(factor, propertyField);
                        // Fields that are not numeric keep a string column.
                        Type columnType = typeof(string);
                        // Numeric fields get a float column, as the values parsed for them below.
                        if (propertyField.DataType == MLC.PropertyDataType.Numerical || propertyField.DataType == MLC.PropertyDataType.SampleLoading)
                            columnType = typeof(float);

                        dt.Columns.Add(columnName, columnType);
                    }
                }

                if (workspace.FlowthroughAIModelFit != null)
                {
                    dt.Columns.Add(COLNAME_QMAX_FLOWTHROUGH, typeof(float));
                    dt.Columns.Add(COLNAME_K_FLOWTHROUGH, typeof(float));
                    dt.Columns.Add(COLNAME_MAX_ERROR_FLOWTHROUGH, typeof(float));
                    dt.Columns.Add(COLNAME_RMS_ERROR_FLOWTHROUGH, typeof(float));
                }

                if (workspace.ElutionAIModelFit != null)
                {
                    dt.Columns.Add(COLNAME_QMAX_ELUTION, typeof(float));
                    dt.Columns.Add(COLNAME_K_ELUTION, typeof(float));
                    dt.Columns.Add(COLNAME_MAX_ERROR_ELUTION, typeof(float));
                    dt.Columns.Add(COLNAME_RMS_ERROR_ELUTION, typeof(float));
                }

                foreach (string conditionTag in expConditionMap.ConditionTags)
                {
                    DataRow row = dt.NewRow();

                    int i = 0;

                    row[i++] = conditionTag;
                    // Condition numbers are 1-based, counted from the rows already added.
                    row[i++] = dt.Rows.Count + 1;

                    foreach (var factor in expConditionMap.Factors)
                    {
                        int? factorLevelIndex = expConditionMap.GetFactorLevelByCondition(factor, conditionTag);
                        for (int j = 0; j < factor.Type.Fields.Count; j++)
                        {
                            // When a condition has no level for this factor, the cells stay
                            // DBNull, but the index still advances so later columns stay aligned.
                            if (factorLevelIndex != null)
                            {
                                string value = flevelService.GetValue(factor, j, factorLevelIndex.Value, ValueFormat.None);
                                if (factor.Type.Fields[j].DataType == MLC.PropertyDataType.Numerical || factor.Type.Fields[j].DataType == MLC.PropertyDataType.SampleLoading)
                                {
                                    // An empty numeric value also leaves the cell DBNull; a
                                    // non-empty value that cannot be parsed throws.
                                    if (!String.IsNullOrEmpty(value))
                                        row[i] = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    row[i] = value;
                                }
                            }

                            i++;
                        }
                    }

                    // set value for each separate model fit.
                    if (workspace.FlowthroughAIModelFit != null)
                    {
                        // Only the first item with this condition tag is used; with no match the
                        // four cells stay DBNull.
                        foreach (var item in workspace.FlowthroughAIModelFit)
                        {
                            if (item.ConditionTag == conditionTag)
                            {
                                row[i] = (float)(item.Qmax);
                                row[i + 1] = (float)(item.K);
                                row[i + 2] = (float)(item.MaxError);
                                row[i + 3] = (float)(item.RmsError);
                                break;
                            }
                        }

                        // The index moves past the four flowthrough columns whether or not a match
                        // was found, so the elution block lands in its own columns.
                        i += 4;                    
                    }

                    if (workspace.ElutionAIModelFit != null)
                    {
                        foreach (var item in workspace.ElutionAIModelFit)
                        {
                            if (item.ConditionTag == conditionTag)
                            {
                                row[i] = (float)(item.Qmax);
                                row[i + 1] = (float)(item.K);
                                row[i + 2] = (float)(item.MaxError);
                                row[i + 3] = (float)(item.RmsError);
                                break;
                            }
                        }

                        i += 4;
                    }

                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        /// <summary>
        /// Column headers for the table; ResponseColumns reuses the four Qmax and K names.
        /// </summary>
        public const string COLNAME_CONDITION_TAG = "CT";
        public const string COLNAME_CONDITION_NUMBER = "Condition #";
        public const string COLNAME_QMAX_FLOWTHROUGH = "Qmax [flow through] (µg/µL)";
        public const string COLNAME_K_FLOWTHROUGH = "K [flow through] (µg/µL)";
        public const string COLNAME_MAX_ERROR_FLOWTHROUGH = "Max Error [flow through] (µg)";
        public const string COLNAME_RMS_ERROR_FLOWTHROUGH = "RMS Error [flow through] (µg)";
        public const string COLNAME_QMAX_ELUTION = "Qmax [elution] (µg/µL)";
        public const string COLNAME_K_ELUTION = "K [elution] (µg/µL)";
        public const string COLNAME_MAX_ERROR_ELUTION = "Max Error [elution] (µg)";
        public const string COLNAME_RMS_ERROR_ELUTION = "RMS Error [elution] (µg)";
    }
}
