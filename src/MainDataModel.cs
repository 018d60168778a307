/*
 * Holds the bindable state of a configuration tool and runs its commit, which executes an ordered
 * list of CommitAction steps chosen by ExecutionMode. Most properties live in a
 * ConcurrentPropertyBag, and its change events are raised again as this object's PropertyChanged.
 * BeginCommit queues Commit on the thread pool; Commit marshals InitializeActions onto the bag's
 * dispatcher to rebuild Actions, then starts each action in turn while counting completed tasks
 * for progress. DumpConfiguration and Upgrade share the XML file at ConfigurationFilePath:
 * DumpConfiguration writes it and Upgrade reads it back and restores settings from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using Obrotro.Ica.Tools.AsyncProgModel;
using Obrotro.Ica.Tools.IcaConfiguration.Exceptions;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Obrotro.Ica.Tools.IcaConfiguration.PInvoke;
using Obrotro.Ica.Tools.IcaConfiguration.Utils;
using Obrotro.Ica.Tools.PresentationModel;
using Unity;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    /// <summary>
    /// Every step it runs goes through the services resolved from the Unity container passed to the
    /// constructor.
    /// </summary>
    public sealed class MainDataModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Passed as the class tag to every LogFunction call so log entries name this class.
        /// </summary>
        private const string ClassName = "MainDataModel";
        public const string DefaultCgpPort = "2598";
        public const string DefaultWebSocketPort = "8008";
        public const string DefaultIcaPort = "1494";
        /// <summary>
        /// Passed to OpenFirewallPorts as one comma-separated string of ten UDP ports, not as
        /// separate calls.
        /// </summary>
        public const string DefaultRtpPorts = "16500,16501,16502,16503,16504,16505,16506,16507,16508,16509";
        public const string DefaultSSLPort = "443";
        public const string DefaultUpsDataPort = "7229";
        public const string DefaultUpsWebPort = "8080";
        /// <summary>
        /// One comma-separated string covering the TCP range 52525 to 52625, opened with a single
        /// OpenFirewallPorts call when EnableSsPort is set.
        /// </summary>
        public const string DefaultSsPorts = "52525,52526,52527,52528,52529,52530,52531,52532,52533,52534,52535,52536,52537,52538,52539,52540,52541,52542,52543,52544,52545,52546,52547,52548,52549,52550,52551,52552,52553,52554,52555,52556,52557,52558,52559,52560,52561,52562,52563,52564,52565,52566,52567,52568,52569,52570,52571,52572,52573,52574,52575,52576,52577,52578,52579,52580,52581,52582,52583,52584,52585,52586,52587,52588,52589,52590,52591,52592,52593,52594,52595,52596,52597,52598,52599,52600,52601,52602,52603,52604,52605,52606,52607,52608,52609,52610,52611,52612,52613,52614,52615,52616,52617,52618,52619,52620,52621,52622,52623,52624,52625";
        public const        int NumberOfAnonAccountsAddedByInstall               = 15;
        public const int BrokerAgentInstallVersion = 8;
        /// <summary>
        /// Backing store for the bag-based properties. It is also the lock object for Commit's
        /// start check, and its Dispatcher decides which thread InitializeActions runs on.
        /// </summary>
        private readonly ConcurrentPropertyBag _propertyBag;

        /// <summary>
        /// Emptied and refilled by InitializeActions at the start of every commit; callers see the
        /// same collection instance through Actions.
        /// </summary>
        private readonly ObservableCollection<CommitAction> _actions;
        private readonly UnsafeNativeWindowsMethods _nativeWindows;
        private readonly ILogger _logger;

        /// <summary>
        /// Static, so it can run before a model exists. A null current identity leaves isAdmin
        /// false and so throws MustBeAnAdmin, the same as a non-administrator.
        /// </summary>
        public static  void VerifyCurrentUserIsAnAdministrator()
        {
            var user = WindowsIdentity.GetCurrent();
            var isAdmin = false;
            if (user != null)
            {
                isAdmin = new WindowsPrincipal(user).IsInRole(WindowsBuiltInRole.Administrator);
            }

            if (!isAdmin)
            {
                throw new IcaConfigurationException(IcaConfigurationErrorCode.MustBeAnAdmin, ExceptionStrings.MustBeAnAdministrator);    
            }
        }

        /// <summary>
        /// Reads ConfigurationProvider, which is only set in the constructor, so it works only on a
        /// constructed instance.
        /// </summary>
        public void VerifyIcaInstalled()
        {
            if (!ConfigurationProvider.IsIcaInstalled)
            {
                throw new IcaConfigurationException(IcaConfigurationErrorCode.IcaNotInstalled,
                    ExceptionStrings.IcaNotInstalled);
            }            
        }

        /// <summary>
        /// The field initializer runs before the constructor body. It joins the machine-level
        /// windir value plus "\Temp" with the executable name from the first command-line argument.
        /// For example, windir C:\Windows and argument C:\Tool\Setup.exe give
        /// C:\Windows\Temp\Setup.InstalledConfig.log. DoWriteConfiguration and DoReadConfiguration
        /// both use this field, so changing it between a dump and an upgrade points them at
        /// different files.
        /// </summary>
        public string ConfigurationFilePath = Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + ".InstalledConfig.log");

        public MainDataModel(IUnityContainer container)
        {
            Container = container;

            // Resolved before anything else because every later step runs inside its LogFunction
            // scope.
            _logger = Container.Resolve<ILogger>();
            using (_logger.LogFunction(ClassName, "MainDataModel"))
            {
                ConfigurationProvider = Container.Resolve<IConfigurationProvider>();
                _nativeWindows = Container.Resolve<UnsafeNativeWindowsMethods>();
                ConfigurationData = Container.Resolve<ConfigurationData>();
                // The bag and its relay handler must exist before the property setters below run,
                // since every one of them goes through Set.
                _propertyBag = new ConcurrentPropertyBag();
                // Relays each bag change as a change of this model, so bindings on the model see
                // values set from any thread.
                _propertyBag.PropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName);
                // Errors are logged and swallowed inside, so a failure to create the log link
                // never stops construction.
                CreateSymbolicLinksToLogs();
                _actions = new ObservableCollection<CommitAction>();
                IsCommandLineExecution = false;
                IsCommitFailedErrorUnrecoverable = false;
                CommitFailedError = Strings.CommitFailedError;
                // Defaults the Users group to being added;
                // AddAuthenticatedUsersToRemoteDesktopUserGroup is left at whatever the bag
                // returns for an unset value.
                AddUsersGroupToRemoteDesktopUserGroup = true;
                // Sets defaults on the ConfigurationData instance resolved above;
                // DoReadConfiguration later replaces that instance, so these defaults do not carry
                // into an upgrade.
                ConfigurationData.EnableFirewallPorts = true;
                ConfigurationData.InstalledVdaVersion = "VDA Not Installed";
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IUnityContainer Container
        {
            get;
            private set;
        }

        public IConfigurationProvider ConfigurationProvider
        {
            get;
            private set;
        }

        public ConfigurationData ConfigurationData
        {
            get;
            private set;
        }

        /// <summary>
        /// Read by InitializeActions when a commit starts, so it must be set before Commit or
        /// BeginCommit is called.
        /// </summary>
        public ExecutionMode ExecutionMode
        {
            get { return Get<ExecutionMode>("ExecutionMode"); }
            set { Set<ExecutionMode>("ExecutionMode", value); }
        }

        public bool IsCommandLineExecution
        {
            get { return Get<bool>("IsCommandLineExecution"); }
            set { Set<bool>("IsCommandLineExecution", value); }
        }

        public bool IsCommitFailedErrorUnrecoverable
        {
            get { return Get<bool>("IsCommitFailedErrorUnrecoverable"); }
            set { Set<bool>("IsCommitFailedErrorUnrecoverable", value); }
        }

        public string CommitFailedError
        {
            get { return Get<string>("CommitFailedError"); }
            set { Set<string>("CommitFailedError", value); }
        }

        public bool IsBordeauxInstalled
        {
            get { return Get<bool>("IsBordeauxInstalled"); }
            set { Set<bool>("IsBordeauxInstalled", value); }
        }

        public bool IsImaConfigured
        {
            get { return Get<bool>("IsImaConfigured"); }
            set { Set<bool>("IsImaConfigured", value); }
        }

        public string ObrotroAdministratorAccount
        {
            get { return Get<string>("ObrotroAdministratorAccount"); }
            set { Set<string>("ObrotroAdministratorAccount", value); }
        }

        public bool AddUsersGroupToRemoteDesktopUserGroup
        {
            get { return Get<bool>("AddUsersGroupToRemoteDesktopUserGroup"); }
            set { Set<bool>("AddUsersGroupToRemoteDesktopUserGroup", value); }
        }

        public bool AddAuthenticatedUsersToRemoteDesktopUserGroup
        {
            get { return Get<bool>("AddAuthenticatedUsersToRemoteDesktopUserGroup"); }
            set { Set<bool>("AddAuthenticatedUsersToRemoteDesktopUserGroup", value); }
        }

        public bool Remoting
        {
            get { return Get<bool>("Remoting"); }
            set { Set<bool>("Remoting", value); }
        }


        /// <summary>
        /// Set only by Commit. The check and the set at the start of a commit happen together under
        /// the bag lock.
        /// </summary>
        public bool IsCommitting
        {
            get { return Get<bool>("IsCommitting"); }
            set { Set<bool>("IsCommitting", value); }
        }

        /// <summary>
        /// The request is passed on to the running action only when Set reports a change and the
        /// new value is true. Setting it back to false does not clear CancelRequested on that
        /// action. Commit also checks this flag before starting each action.
        /// </summary>
        public bool CancelCommitRequested
        {
            get { return Get<bool>("CancelCommitRequested"); }
            set
            {
                if (Set<bool>("CancelCommitRequested", value))
                {
                    var action = CurrentAction;
                    if (action != null && value)
                    {
                        action.CancelRequested = true;
                    }
                }
            }
        }

        /// <summary>
        /// The setter is private, so only Commit's finally block writes it.
        /// </summary>
        public bool CommitSuccessful
        {
            get { return Get<bool>("CommitSuccessful"); }
            private set { Set<bool>("CommitSuccessful", value); }
        }

        public bool CommitFailed
        {
            get { return Get<bool>("CommitFailed"); }
            set { Set<bool>("CommitFailed", value); }
        }

        public ObservableCollection<CommitAction> Actions { get { return _actions; } }

        /// <summary>
        /// The action Commit most recently started; CancelCommitRequested uses it to pass a cancel
        /// on to the work in progress.
        /// </summary>
        public CommitAction CurrentAction
        {
            get { return Get<CommitAction>("CurrentAction"); }
            set { Set<CommitAction>("CurrentAction", value); }
        }

        /// <summary>
        /// With TotalTasksCompleted it gives progress: InitializeActions sets the total and each
        /// action's TaskCompleted event adds one to the completed count.
        /// </summary>
        public int TotalTasks
        {
            get { return Get<int>("TotalTasks"); }
            set { Set<int>("TotalTasks", value); }
        }

        public int TotalTasksCompleted
        {
            get { return Get<int>("TotalTasksCompleted"); }
            set { Set<int>("TotalTasksCompleted", value); }
        }

        /// <summary>
        /// First half of a Begin/End pair. It returns at once with the AsyncResultNoResult that
        /// carries the callback and state, while the work runs on a thread-pool thread.
        /// </summary>
        public IAsyncResult BeginCommit(AsyncCallback callback, object state)
        {
            using (_logger.LogFunction(ClassName, "BeginCommit"))
            {
                var asyncResult = new AsyncResultNoResult(callback, state);
                ThreadPool.QueueUserWorkItem(AsyncCommit, asyncResult);
                return asyncResult;
            }
        }

        /// <summary>
        /// Must be given the object BeginCommit returned, because it is cast to AsyncResultNoResult
        /// before EndInvoke is called.
        /// </summary>
        public void EndCommit(IAsyncResult asyncResult)
        {
			((AsyncResultNoResult)asyncResult).EndInvoke();
        }

        /// <summary>
        /// Runs on the thread-pool thread. An exception from Commit is stored in the result instead
        /// of escaping the thread, and false marks the completion as not synchronous.
        /// </summary>
        private void AsyncCommit(object asyncResult)
        {
            using (_logger.LogFunction(ClassName, "AsyncCommit"))
            {
                var result = (AsyncResultNoResult)asyncResult;
                try
                {
                    Commit();
                    result.SetAsCompleted(null, false);
                }
                catch (Exception ex)
                {
                    result.SetAsCompleted(ex, false);
                }
            }
        }

        /// <summary>
        /// Can be called directly or through BeginCommit. Whether it ends normally, by cancel or by
        /// exception, the finally block clears IsCommitting and publishes CommitSuccessful and
        /// CommitFailed.
        /// </summary>
        public void Commit()
        {
            bool commitSucceeded = false;
            bool commitFailed = false;

            using (_logger.LogFunction(ClassName, "Commit"))
            {
                try
                {
                    // The lock keeps the IsCommitting check and set together, so a second caller
                    // arriving at the same time gets an InvalidOperationException instead of
                    // starting a second run.
                    lock (_propertyBag)
                    {
                        if (IsCommitting)
                        {
                            var exception = new InvalidOperationException("Already committing.");
                            _logger.LogException(exception);
                            throw exception;
                        }

                        TotalTasksCompleted = 0;
                        // A placeholder of one task until InitializeActions replaces it with the
                        // real sum.
                        TotalTasks = 1;
                        CancelCommitRequested = false;
                        CommitSuccessful = false;
                        CommitFailed = false;
                        CurrentAction = null;
                        IsCommitting = true;
                    }

                    // Rebuilds Actions for the current ExecutionMode before the loop enumerates
                    // it.
                    InitializeActions();

                    foreach (var currentAction in Actions)
                    {
                        // CurrentAction is set before the cancel check, so a cancel arriving while
                        // an action runs reaches that action. Once cancel is seen, the remaining
                        // actions never start.
                        CurrentAction = currentAction;
                        if (CancelCommitRequested)
                        {
                            break;
                        }
                        // Actions are created fresh on every commit, so these handlers do not pile
                        // up across runs.
                        currentAction.TaskCompleted += (sender, args) => TotalTasksCompleted++;
                        currentAction.Start();
                    }

                    // A cancelled run counts as failed and not successful. If an action throws,
                    // the catch below marks the run failed and rethrows, and commitSucceeded stays
                    // false.
                    commitSucceeded = !CancelCommitRequested;
                    commitFailed = CancelCommitRequested;
                }
                catch
                {
                    commitFailed = true;
                    throw;
                }
                finally
                {
                    // Runs even when an exception is propagating, so listeners always see the
                    // commit end.
                    IsCommitting = false;
                    CommitSuccessful = commitSucceeded;
                    CommitFailed = commitFailed;
                }
            }
        }

        /// <summary>
        /// Actions is an ObservableCollection, so it is changed on the bag's dispatcher thread.
        /// When Commit calls this from a worker thread, Invoke runs it there and blocks until it
        /// returns, so TotalTasks is set before the commit loop starts.
        /// </summary>
        private void InitializeActions()
        {
            if (_propertyBag.Dispatcher != Dispatcher.CurrentDispatcher)
            {
                _propertyBag.Dispatcher.Invoke(new Action(InitializeActions));
                return;
            }

            Actions.Clear();

            // Configure and Reconfigure build the same actions. Any mode without a case here
            // leaves Actions empty and TotalTasks at 0, and the commit succeeds with nothing done.
            switch (ExecutionMode)
            {
                case ExecutionMode.Configure:
                    InitializeConfigActions();
                    break;
                case ExecutionMode.Reconfigure:
                    InitializeConfigActions();
                    break;
                case ExecutionMode.DumpConfiguration:
                    InitializeWriteConfigActions();
                    break;
                case ExecutionMode.Upgrade:
                    InitializeUpgradeConfigActions();
                    break;
                case ExecutionMode.CleanUp:
                    InitializeCleanUpActions();
                    break;
                case ExecutionMode.PreCleanUp:
                        InitializePreCleanUpActions();
                        break;
                case ExecutionMode.ConfigureUpsServer:
                    InitializeConfigureUpsServerActions();
                    break;
            }

            // Sums the tasks reported by each action. For example, two actions that each report
            // one task give TotalTasks 2.
            var tasks = 0;
            foreach (var action in Actions)
            {
                tasks += action.Tasks.Count();
            }

            TotalTasks = tasks;
        }

        /// <summary>
        /// Cleanup and pre-cleanup use the same caption and differ only in the delegate they run.
        /// </summary>
        private void InitializeCleanUpActions()
        {
            Actions.Add(new CommitAction(Strings.Action_CleanUp
                                         , new Action[] {DoCleanUp}));
        }
        private void InitializePreCleanUpActions()
        {
            Actions.Add(new CommitAction(Strings.Action_CleanUp
                                         , new Action[] {DoPreCleanUp}));
        }

        /// <summary>
        /// Opens only the UPS server ports, through DoConfigureUpsServer.
        /// </summary>
        private void InitializeConfigureUpsServerActions()
        {
            Actions.Add(new CommitAction(Strings.Action_InitializeConfigureUpsServerActions
                                         , new Action[] {DoConfigureUpsServer}));
        }

        /// <summary>
        /// The dump half of an upgrade: it saves the state that InitializeUpgradeConfigActions
        /// later reads back.
        /// </summary>
        private void InitializeWriteConfigActions()
        {
            Actions.Add(new CommitAction(Strings.Action_WriteIcaConfiguration
                                         , new Action[] { DoWriteConfiguration}));
        }

        private void InitializeUpgradeConfigActions()
        {
            // Order matters: DoReadConfiguration replaces ConfigurationData with the saved copy,
            // and the two restore steps read HdxRegistryConfigFiles and ObrotroFilesPresent from
            // that copy.
            Actions.Add(new CommitAction(Strings.Action_ReadIcaConfiguration, new Action[] { DoReadConfiguration }));
            Actions.Add(new CommitAction(Strings.Action_RestoreHdxSettingsUpgradeConfigActions, new Action[] { DoRestoreHdxRegistryConfig }));
            Actions.Add(new CommitAction(Strings.Action_RestoreObrotroFiles, new Action[] { DoRestoreObrotroFiles }));
        }

        /// <summary>
        /// Opens the firewall ports first, then applies the Remote Desktop group settings.
        /// </summary>
        private void InitializeConfigActions()
        {
            Actions.Add(new CommitAction(Strings.Action_OpenFirewallPorts, new Action[] { DoOpenFirewallPorts }));
            Actions.Add(new CommitAction(Strings.AnonymousUsersComment, new Action[] { SetRemoteDesktopSettings }));
        }

        /// <summary>
        /// Logs the EnableFirewallPorts value, prints the configuration, then opens a group of
        /// ports for each flag that is set. Each flag is checked on its own, so any mix of them
        /// works. Only the UPS ports pass a group name; all other calls pass null.
        /// </summary>
        public void DoOpenFirewallPorts()
        {
            using (_logger.LogFunction(ClassName, "DoOpenFirewallPorts", () => ConfigurationData.EnableFirewallPorts))
            {
                ConfigurationProvider.PrintConfiguration(ConfigurationData);

                if (ConfigurationData.EnableFirewallPorts)
                {
                    ConfigurationProvider.OpenFirewallPorts(DefaultCgpPort, Strings.CgpPortFriendlyName, Strings.CgpPortDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, null);
                    ConfigurationProvider.OpenFirewallPorts(DefaultWebSocketPort, Strings.WebSocketFriendlyName, Strings.WebSocketDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, null);
                    ConfigurationProvider.OpenFirewallPorts(DefaultIcaPort, Strings.IcaPortFriendlyName, Strings.IcaPortDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, null);
                }
                // Opens the ICA and CGP port numbers over UDP as well, under separate friendly
                // names.
                if (ConfigurationData.EnableUDPPorts)
                {
                    ConfigurationProvider.OpenFirewallPorts(DefaultIcaPort, Strings.IcaUdpPortFriendlyName, Strings.IcaUdpPortDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, null);
                    ConfigurationProvider.OpenFirewallPorts(DefaultCgpPort, Strings.CgpUdpPortFriendlyName, Strings.CgpUdpPortDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, null);
                }
                if (ConfigurationData.EnableRealTimeTransport)
                {
                    ConfigurationProvider.OpenFirewallPorts(DefaultRtpPorts, Strings.RtpPortFriendlyName, Strings.RtpPortDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, null);
                }
                // Port 443 is opened over TCP for SSL and, under the DTLS flag, over UDP, so each
                // flag controls its own rule.
                if (ConfigurationData.EnableSSLPort)
                {
                        ConfigurationProvider.OpenFirewallPorts(DefaultSSLPort, Strings.IcaSSLFriendlyName, Strings.IcaSSLDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, null);
                }
                if (ConfigurationData.EnableDTLSPort)
                {
                        ConfigurationProvider.OpenFirewallPorts(DefaultSSLPort, Strings.IcaDTLSFriendlyName, Strings.IcaDTLSDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, null);
                }
                if (ConfigurationData.EnableUpsServerPort)
                {
                    ConfigurationProvider.OpenFirewallPorts(DefaultUpsDataPort, Strings.UpsServerDataServiceFriendlyName, Strings.UpsServerDataServiceDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, Strings.UpsServerGroupName);
                    ConfigurationProvider.OpenFirewallPorts(DefaultUpsWebPort, Strings.UpsServerWebServiceFriendlyName, Strings.UpsServerDataServiceDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, Strings.UpsServerGroupName);
                }
                if (ConfigurationData.EnableSsPort)
                {
                    ConfigurationProvider.OpenFirewallPorts(DefaultSsPorts, Strings.ScreenSharingPortFriendlyName, Strings.ScreenSharingPortDescription, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, null);
                }
            }
        }

        /// <summary>
        /// Runs VdaAccessControl first, then collects the saved HDX registry files and the
        /// file-presence check into ConfigurationData.
        /// </summary>
        public void DoWriteConfiguration()
        {
            using (_logger.LogFunction(ClassName, "DoWriteConfiguration"))
            {
                ConfigurationProvider.VdaAccessControl();

                var files = new List<string>();
                // SaveHdxRegistryConfig fills the list with the saved file names, which are stored
                // as an array so they serialize with the rest of the data.
                ConfigurationProvider.SaveHdxRegistryConfig(files, ConfigurationData);
                ConfigurationData.HdxRegistryConfigFiles = files.ToArray();

                ConfigurationData.ObrotroFilesPresent = ConfigurationProvider.CheckObrotroFilesPresent();

                ConfigurationProvider.PrintConfiguration(ConfigurationData);
                // Written last, after the HDX file list and the file-presence flag are filled in,
                // so the saved file holds everything DoRestoreHdxRegistryConfig and
                // DoRestoreObrotroFiles read.
                ConfigurationData.WriteToXmlFile(ConfigurationData,ConfigurationFilePath);
            }
        }

        /// <summary>
        /// Replaces the ConfigurationData object rather than updating it. Code holding the old
        /// instance, such as one resolved from the container, does not see the loaded values, and
        /// no PropertyChanged is raised for the swap.
        /// </summary>
        public void DoReadConfiguration()
        {
            using (_logger.LogFunction(ClassName, "DoReadConfiguration"))
            {
                ConfigurationData = ConfigurationData.ReadFromXmlFile(ConfigurationFilePath);
            }
        }

        /// <summary>
        /// Uses the HDX file list stored in the loaded ConfigurationData, so DoReadConfiguration
        /// must run first.
        /// </summary>
        public void DoRestoreHdxRegistryConfig()
        {
            using (_logger.LogFunction(ClassName, "DoRestoreHdxRegistryConfig"))
            {
                ConfigurationProvider.RestoreHdxRegistryConfig(ConfigurationData.HdxRegistryConfigFiles, ConfigurationData);   
            }
        }

        /// <summary>
        /// Restores based on the file-presence flag read back from the saved configuration.
        /// </summary>
        public void DoRestoreObrotroFiles()
        {
            using (_logger.LogFunction(ClassName, "DoRestoreObrotroFiles"))
            {
                ConfigurationProvider.RestoreObrotroFiles(ConfigurationData.ObrotroFilesPresent);
            }
        }

        /// <summary>
        /// Runs the cleanup list from cleanup\cleanup.xml next to the executing assembly; for
        /// example, an assembly in C:\Tool gives C:\Tool\cleanup\cleanup.xml. If the file is
        /// missing or reads as null, nothing is done.
        /// </summary>
        public void DoCleanUp()
        {
            using(_logger.LogFunction(ClassName, "DoCleanUp"))
            {
                var ldir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var cfile = Path.Combine(ldir + @"\cleanup", "cleanup.xml");
                _logger.LogFunction(ClassName, "DoCleanUp","CleanUp Folder file: " + cfile);
                IntPtr wow64Value = IntPtr.Zero;
                 // Turns off WOW64 file-system redirection so that, in a 32-bit process on 64-bit
                 // Windows, paths in the list reach the real system folders. The saved value is
                 // restored in the finally block even if cleanup throws.
                 _nativeWindows.DisableFileSystemRedirection(ref wow64Value);
                try
                {
                    if (System.IO.File.Exists(cfile))
                    {
                        _logger.LogFunction(ClassName, "DoCleanUp", "  CleanUp File: " + cfile);
                        var cleanUpFile = CleanUpList.ReadFile(cfile, _logger);
                        if (cleanUpFile != null)
                        {
                            cleanUpFile.CleanUp();
                        }
                    }
                }
                finally
                {
                    _nativeWindows.RevertFileSystemRedirection(wow64Value);
                }
            }

        }

        /// <summary>
        /// Same flow as DoCleanUp, but it reads precleanup.xml and calls PreCleanUp on the list.
        /// </summary>
        public void DoPreCleanUp()
        {
            using(_logger.LogFunction(ClassName, "DoPreCleanUp"))
            {
                var ldir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var cfile = Path.Combine(ldir + @"\cleanup", "precleanup.xml");
                _logger.LogFunction(ClassName, "DoPreCleanUp", " Folder file: " + cfile);
                IntPtr wow64Value = IntPtr.Zero;
                 // Redirection is turned off around the whole read-and-run step and restored in
                 // the finally block with the value saved here.
                 _nativeWindows.DisableFileSystemRedirection(ref wow64Value);
                try
                {
                    if (System.IO.File.Exists(cfile))
                    {
                        _logger.LogFunction(ClassName, "DoPreCleanUp", "  PreCleanUp File: " + cfile);
                        var cleanUpFile = CleanUpList.ReadFile(cfile, _logger);
                        if (cleanUpFile != null)
                        {
                            cleanUpFile.PreCleanUp();
                        }
                    }
                }
                finally
                {
                    _nativeWindows.RevertFileSystemRedirection(wow64Value);
                }
            }
        }

        /// <summary>
        /// Opens the same two UPS ports as DoOpenFirewallPorts, and only when EnableUpsServerPort
        /// is set; the other port flags are ignored in this mode.
        /// </summary>
        public void DoConfigureUpsServer()
        {
            using (_logger.LogFunction(ClassName, "DoConfigureUpsServer"))
            {
                if (ConfigurationData.EnableUpsServerPort)
                {
                    ConfigurationProvider.OpenFirewallPorts(DefaultUpsDataPort, Strings.UpsServerDataServiceFriendlyName, Strings.UpsServerDataServiceDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, Strings.UpsServerGroupName);
                    ConfigurationProvider.OpenFirewallPorts(DefaultUpsWebPort, Strings.UpsServerWebServiceFriendlyName, Strings.UpsServerDataServiceDescprition, Microsoft.TeamFoundation.Common.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, Strings.UpsServerGroupName);
                }
            }
        }

        private void SetRemoteDesktopSettings()
        {
            using (_logger.LogFunction(ClassName, "SetRemoteDesktopSettings"))
            {
                //Remote Desktop Users Group is not available or used on OS Types of Workstation
                if (ConfigurationProvider.IsServerOs)
                {
                    // The two group additions depend on their own flags, and the Anonymous group
                    // is created on a server OS whatever those flags are.
                    if (AddUsersGroupToRemoteDesktopUserGroup)
                    {
                        _nativeWindows.AddUsersToRemoteDesktopGroup();
                    }
                    if (AddAuthenticatedUsersToRemoteDesktopUserGroup)
                    {
                        _nativeWindows.AddAuthenticatedUsersToRemoteDesktopGroup();
                    }

                    ConfigurationProvider.CreateGroup("Anonymous", Strings.AnonymousUsersGroupComment);
                }
                else
                {
                    _logger.LogInfo("Skipping Remote Desktop Group settings on a Work Station OS.");
                }
            }
        }

        /// <summary>
        /// Opens the log file in the default text editor
        /// </summary>
        public void ViewLogFile()
        {
            // An empty or null log file name returns without launching anything.
            using (_logger.LogFunction(ClassName, "ViewLogFile",() => LoggerFiles.Instance.LogFilename))
            {
                if (String.IsNullOrEmpty(LoggerFiles.Instance.LogFilename))
                {
                    return;
                }
                try
                {
                    ShellUtil.LaunchLogFile(LoggerFiles.Instance.LogFilename, Environment.CurrentDirectory);
                }
                catch(System.ComponentModel.Win32Exception w32Ex)
                {
                       // Only the cancel code is handled quietly; the branch below logs any other
                       // code before rethrowing.
                       if (w32Ex.NativeErrorCode == 1223)
                       {
                        //Error Code 1223 (ERROR_CANCELLED)  The operation was canceled by the user
                        // Thrown when the user did not choose a file to ru.  Safe to eat when caused by the UAC dialog box
                           return;
                       }
                       else
                       {
                           // Any Win32 error other than ERROR_CANCELLED is logged and passed to
                           // the caller.
                           _logger.LogException(w32Ex);
                           throw;
                       }
                }
                catch (Exception ex)
                {
                    // Logs exceptions other than Win32 errors, then rethrows them to the caller.
                    _logger.LogException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the bag's result. CancelCommitRequested uses it to decide whether to pass a
        /// cancel on to the current action.
        /// </summary>
        private bool Set<T>(string name, T value)
        {
            return _propertyBag.Set(name, value);
        }

        /// <summary>
        /// Typed read from the bag; the caller picks T, so value types come back without a cast at
        /// the call site.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "There is no way to specify this with a type parameter, and leaving it up to the caller to cast makes handling value types problematic")]
        private T Get<T>(string name)
        {
            return _propertyBag.Get<T>(name);
        }

        /// <summary>
        /// Raised with this model as sender, so listeners see the model and not the inner bag.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Creates a link at SymLinkLogFilename that points to LogFilename. An empty link name
        /// skips it, and any exception is logged and swallowed, since this runs inside the
        /// constructor.
        /// </summary>
        private void CreateSymbolicLinksToLogs()
        {
            using (_logger.LogFunction(ClassName, "CreateSymbolicLinksToLogs"))
            {
                try
                {
                    if (String.IsNullOrEmpty(LoggerFiles.Instance.SymLinkLogFilename))
                    {
                        // If the user selected an empty string for the logfile then don't bother
                        return;
                    }
                    _nativeWindows.CreateSymbolicLinkFile(LoggerFiles.Instance.SymLinkLogFilename, LoggerFiles.Instance.LogFilename);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            }
        }
    }
}
