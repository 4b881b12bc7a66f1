/*
 * Collects the protocol's step buttons as immutable items, in the order they are added. Each item
 * carries its text, an error flag and style flags that can combine dark colouring with an arrow
 * after the step.
 */
using System.Collections.Generic;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// One step button of the protocol's step list.
    /// </summary>
    public class CompositionItem
    {
        public CompositionItem(string text, CompositionItemStyles style, bool isError)
        {
            Text = text;
            Style = style;
            IsError = isError;
        }

        public string Text { get; }

        public CompositionItemStyles Style { get; }

        public bool IsError { get; }
    }

    /// <summary>
    /// The step buttons of the protocol in the order they are added.
    /// </summary>
    public class CompositionSetup
    {
        private readonly List<CompositionItem> items = new List<CompositionItem>();

        public CompositionItem[] Items
        {
            // Returns a new array on each call, so callers cannot change the stored list through
            // it.
            get { return items.ToArray(); }
        }

        public void AddButton(string text, bool arrowAfter, bool isError)
        {
            // A style of 0 means no flags: a normal-coloured button with no arrow after it.
            items.Add(new CompositionItem(text, arrowAfter ? CompositionItemStyles.Arrow : 0, isError));
        }

        public void AddDarkButton(string text, bool arrowAfter, bool isError)
        {
            CompositionItemStyles style = CompositionItemStyles.DarkColor;
            if (arrowAfter)
            {
                // The flags are or-ed, so a dark button can also have an arrow.
                style |= CompositionItemStyles.Arrow;
            }

            items.Add(new CompositionItem(text, style, isError));
        }
    }
}
