using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Repeat and Highlight setting for each step
    /// </summary>
    [Flags]
    public enum CompositionItemStyles
    {
        /// Highlighting enum constant for Dark color highlighting
        DarkColor = 1,

        /// Highlighting enum constant for showing Arrow after the step
        Arrow = 2,
    }

    /// <summary>
    /// To suppport highlight and select in the control any mode
    /// </summary>
    public enum SelectMode
    {
        /// Select Mode
        Outline = 0,

        /// Highlight Mode
        Color = 1
    }
}
