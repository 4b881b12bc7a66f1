// Stand-in for the outside NPlot plotting library, written from this program's calls; not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NPlot
{
    // Anything PlotSurface2D.Add accepts.
    public abstract class Drawable
    {
        internal abstract void Draw(Graphics g, PhysicalAxis xa, PhysicalAxis ya);

        // The range of the finite data; false when there is none.
        internal virtual bool Range(out double x0, out double x1, out double y0, out double y1)
        {
            x0 = x1 = y0 = y1 = double.NaN;
            return false;
        }
    }

    public abstract class BasePlot : Drawable
    {
        public object AbscissaData { get; set; }
        public object OrdinateData { get; set; }
        public string Label { get; set; }
        public bool ShowInLegend { get; set; } = true;

        internal abstract void DrawSample(Graphics g, RectangleF r);

        private static double[] ToDoubles(object data)
        {
            var list = new List<double>();
            if (data is IEnumerable e) foreach (object o in e) list.Add(Convert.ToDouble(o));
            return list.ToArray();
        }

        // (x, y) pairs up to the shorter length; non-finite pairs come back as NaN.
        internal List<PointF> Points(PhysicalAxis xa, PhysicalAxis ya)
        {
            double[] x = ToDoubles(AbscissaData), y = ToDoubles(OrdinateData);
            var pts = new List<PointF>();
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
                pts.Add(Finite(x[i]) && Finite(y[i]) ? new PointF(xa.WorldToPhysical(x[i]), ya.WorldToPhysical(y[i])) : new PointF(float.NaN, float.NaN));
            return pts;
        }

        internal static bool Finite(double v) { return !double.IsNaN(v) && !double.IsInfinity(v); }

        internal override bool Range(out double x0, out double x1, out double y0, out double y1)
        {
            double[] x = ToDoubles(AbscissaData), y = ToDoubles(OrdinateData);
            x0 = y0 = double.MaxValue; x1 = y1 = double.MinValue;
            bool any = false;
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
            {
                if (!Finite(x[i]) || !Finite(y[i])) continue;
                any = true;
                x0 = Math.Min(x0, x[i]); x1 = Math.Max(x1, x[i]);
                y0 = Math.Min(y0, y[i]); y1 = Math.Max(y1, y[i]);
            }
            return any;
        }
    }

    public class Marker
    {
        /// <summary>
        /// This stub has only seven marker shapes, fewer than NPlot's Marker.MarkerType.
        /// </summary>
        public enum MarkerType { Cross1, Cross2, Circle, FilledCircle, Square, FilledSquare, Triangle2 }

        private readonly MarkerType type;
        private readonly int size;
        private Pen pen;

        public Marker(MarkerType type, int size) : this(type, size, new Pen(Color.Black)) { }

        public Marker(MarkerType type, int size, Pen pen)
        {
            this.type = type;
            this.size = size;
            this.pen = pen;
        }

        public Color Color { get { return pen.Color; } set { pen = new Pen(value, pen.Width); } }
        public Brush FillBrush { get; set; }
        public bool Filled { get; set; }

        internal void Draw(Graphics g, float x, float y)
        {
            float h = size / 2f;
            var box = new RectangleF(x - h, y - h, size, size);
            var tri = new[] { new PointF(x, y - h), new PointF(x + h, y + h), new PointF(x - h, y + h) };
            bool fill = Filled || type == MarkerType.FilledCircle || type == MarkerType.FilledSquare;
            Brush brush = fill ? FillBrush ?? new SolidBrush(pen.Color) : null;
            switch (type)
            {
                case MarkerType.Cross1:
                    g.DrawLine(pen, x - h, y, x + h, y);
                    g.DrawLine(pen, x, y - h, x, y + h);
                    break;
                case MarkerType.Cross2:
                    g.DrawLine(pen, x - h, y - h, x + h, y + h);
                    g.DrawLine(pen, x - h, y + h, x + h, y - h);
                    break;
                case MarkerType.Circle:
                case MarkerType.FilledCircle:
                    if (fill) g.FillEllipse(brush, box);
                    g.DrawEllipse(pen, box);
                    break;
                case MarkerType.Square:
                case MarkerType.FilledSquare:
                    if (fill) g.FillRectangle(brush, box);
                    g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
                    break;
                case MarkerType.Triangle2:
                    if (fill) g.FillPolygon(brush, tri);
                    g.DrawPolygon(pen, tri);
                    break;
            }
        }
    }

    public class PointPlot : BasePlot
    {
        public PointPlot(Marker marker) { Marker = marker; }

        public Marker Marker { get; }

        internal override void Draw(Graphics g, PhysicalAxis xa, PhysicalAxis ya)
        {
            foreach (PointF p in Points(xa, ya))
                if (!float.IsNaN(p.X)) Marker.Draw(g, p.X, p.Y);
        }

        internal override void DrawSample(Graphics g, RectangleF r)
        {
            Marker.Draw(g, r.X + r.Width / 2, r.Y + r.Height / 2);
        }
    }

    public class LinePlot : BasePlot
    {
        public LinePlot() { }

        // The ordinate comes first.
        public LinePlot(object ordinateData, object abscissaData)
        {
            OrdinateData = ordinateData;
            AbscissaData = abscissaData;
        }

        public Pen Pen { get; set; } = new Pen(Color.Black);
        public Color Color { get { return Pen.Color; } set { Pen = new Pen(value, Pen.Width); } }

        internal override void Draw(Graphics g, PhysicalAxis xa, PhysicalAxis ya)
        {
            // A non-finite point breaks the line.
            var run = new List<PointF>();
            foreach (PointF p in Points(xa, ya))
            {
                if (!float.IsNaN(p.X)) run.Add(p);
                if (float.IsNaN(p.X) && run.Count > 0) { Lines(g, run); run.Clear(); }
            }
            Lines(g, run);
        }

        private void Lines(Graphics g, List<PointF> run)
        {
            if (run.Count > 1) g.DrawLines(Pen, run.ToArray());
        }

        internal override void DrawSample(Graphics g, RectangleF r)
        {
            g.DrawLine(Pen, r.Left, r.Y + r.Height / 2, r.Right, r.Y + r.Height / 2);
        }
    }

    public class FilledRegion : Drawable
    {
        private readonly LinePlot line1, line2;

        public FilledRegion(LinePlot line1, LinePlot line2)
        {
            this.line1 = line1;
            this.line2 = line2;
        }

        public Brush Brush { get; set; } = Brushes.Gray;

        internal override void Draw(Graphics g, PhysicalAxis xa, PhysicalAxis ya)
        {
            var pts = line1.Points(xa, ya);
            var back = line2.Points(xa, ya);
            back.Reverse();
            pts.AddRange(back);
            pts.RemoveAll(p => float.IsNaN(p.X));
            if (pts.Count > 2) g.FillPolygon(Brush, pts.ToArray());
        }

        internal override bool Range(out double x0, out double x1, out double y0, out double y1)
        {
            double a0, a1, b0, b1;
            bool has1 = line1.Range(out x0, out x1, out y0, out y1), has2 = line2.Range(out a0, out a1, out b0, out b1);
            if (!has1) { x0 = a0; x1 = a1; y0 = b0; y1 = b1; }
            else if (has2) { x0 = Math.Min(x0, a0); x1 = Math.Max(x1, a1); y0 = Math.Min(y0, b0); y1 = Math.Max(y1, b1); }
            return has1 || has2;
        }
    }

    public class Grid : Drawable
    {
        public enum GridType { None, Coarse, Fine }

        public GridType HorizontalGridType { get; set; } = GridType.Coarse;
        public GridType VerticalGridType { get; set; } = GridType.Coarse;

        internal override void Draw(Graphics g, PhysicalAxis xa, PhysicalAxis ya)
        {
            using (var pen = new Pen(Color.LightGray) { DashStyle = DashStyle.Dot })
            {
                if (VerticalGridType != GridType.None)
                    foreach (var t in xa.Axis.Ticks(xa.Min, xa.Max, VerticalGridType == GridType.Fine))
                        g.DrawLine(pen, xa.WorldToPhysical(t.Key), ya.P0, xa.WorldToPhysical(t.Key), ya.P1);
                if (HorizontalGridType != GridType.None)
                    foreach (var t in ya.Axis.Ticks(ya.Min, ya.Max, HorizontalGridType == GridType.Fine))
                        g.DrawLine(pen, xa.P0, ya.WorldToPhysical(t.Key), xa.P1, ya.WorldToPhysical(t.Key));
            }
        }
    }
}
