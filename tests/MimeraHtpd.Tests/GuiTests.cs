/*
 * Drives the Windows Forms main window end to end, built as the application starts it, to check
 * three things: that a workspace survives save and reopen, which navigation steps a fresh
 * workspace enables, and that a file which is no workspace is refused. Start sets the
 * configuration base path, initialises the data provider with no arguments, binds a new form to
 * that provider and opens a new workspace, in that order. FindMain digs the MainControl out of the
 * form's control tree so navigation buttons can be looked up by name. Dirty state is read from the
 * StateMachine singleton, and the workspace is read from the provider.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mimera.Htpd.Gui;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.PDC;
using Xunit;

namespace Mimera.Htpd.Tests
{
    // Through the main window as Program starts it: MainDataProvider.Init, FormMain.Init, then File > New.
    public class GuiTests
    {
        static FormMain Start(out MainDataProvider provider)
        {
            // Configuration is read from the folder the test assembly runs in; because the path is
            // static, it has to be set before provider.Init reads anything.
            ConfigDataLocation.BasePath = AppDomain.CurrentDomain.BaseDirectory;
            provider = new MainDataProvider();
            provider.Init(new string[0]);
            var form = new FormMain();
            form.Init(provider);
            provider.NewWorkspace();
            return form;
        }

        static MainControl FindMain(Control c)
        {
            // Depth-first search: returns the control itself if it is a MainControl, otherwise the
            // first match among its children in order, or null when the subtree holds none.
            return c as MainControl ?? c.Controls.Cast<Control>().Select(FindMain).FirstOrDefault(m => m != null);
        }

        [Fact]
        public void NewWorkspaceSavedAndOpenedAgainKeepsItsContent()
        {
            // A fresh GUID name keeps this file from clashing with any other file in the temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".assist");
            MainDataProvider provider;
            using (var form = Start(out provider))
            {
                // The trailing asterisk marks the new, unsaved workspace as dirty.
                Assert.Equal("Assist - [New Workspace]*", form.Text);
                // File > Save first has the open Type of Study step write its default study and plate.
                provider.FileName = path;
                // The first menu item is taken as the File menu, so Save runs through the menu's
                // click handler rather than straight through the provider.
                var file = (ToolStripMenuItem)form.Controls.OfType<MenuStrip>().Single().Items[0];
                file.DropDownItems["saveToolStripMenuItem"].PerformClick();
                Assert.False(StateMachine.Instance.WorkspaceIsDirty);

                // Replacing the workspace drops the study, so the values checked after loading can
                // only have come from the file.
                provider.NewWorkspace();
                Assert.Null(provider.CurrentWorkspace.Study);
                provider.LoadWorkspace(path);
                Assert.Equal("Generic study", provider.CurrentWorkspace.Study.Name);
                Assert.Equal("G96", provider.CurrentWorkspace.PlateType.Code);
                Assert.False(StateMachine.Instance.WorkspaceIsDirty);
                // After loading, the title carries the bare file name and no asterisk, because the
                // loaded workspace is clean.
                Assert.Equal("Assist - " + Path.GetFileName(path), form.Text);
            }
            File.Delete(path);
        }

        [Fact]
        public void AfterNewOnlyTheStepsTheStatesAllowAreEnabled()
        {
            MainDataProvider provider;
            using (var form = Start(out provider))
            {
                // Controls.Find with true searches all descendants, and [0] assumes each name
                // exists, throwing otherwise; Where keeps the list order, so the expected array
                // must follow that order.
                var enabled = new[] { "navStart", "navTypeOfStudy", "navPlateLayout", "navExperimentalDesign", "navExperimentalProtocol", "navLabInstructions",
                    "navPlateDataLoading", "navReplicates", "navMassBalance", "navAI", "navResponseCurve", "navResponseSurface" }
                    .Where(n => FindMain(form).Controls.Find(n, true)[0].Enabled).ToArray();
                // A new workspace gets the default study and plate, so the design is next; nothing after it.
                Assert.Equal(new[] { "navStart", "navTypeOfStudy", "navExperimentalDesign" }, enabled);
            }
        }

        [Fact]
        public void FileThatIsNoWorkspaceIsRefusedAndTheWorkspaceStays()
        {
            // The content is well-formed XML that is not a workspace, so the refusal has to come
            // from content checks, not from parsing.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<plate/>");
            // The service itself throws; the provider call below is expected to catch this and
            // show a message instead.
            Assert.Throws<WorkspaceLoadingException>(() => WorkspaceService.LoadWorkspaceFromFile(path));
            MainDataProvider provider;
            using (var form = Start(out provider))
            using (var timer = new Timer { Interval = 200 })
            {
                var before = provider.CurrentWorkspace;
                // Closes the error message that LoadWorkspace shows.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) f.Close(); };
                // The Windows Forms timer ticks on the UI thread through the message loop that the
                // modal box keeps running, so it can close the box and let LoadWorkspace return;
                // without it, the call would block the test.
                timer.Start();
                provider.LoadWorkspace(path);
                // The test requires the same instance, not just equal content: a failed load must
                // leave the current workspace in place.
                Assert.Same(before, provider.CurrentWorkspace);
                Assert.Equal("Assist - [New Workspace]*", form.Text);
            }
            File.Delete(path);
        }
    }
}
