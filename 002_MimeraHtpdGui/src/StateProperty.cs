namespace Mimera.Htpd.Gui {
    /// <summary>
    /// The workspace facts that StateMachine tracks; UpdateAllStates sets one State for each.
    /// </summary>
    public enum StateProperty {
        DesignExists,
        DesignIsValid,
        PlateTypeExists,
        TypeOfStudyExists,
        AIEnabled,
        PlateLayoutExists,
        SomeMassDataExists,
        ProtocolIsValid,
        AtLeastTwoUserSelectedFactorsExist,
        SomeMassDataCollectionIsEnabled
    }
}
