/*
 * Holds an immutable pair of display text and value, both set once in the constructor and exposed
 * read-only, with no null checks on either.
 */
namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    public class PhaseSelectionMenuItem
    {
        private readonly string text;
        private readonly string value;

        public PhaseSelectionMenuItem(string text, string value)
        {
            this.text = text;
            this.value = value;
        }

        public string Text
        {
            get
            {
                return text;
            }
        }

        public string Value
        {
            get
            {
                return value;
            }
        }
    }
}
