/*
 * Keeps an editable closed ring of 2D vertices: a point can be spliced between an adjacent vertex
 * pair, repeats and out-and-back spikes are pruned, and ToArray returns the ring with its first
 * vertex repeated at the end.
 */
using System;
using System.Collections.Generic;

namespace Mimera.Htpd.Surface3D {
	public class Polygon2D {
		private List<Point2D> polygon;

		public Polygon2D(Point2D[] points) {
			if (points.Length < 1) {
				throw new ArgumentException("at least one point required");
			}
			this.polygon = new List<Point2D>(points);
		}

		public int PointCount { get { return polygon.Count; } }

		/// <summary>
		/// Tries each occurrence of after and inserts next to it when before is its cyclic
		/// neighbour on either side; e.g. in [A,B,C], after B and before A gives [A,P,B,C]. Throws
		/// if no such adjacent pair exists.
		/// </summary>
		public void InsertPoint(Point2D point, Point2D after, Point2D before) {
			var index = polygon.IndexOf(after);
			while (index >= 0) {
				if (polygon[(index + 1) % polygon.Count].Equals(before)) {
					polygon.Insert(index + 1, point);
					return;
				}
				if (polygon[(index - 1 + polygon.Count) % polygon.Count].Equals(before)) {
					polygon.Insert(index, point);
					return;
				}
				index = polygon.IndexOf(after, index + 1);
			}
			throw new ArgumentException("insertion site not found");
		}

		public bool IncludesPoint(Point2D point) {
			foreach (var p in polygon) {
				if (p.Equals(point)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Repeats passes until nothing changes: j and k are the next two surviving vertices after
		/// i. A repeat at j removes j, while i equal to k marks a spike, so j and k both go; e.g.
		/// [A,B,A,C] becomes [A,C].
		/// </summary>
		public void RemoveHairpins() {
			var oldCount = polygon.Count;
			var delete = new bool[oldCount];
			var newCount = oldCount;
			var recurse = true;
			while (recurse) {
				recurse = false;
				for (var i = 0; i < oldCount; i++) {
					if (!delete[i]) {
						var j = i + 1;
						while (delete[j % oldCount]) {
							j++;
						}
						var k = j + 1;
						while (delete[k % oldCount]) {
							k++;
						}
						if (i != j % oldCount && polygon[i].Equals(polygon[j % oldCount])) {
							delete[j % oldCount] = true;
							newCount--;
							recurse = true;
						} else if (i != k % oldCount && polygon[i].Equals(polygon[k % oldCount])) {
							delete[j % oldCount] = true;
							delete[k % oldCount] = true;
							newCount -= 2;
							recurse = true;
						}
					}
				}
			}
			if (newCount < oldCount) {
				var newPolygon = new List<Point2D>();
				for (var i = 0; i < oldCount; i++) {
					if (!delete[i]) {
						newPolygon.Add(polygon[i]);
					}
				}
				this.polygon = newPolygon;
			}
		}

		public Point2D[] ToArray() {
			// Length is Count+1 so the last slot closes the ring: [A,B,C] becomes [A,B,C,A].
			var array = new Point2D[polygon.Count + 1];
			for (var i = 0; i < polygon.Count; i++) {
				array[i] = polygon[i];
			}
			array[polygon.Count] = polygon[0];
			return array;
		}
	}
}
