/*
 * Pairs the cells of two jagged float grids position by position over the overlap of their shapes,
 * then fits a straight line by ordinary least squares. PerformCalculations must be called after
 * both series are set. It rewrites the flattened pairs, the ranges and the fit statistics, which
 * stay NaN until a fit succeeds. Dispose drops only the input grids and leaves the last results
 * readable.
 */
using System;
using System.Collections.Generic;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// Fits a standard curve, absorbance = Intercept + Slope * concentration, by least squares over
	/// the plate cells where both series hold a number.
	/// </summary>
	public class PlotterService : IDisposable
	{
		private float[][] absorbanceSignal;
		private float[][] concentrationSeries;
		/// <summary>
		/// These start as empty arrays so the flattened properties return no nulls before the first
		/// fit.
		/// </summary>
		private double[] flatConcentrationSeries = new double[0];
		private double[] flatDataPoints = new double[0];
		private double slope = double.NaN;
		private double intercept = double.NaN;
		private double r2 = double.NaN;
		private double rms = double.NaN;
		private double maxError = double.NaN;
		private double xRangeL = double.NaN;
		private double xRangeH = double.NaN;
		private double yRangeL = double.NaN;
		private double yRangeH = double.NaN;

		public float[][] AbsorbanceSignal
		{
			get { return absorbanceSignal; }
			set { absorbanceSignal = value; }
		}

		public float[][] ConcentrationSeries
		{
			get { return concentrationSeries; }
			set { concentrationSeries = value; }
		}

		public double[] FlatConcentrationSeries
		{
			get { return flatConcentrationSeries; }
		}

		public double[] FlatDataPoints
		{
			get { return flatDataPoints; }
		}

		public double Slope { get { return slope; } }
		public double Intercept { get { return intercept; } }
		public double R2 { get { return r2; } }
		public double RMS { get { return rms; } }
		public double MaxError { get { return maxError; } }
		public double XRangeL { get { return xRangeL; } }
		public double XRangeH { get { return xRangeH; } }
		public double YRangeL { get { return yRangeL; } }
		public double YRangeH { get { return yRangeH; } }

		/// <summary>
		/// Fits the curve; does nothing until both series are set.
		/// </summary>
		public void PerformCalculations()
		{
			if (absorbanceSignal == null || concentrationSeries == null)
			{
				return;
			}

			List<double> x = new List<double>();
			List<double> y = new List<double>();
			// Only the rows, and within each row the columns, that both grids have are visited; an
			// 8x12 grid against an 8x10 one uses 80 cells.
			for (int r = 0; r < Math.Min(absorbanceSignal.Length, concentrationSeries.Length); r++)
			{
				for (int c = 0; c < Math.Min(absorbanceSignal[r].Length, concentrationSeries[r].Length); c++)
				{
					// A cell counts only when both values are numbers; a NaN in either drops the
					// whole pair, so the two lists stay aligned.
					if (!float.IsNaN(absorbanceSignal[r][c]) && !float.IsNaN(concentrationSeries[r][c]))
					{
						x.Add(concentrationSeries[r][c]);
						y.Add(absorbanceSignal[r][c]);
					}
				}
			}
			flatConcentrationSeries = x.ToArray();
			flatDataPoints = y.ToArray();

			int n = x.Count;
			double sx = 0, sy = 0, sxx = 0, sxy = 0;
			// Resetting to NaN means an empty set of pairs leaves the ranges NaN; otherwise the
			// first pair seeds them through the i == 0 test.
			xRangeL = yRangeL = double.NaN;
			xRangeH = yRangeH = double.NaN;
			for (int i = 0; i < n; i++)
			{
				sx += x[i];
				sy += y[i];
				sxx += x[i] * x[i];
				sxy += x[i] * y[i];
				xRangeL = i == 0 ? x[i] : Math.Min(xRangeL, x[i]);
				xRangeH = i == 0 ? x[i] : Math.Max(xRangeH, x[i]);
				yRangeL = i == 0 ? y[i] : Math.Min(yRangeL, y[i]);
				yRangeH = i == 0 ? y[i] : Math.Max(yRangeH, y[i]);
			}

			// Fewer than two distinct concentrations leave the fit undefined (NaN).
			double denominator = n * sxx - sx * sx;
			// The denominator equals n times the sum of squared deviations of x. For x = 1, 2, 3
			// it is 3 * 14 - 6 * 6 = 6, and it is zero when all concentrations are equal.
			if (n < 2 || denominator == 0)
			{
				slope = intercept = r2 = rms = maxError = double.NaN;
				return;
			}
			// For x = 1, 2, 3 and y = 2, 4, 6: sxy = 28 and sy = 12, so slope = (84 - 72) / 6 = 2
			// and intercept = (12 - 2 * 6) / 3 = 0.
			slope = (n * sxy - sx * sy) / denominator;
			intercept = (sy - slope * sx) / n;

			double ssRes = 0, ssTot = 0;
			// Starting at zero makes maxError the largest absolute residual after the loop.
			maxError = 0;
			for (int i = 0; i < n; i++)
			{
				double residual = y[i] - (intercept + slope * x[i]);
				ssRes += residual * residual;
				ssTot += (y[i] - sy / n) * (y[i] - sy / n);
				maxError = Math.Max(maxError, Math.Abs(residual));
			}
			// The RMS divides by n, so two residuals of 0.1 and -0.1 give sqrt(0.02 / 2) = 0.1.
			rms = Math.Sqrt(ssRes / n);
			r2 = 1 - ssRes / ssTot;
		}

		public void Dispose()
		{
			// After this, a later PerformCalculations returns at its null check and leaves the
			// previous results unchanged.
			absorbanceSignal = null;
			concentrationSeries = null;
		}
	}
}
