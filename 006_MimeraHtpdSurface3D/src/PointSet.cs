/*
 * Holds 3D samples sorted by X then Y with at most one point per XY position, merging duplicates
 * by averaging Z, and reports their X, Y and Z extents. The sorting done in the constructor is
 * what lets GetPointAt binary-search by XY, since Point3D.CompareTo ignores Z.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mimera.Htpd.Surface3D {
    public class PointSet {
        private readonly Point3D[] points;
        private Range xrange;
        private Range yrange;
        private Range zrange;

        public PointSet(IEnumerable<Point3D> points) {
            var mutablePoints = new List<Point3D>(points);
            // Must run before ToArray and InitializeRanges, because the X range and the binary
            // search both rely on the sorted, deduplicated order.
            AverageZs(mutablePoints);
            this.points = mutablePoints.ToArray();
            InitializeRanges();
        }

        public int PointCount { get { return points.Length; } }

        public Range XRange { get { return xrange; } }

        public Range YRange { get { return yrange; } }

        public Range ZRange { get { return zrange; } }

        public Point3D GetPoint(int index) {
            return points[index];
        }

        public Point3D GetPointAt(double x, double y) {
            // The probe's Z of 0.0 does not matter because CompareTo looks only at X and Y; a miss
            // gives a negative index and so null.
            var index = Array.BinarySearch(points, new Point3D(x, y, 0.0));
            return index >= 0 ? points[index] : null;
        }

        private void InitializeRanges() {
            // With no points all three ranges stay null; otherwise X comes from the first and last
            // sorted points, while Y and Z need the scan below.
            if (points.Length != 0) {
                // each x range is guaranteed to have a point
                xrange = new Range(points[0].X, points[points.Length - 1].X);

                // no guarantees about y ranges so far
                yrange = new Range(points[0].Y, points[0].Y);
                zrange = new Range(points[0].Z, points[0].Z);

                for (var i = 1; i < points.Length; i++) {
                    if (points[i].Y < yrange.Min) {
                        yrange.Min = points[i].Y;
                    } else if (points[i].Y > yrange.Max) {
                        yrange.Max = points[i].Y;
                    }
                    if (points[i].Z < zrange.Min) {
                        zrange.Min = points[i].Z;
                    } else if (points[i].Z > zrange.Max) {
                        zrange.Max = points[i].Z;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts, then folds each following run of same-XY points into the first one; e.g.
        /// (1,2,3),(1,2,5),(1,2,7) become one (1,2,5). After RemoveRange, index i+1 already holds
        /// the next distinct position.
        /// </summary>
        private static void AverageZs(List<Point3D> p) {
            p.Sort();
            for (var i = 0; i < p.Count; i++) {
                // average all the Z values where X and Y are the same.

                var totalZ = p[i].Z;
                var count = 1;
                while (i + count < p.Count && p[i].CompareTo(p[i + count]) == 0) {
                    totalZ += p[i + count].Z;
                    count++;
                }

                if (count > 1) {
                    p[i] = new Point3D(p[i].X, p[i].Y, totalZ / count);
                    p.RemoveRange(i + 1, count - 1);
                }
            }
        }

        /// <summary>
        /// Mutable min/max pair; InitializeRanges widens it in place, and the range properties hand
        /// out this same object.
        /// </summary>
        public class Range {
            public double Min;
            public double Max;

            public Range(double min, double max) {
                Min = min;
                Max = max;
            }

            public double Span { get { return Max - Min; } }

            public override string ToString() {
                return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}]", Min, Max);
            }
        }
    }
}
