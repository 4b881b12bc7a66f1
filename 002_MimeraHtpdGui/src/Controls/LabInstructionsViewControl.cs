/*
 * Shows the provider's lab instructions document in a print preview. Init subscribes to the
 * provider's DocumentChanged and NumberOfPagesChanged events. The colour box writes the provider's
 * Color, and a new document is picked up through DocumentChanged. The page buttons move the
 * preview's StartPage, and UpdatePages keeps the page label and the arrow buttons in line with it.
 * Printing and export both use the same provider. Export errors from the file system become a
 * message box, and other errors propagate.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Resources;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// Print preview of the lab instructions with page navigation, colour choice, printing and
    /// the export of the plate layout for automation.
    /// </summary>
    public class LabInstructionsViewControl : UserControl
    {
        private LabInstructionsDataProvider dataProvider;
        /// <summary>
        /// Set only while Init copies the provider's Color into the check box, so OnColorChanged
        /// does not write the same value back.
        /// </summary>
        private bool supressEvents;
        private PrintPreviewControl ppcPreview;
        private Label lblNoPrinter;
        private CheckBox chkColor;
        private Label lblPage;
        private Button btnPrevious;
        private Button btnNext;
        private Button btnPrint;
        private Button btnExport;
        private SaveFileDialog sfdExport;

        public LabInstructionsViewControl()
        {
            InitializeComponent();
        }

        public void Init(LabInstructionsDataProvider provider)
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
            dataProvider.DocumentChanged += OnDocumentChanged;
            dataProvider.NumberOfPagesChanged += OnNumberOfPagesChanged;
            supressEvents = true;
            chkColor.Checked = dataProvider.Color;
            supressEvents = false;
            // Without a printer there are no page settings to lay the pages out on, so neither the
            // preview nor printing can run; the export still can.
            if (!dataProvider.Document.PrinterSettings.IsValid)
            {
                ppcPreview.Visible = false;
                btnPrint.Enabled = false;
                chkColor.Enabled = false;
                lblNoPrinter.Visible = true;
            }
            else
            {
                ppcPreview.Document = dataProvider.Document;
            }
            // This runs in both branches. Without a printer the preview is hidden and StartPage
            // stays 0, so the label still shows the page count.
            UpdatePages();
        }

        private void UpdatePages()
        {
            int pages = dataProvider.NumberOfPages;
            // Math.Min keeps the label in range. With StartPage 4 and the count dropping to 3
            // pages, it shows "Page 3 of 3". With no pages it shows "Page 0 of 0".
            lblPage.Text = String.Format("Page {0} of {1}", Math.Min(ppcPreview.StartPage + 1, pages), pages);
            btnPrevious.Enabled = ppcPreview.StartPage > 0;
            // With a single page both arrows are disabled. With StartPage 4 of 3 pages, only
            // Previous stays enabled.
            btnNext.Enabled = ppcPreview.StartPage < pages - 1;
        }

        private void OnNumberOfPagesChanged(object sender, EventArgs e)
        {
            UpdatePages();
        }

        /// <summary>
        /// The provider replaces its document when the colour changes, so the preview is pointed
        /// at the new one.
        /// </summary>
        private void OnDocumentChanged(object sender, EventArgs e)
        {
            ppcPreview.Document = dataProvider.Document;
            // Forces the preview to regenerate its pages from the new document instead of showing
            // cached ones.
            ppcPreview.InvalidatePreview();
            UpdatePages();
        }

        private void OnColorChanged(object sender, EventArgs e)
        {
            if (!supressEvents)
            {
                dataProvider.Color = chkColor.Checked;
            }
        }

        private void OnPreviousClicked(object sender, EventArgs e)
        {
            // Clamped at 0, so Previous never moves before the first page.
            ppcPreview.StartPage = Math.Max(0, ppcPreview.StartPage - 1);
            UpdatePages();
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            // Clamped at the last index. On page index 4 of 5 pages the start page stays 4.
            ppcPreview.StartPage = Math.Min(dataProvider.NumberOfPages - 1, ppcPreview.StartPage + 1);
            UpdatePages();
        }

        private void OnPrintClicked(object sender, EventArgs e)
        {
            using (PrintDialog dialog = new PrintDialog())
            {
                // The dialog edits this document's printer settings, so the print below uses the
                // choices made in it.
                dialog.Document = dataProvider.Document;
                dialog.UseEXDialog = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The preview leaves its own controller on the document; printing needs the standard one.
                    dataProvider.Document.PrintController = new System.Drawing.Printing.StandardPrintController();
                    dataProvider.Document.Print();
                }
            }
        }

        private void OnExportClicked(object sender, EventArgs e)
        {
            if (sfdExport.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                dataProvider.ExportLabInstructions(sfdExport.FileName);
            }
            catch (Exception ex)
            {
                // Only file-system failures are shown to the user. Any other exception is rethrown
                // with its stack intact.
                if (!(ex is IOException || ex is UnauthorizedAccessException))
                {
                    throw;
                }
                // If the file exists after the failure, the read-only message is chosen. Otherwise
                // the general save error is shown.
                MessageBox.Show(File.Exists(sfdExport.FileName) ? GUIResources.strErrorSaveFileReadOnly : GUIResources.strErrorSaveFile, GUIResources.strProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The dialog belongs to the control, so it is disposed even if Init was never
                // called.
                sfdExport.Dispose();
                if (dataProvider != null)
                {
                    // The preview lets go of the document before the provider is disposed.
                    ppcPreview.Document = null;
                    dataProvider.DocumentChanged -= OnDocumentChanged;
                    dataProvider.NumberOfPagesChanged -= OnNumberOfPagesChanged;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// lblNoPrinter and ppcPreview fill the same area, and Init shows only one of them. pnlTop
        /// is added last, so it docks first and takes the top 32 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.ppcPreview = new PrintPreviewControl();
            this.lblNoPrinter = new Label();
            this.chkColor = new CheckBox();
            this.lblPage = new Label();
            this.btnPrevious = new Button();
            this.btnNext = new Button();
            this.btnPrint = new Button();
            this.btnExport = new Button();
            this.sfdExport = new SaveFileDialog();
            Panel pnlTop = new Panel();
            this.SuspendLayout();

            this.btnPrint.Text = "Print...";
            this.btnPrint.Location = new System.Drawing.Point(3, 4);
            this.btnPrint.Size = new System.Drawing.Size(75, 23);
            this.btnPrint.Click += new EventHandler(this.OnPrintClicked);
            this.btnExport.Text = "Export for Automation...";
            this.btnExport.Location = new System.Drawing.Point(84, 4);
            this.btnExport.Size = new System.Drawing.Size(145, 23);
            this.btnExport.Click += new EventHandler(this.OnExportClicked);
            this.chkColor.Text = "Color";
            this.chkColor.Location = new System.Drawing.Point(240, 7);
            this.chkColor.AutoSize = true;
            this.chkColor.CheckedChanged += new EventHandler(this.OnColorChanged);
            this.btnPrevious.Text = "<";
            this.btnPrevious.Location = new System.Drawing.Point(310, 4);
            this.btnPrevious.Size = new System.Drawing.Size(25, 23);
            this.btnPrevious.Click += new EventHandler(this.OnPreviousClicked);
            this.lblPage.Location = new System.Drawing.Point(340, 9);
            this.lblPage.Size = new System.Drawing.Size(90, 15);
            this.lblPage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnNext.Text = ">";
            this.btnNext.Location = new System.Drawing.Point(435, 4);
            this.btnNext.Size = new System.Drawing.Size(25, 23);
            this.btnNext.Click += new EventHandler(this.OnNextClicked);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 32;
            pnlTop.Controls.AddRange(new Control[] { this.btnPrint, this.btnExport, this.chkColor, this.btnPrevious, this.lblPage, this.btnNext });

            this.ppcPreview.Dock = DockStyle.Fill;
            this.ppcPreview.AutoZoom = true;
            this.sfdExport.Title = "Export lab instructions for automation";
            this.sfdExport.Filter = "Text File|*.txt|All Files|*.*";

            this.lblNoPrinter.Text = "No printer is installed. Install a printer to preview and print the lab instructions.";
            this.lblNoPrinter.Dock = DockStyle.Fill;
            this.lblNoPrinter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblNoPrinter.Visible = false;
            this.Controls.Add(this.lblNoPrinter);
            this.Controls.Add(this.ppcPreview);
            this.Controls.Add(pnlTop);
            this.Name = "LabInstructionsViewControl";
            this.Size = new System.Drawing.Size(800, 560);
            this.ResumeLayout(false);
        }
    }
}
