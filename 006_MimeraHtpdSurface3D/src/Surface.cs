using System;
using System.Collections;
using System.Collections.Generic;

namespace Mimera.Htpd.Surface3D {

	/// <summary>
	/// A set of 2D Delaunay points in 3D space.
	/// Uses triangulation and 3D interpolation on the triangles to split the dataset.
	/// </summary>
	public class Surface {
		/// <summary>
		/// Tolerance for a vertex lying on a level and for snapping a crossing to an edge end.
		/// </summary>
		private const double EPSILON = 0.00000000000001;
		private readonly PointSet pointSet;
		private Triangulation triangulation;
		private Hashtable addedPoints;


		/// <summary>
		/// Constructs a 2D Delaunay triangulation using the PointSet
		/// </summary>
		/// <param name="pointSet">containing at least 3 points with one point at (0,0)</param>
		public Surface(PointSet pointSet) {
			this.pointSet = pointSet;
			this.triangulation = new Triangulation();
			this.addedPoints = new Hashtable();

			// The scaffold corners are not in the PointSet, so GetPoint3dAt returns null for them.
			// This is how scaffold vertices are recognised later.
			triangulation.Add(CreateScaffoldTriangle(pointSet), new Triangulation.Triangle[] { });
			for (var i = 0; i < pointSet.PointCount; i++) {
				var p2d = P2d(pointSet.GetPoint(i));
				triangulation.AddDelaunayPoint(p2d);
			}
		}


		public Surface(PointSet pointSet, Triangulation triangulation) {
			this.pointSet = pointSet;
			this.triangulation = triangulation;
			this.addedPoints = new Hashtable();
		}

		public Triangulation Triangulation { get { return triangulation; } }

		public List<Point3D> AddedPoints {
			get {
				var points = new List<Point3D>();
				foreach (Point3D p in addedPoints.Values) {
					points.Add(p);
				}
				return points;
			}
		}

		/// <summary>
		/// Index i holds regions whose mean Z lies from level i up to level i + 1, and the last
		/// index holds those above the top level. Triangles below the first level or touching the
		/// scaffold appear in no list.
		/// </summary>
		public static List<Polygon2D>[] GetInterContourRegions(PointSet pointSet, double[] contourZLevels) {
			var surface = new Surface(pointSet);
			surface.RemoveArtefactCavities();
			foreach (var d in contourZLevels) {
				surface.SplitTrianglesByZ(d);
			}

			return surface.GetPolygons(contourZLevels);
		}

