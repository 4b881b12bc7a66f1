/*
 * Checks contour band extraction on the plane z = x + y, sampled on a 5 by 5 grid.
 * GetInterContourRegions returns one list of polygons per level. Band i runs from levels[i] to the
 * next level, and the last band runs up to 8, the plane's highest z at (4, 4). Every vertex must
 * stay inside the grid, and because z equals x + y, its x + y must fall inside its band, within
 * 1e-9.
 */
using System.Collections.Generic;
using Mimera.Htpd.Surface3D;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class Surface3DTests
    {
        [Fact]
        public void ContourRegionsOfAPlaneLieInTheirBands()
        {
            var points = new List<Point3D>();
            for (int x = 0; x <= 4; x++)
                for (int y = 0; y <= 4; y++)
                    points.Add(new Point3D(x, y, x + y));
            double[] levels = { 0, 2, 4, 6 };

            List<Polygon2D>[] regions = Surface.GetInterContourRegions(new PointSet(points), levels);

            Assert.Equal(levels.Length, regions.Length);
            for (int band = 0; band < levels.Length; band++)
            {
                // Every band, the top one included, must yield at least one polygon.
                Assert.NotEmpty(regions[band]);
                // The last band has no next level, so the grid's maximum of 8 bounds it.
                double top = band + 1 < levels.Length ? levels[band + 1] : 8;
                foreach (Polygon2D polygon in regions[band])
                    foreach (Point2D p in polygon.ToArray())
                    {
                        Assert.InRange(p.X, -1e-9, 4 + 1e-9);
                        Assert.InRange(p.Y, -1e-9, 4 + 1e-9);
                        Assert.InRange(p.X + p.Y, levels[band] - 1e-9, top + 1e-9);
                    }
            }
        }
    }
}
