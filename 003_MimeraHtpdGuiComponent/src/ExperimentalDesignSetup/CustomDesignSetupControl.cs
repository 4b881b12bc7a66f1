/*
 * Edits the name, description, factor count, replicate text and plate layout file of a custom
 * experimental design, writing each change straight into the ICustomDesign given to Init. Init
 * fills the text boxes while a flag mutes the TextChanged handlers, so loading does not echo
 * values back into the provider. After that, each handler pushes its field into the provider, and
 * the name, factor and filename handlers also tint their box light pink on bad input. DoValidation
 * later reads those tints along with its own checks and marks every failing field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Control for editing design setup data for a custom experimental design.
    /// </summary>
    public class CustomDesignSetupControl : UserControl, ICustomDesignControl
    {
        #region >--- Init and free ---
        /// <summary> 
        /// Initialize a new instance of the <see cref="CustomDesignSetupControl"/> class.
        /// </summary>
        public CustomDesignSetupControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the control from the provided data source.
        /// </summary>
        /// <param name="provider">
        /// The <see cref="ICustomDesign"/> providing design data.
        /// </param>
        public void Init(ICustomDesign provider)
        {
            // A control binds to one provider for its lifetime, so a second Init call throws
            // instead of switching providers.
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }
            dataProvider = provider;

            // Setting Text raises TextChanged, and the flag makes every handler return early, so
            // loading does not write the same values back to the provider.
            supressSetEvents = true;
            tbName.Text = dataProvider.Name;
            tbDescription.Text = dataProvider.Description;
            tbFactors.Text = dataProvider.Factors.ToString(CultureInfo.InvariantCulture);
            tbReplicates.Text = dataProvider.Replicates;
            tbFilename.Text = dataProvider.SourceFilePath;
            supressSetEvents = false;
        }
        #endregion

        #region >--- Public API ---
        /// <summary>
        /// Check if this control contains valid data.
        /// </summary>
        /// <returns>
        /// True if all created measurement points contain valid data. False if there is something wrong.
        /// </returns>
        public bool DoValidation()
        {
            // Every check runs even after one fails, so all bad fields are highlighted in one
            // pass. SetPink returns false, which turns the result false.
            bool result = true;
            // The name fails when it is blank after trimming, or when OnNameChanged has already
            // tinted it light pink.
            if (string.IsNullOrEmpty(tbName.Text.Trim()) || tbName.BackColor == Color.LightPink)
            {
                result = SetPink(tbName);
            }
            // Factors fails when OnFactorChanged tinted it for unparsable text, or when the value
            // is not above zero, e.g. "0" or "-2", which OnFactorChanged accepts and stores.
            if (tbFactors.BackColor == Color.LightPink || !IsPositiveInteger(tbFactors))
            {
                result = SetPink(tbFactors);
            }
            if(tbFactors.BackColor == Color.LightPink)
            {
                result = SetPink(tbFactors);
            }
            if (tbFactors.BackColor == Color.LightPink)
            {
                result = SetPink(tbFactors);
            }
            // Only emptiness is checked here; nothing tests whether the file exists.
            if (string.IsNullOrEmpty(tbFilename.Text.Trim()))
            {
                result = SetPink(tbFilename);
            }

            return result;
        }

        #endregion

        #region >--- Private helpers ---

        #region >-- GUI event handlers ---

        private void OnLoad(object sender, System.EventArgs e)
        {
            // Docking on load makes the control fill whatever container hosts it.
            Dock = System.Windows.Forms.DockStyle.Fill;
        }

        /// <summary>
        /// Handle click on "browse" button
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void OnBrowseClicked(object sender, System.EventArgs e)
        {
            // Pre-fills the dialog with the current path. On cancel the field stays as it was; on
            // OK, setting Text raises OnFilenameTextChanged, which stores the path in the
            // provider.
            openFileDialog.FileName = tbFilename.Text;
            if(openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            tbFilename.Text = openFileDialog.FileName;
        }

        /// <summary>
        /// Handle text changed in filename field.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void OnFilenameTextChanged(object sender, System.EventArgs e)
        {
            // All handlers share this guard and otherwise rely on Init having already set
            // dataProvider.
            if (supressSetEvents)
            {
                return;
            }
            tbFilename.BackColor = string.IsNullOrEmpty(tbFilename.Text.Trim()) ? Color.LightPink : SystemColors.Window;
            // The path is stored as typed, untrimmed and even when blank; only the tint marks a
            // blank entry.
            dataProvider.SourceFilePath = tbFilename.Text;
        }

        /// <summary>
        /// Handle text changed in description field.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void OnDescriptionTextChanged(object sender, System.EventArgs e)
        {
            if (supressSetEvents)
            {
                return;
            }
            dataProvider.Description = tbDescription.Text;
        }

        /// <summary>
        /// Handle text changed in name field. Update model.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void OnNameChanged(object sender, System.EventArgs e)
        {
            if (supressSetEvents)
            {
                return;
            }
            tbName.BackColor = string.IsNullOrEmpty(tbName.Text.Trim()) ? Color.LightPink : SystemColors.Window;
            // The name is stored trimmed, the same text the tint check looks at, while the
            // description and replicates are stored raw.
            dataProvider.Name = tbName.Text.Trim();
        }

        /// <summary>
        /// Handle text changed in replicate field. Update model.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void OnReplicateTextChanged(object sender, System.EventArgs e)
        {
            if (supressSetEvents)
            {
                return;
            }
            // Replicates is kept as free text, with no parsing and no tint.
            dataProvider.Replicates = tbReplicates.Text;
        }

        /// <summary>
        /// Handle text changed in factor field. Update model.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void OnFactorChanged(object sender, System.EventArgs e)
        {
            if (supressSetEvents)
            {
                return;
            }
            int value;
            // Invariant culture makes parsing the same on every system: "12" stores 12, while
            // "1.5" or "abc" tints the box and leaves the provider's last value unchanged.
            if (!int.TryParse(tbFactors.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                tbFactors.BackColor = Color.LightPink;
                return;
            }

            tbFactors.BackColor = SystemColors.Window;
            dataProvider.Factors = value;
        }

        #endregion

        #region >--- Validation helpers ---

        /// <summary>
        /// Set "fail" highlight color on a widget.
        /// </summary>
        /// <param name="ctrl">
        /// Widget to highlight
        /// </param>
        /// <returns>
        /// False
        /// </returns>
        private static bool SetPink(Control ctrl)
        {
            // Returning false lets DoValidation write result = SetPink(x) to mark the field and
            // fail validation in one step.
            ctrl.BackColor = Color.Pink;
            return false;
        }

        /// <summary>
        /// See if the content of <c>ctrl</c> can be converted to an integer value, and see if the result is > 0.
        /// </summary>
        /// <param name="ctrl">
        /// The control
        /// </param>
        /// <returns>
        /// True if content of <c>ctrl</c> represents an integer and result > 0.
        /// </returns>
        private static bool IsPositiveInteger(Control ctrl)
        {
            // Empty text fails at once. Otherwise TryParse accepts surrounding white space and an
            // optional sign, and only values of 1 or more pass, e.g. "3" passes and "0" does not.
            if (string.IsNullOrEmpty(ctrl.Text))
            {
                return false;
            }
            int value;
            if (!int.TryParse(ctrl.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            return value > 0;
        }

        #endregion

        #region >--- Init and free ---

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // These are disposed only on explicit disposal, and the fields are set to null after
            // their Dispose calls.
            if (disposing)
            {
                openFileDialog.Dispose();
                openFileDialog = null;
                helpButton1.Dispose();
                helpButton1 = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create and lay out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomDesignSetupControl));
            this.groupBox1 = new GroupBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.tbReplicates = new TextBox();
            this.tbFactors = new TextBox();
            this.tbDescription = new TextBox();
            this.label2 = new Label();
            this.tbName = new TextBox();
            this.label1 = new Label();
            this.groupBox2 = new GroupBox();
            this.btnBrowse = new Button();
            this.tbFilename = new TextBox();
            this.label7 = new Label();
            this.label6 = new Label();
            this.openFileDialog = new OpenFileDialog();
            this.helpButton1 = new HelpButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbReplicates);
            this.groupBox1.Controls.Add(this.tbFactors);
            this.groupBox1.Controls.Add(this.tbDescription);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(629, 232);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Experimental design properties";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(15, 175);
            this.label4.Name = "label4";
            this.label4.Size = new Size(60, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Replicates:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(15, 149);
            this.label3.Name = "label3";
            this.label3.Size = new Size(45, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Factors:";
            // 
            // tbReplicates
            // 
            this.tbReplicates.Location = new Point(93, 172);
            this.tbReplicates.Name = "tbReplicates";
            this.tbReplicates.Size = new Size(39, 20);
            this.tbReplicates.TabIndex = 3;
            this.tbReplicates.TextAlign = HorizontalAlignment.Right;
            this.tbReplicates.TextChanged += new EventHandler(this.OnReplicateTextChanged);
            // 
            // tbFactors
            // 
            this.tbFactors.Location = new Point(93, 146);
            this.tbFactors.Name = "tbFactors";
            this.tbFactors.Size = new Size(39, 20);
            this.tbFactors.TabIndex = 2;
            this.tbFactors.TextAlign = HorizontalAlignment.Right;
            this.tbFactors.TextChanged += new EventHandler(this.OnFactorChanged);
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new Point(93, 55);
            this.tbDescription.MaxLength = 594;
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.Size = new Size(258, 85);
            this.tbDescription.TabIndex = 1;
            this.tbDescription.TextChanged += new EventHandler(this.OnDescriptionTextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 58);
            this.label2.Name = "label2";
            this.label2.Size = new Size(63, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Description:";
            // 
            // tbName
            // 
            this.tbName.Location = new Point(93, 29);
            this.tbName.Name = "tbName";
            this.tbName.Size = new Size(258, 20);
            this.tbName.TabIndex = 0;
            this.tbName.TextChanged += new EventHandler(this.OnNameChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 32);
            this.label1.Name = "label1";
            this.label1.Size = new Size(38, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnBrowse);
            this.groupBox2.Controls.Add(this.tbFilename);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new Point(12, 250);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(629, 84);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Plate layout";
            // 
            // btnBrowse
            // 
            this.btnBrowse.BackColor = SystemColors.ButtonFace;
            this.btnBrowse.Location = new Point(357, 49);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(75, 23);
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.OnBrowseClicked);
            // 
            // tbFilename
            // 
            this.tbFilename.Location = new Point(73, 51);
            this.tbFilename.Name = "tbFilename";
            this.tbFilename.Size = new Size(278, 20);
            this.tbFilename.TabIndex = 2;
            this.tbFilename.TabStop = false;
            this.tbFilename.TextChanged += new EventHandler(this.OnFilenameTextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(15, 54);
            this.label7.Name = "label7";
            this.label7.Size = new Size(52, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Filename:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(15, 25);
            this.label6.Name = "label6";
            this.label6.Size = new Size(468, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "The plate layout is loaded from a file. Please see the on-line help for a description of the file format.";
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "txt";
            this.openFileDialog.FileName = "Chose plate layout file";
            this.openFileDialog.Filter = "Text file|*.txt|All files|*.*";
            // 
            // helpButton1
            // 
            this.helpButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.helpButton1.BackColor = SystemColors.ButtonFace;
            this.helpButton1.Image = (Image)resources.GetObject("helpButton1.Image");
            this.helpButton1.Location = new Point(12, 340);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new Size(23, 23);
            this.helpButton1.TabIndex = 2;
            this.helpButton1.TopicName = "Custom Design and Plate";
            this.helpButton1.UseVisualStyleBackColor = true;
            // 
            // CustomDesignSetupControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.helpButton1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CustomDesignSetupControl";
            this.Size = new Size(653, 367);
            this.Load += new EventHandler(this.OnLoad);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #endregion

        #region >--- Private data ---
        /// <summary>
        /// The data provider holding the design data edited by this control.
        /// </summary>
        private ICustomDesign dataProvider;
        /// <summary>
        /// Flag to indicate if change events should lead to data updates in the <c>dataProvider</c>.
        /// </summary>
        private bool supressSetEvents;

        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Label label4;
        private Label label3;
        private TextBox tbReplicates;
        private TextBox tbFactors;
        private TextBox tbDescription;
        private Label label2;
        private TextBox tbName;
        private Label label1;
        private Button btnBrowse;
        private TextBox tbFilename;
        private Label label7;
        private Label label6;
        private OpenFileDialog openFileDialog;
        private HelpButton helpButton1;
        #endregion
    }
}
