using System.Text;

namespace Obrotro.Ica.Tools.IcaConfiguration.Exceptions
{
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal class ExceptionStrings
        {
            private static global::System.Resources.ResourceManager _resourceManager;
            private static global::System.Globalization.CultureInfo _culture;
            private ExceptionStrings()
            {
            }
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Resources.ResourceManager ResourceManager
            {
                get
                {
                    if ((_resourceManager == null))
                    {
                        _resourceManager = new global::System.Resources.ResourceManager("Obrotro.Ica.Tools.IcaConfiguration.Exceptions.ExceptionStrings", typeof(ExceptionStrings).Assembly);
                    }
                    return _resourceManager;
                }
            }
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            public static global::System.Globalization.CultureInfo Culture
            {
                get
                {
                    return _culture;
                }
                set
                {
                    _culture = value;
                }
            }

            public static string Format(string format, params object[] args)
            {
                return string.Format(Culture, format, args);
            }

            public static string CannotFindRegistryKey(string regKeyName)
            {
                return Format(Raw.CannotFindRegistryKey, regKeyName);
            }
            public static string IcaNotInstalled
            {
                get
                {
                    return Raw.IcaNotInstalled;
                }
            }
            public static string MsiVersion_FromStringForm
            {
                get
                {
                    return Raw.MsiVersion_FromStringForm;
                }
            }
            public static string MsiVersion_FromStringInvalid
            {
                get
                {
                    return Raw.MsiVersion_FromStringInvalid;
                }
            }
            public static string MsiVersion_FromStringNull
            {
                get
                {
                    return Raw.MsiVersion_FromStringNull;
                }
            }
            public static string MustBeAnAdministrator
            {
                get
                {
                    return Raw.MustBeAnAdministrator;
                }
            }
            public static string ShellUtil_CouldNotStartProcess(string applicationName)
            {
                return Format(Raw.ShellUtil_CouldNotStartProcess, applicationName);
            }
            public static string ShellUtil_ProcessTimedOut(string command)
            {
                return Format(Raw.ShellUtil_ProcessTimedOut, command);
            }
            public static string Win32Exception(string funcName, string args)
            {
                return Format(Raw.Win32Exception, funcName, args);
            }
            public static string Win32ExceptionWithReturn(string funcName, string args, string returnValue)
            {
                return Format(Raw.Win32ExceptionWithReturn, funcName, args, returnValue);
            }

            [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public class Raw
            {
                private Raw()
                {
                }
                public static string CannotFindRegistryKey
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("CannotFindRegistryKey", ExceptionStrings.Culture);
                    }
                }
                public static string IcaNotInstalled
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("IcaNotInstalled", ExceptionStrings.Culture);
                    }
                }
                public static string MsiVersion_FromStringForm
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("MsiVersion_FromStringForm", ExceptionStrings.Culture);
                    }
                }
                public static string MsiVersion_FromStringInvalid
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("MsiVersion_FromStringInvalid", ExceptionStrings.Culture);
                    }
                }
                public static string MsiVersion_FromStringNull
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("MsiVersion_FromStringNull", ExceptionStrings.Culture);
                    }
                }
                public static string MustBeAnAdministrator
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("MustBeAnAdministrator", ExceptionStrings.Culture);
                    }
                }
                public static string ShellUtil_CouldNotStartProcess
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("ShellUtil_CouldNotStartProcess", ExceptionStrings.Culture);
                    }
                }
                public static string ShellUtil_ProcessTimedOut
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("ShellUtil_ProcessTimedOut", ExceptionStrings.Culture);
                    }
                }
                public static string Win32Exception
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("Win32Exception", ExceptionStrings.Culture);
                    }
                }
                public static string Win32ExceptionWithReturn
                {
                    get
                    {
                        return ExceptionStrings.ResourceManager.GetString("Win32ExceptionWithReturn", ExceptionStrings.Culture);
                    }
                }
            }
        }
}
