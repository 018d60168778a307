/*
 * Reads and changes the local Windows host for a VDA install. It detects installed products from
 * registry values and MSI upgrade codes, and caches the OS kind and install location.
 * SaveHdxRegistryConfig exports HDX registry keys to .reg files through regedit and copies single
 * values into a ConfigurationData. RestoreHdxRegistryConfig later imports those files through
 * reg.exe and writes the captured values back, skipping the ones marked absent by -1, 0 or null.
 * HidePendingReboots must run before RestorePendingReboots, because the second only acts on the
 * value the first moved aside. Local groups and users are handled through the ADSI WinNT provider.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Web.Security;
using Unity;
using Microsoft.TeamFoundation.Build.Common;
using Microsoft.TeamFoundation.Common;
using System.Threading;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Obrotro.Ica.Tools.IcaConfiguration.Exceptions;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Obrotro.Ica.Tools.IcaConfiguration.Utils;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    /// <summary>
    /// Class to query information pertaining to the local host.
    /// </summary>
    internal sealed class ConfigurationProvider : IConfigurationProvider
	{
        #region Members
        /// <summary>
        /// Class tag passed as the first argument of every LogFunction call in this class.
        /// </summary>
        private const string ClassName = "ConfigurationProvider";

        /// <summary>
        /// Group that VdaAccessControl ensures exists, either by renaming the older group to this
        /// name or by creating it.
        /// </summary>
        private const string DirectAccessUsersGroupName = "Direct Access Users";

        /// <summary>
        /// Passed to Msi with the full MsiVersion range for presence checks, and also used by
        /// GetInstalledVdaVersions to list every installed VDA version.
        /// </summary>
        private const string BrokerAgentUpgradeCode = "{C5CA087F-BA72-41A1-A469-E137ECB54D2E}";
        private const string IcaWsUpgradeCode = "{C5CA087F-BA72-41A1-A469-E137ECB54D2E}";
        /// <summary>
        /// Upgrade code checked by IsIcaTsInstalled; like the others, any installed version between
        /// MsiVersion.Min and MsiVersion.Max counts.
        /// </summary>
        private const string IcaTsUpgradeCode = "{F5453F83-2C78-40F5-BA36-51B13602758F}";

        /// <summary>
        /// HRESULT compared with the COM error code in AddUserToGroup; a match means the user is
        /// already in the group and is only logged.
        /// </summary>
        private const int ErrorMemberInAlias = unchecked((int)0x80070562);
        /// <summary>
        /// HRESULT compared with COMException.ErrorCode in CreateGroup and FindGroup to tell that
        /// the group does not exist.
        /// </summary>
        private const int ErrorGroupNotFound = unchecked((int)0x800708AC);
        /// <summary>
        /// ADSI UserFlags bits ORed together in AddLocalUser: 0x0001 | 0x0040 | 0x0200 | 0x10000
        /// gives 0x10241.
        /// </summary>
        private const int AdsUfScript = 0x0001;
        private const int AdsUfNormalAccount = 0x0200;
        private const int AdsUfDontExpirePasswd = 0x10000;
        private const int AdsUfPasswdCantChange = 0x0040;

        /// <summary>
        /// Keys are written with the full hive name because regedit /e takes the root key in that
        /// form. The WOW6432Node paths are exported only on a 64-bit OS.
        /// </summary>
        private const string RegKeyHdxFlashHKMLx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Obrotro\\HdxMediaStreamForFlash";
        private const string RegKeyHdxFlashHKLM = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\HdxMediaStreamForFlash";
        /// <summary>
        /// Read from HKEY_CURRENT_USER, so the export holds the settings of whichever account runs
        /// this process.
        /// </summary>
        private const string RegKeyHdxFlashHKCU = "HKEY_CURRENT_USER\\Software\\Obrotro\\HdxMediaStreamForFlash";
        private const string RegKeyHdxAudioHKLMx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Obrotro\\Audio";
        private const string RegKeyHdxAudioHKLM = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\Audio";
        /// <summary>
        /// Terminal Server audio settings of the ica-tcp WinStation, exported with the audio keys.
        /// </summary>
        private const string RegKeyHdxAudioHKLM1 = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Terminal Server\\WinStations\\ica-tcp\\AudioConfig";
        private const string RegKeyHdxAudioHKLM2 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\GroupPolicy\\Defaults\\MultimediaPolicies";
        private const string RegKeyHdxAudioHKLM3 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\GroupPolicy\\Defaults\\VCPolicies";
        /// <summary>
        /// Also under HKEY_CURRENT_USER, so it too depends on the account running the process.
        /// </summary>
        private const string RegKeyHdxPrintingHKU = "HKEY_CURRENT_USER\\Software\\Obrotro\\PrinterProperties";
        private const string RegKeyHdxIcaPrintSettingsHKLM = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\ICA\\PrintingSettings";
        private const string RegKeyHdxPrintHKLM = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\Print";
        private const string RegKeyHdxUniversalPrintDriversHKLM = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\UniversalPrintDrivers";
        private const string RegKeyHdxCtxExceptionHandlerHKLM = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Obrotro\\CtxExceptionHandler";
        private const string RegKeyHdxUniversalPrintDriversHKLMx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Obrotro\\UniversalPrintDrivers";
        private const string RegKeyHdxCtxExceptionHandlerHKLMx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Obrotro\\CtxExceptionHandler";
        /// <summary>
        /// Only a WOW6432Node path exists for this key, so it is saved only when IsX64 is true.
        /// </summary>
        private const string RegKeyHdxXTEConfigHKLMx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Obrotro\\XTEConfig";
        

        // Cached state.
        private bool? _checkInstalledVdaVersion;
        /// <summary>
        /// These five flags are set only by CheckInstalledVdaVersion and never reset. They stay
        /// false until that method has run.
        /// </summary>
        public bool IsBordeauxInstalled;
        public bool IsCorkInstalled;
        public bool IsRhoneInstalled;
        public bool IsAlsaceInstalled;
        public bool IsIbizaInstalled;
        /// <summary>
        /// Null means not computed yet. Once set, the result holds for the life of the instance.
        /// </summary>
        private bool? _isServerOs;
        private bool? _isWorkStationOs;
        /// <summary>
        /// OSVersion queries the OS whenever this equals OS.UnSupportedOS, so an unsupported result
        /// is queried again on each access.
        /// </summary>
        private OS _osVersion;
        /// <summary>
        /// Null means not read yet; an empty string means the key or value was absent. Both cases
        /// end up cached.
        /// </summary>
        private string _installLocation;
        /// <summary>
        /// Kept so helpers such as Msi and FirewallConfiguration get the same container.
        /// </summary>
        private readonly IUnityContainer _container;
        private readonly ILogger _logger;
        private readonly Msi _msi;
        /// <summary>
        /// Known VDA versions. CheckInstalledVdaVersion compares each installed version with these
        /// by ToUInt32 and sets the matching Is…Installed flag.
        /// </summary>
        private readonly MsiVersion _bordeauxVersion = MsiVersion.FromString("4.0.4094");
        private readonly MsiVersion _corkVersion = MsiVersion.FromString("5.0.0");
        private readonly MsiVersion _rhoneVersion = MsiVersion.FromString("5.0.79");
        private readonly MsiVersion _alsaceVersion = MsiVersion.FromString("5.5.0");
        private readonly MsiVersion _ibizaVersion = MsiVersion.FromString("5.5.100");
        /// <summary>
        /// Base keys opened with an explicit view, so reads and writes through them reach the
        /// 64-bit or 32-bit hive whatever the bitness of this process.
        /// </summary>
        private RegistryKey Registrykey64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private RegistryKey Registrykey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

        /// <summary>
        /// regedit.exe is used to export keys in SaveRegistry, and reg.exe to import them in
        /// RestoreHdxRegistryConfig. Both paths are built from the windir variable of this process.
        /// </summary>
        private string RegeditExePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "regedit.exe");
        private string RegExePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), @"System32\reg.exe");
        /// <summary>
        /// Export files go to the machine windir\Temp, named after the running executable plus a
        /// suffix. For a program started as C:\tools\IcaConfig.exe with windir C:\Windows, this
        /// gives C:\Windows\Temp\IcaConfig.hdxFlashHKLMx64.reg.
        /// </summary>
        private string HdxFlashHKLMx64FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxFlashHKLMx64.reg");
        /// <summary>
        /// This file receives the export of the HKLM Flash key.
        /// </summary>
        private string HdxFlashHKLMFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxFlashHKLM.reg");
        /// <summary>
        /// The same naming pattern applies to each export file below; only the suffix differs, so
        /// every key gets its own file.
        /// </summary>
        private string HdxFlashHKCUFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxFlashHKCU.reg");
        private string HdxAudioHKLMx64FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxAudioHKLMx64.reg");
        private string HdxAudioHKLMFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxAudioHKLM.reg");
        private string HdxAudioHKLM1FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxAudioHKLM1.reg");
        private string HdxAudioHKLM2FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxAudioHKLM2.reg");
        private string HdxAudioHKLM3FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxAudioHKLM3.reg");
        /// <summary>
        /// Receives the export of the PrinterProperties key from the current user hive.
        /// </summary>
        private string HdxPrintingHKUFielPath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxPrintingHKU.reg");
        private string HdxIcaPrintSettingsFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxIcaPrintSettingsHKLM.reg");
        private string HdxPrintFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxPrintHKLM.reg");
        private string HdxUniversalPrintDriversFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxUniversalPrintDriversHKLM.reg");
        private string HdxCtxExceptionHandlerFilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxCtxExceptionHandlerHKLM.reg");
        private string HdxUniversalPrintDriversx64FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxUniversalPrintDriversHKLMx64.reg");
        private string HdxCtxExceptionHandlerx64FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxCtxExceptionHandlerHKLMx64.reg");
        private string HdxXTEConfigx64FilePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine) + @"\Temp", System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]) + @".hdxXTEConfigHKLMx64.reg");
		#endregion

		#region Constructor
		/// <summary>
		/// The logger is resolved from the container here, so ILogger must be registered before
		/// construction. Msi gets the same container.
		/// </summary>
		public ConfigurationProvider(IUnityContainer container)
		{
			_container = container;
			_logger=_container.Resolve<ILogger>();
			_msi=new Msi(_container);
		}
		#endregion

		#region Properties

		#region OS Info

		/// <summary>
		/// Reports the bitness of the OS, not of this process, so a 32-bit process on 64-bit
		/// Windows still gets true.
		/// </summary>
		public static bool IsX64()
		{
			return Environment.Is64BitOperatingSystem;
		}

		/// <summary>
		/// The exact opposite of IsX64.
		/// </summary>
		public static bool IsX86()
		{
			return !Environment.Is64BitOperatingSystem;
		}

        /// <summary>
        /// Not cached: each access reads the ProductInstalled value under the VDA key again. On a
        /// 64-bit OS it uses the PInvoke registry wrapper on the 32-bit view; otherwise it uses the
        /// managed registry.
        /// </summary>
        public bool IsIcaInstalled
        {
            get
            {
                bool returnValue = false;
                using (IFunctionLogger<bool> functionLog = _logger.LogFunction<bool>(ClassName, "IsIcaInstalled"))
                {
                    if (IsX64())
                    {
						PInvoke.Registry registry = new PInvoke.Registry();
						using (PInvoke.RegistryKey hkmlx64Key = registry.OpenHive(RegistryHive.LocalMachine, RegistryView.Registry32))
                        {
                            try
                            { 
                                // Opened read-only. If the key is missing the result stays false,
                                // and nothing is logged about the value.
                                PInvoke.RegistryKey icaKey = hkmlx64Key.OpenSubKey(Strings.RegKey_VirtualDesktopAgent, false);
                                if (icaKey != null)
                                {
									string productInstalled = icaKey.GetValue(Strings.KeyName_ProductInstalled);
									_logger.LogInfo("KeyName_ProductInstalled is " + productInstalled);
                                    // Convert.ToInt16 turns a null string into 0 and throws
                                    // FormatException on non-numeric text. The catch below logs
                                    // that and rethrows it. The result is true only when the
                                    // number equals Product.ICA.
                                    returnValue = functionLog.ReturnValue = Convert.ToInt16(productInstalled) == (int) Product.ICA;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The error is logged here and rethrown unchanged, so callers
                                // still see the failure.
                                _logger.LogException(ex);
                                throw;
                            }
                        }
                    }
                    else
                    {
                        // A 32-bit OS has only one registry view, so the default managed view is
                        // read.
                        using (RegistryKey icaKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_VirtualDesktopAgent, RegistryKeyPermissionCheck.ReadSubTree)) 
                        {
                            int ProductInstalled = -1;
                            if (icaKey != null)
                            {
                                // -1 stands for a missing value and never equals Product.ICA. A
                                // value stored as something other than a DWORD makes the unboxing
                                // cast throw.
                                ProductInstalled = (int)icaKey.GetValue(Strings.KeyName_ProductInstalled, -1);
                            }
                            _logger.LogInfo("KeyName_ProductInstalled is " + ProductInstalled.ToString());
                            returnValue = functionLog.ReturnValue = ProductInstalled == (int)Product.ICA;
                        }
                    }
                }

                return returnValue;
            }
        }

        public bool IsBrokerAgentInstalled()
		{
            // True when any version of the product with this upgrade code is installed.
            return _msi.IsUpgradeCodeInstalled(BrokerAgentUpgradeCode, MsiVersion.Min, MsiVersion.Max);
		}

        public bool IsIcaWsInstalled()
        {
            return _msi.IsUpgradeCodeInstalled(IcaWsUpgradeCode, MsiVersion.Min, MsiVersion.Max);
        }

        public bool IsIcaTsInstalled()
        {
            return _msi.IsUpgradeCodeInstalled(IcaTsUpgradeCode, MsiVersion.Min, MsiVersion.Max);
        }

        /// <summary>
        /// Returns a new list on each call, filled by Msi with every installed version found for
        /// the broker agent upgrade code. An empty list means none was found.
        /// </summary>
        public List<MsiVersion> GetInstalledVdaVersions()
        {
            var installedMsiVersions = new List<MsiVersion>();
            _msi.GetInstalledVersions(BrokerAgentUpgradeCode, installedMsiVersions);
            return installedMsiVersions;
        }

        /// <summary>
        /// Runs its work at most once per instance. It maps each installed VDA version to one of
        /// the Is…Installed flags and logs versions it does not know.
        /// </summary>
        public void CheckInstalledVdaVersion()
        {
            if (!_checkInstalledVdaVersion.HasValue)
            {
                // Set to true to block recursive calls while determining if these flags are in the registry.
                _checkInstalledVdaVersion = true;

                // The list is read before the logging scope opens, so its lookup is not recorded
                // under this function.
                IList<MsiVersion> installedMsiVersions = GetInstalledVdaVersions();

                using (_logger.LogFunction(ClassName, "CheckInstalledVdaVersion"))
                {
                    // Log a warning if no VDA install is detected.
                    if (installedMsiVersions.Count == 0)
                    {
                        // Nothing is set in this case, so all Is…Installed flags stay false.
                        _logger.LogInfo("No VDA Installation detected.");
                    }
                    else if (installedMsiVersions.Count > 1)
                    {
                        // This is an unexpected condition that should be fixed accordingly.
                        _logger.LogError(installedMsiVersions.Count.ToString() + " VDA Installations detected.");
                    }

                    // Iterate all the versions found in the registry.
                    foreach (MsiVersion version in installedMsiVersions)
                    {
                        // Setup internal flags using version numbers.
                        if (version.ToUInt32() == _bordeauxVersion.ToUInt32())
                        {
                            // Each version matches at most one branch. When several versions are
                            // installed, several flags can end up true.
                            IsBordeauxInstalled = true;
                        }
                        else if (version.ToUInt32() == _corkVersion.ToUInt32())
                        {
                            IsCorkInstalled = true;
                        }
                        else if (version.ToUInt32() == _rhoneVersion.ToUInt32())
                        {
                            IsRhoneInstalled = true;
                        }
                        else if (version.ToUInt32() == _alsaceVersion.ToUInt32())
                        {
                            IsAlsaceInstalled = true;
                        }
                        else if (version.ToUInt32() == _ibizaVersion.ToUInt32())
                        {
                            IsIbizaInstalled = true;
                        }
                        else
                        {
                            // This would be unexpected and the code would have to be enhanced accordingly.
                            _logger.LogError("Unknown Vda version " + version);
                        }

                        // Logged for every version, including the unknown ones reported just
                        // above.
                        _logger.LogInfo("Vda version {0} is installed.", version);
                    }
                }
            }
        }

		/// <summary>
		/// Computed once from OSVersion and cached. Only the five listed server releases count;
		/// every other value, unsupported included, gives false.
		/// </summary>
		public bool IsServerOs
		{
			get
			{
				if (!_isServerOs.HasValue)
				{
					using (IFunctionLogger<bool> functionLog = _logger.LogFunction<bool>(ClassName, "IsServerOs"))
					{
						OS os = OSVersion;

						_isServerOs = false;
                        if (os == OS.WindowsServer2003 || os == OS.WindowsServer2003R2 || os == OS.Windows2000Server || os == OS.WindowsServer2008R2 || os == OS.Windows8Server)
						{
							_isServerOs = true;
						}
						// The nullable is turned into a plain bool for the function log. Here it
						// is always set, so this is its value.
						functionLog.ReturnValue = _isServerOs == true;

					}
				}
				// Comparing with true turns the cached nullable into a bool; null would read as
				// false.
				return _isServerOs == true;
			}
		}

		/// <summary>
		/// Cached the same way as IsServerOs. An OS in neither list makes both properties false.
		/// </summary>
		public bool IsWorkStationOs
		{
			get
			{
				if (!_isWorkStationOs.HasValue)
				{
					using (IFunctionLogger<bool> functionLog = _logger.LogFunction<bool>(ClassName, "IsWorkStationOs"))
					{
						OS os = OSVersion;

						_isWorkStationOs = false;
						switch (os)
						{
                            case OS.WindowsXP:
                            case OS.WindowsVista:
                            case OS.Windows7:
                            case OS.Windows8:
								// XP, Vista, 7 and 8 share this branch; any other OS leaves the
								// cached value false.
								_isWorkStationOs = true;
								break;
						}
						functionLog.ReturnValue = _isWorkStationOs == true;
					}
				}
				return _isWorkStationOs == true;
			}
		}

		/// <summary>
		/// Lazily filled from GetVersionEx through the PInvoke wrapper, with the query logged the
		/// first time.
		/// </summary>
		public OS OSVersion
		{
			get
			{
				if (_osVersion == OS.UnSupportedOS)
				{
					using (IFunctionLogger<OS> functionLog = _logger.LogFunction<OS>(ClassName, "OSVersion"))
					{
						// One assignment fills both the cache and the logged return value.
						functionLog.ReturnValue = _osVersion = PInvoke.UnsafeNativeWindowsMethods.GetVersionEx();
					}
				}
				return _osVersion;
			}
		}
		#endregion OS Info

		/// <summary>
		/// A property despite its name. The result is cached, and the empty-string default is
		/// stored before the registry is read, so a missing key is not looked up again.
		/// </summary>
		public string GetInstallLocation
		{
			get
			{
				if (_installLocation == null)
				{
					using (IFunctionLogger<string> functionLog = _logger.LogFunction<string>(ClassName, "GetInstallLocation"))
					{
						_installLocation = String.Empty;
                        using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_InstallData, RegistryKeyPermissionCheck.ReadSubTree)) 
						{
							if (key != null)
							{
								// A missing value gives the empty default. A value that is not a
								// string makes the cast throw.
								_installLocation = (string) key.GetValue(Strings.KeyName_Location, String.Empty);
							}
							functionLog.ReturnValue = _installLocation;
						}
					}
				}
				return _installLocation;
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Hide the PendingFileRenameOperations registry value so a reboot is not prompted by Windows installer
		/// when certain registry keys are queried. Windows installer
		/// calls this Registry API to check if system is pending a reboot which May affect the installation.
		/// </summary>
		public void HidePendingReboots()
		{
            // Opened read-write, since the value is moved. If the Session Manager key is missing,
            // nothing happens.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_SessionManager, RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				if (key == null)
				{
					return;
				}
				// The as cast makes a value that is not a multi-string count as absent, so it is
				// left in place.
				var value = key.GetValue(Strings.RegValueName_PendingFileRenameOperations) as string[];
				if (value != null)
				{
					// The copy is written before the original is deleted, so a failure between the
					// two steps leaves both names rather than losing the entries.
					key.SetValue(Strings.RegValueName_PrevPendingFileRenameOperations, value, RegistryValueKind.MultiString);
					key.DeleteValue(Strings.RegValueName_PendingFileRenameOperations);
				}
			}
		}

		/// <summary>
		/// Restore PendingFileRenameOperations registry value post VDA configuration process.
		/// This is to be invoked after got done with the registry access that need to be hidden.
		/// Just restore back the value.
		/// </summary>
		public void RestorePendingReboots()
		{
            // Undoes HidePendingReboots. Without a saved copy the key is left unchanged.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_SessionManager, RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				if (key == null)
				{
					return;
				}
				// Both names are read because new rename operations may have been queued while the
				// value was hidden.
				var prevValue = key.GetValue(Strings.RegValueName_PrevPendingFileRenameOperations) as string[];
				var currValue = key.GetValue(Strings.RegValueName_PendingFileRenameOperations) as string[];
				if (prevValue != null)
				{
					if (currValue != null)
					{
						// Saved entries come first and the newer ones are appended. For example,
						// saved [A, B] and current [C] become [A, B, C].
						prevValue = prevValue.Concat(currValue).ToArray();
					}
					key.SetValue(Strings.RegValueName_PendingFileRenameOperations, prevValue, RegistryValueKind.MultiString);
					// The saved copy is removed only after the merged value is written.
					key.DeleteValue(Strings.RegValueName_PrevPendingFileRenameOperations);
				}
			}
		}


		/// <summary>
		/// Adding port ex: 1494 to firewall configuration exceptions.
		/// </summary>
		public void OpenFirewallPorts(string port,
									  string portFriendlyName,
									  string portFriendlyDescription,
									  NET_FW_IP_PROTOCOL_ protocol,
									  string groupName = null)
		{
			// The port, friendly name and description are recorded in the function log; the
			// protocol and group are not.
			using (_logger.LogFunction(ClassName, "OpenFirewallPorts",
			() => port,
			() => portFriendlyName,
			() => portFriendlyDescription
										  ))
			{
				// The firewall helper is disposed as soon as the rule is added.
				using (FirewallConfiguration firewallConfiguration=new FirewallConfiguration(_container))
				{
					if (groupName == null)
					{
						// A null group name falls back to the default firewall group.
						groupName = Strings.AdvFirewallGroupName;
					}

					// Only an inbound rule is added for the given port and protocol.
					firewallConfiguration.AddPortException(
						portFriendlyName,
						portFriendlyDescription,
						port,
						protocol,
						groupName,
						NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN);

					_logger.LogInfo("{0} {1} {2}: New Port specified is opened in firewall and enabled",
									portFriendlyName, port, protocol.ToString());
				}
			}
		}

		/// <summary>
		/// Printing VDA configuration.
		/// </summary>
		/// <param name="preferences">The preferences.</param>
		public void PrintConfiguration(ConfigurationData preferences)
		{
            // Logs the detected state for diagnostics. The version list is read here separately
            // from the read done inside CheckInstalledVdaVersion.
            IList<MsiVersion> installedMsiVersions = GetInstalledVdaVersions();

            // The install location comes from the cached GetInstallLocation property, so the
            // registry is read at most once.
            _logger.LogInfo("Install Location is" + GetInstallLocation);
            _logger.LogInfo("IsBrokerAgentInstalled is " + IsBrokerAgentInstalled().ToString());
			_logger.LogInfo("IsServerOs is " + IsServerOs.ToString());
			_logger.LogInfo("IsWorkStationOs is " + IsWorkStationOs.ToString());
            _logger.LogInfo("installedVersions count is " + installedMsiVersions.Count.ToString());

            foreach (MsiVersion version in installedMsiVersions)
            {
                _logger.LogInfo("Vda version {0} is installed.", version);
            }

            // Must come before the flag logging below, because the flags are filled only by this
            // call. If it already ran earlier, it does nothing here.
            CheckInstalledVdaVersion();

			_logger.LogInfo("IsBordeauxInstalled is " + IsBordeauxInstalled.ToString());
			_logger.LogInfo("IsCorkInstalled is " + IsCorkInstalled.ToString());
			_logger.LogInfo("IsRhoneInstalled is " + IsRhoneInstalled.ToString());
			_logger.LogInfo("IsAlsaceInstalled is " + IsAlsaceInstalled.ToString());
			_logger.LogInfo("IsIbizaInstalled is " + IsIbizaInstalled.ToString());
			// preferences itself must not be null; only its file list is checked.
			if (preferences.HdxRegistryConfigFiles != null)
			{
				foreach (var filePath in preferences.HdxRegistryConfigFiles)
				{
					_logger.LogInfo("Hdx Reg file: " + filePath);
				}
			}
			// Shows the flag that RestoreObrotroFiles later reads from the same ConfigurationData.
			_logger.LogInfo("ObrotroFilesPresent is " + preferences.ObrotroFilesPresent.ToString());
		}

		/// <summary>
		/// Ensures the Direct Access Users group exists.
		/// </summary>
		public void VdaAccessControl()
		{

			// Makes sure the Direct Access Users group exists. An existing group is kept, the
			// older group is renamed if present, and otherwise a new group is created.
			using (_logger.LogFunction(ClassName, "VDAAccessControl"))
			{
				try
				{
					//Initially name was "Direct Access RDP Administratos", later on 
					//as part of bordeaux we are renaming to "Direct Acces Users"
					var groupDirectAccessUsers = FindGroup(DirectAccessUsersGroupName);
					// FindGroup returns null both for a missing group and for any other lookup
					// failure.
					if (groupDirectAccessUsers == null)
					{
						// Fallback to the older group name, so its existing entry is reused by
						// renaming instead of adding a second group.
						var groupDirectRdpAccessAdministrators = FindGroup(Strings.DirectRDPAccessAdministratorsGroupName);
						if (groupDirectRdpAccessAdministrators != null)
						{
							_logger.LogInfo("Rename '" + Strings.DirectRDPAccessAdministratorsGroupName +
											"' group to 'Direct Access Users'");
							// Rename alone is not saved; CommitChanges writes it to the local
							// account store.
							groupDirectRdpAccessAdministrators.Rename(DirectAccessUsersGroupName);
							groupDirectRdpAccessAdministrators.CommitChanges();
						}
						else
						{
							// CreateGroup looks the group up again itself and creates it only when
							// the lookup reports it missing.
							CreateGroup(DirectAccessUsersGroupName,
										Strings.DirectAccessUsersGroupDescription);
						}
					}
					else
					{
						_logger.LogInfo("Group '" + DirectAccessUsersGroupName + "' already exists.");
					}
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// The exception is logged and then passed on to the caller.
					throw ex;
				}
			}
		}


		/// <summary>
		/// Restore the registry keys.
		/// </summary>
		public void RestoreHdxRegistryConfig(string[] filesList, ConfigurationData data)
		{
			// First imports the .reg files written by SaveHdxRegistryConfig, then writes back the
			// single values stored in data. Values marked absent by -1, 0 or null are skipped.
			using (_logger.LogFunction(ClassName, "RestoreHdxRegistryConfig"))
			{
				if (filesList != null)
				{
					foreach (var filepath in filesList)
					{
						// Paths whose file is missing are skipped without a log entry.
						if (File.Exists(filepath))
						{
							_logger.LogInfo("Restoring " + filepath);
							// Each import runs reg.exe with /reg:64 and a one-minute limit. The
							// .reg files carry full key paths, WOW6432Node included.
							ShellUtil.RunProcess(RegExePath, " import \"" + filepath + "\" /reg:64 ", Environment.CurrentDirectory, TimeSpan.FromMinutes(1));
						}
					}
				}

				try
				{
					RegistryKey key = null;

					// Written without any check. SaveHdxRegistryConfig always fills these two,
					// falling back to 10 and 99. Registry.SetValue creates the key if it is
					// missing.
					Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Obrotro", "AnonymousUserIdleTime", data.AnonymousUserIdleTime);
					Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Obrotro", "MaxAnonymousUsers", data.MaxAnonymousUsers);
					// -1 is the marker SaveHdxRegistryConfig stores when the icawd key or this
					// value was absent.
					if (data.SSLEnabled != -1)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLEnabled, data.SSLEnabled);
					}
					if (data.SSLCipherSuite != -1)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLCipherSuite, data.SSLCipherSuite);
					}
					if (data.SSLMinVersion != -1)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLMinVersion, data.SSLMinVersion);
					}

					if (data.SSLPort != -1)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLPort, data.SSLPort);
					}

					// Null is the marker for an absent thumbprint; otherwise the bytes are written
					// back as REG_BINARY.
					if (data.SSLThumbprint != null)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLThumbprint, data.SSLThumbprint, RegistryValueKind.Binary);
					}

					// For both video memory values, 0 means not captured, so a real stored 0 is
					// not written back.
					if (data.vbdenum_MaxVideoMemoryBytes != 0)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\vbdenum", "MaxVideoMemoryBytes", data.vbdenum_MaxVideoMemoryBytes);
					}
					if (data.vd3d_MaxVideoMemoryBytes != 0)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\vd3d", "MaxVideoMemoryBytes", data.vd3d_MaxVideoMemoryBytes);
					}

					// Null means the value was absent at save time; it is written back as REG_SZ.
					if (data.RegLogoffCheckSysModules != null)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_LogoffCheckSysModules, data.RegLogoffCheckSysModules, RegistryValueKind.String);
					}

					// Save stores -1 when the value is absent, so every captured value, 0
					// included, passes this check.
					if (data.RegSeamlessFlags >= 0)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_SeamlessFlags, data.RegSeamlessFlags);
					}

					// 0 serves as the not-captured marker here, since save leaves the field
					// untouched when the value is absent.
					if (data.LogoffCheckerStartupDelayInSeconds != 0)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_LogoffCheckerStartupDelayInSeconds, data.LogoffCheckerStartupDelayInSeconds);
					}

					if (data.ApplicationLaunchWaitTimeoutMS >= 0)
					{
						Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_ApplicationLaunchWaitTimeoutMS, data.ApplicationLaunchWaitTimeoutMS);
					}

					if (data.SmartCardHookFlag != -1)
					{
						// Opened writable in the 64-bit view. If the subkey is gone, OpenSubKey
						// returns null and the next call throws. The catch at the end logs it, and
						// the later values in this block are not written.
						key = Registrykey64.OpenSubKey(Strings.RegKey_SmartCardHook, true);
						key.SetValue(Strings.RegValueName_SmartCardHookFlag, data.SmartCardHookFlag);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_SmartCardHook, Strings.RegValueName_SmartCardHookFlag, data.SmartCardHookFlag);
						key.Close();
					}

					if (data.ObrotroDoD != -1)
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_AdapterMerits, true);
						key.SetValue(Strings.RegValueName_ObrotroDoD, data.ObrotroDoD);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_AdapterMerits, Strings.RegValueName_ObrotroDoD, data.ObrotroDoD);
						key.Close();
					}

					if (data.EnableVistaMousePointers != -1)
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_PortICA, true);
						key.SetValue(Strings.RegValueName_EnableVistaMousePointers, data.EnableVistaMousePointers);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_PortICA, Strings.RegValueName_EnableVistaMousePointers, data.EnableVistaMousePointers);
						key.Close();
					}

					if (data.EnforceUserPolicyEvaluationSuccess != -1)
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_IcaGroupPolicy, true);
						key.SetValue(Strings.RegValueName_EnforceUserPolicyEvaluationSuccess, data.EnforceUserPolicyEvaluationSuccess);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_IcaGroupPolicy, Strings.RegValueName_EnforceUserPolicyEvaluationSuccess, data.EnforceUserPolicyEvaluationSuccess);
						key.Close();
					}

					if (data.SaveRsopToFile != -1)
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, true);
						key.SetValue(Strings.RegValueName_SaveRsopToFile, data.SaveRsopToFile);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_GroupPolicy, Strings.RegValueName_SaveRsopToFile, data.SaveRsopToFile);
						key.Close();
					}

					if (data.SaveRsopToMemory != -1)
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, true);
						key.SetValue(Strings.RegValueName_SaveRsopToMemory, data.SaveRsopToMemory);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_GroupPolicy, Strings.RegValueName_SaveRsopToMemory, data.SaveRsopToMemory);
						key.Close();
					}

					if (data.SaveRsopToRegistry != -1)
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, true);
						key.SetValue(Strings.RegValueName_SaveRsopToRegistry, data.SaveRsopToRegistry);
						_logger.LogInfo("Registry key:{0}, value name:{1}, value:{2} restored", Strings.RegKey_GroupPolicy, Strings.RegValueName_SaveRsopToRegistry, data.SaveRsopToRegistry);
						key.Close();
					}

					if (data.SetDisplayRequiredMode != -1)
					{
						// The value goes back to the view that matches the OS architecture, the one
						// that the save reads first.
						if (IsX64())
							key = Registrykey64.OpenSubKey(Strings.RegKey_Graphics, true);
						else
							key = Registrykey32.OpenSubKey(Strings.RegKey_Graphics, true);

						// Written as a DWORD to whichever view was chosen just above.
						key.SetValue(Strings.RegValueName_SetDisplayRequiredMode, data.SetDisplayRequiredMode);
						_logger.LogInfo("Valuename:{0} under registry key:{1} will be restored to:{2}", Strings.RegValueName_SetDisplayRequiredMode, Strings.RegKey_Graphics, data.SetDisplayRequiredMode);
						key.Close();
					}

				}
				catch (Exception ex)
				{
					// Errors in the value writes are logged and not rethrown, so the caller gets
					// no sign that later values were skipped.
					_logger.LogException(ex);
				}

			}

		}

		/// <summary>
		/// Restores Obrotro Files back to logoff checker.
		/// </summary>
		public void RestoreObrotroFiles(bool obrotroFilesPresent)
		{
			// Adds the executable name to the comma-separated LogoffCheckSysModules value. It does
			// so only when obrotroFilesPresent says it was there before.
			if (obrotroFilesPresent == false)
			{
				return;
			}
			try
			{
				RegistryKey key;
				// The key is created when missing and opened writable otherwise. Either way it is
				// disposed by the using block below.
				if (DoesKeyExist(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules) == false)
				{
					key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				else
				{
					key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, true);
				}

				using (key)
				{
                    // Covers a failed CreateSubKey or OpenSubKey; nothing is written then.
                    if (key == null)
                    {
                        return;
                    }

                    string value = key.GetValue(Strings.RegValueName_LogoffCheckSysModules) as string;

					if (String.IsNullOrEmpty(value))
					{
						value = Strings.ObrotroFilesExeName;
					}
					else if (value.Contains(Strings.ObrotroFilesExeName))
					{
						return;//The reg value is already there.
					}
					else
					{
						// Appended after a comma. For example, "a.exe" becomes "a.exe," followed
						// by the name.
						value = value + "," + Strings.ObrotroFilesExeName;
					}

					key.SetValue(Strings.RegValueName_LogoffCheckSysModules, value, RegistryValueKind.String);
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so a failed restore here does not stop the
				// caller.
				_logger.LogException(ex);
			}
		}

		/// <summary>
		/// regedit /e exports the key with all its subkeys to filePath. The path is added to the
		/// list without checking the export result; RestoreHdxRegistryConfig skips files that do
		/// not exist.
		/// </summary>
		private void SaveRegistry(string regKey, string filePath, List<string> filesList)
		{
			var command = "/e \"" + filePath + "\" \"" + regKey + "\" ";
			ShellUtil.RunProcess(RegeditExePath, command, Environment.CurrentDirectory, TimeSpan.FromMinutes(1));
			filesList.Add(filePath);
			_logger.LogInfo("Saving registry configuration " + filePath);
		}
		/// <summary>
		/// Save the registry keys.
		/// </summary>
		public void SaveHdxRegistryConfig(List<string> filesList, ConfigurationData data)
		{
			// Appends each export path to filesList and fills data with the single values. Where a
			// value is absent, -1 or null is stored so RestoreHdxRegistryConfig skips it; a few
			// fields are left untouched instead.
			using (_logger.LogFunction(ClassName, "SaveHdxRegistryConfig"))
			{
				try
				{
					RegistryKey key = null;

					// The WOW6432Node keys, XTEConfig among them, exist only on a 64-bit OS.
					if (IsX64())
					{
						SaveRegistry(RegKeyHdxFlashHKMLx64, HdxFlashHKLMx64FilePath, filesList);
						SaveRegistry(RegKeyHdxAudioHKLMx64, HdxAudioHKLMx64FilePath, filesList);
						SaveRegistry(RegKeyHdxCtxExceptionHandlerHKLMx64, HdxCtxExceptionHandlerx64FilePath, filesList);
						SaveRegistry(RegKeyHdxXTEConfigHKLMx64, HdxXTEConfigx64FilePath, filesList);
						SaveRegistry(RegKeyHdxUniversalPrintDriversHKLMx64, HdxUniversalPrintDriversx64FilePath, filesList);
					}

					SaveRegistry(RegKeyHdxFlashHKLM, HdxFlashHKLMFilePath, filesList);
					SaveRegistry(RegKeyHdxFlashHKCU, HdxFlashHKCUFilePath, filesList);
					SaveRegistry(RegKeyHdxAudioHKLM, HdxAudioHKLMFilePath, filesList);
					SaveRegistry(RegKeyHdxAudioHKLM1, HdxAudioHKLM1FilePath, filesList);
					SaveRegistry(RegKeyHdxAudioHKLM2, HdxAudioHKLM2FilePath, filesList);
					SaveRegistry(RegKeyHdxAudioHKLM3, HdxAudioHKLM3FilePath, filesList);
					SaveRegistry(RegKeyHdxPrintingHKU, HdxPrintingHKUFielPath, filesList);
					SaveRegistry(RegKeyHdxIcaPrintSettingsHKLM, HdxIcaPrintSettingsFilePath, filesList);
					SaveRegistry(RegKeyHdxPrintHKLM, HdxPrintFilePath, filesList);
					SaveRegistry(RegKeyHdxUniversalPrintDriversHKLM, HdxUniversalPrintDriversFilePath, filesList);
					SaveRegistry(RegKeyHdxCtxExceptionHandlerHKLM, HdxCtxExceptionHandlerFilePath, filesList);

					// When a value or its key is absent, the defaults 10 and 99 are stored and later
					// written back by the restore path.
					data.AnonymousUserIdleTime = (int) (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Obrotro", "AnonymousUserIdleTime", 10) ?? 10);
					// Registry.GetValue returns the given default when only the value is missing,
					// and null when the key itself is missing. The ?? supplies the default in that
					// second case.
					data.MaxAnonymousUsers = (int) (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Obrotro", "MaxAnonymousUsers", 99) ?? 99);

					// Read only when the check helper finds the value; otherwise the field keeps
					// whatever data already held.
					if (checkregLogoffCheckSysModules())
						data.RegLogoffCheckSysModules = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_LogoffCheckSysModules, null).ToString();

					// -1 marks the value as absent. Restore writes only values of 0 or more, so 0
					// is kept.
					if (checkApplicationLaunchWaitTimeoutMS())
						data.ApplicationLaunchWaitTimeoutMS = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_ApplicationLaunchWaitTimeoutMS, 0);
					else
						data.ApplicationLaunchWaitTimeoutMS = -1;

					// The same -1 rule as the timeout above, tested with >= 0 on restore.
					if (checkregSeamlessFlags())
						data.RegSeamlessFlags = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_SeamlessFlags, 0);
					else
						data.RegSeamlessFlags = -1;

					// With no else branch, an absent value leaves the field unchanged; restore
					// treats 0 as absent.
					if (checkregLogoffCheckerStartupDelayInSeconds())
						data.LogoffCheckerStartupDelayInSeconds = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI", Strings.RegValueName_LogoffCheckerStartupDelayInSeconds, 0);

					// The check confirms only the key. Each value inside falls back to -1 on its
					// own, or to null for the thumbprint.
					if (checkicawdregistrykeypresent())
					{
						// A value that exists but is not a DWORD makes the int cast throw; the
						// catch below prints and rethrows it.
						data.SSLEnabled = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLEnabled, -1);
						data.SSLCipherSuite = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLCipherSuite, -1);
						data.SSLMinVersion = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLMinVersion, -1);
						data.SSLPort = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLPort, -1);
						data.SSLThumbprint = (byte[]) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd", Strings.RegValueName_SSLThumbprint, null);
					}
					else
					{
						data.SSLEnabled = -1;
						data.SSLCipherSuite = -1;
						data.SSLMinVersion = -1;
						data.SSLPort = -1;
						data.SSLThumbprint = null;
					}

					// Read only when the value exists. There is no else, so an absent value leaves
					// the field as it was.
					if (checkvbdenumregistrypresent())
					{
						data.vbdenum_MaxVideoMemoryBytes = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\vbdenum", "MaxVideoMemoryBytes", 0);
					}

					if (checkvd3dregistrypresent())
					{
						data.vd3d_MaxVideoMemoryBytes = (int) Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\vd3d", "MaxVideoMemoryBytes", 0);
					}

					// The helper confirms both the key and the value in the 64-bit view before the
					// key is opened again read-only to fetch the value.
					if (checkregSmartCardHookFlagValuePresent())
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_SmartCardHook, false);
						// Unboxed straight to int, so the value must be a DWORD.
						data.SmartCardHookFlag = (int) key.GetValue(Strings.RegValueName_SmartCardHookFlag);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_SmartCardHook, Strings.RegValueName_SmartCardHookFlag, data.SmartCardHookFlag);
						key.Close();
					}
					else
					{
						data.SmartCardHookFlag = -1;
					}

					if (checkregObrotroDoDValuePresent())
					{
						// The same read pattern is used for the other 64-bit view values below,
						// each with its own -1 fallback.
						key = Registrykey64.OpenSubKey(Strings.RegKey_AdapterMerits, false);
						data.ObrotroDoD = (int) key.GetValue(Strings.RegValueName_ObrotroDoD);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_AdapterMerits, Strings.RegValueName_ObrotroDoD, data.ObrotroDoD);
						key.Close();
					}
					else
					{
						data.ObrotroDoD = -1;
					}

					if (checkregEnableVistaMousePointersValuePresent())
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_PortICA, false);
						data.EnableVistaMousePointers = (int) key.GetValue(Strings.RegValueName_EnableVistaMousePointers);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_PortICA, Strings.RegValueName_EnableVistaMousePointers, data.EnableVistaMousePointers);
						key.Close();
					}
					else
					{
						data.EnableVistaMousePointers = -1;
					}

					if (checkregEnforceUserPolicyEvaluationSuccessValuePresent())
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_IcaGroupPolicy, false);
						data.EnforceUserPolicyEvaluationSuccess = (int) key.GetValue(Strings.RegValueName_EnforceUserPolicyEvaluationSuccess);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_IcaGroupPolicy, Strings.RegValueName_EnforceUserPolicyEvaluationSuccess, data.EnforceUserPolicyEvaluationSuccess);
						key.Close();
					}
					else
					{
						data.EnforceUserPolicyEvaluationSuccess = -1;
					}

					if (checkregSaveRsopToFileValuePresent())
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, false);
						data.SaveRsopToFile = (int) key.GetValue(Strings.RegValueName_SaveRsopToFile);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_GroupPolicy, Strings.RegValueName_SaveRsopToFile, data.SaveRsopToFile);
						key.Close();
					}
					else
					{
						data.SaveRsopToFile = -1;
					}

					if (checkregSaveRsopToMemoryValuePresent())
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, false);
						data.SaveRsopToMemory = (int) key.GetValue(Strings.RegValueName_SaveRsopToMemory);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_GroupPolicy, Strings.RegValueName_SaveRsopToMemory, data.SaveRsopToMemory);
						key.Close();
					}
					else
					{
						data.SaveRsopToMemory = -1;
					}

					if (checkregSaveRsopToRegistryValuePresent())
					{
						key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, false);
						data.SaveRsopToRegistry = (int) key.GetValue(Strings.RegValueName_SaveRsopToRegistry);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_GroupPolicy, Strings.RegValueName_SaveRsopToRegistry, data.SaveRsopToRegistry);
						key.Close();
					}
					else
					{
						data.SaveRsopToRegistry = -1;
					}

					// The value is accepted if it is present in either view, and it is read from
					// the view that holds it, the 64-bit one first.
					bool setDisplayRequiredModex64 = checkSetDisplayRequiredModex64Valuepresent();
					if (setDisplayRequiredModex64 || checkSetDisplayRequiredModex86Valuepresent())
					{
						if (setDisplayRequiredModex64)
							key = Registrykey64.OpenSubKey(Strings.RegKey_Graphics, false);
						else
							key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_Graphics, false);

						data.SetDisplayRequiredMode = (int) key.GetValue(Strings.RegValueName_SetDisplayRequiredMode);
						_logger.LogInfo("Registry key:{0}, value name:{1}, retrieved value:{2}", Strings.RegKey_Graphics, Strings.RegValueName_SetDisplayRequiredMode, data.SetDisplayRequiredMode);
						key.Close();
					}
					else
					{
						data.SetDisplayRequiredMode = -1;
					}
				}
				catch (Exception ex)
				{
					// Unlike the restore path, a failure here is written to the console and
					// rethrown, stopping the save.
					Console.WriteLine(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Opens the key writable just to see whether it holds the value name. Missing write access
		/// makes OpenSubKey throw instead of returning false.
		/// </summary>
		private bool checkvd3dregistrypresent()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\vd3d", true);

			if (key == null)
				return false;
			var names = key.GetValueNames();
            return names.Contains("MaxVideoMemoryBytes");
		}

		private bool checkvbdenumregistrypresent()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\vbdenum", true);

			if (key == null)
				return false;
			var names = key.GetValueNames();
            return names.Contains("MaxVideoMemoryBytes");
		}

		/// <summary>
		/// Checks only that the key exists. The values inside are read with their own defaults by
		/// SaveHdxRegistryConfig.
		/// </summary>
		private bool checkicawdregistrykeypresent()
		{

            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Terminal Server\Wds\icawd", false);
			if (key == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads through the default LocalMachine view. On 64-bit Windows that view follows the
		/// bitness of this process.
		/// </summary>
		private bool checkSetDisplayRequiredModex86Valuepresent()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_Graphics, true);

			if (key == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SetDisplayRequiredMode);
		}

		/// <summary>
		/// Looks in the 64-bit view; SaveHdxRegistryConfig tries this before the x86 check.
		/// </summary>
		private bool checkSetDisplayRequiredModex64Valuepresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_Graphics, false);

			if (key == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SetDisplayRequiredMode);
		}

		/// <summary>
		/// The value must be non-null and also listed among the value names before it is treated as
		/// present.
		/// </summary>
		private bool checkregLogoffCheckSysModules()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, true);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_LogoffCheckSysModules) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_LogoffCheckSysModules);
		}

		/// <summary>
		/// Looked up under the same key as LogoffCheckSysModules, the TWI key.
		/// </summary>
		private bool checkApplicationLaunchWaitTimeoutMS()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, true);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_ApplicationLaunchWaitTimeoutMS) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_ApplicationLaunchWaitTimeoutMS);
		}

		private bool checkregSeamlessFlags()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, true);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_SeamlessFlags) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SeamlessFlags);
		}

		/// <summary>
		/// The 64-bit view helpers below follow the same pattern: open read-only, then require both
		/// a non-null value and a listed name.
		/// </summary>
		private bool checkregSmartCardHookFlagValuePresent()
		{
            RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_SmartCardHook, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_SmartCardHookFlag) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SmartCardHookFlag);
		}

		private bool checkregObrotroDoDValuePresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_AdapterMerits, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_ObrotroDoD) == null )
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_ObrotroDoD);
		}

		private bool checkregEnableVistaMousePointersValuePresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_PortICA, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_EnableVistaMousePointers) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_EnableVistaMousePointers);
		}

		private bool checkregEnforceUserPolicyEvaluationSuccessValuePresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_IcaGroupPolicy, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_EnforceUserPolicyEvaluationSuccess) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_EnforceUserPolicyEvaluationSuccess);
		}

		private bool checkregSaveRsopToFileValuePresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_SaveRsopToFile) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SaveRsopToFile);
		}

		private bool checkregSaveRsopToMemoryValuePresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_SaveRsopToMemory) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SaveRsopToMemory);
		}

		private bool checkregSaveRsopToRegistryValuePresent()
		{
			RegistryKey key = Registrykey64.OpenSubKey(Strings.RegKey_GroupPolicy, false);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_SaveRsopToRegistry) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_SaveRsopToRegistry);
		}

		/// <summary>
		/// Opened writable like the other TWI helpers, so it needs write access to report true.
		/// </summary>
		private bool checkregLogoffCheckerStartupDelayInSeconds()
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, true);

			if (key == null)
				return false;
			if (key.GetValue(Strings.RegValueName_LogoffCheckerStartupDelayInSeconds) == null)
				return false;
			var names = key.GetValueNames();
			return names.Contains(Strings.RegValueName_LogoffCheckerStartupDelayInSeconds);
		}


		/// <summary>
		/// True only when the key exists and its string value contains the executable name. A
		/// substring match is used, as in RestoreObrotroFiles.
		/// </summary>
		public bool CheckObrotroFilesPresent()
		{
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Strings.RegKey_ObrotroFilesInLogoffCheckSysModules, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (key == null)
                {
                    return false;
                }
                var value = key.GetValue(Strings.RegValueName_LogoffCheckSysModules) as string;
                if (value != null && value.Contains(Strings.ObrotroFilesExeName))
                {
                    return true;
                }
            }

			return false;
		}

        /// <summary>
        /// Add user to directory service.
        /// </summary>
        /// <param name="anonUser">The anonymous user.</param>
        /// <param name="newUser">The user.</param>
        /// <param name="anonGroup">The anonymous group.</param>
		private void AddUserToGroup(string anonUser, DirectoryEntry newUser, DirectoryEntry anonGroup)
		{
			try
			{
				anonGroup.Invoke("Add", new object[] { newUser.Path });
			}
			catch (Exception e)
			{
				// Being already a member is only logged. Every other error is logged and passed
				// on.
				if (((COMException) e.InnerException).ErrorCode == ErrorMemberInAlias)
				{
					_logger.LogInfo("User " + anonUser + " is already a member of the Anonymous group");
				}
				else
				{
					_logger.LogException(e);
					throw e;
				}
			}
		}


        /// <summary>
        /// Add user to directory service.
        /// </summary>
        /// <param name="anonUser">The anonymous user.</param>
        /// <param name="AD">The active directory.</param>
		private DirectoryEntry AddLocalUser(string anonUser, DirectoryEntry AD)
		{
			string passwd = string.Empty;
			DirectoryEntry newUser = null;
			int userFlags = 0;

			try
			{
				newUser = AD.Children.Add(anonUser, "user");
				// A 12-character random password with at least one non-alphanumeric character. It
				// is set on the account and not kept anywhere else.
				passwd = Membership.GeneratePassword(12, 1);
				newUser.Invoke("SetPassword", new object[] { passwd });
				newUser.Invoke("Put", new object[] { "Description", Strings.AnonymousUsersComment });

				userFlags = 0;
				userFlags |= AdsUfScript;
				userFlags |= AdsUfNormalAccount;
				userFlags |= AdsUfDontExpirePasswd;
				userFlags |= AdsUfPasswdCantChange;
				// Writes the combined value 0x10241 built from the four flag bits.
				newUser.Invoke("Put", new object[] { "UserFlags", userFlags });
				// The account is created only when this commit succeeds.
				newUser.CommitChanges();
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				throw ex;
			}

			_logger.LogInfo("Added user account " + anonUser + ".");
			return newUser;
		}

		/// <summary>
		/// Create a group in Computer Management.
		/// </summary>
		/// <param name="groupName">Name of group to create.</param>
		/// <param name="groupDescription">Description of group.</param>
		public void CreateGroup(string groupName, string groupDescription)
		{
			using (_logger.LogFunction(ClassName, "CreateGroup", () => groupName, () => groupDescription)) 
			{
				using (DirectoryEntry computer = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
				{
					bool groupAlreadyExists = true;
					try
					{
						// Find throws when the group is absent; the result is discarded because
						// only existence matters here.
						computer.Children.Find(groupName, "group");
					}
					catch (Exception ex)
					{
						// Any other COM error leaves groupAlreadyExists true, so no group is
						// created and no error reaches the caller.
						if (((COMException) ex).ErrorCode == ErrorGroupNotFound)
						{
							groupAlreadyExists = false;
						}
					}

					if (!groupAlreadyExists)
					{
						// The new group and its description are saved only by CommitChanges.
						using (var group = computer.Children.Add(groupName, "group"))
						{
							group.Invoke("Put", new object[] {"Description", groupDescription});
							group.CommitChanges();
						}
					}
				}
			}
		}

        /// <summary>
        /// Find group in Computer Management.
        /// </summary>
        /// <param name="groupName">Name of group to find.</param>
        private DirectoryEntry FindGroup(string groupName)
		{
			// Returns the group entry or null. Every caught failure gives null, because group was
			// null before the lookup.
			DirectoryEntry group = null;
			using (DirectoryEntry computer = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
			{
				try
				{
					group = computer.Children.Find(groupName, "group");
				}
				catch (Exception ex)
				{
					if (((COMException) ex).ErrorCode == ErrorGroupNotFound)
					{
						group = null;
					}
				}
			}
			return group;
		}

		/// <summary>
		/// Walks every child of the machine entry and compares names without regard to case. It
		/// returns the first user whose name matches, or null.
		/// </summary>
		private DirectoryEntry UserExists(string UserName)
		{
			DirectoryEntry ADEntry = new DirectoryEntry("WinNT://" + Environment.MachineName);
			foreach (DirectoryEntry child in ADEntry.Children)
			{
				if ((child.SchemaClassName == "User") && (UserName.ToLower() == child.Name.ToLower()))
				{
					return child;
				}
			}

			return null;
		}

        /// <summary>
        /// Gets the given subkey of the local machine.  Attempts to create the key if it doesn't exist.
        /// </summary>
        /// <param name="subKey">Subkey to retrieve from local machine.</param>
        private static RegistryKey OpenOrCreateKey(string subKey)
		{
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
			if (key == null)
			{
                throw new RegistryKeyException(subKey);
			}
			return key;
		}

        /// <summary>
        /// Determines whether the key exists using the local machine registry.
        /// </summary>
        /// <param name="keyname">Name of the key.</param>
        private static bool DoesKeyExist(string keyname)
		{
            // Read-only open; the key is disposed right after the null check.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyname, RegistryKeyPermissionCheck.ReadSubTree))
            {
                return (null != key);
            }
		}

        /// <summary>
        /// Deletes the subkey using the local machine registry.
        /// </summary>
        /// <param name="subKey">The subkey to be deleted.</param>
        private static void DeleteKey(string subKey)
        {
            try
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(subKey);
            }
            catch (ArgumentException)
            {
                // Since we call this when uninstalling just to make sure everything is cleaned up,
                // don't need to worry if we call with a subkey that doesn't exist
            }
        }

        /// <summary>
        /// Delete the specified value from the subkey subKey of the local machine.
        /// This ignores any exceptions if the key or value is not present.
        /// </summary>
        /// <param name="subKey">The subkey to work on.</param>
        /// <param name="valueKey">The value to delete.</param>
        private static void DeleteValue(string subKey, string valueKey)
        {
            try
            {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key != null)
                {
                    key.DeleteValue(valueKey, false);
                }
            }
            catch (ArgumentException)
            {
                // Since we call this when uninstalling just to make sure everything is cleaned up,
                // don't need to worry if we call with a subkey that doesn't exist
            }
        }

        /// <summary>
        /// Adds rules to a registry key.
        /// </summary>
        /// <param name="registryKey">The registry key.</param>
        /// <param name="rules">List of rules to add.</param>
		private static void AddSecurity(RegistryKey registryKey, IEnumerable<RegistryAccessRule> rules)
		{
			if (rules == null)
			{
				return;
			}

			RegistrySecurity sec = new RegistrySecurity();
			foreach (RegistryAccessRule rule in rules)
			{
				sec.AddAccessRule(rule);
			}

			registryKey.SetAccessControl(sec);
		}
        #endregion
	}
}
