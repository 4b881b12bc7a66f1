/*
 * Draws one property row: a title label on the left and, from x = 206, an input built from the
 * item's kind. The input is a text box, two stacked text boxes, a drop-down list, a volume editor,
 * or labels when the item is read-only. Every edit runs DoValidation, which writes the input back
 * into the item, recomputes its validity flags, recolours the row and marks the title, then raises
 * PropertyValueChanged. Clicking the row or the title, or entering an input, raises
 * ControlClicked. The owning list answers by setting IsSelected, which moves focus to the input
 * while a flag keeps that focus change from firing another click.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{

    public class PropertyItemControl
        : UserControl
    {

        /// <summary>
        /// Left edge shared by every input control; the title label is 200 wide, so there is a
        /// 6-pixel gap.
        /// </summary>
        private const int InputFieldX = 206;  // x position of input controls
        private bool isSelected;
        private PropertyItem item;
        /// <summary>
        /// Holds the input added last; for NumberAndText this ends up as the second field's
        /// control, which is why DoValidation finds both fields by name.
        /// </summary>
        private Control inputControl;
        /// <summary>
        /// Set while OnSelectedChanged moves focus, so the Enter event this causes does not call
        /// PerformClick again.
        /// </summary>
        private bool supressSelectedChangedEvent;
        /// <summary>
        /// Upper bound used by IsValidNumber: values above it fail, and 10000 itself passes.
        /// </summary>
        private const int maxAllowedPropertyValue = 10000;    // Max Number allowed in parameter setup fields
        private System.ComponentModel.IContainer components;
        private ErrorLabel lblTitle;
        private ImageList imageList1;

        public PropertyItemControl()

            : base()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the input right away, so the item must be non-null; the parameterless constructor
        /// leaves item null and builds no input.
        /// </summary>
        public PropertyItemControl(PropertyItem item)
            : this()
        {
            this.item = item;
            this.CreateInputControl();
        }

        public event EventHandler ControlClicked;
        public event EventHandler PropertyValueChanged;

        /// <summary>
        /// Assigning the current value does nothing; only a real change recolours the row and, when
        /// it selects the row, moves focus.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.OnSelectedChanged();
                }
            }
        }

        public PropertyItem Item
        {
            get
            {
                return item;
            }
        }

        private void OnControlClicked(object sender, EventArgs e)
        {
            this.PerformClick();
        }

        private void inputControl_Changed(object sender, EventArgs e)
        {
            this.DoValidation(true);
        }

        /// <summary>
        /// Clicking or tabbing into an input selects the row through the same path as a click,
        /// unless the focus came from OnSelectedChanged.
        /// </summary>
        private void inputControl_Enter(object sender, EventArgs e)
        {
            if (this.supressSelectedChangedEvent)
            {
                return;
            }

            this.PerformClick();
        }

        private void inputControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DoValidation(true);
        }

        /// <summary>
        /// Runs only once per row; a second call throws. It ends with DoValidation(false), so the
        /// starting values are checked and coloured without raising PropertyValueChanged.
        /// </summary>
        private void CreateInputControl()
        {
            if (this.inputControl != null)
            {
                throw new InvalidOperationException("cannot be re-initialized");
            }

            switch (item.ControlType)
            {
                case PropertyControlType.Text:
                case PropertyControlType.Numerical:
                    this.CreateTextBoxInputControl();
                    break;

                case PropertyControlType.NumberAndText:
                    this.CreateNumberAndTextInputControl();
                    break;

                case PropertyControlType.DropDownList:
                    this.CreateDropDownListInputControl();
                    break;

                case PropertyControlType.NumberOrTable:
                    this.CreateNumberOrTableInputControl();
                    break;

                default:
                    throw new NotImplementedException();
            }

            this.DoValidation(false);
        }

        private void CreateDummyReadOnlyInputControl()
        {
            var l = new ErrorLabel();
            l.AutoSize = false;
            l.Height = this.lblTitle.Height;
            l.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            l.Text = this.item.Value;
            this.inputControl = l;
            this.ConfigAndAddInputControl(this.inputControl);
            this.inputControl.Top = 0;
        }

        /// <summary>
        /// Text and Numerical items share one text box; they differ only in how DoValidation checks
        /// the value.
        /// </summary>
        private void CreateTextBoxInputControl()
        {
            lblTitle.Text = this.GetDisplayTitle(0);

            if (item.IsReadOnly)
            {
                this.CreateDummyReadOnlyInputControl();
                return;
            }
            TextBox textBox = new TextBox();
            textBox.Text = item.Value;
            textBox.TextChanged += new EventHandler(inputControl_Changed);
            textBox.Enter += new EventHandler(inputControl_Enter);
            this.inputControl = textBox;
            this.ConfigAndAddInputControl(this.inputControl);
        }

        /// <summary>
        /// Doubles the row height to hold two lines: the number field on the top line and the text
        /// field below it. Each editable box is named from its field name with spaces removed, so a
        /// field named Lot number gives inputLotnumber, and DoValidation uses those names to find
        /// the boxes again.
        /// </summary>
        private void CreateNumberAndTextInputControl()
        {
            this.Height *= 2;
            lblTitle.Text = this.GetDisplayTitle(0);

            if (this.item.IsReadOnly)
            {
                var numField = new ErrorLabel();
                numField.AutoSize = false;
                numField.Height = this.lblTitle.Height;
                numField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                numField.Text = this.item.GetValue(0);
                this.inputControl = numField;
                this.ConfigAndAddInputControl(this.inputControl);
                this.inputControl.Top = 0;
            }
            else
            {
                TextBox textBox = new TextBox();
                textBox.Name = "input" + this.item.GetFieldName(0).Replace(" ", "");
                textBox.Text = item.GetValue(0);
                textBox.TextChanged += new EventHandler(inputControl_Changed);
                textBox.Enter += new EventHandler(inputControl_Enter);
                this.inputControl = textBox;
                this.ConfigAndAddInputControl(this.inputControl);
            }

            var lblField = new ErrorLabel();
            lblField.AutoSize = false;
            lblField.Size = this.lblTitle.Size;
            // The second-line label sits one title height down, 23 pixels with the designer size.
            lblField.Location = new System.Drawing.Point(0, lblField.Size.Height);
            lblField.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            lblField.ImageList = this.imageList1;
            lblField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblField.Name = "lbl" + this.item.GetFieldName(1).Replace(" ", "");
            lblField.Text = this.GetDisplayTitle(1);
            this.Controls.Add(lblField);

            if (this.item.IsReadOnly)
            {
                var textField = new ErrorLabel();
                textField.AutoSize = false;
                textField.Size = this.lblTitle.Size;
                textField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                textField.Text = this.item.GetValue(1);
                this.inputControl = textField;
                this.ConfigAndAddInputControl(this.inputControl);
                // The read-only second value goes on the second line, one label height down.
                this.inputControl.Location = new System.Drawing.Point(InputFieldX, inputControl.Height);
            }
            else
            {
                TextBox textBox = new TextBox();
                textBox.Name = "input" + this.item.GetFieldName(1).Replace(" ", "");
                textBox.Text = item.GetValue(1);
                textBox.TextChanged += new EventHandler(inputControl_Changed);
                textBox.Enter += new EventHandler(inputControl_Enter);
                this.inputControl = textBox;
                this.ConfigAndAddInputControl(this.inputControl);
                // Places the second box below the first, at its own height plus 5 pixels; a
                // 20-pixel box would land at y = 25.
                this.inputControl.Location = new System.Drawing.Point(InputFieldX, inputControl.Height + 3 + 2);
            }

        }

        /// <summary>
        /// Editable lists use the DropDownList style, so the user can pick only from the choices;
        /// setting Text is how the current value is preselected.
        /// </summary>
        private void CreateDropDownListInputControl()
        {
            lblTitle.Text = this.GetDisplayTitle(0);

            if (this.item.IsReadOnly)
            {
                var valueLabel = new ErrorLabel();
                valueLabel.AutoSize = false;
                valueLabel.Height = this.lblTitle.Height;
                valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                valueLabel.Text = this.item.Value;
                this.inputControl = valueLabel;
                this.ConfigAndAddInputControl(this.inputControl);
                this.inputControl.Top = 0;
                return;
            }

            ComboBox cb = new ComboBox();
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.Items.AddRange(this.item.DropDownListChoices);
            cb.Text = this.item.Value;
            cb.SelectedIndexChanged += new EventHandler(inputControl_SelectedIndexChanged);
            cb.Enter += new EventHandler(inputControl_Enter);
            this.inputControl = cb;
            this.ConfigAndAddInputControl(this.inputControl);
        }

        /// <summary>
        /// The volume editor receives the item itself and reports edits through ValueChanged; the
        /// row takes the editor's height.
        /// </summary>
        private void CreateNumberOrTableInputControl()
        {
            lblTitle.Text = this.GetDisplayTitle(0);
            VolumeConcPropertyEditControl volumeConcPropertyControl = new VolumeConcPropertyEditControl(this.item);
            volumeConcPropertyControl.ValueChanged += this.inputControl_Changed;
            this.inputControl = volumeConcPropertyControl;
            this.Height = inputControl.Height;
            this.ConfigAndAddInputControl(this.inputControl);
        }

        /// <summary>
        /// Places a control in the input column 2 pixels down, anchored to stretch with the row.
        /// Its width is the row width minus the title width minus 18; with the designer sizes that
        /// is 299 - (200 + 18) = 81.
        /// </summary>
        private void ConfigAndAddInputControl(Control control)
        {
            control.Location = new System.Drawing.Point(InputFieldX, 2);
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            control.Size = new System.Drawing.Size(this.Width - (lblTitle.Width + 18), control.Height);
            this.Controls.Add(control);
        }

        /// <summary>
        /// Read-only rows leave their item untouched and never raise change events.
        /// </summary>
        private void DoValidation(bool raiseChangeEvent)
        {
            if (item.IsReadOnly)
            {
                return;
            }

            switch (item.ControlType)
            {
                case PropertyControlType.Text:
                    item.SetValue(0, this.inputControl.Text);
                    // Text is valid when it is optional or non-empty.
                    item.SetValid(0, !item.IsRequired || !string.IsNullOrEmpty(this.inputControl.Text));
                    break;

                case PropertyControlType.Numerical:
                    item.SetValue(0, this.inputControl.Text);
                    // An empty number is valid only when the item is optional; any other text must
                    // pass IsValidNumber.
                    if (string.IsNullOrEmpty(this.inputControl.Text))
                    {
                        item.SetValid(0, !item.IsRequired);
                    }
                    else
                    {
                        item.SetValid(0, IsValidNumber(this.inputControl.Text));
                    }
                    break;

                case PropertyControlType.DropDownList:
                    ComboBox cb = (ComboBox)inputControl;
                    // With no selection, an empty string is stored, and it is valid only for
                    // optional items.
                    if (cb.SelectedIndex >= 0)
                    {
                        item.SetValue(0, (string)cb.SelectedItem);
                        item.SetValid(0, true);
                    }
                    else
                    {
                        item.SetValue(0, string.Empty);
                        item.SetValid(0, !item.IsRequired);
                    }
                    break;

                case PropertyControlType.NumberAndText:
                    // Looks both text boxes up by the names given in
                    // CreateNumberAndTextInputControl, because inputControl holds only the second
                    // box; the text field is always valid.
                    var findNum1 = this.Controls.Find("input" + this.item.GetFieldName(0).Replace(" ", ""), false);
                    var findText1 = this.Controls.Find("input" + this.item.GetFieldName(1).Replace(" ", ""), false);
                    if (findNum1.Length > 0 && findText1.Length > 0)
                    {
                        item.SetValue(0, findNum1[0].Text);
                        if (string.IsNullOrEmpty(findNum1[0].Text))
                        {
                            item.SetValid(0, !item.IsRequired);
                        }
                        else
                        {
                            item.SetValid(0, IsValidNumber(findNum1[0].Text));
                        }

                        item.SetValue(1, findText1[0].Text);
                        item.SetValid(1, true);
                    }
                    break;

                case PropertyControlType.NumberOrTable:
                    // The value is read from the item, which the table editor updates; an empty
                    // value fails here even when the item is optional. In table mode every
                    // loading condition needs a number in the table's last column instead.
                    bool validValue = item.UseTable ? item.Table.Rows.Count > 0 : IsValidNumber(item.Value);
                    if (item.UseTable)
                    {
                        foreach (System.Data.DataRow row in item.Table.Rows)
                        {
                            // A cell that is not a string reaches IsValidNumber as null, fails to
                            // parse, and makes the whole item invalid.
                            validValue &= IsValidNumber(row[item.Table.Columns.Count - 1] as string);
                        }
                    }
                    item.SetValid(0, validValue);
                    break;

                default:
                    throw new NotImplementedException();
            }

            // The colour and the title mark are refreshed before listeners hear of the change.
            this.SetError();

            if (raiseChangeEvent && this.PropertyValueChanged != null)
            {
                this.PropertyValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Public so the list can select a row from code; raises ControlClicked only when someone
        /// is listening.
        /// </summary>
        public void PerformClick()
        {
            if (this.ControlClicked != null)
            {
                this.ControlClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invalid takes priority over selection, so an invalid editable row stays pink even while
        /// selected; read-only rows are never pink.
        /// </summary>
        private void UpdateBackColor()
        {
            if (!item.AllFieldsValid && !item.IsReadOnly)
            {
                this.BackColor = System.Drawing.Color.LightPink;
                return;
            }

            if (isSelected)
            {
                this.BackColor = System.Drawing.Color.AliceBlue;
                return;
            }

            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
        }

        /// <summary>
        /// Moves focus only on selection. NumberAndText rows leave focus where it is, so whichever
        /// of the two boxes the user picked keeps it.
        /// </summary>
        private void OnSelectedChanged()
        {
            this.UpdateBackColor();
            if (!this.isSelected)
            {
                return;
            }

            this.supressSelectedChangedEvent = true;

            if (item.ControlType != PropertyControlType.NumberAndText)
            {
                if (this.inputControl != null)
                {
                    this.inputControl.Focus();
                }
                else
                {
                    this.lblTitle.Focus();
                }
            }

            this.supressSelectedChangedEvent = false;
        }

        /// <summary>
        /// Image 0 of the list is shown on the title while any field is invalid, and index -1 hides
        /// it.
        /// </summary>
        private void SetError()
        {
            this.UpdateBackColor();

            if (!item.IsReadOnly)
            {
                lblTitle.Error = !item.AllFieldsValid;
                lblTitle.ImageIndex = lblTitle.Error ? 0 : -1;
            }

        }

        /// <summary>
        /// Builds the caption from the title, or from the field name on multi-field items, then
        /// adds the unit and the required marker; for example, title Volume with unit ml, required,
        /// gives "Volume (ml) *".
        /// </summary>
        private string GetDisplayTitle(int fieldIndex)
        {
            string t = item.Title;
            if (item.FieldCount > 1)
            {
                t = item.GetFieldName(fieldIndex);
            }

            string u = item.GetUnit(fieldIndex);
            if (!string.IsNullOrEmpty(u))
            {
                t += " (" + u + ")";
            }

            if (item.IsRequired)
            {
                t += " *";
            }

            return t;
        }

        /// <summary>
        /// Accepts invariant-culture floats up to 10000 that contain no comma: 12.5 and 1e3 pass,
        /// while 1,5 and 20000 fail. Null or unparsable text fails at once, and there is no lower
        /// bound, so negative numbers pass.
        /// </summary>
        private static bool IsValidNumber(string value)
        {
            float d;
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return false;
            }

            // numbers with , (European decimals or thousands separator) are not allowed
            if (value.IndexOf(',') >= 0)
            {
                return false;
            }

            // check upper limit for all numbers
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) &&
                d > maxAllowedPropertyValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Detaches the image list from the title before disposing the list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                this.lblTitle.ImageList = null;
                this.imageList1.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Routes clicks on both the title label and the row itself to OnControlClicked; the image
        /// list supplies the mark SetError shows on the title.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyItemControl));
            this.imageList1 = new ImageList(this.components);
            this.lblTitle = new ErrorLabel();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "unicorn_12.ico");
            // 
            // lblTitle
            // 
            this.lblTitle.Error = false;
            this.lblTitle.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblTitle.ImageList = this.imageList1;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(200, 23);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Title";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.Click += new EventHandler(this.OnControlClicked);
            // 
            // PropertyItemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.lblTitle);
            this.Margin = new Padding(0);
            this.Name = "PropertyItemControl";
            this.Size = new System.Drawing.Size(299, 23);
            this.Click += new EventHandler(this.OnControlClicked);
            this.ResumeLayout(false);
        }
    }
}
