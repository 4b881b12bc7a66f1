/*
 * Hosts a scrollable, top-down list of property rows above a fixed-height description label, and
 * turns row clicks and row edits into its own events. Adding items re-sorts the whole list by
 * title, ignoring case, then discards every existing row control and builds a fresh one per item,
 * wiring its click and value-change events to this control. A click makes that row the selected
 * one, shows its description and raises SelectedPropertyChanged. An edit inside a row is relayed
 * as PropertyValueChanged carrying the row's item. Resizing refits each row's width to the
 * control's current width.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.Gui.Component.ExperimentalProtocol;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    public class PropertiesControl
        : System.Windows.Forms.UserControl
    {

        /// <summary>
        /// Backing list for every item shown; UpdateGrid sorts it by title, so its order can differ
        /// from insertion order.
        /// </summary>
        private readonly List<PropertyItem> items;
        /// <summary>
        /// The row currently highlighted, or null before any click; OnControlClicked clears the
        /// previous row's flag before replacing it.
        /// </summary>
        private PropertyItemControl selectedControl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer spTopDown;
        private System.Windows.Forms.Label lblDescription;
        private DoubleBufferedFlowPanel fpItems;

        public PropertiesControl()

            : base()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.InitializeComponent();

            this.items = new List<PropertyItem>();
        }

        public event EventHandler<PropertyItemEventArgs> PropertyValueChanged;
        public event EventHandler<PropertyItemEventArgs> SelectedPropertyChanged;

        /// <summary>
        /// Every call rebuilds all row controls, so adding items one at a time rebuilds once per
        /// item; AddItemRange rebuilds once for the whole batch.
        /// </summary>
        public void AddItem(PropertyItem item)
        {
            this.items.Add(item);
            this.UpdateGrid();
        }

        public void AddItemRange(PropertyItem[] item)
        {
            this.items.AddRange(item);
            this.UpdateGrid();
        }

        /// <summary>
        /// Empties the list only: the rows on screen and the selected row stay until the next
        /// AddItem or AddItemRange rebuilds the grid.
        /// </summary>
        public void ClearItems()
        {
            this.items.Clear();
        }

        /// <summary>
        /// Title of the selected row's item, or an empty string when no row has been clicked yet.
        /// </summary>
        public string SelectedProperty
        {
            get
            {
                if (this.selectedControl != null)
                {
                    return this.selectedControl.Item.Title;
                }

                return "";
            }
        }

        /// <summary>
        /// Selects the first row in panel order, which after UpdateGrid has the alphabetically
        /// first title. It simulates that row's click, so the description and
        /// SelectedPropertyChanged follow the normal click path. Does nothing when there are no
        /// items or no rows.
        /// </summary>
        public void SelectFirstItem()
        {
            if (items.Count == 0)
            {
                return;
            }
            if (this.fpItems.Controls.Count == 0)
            {
                return;
            }

            foreach (System.Windows.Forms.Control c in this.fpItems.Controls)
            {
                PropertyItemControl pc = c as PropertyItemControl;
                if (pc != null)
                {
                    pc.PerformClick();
                    break;
                }
            }
        }

        public List<PropertyItem> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Sorting first puts the rows in title order; for example, titles volume, Flow, ambient
        /// are shown as ambient, Flow, volume. The old controls are copied out before Clear so they
        /// can be unhooked from this control's handlers and disposed afterwards.
        /// </summary>
        private void UpdateGrid()
        {
            items.Sort((p1, p2) => { return String.Compare(p1.Title, p2.Title, StringComparison.OrdinalIgnoreCase); });

            System.Windows.Forms.Control[] oldControls = new System.Windows.Forms.Control[this.fpItems.Controls.Count];
            this.fpItems.Controls.CopyTo(oldControls, 0);
            this.fpItems.Controls.Clear();
            foreach (System.Windows.Forms.Control c in oldControls)
            {
                PropertyItemControl oldPic = c as PropertyItemControl;
                if (oldPic != null)
                {
                    oldPic.ControlClicked -= new EventHandler(this.OnControlClicked);
                    oldPic.PropertyValueChanged -= new EventHandler(this.OnPropertyValueChanged);
                    oldPic.Dispose();
                }
            }
            foreach (PropertyItem item in this.items)
            {
                PropertyItemControl pic = new PropertyItemControl(item);
                pic.ControlClicked += new EventHandler(this.OnControlClicked);
                pic.PropertyValueChanged += new EventHandler(this.OnPropertyValueChanged);
                // Row width is the control width minus the horizontal padding and a further 25
                // pixels; for example, 239 wide with no padding gives 214. OnResizeControl
                // reapplies the same formula.
                pic.Size = new System.Drawing.Size(this.Width - (this.Padding.Left + this.Padding.Right + 25), pic.Height);

                this.fpItems.Controls.Add(pic);
            }
        }

        /// <summary>
        /// Ignores senders that are not rows. Clearing the previous row's flag first keeps a single
        /// row highlighted before the description and event are updated.
        /// </summary>
        private void OnControlClicked(object sender, EventArgs e)
        {
            PropertyItemControl pic = sender as PropertyItemControl;
            if (pic == null)
            {
                return;
            }

            if (this.selectedControl != null)
            {
                this.selectedControl.IsSelected = false;
            }

            this.selectedControl = pic;
            this.selectedControl.IsSelected = true;

            this.lblDescription.Text = selectedControl.Item.Description;

            PerformSelectedPropertyChanged();

        }

        /// <summary>
        /// Relays a row edit only when someone is subscribed. The row's item is passed along, and
        /// the row has already written the new value and validity into it.
        /// </summary>
        private void OnPropertyValueChanged(object sender, EventArgs e)
        {
            if (this.PropertyValueChanged == null)
            {
                return;
            }

            PropertyItemControl pic = sender as PropertyItemControl;
            if (pic == null)
            {
                return;
            }

            PropertyItemEventArgs args = new PropertyItemEventArgs(pic.Item);
            this.PropertyValueChanged(this, args);
        }

        /// <summary>
        /// Raises SelectedPropertyChanged for the current row; skipped when there are no listeners
        /// or no row is selected.
        /// </summary>
        private void PerformSelectedPropertyChanged()
        {
            if (this.SelectedPropertyChanged == null)
            {
                return;
            }

            if (this.selectedControl == null)
            {
                return;
            }

            PropertyItemEventArgs args = new PropertyItemEventArgs(this.selectedControl.Item);
            this.SelectedPropertyChanged(this, args);
        }

        /// <summary>
        /// Hooked to Resize in InitializeComponent; changes only the width of each row, keeping its
        /// height.
        /// </summary>
        private void OnResizeControl(object sender, EventArgs e)
        {
            foreach (System.Windows.Forms.Control c in this.fpItems.Controls)
            {
                PropertyItemControl pic = c as PropertyItemControl;
                if (pic != null)
                {
                    pic.Size = new System.Drawing.Size(this.Width - (this.Padding.Left + this.Padding.Right + 25), pic.Height);
                }
            }
        }

        /// <summary>
        /// Clears both events so listeners are released, then unhooks and disposes each row before
        /// the panel itself. The cast expects every panel child to be a row; UpdateGrid is the only
        /// code here that adds children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                this.PropertyValueChanged = null;
                this.SelectedPropertyChanged = null;

                System.Windows.Forms.Control[] itemControls = new System.Windows.Forms.Control[this.fpItems.Controls.Count];
                this.fpItems.Controls.CopyTo(itemControls, 0);
                foreach (System.Windows.Forms.Control c in itemControls)
                {
                    PropertyItemControl pic = (PropertyItemControl)c;
                    pic.ControlClicked -= new EventHandler(this.OnControlClicked);
                    pic.PropertyValueChanged -= new EventHandler(this.OnPropertyValueChanged);
                    pic.Dispose();
                }

                this.fpItems.Controls.Clear();
                this.fpItems.Dispose();
                this.fpItems = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the row panel in the top pane of a horizontal split and the description label in
        /// the bottom pane; Panel2 is fixed, so resizing grows or shrinks the list while the
        /// description keeps its height.
        /// </summary>
        private void InitializeComponent()
        {
            this.spTopDown = new System.Windows.Forms.SplitContainer();
            this.fpItems = new DoubleBufferedFlowPanel();
            this.lblDescription = new System.Windows.Forms.Label();
            this.spTopDown.Panel1.SuspendLayout();
            this.spTopDown.Panel2.SuspendLayout();
            this.spTopDown.SuspendLayout();
            this.SuspendLayout();
            // 
            // spTopDown
            // 
            this.spTopDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spTopDown.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.spTopDown.Location = new System.Drawing.Point(0, 0);
            this.spTopDown.Name = "spTopDown";
            this.spTopDown.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.spTopDown.Panel1.Controls.Add(this.fpItems);
            this.spTopDown.Panel2.Controls.Add(this.lblDescription);
            this.spTopDown.Size = new System.Drawing.Size(239, 343);
            this.spTopDown.SplitterDistance = 285;
            this.spTopDown.SplitterWidth = 3;
            this.spTopDown.TabIndex = 0;
            // 
            // fpItems
            // 
            this.fpItems.AutoScroll = true;
            this.fpItems.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.fpItems.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fpItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fpItems.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.fpItems.Location = new System.Drawing.Point(0, 0);
            this.fpItems.Margin = new System.Windows.Forms.Padding(0);
            this.fpItems.Name = "fpItems";
            this.fpItems.Size = new System.Drawing.Size(239, 285);
            this.fpItems.TabIndex = 0;
            this.fpItems.WrapContents = false;
            // 
            // lblDescription
            // 
            this.lblDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescription.Location = new System.Drawing.Point(0, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Padding = new System.Windows.Forms.Padding(5);
            this.lblDescription.Size = new System.Drawing.Size(239, 55);
            this.lblDescription.TabIndex = 0;
            // 
            // PropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.spTopDown);
            this.Name = "PropertiesControl";
            this.Size = new System.Drawing.Size(239, 343);
            this.Resize += new EventHandler(this.OnResizeControl);
            this.spTopDown.Panel1.ResumeLayout(false);
            this.spTopDown.Panel2.ResumeLayout(false);
            this.spTopDown.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
