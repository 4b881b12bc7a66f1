/*
 * Defines a serializable exception with an optional message and inner exception; every constructor
 * passes its arguments unchanged to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// User Data exists
    /// </summary>
    [Serializable]
    public class DataProviderExistsException : Exception
    {
        /// <summary>
        /// Leaves the message to the base Exception default.
        /// </summary>
        public DataProviderExistsException()
            : base()
        { }

        public DataProviderExistsException(string message)
            : base(message)
        { }

        /// <summary>
        /// Keeps the wrapped exception as InnerException, so callers can still see the underlying
        /// failure.
        /// </summary>
        public DataProviderExistsException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// serialization constructor
        /// </summary>
        protected DataProviderExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
