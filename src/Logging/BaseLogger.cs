/*
 * Implements logging as a chain: every public call first runs this logger's own abstract Core
 * hook, which a subclass fills in to produce output, then forwards the same call to the next
 * ILoggerImplementor, with NullLogger ending the chain by default. Format-and-arguments overloads
 * format once with the invariant culture and pass the finished text along. LogFunction writes a
 * begin entry at once and returns a FunctionLogger whose disposal writes the matching end entry
 * through this same logger, so a using block brackets a method. The message format strings are
 * public, get defaults in the constructor, and are read by subclasses.
 */
using System;
using System.Text;
using System.Linq.Expressions;
using System.Globalization;

namespace Obrotro.Ica.Tools.IcaConfiguration.Logging
{
  /// <summary>
  /// This class represents an abstract logger class that provides implementation of the ILoggerImplementor interface.   
  /// The logger provides the implementation by leveraging the template pattern.  
  /// </summary>
  public abstract class BaseLogger : ILoggerImplementor
  {
    #region Protected Fields

    /// <summary>
    /// Receives every call after this logger's own hook; never null, because the constructor throws
    /// before assigning anything that is not an implementor.
    /// </summary>
    readonly ILoggerImplementor _nextLogger;

    #endregion Protected Fields

    #region Constructors and Destructors

    /// <summary>
    /// Without an explicit next logger the chain ends at the shared NullLogger, so forwarding is
    /// always a valid call.
    /// </summary>
    protected BaseLogger() : this(NullLogger.Instance) { }

    /// <summary>
    /// Creates a new instance of the BaseLogger class with the given next logger.
    /// </summary>
    /// <param name="nextLogger">Specifies the next logger to use.</param>
    protected BaseLogger(ILogger nextLogger)
    {
      // The parameter is typed ILogger, but forwarding needs BeginFunction and EndFunction, so
      // anything that is not an ILoggerImplementor, null included, is rejected with
      // ArgumentException.
      var next = nextLogger as ILoggerImplementor;
      if (null == next)
      {
        throw new ArgumentException("Must derived from ILoggerImplementor", "nextLogger");
      }

      _nextLogger = next;

      InfoMessageFormat = "Info: {0}";
      WarningMessageFormat = "Warning: {0}";
      ErrorMessageFormat = "Error: {0}";
      ExceptionMessageFormat = "Exception: {0}";
      BeginFunctionMessageFormat = ">> {0}.{1}({2})";
      EndFunctionNoReturnMessageFormat = "<< {0}.{1}()";
      // Built once from the no-return format, giving "<< {0}.{1}() => {2}"; changing
      // EndFunctionNoReturnMessageFormat later does not update it.
      EndFunctionMessageFormat = EndFunctionNoReturnMessageFormat + " => {2}";
    }

    #endregion Constructors and Destructors

    #region Public Properties

    public string InfoMessageFormat { get; set; }
    public string WarningMessageFormat { get; set; }
    public string ErrorMessageFormat { get; set; }
    public string ExceptionMessageFormat { get; set; }
    public string BeginFunctionMessageFormat { get; set; }

    public string EndFunctionNoReturnMessageFormat { get; set; }
    public string EndFunctionMessageFormat { get; set; }

    #endregion Public Properties

    #region Public Methods

    public void WriteLine() { WriteLine(string.Empty); }
    public void WriteLine(string message)
    {
      // Own output comes first, then the next logger, so entries appear in chain order.
      WriteLineCore(message);
      _nextLogger.WriteLine(message);
    }

    public void WriteLine(string format, params object[] args)
    {
      // The string overload receives the finished text, so later loggers in the chain get it
      // already formatted rather than reformatting the arguments.
      WriteLine(Format(format, args));
    }

    public void LogInfo(string message)
    {
      LogInfoCore(message);
      _nextLogger.LogInfo(message);
    }

    public void LogInfo(string format, params object[] args)
    {
      LogInfo(Format(format, args));
    }

    public void LogWarning(string message)
    {
      LogWarningCore(message);
      _nextLogger.LogWarning(message);
    }

    public void LogWarning(string format, params object[] args)
    {
      LogWarning(Format(format, args));
    }

    public void LogError(string message)
    {
      LogErrorCore(message);
      _nextLogger.LogError(message);
    }

    public void LogError(string format, params object[] args)
    {
      LogError(Format(format, args));
    }

    public void LogException(string message)
    {
      LogExceptionCore(message);
      _nextLogger.LogException(message);
    }

    /// <summary>
    /// Only the exception's Message is logged, without stack trace or inner exceptions; the
    /// argument must not be null.
    /// </summary>
    public void LogException(Exception exception) { LogException(exception.Message); }

