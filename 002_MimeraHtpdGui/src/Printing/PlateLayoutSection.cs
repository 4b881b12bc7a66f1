#region

using System;
using System.Collections.Generic;
using System.Drawing;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.MLC;

#endregion

namespace Mimera.Htpd.Gui.Printing
{
    /// <summary>
    /// The plate with the condition number of each well, and a legend of what each condition holds.
    /// The all-factors view of the layout is printed.
    /// </summary>
    public class PlateLayoutSection : PrintableSection
    {
        public PlateLayoutSection(Workspace workspace)
        {
            AddItem(new TextItem("Plate Layout", 2));
            using (var layout = new PlateLayoutVisualizationDataProvider(workspace.PlateType, workspace.ExperimentalDesign))
            {
                // The last view is the one with all factors.
                layout.SelectedView = layout.ViewCount - 1;
                int[][] numbers = layout.GetConditionNumbers();
                string[][] descriptions = layout.GetDescriptions();

                // The legend lists each condition once, with the description of its first well.
                var legend = new SortedDictionary<int, string>();
                // Colours are kept only for numbers that enter the legend, so Print finds a colour
                // for every non-negative number.
                var colors = new Dictionary<int, Color>();
                for (int r = 0; r < numbers.Length; r++)
                {
                    for (int c = 0; c < numbers[r].Length; c++)
                    {
                        int n = numbers[r][c];
                        // A negative number marks a well without a condition. It is left out of
                        // the legend and printed as an empty cell.
                        if (n >= 0 && !legend.ContainsKey(n))
                        {
                            legend.Add(n, descriptions[r][c]);
                            colors.Add(n, layout.GetConditionColor(n));
                        }
                    }
                }
                AddItem(new PlateGridItem(numbers, colors));
                AddItem(new SpacerItem(PrintingHelp.SectionSpacing));

                TableItem table = new TableItem(2);
                table.RowPadding = PrintingHelp.PaddingSize;
                TextItem condition = new TextItem("Condition");
                condition.Bold = true;
                TextItem content = new TextItem("Content");
                content.Bold = true;
                table.AddRow(condition, content);
                foreach (var entry in legend)
                {
                    // Condition numbers start at 0 and are printed from 1: condition 0 appears as
                    // "1".
                    table.AddRow(new TextItem((entry.Key + 1).ToString()), new TextItem(entry.Value));
                }
                AddItem(table);
            }
        }

        /// <summary>
        /// Draws the wells as a grid with row letters and column numbers; a well shows its condition
        /// number (counted from 1) and, in colour, the condition's colour.
        /// </summary>
        private class PlateGridItem : IPrintableItem
        {
            private readonly int[][] numbers;
            private readonly Dictionary<int, Color> colors;

            public PlateGridItem(int[][] numbers, Dictionary<int, Color> colors)
            {
                this.numbers = numbers;
                this.colors = colors;
            }

            private float CellSize(RectangleF bounds)
            {
                // The column count comes from the first row. One extra cell is left for the row
                // letters, and cells are at most 40 units. For example, a width of 500 and 12
                // columns gives 500 / 13 ≈ 38.5.
                int columns = numbers.Length > 0 ? numbers[0].Length : 0;
                return Math.Min(40f, bounds.Width / (columns + 1));
            }

            public float Height(Graphics graphics, RectangleF bounds)
            {
                // One extra row holds the column numbers.
                return CellSize(bounds) * (numbers.Length + 1);
            }

            public bool KeepWithNext
            {
                get { return false; }
            }

            public void Print(Graphics graphics, RectangleF bounds, bool useColor)
            {
                float size = CellSize(bounds);
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                for (int r = 0; r < numbers.Length; r++)
                {
                    float y = bounds.Y + (r + 1) * size;
                    // Row 0 is labelled A, row 7 is labelled H.
                    graphics.DrawString(((char)('A' + r)).ToString(), PrintingHelp.FontNormalBold, PrintingHelp.BrushText, new RectangleF(bounds.X, y, size, size), format);
                    for (int c = 0; c < numbers[r].Length; c++)
                    {
                        float x = bounds.X + (c + 1) * size;
                        // Column headings are drawn once, while the first row is drawn.
                        if (r == 0)
                            graphics.DrawString((c + 1).ToString(), PrintingHelp.FontNormalBold, PrintingHelp.BrushText, new RectangleF(x, bounds.Y, size, size), format);
                        var cell = new RectangleF(x, y, size, size);
                        int n = numbers[r][c];
                        if (n >= 0)
                        {
                            if (useColor)
                            {
                                using (var brush = new SolidBrush(colors[n]))
                                    graphics.FillRectangle(brush, cell);
                            }
                            graphics.DrawString((n + 1).ToString(), PrintingHelp.FontNormal, PrintingHelp.BrushText, cell, format);
                        }
                        // The outline is drawn after the fill, so it stays visible over the
                        // colour.
                        graphics.DrawRectangle(PrintingHelp.PenThinLine, x, y, size, size);
                    }
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
