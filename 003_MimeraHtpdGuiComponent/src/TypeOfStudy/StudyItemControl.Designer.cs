namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
    partial class StudyItemControl
    {
        /// <summary> 
        /// Benötigte Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbSelected = new System.Windows.Forms.RadioButton();
            this.lblApplicationName = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rbSelected
            // 
            this.rbSelected.AutoSize = true;
            this.rbSelected.Location = new System.Drawing.Point(21, 6);
            this.rbSelected.Name = "rbSelected";
            this.rbSelected.Size = new System.Drawing.Size(14, 13);
            this.rbSelected.TabIndex = 0;
            this.rbSelected.TabStop = true;
            this.rbSelected.UseVisualStyleBackColor = true;
            this.rbSelected.CheckedChanged += new System.EventHandler(this.OnSelectedChanged);
            // 
            // lblApplicationName
            // 
            this.lblApplicationName.AutoEllipsis = true;
            this.lblApplicationName.Location = new System.Drawing.Point(48, 6);
            this.lblApplicationName.Name = "lblApplicationName";
            this.lblApplicationName.Size = new System.Drawing.Size(250, 13);
            this.lblApplicationName.TabIndex = 1;
            this.lblApplicationName.Text = "Application Name";
            this.lblApplicationName.Click += new System.EventHandler(this.OnClick);
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescription.AutoEllipsis = true;
            this.lblDescription.Location = new System.Drawing.Point(235, 6);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(565, 13);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Description";
            this.lblDescription.Click += new System.EventHandler(this.OnClick);
            // 
            // StudyItemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblApplicationName);
            this.Controls.Add(this.rbSelected);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "StudyItemControl";
            this.Size = new System.Drawing.Size(803, 25);
            this.Click += new System.EventHandler(this.OnClick);
            this.ParentChanged += new System.EventHandler(this.OnParentChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rbSelected;
        private System.Windows.Forms.Label lblApplicationName;
        private System.Windows.Forms.Label lblDescription;
    }
}