		/// <summary>
		/// Scaffold triangles are those with one vertex outside the PointSet. The point inside is the desired apex of a convex hull with all Delaunay points
		/// on the PointSet as vertices. This function attempts to find and plug with a Delaunay point internal facets within the hull
		/// that are not cut (no real points on one side of the facet projection on the Z = 0 plane and artifact points the other).
		/// These are artificacts because of the triangle clipping algorithm presumes no cavities and fails,  the necessary evolution
		/// of triangles can't be found, and may produce weird triangles going downward, or triangles connecting far apart points, etc.
		/// </summary>
		public void RemoveArtefactCavities() {
			// Each pass inserts one point; the loop ends only when no crossing is found.
			while (true) {
				var distanceLimit = 0.0000000000001;
				Triangulation.Triangle triangle = null;
				Point2D cutScaffoldVertex = null;
				Point2D cutStart2d = null;
				Point2D cutEnd2d = null;
				Point3D pointOnCutOfHullArtifact3d = null;
				foreach (Triangulation.Triangle t in triangulation) {
					var scaffoldVertex = GetSingleScaffoldVertex(t);
					if (scaffoldVertex != null) {
						var facetOppositeVertex = t.GetFacetOppositeVertex(scaffoldVertex);

						for (var i = 0; i < pointSet.PointCount; i++) {
							var projected2d = P2d(pointSet.GetPoint(i));
							for (var j = 0; j < 2; j++) {
								var facetVertexOne = facetOppositeVertex.GetVertex(j);
								var facetVertexTwo = facetOppositeVertex.GetVertex(1 - j);
								var scaffoldEdgeT = LinearAlgebra.NormalizedIntersectionOfLines(scaffoldVertex, facetVertexOne, projected2d, facetVertexTwo);
								// t places the crossing on the edge from the scaffold vertex to
								// facetVertexOne. dVCoord then requires it to lie strictly between
								// the real point and facetVertexTwo as well.
								if (0.0 < scaffoldEdgeT && scaffoldEdgeT < 1.0) {
									var dVCoord = LinearAlgebra.NormalizedIntersectionOfLines(projected2d, facetVertexTwo, scaffoldVertex, facetVertexOne);
									if (0.0 < dVCoord && dVCoord < 1.0) {
										// This is the distance from facetVertexOne to the line
										// through the real point and facetVertexTwo: twice the
										// triangle area over the base.
										var distance = Math.Abs(LinearAlgebra.CrossProductMagnitude(facetVertexOne - projected2d, facetVertexTwo - (projected2d))) / Point2D.EuclideanDistance(projected2d, facetVertexTwo);
										// Only the candidate with the largest distance above 1e-13
										// is kept.
										if (distance > distanceLimit) {
											var v = GetPoint3dAt(projected2d);
											var q = GetPoint3dAt(facetVertexTwo);
											triangle = t;
											cutScaffoldVertex = scaffoldVertex;
											cutStart2d = facetVertexOne;
											cutEnd2d = facetVertexTwo;
											// Z is interpolated along the real segment: dVCoord
											// 0.25 with Z 4 at the real point and 8 at
											// facetVertexTwo gives 7.
											pointOnCutOfHullArtifact3d =
												new Point3D(dVCoord * projected2d.X + (1.0 - dVCoord) * facetVertexTwo.X, dVCoord
													* projected2d.Y + (1.0 - dVCoord) * facetVertexTwo.Y, dVCoord * v.Z + (1.0 - dVCoord) * q.Z);
											distanceLimit = distance;
										}
									}
								}
							}
						}
					}
				}
				if (triangle == null) {
					break;
				}
				var oldTriangles = new List<Triangulation.Triangle>();
				var newTriangles = new List<Triangulation.Triangle>();
				oldTriangles.Add(triangle);
				// The new point lies on the edge from the scaffold vertex to cutStart2d, so the
				// cut runs from cutEnd2d to it.
				newTriangles.AddRange(SplitTriangleInTwo(cutScaffoldVertex, cutEnd2d, cutStart2d, P2d(pointOnCutOfHullArtifact3d)));
				// The neighbour sharing that edge is split at the same point, so no vertex sits
				// mid-edge.
				var neighbor = triangulation.GetNeighborOppositeVertex(triangle, cutEnd2d);
				if (neighbor != null) {
					oldTriangles.Add(neighbor);
					newTriangles.AddRange(SplitTriangleInTwo(neighbor, triangle.GetFacetOppositeVertex(cutEnd2d), P2d(pointOnCutOfHullArtifact3d)));
				}
				triangulation.Replace(oldTriangles, newTriangles);
				// Once recorded, GetPoint3dAt treats the point as real. Hashtable.Add throws if
				// that 2D point is already present.
				addedPoints.Add(P2d(pointOnCutOfHullArtifact3d), pointOnCutOfHullArtifact3d);
			}
		}

		public void SplitTrianglesByZ(double z) {

			// keep track of the primary triangles that need to be split
			var unsplitTriangles = new Hashtable();
			foreach (Triangulation.Triangle t in triangulation) {
				unsplitTriangles.Add(t, null);
			}

			// as each triangle is split, the pieces are added to the unsplitTriangles.

			var enumerator = unsplitTriangles.Keys.GetEnumerator();
			while (enumerator.MoveNext()) {
				var t = (Triangulation.Triangle)enumerator.Current;

				// Once we've called GetSplitTriangles(t, ..) or otherwise know we don't need
				// .. to split t, we remove it from the collection of unknowns.
				unsplitTriangles.Remove(t);

				// for storing the results of the triangles split
				var oldTriangles = new List<Triangulation.Triangle>();
				var newTriangles = new List<Triangulation.Triangle>();

				// Triangles with a scaffold vertex, or not crossing z, return false and are simply
				// dropped.
				if (SplitTriangleByZ(t, z, oldTriangles, newTriangles)) {
					foreach (var ot in oldTriangles) {
						// we don't need to bother splitting them as primary triangles,
						// .. their remaining part will be inserted as secondary triangles
						// .. but not keep in the unknown collection (although they will
						// .. still be split)
						unsplitTriangles.Remove(ot);
					}
					foreach (var nt in newTriangles) {
						unsplitTriangles.Add(nt, null);
					}
				}

				// because we've delete from the collection, best re-iterate (or
				// .. the enumerator will complain). This happens O(n) times, so it can be slow.
				enumerator = unsplitTriangles.Keys.GetEnumerator();
			}
		}

