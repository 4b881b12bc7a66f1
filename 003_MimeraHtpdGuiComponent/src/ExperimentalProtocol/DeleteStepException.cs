using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// The selected step cannot be deleted; the message tells the user why.
    /// </summary>
    [Serializable]
    public class DeleteStepException : Exception
    {
        public DeleteStepException(string message)
            : base(message)
        { }
    }
}
