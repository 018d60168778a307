/*
 * Runs the tool from the command line: it parses /mode, /logfile and boolean switches, sets up the
 * log and the container, builds a MainDataModel, applies the switches and runs Commit, with
 * pending reboots hidden around it. Main wraps all of this in a single-instance check, and Ctrl+C
 * only asks the running commit to cancel. Each new CurrentAction of the model is echoed to the
 * console. Parsing errors return the usage code before any log is set up; any exception after that
 * is logged and becomes the failure code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Unity;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    /// <summary>
    /// The command-line start that the installer runs:
    /// IcaConfiguration.exe /mode:&lt;ExecutionMode&gt; [/logfile:&lt;path&gt;] [/&lt;Switch&gt;[:true|false]]...
    /// Exit codes: 0 the commit succeeded, 1 it failed or was cancelled, 2 the command line is wrong.
    /// </summary>
    public static class Program
    {
        private const string ClassName = "Program";
        private const int ExitSucceeded = 0;
        private const int ExitFailed = 1;
        private const int ExitUsage = 2;

        private const string Usage =
            "Usage: IcaConfiguration.exe /mode:<mode> [/logfile:<path>] [/<switch>[:true|false]]...\n" +
            "  modes:    Configure, Reconfigure, DumpConfiguration, Upgrade, CleanUp, PreCleanUp, ConfigureUpsServer\n" +
            "  switches: EnableFirewallPorts, EnableUDPPorts, EnableRealTimeTransport, EnableSSLPort, EnableDTLSPort,\n" +
            "            EnableSsPort, EnableUpsServerPort, AddUsersGroupToRemoteDesktopUserGroup,\n" +
            "            AddAuthenticatedUsersToRemoteDesktopUserGroup (a bare /switch means true)";

        /// <summary>
        /// The inputs that the actions read, set after the model's constructor has set the defaults.
        /// </summary>
        private static readonly Dictionary<string, Action<MainDataModel, bool>> Switches = new Dictionary<string, Action<MainDataModel, bool>>(StringComparer.OrdinalIgnoreCase)
        {
            { "EnableFirewallPorts", (model, value) => model.ConfigurationData.EnableFirewallPorts = value },
            { "EnableUDPPorts", (model, value) => model.ConfigurationData.EnableUDPPorts = value },
            { "EnableRealTimeTransport", (model, value) => model.ConfigurationData.EnableRealTimeTransport = value },
            { "EnableSSLPort", (model, value) => model.ConfigurationData.EnableSSLPort = value },
            { "EnableDTLSPort", (model, value) => model.ConfigurationData.EnableDTLSPort = value },
            { "EnableSsPort", (model, value) => model.ConfigurationData.EnableSsPort = value },
            { "EnableUpsServerPort", (model, value) => model.ConfigurationData.EnableUpsServerPort = value },
            { "AddUsersGroupToRemoteDesktopUserGroup", (model, value) => model.AddUsersGroupToRemoteDesktopUserGroup = value },
            { "AddAuthenticatedUsersToRemoteDesktopUserGroup", (model, value) => model.AddAuthenticatedUsersToRemoteDesktopUserGroup = value },
        };

        /// <summary>
        /// A second instance returns before the try, so only the instance that passed the check
        /// calls ReleaseInstance, and it does so after the container has been disposed.
        /// </summary>
        public static int Main(string[] args)
        {
            if (!SingleApplicationInstance.IsFirstInstance())
            {
                Console.Error.WriteLine("Another instance of the configuration tool is already running.");
                return ExitFailed;
            }
            try
            {
                using (var container = new UnityContainer())
                {
                    return Run(args, container);
                }
            }
            finally
            {
                SingleApplicationInstance.ReleaseInstance();
            }
        }

        /// <summary>
        /// Parses the command line and runs the mode's commit with the components of the given
        /// container; the log is closed when the container is disposed.
        /// </summary>
        public static int Run(string[] args, IUnityContainer container)
        {
            // Parsing only collects values, and application is deferred until the model exists; a
            // later /mode or /logfile overwrites an earlier one, and switches are applied in
            // command-line order.
            ExecutionMode? mode = null;
            string logFile = null;
            var switches = new List<Action<MainDataModel>>();
            foreach (var arg in args)
            {
                // Any argument that does not start with '/' stops parsing and returns code 2.
                if (!arg.StartsWith("/"))
                {
                    return PrintUsage(arg);
                }
                // Splits at the first colon, so /logfile:C:\x keeps "C:\x" as the value.
                // /EnableSSLPort:false gives the name EnableSSLPort and the value "false", and a
                // bare /EnableSSLPort gives a null value.
                var colon = arg.IndexOf(':');
                var name = colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1);
                var value = colon < 0 ? null : arg.Substring(colon + 1);
                Action<MainDataModel, bool> setSwitch;
                // Starts true so a bare switch means true; bool.TryParse overwrites it only when a
                // value is present, and a value other than true or false in any case falls through
                // to the usage branch.
                bool on = true;
                if (name.Equals("mode", StringComparison.OrdinalIgnoreCase))
                {
                    // Matched against the enum's names ignoring case, so a number such as /mode:1,
                    // which Enum.Parse alone would accept, is rejected; a /mode with no colon
                    // gives a null value and no match.
                    var modeName = Enum.GetNames(typeof(ExecutionMode)).FirstOrDefault(n => n.Equals(value, StringComparison.OrdinalIgnoreCase));
                    if (modeName == null)
                    {
                        return PrintUsage(arg);
                    }
                    mode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), modeName);
                }
                else if (name.Equals("logfile", StringComparison.OrdinalIgnoreCase) && value != null)
                {
                    // A bare /logfile has no value and falls through to the usage branch;
                    // /logfile: with nothing after it keeps an empty string.
                    logFile = value;
                }
                else if (Switches.TryGetValue(name, out setSwitch) && (value == null || bool.TryParse(value, out on)))
                {
                    // setSwitch and on are declared inside the loop body, so each closure keeps
                    // its own switch and value.
                    switches.Add(m => setSwitch(m, on));
                }
                else
                {
                    return PrintUsage(arg);
                }
            }
            if (mode == null)
            {
                return PrintUsage("no /mode");
            }

            // The log always goes to the temp folder under the executable's name, for example
            // IcaConfiguration.log.
            LoggerFiles.Instance.LogFilename = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(typeof(Program).Assembly.Location) + ".log");
            // An empty /logfile: means no link, as MainDataModel.CreateSymbolicLinksToLogs checks.
            LoggerFiles.Instance.SymLinkLogFilename = logFile ?? String.Empty;
            // True even for an empty /logfile: value.
            LoggerFiles.Instance.LogFileSpecified = logFile != null;

            var logger = new FileLogger(LoggerFiles.Instance.LogFilename);
            // Registered in the container so components resolved from it share this file logger.
            container.RegisterInstance<ILogger>(logger);
            container.RegisterCoreComponents();
            // Declared before the handler so the lambda sees the model once it is built; a Ctrl+C
            // before then is swallowed and does nothing more.
            MainDataModel model = null;
            ConsoleCancelEventHandler cancel = (sender, e) =>
            {
                // The process is kept alive so the running action can stop and the pending
                // reboots are restored.
                e.Cancel = true;
                if (model != null)
                {
                    model.CancelCommitRequested = true;
                }
            };
            // Removed in the outer finally, so a later Run in the same process does not keep this
            // handler.
            Console.CancelKeyPress += cancel;
            try
            {
                using (logger.LogFunction(ClassName, "Run", String.Join(" ", args)))
                {
                    MainDataModel.VerifyCurrentUserIsAnAdministrator();

                    model = new MainDataModel(container);
                    // The mode and the switches must be set before Commit, which reads them.
                    model.IsCommandLineExecution = true;
                    model.ExecutionMode = mode.Value;
                    foreach (var applySwitch in switches)
                    {
                        applySwitch(model);
                    }

                    // PreCleanUp runs before the agent is installed, CleanUp while it is removed,
                    // and a UPS server has none.
                    if (mode == ExecutionMode.Configure || mode == ExecutionMode.Reconfigure || mode == ExecutionMode.DumpConfiguration || mode == ExecutionMode.Upgrade)
                    {
                        model.VerifyIcaInstalled();
                    }

                    // Prints on each change of CurrentAction; a change to null prints nothing.
                    model.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "CurrentAction" && model.CurrentAction != null)
                        {
                            Console.WriteLine(model.CurrentAction.Text);
                        }
                    };

                    // Windows Installer must not see a pending reboot while the actions run.
                    model.ConfigurationProvider.HidePendingReboots();
                    // The finally restores the pending reboots even when Commit throws or is
                    // cancelled.
                    try
                    {
                        model.Commit();
                    }
                    finally
                    {
                        model.ConfigurationProvider.RestorePendingReboots();
                    }
                }
                // CommitSuccessful, not the absence of an exception, decides between 0 and 1.
                return model.CommitSuccessful ? ExitSucceeded : ExitFailed;
            }
            catch (Exception ex)
            {
                // Exceptions from the checks, the commit or the restore all end here; the message
                // goes to standard error together with the log path.
                logger.LogException(ex);
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine("See the log: " + LoggerFiles.Instance.LogFilename);
                return ExitFailed;
            }
            finally
            {
                Console.CancelKeyPress -= cancel;
            }
        }

        private static int PrintUsage(string badArgument)
        {
            Console.Error.WriteLine("Not understood: " + badArgument);
            Console.Error.WriteLine(Usage);
            return ExitUsage;
        }
    }
}
