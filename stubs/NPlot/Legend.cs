// Stand-in for the outside NPlot plotting library, written from this program's calls; not the real library.
using System;
using System.Collections.Generic;
using System.Drawing;
using NPlot.Windows;

namespace NPlot
{
    public class LegendBase
    {
        public enum BorderType { None, Line }

        public BorderType BorderStyle { get; set; }
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 8.25f);
    }

    public class Legend : LegendBase
    {
        public enum Placement { Inside, Outside }

        private PlotSurface2D.XAxisPosition xAttach = PlotSurface2D.XAxisPosition.Top;
        private PlotSurface2D.YAxisPosition yAttach = PlotSurface2D.YAxisPosition.Right;

        public void AttachTo(PlotSurface2D.XAxisPosition xAxisPosition, PlotSurface2D.YAxisPosition yAxisPosition)
        {
            xAttach = xAxisPosition;
            yAttach = yAxisPosition;
        }

        public int NumberItemsVertically { get; set; } = int.MaxValue;
        // Inside or outside the attached vertical (left or right) edge of the plot area; a legend
        // that no caller places stands beside the plot area.
        public Placement VerticalEdgePlacement { get; set; } = Placement.Outside;
        // Inside or outside the attached horizontal (top or bottom) edge: outside is above or below.
        public Placement HorizontalEdgePlacement { get; set; }
        public int XOffset { get; set; }
        public int YOffset { get; set; }

        internal bool AttachedLeft { get { return yAttach == PlotSurface2D.YAxisPosition.Left; } }
        internal bool AttachedTop { get { return xAttach == PlotSurface2D.XAxisPosition.Top; } }

        // The room kept free outside the plot area's edges: a width beside it, a height above or below it.
        // Both this and Draw take only the plots shown in the legend.
        internal Size OutsideRoom(Graphics g, List<BasePlot> plots)
        {
            if (plots.Count == 0) return Size.Empty;
            int rows;
            float colW, rowH;
            Size box = Size.Ceiling(Box(g, plots, out rows, out colW, out rowH).Size);
            return new Size(VerticalEdgePlacement == Placement.Outside ? box.Width + 10 : 0, HorizontalEdgePlacement == Placement.Outside ? box.Height + 10 : 0);
        }

        private RectangleF Box(Graphics g, List<BasePlot> plots, out int rows, out float colW, out float rowH)
        {
            float textW = 0;
            rowH = Math.Max(Font.GetHeight(g), 10) + 2;
            foreach (var p in plots) textW = Math.Max(textW, g.MeasureString(p.Label, Font).Width);
            rows = Math.Max(1, Math.Min(NumberItemsVertically, plots.Count));
            int cols = (plots.Count + rows - 1) / rows;
            colW = Sample + Gap + textW + Gap;
            return new RectangleF(0, 0, cols * colW + Gap, rows * rowH + Gap);
        }

        private const float Sample = 20, Gap = 4;

        // Entries in columns of NumberItemsVertically rows, in the attached corner of the plot area,
        // or in the room kept outside an edge where placed Outside.
        internal void Draw(Graphics g, Rectangle area, Rectangle bounds, List<BasePlot> plots)
        {
            if (plots.Count == 0) return;
            int rows;
            float colW, rowH;
            var box = Box(g, plots, out rows, out colW, out rowH);
            if (VerticalEdgePlacement == Placement.Outside)
                box.X = AttachedLeft ? bounds.Left + 5 : area.Right + 10;
            else
                box.X = AttachedLeft ? area.Left + 5 : area.Right - box.Width - 5;
            if (HorizontalEdgePlacement == Placement.Outside)
                box.Y = AttachedTop ? area.Top - box.Height - 5 : bounds.Bottom - box.Height - 5;
            else
                box.Y = AttachedTop ? area.Top + 5 : area.Bottom - box.Height - 5;
            box.Offset(XOffset, YOffset);
            g.FillRectangle(Brushes.White, box);
            if (BorderStyle == BorderType.Line) g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
            for (int i = 0; i < plots.Count; i++)
            {
                float x = box.X + Gap + i / rows * colW, y = box.Y + Gap / 2 + i % rows * rowH;
                plots[i].DrawSample(g, new RectangleF(x, y, Sample, rowH));
                g.DrawString(plots[i].Label, Font, Brushes.Black, x + Sample + Gap, y + 1);
            }
        }
    }
}
