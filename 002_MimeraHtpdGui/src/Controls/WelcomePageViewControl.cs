/*
 * Builds the start page in code: a splash picture, New and Open buttons, and a one-click list of
 * recent workspace files read from RegistryService. Every action ends by raising NewWorkspace or,
 * through PerformOpen, OpenWorkspace with a WorkspaceActionEventArgs; nothing is created or opened
 * here. A New request carries a null path, and an Open request carries the chosen or listed file
 * path.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// The start page: creates a new workspace, opens one from a file or from the recent list.
    /// Handling the requests is left to whoever subscribes.
    /// </summary>
    public class WelcomePageViewControl : UserControl
    {
        private ListView lvRecent;

        public event EventHandler<WorkspaceActionEventArgs> NewWorkspace;

        public event EventHandler<WorkspaceActionEventArgs> OpenWorkspace;

        public WelcomePageViewControl()
        {
            BackColor = SystemColors.Window;
            Padding = new Padding(20, 0, 0, 0);
            // The size the view is designed for, so no docked child starts out squeezed to nothing.
            Size = new Size(730, 654);
            PictureBox picture = new PictureBox { Dock = DockStyle.Top, Height = 220, SizeMode = PictureBoxSizeMode.Zoom, Image = Properties.Resources.Splash_for_program };
            Button btnNew = new Button { Text = "New Workspace", Location = new Point(0, 10), Size = new Size(150, 28), UseVisualStyleBackColor = true };
            Button btnOpen = new Button { Text = "Open Workspace...", Location = new Point(170, 10), Size = new Size(150, 28), UseVisualStyleBackColor = true };
            Panel pButtons = new Panel { Dock = DockStyle.Top, Height = 50 };
            pButtons.Controls.Add(btnNew);
            pButtons.Controls.Add(btnOpen);
            Label lblRecent = new Label { Dock = DockStyle.Top, Height = 24, Text = "Recent Workspaces", Padding = new Padding(0, 5, 0, 0), Font = new Font(Font, FontStyle.Bold) };
            lvRecent = new ListView { Dock = DockStyle.Fill, View = View.List, Activation = ItemActivation.OneClick, BorderStyle = BorderStyle.None, MultiSelect = false,
                                      SmallImageList = new ImageList(), ShowItemToolTips = true };
            // Every list item uses image index 0, which is this one icon; the image list is
            // created here and disposed in Dispose.
            lvRecent.SmallImageList.Images.Add(Properties.Resources.Wrksp);
            // Docked controls are laid out from the last added to the first, so the picture sits
            // at the top, then the buttons, then the heading, and the list fills the rest;
            // reordering these Add calls changes the layout.
            Controls.Add(lvRecent);
            Controls.Add(lblRecent);
            Controls.Add(pButtons);
            Controls.Add(picture);
            btnNew.Click += OnNewClicked;
            btnOpen.Click += OnOpenClicked;
            lvRecent.ItemActivate += OnRecentClicked;

            // Null entries and files that no longer exist are skipped. The item text is only the
            // file name, while the full path goes into Tag for opening and into the tooltip.
            foreach (string file in RegistryService.GetLatestDocuments())
            {
                if (file == null || !File.Exists(file))
                    continue;

                lvRecent.Items.Add(new ListViewItem(Path.GetFileName(file), 0) { Tag = file, ToolTipText = file });
            }
        }

        private void OnNewClicked(object sender, EventArgs e)
        {
            if (NewWorkspace != null)
                NewWorkspace(this, new WorkspaceActionEventArgs(WorkspaceAction.New, null));
        }

        private void OnOpenClicked(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { DefaultExt = "assist", Filter = "Workspace file|*.assist|All files|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    PerformOpen(dialog.FileName);
            }
        }

        private void OnRecentClicked(object sender, EventArgs e)
        {
            // The selection can be empty here, in which case nothing is raised.
            if (lvRecent.SelectedItems.Count > 0)
                PerformOpen((string)lvRecent.SelectedItems[0].Tag);
        }

        private void PerformOpen(string path)
        {
            if (OpenWorkspace != null)
                OpenWorkspace(this, new WorkspaceActionEventArgs(WorkspaceAction.Open, path));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the events drops the references to the subscribers; the image list was
                // created by this control, so it is disposed here.
                NewWorkspace = null;
                OpenWorkspace = null;
                lvRecent.SmallImageList.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
