/*
 * Declares the configuration error codes and a sealed exception that carries one in its Error
 * property next to the usual message and inner exception. The constructors chain down to the
 * three-argument one, which alone sets Error.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.Ica.Tools.IcaConfiguration.Exceptions
{
	public enum IcaConfigurationErrorCode
	{
	  /// <summary>
	  /// None is 0, the default value, so an exception built without a code reports None.
	  /// </summary>
	  None = 0,
	  MustBeAnAdmin,
	  ServiceFailedToStart,
	  ServiceFailedToStop,
	  ServiceTimedOut,
	  CannotOpenFirewall,
	  IcaNotInstalled
	}

  public sealed class IcaConfigurationException : Exception
  {
    #region Constructors and Destructors
    #region Constructors
    public IcaConfigurationException() { }

    public IcaConfigurationException(IcaConfigurationErrorCode errorCode) : this(errorCode, String.Empty)
    {
    }

    public IcaConfigurationException(IcaConfigurationErrorCode errorCode, string message) : this(errorCode, message, null)
    {
    }

    public IcaConfigurationException(IcaConfigurationErrorCode errorCode, string message, Exception inner) : base(message, inner)
    {
      Error = errorCode;
    }

    IcaConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    #endregion Constructors
    #endregion Constructors and Destructors

    #region Public Properties
    public IcaConfigurationErrorCode Error { get; private set; }
    #endregion Public Properties
  }
}
