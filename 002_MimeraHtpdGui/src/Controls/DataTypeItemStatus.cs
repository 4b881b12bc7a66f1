namespace Mimera.Htpd.Gui.Controls {
    /// <summary>
    /// Disabled: the step does not collect the data type; Valid or NotValid: its loaded data.
    /// </summary>
    public enum DataTypeItemStatus {
        Disabled,
        Valid,
        NotValid
    }
}
