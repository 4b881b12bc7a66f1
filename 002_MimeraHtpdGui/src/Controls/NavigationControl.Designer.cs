using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Controls
{
    partial class NavigationControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mPhaseButton = new Mimera.Htpd.Gui.Controls.NavigationButton();
            this.SuspendLayout();
            // 
            // mPhaseButton
            // 
            this.mPhaseButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.mPhaseButton.ButtonEnabled = true;
            this.mPhaseButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.mPhaseButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mPhaseButton.EndColorDeselected = System.Drawing.SystemColors.ControlLight;
            this.mPhaseButton.EndColorSelected = System.Drawing.SystemColors.ActiveCaption;
            this.mPhaseButton.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.mPhaseButton.Location = new System.Drawing.Point( 0, 0 );
            this.mPhaseButton.Name = "mPhaseButton";
            this.mPhaseButton.Selected = false;
            this.mPhaseButton.Size = new System.Drawing.Size( 137, 23 );
            this.mPhaseButton.TabIndex = 0;
            this.mPhaseButton.Text = "navButton";
            this.mPhaseButton.TextAlignment = System.Drawing.StringAlignment.Near;
            this.mPhaseButton.UseVisualStyleBackColor = false;
            this.mPhaseButton.MouseDown += new System.Windows.Forms.MouseEventHandler( this.mPhaseButton_MouseDown );
            // 
            // NavControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.mPhaseButton );
            this.Name = "NavControl";
            this.Size = new System.Drawing.Size( 137, 23 );
            this.ResumeLayout( false );

        }

        #endregion

        #region Component Designer generated code
        private NavigationButton mPhaseButton;
        #endregion

    }
}
