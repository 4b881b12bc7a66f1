/*
 * Builds a printable lab-instructions document from the workspace, made of header, experimental
 * design, plate layout and protocol sections in that order. Switching colour rebuilds the
 * document, keeps its printer settings and raises DocumentChanged. Page-count changes from the
 * current document are passed on through NumberOfPagesChanged, and the plate layout can be
 * exported for automation.
 */
namespace Mimera.Htpd.Gui.DataProviders
{
    using System;
    using System.Drawing.Printing;
    using C = Mimera.Htpd.MLC;
    using D = Mimera.Htpd.PDC.FileService;
    using U = Mimera.Htpd.Gui.Printing;

    public class LabInstructionsDataProvider : BaseDataProvider
    {
        private U.SectionRenderingPrintDocument document;
        private bool useColor;

        public LabInstructionsDataProvider(C.Workspace workspace)
        {
            this.Workspace = workspace;
            // Must be set before UpdatePrintDocument, which passes it to the new document.
            this.useColor = true;
            this.UpdatePrintDocument();
        }

        public PrintDocument Document
        {
            get { return this.document; }
        }

        public int NumberOfPages
        {
            get { return this.document.NumberOfPages; }
        }

        public bool Color
        {
            get { return this.useColor; }
            set { this.SetUseColor(value); }
        }

        public event EventHandler NumberOfPagesChanged;

        public event EventHandler DocumentChanged;

        public void ExportLabInstructions(string filePath)
        {
            D.ExportPlateLayoutForAutomation(this.Workspace, filePath);
        }

        private void OnNumberOfPagesChanged(object sender, EventArgs e)
        {
            this.PerformNumberOfPagesChanged();
        }

        /// <summary>
        /// The old document is unhooked and disposed first so it no longer raises page-count events
        /// or holds resources after being replaced.
        /// </summary>
        private void UpdatePrintDocument()
        {
            if (this.document != null)
            {
                this.document.NumberOfPagesChanged -= this.OnNumberOfPagesChanged;
                this.document.Dispose();
            }

            this.document = new U.SectionRenderingPrintDocument(this.useColor);
            this.document.Add(new U.ApplicationHeaderSection(this.Workspace));
            this.document.Add(new U.ExperimentalDesignSection(this.Workspace));
            this.document.Add(new U.PlateLayoutSection(this.Workspace));
            this.document.Add(new U.ExperimentalProtocolSection(this.Workspace));
            this.document.NumberOfPagesChanged += this.OnNumberOfPagesChanged;
        }

        #region IDisposable Members

        /// <summary>
        /// Unhooks and disposes the owned print document and drops subscribers; later calls return
        /// early on the disposed flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.DocumentChanged = null;
                this.NumberOfPagesChanged = null;
                if (this.document != null)
                {
                    this.document.NumberOfPagesChanged -= this.OnNumberOfPagesChanged;
                    this.document.Dispose();
                    this.document = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Colour is fixed when a document is constructed, so a change means building a new one;
        /// the printer settings are taken from the old document and reapplied so the chosen printer
        /// survives the rebuild.
        /// </summary>
        private void SetUseColor(bool value)
        {
            this.useColor = value;
            var copy = this.document.PrinterSettings;
            this.UpdatePrintDocument();
            this.document.PrinterSettings = copy;
            this.PerformDocumentChanged();
        }

        private void PerformNumberOfPagesChanged()
        {
            if (this.NumberOfPagesChanged != null)
            {
                this.NumberOfPagesChanged(this, EventArgs.Empty);
            }
        }

        private void PerformDocumentChanged()
        {
            if (this.DocumentChanged != null)
            {
                this.DocumentChanged(this, EventArgs.Empty);
            }
        }
    }
}
