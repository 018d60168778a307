namespace Obrotro.Ica.Tools.IcaConfiguration
{
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings
    {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _culture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private Strings()
        {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    _resourceManager = new global::System.Resources.ResourceManager("Obrotro.Ica.Tools.IcaConfiguration.Strings", typeof(Strings).Assembly);
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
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

        public static string Action_InitializeUpgradeConfigActions
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_InitializeUpgradeConfigActions;
            }
        }

        public static string Action_OpenFirewallPorts
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_OpenFirewallPorts;
            }
        }

        public static string Action_InitializeConfigureUpsServerActions
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_InitializeConfigureUpsServerActions;
            }
        }

        public static string Action_ReadIcaConfiguration
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_ReadIcaConfiguration;
            }
        }

        public static string Action_RestoreHdxSettingsUpgradeConfigActions
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_RestoreHdxSettingsUpgradeConfigActions;
            }
        }

        public static string Action_WriteIcaConfiguration
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_WriteIcaConfiguration;
            }
        }
        
        public static string AdvFirewallGroupName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.AdvFirewallGroupName;
            }
        }
        
        public static string AgentDirectoryName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.AgentDirectoryName;
            }
        }
        
        public static string AgentExeName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.AgentExeName;
            }
        }
        
        public static string AnonymousUsersComment
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.AnonymousUsersComment;
            }
        }
        
        public static string AnonymousUsersGroupComment
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.AnonymousUsersGroupComment;
            }
        }
        
        public static string CgpPortDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.CgpPortDescprition;
            }
        }
        
        public static string CgpPortFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.CgpPortFriendlyName;
            }
        }
        
        public static string CommitFailedError
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.CommitFailedError;
            }
        }
        
        public static string ConfigurationAppName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.ConfigurationAppName;
            }
        }
        
        public static string DirectAccessUsersGroupDescription
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.DirectAccessUsersGroupDescription;
            }
        }
        
        public static string DirectRDPAccessAdministratorsGroupName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.DirectRDPAccessAdministratorsGroupName;
            }
        }
        
        public static string ErrorOpeningMSIPackage(string errorCode, string packagePath)
        {
            return Format(global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.ErrorOpeningMSIPackage, errorCode, packagePath);
        }
        
        public static string IcaPortDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaPortDescprition;
            }
        }
        
        public static string IcaPortFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaPortFriendlyName;
            }
        }
        
        public static string IcaUdpPortDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaUdpPortDescprition;
            }
        }
        
        public static string IcaUdpPortFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaUdpPortFriendlyName;
            }
        }
        
        public static string CgpUdpPortDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.CgpUdpPortDescprition;
            }
        }
        
        public static string CgpUdpPortFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.CgpUdpPortFriendlyName;
            }
        }
        
        public static string ScreenSharingPortFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.ScreenSharingPortFriendlyName;
            }
        }
        
        public static string ScreenSharingPortDescription
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.ScreenSharingPortDescription;
            }
        }
        
        public static string IcaSSLDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaSSLDescprition;
            }
        }
        
        public static string IcaSSLFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaSSLFriendlyName;
            }
        }
        
        public static string IcaDTLSDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaDTLSDescprition;
            }
        }
        
        public static string IcaDTLSFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.IcaDTLSFriendlyName;
            }
        }
        
        public static string KeyName_ControllerRegistrarPort
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.KeyName_ControllerRegistrarPort;
            }
        }
        
        public static string KeyName_ControllerRegistrarPortWithSpace
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.KeyName_ControllerRegistrarPortWithSpace;
            }
        }
        
        public static string KeyName_Location
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.KeyName_Location;
            }
        }
        
        public static string KeyName_ProductInstalled
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.KeyName_ProductInstalled;
            }
        }
        
        public static string KeyName_WcfPort
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.KeyName_WcfPort;
            }
        }
        
        public static string MissingPackage(string packagePath)
        {
            return Format(global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.MissingPackage, packagePath);
        }
        
        public static string RegKey_InstallData
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_InstallData;
            }
        }
        
        public static string RegKey_SessionManager
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_SessionManager;
            }
        }
        
        public static string RegKey_VirtualDesktopAgent
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_VirtualDesktopAgent;
            }
        }
        
        public static string RegKey_Graphics
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_Graphics;
            }
        }
        
        public static string RegValueName_SetDisplayRequiredMode
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SetDisplayRequiredMode;
            }
        }
        
        public static string RegValueName_PendingFileRenameOperations
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_PendingFileRenameOperations;
            }
        }
        
        public static string RegValueName_PrevPendingFileRenameOperations
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_PrevPendingFileRenameOperations;
            }
        }
        
        public static string RtpPortDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RtpPortDescprition;
            }
        }
        
        public static string RegKey_ObrotroFilesInLogoffCheckSysModules {
            get {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_ObrotroFilesInLogoffCheckSysModules;
            }
        }
        
        public static string RegKey_SmartCardHook
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_SmartCardHook;
            }
        }
        
        public static string RegValueName_SmartCardHookFlag
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SmartCardHookFlag;
            }
        }
        
        public static string RegKey_AdapterMerits
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_AdapterMerits;
            }
        }
        
        public static string RegValueName_ObrotroDoD
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_ObrotroDoD;
            }
        }
        
        public static string RegKey_PortICA
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_PortICA;
            }
        }
        
        public static string RegValueName_EnableVistaMousePointers
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_EnableVistaMousePointers;
            }
        }
        
        public static string RegKey_IcaGroupPolicy
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_IcaGroupPolicy;
            }
        }
        
        public static string RegValueName_EnforceUserPolicyEvaluationSuccess
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_EnforceUserPolicyEvaluationSuccess;
            }
        }
        
        public static string RegKey_GroupPolicy
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegKey_GroupPolicy;
            }
        }
        
        public static string RegValueName_SaveRsopToFile
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SaveRsopToFile;
            }
        }
        
        public static string RegValueName_SaveRsopToMemory
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SaveRsopToMemory;
            }
        }
        
        public static string RegValueName_SaveRsopToRegistry
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SaveRsopToRegistry;
            }
        }
        
        public static string RegValueName_LogoffCheckSysModules
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_LogoffCheckSysModules;
            }
        }
        
        public static string RegValueName_SSLEnabled
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SSLEnabled;
            }
        }
        
        public static string RegValueName_SSLCipherSuite
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SSLCipherSuite;
            }
        }
        
        public static string RegValueName_SSLMinVersion
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SSLMinVersion;
            }
        }
        
        public static string RegValueName_SSLPort
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SSLPort;
            }
        }
        
        public static string RegValueName_SSLThumbprint
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SSLThumbprint;
            }
        }
        
        public static string RegValueName_ApplicationLaunchWaitTimeoutMS
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_ApplicationLaunchWaitTimeoutMS;
            }
        }
        
        public static string RegValueName_SeamlessFlags
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_SeamlessFlags;
            }
        }

        public static string RegValueName_LogoffCheckerStartupDelayInSeconds
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RegValueName_LogoffCheckerStartupDelayInSeconds;
            }
        }

        public static string ObrotroFilesExeName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.ObrotroFilesExeName;
            }
        }

        public static string Action_RestoreObrotroFiles
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.Action_RestoreObrotroFiles;
            }
        }
        
        public static string RtpPortFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.RtpPortFriendlyName;
            }
        }
        
        public static string WebSocketDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.WebSocketDescprition;
            }
        }
        
        public static string WebSocketFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.WebSocketFriendlyName;
            }
        }
        
        public static string UpsServerGroupName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.UpsServerGroupName;
            }
        }
        
        public static string UpsServerDataServiceDescprition
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.UpsServerDataServiceDescprition;
            }
        }
        
        public static string UpsServerDataServiceFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.UpsServerDataServiceFriendlyName;
            }
        }
        
        public static string UpsServerWebServiceFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.UpsServerWebServiceFriendlyName;
            }
        }

        public static string WorkstationAgentDesc
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.WorkstationAgentDesc;
            }
        }

        public static string WorkstationAgentFriendlyName
        {
            get
            {
                return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Raw.WorkstationAgentFriendlyName;
            }
        }

        public static string Action_CleanUp
        {
            get
            {
                return ResourceManager.GetString("Action_CleanUp", Culture);
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw
        {
            
            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            private Raw()
            {
            }
            
            public static string Action_InitializeUpgradeConfigActions
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_InitializeUpgradeConfigActions", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_OpenFirewallPorts
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_OpenFirewallPorts", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_InitializeConfigureUpsServerActions
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_InitializeConfigureUpsServerActions", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_ReadIcaConfiguration
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_ReadIcaConfiguration", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_WriteIcaConfiguration
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_WriteIcaConfiguration", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string AdvFirewallGroupName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("AdvFirewallGroupName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string AgentDirectoryName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("AgentDirectoryName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string AgentExeName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("AgentExeName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string AnonymousUsersComment
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("AnonymousUsersComment", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string AnonymousUsersGroupComment
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("AnonymousUsersGroupComment", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string CgpPortDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("CgpPortDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string CgpPortFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("CgpPortFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string CommitFailedError
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("CommitFailedError", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string ConfigurationAppName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("ConfigurationAppName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string DirectAccessUsersGroupDescription
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("DirectAccessUsersGroupDescription", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string DirectRDPAccessAdministratorsGroupName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("DirectRDPAccessAdministratorsGroupName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string ErrorOpeningMSIPackage
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("ErrorOpeningMSIPackage", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaPortDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaPortDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaPortFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaPortFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaUdpPortDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaUdpPortDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaUdpPortFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaUdpPortFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string CgpUdpPortDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("CgpUdpPortDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string CgpUdpPortFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("CgpUdpPortFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string ScreenSharingPortFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("ScreenSharingPortFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string ScreenSharingPortDescription
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("ScreenSharingPortDescription", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaSSLDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaSSLDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaSSLFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaSSLFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaDTLSDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaDTLSDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string IcaDTLSFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("IcaDTLSFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string KeyName_ControllerRegistrarPort
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("KeyName_ControllerRegistrarPort", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string KeyName_ControllerRegistrarPortWithSpace
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("KeyName_ControllerRegistrarPortWithSpace", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string KeyName_Location
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("KeyName_Location", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string KeyName_ProductInstalled
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("KeyName_ProductInstalled", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string KeyName_WcfPort
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("KeyName_WcfPort", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string MissingPackage
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("MissingPackage", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_InstallData
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_InstallData", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_SessionManager
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_SessionManager", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_VirtualDesktopAgent
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_VirtualDesktopAgent", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }
            public static string RegKey_Graphics
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_Graphics", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SetDisplayRequiredMode
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SetDisplayRequiredMode", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_PendingFileRenameOperations
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_PendingFileRenameOperations", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_PrevPendingFileRenameOperations
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_PrevPendingFileRenameOperations", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RtpPortDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RtpPortDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_ObrotroFilesInLogoffCheckSysModules
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_ObrotroFilesInLogoffCheckSysModules", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }
           
            public static string RegValueName_LogoffCheckSysModules
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_LogoffCheckSysModules", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SSLEnabled
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SSLEnabled", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SSLCipherSuite
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SSLCipherSuite", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SSLMinVersion
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SSLMinVersion", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SSLPort
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SSLPort", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SSLThumbprint
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SSLThumbprint", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_ApplicationLaunchWaitTimeoutMS
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_ApplicationLaunchWaitTimeoutMS", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }


            public static string RegKey_SmartCardHook
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_SmartCardHook", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SmartCardHookFlag
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SmartCardHookFlag", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_AdapterMerits
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_AdapterMerits", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_ObrotroDoD
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_ObrotroDoD", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_PortICA
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_PortICA", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_EnableVistaMousePointers
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_EnableVistaMousePointers", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_IcaGroupPolicy
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_IcaGroupPolicy", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_EnforceUserPolicyEvaluationSuccess
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_EnforceUserPolicyEvaluationSuccess", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegKey_GroupPolicy
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegKey_GroupPolicy", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SaveRsopToFile
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SaveRsopToFile", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SaveRsopToMemory
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SaveRsopToMemory", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SaveRsopToRegistry
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SaveRsopToRegistry", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_SeamlessFlags
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_SeamlessFlags", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string RegValueName_LogoffCheckerStartupDelayInSeconds
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RegValueName_LogoffCheckerStartupDelayInSeconds", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string ObrotroFilesExeName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("ObrotroFilesExeName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_RestoreObrotroFiles
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_RestoreObrotroFiles", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }
            
            public static string RtpPortFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("RtpPortFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string WebSocketDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("WebSocketDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string WebSocketFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("WebSocketFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string UpsServerGroupName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("UpsServerGroupName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string UpsServerDataServiceDescprition
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("UpsServerDataServiceDescprition", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string UpsServerDataServiceFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("UpsServerDataServiceFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string UpsServerWebServiceFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("UpsServerWebServiceFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string WorkstationAgentDesc
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("WorkstationAgentDesc", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string WorkstationAgentFriendlyName
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("WorkstationAgentFriendlyName", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_RestoreHdxSettingsUpgradeConfigActions
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_RestoreHdxSettingsUpgradeConfigActions", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }

            public static string Action_RestoreHdxRegistry
            {
                get
                {
                    return global::Obrotro.Ica.Tools.IcaConfiguration.Strings.ResourceManager.GetString("Action_RestoreHdxRegistry", global::Obrotro.Ica.Tools.IcaConfiguration.Strings.Culture);
                }
            }
        }
    }
}
