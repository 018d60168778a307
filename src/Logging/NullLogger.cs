/*
 * Implements every logger call as doing nothing, to end a logging chain or where no output is
 * wanted; BaseLogger's parameterless constructor uses it. Its LogFunction calls hand back shared
 * function loggers whose Dispose also does nothing, so using blocks written against ILogger work
 * unchanged.
 */
using System;
using System.Linq.Expressions;

namespace Obrotro.Ica.Tools.IcaConfiguration.Logging
{
    public sealed class NullLogger : ILoggerImplementor
    {
        #region Fields

        /// <summary>
        /// One shared instance; the private constructor prevents others, and the object holds no
        /// state.
        /// </summary>
        public static readonly NullLogger Instance = new NullLogger();

        #endregion Fields

        #region Constructors and Destructors
        private NullLogger() { }
        #endregion Constructors and Destructors

        #region Public Methods

        public void WriteLine() { }

        public void WriteLine(string message) { }

        /// <summary>
        /// Format strings and arguments are never formatted here, so a bad format string causes no
        /// error at this end of the chain.
        /// </summary>
        public void WriteLine(string format, params object[] args) { }

        public void LogInfo(string message) { }

        public void LogInfo(string format, params object[] args) { }

        public void LogWarning(string message) { }

        public void LogWarning(string format, params object[] args) { }

        public void LogError(string message) { }

        public void LogError(string format, params object[] args) { }

        public void LogException(string message) { }

        public void LogException(Exception exception) { }

        public void LogException(string format, params object[] args) { }

        public void BeginFunction(string className, string functionName) { }

        public void BeginFunction(string className, string functionName, string message) { }

        public void BeginFunction(string className, string functionName, params object[] funcParams) { }

        /// <summary>
        /// Expressions are neither compiled nor invoked, so their side effects do not run here.
        /// </summary>
        public void BeginFunction(string className, string functionName, params Expression<Func<object>>[] funcParams) { }

        public void EndFunction(string className, string functionName) { }

        public void EndFunction(string className, string functionName, string message) { }

        public void EndFunction(string className, string functionName, object returnValue) { }

        public IFunctionLogger LogFunction(string className, string functionName)
        {
            // Returns the shared instance instead of allocating, since disposing it has no effect.
            return NullFunctionLogger.Instance;
        }
        public IFunctionLogger LogFunction(string className, string functionName, string message)
        {
            return NullFunctionLogger.Instance;
        }
        public IFunctionLogger LogFunction(string className, string functionName, params object[] funcParams)
        {
            return NullFunctionLogger.Instance;
        }
        public IFunctionLogger LogFunction(string className, string functionName, params Expression<Func<object>>[] funcParams)
        {
            return NullFunctionLogger.Instance;
        }

        public IFunctionLogger<T> LogFunction<T>(string className, string functionName)
        {
            // A static field of a generic class exists once per type argument, so each T has its
            // own shared instance.
            return NullFunctionLogger<T>.Instance;
        }
        public IFunctionLogger<T> LogFunction<T>(string className, string functionName, string message)
        {
            return NullFunctionLogger<T>.Instance;
        }
        public IFunctionLogger<T> LogFunction<T>(string className, string functionName, params object[] funcParams)
        {
            return NullFunctionLogger<T>.Instance;
        }
        public IFunctionLogger<T> LogFunction<T>(string className, string functionName, params Expression<Func<object>>[] funcParams)
        {
            return NullFunctionLogger<T>.Instance;
        }

        /// <summary>
        /// Close is not part of ILoggerImplementor and does nothing.
        /// </summary>
        public void Close(){}

        #endregion Public Methods

        #region Nested Classes

        class NullFunctionLogger : IFunctionLogger
        {
            #region Fields
            public static readonly NullFunctionLogger Instance = new NullFunctionLogger();
            #endregion Fields
            #region Public Methods
            /// <summary>
            /// Disposing writes nothing, however many times it is called.
            /// </summary>
            public void Dispose() { }
            #endregion Public Methods
        }

        /// <summary>
        /// Because the instance is shared, ReturnValue set by one caller is visible to, and
        /// overwritten by, any other caller using the same T; nothing here reads it.
        /// </summary>
        class NullFunctionLogger<T> : IFunctionLogger<T>
        {
            #region Fields
            public static readonly NullFunctionLogger<T> Instance = new NullFunctionLogger<T>();
            #endregion Fields
            #region Public Properties
            public T ReturnValue { get;set;}
            #endregion Public Properties
            #region Public Methods
            public void Dispose() { }
            #endregion Public Methods
        }
        #endregion Nested Classes
    }
}
