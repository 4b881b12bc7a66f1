using System;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    /// <summary>
    /// The blank plate does not match the collection plate or holds empty values.
    /// </summary>
    [Serializable]
    public class InvalidBlankDataException : Exception
    {
        public InvalidBlankDataException()
        { }
    }
}
