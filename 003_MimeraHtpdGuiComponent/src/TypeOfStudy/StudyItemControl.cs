using System;
using System.Windows.Forms;
using System.Drawing;

namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
    /// <summary>
    /// represents an Item for the <c>SelectApplicationControl</c>
    /// </summary>
    public partial class StudyItemControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// builds a StudyItemControl
        /// </summary>
        public StudyItemControl()
        {

            //Don't paint background. Don't Flicker.
            this.SetStyle(
              ControlStyles.UserPaint |
              ControlStyles.AllPaintingInWmPaint |
              ControlStyles.DoubleBuffer,
              true);

            InitializeComponent();
        }

        /// <summary>
        /// builds a StudyItemControl
        /// </summary>
        /// <param name="name">name of the style</param>
        /// <param name="description">description of the style</param>
        public StudyItemControl(string name, string description)
            : this()
        {
            // The labels exist only after this() has run InitializeComponent.
            this.lblApplicationName.Text = name;
            this.lblDescription.Text = description;
        }

        /// <summary>
        /// ocures when the <c>Selected</c> Property has changed.
        /// </summary>
        public event EventHandler SelectedChanged;
        
        /// <summary>
        /// sets width of the control -30.
        /// the width of the scroll bar of a scrolling panel
        /// </summary>
        /// <param name="width">width of the control</param>
        public void SetWidth(int width)
        {
            // The 30 pixels leave room for a panel's vertical scroll bar. For example, a parent
            // 400 wide gives an item 370 wide.
            this.Size = new Size(width - 30, this.Size.Height);
        }

        /// <summary>
        /// gets/sets whether this item is selected.
        /// </summary>
        public bool Selected
        {
            get
            {
                return this.rbSelected.Checked;
            }
            set
            {
                if (this.rbSelected.Checked != value)
                {
                    this.rbSelected.Checked = value;
                }
            }
        }

        /// <summary>
        /// invoked when the controls checked-state has been changed
        /// </summary>
        /// <param name="sender">the underlayed radio button</param>
        /// <param name="e"><c>EventArgs</c> not meened to be used</param>
        /// <remarks>Colors the background of the <c>StudyItemControl</c>.
        /// Raises the <seealso cref="SelectedChanged"/> event</remarks>
        private void OnSelectedChanged(object sender, EventArgs e)
        {
            // Only a change to checked raises SelectedChanged. Each radio button sits in its own
            // item, so WinForms does not uncheck the other items, and listeners must clear them.
            if (rbSelected.Checked)
            {
                this.BackColor = Color.AliceBlue;
                if (null != SelectedChanged)
                {
                    SelectedChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                // Deselecting takes back the parent's color, so the item must be in a container
                // whenever it is unchecked.
                this.BackColor = this.Parent.BackColor;
            }
        }

        /// <summary>
        /// invoked when the controls parent has changed
        /// </summary>
        /// <param name="sender">the actual <c>StudyItemControl</c></param>
        /// <param name="e"><c>EventArgs</c> not meened to be used</param>
        /// <remarks>Sets the width of the <c>StudyItemControl</c> to the width of its parent by a call to <seealso cref="SetWidth(int)"/></remarks>
        private void OnParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires on removal, when Parent is null.
            if (this.Parent == null) { return; }
            this.SetWidth(this.Parent.Width);
        }

        /// <summary>
        /// Clicks on the background and on both labels select the item, not only clicks on the
        /// radio button.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            this.Selected = true;
        }

    }
}
