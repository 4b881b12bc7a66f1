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
        private FlowLayoutPanel fpRecent;

        public event EventHandler<WorkspaceActionEventArgs> NewWorkspace;

        public event EventHandler<WorkspaceActionEventArgs> OpenWorkspace;

        public WelcomePageViewControl()
        {
            BackColor = SystemColors.Window;
            PictureBox picture = new PictureBox { Dock = DockStyle.Top, Height = 220, SizeMode = PictureBoxSizeMode.Zoom, Image = Properties.Resources.Splash_for_program };
            Button btnNew = new Button { Text = "New Workspace", Location = new Point(20, 10), Size = new Size(150, 28), UseVisualStyleBackColor = true };
            Button btnOpen = new Button { Text = "Open Workspace...", Location = new Point(190, 10), Size = new Size(150, 28), UseVisualStyleBackColor = true };
            Panel pButtons = new Panel { Dock = DockStyle.Top, Height = 50 };
            pButtons.Controls.Add(btnNew);
            pButtons.Controls.Add(btnOpen);
            Label lblRecent = new Label { Dock = DockStyle.Top, Height = 24, Text = "Recent Workspaces", Padding = new Padding(20, 5, 0, 0), Font = new Font(Font, FontStyle.Bold) };
            fpRecent = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(20, 0, 0, 0) };
            Controls.Add(fpRecent);
            Controls.Add(lblRecent);
            Controls.Add(pButtons);
            Controls.Add(picture);
            btnNew.Click += OnNewClicked;
            btnOpen.Click += OnOpenClicked;

            foreach (string file in RegistryService.GetLatestDocuments())
            {
                if (file == null || !File.Exists(file))
                    continue;

                LinkLabel link = new LinkLabel { Text = Path.GetFileName(file), Tag = file, AutoSize = false, Size = new Size(400, 22),
                                                 Image = Properties.Resources.Wrksp, ImageAlign = ContentAlignment.MiddleLeft,
                                                 TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(20, 0, 0, 0) };
                link.LinkClicked += OnRecentClicked;
                fpRecent.Controls.Add(link);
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

        private void OnRecentClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PerformOpen((string)((Control)sender).Tag);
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
                NewWorkspace = null;
                OpenWorkspace = null;
            }
            base.Dispose(disposing);
        }
    }
}
