/*
 * The main window shows one MainControl inside a panel and passes File-menu actions (new, open,
 * recent, save, save as, exit) to a MainDataProvider. Init subscribes to the provider and to
 * RegistryService updates. Whenever the provider reports a workspace change, the panel's control
 * is replaced by a new one bound to that workspace. Before any action that would discard the
 * current workspace, the open step is written back and the user is asked about unsaved changes.
 * Dispose removes every subscription the form made and disposes the provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.Forms
{
    public class FormMain : Form
    {
        /// <summary>
        /// Assigned once by Init, since a second Init throws. Dispose unsubscribes from it and sets
        /// it back to null.
        /// </summary>
        MainDataProvider dataProvider;

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public FormMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this once after construction. A MainControl is added even when no workspace is
        /// loaded, but it is only given its data provider, and Save and Save As are only enabled,
        /// once a workspace exists.
        /// </summary>
        public void Init(MainDataProvider provider)
        {
            Contract.Requires(provider != null);

            // Rejects a second provider so the form's handlers are never attached twice.
            if(dataProvider != null)
                throw new DataProviderExistsException();

            dataProvider = provider;
            dataProvider.WorkspaceChanged += OnWorkspaceChanged;
            dataProvider.ApplicationTitleChanged += OnApplicationTitleChanged;

            RegistryService.Updated += OnMRUUpdated;
            // Fills the recent list right away instead of waiting for the registry to report its
            // first change.
            OnMRUUpdated(this, EventArgs.Empty);

            MainControl mainControl = new MainControl();
            mainControl.NewClicked += OnNewWorkspaceClicked;
            mainControl.OpenClicked += OnOpenClicked;
            pMain.Controls.Add(mainControl);
            SetApplicationTitle();

            // no data provider for this until the workspace has been loaded
            if(!dataProvider.HasWorkspaceLoaded)
                return;

            mainControl.Init(dataProvider.MainControlDataProvider);

            // Save and Save As start disabled in the designer and become usable only with a
            // workspace.
            EnableMenus();
        }

        /// <summary>
        /// An event that leaves no workspace loaded is ignored, and the current control stays.
        /// Otherwise the panel's control is thrown away and a new one is built for the new
        /// workspace.
        /// </summary>
        void OnWorkspaceChanged(object sender, EventArgs e)
        {
            if(!dataProvider.HasWorkspaceLoaded)
                return;

            // The children are copied first because disposing a child control removes it from its
            // parent's collection, which would change the collection during the loop.
            Control[] controls = new Control[pMain.Controls.Count];
            pMain.Controls.CopyTo(controls, 0);

            foreach(Control control in controls)
            {
                MainControl mainControl = control as MainControl;
                if(mainControl != null)
                {
                    // Handlers are detached before disposal so the form keeps no subscriptions on
                    // a disposed control.
                    mainControl.NewClicked -= OnNewWorkspaceClicked;
                    mainControl.OpenClicked -= OnOpenClicked;
                    mainControl.Dispose();
                }
            }
            // Also removes any children that are not MainControl, leaving the panel empty for the
            // new control.
            pMain.Controls.Clear();

            MainControl newMainControl = new MainControl();
            newMainControl.Init(dataProvider.MainControlDataProvider);
            newMainControl.NewClicked += OnNewWorkspaceClicked;
            newMainControl.OpenClicked += OnOpenClicked;
            pMain.Controls.Add(newMainControl);
            SetApplicationTitle();
            EnableMenus();
        }

        /// <summary>
        /// Returns true when the caller may replace the current workspace. The step is saved first
        /// so the dirty flag includes its edits. Yes returns the result of the save, No returns
        /// true and Cancel returns false. For example, a FileName of "C:\data\plan.assist" is shown
        /// as "plan.assist", and a null FileName is shown as "New Workspace".
        /// </summary>
        bool VerifyCloseDirtyWorkspace()
        {
            if(!SaveCurrentStep())
                return false;

            if(dataProvider.HasWorkspaceLoaded && StateMachine.Instance.WorkspaceIsDirty)
            {
                string fileName = dataProvider.FileName;
                if(fileName == null)
                    fileName = "New Workspace";
                else
                    fileName = new FileInfo(fileName).Name;

                DialogResult result = MessageBox.Show("The workspace '" + fileName +
                                                      "' contains unsaved data. \nDo you want to save the workspace?",
                                                      "Assist", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
                                                      MessageBoxDefaultButton.Button1);
                switch(result)
                {
                    case DialogResult.Yes:
                        return SaveWorkspace();
                    case DialogResult.No:
                        return true;
                    case DialogResult.Cancel:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shared by MainControl's OpenClicked event and the Open menu item, so both go through the
        /// same unsaved-changes check.
        /// </summary>
        void OnOpenClicked(object sender, WorkspaceActionEventArgs e)
        {
            if(!VerifyCloseDirtyWorkspace())
                return;

            dataProvider.LoadWorkspace(e.FilePath);
        }

        /// <summary>
        /// When a listed file no longer exists, it is removed from the registry and the menu is
        /// rebuilt from the start, so numbering has no gaps. The loop repeats until a pass finds
        /// every file present. For example, with A, a missing B and C, the first pass adds A as 1,
        /// removes B and stops; the second pass gives A as 1 and C as 2.
        /// </summary>
        void OnMRUUpdated(object sender, EventArgs e)
        {
            bool needToRecalculate;
            do
            {
                needToRecalculate = false;
                int count = 1;
                recentWorkspacesToolStripMenuItem.DropDownItems.Clear();
                foreach(string file in RegistryService.GetLatestDocuments())
                {
                    // Null entries are skipped without using up a number.
                    if(file == null)
                        continue;

                    FileInfo fileInfo = new FileInfo(file);
                    if(!fileInfo.Exists)
                    {
                        RegistryService.RemoveDocument(file);
                        needToRecalculate = true;
                        break;
                    }

                    // The leading "&" makes the number the item's keyboard mnemonic. Invariant
                    // culture keeps the digits the same on every locale.
                    string label = "&" + count.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    label += "   " + fileInfo.Name;
                    ToolStripItem item = recentWorkspacesToolStripMenuItem.DropDownItems.Add(label);
                    // The full path in Tag is the file that OnOpenRecentClicked loads.
                    item.Tag = fileInfo.FullName;
                    item.ToolTipText = fileInfo.FullName;
                    item.Click += OnOpenRecentClicked;
                    count++;
                }
            } while(needToRecalculate);
        }

        void OnOpenRecentClicked(object sender, EventArgs e)
        {
            if(!VerifyCloseDirtyWorkspace())
                return;

            // Tag always holds a full path, set by OnMRUUpdated.
            string filePath = ((ToolStripItem) sender).Tag.ToString();
            dataProvider.LoadWorkspace(filePath);
        }

        /// <summary>
        /// Closing is cancelled if the step refuses to save, if the user picks Cancel, or if the
        /// chosen save fails. Picking No closes the form without saving.
        /// </summary>
        void OnClosingForm(object sender, FormClosingEventArgs e)
        {
            if(!SaveCurrentStep())
            {
                e.Cancel = true;
                return;
            }

            // no need to save 
            if((dataProvider.HasWorkspaceLoaded && !StateMachine.Instance.WorkspaceIsDirty) || !dataProvider.HasWorkspaceLoaded)
                return;


            // Reached only when a workspace is loaded and dirty.
            string fileName = dataProvider.FileName;
            if(fileName == null)
                fileName = "New Workspace";
            else
                fileName = new FileInfo(fileName).Name;

            DialogResult result = MessageBox.Show("The workspace '" + fileName +
                                                  "' contains unsaved data. \nDo you want to save the workspace before closing?",
                                                  "Assist", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
                                                  MessageBoxDefaultButton.Button1);
            // Picking No matches no case, so e.Cancel stays false and the form closes.
            switch(result)
            {
                case DialogResult.Cancel:
                    e.Cancel = true;
                    break;
                case DialogResult.Yes:
                    if(!SaveWorkspace())
                        e.Cancel = true;
                    break;
            }
        }

        void OnExitClicked(object sender, EventArgs e)
        {
            Close();
        }

        void OnNewWorkspaceClicked(object sender, EventArgs e)
        {
            if(VerifyCloseDirtyWorkspace())
                dataProvider.NewWorkspace();
        }

        void OnOpenWorkspaceClicked(object sender, EventArgs e)
        {
            DialogResult result = openFileDialog.ShowDialog();
            if(result != DialogResult.OK)
                return;

            // The selected path is wrapped the same way MainControl reports it, so OnOpenClicked's
            // dirty check applies here too.
            WorkspaceActionEventArgs a = new WorkspaceActionEventArgs(WorkspaceAction.Open, openFileDialog.FileName);
            OnOpenClicked(sender, a);
        }

        void OnSaveWorkspaceClicked(object sender, EventArgs e)
        {
            SaveWorkspace();
        }

        /// <summary>
        /// The dialog opens with the current file name. On OK, FileName is set before saving, so
        /// SaveWorkspace does not show its own dialog.
        /// </summary>
        void OnSaveAsClicked(object sender, EventArgs e)
        {
            saveFileDialog.FileName = dataProvider.FileName;

            DialogResult result = saveFileDialog.ShowDialog();
            if(result != DialogResult.OK)
                return;

            dataProvider.FileName = saveFileDialog.FileName;
            SaveWorkspace();
        }

        void OnApplicationTitleChanged(object sender, EventArgs e)
        {
            SetApplicationTitle();
        }

        /// <summary>
        /// Returns true only when the provider's save finishes. An empty or null FileName prompts
        /// for a path first, and Cancel stops the save. XmlException and
        /// UnauthorizedAccessException show a message and return false; any other exception reaches
        /// the caller.
        /// </summary>
        bool SaveWorkspace()
        {
            try
            {
                if(!SaveCurrentStep())
                    return false;

                if(string.IsNullOrEmpty(dataProvider.FileName))
                {
                    DialogResult result = saveFileDialog.ShowDialog();
                    if(result == DialogResult.Cancel)
                        return false;

                    dataProvider.FileName = saveFileDialog.FileName;
                }
                dataProvider.SaveWorkspace();

                return true;
            }
            catch(XmlException)
            {
                MessageBox.Show("System error trying to save the workspace. Please contact Support.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch(UnauthorizedAccessException)
            {
                MessageBox.Show(string.Format("You don’t have access to write to the file or the file is read-only. Verify and please try again."),
                                "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// The open step writes its data into the workspace, as leaving it does, so the dirty flag
        /// and a saved file include it. Returns false when the step refuses.
        /// </summary>
        bool SaveCurrentStep()
        {
            // Stops at the first control that refuses. An empty panel counts as success.
            foreach(Control control in pMain.Controls)
            {
                MainControl mainControl = control as MainControl;
                if(mainControl != null && !mainControl.SaveCurrentStep())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Nothing in this form disables these items again.
        /// </summary>
        void EnableMenus()
        {
            saveAsToolStripMenuItem.Enabled = true;
            saveToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Called from Init, after a workspace change and on ApplicationTitleChanged, so the
        /// caption follows the provider's title.
        /// </summary>
        void SetApplicationTitle()
        {
            Text = dataProvider.ApplicationTitle;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
                components.Dispose();

            if(disposing)
            {
                // dispose controls still containing data
                Control[] controls = new Control[pMain.Controls.Count];
                // The children are copied for the same reason as in OnWorkspaceChanged: disposing
                // a child changes the live collection.
                pMain.Controls.CopyTo(controls, 0);

                foreach(Control control in controls)
                {
                    MainControl mainControl = control as MainControl;
                    if(mainControl != null)
                    {
                        mainControl.NewClicked -= OnNewWorkspaceClicked;
                        mainControl.OpenClicked -= OnOpenClicked;
                        mainControl.Dispose();
                    }
                }
                pMain.Controls.Clear();

                // Detaching this handler stops RegistryService from holding a reference to the
                // disposed form.
                RegistryService.Updated -= OnMRUUpdated;

                // The null check is needed because Dispose can run without Init ever having been
                // called.
                if(dataProvider != null)
                {
                    dataProvider.WorkspaceChanged -= OnWorkspaceChanged;
                    dataProvider.ApplicationTitleChanged -= OnApplicationTitleChanged;
                    // The form owns the provider and disposes it with itself.
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Sets up the File menu, the two file dialogs filtered to .assist files, and the panel. It
        /// also wires the menu clicks and FormClosing to the handlers above.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            openFileDialog = new OpenFileDialog();
            saveFileDialog = new SaveFileDialog();
            menuStripMain = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            newToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            saveToolStripMenuItem = new ToolStripMenuItem();
            saveAsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            recentWorkspacesToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            exitToolStripMenuItem = new ToolStripMenuItem();
            pMain = new Panel();
            menuStripMain.SuspendLayout();
            SuspendLayout();
            // 
            // openFileDialog
            // 
            openFileDialog.DefaultExt = "assist";
            openFileDialog.Filter = "Workspace file|*.assist|All files|*.*";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = "Choose workspace file...";
            // 
            // saveFileDialog
            // 
            saveFileDialog.DefaultExt = "assist";
            saveFileDialog.Filter = "Workspace Files|*.assist|All Files|*.*";
            saveFileDialog.InitialDirectory = "c:\\";
            saveFileDialog.Title = "Save Workspace";
            // 
            // menuStripMain
            // 
            menuStripMain.Items.AddRange(new ToolStripItem[] {fileToolStripMenuItem});
            menuStripMain.Location = new Point(0, 0);
            menuStripMain.Name = "menuStripMain";
            menuStripMain.Size = new Size(1016, 24);
            menuStripMain.TabIndex = 3;
            menuStripMain.Text = "MainStrip";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {newToolStripMenuItem, openToolStripMenuItem, toolStripSeparator1, saveToolStripMenuItem, saveAsToolStripMenuItem, toolStripSeparator3, recentWorkspacesToolStripMenuItem, toolStripSeparator4, exitToolStripMenuItem});
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(35, 20);
            fileToolStripMenuItem.Text = "&File";
            // 
            // newToolStripMenuItem
            // 
            newToolStripMenuItem.Image = ((Image) (resources.GetObject("newToolStripMenuItem.Image")));
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.Size = new Size(169, 22);
            newToolStripMenuItem.Text = "&New";
            newToolStripMenuItem.Click += OnNewWorkspaceClicked;
            // 
            // openToolStripMenuItem
            // 
            openToolStripMenuItem.Image = ((Image) (resources.GetObject("openToolStripMenuItem.Image")));
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.Size = new Size(169, 22);
            openToolStripMenuItem.Text = "&Open";
            openToolStripMenuItem.Click += OnOpenWorkspaceClicked;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(166, 6);
            // 
            // saveToolStripMenuItem
            // 
            saveToolStripMenuItem.Enabled = false;
            saveToolStripMenuItem.Image = ((Image) (resources.GetObject("saveToolStripMenuItem.Image")));
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.Size = new Size(169, 22);
            saveToolStripMenuItem.Text = "&Save";
            saveToolStripMenuItem.Click += OnSaveWorkspaceClicked;
            // 
            // saveAsToolStripMenuItem
            // 
            saveAsToolStripMenuItem.Enabled = false;
            saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            saveAsToolStripMenuItem.Size = new Size(169, 22);
            saveAsToolStripMenuItem.Text = "Save As...";
            saveAsToolStripMenuItem.Click += OnSaveAsClicked;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(166, 6);
            // 
            // recentWorkspacesToolStripMenuItem
            // 
            recentWorkspacesToolStripMenuItem.Name = "recentWorkspacesToolStripMenuItem";
            recentWorkspacesToolStripMenuItem.Size = new Size(169, 22);
            recentWorkspacesToolStripMenuItem.Text = "Recent Workspaces";
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(166, 6);
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.Size = new Size(169, 22);
            exitToolStripMenuItem.Text = "E&xit";
            exitToolStripMenuItem.Click += OnExitClicked;
            // 
            // pMain
            // 
            pMain.Dock = DockStyle.Fill;
            pMain.Location = new Point(0, 24);
            pMain.Name = "pMain";
            pMain.Size = new Size(1016, 710);
            pMain.TabIndex = 4;
            // 
            // FormMain
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1016, 734);
            Controls.Add(pMain);
            Controls.Add(menuStripMain);
            Icon = ((Icon) (resources.GetObject("$this.Icon")));
            Name = "FormMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Assist";
            WindowState = FormWindowState.Maximized;
            FormClosing += OnClosingForm;
            menuStripMain.ResumeLayout(false);
            menuStripMain.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
            
        #endregion

        #region Fields

        IContainer components;
        OpenFileDialog openFileDialog;
        SaveFileDialog saveFileDialog;
        MenuStrip menuStripMain;
        ToolStripMenuItem fileToolStripMenuItem;
        ToolStripMenuItem newToolStripMenuItem;
        ToolStripMenuItem openToolStripMenuItem;
        ToolStripSeparator toolStripSeparator1;
        ToolStripMenuItem saveToolStripMenuItem;
        ToolStripMenuItem exitToolStripMenuItem;
        /// <summary>
        /// Fills the space below the menu and holds the MainControl that is replaced on each
        /// workspace change.
        /// </summary>
        Panel pMain;
        ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Its drop-down items are rebuilt by OnMRUUpdated every time the registry list changes.
        /// </summary>
        ToolStripMenuItem recentWorkspacesToolStripMenuItem;
        ToolStripSeparator toolStripSeparator4;
        ToolStripMenuItem saveAsToolStripMenuItem;
        #endregion
    }
}
