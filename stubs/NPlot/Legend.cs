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
        public Placement VerticalEdgePlacement { get; set; }
        public Placement HorizontalEdgePlacement { get; set; }
        public int XOffset { get; set; }
        public int YOffset { get; set; }

        // Entries in columns of NumberItemsVertically rows, placed in the attached corner of the plot area.
        internal void Draw(Graphics g, Rectangle area, List<BasePlot> plots)
        {
            plots = plots.FindAll(p => p.ShowInLegend && !string.IsNullOrEmpty(p.Label));
            if (plots.Count == 0) return;
            const float sample = 20, gap = 4;
            float rowH = Math.Max(Font.GetHeight(g), 10) + 2, textW = 0;
            foreach (var p in plots) textW = Math.Max(textW, g.MeasureString(p.Label, Font).Width);
            int rows = Math.Max(1, Math.Min(NumberItemsVertically, plots.Count));
            int cols = (plots.Count + rows - 1) / rows;
            float colW = sample + gap + textW + gap;
            var box = new RectangleF(0, 0, cols * colW + gap, rows * rowH + gap);
            box.X = (yAttach == PlotSurface2D.YAxisPosition.Left ? area.Left + 5 : area.Right - box.Width - 5) + XOffset;
            box.Y = (xAttach == PlotSurface2D.XAxisPosition.Top ? area.Top + 5 : area.Bottom - box.Height - 5) + YOffset;
            g.FillRectangle(Brushes.White, box);
            if (BorderStyle == BorderType.Line) g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
            for (int i = 0; i < plots.Count; i++)
            {
                float x = box.X + gap + i / rows * colW, y = box.Y + gap / 2 + i % rows * rowH;
                plots[i].DrawSample(g, new RectangleF(x, y, sample, rowH));
                g.DrawString(plots[i].Label, Font, Brushes.Black, x + sample + gap, y + 1);
            }
        }
    }
}
