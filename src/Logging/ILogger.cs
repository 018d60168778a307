using System;
using System.Linq.Expressions;

namespace Obrotro.Ica.Tools.IcaConfiguration.Logging
{
  /// <summary>
  /// This interface represents a function logger: disposing it writes the end entry of the logged function.
  /// </summary>
  public interface IFunctionLogger : IDisposable
  {
  }

  /// <summary>
  /// This interface represents a function logger that carries the return value of the logged function.
  /// </summary>
  public interface IFunctionLogger<T> : IFunctionLogger, IDisposable
  {
    /// <summary>
    /// Set this before the function logger is disposed. The value at dispose time is the one
    /// logged.
    /// </summary>
    T ReturnValue { get; set; }
  }

  /// <summary>
  /// This interface represents a logger interface and provides an abstraction over the various logging behavior like
  ///     - printing output to console screen
  ///     - log errors/information.
  ///     - log function start/end behavior.
  ///     - log standard exceptions, etc. 
  /// </summary>
  public interface ILogger
  {
    #region Public Methods

    void WriteLine();
    void WriteLine(string message);
    void WriteLine(string format, params object[] args);

    void LogInfo(string message);
    void LogInfo(string format, params object[] args);

    void LogWarning(string message);
    void LogWarning(string format, params object[] args);

    void LogError(string message);
    void LogError(string format, params object[] args);

    void LogException(string message);
    void LogException(Exception exception);
    void LogException(string format, params object[] args);

    /// <summary>
    /// Writes the begin entry at call time and returns an object whose Dispose writes the matching
    /// end entry. Meant for a using block.
    /// </summary>
    IFunctionLogger LogFunction(string className, string functionName);
    IFunctionLogger LogFunction(string className, string functionName, string message);
    IFunctionLogger LogFunction(string className, string functionName, params object[] funcParams);
    IFunctionLogger LogFunction(string className, string functionName, params Expression<Func<object>>[] funcParams);

    /// <summary>
    /// Like LogFunction, but the end entry also shows ReturnValue. Strings are written quoted by
    /// the file logger.
    /// </summary>
    IFunctionLogger<T> LogFunction<T>(string className, string functionName);
    IFunctionLogger<T> LogFunction<T>(string className, string functionName, string message);
    IFunctionLogger<T> LogFunction<T>(string className, string functionName, params object[] funcParams);
    IFunctionLogger<T> LogFunction<T>(string className, string functionName, params Expression<Func<object>>[] funcParams);
    #endregion Public Methods
  }

  /// <summary>
  /// This interface represents a ILoggerImplementor interface.  The ILoggerImplementor provides common behavior
  /// caommon to all Loggers e.g. a file logger, console logger.
  /// The ILoggerImplementor provides basic logging capabilities to debug into any method it is included in.
  /// By using this logger the user can perform following tasks easily.
  ///     - Outputs the start of a function to the log.
  ///     - Outputs  parameters in the header output to log file.
  ///     - Provides ability to return back the return value of the method using template pattern.
  ///     - Outputs Exceptions.
  ///     - Outputs INFORMATION.  
  /// </summary>
  public interface ILoggerImplementor : ILogger
  {
    #region Public Methods
    /// <summary>
    /// BaseLogger forwards these calls to the next logger, which is why it requires the next logger
    /// to implement this interface.
    /// </summary>
    void BeginFunction(string className, string functionName);
    void BeginFunction(string className, string functionName, string message);
    void BeginFunction(string className, string functionName, params object[] funcParams);
    void BeginFunction(string className, string functionName, params Expression<Func<object>>[] funcParams);

    /// <summary>
    /// Each BeginFunction should be matched by exactly one EndFunction, or the file logger's
    /// indentation stays shifted for every later line.
    /// </summary>
    void EndFunction(string className, string functionName);
    void EndFunction(string className, string functionName, string message);
    void EndFunction(string className, string functionName, object returnValue);
    #endregion Public Methods
  }
}
