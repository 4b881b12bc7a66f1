namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// How a selected NavigationButton shows: filled with colour, or by a dotted box.
    /// </summary>
    public enum SelectMode
    {
        Box,
        Color
    }
}
