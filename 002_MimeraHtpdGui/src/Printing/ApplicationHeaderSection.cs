using System.IO;
using System.Windows.Forms;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.Gui.Printing {
    /// <summary>
    /// Class that describes the Application Header section.
    /// </summary>
    public class ApplicationHeaderSection : PrintableSection {
        /// <summary>
        /// Each missing value prints as "&lt;undefined&gt;", so the header keeps all its rows even
        /// for a workspace that is unsaved or not fully set up.
        /// </summary>
        public ApplicationHeaderSection(Workspace workspace) {
            // investigate study
            string study = "<undefined>";
            // Only a null Study is guarded, so an empty study name prints blank, while an empty
            // plate type name prints "<undefined>".
            if (workspace.Study != null) {
                study = workspace.Study.Name;
            }

            // investigate platetype
            string plateType = "<undefined>";
            if (workspace.PlateType != null && !string.IsNullOrEmpty(workspace.PlateType.Name)) {
                plateType = workspace.PlateType.Name;
            }

            // filename
            string filename = "<undefined>";
            // Only the file name without folder or extension is shown, so "C:\x\Run1.xyz" prints
            // as "Run1".
            if(!string.IsNullOrEmpty(workspace.FilePath)){
                filename = Path.GetFileNameWithoutExtension(workspace.FilePath);
            }
            
            // createdBy
            string softwareName = Application.ProductName + " " + Application.ProductVersion + " by Mimera";

            // 1) Start with header, information about export and date.
            ApplicationHeaderItem exportHeader = new ApplicationHeaderItem(filename, softwareName);
            // The spacer sits after the framed header so the framed box stays apart from the lab
            // instruction title.
            AddItem(exportHeader);
            AddItem(new SpacerItem(2 * PrintingHelp.SectionSpacing));

            // 2) Lab instruction header with study and platetype
            AddItem(new TextItem("PreDictor Lab Instructions", 1));

            // add table
            TableItem labInstruction = new TableItem(2);
            
            // create study type row
            string studyTypeLabel = "Study type:";
            
            TextItem key = new TextItem(studyTypeLabel);
            key.Bold = true;
            TextItem value = new TextItem(study);
            labInstruction.AddRow(key, value);

            // create plate type row
            string plateTypeLabel = "Plate type:";
            
            key = new TextItem(plateTypeLabel);
            key.Bold = true;
            value = new TextItem(plateType);
            labInstruction.AddRow(key, value);

            // add lab instruction
            AddItem(labInstruction);
        }
    }
}
