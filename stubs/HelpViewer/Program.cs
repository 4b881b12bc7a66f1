// Stand-in for the outside help viewer that HelpButton starts; not the real thing. It only shows the topic it was given.
using System;
using System.Windows.Forms;

namespace AssistHelpViewer
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "Help", Width = 400, Height = 200 };
            form.Controls.Add(new Label { Dock = DockStyle.Fill, Text = "Help topic: " + string.Join(" ", args) });
            Application.Run(form);
        }
    }
}