		/// <summary>
		/// Each connected group of neighbours with the same level index becomes boundary polygons
		/// under that index. Unclassified triangles are never visited.
		/// </summary>
		public List<Polygon2D>[] GetPolygons(double[] contourZLevels) {
			var levelIndexByTriangle = ClassifyTriangles(contourZLevels);
			var result = new List<Polygon2D>[contourZLevels.Length];
			for (var i = 0; i < contourZLevels.Length; i++) {
				result[i] = new List<Polygon2D>();
			}

			// a hashtable of the triangles already assigned to a group of similar neighbors

			var grouped = new Hashtable();

			foreach (Triangulation.Triangle t in levelIndexByTriangle.Keys) {
				if (grouped.ContainsKey(t) || !levelIndexByTriangle.ContainsKey(t)) {
					continue;
				}
				var neighbors = triangulation.GetSimilarNeighbors(t, levelIndexByTriangle);
				foreach (var n in neighbors) {
					grouped.Add(n, null);
				}
				var poly = triangulation.GetBoundaryAsPolygons(neighbors);
				result[(int)levelIndexByTriangle[t]].AddRange(poly);
			}

			return result;
		}

		/// <summary>
		/// Maps each triangle to the highest level index not above its mean Z. With levels 0, 10,
		/// 20 and a mean of 15, BinarySearch gives ~2, so the index is 1; a mean of exactly 10 also
		/// gives 1. Throws unless the levels strictly increase.
		/// </summary>
		public Hashtable ClassifyTriangles(double[] contourZLevels) {
			for (var i = 1; i < contourZLevels.Length; i++) {
				if (contourZLevels[i - 1] >= contourZLevels[i]) {
					throw new ArgumentException("contourZLevels are non-increasing");
				}
			}

			var levelIndexByTriangle = new Hashtable();       // hashed by triangle, pointing to the index ["INT" valued] of its contour level

			foreach (Triangulation.Triangle triangle in triangulation) {
				var cumulativeZ = 0.0;            // the triangle mean Z
				foreach (var vertex in triangle.GetVertexes()) {
					var p = GetPoint3dAt(vertex);
					if (p != null) {
						cumulativeZ += p.Z;
					} else {
						// A scaffold vertex makes the mean negative infinity, so the check below
						// skips the triangle.
						cumulativeZ = double.NegativeInfinity;
						break;
					}
				}
				cumulativeZ /= 3.0;

				// skip all triangles below lowest contour level
				if (contourZLevels.Length == 0 || cumulativeZ < contourZLevels[0])
					continue;

				// if not found, BinarySearch returns the bitwise complement of the index
				// .. of the next larger level; the level below it is one less.

				var levelIndex = Array.BinarySearch(contourZLevels, cumulativeZ);
				if (levelIndex < 0) {
					levelIndex = ~levelIndex - 1;
				}
				levelIndexByTriangle.Add(triangle, levelIndex);
			}

			return levelIndexByTriangle;
		}

		/// <summary>
		/// A right triangle cornered one unit below-left of the bounding box, with legs twice each
		/// span plus 2. X 0..10 and Y 0..4 give (-1, -1), (23, -1) and (-1, 11), which encloses
		/// every point.
		/// </summary>
		public static Triangulation.Triangle CreateScaffoldTriangle(PointSet pointSet) {
			var xaxis = pointSet.XRange;
			var yaxis = pointSet.YRange;
			var p = new Point2D(xaxis.Min - 1, yaxis.Min - 1);

			return new Triangulation.Triangle(p, p + new Point2D(2.0 * (xaxis.Span + 2), 0.0), p + new Point2D(0.0, 2.0 * (yaxis.Span + 2)));
		}

