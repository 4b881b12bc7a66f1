/*
 * Checks that a PlotSurface2D draws its plots where its axis caches say, and that those caches map
 * pixels back to data coordinates. A red line along y = x and one blue square marker at (8, -5)
 * are drawn on a 300 by 200 bitmap. Every pixel is then mapped back to world coordinates: the red
 * ones must lie on the line, and the blue ones must centre on the marker.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using NPlot;
using NPlot.Windows;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class NPlotTests
    {
        [Fact]
        public void PlotDrawsDataWhereCachesMapPixelsBack()
        {
            // Without smoothing, drawn pixels keep the exact pen colours that the ARGB comparisons
            // look for; anti-aliased edges would blend them.
            var surface = new PlotSurface2D { SmoothingMode = SmoothingMode.None };
            // The third point has a NaN x; the expected X range of 0 to 10 shows that it widens
            // nothing.
            surface.Add(new LinePlot(new double[] { 0, 10, double.NaN }, new double[] { 0, 10, 5 }) { Pen = new Pen(Color.Red, 3) });
            surface.Add(new PointPlot(new Marker(Marker.MarkerType.FilledSquare, 9, new Pen(Color.Blue))) { AbscissaData = new float[] { 8 }, OrdinateData = new float[] { -5 } });
            // The axes already exist after adding: X spans the line's 0 to 10, and Y reaches down
            // to the marker's -5.
            Assert.Equal(new[] { 0.0, 10, -5, 10 }, new[] { surface.XAxis1.WorldMin, surface.XAxis1.WorldMax, surface.YAxis1.WorldMin, surface.YAxis1.WorldMax });
            // The caches are filled only by Draw.
            Assert.Null(surface.PhysicalXAxis1Cache);
            using (var bmp = new Bitmap(300, 200))
            {
                using (Graphics g = Graphics.FromImage(bmp)) surface.Draw(g, new Rectangle(0, 0, 300, 200));
                int red = 0; double bx = 0, by = 0, blue = 0;
                for (int i = 0; i < 300; i++)
                    for (int j = 0; j < 200; j++)
                    {
                        var p = new Point(i, j);
                        double x = surface.PhysicalXAxis1Cache.PhysicalToWorld(p, false), y = surface.PhysicalYAxis1Cache.PhysicalToWorld(p, false);
                        int argb = bmp.GetPixel(i, j).ToArgb();
                        // A tolerance of half a world unit on y - x allows for the 3-pixel pen
                        // width.
                        if (argb == Color.Red.ToArgb()) { red++; Assert.InRange(y - x, -0.5, 0.5); }
                        if (argb == Color.Blue.ToArgb()) { blue++; bx += x; by += y; }
                    }
                Assert.True(red > 100);
                // Averaging the blue pixels' world coordinates finds the marker's centre, expected
                // within 0.2 of x = 8 and 0.3 of y = -5.
                Assert.InRange(bx / blue, 7.8, 8.2);
                Assert.InRange(by / blue, -5.3, -4.7);
            }
            surface.Clear();
            // Clear removes the axes along with the plots.
            Assert.Null(surface.XAxis1);
        }
    }
}
