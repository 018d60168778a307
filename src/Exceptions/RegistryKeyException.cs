/*
 * Exception that records which registry subkey was involved; the one-argument constructor builds
 * its message from the ExceptionStrings resource, formatted with the subkey name under
 * ExceptionStrings.Culture.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceProcess;

namespace Obrotro.Ica.Tools.IcaConfiguration.Exceptions
{
    [Serializable]
    public sealed class RegistryKeyException : Exception
    {
        public RegistryKeyException() { }

        public RegistryKeyException(string regSubKey)
            : this(regSubKey, ExceptionStrings.CannotFindRegistryKey(regSubKey))
        {
        }

        public RegistryKeyException(string regSubKey, string message)
            : this(regSubKey, message, null)
        {
        }

        public RegistryKeyException(string regSubKey, string message, Exception inner)
            : base(message, inner)
        {
            RegSubKey = regSubKey;
        }

        RegistryKeyException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Null when the parameterless or serialization constructor is used, since only the chained
        /// constructors set it.
        /// </summary>
        public string RegSubKey { get; private set; }
    }
}
