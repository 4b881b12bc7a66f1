/*
 * Draws a plate map from a provider's grid of condition numbers and descriptions, for the view
 * picked in a combo box, and lets the user switch gradient colouring. Init subscribes to the
 * provider's three change events and fills the combo. Each display change pulls fresh arrays from
 * the provider and repaints. Painting and mouse tracking share CellSize, so the well under the
 * pointer matches the drawn grid. The updating flag keeps refills of the combo and check box from
 * being written back to the provider as user choices.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.PhysicalLayout
{
    /// <summary>
    /// Draws the plate map of a layout: per well the condition number in its condition colour, for
    /// the view chosen in the combo box. The description of the well under the mouse is shown below.
    /// </summary>
    public class PlateLayoutDisplayControl : UserControl
    {
        /// <summary>
        /// Width in pixels of the column number strip at the top and of the row letter strip at the
        /// left.
        /// </summary>
        private const int HEADER = 20;
        private IDisplayPlateLayout dataProvider;
        /// <summary>
        /// Indexed [row][column]; a negative number marks a well with no condition. The array stays
        /// empty until Init loads the provider's data.
        /// </summary>
        private int[][] numbers = new int[0][];
        private string[][] descriptions = new string[0][];
        private ComboBox cboView;
        private CheckBox chkGradient;
        private DoubleBufferedPanel pPlate;
        private Label lblWell;
        private bool updating;

        public PlateLayoutDisplayControl()
        {
            cboView = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(40, 2), Width = 300 };
            chkGradient = new CheckBox { Text = "Gradient colours", Location = new Point(355, 2), AutoSize = true };
            Panel pTop = new Panel { Dock = DockStyle.Top, Height = 28 };
            pTop.Controls.Add(new Label { Text = "View", Location = new Point(0, 6), AutoSize = true });
            pTop.Controls.Add(cboView);
            pTop.Controls.Add(chkGradient);
            pPlate = new DoubleBufferedPanel { Dock = DockStyle.Fill, BackColor = SystemColors.Window };
            lblWell = new Label { Dock = DockStyle.Bottom, Height = 60, BackColor = SystemColors.Info };
            // The Fill panel is added first because WinForms lays out docked controls from the
            // last added to the first. This lets pTop and lblWell take their strips before the
            // plate fills the rest.
            Controls.Add(pPlate);
            Controls.Add(lblWell);
            Controls.Add(pTop);
            cboView.SelectedIndexChanged += OnViewSelected;
            chkGradient.CheckedChanged += OnGradientChecked;
            pPlate.Paint += OnPlatePaint;
            pPlate.MouseMove += OnPlateMouseMove;
            // The cell size depends on the panel size, so every resize redraws the grid.
            pPlate.Resize += delegate { pPlate.Invalidate(); };
        }

        /// <summary>
        /// Provider can only be set once else an exception will be thrown.
        /// </summary>
        public void Init(IDisplayPlateLayout provider)
        {
            if (dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;
            dataProvider.AvailableViewsChanged += OnAvailableViewsChanged;
            dataProvider.SelectedViewChanged += OnDisplayChanged;
            dataProvider.DisplaySettingsChanged += OnDisplayChanged;
            // Runs the first fill directly, since the events fire only on later changes.
            OnAvailableViewsChanged(this, EventArgs.Empty);
        }

        private void OnAvailableViewsChanged(object sender, EventArgs e)
        {
            updating = true;
            cboView.Items.Clear();
            for (int i = 0; i < dataProvider.ViewCount; i++)
                cboView.Items.Add(dataProvider.GetViewName(i));
            // Setting SelectedIndex raises OnViewSelected. The updating flag turns that call into
            // a no-op, so the provider's own selection is not written back to it.
            cboView.SelectedIndex = dataProvider.SelectedView;
            updating = false;
            // Called after updating is cleared; the method sets and clears the flag again itself
            // for the check box.
            OnDisplayChanged(this, EventArgs.Empty);
        }

        private void OnDisplayChanged(object sender, EventArgs e)
        {
            updating = true;
            chkGradient.Enabled = dataProvider.CanUseGradientColor;
            chkGradient.Checked = dataProvider.UseGradientColor;
            updating = false;
            numbers = dataProvider.GetConditionNumbers();
            descriptions = dataProvider.GetDescriptions();
            pPlate.Invalidate();
        }

        private void OnViewSelected(object sender, EventArgs e)
        {
            if (!updating)
                dataProvider.SelectedView = cboView.SelectedIndex;
        }

        private void OnGradientChecked(object sender, EventArgs e)
        {
            if (!updating)
                dataProvider.UseGradientColor = chkGradient.Checked;
        }

        private Color WellColor(int number)
        {
            // Without gradient, with an invalid view or with no conditions, each condition keeps
            // its own colour.
            if (!dataProvider.UseGradientColor || !dataProvider.IsSelectedViewValid || dataProvider.ConditionCount < 1)
                return dataProvider.GetConditionColor(number);

            // Gradient: from a pale to the full first condition colour, by the condition's rank.
            Color full = dataProvider.GetConditionColor(0);
            // t is the share of the way from white to the full colour, and it grows with the
            // condition's rank. Example: with 4 conditions and a full colour of R=0, condition 0
            // gives t=0.25 and R=255-63=192, a pale tint; condition 3 gives t=1 and R=0.
            float t = (number + 1f) / dataProvider.ConditionCount;
            return Color.FromArgb(255 - (int)((255 - full.R) * t), 255 - (int)((255 - full.G) * t), 255 - (int)((255 - full.B) * t));
        }

        private float CellSize()
        {
            if (numbers.Length == 0 || numbers[0].Length == 0)
                return 0;
            // Takes the smaller of the per-well width and height, so cells stay square and the
            // grid fits both ways; the result is never below 1. Example: a 261 by 181 panel with 8
            // rows of 12 wells gives min(240/12, 160/8) = 20. The extra 1 subtracted leaves room
            // for the last outline.
            return Math.Max(1, Math.Min((pPlate.Width - HEADER - 1f) / numbers[0].Length, (pPlate.Height - HEADER - 1f) / numbers.Length));
        }

        private void OnPlatePaint(object sender, PaintEventArgs e)
        {
            float size = CellSize();
            // Nothing is drawn until data with at least one row and one column is present.
            if (size <= 0)
                return;

            Graphics g = e.Graphics;
            StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            for (int c = 0; c < numbers[0].Length; c++)
                g.DrawString((c + 1).ToString(), Font, Brushes.Black, new RectangleF(HEADER + c * size, 0, size, HEADER), center);
            for (int r = 0; r < numbers.Length; r++)
            {
                g.DrawString(((char)('A' + r)).ToString(), Font, Brushes.Black, new RectangleF(0, HEADER + r * size, HEADER, size), center);
                for (int c = 0; c < numbers[r].Length; c++)
                {
                    // The well is inset by one pixel on each side so that neighbouring outlines do
                    // not touch.
                    RectangleF well = new RectangleF(HEADER + c * size + 1, HEADER + r * size + 1, size - 2, size - 2);
                    if (numbers[r][c] >= 0)
                    {
                        using (Brush brush = new SolidBrush(WellColor(numbers[r][c])))
                            g.FillEllipse(brush, well);
                        // Condition numbers are stored 0-based and shown 1-based.
                        g.DrawString((numbers[r][c] + 1).ToString(), Font, Brushes.Black, well, center);
                    }
                    // Every well gets an outline, so wells without a condition still show as empty
                    // circles.
                    g.DrawEllipse(Pens.Gray, well);
                }
            }
            center.Dispose();
        }

        private void OnPlateMouseMove(object sender, MouseEventArgs e)
        {
            float size = CellSize();
            // Floor makes positions inside the header strips negative, so they clear the label
            // instead of mapping to row or column 0. Example: e.X=45 with size 20 gives
            // (45-20)/20=1.25, which is column index 1, shown as column 2.
            int r = size > 0 ? (int)Math.Floor((e.Y - HEADER) / size) : -1;
            int c = size > 0 ? (int)Math.Floor((e.X - HEADER) / size) : -1;
            if (r < 0 || c < 0 || r >= descriptions.Length || c >= descriptions[r].Length)
            {
                lblWell.Text = string.Empty;
                return;
            }
            // A well is named by its row letter plus its 1-based column, for example "C7" for r=2,
            // c=6.
            lblWell.Text = (char)('A' + r) + (c + 1).ToString() + ": " + descriptions[r][c];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dataProvider != null)
            {
                dataProvider.AvailableViewsChanged -= OnAvailableViewsChanged;
                dataProvider.SelectedViewChanged -= OnDisplayChanged;
                dataProvider.DisplaySettingsChanged -= OnDisplayChanged;
                // The control owns the provider, so it disposes the provider after detaching the
                // handlers.
                dataProvider.Dispose();
                dataProvider = null;
            }
            base.Dispose(disposing);
        }
    }
}
