/*
 * Wraps the Windows calls the configuration tool makes: file-system redirection, symbolic links,
 * OS version detection, adding built-in groups to Remote Desktop Users, and changing, stopping and
 * deleting services and drivers through the service control manager. It also declares raw msi.dll
 * imports with their enums. Each wrapper turns a failed call into a Win32Exception built from the
 * last Win32 error, except where an error code means the goal is already met; that case is logged
 * or ignored instead. DeleteService and DeleteDriver take a manager handle from
 * OpenSCManagerHandle, which the caller closes afterwards with CloseSCManagerHandle, while
 * ChangeServiceStartMode opens and closes its own. The private Win32Native class holds the
 * kernel32, user32, advapi32 and netapi32 declarations with their constants and structs.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;


namespace Obrotro.Ica.Tools.IcaConfiguration.PInvoke
{
    /// <summary>
    /// The Windows API calls of the program. Instance members are resolved through the Unity
    /// container; the static ones are called directly.
    /// </summary>
    public class UnsafeNativeWindowsMethods
    {
        /// <summary>
        /// SIDs rather than account names, so the lookups work in any system language:
        /// AddToRemoteDesktopGroup translates the group SID to a name and passes the member SIDs in
        /// binary form.
        /// </summary>
        private const string UsersSid = "S-1-5-32-545";
        private const string AuthenticatedUsersSid = "S-1-5-11";
        private const string RemoteDesktopUsersSid = "S-1-5-32-555";

        /// <summary>
        /// StopAndDelete waits up to 30000 ms for a stop, checking every 250 ms, so WaitForStopped
        /// makes at most 120 status queries before giving up, and the warning reports 30000 / 1000
        /// = 30 seconds.
        /// </summary>
        private const int ServiceStopTimeoutMilliseconds = 30000;
        private const int ServiceStopPollMilliseconds = 250;

        /// <summary>
        /// Kept as uint to match the uint results of the msi.dll imports below;
        /// AddToRemoteDesktopGroup casts ERROR_SUCCESS to int to compare it with the netapi32
        /// result.
        /// </summary>
        internal const uint ERROR_SUCCESS = 0;
        internal const uint ERROR_MORE_DATA = 234;

        /// <summary>
        /// The previous value must be handed back unchanged to RevertFileSystemRedirection.
        /// </summary>
        public void DisableFileSystemRedirection(ref IntPtr oldValue)
        {
            // The out parameter writes through the caller's ref variable, so that variable holds
            // the state to pass later to RevertFileSystemRedirection; SetLastError = true on the
            // import keeps the error code for GetLastWin32Error.
            if (!Win32Native.Wow64DisableWow64FsRedirection(out oldValue))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Redirection is per thread, so this must run on the thread that disabled it, with the
        /// value DisableFileSystemRedirection stored.
        /// </summary>
        public void RevertFileSystemRedirection(IntPtr oldValue)
        {
            if (!Win32Native.Wow64RevertWow64FsRedirection(oldValue))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// The two public group methods differ only in the member SID they hand to
        /// AddToRemoteDesktopGroup, and adding a member that is already present is not an error.
        /// </summary>
        public void AddUsersToRemoteDesktopGroup()
        {
            AddToRemoteDesktopGroup(UsersSid);
        }

        public void AddAuthenticatedUsersToRemoteDesktopGroup()
        {
            AddToRemoteDesktopGroup(AuthenticatedUsersSid);
        }

        /// <summary>
        /// Failures, such as a name that already exists or a missing privilege, throw with the
        /// Win32 error code.
        /// </summary>
        public void CreateSymbolicLinkFile(string symlinkFileName, string targetFileName)
        {
            // Flags 0: the target is a file, not a directory.
            if (!Win32Native.CreateSymbolicLink(symlinkFileName, targetFileName, 0))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Maps the reported version onto OS; a version not listed gives UnSupportedOS.
        /// </summary>
        public static OS GetVersionEx()
        {
            // dwOSVersionInfoSize must hold the marshalled size before the call; GetVersionEx uses
            // it to tell OSVERSIONINFOEX from the shorter OSVERSIONINFO and fails without it.
            var info = new Win32Native.OSVERSIONINFOEX();
            info.dwOSVersionInfoSize = Marshal.SizeOf(typeof(Win32Native.OSVERSIONINFOEX));
            if (!Win32Native.GetVersionEx(ref info))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // Client and server releases share version numbers, so the product type decides; for
            // example, 6.1 is Windows 7 on a workstation and Server 2008 R2 on a server or domain
            // controller.
            bool workstation = info.wProductType == Win32Native.VER_NT_WORKSTATION;
            if (info.dwMajorVersion == 5)
            {
                switch (info.dwMinorVersion)
                {
                    case 0:
                        return workstation ? OS.Windows2000 : OS.Windows2000Server;
                    // 5.1 maps to XP whatever the product type, since only 5.0 and 6.x split on
                    // it.
                    case 1:
                        return OS.WindowsXP;
                    case 2:
                        // 5.2 is also XP Professional x64, which is reported as Server 2003 here.
                        return Win32Native.GetSystemMetrics(Win32Native.SM_SERVERR2) != 0 ? OS.WindowsServer2003R2 : OS.WindowsServer2003;
                }
            }
            else if (info.dwMajorVersion == 6)
            {
                switch (info.dwMinorVersion)
                {
                    case 0:
                        return workstation ? OS.WindowsVista : OS.WindowsServer2008;
                    case 1:
                        return workstation ? OS.Windows7 : OS.WindowsServer2008R2;
                    case 2:
                        // Without a compatibility manifest, later Windows versions also report 6.2.
                        return workstation ? OS.Windows8 : OS.Windows8Server;
                }
            }

            // Reached for a major version other than 5 or 6, and for a minor version missing from
            // its switch, for example 5.3.
            return OS.UnSupportedOS;
        }

        /// <summary>
        /// Never returns zero: a failure throws. Close the handle with CloseSCManagerHandle.
        /// </summary>
        public static IntPtr OpenSCManagerHandle()
        {
            // Null machine and database names open the active service database of the local
            // machine; full access is requested, which needs an elevated administrator.
            IntPtr scManager = Win32Native.OpenSCManager(null, null, Win32Native.SC_MANAGER_ALL_ACCESS);
            if (scManager == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return scManager;
        }

        /// <summary>
        /// The result of CloseServiceHandle is ignored, so closing never throws here.
        /// </summary>
        public static void CloseSCManagerHandle(IntPtr scManager)
        {
            Win32Native.CloseServiceHandle(scManager);
        }

        /// <summary>
        /// Stops the service if it runs, then deletes it. A missing service is only logged.
        /// </summary>
        public static void DeleteService(IntPtr scManager, string serviceName, ILogger logger)
        {
            // The strings "service" and "driver" only change the wording of the log lines; the
            // native calls are the same for both.
            StopAndDelete(scManager, serviceName, "service", logger);
        }

        /// <summary>
        /// A driver is a kernel service in the same manager, so it goes the same way as a service.
        /// </summary>
        public static void DeleteDriver(IntPtr scManager, string driverName, ILogger logger)
        {
            StopAndDelete(scManager, driverName, "driver", logger);
        }

        /// <summary>
        /// Opens its own manager and service handles with only the access the change needs. The
        /// finally closes both, service before manager, whether or not the change succeeds.
        /// </summary>
        public static void ChangeServiceStartMode(string serviceName, ServiceStartMode startMode)
        {
            // Connecting is all OpenService needs from the manager.
            IntPtr scManager = Win32Native.OpenSCManager(null, null, Win32Native.SC_MANAGER_CONNECT);
            if (scManager == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // Starts at zero so the finally closes the service handle only when OpenService
            // succeeded; the manager handle is valid by this point and is always closed.
            IntPtr service = IntPtr.Zero;
            try
            {
                service = Win32Native.OpenService(scManager, serviceName, Win32Native.SERVICE_CHANGE_CONFIG);
                if (service == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // ServiceStartMode values are the SERVICE_*_START values; everything else is kept.
                if (!Win32Native.ChangeServiceConfig(
                    service,
                    Win32Native.SERVICE_NO_CHANGE,
                    (uint)startMode,
                    Win32Native.SERVICE_NO_CHANGE,
                    null,
                    null,
                    IntPtr.Zero,
                    null,
                    null,
                    null,
                    null))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                if (service != IntPtr.Zero)
                {
                    Win32Native.CloseServiceHandle(service);
                }

                Win32Native.CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// The group is looked up by its SID, because its name is localized.
        /// </summary>
        private static void AddToRemoteDesktopGroup(string memberSid)
        {
            // Translate throws IdentityNotMappedException if the SID has no name. For example,
            // "BUILTIN\Remote Desktop Users" becomes "Remote Desktop Users"; a name with no
            // backslash stays whole, because IndexOf returns -1 and Substring(0) follows.
            string groupName = new SecurityIdentifier(RemoteDesktopUsersSid).Translate(typeof(NTAccount)).Value;
            // Translate gives "BUILTIN\<group>"; the API wants the bare group name.
            groupName = groupName.Substring(groupName.IndexOf('\\') + 1);

            // The member goes to the API as a binary SID, so no name lookup is needed for it;
            // GetBinaryForm fills a buffer of exactly BinaryLength bytes.
            var sid = new SecurityIdentifier(memberSid);
            var sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);

            // Pinned so the garbage collector cannot move the buffer while the native call reads
            // its address from lgrmi0_sid; the finally releases the pin even when the call throws.
            GCHandle pinnedSid = GCHandle.Alloc(sidBytes, GCHandleType.Pinned);
            try
            {
                var member = new Win32Native.LOCALGROUP_MEMBERS_INFO_0 { lgrmi0_sid = pinnedSid.AddrOfPinnedObject() };
                // Level 0 means each entry is a LOCALGROUP_MEMBERS_INFO_0 holding only a SID; one
                // entry is passed, and the null server name targets the local machine. The status
                // is the return value, not the last error, so it goes to Win32Exception as it is.
                int result = Win32Native.NetLocalGroupAddMembers(null, groupName, 0, ref member, 1);
                // Already being a member is what we want, so it counts as success.
                if (result != (int)ERROR_SUCCESS && result != Win32Native.ERROR_MEMBER_IN_ALIAS)
                {
                    throw new Win32Exception(result);
                }
            }
            finally
            {
                pinnedSid.Free();
            }
        }

        /// <summary>
        /// Opens the service with just the rights used here (stop, query, delete), queries its
        /// state, asks a running service to stop and waits for it, then deletes it. Stop problems
        /// only log warnings, and the delete is still attempted. A missing service returns after a
        /// log line, other open, query and delete errors throw, and once open the handle is closed
        /// in the finally.
        /// </summary>
        private static void StopAndDelete(IntPtr scManager, string name, string kind, ILogger logger)
        {
            IntPtr service = Win32Native.OpenService(scManager, name, Win32Native.SERVICE_STOP | Win32Native.SERVICE_QUERY_STATUS | Win32Native.DELETE);
            if (service == IntPtr.Zero)
            {
                // Read straight after the failed call, before logging or any other call can
                // overwrite the last error.
                int error = Marshal.GetLastWin32Error();
                if (error == Win32Native.ERROR_SERVICE_DOES_NOT_EXIST)
                {
                    logger.LogInfo("  {0} [{1}] does not exist.", kind, name);
                    return;
                }

                throw new Win32Exception(error);
            }

            try
            {
                Win32Native.SERVICE_STATUS status;
                if (!Win32Native.QueryServiceStatus(service, out status))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Any state other than stopped gets a stop request.
                if (status.dwCurrentState != Win32Native.SERVICE_STOPPED)
                {
                    logger.LogInfo("  stopping {0}: [{1}]", kind, name);
                    if (Win32Native.ControlService(service, Win32Native.SERVICE_CONTROL_STOP, out status))
                    {
                        // A false result, after the 120 polls, is only logged, and the delete
                        // below still runs.
                        if (!WaitForStopped(service))
                        {
                            logger.LogWarning("  {0} [{1}] did not stop within {2} seconds.", kind, name, ServiceStopTimeoutMilliseconds / 1000);
                        }
                    }
                    else
                    {
                        // ERROR_SERVICE_NOT_ACTIVE means the service stopped between the query and
                        // the control request, which needs no message.
                        int error = Marshal.GetLastWin32Error();
                        // Not fatal: a running service that is deleted goes away when it stops.
                        if (error != Win32Native.ERROR_SERVICE_NOT_ACTIVE)
                        {
                            logger.LogWarning("  Could not stop {0} [{1}]: {2}", kind, name, new Win32Exception(error).Message);
                        }
                    }
                }

                logger.LogInfo("  deleting {0}: [{1}]", kind, name);
                // DeleteService only marks the service; the manager removes it once every handle,
                // including this one, is closed and the service has stopped.
                if (!Win32Native.DeleteService(service))
                {
                    int error = Marshal.GetLastWin32Error();
                    // A service already marked for deletion counts as deleted, so that one error
                    // is logged rather than thrown.
                    if (error != Win32Native.ERROR_SERVICE_MARKED_FOR_DELETE)
                    {
                        throw new Win32Exception(error);
                    }

                    logger.LogInfo("  {0} [{1}] is already marked for deletion.", kind, name);
                }
            }
            finally
            {
                // Closing on every path after a successful open releases this handle, which a
                // pending deletion also waits for.
                Win32Native.CloseServiceHandle(service);
            }
        }

        /// <summary>
        /// Polls instead of waiting on a notification so the wait stays bounded.
        /// </summary>
        private static bool WaitForStopped(IntPtr service)
        {
            // waited grows by the 250 ms sleep of each pass, so there are at most 120 queries; the
            // state is checked before each sleep, so a service that has already stopped returns
            // true without sleeping.
            for (int waited = 0; waited < ServiceStopTimeoutMilliseconds; waited += ServiceStopPollMilliseconds)
            {
                Win32Native.SERVICE_STATUS status;
                if (!Win32Native.QueryServiceStatus(service, out status))
                {
                    // A failed query throws out of the wait, and the finally of StopAndDelete
                    // still closes the handle.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                if (status.dwCurrentState == Win32Native.SERVICE_STOPPED)
                {
                    return true;
                }

                Thread.Sleep(ServiceStopPollMilliseconds);
            }

            return false;
        }

        #region Windows Installer (msi.dll)

        /// <summary>
        /// Values for dwUILevel of MsiSetInternalUI; NoChange keeps the current level.
        /// </summary>
        public enum InstallUILevel
        {
            NoChange = 0,
            Default = 1,
            None = 2,
            Basic = 3,
            Reduced = 4,
            Full = 5,
            // The values below are flags combined with one of the levels above.
            HideCancel = 0x20,
            ProgressOnly = 0x40,
            EndDialog = 0x80,
            SourceResOnly = 0x100
        }

        /// <summary>
        /// The INSTALLSTATE values: MsiQueryProductState returns one as an int and
        /// MsiConfigureProduct takes one as eInstallState. Negative values report errors or an
        /// unknown product, for example -1 for a product that is not known.
        /// </summary>
        public enum PackageInstallState
        {
            NotUsed = -7,
            BadConfig = -6,
            Incomplete = -5,
            SourceAbsent = -4,
            MoreData = -3,
            InvalidArg = -2,
            Unknown = -1,
            Broken = 0,
            Advertised = 1,
            Absent = 2,
            Local = 3,
            Source = 4,
            Default = 5
        }

        /// <summary>
        /// Values for eInstallType of MsiApplyPatch, passed as int.
        /// </summary>
        public enum InstallType
        {
            Default = 0,
            NetworkImage = 1,
            SingleInstance = 2
        }

        /// <summary>
        /// iInstallLevel values for MsiConfigureProduct and MsiConfigureProductEx; Maximum installs
        /// every feature.
        /// </summary>
        public enum InstallLevel
        {
            Default = 0,
            Minimum = 1,
            Maximum = 0xFFFF
        }

        /// <summary>
        /// Each flag is 1 shifted by the INSTALLMESSAGE type it logs.
        /// </summary>
        [Flags]
        public enum InstallLogMode
        {
            FatalExit = 1 << 0,
            Error = 1 << 1,
            Warning = 1 << 2,
            User = 1 << 3,
            Info = 1 << 4,
            ResolveSource = 1 << 6,
            OutOfDiskSpace = 1 << 7,
            ActionStart = 1 << 8,
            ActionData = 1 << 9,
            PropertyDump = 1 << 10,
            CommonData = 1 << 11,
            Verbose = 1 << 12,
            ExtraDebug = 1 << 13,
            LogOnlyOnError = 1 << 14,
            LogPerformance = 1 << 15
        }

        /// <summary>
        /// Bits for dwLogAttributes of MsiEnableLog, passed next to the InstallLogMode bits.
        /// </summary>
        [Flags]
        public enum InstallLogAttributes
        {
            Append = 1 << 0,
            FlushEachLine = 1 << 1
        }

        /// <summary>
        /// The msi.dll imports return Windows error codes as uint, with 0 for success; they are not
        /// marked SetLastError, so the return value is their only error report.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiOpenProduct(string szProduct, out IntPtr hProduct);

        /// <summary>
        /// Each handle from MsiOpenProduct, MsiOpenPackage or MsiOpenPackageEx must be closed with
        /// this.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiCloseHandle(IntPtr hAny);

        /// <summary>
        /// phWnd points to a window handle; IntPtr.Zero keeps the current owner window.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiSetInternalUI(uint dwUILevel, IntPtr phWnd);

        /// <summary>
        /// pcchValueBuf goes in as the buffer size in characters and comes back as the value
        /// length; a buffer that is too small gives ERROR_MORE_DATA and the length needed, not
        /// counting the terminating null.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiGetProductProperty(IntPtr hProduct, string szProperty, StringBuilder lpValueBuf, ref int pcchValueBuf);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiOpenPackage(string szPackagePath, out IntPtr hProduct);

        /// <summary>
        /// Constants.MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE is the flag defined for dwOptions.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiOpenPackageEx(string szPackagePath, uint dwOptions, out IntPtr hProduct);

        /// <summary>
        /// The int result is a PackageInstallState value.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern int MsiQueryProductState(string szProduct);

        /// <summary>
        /// Enumerates the products that share an upgrade code, one index at a time from 0;
        /// lpProductBuf must hold 39 characters for a product code, and ERROR_NO_MORE_ITEMS ends
        /// the loop.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);

        /// <summary>
        /// szInstallPackage names the product to patch; the nint overload below passes null so the
        /// patch goes to every product it applies to.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiApplyPatch(string szPatchPackage, string szInstallPackage, int eInstallType, string szCommandLine);

        // nint: the literal 0 converts to it implicitly (IntPtr does not), and it marshals as a pointer-sized null on x86 and x64.
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiApplyPatch(string szPatchPackage, nint szInstallPackage, int eInstallType, string szCommandLine);

        /// <summary>
        /// szPatchPackages is a semicolon-separated list of patch paths.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiApplyMultiplePatches(string szPatchPackages, string szProductCode, string szPropertiesList);

        /// <summary>
        /// For a null product code: IntPtr.Zero is passed as a null pointer.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiApplyMultiplePatches(string szPatchPackages, IntPtr szProductCode, string szPropertiesList);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiConfigureProduct(string szProduct, int iInstallLevel, int eInstallState);

        /// <summary>
        /// szCommandLine adds property settings in NAME=value form to the configure call.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiConfigureProductEx(string szProduct, int iInstallLevel, int eInstallState, string szCommandLine);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiInstallProduct(string szPackagePath, string szCommandLine);

        /// <summary>
        /// dwLogMode takes InstallLogMode bits and dwLogAttributes takes InstallLogAttributes bits,
        /// both cast to int; a null log file ends logging.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        internal static extern uint MsiEnableLog(int dwLogMode, string szLogFile, int dwLogAttributes);

        #endregion Windows Installer (msi.dll)

        /// <summary>
        /// Raw declarations for the wrappers above; SetLastError = true keeps each failing call's
        /// error for Marshal.GetLastWin32Error.
        /// </summary>
        private static class Win32Native
        {
            internal const byte VER_NT_WORKSTATION = 1;
            internal const int SM_SERVERR2 = 89;

            /// <summary>
            /// Access bits are ORed together when a service is opened, as StopAndDelete does with
            /// stop, query and delete; DELETE is the standard delete right rather than a
            /// service-specific one.
            /// </summary>
            internal const uint SC_MANAGER_CONNECT = 0x0001;
            internal const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
            internal const uint SERVICE_CHANGE_CONFIG = 0x0002;
            internal const uint SERVICE_QUERY_STATUS = 0x0004;
            internal const uint SERVICE_STOP = 0x0020;
            internal const uint DELETE = 0x00010000;
            /// <summary>
            /// SERVICE_NO_CHANGE leaves a numeric setting of ChangeServiceConfig as it is; null
            /// strings do the same for the string settings.
            /// </summary>
            internal const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;
            /// <summary>
            /// SERVICE_CONTROL_STOP is a control code and SERVICE_STOPPED is a state; both are 1,
            /// but they come from separate tables and cannot stand in for each other.
            /// </summary>
            internal const uint SERVICE_CONTROL_STOP = 0x1;
            internal const uint SERVICE_STOPPED = 0x1;

            internal const int ERROR_MEMBER_IN_ALIAS = 1378;
            internal const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
            internal const int ERROR_SERVICE_NOT_ACTIVE = 1062;
            internal const int ERROR_SERVICE_MARKED_FOR_DELETE = 1072;

            /// <summary>
            /// Field order and sizes match the native struct, which GetVersionEx fills in place;
            /// szCSDVersion is an inline buffer of 128 characters whose byte size follows the
            /// CharSet chosen for the call.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct OSVERSIONINFOEX
            {
                public int dwOSVersionInfoSize;
                public int dwMajorVersion;
                public int dwMinorVersion;
                public int dwBuildNumber;
                public int dwPlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;
                public ushort wServicePackMajor;
                public ushort wServicePackMinor;
                public ushort wSuiteMask;
                public byte wProductType;
                public byte wReserved;
            }

            /// <summary>
            /// Filled by QueryServiceStatus and ControlService; only dwCurrentState is read here.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct SERVICE_STATUS
            {
                public uint dwServiceType;
                public uint dwCurrentState;
                public uint dwControlsAccepted;
                public uint dwWin32ExitCode;
                public uint dwServiceSpecificExitCode;
                public uint dwCheckPoint;
                public uint dwWaitHint;
            }

            /// <summary>
            /// Holds only a pointer to a SID, which AddToRemoteDesktopGroup keeps pinned for the
            /// duration of the call.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct LOCALGROUP_MEMBERS_INFO_0
            {
                public IntPtr lgrmi0_sid;
            }

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool GetVersionEx(ref OSVERSIONINFOEX lpVersionInformation);

            /// <summary>
            /// Not marked SetLastError; the result is read only as zero or nonzero.
            /// </summary>
            [DllImport("user32.dll")]
            internal static extern int GetSystemMetrics(int nIndex);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CloseServiceHandle(IntPtr hSCObject);

            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool QueryServiceStatus(IntPtr hService, out SERVICE_STATUS lpServiceStatus);

            /// <summary>
            /// ControlService also writes the latest status into the out struct; StopAndDelete then
            /// polls with WaitForStopped instead of reading it.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool ControlService(IntPtr hService, uint dwControl, out SERVICE_STATUS lpServiceStatus);

            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool DeleteService(IntPtr hService);

            /// <summary>
            /// lpdwTagId is IntPtr.Zero because no tag is wanted back.
            /// </summary>
            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool ChangeServiceConfig(
                IntPtr hService,
                uint dwServiceType,
                uint dwStartType,
                uint dwErrorControl,
                string lpBinaryPathName,
                string lpLoadOrderGroup,
                IntPtr lpdwTagId,
                string lpDependencies,
                string lpServiceStartName,
                string lpPassword,
                string lpDisplayName);

            /// <summary>
            /// netapi32 has only the wide-string form, hence Unicode rather than Auto.
            /// </summary>
            [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
            internal static extern int NetLocalGroupAddMembers(string servername, string groupname, int level, ref LOCALGROUP_MEMBERS_INFO_0 buf, int totalentries);
        }
    }
}
