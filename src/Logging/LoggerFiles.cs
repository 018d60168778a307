/*
 * Holds process-wide log file settings, a log file name, a SymLinkLogFilename value and whether a
 * log file was specified, in one shared instance. The properties only store values and do no
 * checks; the defaults are empty strings and false.
 */
using System;
using System.Linq.Expressions;

namespace Obrotro.Ica.Tools.IcaConfiguration.Logging
{
    public class LoggerFiles
    {
        #region Fields
        string m_SymLinkLogFilename;
        string m_LogFilename;
        bool m_LogFileSpecified;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        LoggerFiles()
        {
            m_LogFilename = String.Empty;
            m_SymLinkLogFilename = String.Empty;
            m_LogFileSpecified = false;
        }
        #endregion

        #region Instance Property
        public static LoggerFiles Instance
        {
            get
            {
                return Nested.m_Instance;
            }
        }
        #endregion

        #region Instance Methods

        public string LogFilename
        {
            get { return m_LogFilename; }
            set { m_LogFilename = value; }
        }

        public bool LogFileSpecified
        {
            get { return m_LogFileSpecified; }
            set { m_LogFileSpecified = value; }
        }

        public string SymLinkLogFilename
        {
            get { return m_SymLinkLogFilename; }
            set { m_SymLinkLogFilename = value; }
        }
        #endregion
        #region Nested Classes

        class Nested
        {
            /// <summary>
            /// Created once by the runtime's type initialization of Nested, which is thread-safe.
            /// </summary>
            static internal readonly LoggerFiles m_Instance = new LoggerFiles();
        }
        #endregion
    }
}
