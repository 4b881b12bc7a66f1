using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// A button used to access help and to start the help viewer
    /// </summary>
    public class HelpButton : Button
    {
        private string helpTopic;
        private IContainer components;

        /// <summary>
        /// Standard constructor. Initializes all components
        /// </summary>
        public HelpButton()
        {
            // This sets a 23x23 size and the image from resources.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the help topic to be displayed when user clicks on this button.
        /// If help topic is empty or null, then this button will to nothing.
        /// </summary>
        public string TopicName
        {
            get
            {
                
                return this.helpTopic;
            }
            set
            {
                this.helpTopic = value;
            }
        }

        /// <summary>
        /// The setter drops the value, so the button only ever shows its image. Reading Text still
        /// uses the inherited getter.
        /// </summary>
        public override string Text { set { /* Easy...Set does nothing! YES, thats the way it should work! */ } }
        
        /// <summary>
        /// Overridden to override standard behaviour.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnClick(EventArgs e)
        {
            // When a topic is set, the viewer is launched instead of raising Click. Click handlers
            // run only while the topic is null or empty.
            if (!String.IsNullOrEmpty(helpTopic))
            {
                Process helpProcess = new Process();
                // The viewer must sit in the application's startup folder. The topic is passed as
                // its command-line arguments.
                helpProcess.StartInfo = new ProcessStartInfo(Application.StartupPath + "\\AssistHelpViewer.exe", helpTopic);
                helpProcess.Start();
            }
            else
            {
                base.OnClick(e);
            }
        }

        /// <summary>
        /// Standard Dispose implementation.
        /// </summary>
        /// <param name="disposing">True if disposing, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Initializes GUI.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpButton));
            this.SuspendLayout();
            // 
            // helpButton
            // 
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Image = ((System.Drawing.Image)(resources.GetObject("$this.Image")));
            this.Size = new System.Drawing.Size(23, 23);
            this.UseVisualStyleBackColor = true;
            this.ResumeLayout(false);

        }

    }

}
