using System;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Controls
{
    public partial class NavigationControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationControl"/> class.
        /// </summary>
        public NavigationControl()
        {
            // Double-buffered user painting, set before the child button is created.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationControl"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public NavigationControl(String name)
            : this()
        {
            ControlText = name;
        }

        /// <summary>
        /// Occurs when the button is pressed.
        /// </summary>
        public event EventHandler ButtonClick;

        /// <summary>
        /// Gets or sets the control text.
        /// </summary>
        /// <value>The control text.</value>
        public String ControlText
        {
            get { return mPhaseButton.Text; }
            set { mPhaseButton.Text = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NavigationControl"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public new bool Enabled
        {
            get { return base.Enabled; }
            // The child button is greyed through ButtonEnabled as well, because NavigationButton
            // paints its text color itself.
            set
            {
                base.Enabled = value;
                mPhaseButton.ButtonEnabled = value;
            }
        }

        /// <summary>
        /// Gets the button.
        /// </summary>
        /// <value>The button.</value>
        public NavigationButton Button
        {
            get { return mPhaseButton; }
        }


        /// <summary>
        /// The event is raised on mouse down, not on a full click, and it is raised for any mouse
        /// button. The sender is this control, and the MouseEventArgs are passed on.
        /// </summary>
        private void mPhaseButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Mouse events that arrive after disposal are ignored.
            if (IsDisposed)
            {
                return;
            }

            if (!(sender is Control))
            {
                return;
            }

            if (ButtonClick != null)
            {
                ButtonClick(this, e);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // After this the button is null, so Button, ControlText and Enabled must not be
                // used once the control is disposed.
                mPhaseButton.Dispose();
                mPhaseButton = null;
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
