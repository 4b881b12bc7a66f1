/*
 * Immutable 2D point with component-wise addition and subtraction, Euclidean distance and exact
 * value equality, so instances can serve as hash keys by coordinates.
 */
using System;
using System.Globalization;

namespace Mimera.Htpd.Surface3D {

	/// <summary>
	/// Immutable Point class in 2 dimensions [X, Y].
	/// </summary>
	public class Point2D {
		private readonly double x;
		private readonly double y;


		public Point2D(double x, double y) {
			this.x = x;
			this.y = y;
		}


		public double X { get { return x; } }


		public double Y { get { return y; } }


		public static Point2D operator +(Point2D u, Point2D v) {
			return new Point2D(u.x + v.x, u.y + v.y);
		}

		public static Point2D operator -(Point2D u, Point2D v) {
			return new Point2D(u.x - v.x, u.y - v.y);
		}

		public static double EuclideanDistance(Point2D p1, Point2D p2) {
			var p = p1 - p2;
			return Math.Sqrt(p.x * p.x + p.y * p.y);
		}

		public override bool Equals(object obj) {
			if (!(obj is Point2D)) {
				return false;
			}
			var point = (Point2D)obj;
			// Exact floating-point comparison; coordinates reached by different arithmetic may
			// differ by rounding and then compare unequal.
			return x == point.x && y == point.y;
		}


		public override int GetHashCode() {
			// XOR of the coordinate hashes: equal points hash alike, but (a,b) and (b,a) collide.
			return x.GetHashCode() ^ y.GetHashCode();
		}


		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y);
		}
	}
}
