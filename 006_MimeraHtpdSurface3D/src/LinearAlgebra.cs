/*
 * Numeric helpers for the triangulated surface: Gaussian-elimination determinants that
 * CalculateZOnAPlane combines to fit a plane through three points, interpolation at a given Z
 * along a 3D segment, and 2D cross-product and line-intersection parameters.
 */
using System;

namespace Mimera.Htpd.Surface3D {

    /// <summary>
    /// Solvers for Ax = b (although two of the solving functions are actually hardcoded for the 3D interpolation here and would not work for other contexts). 
    /// </summary>
    public static class LinearAlgebra {
		/// <summary>
		/// Reduces the matrix in place to upper-triangular form with partial pivoting, so the
		/// caller's rows are reordered and overwritten; each row swap flips the sign, and the
		/// result is the product of the diagonal. A column whose largest remaining entry is 0
		/// returns 0 at once.
		/// </summary>
		public static double Determinant(double[][] matrix) {
			double detValue = 1.0;
			for (var i = 0; i < matrix.Length; i++) {
				if (matrix[i].Length != matrix.Length) {
					throw new ArgumentException("Matrix not square");
				}
				var maxRow = i;
				for (var j = i + 1; j < matrix.Length; j++) {
					if (Math.Abs(matrix[j][i]) > Math.Abs(matrix[maxRow][i])) {
						maxRow = j;
					}
				}
				if (Math.Abs(matrix[maxRow][i]) == 0.0) {
					return 0.0;
				} else if (maxRow != i) {
					var temp = matrix[i];
					matrix[i] = matrix[maxRow];
					matrix[maxRow] = temp;
					detValue *= -1.0;
				}
				for (var j = i + 1; j < matrix.Length; j++) {
					var factor = matrix[j][i] / matrix[i][i];
					for (var k = 0; k < matrix.Length; k++) {
						matrix[j][k] -= factor * matrix[i][k];
					}
				}
			}
			for (var i = 0; i < matrix.Length; i++) {
				detValue *= matrix[i][i];
			}
			return detValue;
		}

		/// <summary>
		/// If point1 X point2 is positive, point 2 is clockwise from point1.
		/// </summary>
		public static double CrossProductMagnitude(Point2D point1, Point2D point2) {
			// Signed z component of the 2D cross product; for example (1,0) and (0,1) give 1, and
			// collinear vectors give 0.
			return point1.X * point2.Y - point1.Y * point2.X;
		}

		/// <summary>
		/// Solves a*x + b*y + c*z = 1 through the three points by Cramer's rule, with each
		/// numerator replacing one column by ones, then solves that plane for z; e.g. points
		/// (1,0,0),(0,1,0),(0,0,1) give a=b=c=1, so z at (0.25,0.25) is 0.5.
		/// </summary>
		public static double CalculateZOnAPlane(Point3D[] points, Point2D position) {
			var points1 = new double[3][];
			var points2 = new double[3][];
			var points3 = new double[3][];
			var points4 = new double[3][];

			for (var i = 0; i < 3; i++) {
				points1[i] = new double[] { points[i].X, points[i].Y, points[i].Z };
				points2[i] = new double[] { 1, points[i].Y, points[i].Z };
				points3[i] = new double[] { points[i].X, 1, points[i].Z };
				points4[i] = new double[] { points[i].X, points[i].Y, 1 };
			}
			var determinantPoints1 = Determinant(points1);
			var a = Determinant(points2) / determinantPoints1;
			var b = Determinant(points3) / determinantPoints1;
			var c = Determinant(points4) / determinantPoints1;

			return -(a * position.X + b * position.Y - 1) / c;
		}

		/// <summary>
		/// Finds the point z value between two points. Throws if no solution exists.
		/// </summary>
		public static Point3D FindPointOnLine(Point3D point1, Point3D point2, double z, double tolerance) {
			var deltaX = point2.X - point1.X;
			var deltaY = point2.Y - point1.Y;
			var deltaZ = point2.Z - point1.Z;
			if (deltaZ == 0) {
				throw new ArgumentException($"Z value in first and second point are the same.");
			}
			// factor is the segment parameter: with point1.Z 0, point2.Z 10 and z 2.5 it is 0.25.
			// Values within tolerance of 0 or 1 return the endpoint object itself, which callers
			// can detect with Equals.
			var factor = (z - point1.Z) / deltaZ;

			if (Math.Abs(factor) < tolerance) {
				return point1;
			} else if (Math.Abs(factor - 1) < tolerance) {
				return point2;
			} else {
				return new Point3D(point1.X + factor * deltaX, point1.Y + factor * deltaY, z);
			}
		}

		/// <summary>
		/// Returns t such that p2 + t*(p1 - p2) lies on the line through q1 and q2, so t is 0 at p2
		/// and 1 at p1; parallel lines make dV zero.
		/// </summary>
		public static double NormalizedIntersectionOfLines(Point2D p1, Point2D p2, Point2D q1, Point2D q2) {
			var dU = (-p2.X + q2.X) * (-q1.Y + q2.Y) - (-q1.X + q2.X) * (-p2.Y + q2.Y);
			var dV = (p1.X - p2.X) * (-q1.Y + q2.Y) - (-q1.X + q2.X) * (p1.Y - p2.Y);

			return dU / dV;
		}
	}
}
