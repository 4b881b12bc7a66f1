namespace Mimera.Htpd.DMC
{
    using System;

    /// <summary>
    /// Thrown when a configuration or template file is not valid.
    /// </summary>
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message) : base(message)
        {
        }

        public InvalidConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
