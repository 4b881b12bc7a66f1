/*
 * Lets the user edit protocol steps. The step list and the data collection settings each get their
 * own part of the provider on Init. This control fills the properties grid, the repeat box and the
 * add and remove buttons from the properties part. Edits go straight to that part: value changes,
 * the repeat count, inserted and deleted properties. The view is rebuilt only in Init and when
 * that part raises Refresh, and the rebuild re-reads everything for the selected step. Init must
 * come before any handler runs, because Properties reads through dataProvider.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Component.ExperimentalProtocol;
using Mimera.Htpd.Gui.DataProviders;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// The protocol step list on the left; the selected step's properties, its repeat count and
    /// the data collected after it on the right.
    /// </summary>
    public class ExperimentalProtocolViewControl : UserControl
    {
        private ExperimentalProtocolDataProvider dataProvider;
        /// <summary>
        /// True only while UpdateProperties writes the loaded values, so OnRepeatChanged does not
        /// send the loaded repeat count back to the provider as a user edit.
        /// </summary>
        private bool supressEvents;
        private PhaseSelectionControl phaseSelectionControl;
        private PropertiesControl propertiesControl;
        private DataCollectionSettingsControl dataCollectionSettingsControl;
        private NumericUpDown nudRepeat;
        private Button btnAddProperty;
        private Button btnRemoveProperty;
        private ContextMenuStrip cmnuProperties;

        public ExperimentalProtocolViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the step list, the properties and the data collection settings to the provider's
        /// parts. Only one call is allowed per instance.
        /// </summary>
        public void Init(ExperimentalProtocolDataProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }

            dataProvider = provider;
            // The step list is initialised before UpdateProperties reads its SelectedStep.
            phaseSelectionControl.Init(dataProvider.PhaseSelectionCompositionDataProvider);
            dataCollectionSettingsControl.Init(dataProvider.DataCollectionSettingsDataProvider);
            // Detached again in Dispose, before the provider is disposed.
            dataProvider.PhasePropertiesCompositionDataProvider.Refresh += OnPropertiesRefresh;
            UpdateProperties();
        }

        private PhasePropertiesDataProvider Properties
        {
            get { return dataProvider.PhasePropertiesCompositionDataProvider; }
        }

        /// <summary>
        /// Re-reads the assigned properties and the repeat count of the selected step.
        /// </summary>
        private void UpdateProperties()
        {
            supressEvents = true;
            propertiesControl.ClearItems();
            // A negative SelectedStep means no step is selected. The grid then stays empty, and
            // the repeat box and the Add button are disabled.
            bool hasStep = dataProvider.PhaseSelectionCompositionDataProvider.SelectedStep >= 0;
            if (hasStep)
            {
                propertiesControl.AddItemRange(Properties.AssignedPropertyList);
                // NumericUpDown throws when Value falls outside Minimum..Maximum (1..20 here), so
                // the stored count is clamped. A stored 0 shows as 1 and 35 shows as 20. Because
                // events are suppressed, the clamped value is not written back.
                nudRepeat.Value = Math.Max(nudRepeat.Minimum, Math.Min(nudRepeat.Maximum, Properties.Repeat));
            }
            else
            {
                propertiesControl.AddItemRange(new PropertyItem[0]);
            }
            // The && skips CanRepeat when no step is selected.
            nudRepeat.Enabled = hasStep && Properties.CanRepeat;
            btnAddProperty.Enabled = hasStep;
            // The grid was just rebuilt, so nothing is selected until OnSelectedPropertyChanged
            // fires again.
            btnRemoveProperty.Enabled = false;
            supressEvents = false;
        }

        private void OnPropertiesRefresh(object sender, EventArgs e)
        {
            UpdateProperties();
        }

        private void OnPropertyValueChanged(object sender, PropertyItemEventArgs e)
        {
            Properties.UpdateValue(e.Item);
        }

        private void OnSelectedPropertyChanged(object sender, PropertyItemEventArgs e)
        {
            // A property can be removed only if it is not read-only and the provider does not
            // report its title as required.
            btnRemoveProperty.Enabled = !e.Item.IsReadOnly && !Properties.IsPropertyRequired(e.Item.Title);
        }

        private void OnRepeatChanged(object sender, EventArgs e)
        {
            if (!supressEvents)
            {
                Properties.Repeat = (int)nudRepeat.Value;
            }
        }

        /// <summary>
        /// Offers the properties of the step type that are not yet assigned to the step.
        /// </summary>
        private void OnAddPropertyClicked(object sender, EventArgs e)
        {
            // Titles already in the grid are collected so that the menu offers only the rest of
            // PropertyList.
            List<string> assigned = new List<string>();
            foreach (PropertyItem item in propertiesControl.Items)
            {
                assigned.Add(item.Title);
            }
            cmnuProperties.Items.Clear();
            foreach (string name in Properties.PropertyList)
            {
                if (!assigned.Contains(name))
                {
                    // The item's text is the property name, which OnPropertyMenuItemClicked reads
                    // back.
                    cmnuProperties.Items.Add(name, null, OnPropertyMenuItemClicked);
                }
            }
            if (cmnuProperties.Items.Count == 0)
            {
                // The placeholder has no handler and is disabled, so the menu still opens but
                // offers nothing to click.
                cmnuProperties.Items.Add("(all properties are assigned)").Enabled = false;
            }
            // An offset of the button's height opens the menu just below the button.
            cmnuProperties.Show(btnAddProperty, 0, btnAddProperty.Height);
        }

        private void OnPropertyMenuItemClicked(object sender, EventArgs e)
        {
            // The new property starts with an empty value.
            Properties.InsertProperty(((ToolStripItem)sender).Text, string.Empty);
        }

        private void OnRemovePropertyClicked(object sender, EventArgs e)
        {
            string name = propertiesControl.SelectedProperty;
            // An empty name means no property is selected, so nothing is deleted.
            if (name.Length > 0)
            {
                Properties.DeleteProperty(name);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The step list and the settings list dispose their own parts of the provider; the
            // provider itself goes with the view.
            if (disposing && dataProvider != null)
            {
                // Unhooked first, so that no Refresh reaches this control while the provider is
                // torn down.
                dataProvider.PhasePropertiesCompositionDataProvider.Refresh -= OnPropertiesRefresh;
                propertiesControl.PropertyValueChanged -= OnPropertyValueChanged;
                propertiesControl.SelectedPropertyChanged -= OnSelectedPropertyChanged;
                cmnuProperties.Dispose();
                phaseSelectionControl.Dispose();
                dataCollectionSettingsControl.Dispose();
                dataProvider.Dispose();
                dataProvider = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking runs from the last added control to the first. grpSteps takes the left 330
        /// pixels, then grpCollection the bottom 170 of the rest, and grpProperties fills what is
        /// left. Inside grpProperties, pnlTop sits above the grid in the same way.
        /// </summary>
        private void InitializeComponent()
        {
            this.phaseSelectionControl = new PhaseSelectionControl();
            this.propertiesControl = new PropertiesControl();
            this.dataCollectionSettingsControl = new DataCollectionSettingsControl();
            this.nudRepeat = new NumericUpDown();
            this.btnAddProperty = new Button();
            this.btnRemoveProperty = new Button();
            this.cmnuProperties = new ContextMenuStrip();
            GroupBox grpSteps = new GroupBox();
            GroupBox grpProperties = new GroupBox();
            GroupBox grpCollection = new GroupBox();
            Panel pnlTop = new Panel();
            Label lblRepeat = new Label();
            this.SuspendLayout();

            this.phaseSelectionControl.Dock = DockStyle.Fill;
            grpSteps.Text = "1. Protocol steps (click a step to select it)";
            grpSteps.Dock = DockStyle.Left;
            grpSteps.Width = 330;
            grpSteps.Controls.Add(this.phaseSelectionControl);

            lblRepeat.Text = "Repeat step:";
            lblRepeat.AutoSize = true;
            lblRepeat.Location = new System.Drawing.Point(3, 7);
            this.nudRepeat.Location = new System.Drawing.Point(80, 4);
            this.nudRepeat.Size = new System.Drawing.Size(50, 20);
            this.nudRepeat.Minimum = 1;
            this.nudRepeat.Maximum = 20;
            this.nudRepeat.ValueChanged += new EventHandler(this.OnRepeatChanged);
            this.btnAddProperty.Text = "Add Property";
            this.btnAddProperty.Location = new System.Drawing.Point(145, 2);
            this.btnAddProperty.Size = new System.Drawing.Size(95, 23);
            this.btnAddProperty.Click += new EventHandler(this.OnAddPropertyClicked);
            this.btnRemoveProperty.Text = "Remove Property";
            this.btnRemoveProperty.Location = new System.Drawing.Point(245, 2);
            this.btnRemoveProperty.Size = new System.Drawing.Size(110, 23);
            this.btnRemoveProperty.Click += new EventHandler(this.OnRemovePropertyClicked);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 30;
            pnlTop.Controls.AddRange(new Control[] { lblRepeat, this.nudRepeat, this.btnAddProperty, this.btnRemoveProperty });

            this.propertiesControl.Dock = DockStyle.Fill;
            this.propertiesControl.PropertyValueChanged += new EventHandler<PropertyItemEventArgs>(this.OnPropertyValueChanged);
            this.propertiesControl.SelectedPropertyChanged += new EventHandler<PropertyItemEventArgs>(this.OnSelectedPropertyChanged);
            grpProperties.Text = "2. Properties of the selected step (* = required)";
            grpProperties.Dock = DockStyle.Fill;
            grpProperties.Controls.Add(this.propertiesControl);
            grpProperties.Controls.Add(pnlTop);

            this.dataCollectionSettingsControl.Dock = DockStyle.Fill;
            grpCollection.Text = "3. Data collected after the selected step";
            grpCollection.Dock = DockStyle.Bottom;
            grpCollection.Height = 170;
            grpCollection.Controls.Add(this.dataCollectionSettingsControl);

            this.Controls.Add(grpProperties);
            this.Controls.Add(grpCollection);
            this.Controls.Add(grpSteps);
            this.Name = "ExperimentalProtocolViewControl";
            this.Size = new System.Drawing.Size(800, 560);
            this.ResumeLayout(false);
        }
    }
}
