using System;
using System.Collections.Generic;
using System.Drawing;

namespace Mimera.Htpd.Gui.DataProviders
{
	/// <summary>
	/// Comparator based on increasing X.
	/// </summary>
	internal class IncreasingXComparer : IComparer<PointF>
	{
		/// <summary>
		/// Compare points.
		/// </summary>
		/// <param name="a">First point to compare.</param>
		/// <param name="b">Second point to compare.</param>
		public int Compare(PointF a, PointF b)
		{
			// Points are ordered by X, and points with equal X are ordered by Y, so the result
			// never depends on the input order.
			int xOrder = (a.X.CompareTo(b.X));

			if (xOrder != 0)
			{
				return xOrder;
			}

			return (a.Y.CompareTo(b.Y));
		}
	}
}
