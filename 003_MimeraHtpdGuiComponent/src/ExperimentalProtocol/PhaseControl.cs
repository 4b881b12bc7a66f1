/*
 * A UserControl wrapping a single PhaseButton that is anchored on all four sides, so it resizes
 * with the control. It passes the button's text, edited flag and error flag through, and stores a
 * block name and root factor level of its own. Mouse-downs on the button and clicks on the control
 * itself are re-raised as PhaseMouseDownEvent, with this control as sender and the point converted
 * to this control's client coordinates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
	public class PhaseControl : UserControl
	{
		private string mBlockName;
		private bool mTextEdited;
		/// <summary>
		/// Left at 0 by the parameterless constructor and set to -1 by the name-only one.
		/// </summary>
		private int mRootFactorLevel;
		
		private Container components = null;
		private PhaseButton mPhaseButton;
		
		public event EventHandler<MouseEventArgs> PhaseMouseDownEvent;

		public PhaseControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
		}

		/// <summary>
		/// Chaining to this() builds mPhaseButton first, which ControlText's setter needs.
		/// </summary>
		public PhaseControl(string name) : this()
		{
			ControlText = name;
			mRootFactorLevel = -1;
		}

		public PhaseControl(string name, int RootLevel) : this()
		{
			ControlText = name;
			mRootFactorLevel = RootLevel;
		}

		/// <summary>
		/// The flag is copied to the button, which does not repaint by itself, so the indicator
		/// appears at the button's next paint.
		/// </summary>
		public bool TextEdited
		{
			get { return mTextEdited; }
			set
			{
				mTextEdited = value;
				mPhaseButton.TextEdited = mTextEdited;
			}
		}

        public bool IsError
        {
            get { return mPhaseButton.ShowErrorIcon; }
            set { mPhaseButton.ShowErrorIcon = value; }
        }

		public string ControlText
		{
			get { return mPhaseButton.Text; }
			set { mPhaseButton.Text = value; }
		}

		public string BlockName 
		{
			get { return mBlockName; }
			set { mBlockName = value; }
		}

		public Font UserModifiedLabelFont 
		{
			get { return mPhaseButton.Font; }
		}

		/// <summary>
		/// Converts the button's client rectangle through screen space into this control's client
		/// coordinates; with the button at (0,0) it is simply (0,0) and the button's size.
		/// </summary>
		public Rectangle UserModifiedLabelRect 
		{
			get
			{
				Rectangle screenRect = mPhaseButton.RectangleToScreen(mPhaseButton.ClientRectangle);
				return this.RectangleToClient(screenRect);
			}
		}
		
		public string UserModifiedLabelText 
		{
			get { return mPhaseButton.Text; }
		}

		public PhaseButton PhaseButtonControl
		{
			get { return mPhaseButton; }
		}

		public int RootFactorLevel
		{
			get { return mRootFactorLevel; }
			set { mRootFactorLevel = value; }
		}

		#region Events

        /// <summary>
        /// The point is moved from the sender's coordinates to this control's via screen space.
        /// Raising the event with this as sender matters, because subscribers cast sender to
        /// PhaseControl.
        /// </summary>
        private void WhenPhaseMouseDown(object sender, MouseEventArgs e)
        {
            if (IsDisposed)
			{
				return;
			}

            if (sender is Control control)
            {
                Point screenPoint = control.PointToScreen(new Point(e.X, e.Y));
                Point clientPoint = PointToClient(screenPoint);
                MouseEventArgs clientMouseEvent = new MouseEventArgs(e.Button, e.Clicks, clientPoint.X, clientPoint.Y, e.Delta);
                PhaseMouseDownEvent?.Invoke(this, clientMouseEvent);
            }
        }

        /// <summary>
        /// Builds a single left click and sends it down the mouse-down path, so a click on the
        /// control's own area outside the button raises the same event.
        /// </summary>
        private void WhenPhaseControlClick(object sender, EventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}

			MouseEventArgs me = new MouseEventArgs(
				MouseButtons.Left,
				1,
				System.Windows.Forms.Cursor.Position.X,
				System.Windows.Forms.Cursor.Position.Y,
				0);

			WhenPhaseMouseDown(sender, me);
		}
		#endregion
		
		/// <summary>
		/// The button is disposed and cleared here, so properties that forward to it must not be
		/// used after disposal.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
				components.Dispose();
				
			if (disposing)
			{
				mPhaseButton.Dispose();
				mPhaseButton = null;
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			mPhaseButton = new PhaseButton();
			this.SuspendLayout();

			mPhaseButton.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
			mPhaseButton.BackColor = SystemColors.ButtonFace;
			mPhaseButton.Cursor = System.Windows.Forms.Cursors.Hand;
			mPhaseButton.EndColorDeselected = SystemColors.ControlLight;
			mPhaseButton.EndColorSelected = SystemColors.ActiveCaption;
			mPhaseButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			mPhaseButton.Location = new System.Drawing.Point(0, 0);
			mPhaseButton.Name = "mPhaseButton";
			mPhaseButton.Selected = false;
			mPhaseButton.Shadow = true;
			mPhaseButton.ShowErrorIcon = false;
			mPhaseButton.Size = new System.Drawing.Size(272, 47);
			mPhaseButton.TabIndex = 0;
			mPhaseButton.Text = "phaseButton";
			mPhaseButton.TextAlignment = StringAlignment.Center;
			mPhaseButton.TextEdited = false;
			mPhaseButton.UseVisualStyleBackColor = true;
			mPhaseButton.MouseDown += new MouseEventHandler(WhenPhaseMouseDown);

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(mPhaseButton);
			this.Name = "PhaseControl";
			this.Size = new System.Drawing.Size(275, 50);
			this.Click += new EventHandler(WhenPhaseControlClick);
			this.ResumeLayout(false);
		}
		#endregion

	}
}
