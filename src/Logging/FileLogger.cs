/*
 * Writes the logger chain's entries to a file as UTF-16 text, flushing after each line.
 * Begin-function entries raise the indentation by TabSize spaces and end entries lower it first,
 * so nested calls form a tree. Timestamped entries get the local time ahead of the indentation,
 * while WriteLine and the blank lines around exceptions carry no time stamp.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq.Expressions;

using Obrotro.Ica.Tools.IcaConfiguration.Utils;

namespace Obrotro.Ica.Tools.IcaConfiguration.Logging
{
    public sealed class FileLogger : BaseLogger, IDisposable
    {
        #region Constructors and Destructors
        #region Constructors
        public FileLogger(string filename)
        {
            // false overwrites any existing file; the base constructor used here ends the chain at
            // NullLogger.
            _writer = new StreamWriter(filename, false, Encoding.Unicode);
            // Three spaces per level, e.g. a line logged two calls deep is indented six spaces.
            TabSize = 3;
        }
        #endregion Constructors
        #endregion Constructors and Destructors

        #region Fields
        readonly StreamWriter _writer;
        int _padding;
        bool _disposed;
        #endregion Fields

        #region Public Properties
        public int TabSize { get; set; }
        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Passing the message as an argument to "{0}" keeps braces in it from being read as format
        /// items.
        /// </summary>
        protected override void WriteLineCore(string message) { Write(false, "{0}", message); }

        protected override void LogInfoCore(string message) { Write(true, InfoMessageFormat, message); }

        protected override void LogWarningCore(string message) { Write(true, WarningMessageFormat, message); }

        protected override void LogErrorCore(string message) { Write(true, ErrorMessageFormat, message); }

        protected override void LogExceptionCore(string message)
        {
            Write(false, "");
            Write(true, ExceptionMessageFormat, message);
            Write(false, "");
        }

        protected override void LogBeginFunctionCore(string className, string functionName)
        {
            Write(true, BeginFunctionMessageFormat, className, functionName, String.Empty);
            // Indenting after the begin line keeps that line at the caller's level and the body
            // one level in.
            IncTabStop(true);
        }

        protected override void LogBeginFunctionCore(string className, string functionName, string message)
        {
            Write(true, BeginFunctionMessageFormat, className, functionName, message);
            IncTabStop(true);
        }

        protected override void LogBeginFunctionCore(string className, string functionName, params object[] funcParams)
        {
            Write(true, BeginFunctionMessageFormat, className, functionName, DefaultParamFormat(funcParams));
            IncTabStop(true);
        }

        protected override void LogBeginFunctionCore(string className, string functionName,
            params Expression<Func<object>>[] funcParams)
        {
            Write(true, BeginFunctionMessageFormat, className, functionName, DefaultParamFormat(funcParams));
            IncTabStop(true);
        }

        protected override void LogEndFunctionCore(string className, string functionName)
        {
            // Outdenting before writing lines the end entry up with its begin entry.
            IncTabStop(false);
            Write(true, EndFunctionNoReturnMessageFormat, className, functionName);
        }

        protected override void LogEndFunctionCore(string className, string functionName, string message)
        {
            IncTabStop(false);
            Write(true, EndFunctionMessageFormat, className, functionName, message);
        }

        protected override void LogEndFunctionCore(string className, string functionName, object returnValue)
        {
            IncTabStop(false);
            if (returnValue is string)
            {
                // String return values are quoted, e.g. ok is logged as << C.F() => "ok".
                returnValue = "\"" + (string)returnValue + "\"";
            }

            Write(true, EndFunctionMessageFormat, className, functionName, returnValue);
        }

        #endregion Protected Methods

        #region Private Methods
        void Write(bool logTime, string format, params object[] args)
        {
            // Indentation goes inside the message, which is written after the time stamp, so time
            // stamps stay in the first column and only the text after them is indented.
            string message = String.Empty.PadLeft(_padding, ' ') + String.Format(CultureInfo.InvariantCulture, format, args);
            if (_writer.BaseStream.CanWrite)
            {
                if (logTime)
                {
                    // Local time with hundredths of a second.
                    _writer.Write(DateTime.Now.ToString("HH:mm:ss.ff") + " ");
                }

                _writer.WriteLine(message);
                // Flushing each line keeps the file complete up to the last entry if the process
                // ends without disposing.
                _writer.Flush();
            }
        }

        void IncTabStop(bool increment)
        {
            // Clamped at zero so an end entry without a matching begin cannot give a negative
            // width, which PadLeft would reject.
            _padding = Math.Max(0, _padding + ((increment ? 1 : -1) * TabSize));
        }
        #endregion Private Methods

        #region Destructors and Finalizers
        ~FileLogger() { Dispose(false); }
        #endregion Destructors and Finalizers

        #region Public Methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Public Methods

        #region Private Methods
        void Dispose(bool disposing)
        {
            if (_disposed) return;

            // From the finalizer the writer is left alone, since it may already have been
            // finalized itself.
            if (disposing)
            {
                _writer.Flush();
                _writer.Close();
            }

            _disposed = true;
        }
        #endregion Private Methods
    }
}