    public void LogException(string format, params object[] args)
    {
      LogException(Format(format, args));
    }

    public void BeginFunction(string className, string functionName)
    {
      LogBeginFunctionCore(className, functionName);
      _nextLogger.BeginFunction(className, functionName);
    }

    public void BeginFunction(string className, string functionName, string message)
    {
      LogBeginFunctionCore(className, functionName, message);
      _nextLogger.BeginFunction(className, functionName, message);
    }

    public void BeginFunction(string className, string functionName, params object[] funcParams)
    {
      // The parameters are joined into one string for this logger's hook, which binds to the
      // string-message Core overload, while the raw array is forwarded so each next logger formats
      // it itself.
      LogBeginFunctionCore(className, functionName, DefaultParamFormat(funcParams));
      _nextLogger.BeginFunction(className, functionName, funcParams);
    }

    public void BeginFunction(string className, string functionName, params Expression<Func<object>>[] funcParams)
    {
      // Each expression is compiled and run here, and the raw expressions are forwarded, so every
      // BaseLogger in the chain evaluates them again; NullLogger does not.
      LogBeginFunctionCore(className, functionName, DefaultParamFormat(funcParams));
      _nextLogger.BeginFunction(className, functionName, funcParams);
    }

    public void EndFunction(string className, string functionName)
    {
      LogEndFunctionCore(className, functionName);
      _nextLogger.EndFunction(className, functionName);
    }

    public void EndFunction(string className, string functionName, string message)
    {
      LogEndFunctionCore(className, functionName, message);
      _nextLogger.EndFunction(className, functionName, message);
    }

    /// <summary>
    /// A string-typed argument binds to the overload above; values typed object or a generic T, as
    /// from FunctionLogger&lt;T&gt;, arrive here.
    /// </summary>
    public void EndFunction(string className, string functionName, object returnValue)
    {
      LogEndFunctionCore(className, functionName, returnValue);
      _nextLogger.EndFunction(className, functionName, returnValue);
    }

    public IFunctionLogger LogFunction(string className, string functionName)
    {
      // The begin entry is written immediately; the end entry waits until the returned object is
      // disposed, and goes through this logger so the whole chain sees it.
      BeginFunction(className, functionName);
      return new FunctionLogger(this, className, functionName);
    }

    public IFunctionLogger LogFunction(string className, string functionName, string message)
    {
      BeginFunction(className, functionName, message);
      return new FunctionLogger(this, className, functionName);
    }

    public IFunctionLogger LogFunction(string className, string functionName, params object[] funcParams)
    {
      BeginFunction(className, functionName, funcParams);
      return new FunctionLogger(this, className, functionName);
    }

    public IFunctionLogger LogFunction(string className, string functionName,
        params Expression<Func<object>>[] funcParams)
    {
      BeginFunction(className, functionName, funcParams);
      return new FunctionLogger(this, className, functionName);
    }

    public IFunctionLogger<T> LogFunction<T>(string className, string functionName)
    {
      BeginFunction(className, functionName);
      // The returned logger reports ReturnValue when disposed; if the caller never sets it,
      // default(T) is logged, e.g. 0 for int or null for a reference type.
      return new FunctionLogger<T>(this, className, functionName);
    }

    public IFunctionLogger<T> LogFunction<T>(string className, string functionName, string message)
    {
      BeginFunction(className, functionName, message);
      return new FunctionLogger<T>(this, className, functionName);
    }

    public IFunctionLogger<T> LogFunction<T>(string className, string functionName, params object[] funcParams)
    {
      BeginFunction(className, functionName, funcParams);
      return new FunctionLogger<T>(this, className, functionName);
    }

    public IFunctionLogger<T> LogFunction<T>(string className, string functionName,
        params Expression<Func<object>>[] funcParams)
    {
      BeginFunction(className, functionName, funcParams);
      return new FunctionLogger<T>(this, className, functionName);
    }
    #endregion Public Methods

    #region Protected Methods
    protected virtual string Format(string format, params object[] args)
    {
      // Invariant culture keeps numbers and dates in the same form whatever the machine's locale,
      // e.g. 1.5 never becomes 1,5.
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }

    /// <summary>
    /// Joins the values with ", " using each one's ToString; a null element appends nothing, so {
    /// 1, "a", null } gives "1, a, " and an empty array gives an empty string.
    /// </summary>
    protected virtual string DefaultParamFormat(object[] funcParams)
    {
      var builder = new StringBuilder();
      for (int i = 0; i < funcParams.Length; i++)
      {
        if (i != 0)
        {
          builder.Append(", ");
        }

        builder.Append(funcParams[i]);
      }

      return builder.ToString();
    }

