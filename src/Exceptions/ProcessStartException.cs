/*
 * Exception type with only the standard constructors and no data of its own; being marked
 * Serializable, it keeps its message and inner exception through the protected serialization
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.Ica.Tools.IcaConfiguration.Exceptions
{
    [Serializable]
    public class ProcessStartException : Exception
    {
        #region Constructors and Destructors

        public ProcessStartException() { }

        public ProcessStartException(string message) : base(message) { }

        public ProcessStartException(string message, Exception inner) : base(message, inner) { }

        protected ProcessStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion Constructors and Destructors
    }
}
