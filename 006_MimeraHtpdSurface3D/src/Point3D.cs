using System;
using System.Globalization;

namespace Mimera.Htpd.Surface3D {


	/// <summary>
	/// Immutable Point class in 3 dimensions [X, Y, Z].
	/// CompareTo() compares the X, then Y and never the Z, giving it a private sense of order.
	/// </summary>
	public class Point3D : IComparable<Point3D> {
		private readonly double x;
		private readonly double y;
		private readonly double z;


		public Point3D(double x, double y, double z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}


		public double X {
			get { return x; }
		}


		public double Y {
			get { return y; }
		}


		public double Z {
			get { return z; }
		}


		/// <summary>
		/// Unlike CompareTo, equality includes Z.
		/// </summary>
		public override bool Equals(object obj) {
			if (!(obj is Point3D)) {
				return false;
			}
			var point = (Point3D)obj;
			return x == point.x && y == point.y && z == point.z;
		}


		public override int GetHashCode() {
			return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
		}


		/// <summary>
		/// Z is ignored, so points at the same X and Y compare as 0 even with different Z. PointSet
		/// relies on this to merge duplicates and to look points up with any Z.
		/// </summary>
		public int CompareTo(Point3D other) {
			int result;
			if (x != other.x) {
				result = x.CompareTo(other.x);
			} else if (y != other.y) {
				result = y.CompareTo(other.y);
			} else {
				result = 0;
			}
			return result;
		}
	}
}