    /// <summary>
    /// Writes each entry as the name TypeInspection.NameOf returns for the expression, then ": ",
    /// then the value; unlike the object overload, null prints as the word null and strings are
    /// wrapped in double quotes, so a string x appears as "x" and an int 3 as 3.
    /// </summary>
    protected virtual string DefaultParamFormat(Expression<Func<object>>[] funcParams)
    {
      var builder = new StringBuilder();
      for (int i = 0; i < funcParams.Length; i++)
      {
        // Compiling and invoking runs the expression now, at logging time, so each parameter costs
        // a compilation on every call and any side effect in the expression happens here.
        var value = funcParams[i].Compile().Invoke();

        string formattedValue;
        if (value == null)
        {
          formattedValue = "null";
        }
        else if (value is string)
        {
          formattedValue = "\"" + (string)value + "\"";
        }
        else
        {
          formattedValue = value.ToString();
        }

        if (i != 0)
        {
          builder.Append(", ");
        }

        builder.Append(TypeInspection.NameOf(funcParams[i]));
        builder.Append(": ");
        builder.Append(formattedValue);
      }

      return builder.ToString();
    }

    protected abstract void WriteLineCore(string message);
    protected abstract void LogInfoCore(string message);
    protected abstract void LogWarningCore(string message);
    protected abstract void LogErrorCore(string message);
    protected abstract void LogExceptionCore(string message);
    protected abstract void LogBeginFunctionCore(string className, string functionName);
    protected abstract void LogBeginFunctionCore(string className, string functionName, string message);
    protected abstract void LogBeginFunctionCore(string className, string functionName, params object[] funcParams);
    protected abstract void LogBeginFunctionCore(string className, string functionName,
        params Expression<Func<object>>[] funcParams);
    protected abstract void LogEndFunctionCore(string className, string functionName);
    protected abstract void LogEndFunctionCore(string className, string functionName, string message);
    protected abstract void LogEndFunctionCore(string className, string functionName, object returnValue);
    #endregion Protected Methods

    #region Nested Classes
    protected class FunctionLogger : IFunctionLogger
    {
      #region Properties
      protected ILoggerImplementor Logger { get; private set; }
      protected string ClassName { get; private set; }
      protected string FunctionName { get; private set; }
      #endregion
      #region Constructors and Destructors

      public FunctionLogger(ILoggerImplementor logger, string className, string functionName)
      {
        Logger = logger;
        ClassName = className;
        FunctionName = functionName;
      }

      #endregion Constructors and Destructors
      #region Fields
      bool _disposed;
      #endregion Fields
      #region Destructors and Finalizers
      /// <summary>
      /// The finalizer passes false, so an undisposed FunctionLogger never writes its end entry
      /// from the finalizer thread.
      /// </summary>
      ~FunctionLogger() { Disposing(false); }

      #endregion Destructors and Finalizers

      #region Public Methods
      public void Dispose()
      {
        Disposing(true);
        GC.SuppressFinalize(this);
      }

      /// <summary>
      /// The flag makes Dispose idempotent: a second call writes no second end entry.
      /// </summary>
      protected void Disposing(bool disposing)
      {
        if (!_disposed)
        {
          Dispose(disposing);
          _disposed = true;
        }
      }
      #endregion Public Methods

      #region Protected Methods
      protected virtual void Dispose(bool disposing)
      {
        if (disposing)
        {
          // Logger is the BaseLogger that created this object, so the end entry runs its hook and
          // then the rest of the chain.
          Logger.EndFunction(ClassName, FunctionName);
        }
      }
      #endregion Protected Methods
    }

    protected sealed class FunctionLogger<T> : FunctionLogger, IFunctionLogger<T>
    {
      #region Constructors and Destructors

      public FunctionLogger(ILoggerImplementor logger, string className, string functionName)
         : base(logger, className, functionName)
      {
      }

      #endregion Constructors and Destructors

      #region Destructors and Finalizers
      ~FunctionLogger() { Disposing(false); }

      #endregion Destructors and Finalizers

      #region Public Properties

      public T ReturnValue { get; set; }

      #endregion Public Properties

      #region Protected Methods

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          // ReturnValue is typed T, so this binds to the object overload even when T is string,
          // and the return value is always part of the end entry.
          Logger.EndFunction(ClassName, FunctionName, ReturnValue);
        }
      }

      #endregion Protected Methods
    }
    #endregion
  }
}