		/// <summary>
		/// Measured points take priority over added ones; null means a scaffold vertex.
		/// </summary>
		private Point3D GetPoint3dAt(Point2D point) {
			var p = pointSet.GetPointAt(point.X, point.Y);
			return p ?? (Point3D)addedPoints[point];
		}

		/// <summary>
		/// Finds a vertex of a triangle that does not belong to the set of point set
		/// </summary>
		/// <returns>null if exactly one non-graphical vertex not found.</returns>
		private Point2D GetSingleScaffoldVertex(Triangulation.Triangle t) {
			var found = 0;
			Point2D res = null;
			foreach (var v in t.GetVertexes()) {
				if (GetPoint3dAt(v) == null) {
					found++;
					res = v;
				}
			}
			return found == 1 ? res : null;
		}

		/// <summary>
		/// Returns false for a scaffold vertex, or unless one vertex is strictly above z and one
		/// strictly below. Within EPSILON counts as on the level.
		/// </summary>
		private bool SplitTriangleByZ(Triangulation.Triangle triangle, double z, List<Triangulation.Triangle> oldTriangles, List<Triangulation.Triangle>
			newTriangles) {
			// convert the triangle to proper 3D points
			var vertexes2D = triangle.GetVertexes();
			var vertexes3D = new Point3D[vertexes2D.Length];
			for (var i = 0; i < vertexes3D.Length; i++) {
				vertexes3D[i] = GetPoint3dAt(vertexes2D[i]);
				if (vertexes3D[i] == null) {
					return false;
				}
			}

			//determine for each vertex whether it's above, below, or on top of the plane
			var compareValues = new int[vertexes3D.Length];
			for (var i = 0; i < vertexes3D.Length; i++) {
				if (Math.Abs(vertexes3D[i].Z - z) <= EPSILON) {
					compareValues[i] = 0;
				} else {
					compareValues[i] = vertexes3D[i].Z.CompareTo(z);
				}
			}
			var indexOfDown = Array.IndexOf(compareValues, -1);
			if (indexOfDown >= 0) {
				var indexOfUp = Array.IndexOf(compareValues, 1);
				if (indexOfUp >= 0) {
					// The indices sum to 3, so down 0 and up 2 leave 1.
					var indexOfOther = 3 - (indexOfDown + indexOfUp);
					if (compareValues[indexOfOther] == -1) {
						return SplitInThree(vertexes3D[indexOfUp], vertexes3D[indexOfDown], vertexes3D[indexOfOther],
							triangle, z, oldTriangles, newTriangles);
					} else if (compareValues[indexOfOther] == 1) {
						return SplitInThree(vertexes3D[indexOfDown], vertexes3D[indexOfUp], vertexes3D[indexOfOther],
							triangle, z, oldTriangles, newTriangles);
					} else {
						// One vertex is on the level, so the cut runs from it to the crossing on
						// the opposite edge.
						return SplitInTwo(vertexes3D[indexOfUp], vertexes3D[indexOfOther], vertexes3D[indexOfDown],
							triangle, z, oldTriangles, newTriangles);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Cuts from b to the crossing on edge a–c. Returns false, changing nothing, when the
		/// crossing snaps onto a or c. The neighbour across a–c is split at the same point.
		/// </summary>
		private bool SplitInTwo(Point3D a, Point3D b, Point3D c, Triangulation.Triangle triangle, double z, List<Triangulation.Triangle> oldTriangles,
			List<Triangulation.Triangle> newTriangles) {
			var ac = LinearAlgebra.FindPointOnLine(a, c, z, EPSILON);
			if (ac.Equals(a) || ac.Equals(c)) {
				return false;
			}

			oldTriangles.Add(triangle);
			newTriangles.AddRange(SplitTriangleInTwo(P2d(a), P2d(b), P2d(c), P2d(ac)));

			// look for this other fan entry and break it in two as well
			var neighbor = triangulation.GetNeighborOppositeVertex(triangle, P2d(b));
			if (neighbor != null) {
				oldTriangles.Add(neighbor);
				newTriangles.AddRange(SplitTriangleInTwo(neighbor, triangle.GetFacetOppositeVertex(P2d(b)), P2d(ac)));
			}

			triangulation.Replace(oldTriangles, newTriangles);
			addedPoints.Add(P2d(ac), ac);

			return true;
		}

		/// <summary>
		/// a is alone on its side of z, and ab and ac are the crossings on its two edges. The
		/// neighbours across a–b and a–c are split at ab and ac.
		/// </summary>
		private bool SplitInThree(Point3D a, Point3D b, Point3D c, Triangulation.Triangle triangle, double z, List<Triangulation.Triangle> oldTriangles,
			List<Triangulation.Triangle> newTriangles) {

			// ab & ac are the points where the triangle intersects
			var ab = LinearAlgebra.FindPointOnLine(a, b, z, EPSILON);
			var ac = LinearAlgebra.FindPointOnLine(a, c, z, EPSILON);

			// The two points should be different, because they are found on two
			// .. edges of the triangle, where two of the points, have the same z
			// .. a if not a = b, and if not a = c and thus ab = a or ac = a and
			// .. this would mean that both points must be equal to a and
			// .. the triangle has no area (which it has). Therefore:
			if (ab.Equals(a) || ac.Equals(c)) {
				return false;
			}

			// One intersection is normally enough, but for exceptionally flat points,
			// .. two z can have the same value (but not all three, because the triangle
			// .. surface would then be parallel to the z-plane). Cut the triangle in
			// .. two.
			if (ab.Equals(b)) {
				return SplitInTwo(a, b, c, triangle, z, oldTriangles, newTriangles);
			}
			if (ac.Equals(c)) {
				return SplitInTwo(a, c, b, triangle, z, oldTriangles, newTriangles);
			}

			oldTriangles.Add(triangle);
			newTriangles.AddRange(SplitTriangleInThree(P2d(a), P2d(b), P2d(c), P2d(ab), P2d(ac)));

			// look for this fan entry and break it in two as well
			var neighbor = triangulation.GetNeighborOppositeVertex(triangle, P2d(c));
			if (neighbor != null) {
				oldTriangles.Add(neighbor);
				newTriangles.AddRange(SplitTriangleInTwo(neighbor, triangle.GetFacetOppositeVertex(P2d(c)), P2d(ab)));
			}

			// look for this other fan entry and break it in two as well
			neighbor = triangulation.GetNeighborOppositeVertex(triangle, P2d(b));
			if (neighbor != null) {
				oldTriangles.Add(neighbor);
				newTriangles.AddRange(SplitTriangleInTwo(neighbor, triangle.GetFacetOppositeVertex(P2d(b)), P2d(ac)));
			}

			triangulation.Replace(oldTriangles, newTriangles);
			addedPoints.Add(P2d(ab), ab);
			addedPoints.Add(P2d(ac), ac);

			return true;
		}

		private static Point2D P2d(Point3D point) {
			return new Point2D(point.X, point.Y);
		}

		private static Triangulation.Triangle[] SplitTriangleInThree(Point2D a, Point2D b, Point2D c, Point2D ab, Point2D ac) {
			return new[] { new Triangulation.Triangle(a, ab, ac), new Triangulation.Triangle(b, ab, ac), new Triangulation.Triangle(c, b, ac) };
		}

		private static Triangulation.Triangle[] SplitTriangleInTwo(Point2D a, Point2D b, Point2D c, Point2D ac) {
			return new[] { new Triangulation.Triangle(a, b, ac), new Triangulation.Triangle(b, c, ac) };
		}

		/// <summary>
		/// Cuts from the vertex opposite the shared facet to the point on that facet.
		/// </summary>
		private static Triangulation.Triangle[] SplitTriangleInTwo(Triangulation.Triangle triangle, Triangulation.Facet facet, Point2D pointOnFacet) {
			var vertex = triangle.GetVertexOppositeFacet(facet);
			return new[] { new Triangulation.Triangle(vertex, facet.GetVertex(0), pointOnFacet),
				new Triangulation.Triangle(vertex, facet.GetVertex(1), pointOnFacet) };
		}
	}
}
