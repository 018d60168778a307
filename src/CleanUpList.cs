/*
 * Loads a list of cleanup actions from an XML file and applies them to the local machine's
 * registry, file system, running processes and service control manager. ReadFile deserializes the
 * list with XmlSerializer and attaches the logger, which CleanUp, PreCleanUp and CheckRegKeyExists
 * all write through, so instances should come from it. PreCleanUp stops processes and removes
 * services, RDS keys, drivers, files and registry values, while CleanUp removes registry values,
 * registry keys, files and directories. Most entries run inside their own try block, so a failing
 * entry is logged and the rest still run. A section whose XML element is absent leaves its array
 * null, and that pass is skipped.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.ServiceProcess;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Obrotro.Ica.Tools.IcaConfiguration.PInvoke;
using Registry = Microsoft.Win32.Registry;
using RegistryKey = Microsoft.Win32.RegistryKey;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    /// <summary>
    /// Class to wrap cleanup file
    /// </summary>
    [System.Xml.Serialization.XmlRoot("CleanUp", Namespace="http://www.vendor.example", IsNullable=false)]
    public class CleanUpList
    {
        //
        // Instance Members
        //
        private ILogger  _logger;

        /// <summary>
        /// Element names come from these attributes, e.g. &lt;RemoveDirectories&gt;&lt;Directory
        /// Source="..."/&gt;&lt;/RemoveDirectories&gt;; when the wrapper element is absent the
        /// field stays null, which the matching pass checks before its loop.
        /// </summary>
        [XmlArray("RemoveDirectories")]
        [XmlArrayItem("Directory")]
        public RemoveDirectory[] RemoveDirectories;

        [XmlArray("RemoveFiles")]
        [XmlArrayItem("File")]
        public RemoveFile[] RemoveFiles;

        [XmlArray("RemoveRegistryKeys")]
        [XmlArrayItem("RegistryKey")]
        public RemoveRegistryKey[] RemoveRegistryKeys;

        [XmlArray("RemoveRegistryValues")]
        [XmlArrayItem("RegistryValue")]
        public RemoveRegistryValue[] RemoveRegistryValues;

        /// <summary>
        /// The arrays from here down are read only by PreCleanUp; the four above are read only by
        /// CleanUp.
        /// </summary>
        [XmlArray("PreCleanUpProcesses")]
        [XmlArrayItem("PreCleanUpProcess")]
        public StopProcesses[] PreCleanUpProcesses;

        [XmlArray("PreCleanUpServices")]
        [XmlArrayItem("PreCleanUpService")]
        public StopServices[] PreCleanUpServices;

        [XmlArray("PreCleanUpRdsKeys")]
        [XmlArrayItem("PreCleanUpRdsRegistryKey")]
        public RdsKeys[] PreCleanUpRdsKeys;

        [XmlArray("PreCleanUpFiles")]
        [XmlArrayItem("PreCleanUpFile")]
        public FilesToDelete[] PreCleanUpFiles;

        [XmlArray("PreCleanUpDrivers")]
        [XmlArrayItem("PreCleanUpDriver")]
        public DeleteDrivers[] PreCleanUpDrivers;

        [XmlArray("PreCleanUpRegistry")]
        [XmlArrayItem("PreCleanUpKeyName")]
        public PreCleanUpRegistry[] PreCleanUpRegistry;

        

        /// <summary>
        /// Scope name passed to LogFunction by every method in the class.
        /// </summary>
        private static string ClassName = typeof(CleanUpList).Name;

        #region Public Methods

        /// <summary>
        /// Reads cleanup xml file
        /// </summary>
        /// <param name="filename">CleanUp list config file</param>
        /// <returns></returns>
        public static CleanUpList ReadFile(string filename, ILogger logger)
        {
            // Stays null for an empty or null filename or for any read or parse failure, so
            // callers must check the result before calling CleanUp or PreCleanUp.
            CleanUpList cleanupList = null;

            using (logger.LogFunction(ClassName, "ReadFile"))
            {
                // An empty name skips reading altogether and returns null without a log entry.
                if (String.IsNullOrEmpty(filename) == false)
                {
                    try
                    {
                        // The serializer expects the root element CleanUp in the class's XML
                        // namespace; a file whose root has another name or namespace throws and
                        // ends in the catch below.
                        XmlSerializer serializer = new XmlSerializer(typeof(CleanUpList));
                        using (FileStream reader = new FileStream(filename, FileMode.Open, FileAccess.Read))
                        {
                            cleanupList = (CleanUpList)serializer.Deserialize(reader);
                        }
                        // Set only after deserialization, because XmlSerializer creates the
                        // instance and does not fill this private field.
                        cleanupList._logger = logger;
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged, not rethrown, and the null result is returned.
                        logger.LogFunction(ClassName, "ReadFile", "Exception: ", ex.ToString());
                    }
                }
            }
            return cleanupList;
        }

        /// <summary>
        /// Performs passed in Cleanup
        /// </summary>
        public void CleanUp()
        {
            // Runs four independent passes in a fixed order: registry values, registry keys,
            // files, then directories. Only the HKLM root is recognised; entries naming any other
            // root are skipped without a log line.
            using (_logger.LogFunction(ClassName, "CleanUp"))
            {
                #region  RemoveRegistryValues

                // Delete Registry Values
                if (this.RemoveRegistryValues != null)
                {
                    foreach (RemoveRegistryValue removeRegistryValue in RemoveRegistryValues)
                    {
                        try
                        {
                            // Determine root
                            RegistryKey rootKey = null;
                            // Root is compared case-insensitively, so hklm also matches; a null
                            // Root throws here and is logged by the catch.
                            if (removeRegistryValue.Root.Equals("HKLM", StringComparison.OrdinalIgnoreCase))
                            {
                                rootKey = Registry.LocalMachine;
                            }

                            // If found, open key and delete
                            if (rootKey != null)
                            {
                                // Opened writable because deleting a value needs write access; if
                                // the key does not exist OpenSubKey returns null and the following
                                // call throws into the catch, which logs the entry as failed.
                                using (RegistryKey regKey = rootKey.OpenSubKey(removeRegistryValue.Key, true))
                                {
                                    // This overload throws when the value name is absent, so a
                                    // value that is already gone is reported as a failure rather
                                    // than skipped.
                                    regKey.DeleteValue(removeRegistryValue.Name);
                                }
                                _logger.LogInfo("  Deleted registry value: [" + removeRegistryValue.Root + "\\" + removeRegistryValue.Key + "]" + removeRegistryValue.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The catch covers a null Root, a missing key and a missing value
                            // alike, and the loop moves on to the next entry.
                            _logger.LogError("  Failed to delete registry value: [" + removeRegistryValue.Root + "\\" + removeRegistryValue.Key + "]" + removeRegistryValue.Name);
                            _logger.LogError("  Exception: " + ex.ToString());
                        }
                    }
                }

                #endregion RemoveRegistryValues

                #region RemoveRegistryKeys

                // Delete Registry Key
                if (this.RemoveRegistryKeys != null)
                {
                    foreach (RemoveRegistryKey removeRegistryKey in RemoveRegistryKeys)
                    {
                        try
                        {
                            _logger.LogInfo("  Checking key: [" + removeRegistryKey.Root + "\\" + removeRegistryKey.Key + "\\" + removeRegistryKey.SubKey + "]");
                            // Determine root
                            RegistryKey rootKey = null;
                            if (removeRegistryKey.Root.Equals("HKLM", StringComparison.OrdinalIgnoreCase))
                            {
                                rootKey = Registry.LocalMachine;
                            }

                            // If found, open key and delete
                            if (rootKey != null)
                            {
                                // DeleteSubKeyTree removes SubKey together with all its children
                                // under Key; a missing parent key is passed over by the null
                                // check, while a missing SubKey makes this overload throw into the
                                // catch.
                                using (RegistryKey regKey = rootKey.OpenSubKey(removeRegistryKey.Key, true))
                                {
                                    if (regKey != null)
                                    {
                                        regKey.DeleteSubKeyTree(removeRegistryKey.SubKey);
                                    }
                                }
                                _logger.LogInfo("  Deleted registry key: [" + removeRegistryKey.Root + "\\" + removeRegistryKey.Key + "\\" + removeRegistryKey.SubKey + "]");
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("  Failed to delete registry key: [" + removeRegistryKey.Root + "\\" + removeRegistryKey.Key + "\\" + removeRegistryKey.SubKey + "]");
                            _logger.LogError("  Exception: " + ex.ToString());
                        }
                    }
                }

                #endregion

                #region RemoveFiles

                // Remove Files
                if (this.RemoveFiles != null)
                {
                    // Source is expanded before the existence check, e.g. %windir%\x.log becomes a
                    // path under the Windows folder; the expansion sits outside the try, so an
                    // exception from it, such as one for a null Source, leaves CleanUp.
                    foreach (RemoveFile removeFile in this.RemoveFiles)
                    {
                        // Most likely the destination has environment variables in it. Expand the destination
                        string expandedSource = System.Environment.ExpandEnvironmentVariables(removeFile.Source);
                        _logger.LogInfo("  Checking file: " + expandedSource);
                        // A file that does not exist is skipped; only the checking line above is
                        // logged for it.
                        if (File.Exists(expandedSource))
                        {
                            try
                            {
                                File.Delete(expandedSource);
                                _logger.LogInfo("  Deleted file: " + expandedSource);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError("  Failed to delete file: " + expandedSource);
                                _logger.LogError("  Exception: " + ex.ToString());
                            }
                        }
                    }
                }

                #endregion

                #region RemoveDirectories

                // Directories are handled last, after the individual file deletions.
                if (this.RemoveDirectories != null)
                {
                    foreach (RemoveDirectory removeDirectory in this.RemoveDirectories)
                    {
                        // Most likely the directory has environment variables in it. Expand the directory
                        string expandedDir = System.Environment.ExpandEnvironmentVariables(removeDirectory.Source);
                        // A directory that does not exist is skipped without any log entry.
                        if (Directory.Exists(expandedDir))
                        {
                            try
                            {
                                // The recursive flag removes the folder with all its contents; a
                                // file in use or a read-only entry makes the call throw, and the
                                // catch logs it.
                                Directory.Delete(expandedDir, true);
                                _logger.LogInfo("  Deleted folder: " + expandedDir);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError("  Failed to delete folder: " + expandedDir);
                                _logger.LogError("  Exception: " + ex.ToString());
                            }
                        }
                    }
                }

                #endregion

            }
        }

        //
        // PreCleanup for use at the beginning of the install
        //
        public void PreCleanUp()
        {
            // Six passes run in this order: processes, services, RDS keys, drivers, files, then
            // registry values. Each pass is skipped when its array is null.
            using (_logger.LogFunction(ClassName, "PreCleanUp"))
            {
                #region STop Processes

                // If we have processes, kill them one by one
                if (this.PreCleanUpProcesses != null)
                {
                    _logger.LogInfo("  Processing PreCleanUpProcesses");
                    foreach (StopProcesses processToKill in this.PreCleanUpProcesses)
                    {
                        try
                        {
                            // Source is a process name as GetProcessesByName expects it, without
                            // path or .exe extension, e.g. notepad; every running process with
                            // that name is returned.
                            Process[] foundProcesses = System.Diagnostics.Process.GetProcessesByName(processToKill.Source);

                            if (foundProcesses.Length >= 1)
                            {
                                // A Kill that throws is logged, and the remaining processes with
                                // the same name are still killed.
                                foreach (Process process in foundProcesses)
                                {
                                    // Each Process object is disposed after its kill attempt,
                                    // which releases the handle it holds.
                                    using (process)
                                    {
                                        try
                                        {
                                            // Kill requests termination and does not wait for the
                                            // process to exit.
                                            _logger.LogInfo("Attempting to kill Process [" + processToKill.Source + "]");
                                            // Kill the process and continue
                                            process.Kill();
                                        }
                                        catch (Exception ex)
                                        {
                                            _logger.LogError("  Failed to stop process: [" + processToKill.Source + "]");
                                            _logger.LogError("  Exception: " + ex?.ToString());
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _logger.LogInfo("Process [" + processToKill.Source + "] not found.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // This outer catch handles failures from GetProcessesByName itself.
                            _logger.LogError("  Failed to stop process: [" + processToKill.Source + "]");
                            _logger.LogError("  Exception: " + ex?.ToString());
                        }
                    }
                }

                #endregion

                #region Remove Services

                // Get a list of the services
                if (this.PreCleanUpServices != null)
                {
                    _logger.LogInfo("  Processing PreCleanUpServices");
                    try
                    {
                        // One service manager handle serves the whole list and is closed after the
                        // loop; each DeleteService failure is caught inside the loop, so the close
                        // call is still reached. A zero handle skips every entry without a log
                        // line.
                        IntPtr scHandle = UnsafeNativeWindowsMethods.OpenSCManagerHandle();

                        if (scHandle != IntPtr.Zero)
                        {
                            foreach (StopServices serviceToStop in PreCleanUpServices)
                            {
                                try
                                {
                                    UnsafeNativeWindowsMethods.DeleteService(scHandle, serviceToStop.ServiceName, _logger);
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogError("  Failed to stop servive: [" + serviceToStop.ServiceName + "]");
                                    _logger.LogError("  Exception: " + ex?.ToString());
                                }
                            }
                            // 
                            // Close the Service Manager handle we opened.
                            //
                            UnsafeNativeWindowsMethods.CloseSCManagerHandle(scHandle);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when opening the manager or closing its handle throws.
                        _logger.LogError("  Failed to open Service Manager.");
                        _logger.LogError("  Exception: " + ex?.ToString());
                    }

                }

                #endregion

                #region RDS Keys

                // Cleanup the RDS Keys
                if (this.PreCleanUpRdsKeys != null)
                {
                    _logger.LogInfo("  Processing PreCleanUpRdsKeys");
                    foreach (RdsKeys rdsKeys in this.PreCleanUpRdsKeys)
                    {
                        try
                        {
                            // Determine root
                            RegistryKey rootKey = null;
                            if (rdsKeys.Root.Equals("HKLM", StringComparison.OrdinalIgnoreCase))
                            {
                                rootKey = Registry.LocalMachine;
                            }

                            // If not found, skip this entry
                            if (rootKey == null)
                            {
                                // An entry with a root other than HKLM is skipped silently.
                                continue;
                            }
                            
                            // CheckRegKeyExists also reports true when the key exists but cannot
                            // be read, so the delete below is attempted and any failure is logged
                            // by the catch.
                            if (CheckRegKeyExists(rdsKeys.Key))
                            {
                                _logger.LogInfo("  deleting key tree: [" + rdsKeys.Root + "\\" + rdsKeys.Key + "]");
                                // Deletes the key and every subkey under it, addressed from HKLM
                                // directly, the same hive the existence check used.
                                Registry.LocalMachine.DeleteSubKeyTree(rdsKeys.Key);
                            }
                            else
                            {
                                _logger.LogInfo("  key: [" + rdsKeys.Root + "\\" + rdsKeys.Key + "] not found.");
                            }

                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("  Failed to remove Rds Registy Key: [" + rdsKeys.Key + "]");
                            _logger.LogError("  Exception: " + ex?.ToString());
                        }
                    }

                }
                #endregion

                #region Drivers

                if (this.PreCleanUpDrivers != null)
                {
                    _logger.LogInfo("  Processing PreCleanUpDrivers");
                    try
                    {
                        // Opens its own service manager handle, used for every driver entry and
                        // closed after the loop in the same way as in the services pass.
                        IntPtr scHandle = UnsafeNativeWindowsMethods.OpenSCManagerHandle();

                        if (scHandle != IntPtr.Zero)
                        {
                            foreach (DeleteDrivers driverToDelete in PreCleanUpDrivers)
                            {
                                try
                                {
                                    UnsafeNativeWindowsMethods.DeleteDriver(scHandle, driverToDelete.DriverName, _logger);
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogError("  Failed to remove driver: [" + driverToDelete.DriverName + "]");
                                    _logger.LogError("  Exception: " + ex?.ToString());
                                }
                            }
                            // 
                            // Close the Service Manager handle we opened.
                            //
                            UnsafeNativeWindowsMethods.CloseSCManagerHandle(scHandle);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("  Failed to open Service Manager.");
                        _logger.LogError("  Exception: " + ex?.ToString());
                    }

                }

                #endregion Drivers

                #region Files

                if (this.PreCleanUpFiles != null)
                {
                    _logger.LogInfo("  Processing PreCleanUpFiles");
                    // Declared outside the loop so the catch can log the path as far as it had
                    // been rewritten or expanded when the failure occurred.
                    string expandedSource = string.Empty;

                    foreach (FilesToDelete removeFile in this.PreCleanUpFiles)
                    {
                        try
                        {
                            // Rewriting applies only on a 64-bit OS and only to prefixes matched
                            // case-insensitively. For example %ProgramFiles%\App\a.dll becomes
                            // %programfiles(x86)%\App\a.dll when Wow64Redir is yes, and
                            // %ProgramW6432%\App\a.dll otherwise; %SystemRoot%\System32\drv.sys
                            // becomes %systemroot%\Sysnative\drv.sys unless Wow64Redir is yes.
                            expandedSource = removeFile.File;
                            // if this is a 64 bit operating system
                            // use the wow64file system redirect to get files loaded into 64 bit processes
                            if (System.Environment.Is64BitOperatingSystem)
                            {
                                // Strings come from ms forums for cleanup actions. 
                                if (String.Compare(removeFile.Wow64Redir, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // Wow64Redir "yes" with a 64-bit OS sends a %programfiles%
                                    // path, in any letter case, to the 32-bit Program Files folder.
                                    if (string.Compare(expandedSource, 0, "%programfiles%", 0, "%programfiles%".Length, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        // 32 bit file path
                                        expandedSource = "%programfiles(x86)%" + removeFile.File.Substring("%programfiles%".Length);
                                    }

                                }
                                else
                                {
                                    // A null or absent Wow64Redir compares unequal to yes and
                                    // takes this branch; Substring reads removeFile.File, which
                                    // still equals expandedSource at this point.
                                    if (string.Compare(expandedSource, 0, "%programfiles%", 0, "%programfiles%".Length, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        // 64 bit file path
                                        expandedSource = "%ProgramW6432%" + removeFile.File.Substring("%programfiles%".Length);
                                    }

                                    // A path that had the %programfiles% prefix cannot have this
                                    // one, so at most one rewrite applies.
                                    if (String.Compare(expandedSource, 0, "%systemroot%\\System32", 0, "%systemroot%\\System32".Length, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        // 32 bit file path
                                        expandedSource = "%systemroot%\\Sysnative" + removeFile.File.Substring("%systemroot%\\System32".Length);
                                    }
                                }
                            }

                            // An entry with an empty or missing File attribute is skipped.
                            if (!string.IsNullOrEmpty(expandedSource))
                            {
                                // Most likely the destination has environment variables in it. Expand the destination
                                expandedSource = System.Environment.ExpandEnvironmentVariables(expandedSource);
                                // A missing file is skipped; a failed delete goes to the catch,
                                // which logs the entry without the exception details.
                                if (File.Exists(expandedSource))
                                {
                                    File.Delete(expandedSource);
                                }
                            }
                        }
                        catch
                        {
                            this._logger.LogError("  Failed to remove fle: [" + removeFile.File + "] expanded to [" + expandedSource + "]");
                        }
                    }
                }
                #endregion

                #region Registry Keys

                if (this.PreCleanUpRegistry != null)
                {
                    this._logger.LogInfo("  Processing PreCleanUpRegistry");
                    foreach (PreCleanUpRegistry cleanUpRegistry in this.PreCleanUpRegistry)
                    {
                        try
                        {
                            RegistryKey hklm;

                            // Wow6432Node equal to yes on a 64-bit OS opens the 32-bit registry
                            // view, where HKLM\Software paths resolve under Wow6432Node; any other
                            // value opens the 64-bit view.
                            if(Environment.Is64BitOperatingSystem && String.Compare(cleanUpRegistry.Wow6432Node, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                            }
                            else
                            {
                                hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                            }
                            // The base key and the subkey are both disposed when the entry
                            // finishes.
                            using (hklm)
                            using (RegistryKey regKey = hklm.OpenSubKey(cleanUpRegistry.Key, true))
                            {
                                // A missing key is logged as an error, and the entry ends without
                                // an exception.
                                if (regKey != null)
                                {
                                    // This overload throws when the value name is absent, so a
                                    // value that is already removed is logged as a failure by the
                                    // catch.
                                    regKey.DeleteValue(cleanUpRegistry.ValueName);
                                    _logger.LogInfo("  Deleted registry value: [" + cleanUpRegistry.Key + "]" + cleanUpRegistry.ValueName);
                                }
                                else
                                {
                                    _logger.LogError("  Failed to open registry key: [" + cleanUpRegistry.Key + "]");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("  Failed to delete registry value: [" + cleanUpRegistry.Key + "]" + cleanUpRegistry.ValueName);
                            _logger.LogError("  Exception: " + ex?.ToString());
                        }
                    }
                }
                #endregion

            }
        }

        /// <summary>
        /// Checks if registry key exists.
        /// </summary>
        /// <param name="regKey"></param>
        /// <returns></returns>
        public bool CheckRegKeyExists(string regKey)
        {
            RegistryKey key = null;
            bool KeyExists = false;

            using (_logger.LogFunction(ClassName, "PreCleanUp"))
            {
                try
                {

                    // Opened read-only under HKLM; OpenSubKey returns null when the key is absent,
                    // which leaves the result false.
                    key = Registry.LocalMachine.OpenSubKey(regKey);
                    if (key != null)
                    {
                        _logger.LogInfo("CheckRegKeyExists: RegKey {0}: Opened Registry Key successfully.", regKey);
                        KeyExists = true;
                    }
                }
                catch (System.Security.SecurityException e)
                {
                    // A key that exists but denies access is counted as existing, so callers still
                    // attempt their delete.
                    KeyExists = true;
                    _logger.LogError("CheckRegKeyExists: RegKey {0}: The user does not have the permissions required to access the registry key in the specified mode. {1}", regKey, e.Message);
                }
                catch (ArgumentNullException e)
                {
                    // Argument problems with the name are logged, and false is returned.
                    _logger.LogError("CheckRegKeyExists: Null reference. {0}", e.Message);
                }
                catch (ArgumentException e)
                {
                    _logger.LogError("CheckRegKeyExists: RegKey {0}: Name is longer than the maximum length allowed (255 characters). {1}", regKey, e.Message);
                }
                catch (ObjectDisposedException e)
                {
                    _logger.LogError("CheckRegKeyExists: RegKey {0}: The RegistryKey is closed (closed keys cannot be accessed). {1}", regKey, e.Message);
                }
                catch (Exception ex)
                {
                    _logger.LogError("CheckRegKeyExists: RegKey {0}: Unknown Exception. Error opening reg key. {1}", regKey, ex.ToString());
                    // Any other exception is logged and rethrown; in PreCleanUp the entry's own
                    // catch then logs it again and moves on.
                    throw;
                }
                finally
                {
                    if (key != null)
                    {
                        // Runs on every path, including the rethrow, so the opened key is always
                        // closed.
                        key.Close();
                    }
                }
            }
            return (KeyExists);
        }
        #endregion

    }

    //
    // CleanUp helper classes
    //
    public class RemoveDirectory
    {
        /// <summary>
        /// Source is a directory path that may contain environment variables; CleanUp expands it
        /// and deletes the directory with all its contents.
        /// </summary>
        [XmlAttribute()]
        public string Source;
    }

    /// <summary>
    /// Holds one file path, which CleanUp expands before checking that the file exists.
    /// </summary>
    public class RemoveFile
    {
        [XmlAttribute()]
        public string Source;
    }

    /// <summary>
    /// Root must be HKLM for the entry to run; SubKey is removed with its whole tree from under
    /// Key.
    /// </summary>
    public class RemoveRegistryKey
    {
        [XmlAttribute()]
        public string Root;

        [XmlAttribute()]
        public string Key;

        [XmlAttribute()]
        public string SubKey;
    }

    /// <summary>
    /// Names one value under Root\Key; only HKLM entries are acted on.
    /// </summary>
    public class RemoveRegistryValue
    {
        [XmlAttribute()]
        public string Root;

        [XmlAttribute()]
        public string Key;

        [XmlAttribute()]
        public string Name;
    }

    /// <summary>
    /// Source is a process name matched by GetProcessesByName; every process with that name is
    /// killed.
    /// </summary>
    public class StopProcesses
    {
        [XmlAttribute()]
        public string Source;
    }

    /// <summary>
    /// ServiceName is passed to DeleteService together with the open service manager handle.
    /// </summary>
    public class StopServices
    {
        [XmlAttribute()]
        public string ServiceName;
    }

    /// <summary>
    /// Key is a path under HKLM that is deleted as a whole tree when it exists.
    /// </summary>
    public class RdsKeys
    {
        [XmlAttribute()]
        public string Root;

        [XmlAttribute()]
        public string Key;
    }

    /// <summary>
    /// Wow64Redir equal to yes, in any letter case, picks the 32-bit folders for %programfiles%
    /// paths on a 64-bit OS; any other value picks the 64-bit ones and also maps System32 to
    /// Sysnative.
    /// </summary>
    public class FilesToDelete
    {
        [XmlAttribute()]
        public string File;

        [XmlAttribute()]
        public string Wow64Redir;
    }

    /// <summary>
    /// DriverName is passed to DeleteDriver together with the open service manager handle.
    /// </summary>
    public class DeleteDrivers
    {
        [XmlAttribute()]
        public string DriverName;
    }

    /// <summary>
    /// Wow6432Node equal to yes selects the 32-bit registry view on a 64-bit OS; ValueName is
    /// deleted under Key in HKLM.
    /// </summary>
    public class PreCleanUpRegistry
    {
        [XmlAttribute()]
        public string Key;

        [XmlAttribute()]
        public string ValueName;

        [XmlAttribute()]
        public string Wow6432Node;
    }

}
