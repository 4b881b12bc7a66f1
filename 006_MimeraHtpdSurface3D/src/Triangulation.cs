/*
 * Keeps a set of 2D triangles and the adjacency between them, where two triangles are adjacent
 * when they share two vertexes, and grows the set by inserting points into a Delaunay
 * triangulation. The private neighbors table maps each member to a list of its adjacent members.
 * Add, Remove and Replace update both ends of every link, so the lists stay symmetric.
 * AddDelaunayPoint collects the triangles whose circumcircle holds the point and takes their outer
 * facets with GetBoundary. It joins each of those facets to the point and passes the old and new
 * triangles to Replace. Triangles are keyed by reference, while Facets compare as unordered vertex
 * pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mimera.Htpd.Surface3D
{
	public class Triangulation : IEnumerable<Triangulation.Triangle>
	{
		/// <summary>
		/// Number of member triangles: one per key of the adjacency table.
		/// </summary>
		public int Count
		{
			get { return neighbors.Count; }
		}

		/// <summary>
		/// Every triangle in neighbors must already be a member, because its list is looked up and
		/// appended to. The new triangle stores its own copy of the sequence.
		/// </summary>
		public void Add(Triangle triangle, IEnumerable<Triangle> neighbors)
		{
			// Zero area means collinear vertexes. The check runs before any link is made, so a
			// rejected Add leaves the table unchanged.
			if (triangle.SignedArea == 0.0)
			{
				throw new ArgumentException("Zero-area triangle");
			}
			this.neighbors.Add(triangle, new List<Triangle>(neighbors));
			foreach (Triangle neighbor in neighbors)
			{
				((List<Triangle>)this.neighbors[neighbor]).Add(triangle);
			}
		}

		/// <summary>
		/// Unlinks both sides: the triangle is dropped from each neighbor's list before its own
		/// entry goes.
		/// </summary>
		public void Remove(Triangle triangle)
		{
			foreach (Triangle neighbor in (List<Triangle>)neighbors[triangle])
			{
				((List<Triangle>)neighbors[neighbor]).Remove(triangle);
			}
			neighbors.Remove(triangle);
		}

		public void Remove(IEnumerable<Triangle> triangles)
		{
			foreach (Triangle triangle in triangles)
			{
				Remove(triangle);
			}
		}

		/// <summary>
		/// Swaps a group of member triangles for new ones and rebuilds only the links that touch
		/// them. newTriangles needs indexed access for the pairwise pass at the end.
		/// </summary>
		public void Replace(IEnumerable<Triangle> triangles, List<Triangle> newTriangles)
		{
			// Every new triangle is checked before anything is removed, so a zero-area one throws
			// with the table intact.
			foreach (Triangle newTriangle in newTriangles)
			{
				if (newTriangle.SignedArea == 0.0)
				{
					throw new ArgumentException("Zero-area triangle");
				}
			}

			// Set of the triangles around the old group; the values stay null.
			Hashtable unmodifiedNeighbors = new Hashtable();
			foreach (Triangle triangle in triangles)
			{
				foreach (Triangle neighbor in (List<Triangle>)neighbors[triangle])
				{
					unmodifiedNeighbors[neighbor] = null;
				}
			}

			// Old triangles adjacent to each other were also collected above. Dropping them here
			// leaves only the surviving outer neighbors.
			foreach (Triangle triangle in triangles)
			{
				Remove(triangle);
				unmodifiedNeighbors.Remove(triangle);
			}

			// Links to outer neighbors only. Links among the new triangles wait for the next loop,
			// because Add needs each neighbor already present.
			foreach (Triangle newTriangle in newTriangles)
			{
				List<Triangle> neighborsToAdd = new List<Triangle>();
				foreach (Triangle neighbor in unmodifiedNeighbors.Keys)
				{
					if (newTriangle.SharesFacetWith(neighbor))
					{
						neighborsToAdd.Add(neighbor);
					}
				}
				Add(newTriangle, neighborsToAdd);
			}

			// Each unordered pair is tested once, since j starts at i + 1, and is linked in both
			// lists. The cost grows with the square of newTriangles.Count.
			for (int i = 0; i < newTriangles.Count; i++)
			{
				for (int j = i + 1; j < newTriangles.Count; j++)
				{
					if (newTriangles[i].SharesFacetWith(newTriangles[j]))
					{
						((List<Triangle>)neighbors[newTriangles[i]]).Add(newTriangles[j]);
						((List<Triangle>)neighbors[newTriangles[j]]).Add(newTriangles[i]);
					}
				}
			}
		}

		public bool Contains(Triangle triangle)
		{
			return neighbors.ContainsKey(triangle);
		}

		/// <summary>
		/// Returns the stored list itself, not a copy.
		/// </summary>
		public List<Triangle> GetNeighbors(Triangle triangle)
		{
			List<Triangle> ret = (List<Triangle>)neighbors[triangle];
			if (ret == null)
			{
				throw new ArgumentException("Triangle is not part of the Triangulation");
			}
			return ret;
		}

		/// <summary>
		/// Each facet is toggled in the table, so a facet owned by two triangles of the set cancels
		/// out. Example: two triangles sharing AB give six facets; AB is added then removed,
		/// leaving four. Result order follows Hashtable key order.
		/// </summary>
		public static List<Facet> GetBoundary(IEnumerable<Triangle> triangles)
		{
			Hashtable boundary = new Hashtable();
			foreach (Triangle triangle in triangles)
			{
				foreach (Facet facet in triangle.GetFacets())
				{
					if (boundary.ContainsKey(facet))
					{
						boundary.Remove(facet);
					}
					else
					{
						boundary.Add(facet, null);
					}
				}
			}

			List<Facet> ret = new List<Facet>();
			foreach (Facet facet in boundary.Keys)
			{
				ret.Add(facet);
			}
			return ret;
		}

		/// <summary>
		/// Builds one polygon per group of the given triangles connected through shared facets.
		/// Each group starts from the vertexes of its first unvisited triangle and grows
		/// depth-first. triangles.Contains scans the list linearly.
		/// </summary>
		public List<Polygon2D> GetBoundaryAsPolygons(List<Triangle> triangles)
		{
			List<Polygon2D> ret = new List<Polygon2D>();

			Hashtable addedTriangles = new Hashtable();
			foreach (Triangle triangle in triangles)
			{
				if (!addedTriangles.ContainsKey(triangle))
				{

					addedTriangles.Add(triangle, null);
					Polygon2D polygon = new Polygon2D(triangle.GetVertexes());

					// A stack, so the walk runs depth-first.
					Stack<BoundaryQueueItem> stack = new Stack<BoundaryQueueItem>();
					// Seeds the walk with each in-subset neighbor of the seed triangle, recording
					// the edge shared with it.
					foreach (Point2D vertex in triangle.GetVertexes())
					{
						Triangle neighbor = GetNeighborOppositeVertex(triangle, vertex);
						if (neighbor != null && triangles.Contains(neighbor))
						{
							stack.Push(new BoundaryQueueItem(triangle.GetFacetOppositeVertex(vertex), neighbor));
						}
					}

					while (stack.Count > 0)
					{
						BoundaryQueueItem item = stack.Pop();
						// A triangle can be pushed several times through different facets; only
						// its first pop adds it.
						if (!addedTriangles.ContainsKey(item.Triangle))
						{
							addedTriangles.Add(item.Triangle, null);

							// The reached triangle's third vertex goes into the polygon together
							// with the endpoints of the shared facet it expands.
							Point2D vertex = item.Triangle.GetVertexOppositeFacet(item.Facet);
							polygon.InsertPoint(vertex, item.Facet.GetVertex(0), item.Facet.GetVertex(1));
							// The facets opposite the shared facet's two vertexes are the reached
							// triangle's other two edges. The shared facet lies opposite the new
							// vertex and would lead back, so it is not followed.
							for (int i = 0; i < 2; i++)
							{
								Point2D facetVertex = item.Facet.GetVertex(i);
								Triangle neighbor = GetNeighborOppositeVertex(item.Triangle, facetVertex);
								if (neighbor != null && triangles.Contains(neighbor))
								{
									stack.Push(new BoundaryQueueItem(item.Triangle.GetFacetOppositeVertex(facetVertex), neighbor));
								}
							}
						}
					}

					polygon.RemoveHairpins();
					ret.Add(polygon);
				}
			}
			return ret;
		}

		/// <summary>
		/// Collects every triangle whose circumcircle contains the point, counting points on the
		/// circle. At least one of them must also contain the point, or ArgumentException is thrown
		/// before any change. Scans all triangles.
		/// </summary>
		public List<Triangle> AddDelaunayPoint(Point2D point)
		{
			List<Triangle> affected = new List<Triangle>();
			bool pointInTriangulation = false;
			foreach (Triangle triangle in neighbors.Keys)
			{
				if (triangle.CircumcircleContainsPoint(point))
				{
					affected.Add(triangle);
					if (triangle.ContainsPoint(point))
					{
						pointInTriangulation = true;
					}
				}
			}
			if (!pointInTriangulation)
			{
				throw new ArgumentException("Added point was outside the triangulation");
			}

			// Example: if only ABC's circumcircle holds point P, the boundary is AB, BC and CA,
			// and ABP, BCP and CAP replace ABC. A point collinear with a boundary facet yields a
			// zero-area triangle, and Replace throws before changing anything.
			List<Triangle> rebuildTriangles = new List<Triangle>();
			foreach (Facet boundary in GetBoundary(affected))
			{
				rebuildTriangles.Add(new Triangle(boundary.GetVertex(0), boundary.GetVertex(1), point));
			}

			Replace(affected, rebuildTriangles);
			return rebuildTriangles;
		}

		/// <summary>
		/// For neighbors sharing a facet, one that lacks this vertex must hold the other two
		/// vertexes. The first such neighbor therefore lies across the opposite facet, and null
		/// means no neighbor is there.
		/// </summary>
		public Triangle GetNeighborOppositeVertex(Triangle triangle, Point2D vertex)
		{
			if (Array.IndexOf(triangle.GetVertexes(), vertex) < 0)
			{
				throw new ArgumentException("The vertex does not match the triangle");
			}
			foreach (Triangle neighbor in (List<Triangle>)neighbors[triangle])
			{
				if (Array.IndexOf(neighbor.GetVertexes(), vertex) < 0)
				{
					return neighbor;
				}
			}
			return null;
		}

		/// <summary>
		/// Flood fill. Returns the start and every member reachable through neighbors whose
		/// hashtable tag Equals the start's tag. Triangles with a different or missing tag are
		/// visited but not crossed. The start must be a member with a non-null tag.
		/// </summary>
		public List<Triangle> GetSimilarNeighbors(Triangle triangle, Hashtable hashtable)
		{
			if (!neighbors.ContainsKey(triangle))
			{
				throw new ArgumentException("Triangle is not part of the Triangulation");
			}
			if (!hashtable.ContainsKey(triangle) || hashtable[triangle] == null)
			{
				throw new ArgumentException("Invalid hashtable entry");
			}
                
			List<Triangle> ret = new List<Triangle>();
			Hashtable visited = new Hashtable();
			Hashtable todo = new Hashtable();
			todo.Add(triangle, null);

			IEnumerator todoEnumerator = todo.Keys.GetEnumerator();
			while (todoEnumerator.MoveNext())
			{
				Triangle candidate = (Triangle)todoEnumerator.Current;
				if (!visited.ContainsKey(candidate))
				{
					visited.Add(candidate, null);
					object tagValue = hashtable[candidate];
					if (tagValue != null && tagValue.Equals(hashtable[triangle]))
					{
						ret.Add(candidate);
						foreach (Triangle neighbor in (List<Triangle>)neighbors[candidate])
						{
							todo[neighbor] = null;
						}
						todoEnumerator = todo.Keys.GetEnumerator();
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// A member triangle appears in its own result, since it shares its vertexes with itself.
		/// </summary>
		public List<Triangle> GetTrianglesSharingAVertexWith(Triangle triangle)
		{
			List<Triangle> ret = new List<Triangle>();
			foreach (Triangle member in neighbors.Keys)
			{
				if (member.SharesVertexWith(triangle))
				{
					ret.Add(member);
				}
			}
			return ret;
		}

		/// <summary>
		/// Order follows Hashtable key order. Changing the triangulation mid-enumeration makes the
		/// Hashtable enumerator throw.
		/// </summary>
		public IEnumerator<Triangle> GetEnumerator()
		{
			return new TriangleEnumeratorAdapter(neighbors.Keys.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new TriangleEnumeratorAdapter(neighbors.Keys.GetEnumerator());
		}

		/// <summary>
		/// Key: a member Triangle; value: a List&lt;Triangle&gt; of its adjacent members, with
		/// every link stored on both sides.
		/// </summary>
		private readonly Hashtable neighbors = new Hashtable();

		public class Triangle
		{
			private readonly Point2D[] vertexes;

			public Triangle(Point2D vertex1, Point2D vertex2, Point2D vertex3)
			{
				vertexes = new[] { vertex1, vertex2, vertex3 };
			}

			/// <summary>
			/// Its sign gives vertex orientation, and zero marks collinear vertexes; this file uses
			/// only the sign and the zero test.
			/// </summary>
			public double SignedArea
			{
				get
				{
					return LinearAlgebra.CrossProductMagnitude(vertexes[1] - vertexes[0],
															   vertexes[2] - vertexes[0]);
				}
			}

			public Point2D[] GetVertexes()
			{
				return vertexes;
			}

			/// <summary>
			/// Facets in vertex order: v0v1, v1v2, v2v0.
			/// </summary>
			public Facet[] GetFacets()
			{
				return new[] { new Facet(vertexes[0], vertexes[1]),
							   new Facet(vertexes[1], vertexes[2]),
							   new Facet(vertexes[2], vertexes[0]) };
			}

			/// <summary>
			/// The other two vertexes in cyclic order; for index 1 the facet is (v2, v0).
			/// </summary>
			public Facet GetFacetOppositeVertex(Point2D vertex)
			{
				int index = Array.IndexOf(vertexes, vertex);
				if (index < 0)
				{
					throw new ArgumentException("Vertex not in triangle");
				}
				return new Facet(vertexes[(index + 1) % 3], vertexes[(index + 2) % 3]);
			}

			/// <summary>
			/// Indexes 0, 1 and 2 sum to 3, so the missing index is 3 minus the facet's two.
			/// Example: facet (v2, v0) gives 3 - 2 = 1.
			/// </summary>
			public Point2D GetVertexOppositeFacet(Facet facet)
			{
				int vertex1Index = Array.IndexOf(vertexes, facet.GetVertex(0));
				int vertex2Index = Array.IndexOf(vertexes, facet.GetVertex(1));
				if (vertex1Index < 0 || vertex2Index < 0)
				{
					throw new ArgumentException("Facet not in triangle");
				}
				return vertexes[3 - (vertex1Index + vertex2Index)];
			}

			/// <summary>
			/// Being inside the angles at vertex 0 and at vertex 1 together is the same as being
			/// inside the triangle. Edge points count as inside because both tests use &gt;= 0.
			/// </summary>
			public bool ContainsPoint(Point2D point)
			{
				return AngleContainsPoint(point, 0) && AngleContainsPoint(point, 1);
			}

			/// <summary>
			/// Takes the determinant of rows (x, y, x²+y², 1) for the three vertexes and the point.
			/// Its sign depends on orientation, so it is flipped for negative area, and zero (a
			/// point on the circle) counts as contained.
			/// </summary>
			public bool CircumcircleContainsPoint(Point2D point)
			{
				double det = LinearAlgebra.Determinant(new[] {
					CircumcircleMatrixRow(vertexes[0]),
					CircumcircleMatrixRow(vertexes[1]),
					CircumcircleMatrixRow(vertexes[2]),
					CircumcircleMatrixRow(point) });
				if (SignedArea < 0)
				{
					det *= -1.0f;
				}
				return det >= 0.0f;
			}

			public bool SharesVertexWith(Triangle other)
			{
				for (int i = 0; i < vertexes.Length; i++)
				{
					for (int j = 0; j < other.vertexes.Length; j++)
					{
						if (vertexes[i].Equals(other.vertexes[j]))
						{
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// True once two vertex pairs match; a triangle shares a facet with itself.
			/// </summary>
			public bool SharesFacetWith(Triangle other)
			{
				int count = 0;
				for (int i = 0; i < vertexes.Length; i++)
				{
					for (int j = 0; j < other.vertexes.Length; j++)
					{
						if (vertexes[i].Equals(other.vertexes[j]))
						{
							count++;
							if (count == 2)
							{
								return true;
							}
						}
					}
				}
				return false;
			}

			private static double[] CircumcircleMatrixRow(Point2D p)
			{
				return new[] { p.X, p.Y, p.X * p.X + p.Y * p.Y, 1.0 };
			}

			/// <summary>
			/// Writes point minus the vertex as lambda1·v1 + lambda2·v2 and solves with cross
			/// products, using cross(point, v) - cross(vertex, v) for cross(point - vertex, v).
			/// Example: vertexes (0,0), (1,0), (0,1) and point (0.25,0.25) at vertex 0 give both
			/// lambdas 0.25, so the point is inside.
			/// </summary>
			private bool AngleContainsPoint(Point2D point, int vertex)
			{
				Point2D vertexPosn = vertexes[vertex];
				Point2D v1 = vertexes[(vertex + 1) % 3] - vertexPosn;
				Point2D v2 = vertexes[(vertex + 2) % 3] - vertexPosn;

				double crossP = LinearAlgebra.CrossProductMagnitude(v1, v2);
				double lambda1 = (LinearAlgebra.CrossProductMagnitude(point, v2) -
								  LinearAlgebra.CrossProductMagnitude(vertexPosn, v2)) / crossP;
				double lambda2 = -(LinearAlgebra.CrossProductMagnitude(point, v1) -
								   LinearAlgebra.CrossProductMagnitude(vertexPosn, v1)) / crossP;
				return lambda1 >= 0.0 && lambda2 >= 0.0;
			}
		}

		/// <summary>
		/// Unordered edge: (a, b) equals (b, a), and the XOR hash is order-free too. This lets
		/// GetBoundary match a facet seen from both of its triangles.
		/// </summary>
		public class Facet
		{
			private readonly Point2D vertex1;
			private readonly Point2D vertex2;

			public Facet(Point2D vertex1, Point2D vertex2)
			{
				this.vertex1 = vertex1;
				this.vertex2 = vertex2;
			}

			public Point2D[] GetVertexes()
			{
				return new[] { vertex1, vertex2 };
			}

			public Point2D GetVertex(int index)
			{
				if (index == 0) return vertex1;
				if (index == 1) return vertex2;
				throw new ArgumentOutOfRangeException("index");
			}

			public override bool Equals(object obj)
			{
				Facet other = obj as Facet;
				return other != null &&
					   ((vertex1.Equals(other.vertex1) && vertex2.Equals(other.vertex2)) ||
						(vertex1.Equals(other.vertex2) && vertex2.Equals(other.vertex1)));
			}

			public override int GetHashCode()
			{
				return vertex1.GetHashCode() ^ vertex2.GetHashCode();
			}
		}

		/// <summary>
		/// Pending walk step: Facet is the edge shared with an added triangle, and Triangle is the
		/// neighbor across it.
		/// </summary>
		private class BoundaryQueueItem
		{
			private readonly Facet facet;
			private readonly Triangle triangle;

			public BoundaryQueueItem(Facet f, Triangle t)
			{
				facet = f;
				triangle = t;
			}

			public Facet Facet
			{
				get { return facet; }
			}

			public Triangle Triangle
			{
				get { return triangle; }
			}
		}

		/// <summary>
		/// Exposes the adjacency table's non-generic key enumerator as IEnumerator&lt;Triangle&gt;
		/// by casting each key.
		/// </summary>
		private sealed class TriangleEnumeratorAdapter : IEnumerator<Triangle>
		{
			private IEnumerator encapsulated;

			public TriangleEnumeratorAdapter(IEnumerator encapsulated)
			{
				this.encapsulated = encapsulated;
			}

			public Triangle Current
			{
				get { return (Triangle)encapsulated.Current; }
			}

			public void Dispose()
			{
				encapsulated = null;
				GC.SuppressFinalize(this);
			}

			object IEnumerator.Current
			{
				get { return encapsulated.Current; }
			}

			public bool MoveNext()
			{
				return encapsulated.MoveNext();
			}

			public void Reset()
			{
				encapsulated.Reset();
			}
		}
	}
}
