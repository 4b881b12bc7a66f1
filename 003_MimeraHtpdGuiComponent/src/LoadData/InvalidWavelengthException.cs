using System;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    /// <summary>
    /// The plate file holds no reading at the wavelength of the data type.
    /// </summary>
    [Serializable]
    public class InvalidWavelengthException : Exception
    {
        public InvalidWavelengthException()
        { }
    }
}
