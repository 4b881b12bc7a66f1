using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// A label that shows its text in red while Error is set.
    /// </summary>
    public class ErrorLabel : Label
    {
        private bool error;

        [DefaultValue(false)]
        public bool Error
        {
            get { return error; }
            set
            {
                error = value;
                if (error)
                {
                    ForeColor = Color.Red;
                }
                else
                {
                    ResetForeColor();
                }
            }
        }
    }
}
