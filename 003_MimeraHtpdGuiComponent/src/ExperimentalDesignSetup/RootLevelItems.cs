namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// A data structure used to store root level items information.
    /// </summary>
    public struct RootLevelItems
    {
        /// Name
        public string Name;

        /// Index of the root level.
        public int Index;

        /// Indicated wheteher the root leve is invalid.
        public bool IsError;

        /// <summary>
        /// Initializes a new instance of the <see cref="RootLevelItems"/> struct.
        /// </summary>
        /// <param name="name">Name of the root level.</param>
        /// <param name="index">Index of the root level.</param>
        /// <param name="isError">Whether the root level is invalid.</param>
        public RootLevelItems(string name, int index, bool isError)
        {
            // A struct constructor has to assign every field before it returns, so all three are
            // set here. RootLevelItems is a value type: every assignment or array read yields a
            // copy, and setting IsError on that copy leaves the source element unchanged.
            this.Name = name;
            this.Index = index;
            this.IsError = isError;
        }
    }
}
