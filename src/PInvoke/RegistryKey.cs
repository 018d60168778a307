/*
 * Wraps a Windows registry key handle and calls advapi32 directly to open subkeys and to read,
 * write and delete string and DWORD values, turning failing return codes into Win32Exception. A
 * key starts at a root hive through the internal constructor. Each successful OpenSubKey call
 * returns a new key that owns its handle, extends KeyName with the subkey path and keeps the same
 * registry view. Value calls act only on the key they are made on. Dispose closes a subkey's
 * handle, but a hive key only closes its predefined handle for performance data.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.ComponentModel;


namespace Obrotro.Ica.Tools.IcaConfiguration.PInvoke
{
    internal sealed class RegistryKey : IDisposable
    {
        /// <summary>
        /// Indexed by the low bits of a RegistryHive value, so the order must match the hive
        /// numbering: LocalMachine (0x80000002) masks to 2 and reads HKEY_LOCAL_MACHINE.
        /// </summary>
        private static readonly string[] s_keyNames = new string[] { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS", "HKEY_PERFORMANCE_DATA", "HKEY_CURRENT_CONFIG", "HKEY_DYN_DATA" };
        private bool _disposed;
        /// <summary>
        /// Owned and closed by Dispose for subkeys; for a root hive it wraps the predefined handle
        /// value.
        /// </summary>
        private Win32Native.SafeRegistryHandle _hkey;
        public string KeyName { get; private set; }

        /// <summary>
        /// Passed on to every subkey opened from this key and ORed into its access mask, so 32- or
        /// 64-bit redirection stays the same along the path.
        /// </summary>
        private readonly RegistryView _view;
        /// <summary>
        /// Only the hive constructor with PerformanceData sets this; Dispose then closes that
        /// predefined handle explicitly.
        /// </summary>
        private readonly bool _isPerfData;
        /// <summary>
        /// Marks keys built on a predefined root handle, which Dispose does not release.
        /// </summary>
        private readonly bool _isHiveKey;

        internal RegistryKey(RegistryHive hive, RegistryView view)
        {
            // The hive enum value is itself the predefined root handle the registry API accepts,
            // so no open call is needed here.
            IntPtr hKey = new IntPtr((int)hive);
            // Note: the two registry views share the same set of root hive keys
            // see: http://msdn.microsoft.com/en-us/library/windows/desktop/ms724836%28v=vs.85%29.aspx
            var hiveIndex = (int)hive & 0xfffffff;

            _isPerfData = (hive == RegistryHive.PerformanceData);
            // Only the performance-data handle is marked as owned; other roots are wrapped without
            // ownership and are never closed by the SafeHandle.
            _hkey = new Win32Native.SafeRegistryHandle(hKey, _isPerfData);
            _view = view;
            _isHiveKey = true;
            // For example CurrentUser (0x80000001) masks to 1 and names the key HKEY_CURRENT_USER;
            // subkey names are later appended to this.
            KeyName = s_keyNames[hiveIndex];
        }

        /// <summary>
        /// Used only by OpenSubKey for a freshly opened handle; it leaves _isHiveKey false, so
        /// Dispose releases the handle.
        /// </summary>
        private RegistryKey(Win32Native.SafeRegistryHandle hKey, string keyName, RegistryView view)
        {
            _hkey = hKey;
            KeyName = keyName;
            _view = view;
        }

        /// <summary>
        /// Opens a subkey.
        /// </summary>
        public RegistryKey OpenSubKey(string subKeyName, bool writable)
        {
            var rights = Win32Native.SamDesired.KEY_READ;

            if (writable)
            {
                rights |= Win32Native.SamDesired.KEY_WRITE;
            }

            // RegistryView.Default adds no bits, while Registry32 and Registry64 carry the WOW64
            // access flags.
            rights |= (Win32Native.SamDesired)_view;

            IntPtr readKeyHandle;
            int readKeyHR = Win32Native.RegOpenKeyEx(_hkey.DangerousGetHandle(), subKeyName, 0, rights, out readKeyHandle);
            // Wrapped as owned so that an opened key is closed when the new RegistryKey is
            // disposed or finalized.
            var safeRegistryHandle = new Win32Native.SafeRegistryHandle(readKeyHandle, true);
            // Both the status code and the handle value are checked before the handle is handed to
            // a new key.
            if (readKeyHR == Win32Native.ERROR_SUCCESS && !safeRegistryHandle.IsInvalid)
            {
                return new RegistryKey(safeRegistryHandle, KeyName + "\\" + subKeyName, _view);
            }
            else if (readKeyHR == Win32Native.ERROR_ACCESS_DENIED)
            {
                throw new Win32Exception(readKeyHR);
            }
            else if (readKeyHR == Win32Native.ERROR_BAD_IMPERSONATION_LEVEL)
            {
                throw new Win32Exception(readKeyHR);
            }


            // Any other failure, including a subkey that does not exist, yields null rather than
            // an exception.
            return null;
        }

        /// <summary>
        /// Sets the specified name/value pair on this key.
        /// </summary>
        public void SetValue(string name, string value)
        {
            // The byte count covers UTF-16 characters plus the terminating null, e.g. "abc" gives
            // 3*2+2 = 8; a null value throws before the call because Length is read first.
            int hr = Win32Native.RegSetValueEx(_hkey.DangerousGetHandle(), name, 0, RegistryValueKind.String, value, value.Length * 2 + 2);
            if (hr != Win32Native.ERROR_SUCCESS)
            {
                throw new Win32Exception(hr);
            }
        }

        /// <summary>
        /// Sets the specified name/value pair on this key.
        /// </summary>
        public void SetValue(string name, int value)
        {
            // The int is passed by reference and its four bytes are written as a REG_DWORD.
            int hr = Win32Native.RegSetValueEx(_hkey.DangerousGetHandle(), name, 0, RegistryValueKind.DWord, ref value, 4);
            if (hr != Win32Native.ERROR_SUCCESS)
            {
                throw new Win32Exception(hr);
            }
        }

        /// <summary>
        /// Gets the string value with the specified name from this key, or null when there is no
        /// such value.
        /// </summary>
        public string GetValue(string name)
        {
            uint vType;
            // The size is in bytes and the call updates it; 512 bytes hold 255 two-byte characters
            // plus the terminator, and a longer value returns a failure code that is thrown below.
            uint buffSize = 512;
            var dataBuf = new StringBuilder((int)buffSize);
            // The null subkey argument reads from this key itself, and the REG_SZ restriction
            // makes a value of another type fail instead of being returned.
            int hr = Win32Native.RegGetValue(
                _hkey.DangerousGetHandle(),
                null,
                name,
                Win32Native.RRF_RT_REG_SZ,
                out vType,
                dataBuf,
                ref buffSize);
            // A missing value is the one expected failure and is reported as null; every other
            // code throws.
            if (hr == Win32Native.ERROR_FILE_NOT_FOUND)
            {
                return null;
            }
            if (hr != Win32Native.ERROR_SUCCESS)
            {
                throw new Win32Exception(hr);
            }

            return dataBuf.ToString();
        }

        /// <summary>
        /// Removes the specified value from this key.
        /// </summary>
        public void DeleteValue(string name)
        {
            // Unlike GetValue, a missing value is not special-cased, so deleting an absent name
            // throws.
            int hr = Win32Native.RegDeleteValue(_hkey.DangerousGetHandle(), name);
            if (hr != Win32Native.ERROR_SUCCESS)
            {
                throw new Win32Exception(hr);
            }
        }

        private static class Win32Native
        {

            /// <summary>
            /// Access rights combined into the mask for RegOpenKeyEx; KEY_READ and KEY_WRITE both
            /// include the read-control bit 0x00020000.
            /// </summary>
            [Flags]
            public enum SamDesired
            {
                KEY_QUERY_VALUE = 0x0001,
                KEY_SET_VALUE = 0x0002,
                KEY_CREATE_SUB_KEY = 0x0004,
                KEY_ENUMERATE_SUB_KEYS = 0x0008,
                KEY_NOTIFY = 0x0010,
                KEY_WRITE = 0x00020000 | KEY_SET_VALUE | KEY_CREATE_SUB_KEY,
                KEY_READ = 0x00020000 | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY

            }


            /// <summary>
            /// CharSet.Auto selects the wide-character entry points on Windows NT systems, which
            /// the byte sizes in SetValue and GetValue rely on.
            /// </summary>
            [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
            internal static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, int ulOptions, SamDesired samDesired, out IntPtr hkResult);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
            internal static extern int RegSetValueEx(IntPtr hKey, string lpValueName, int Reserved, RegistryValueKind dwType, string lpData, int cbData);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
            internal static extern int RegSetValueEx(IntPtr hKey, string lpValueName, int Reserved, RegistryValueKind dwType, ref int lpData, int cbData);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
            internal static extern int RegGetValue(IntPtr hKey, string lpSubKey, string lpValue, uint dwFlags, out uint lpType, StringBuilder pvData, ref uint lpcbData);

            [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
            internal static extern int RegDeleteValue(IntPtr hKey, string lpValueName);

            /// <summary>
            /// Zero and -1 count as invalid handles and are never passed to RegCloseKey.
            /// </summary>
            internal sealed class SafeRegistryHandle : SafeHandleZeroOrMinusOneIsInvalid
            {
                [DllImport("advapi32.dll")]
                [SuppressUnmanagedCodeSecurity]
                [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
                internal static extern int RegCloseKey(IntPtr hKey);

                [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
                internal SafeRegistryHandle(IntPtr preexistingHandle, bool ownsHandle)
                    : base(ownsHandle)
                {
                    SetHandle(preexistingHandle);
                }

                protected override bool ReleaseHandle()
                {
                    // A nonzero status makes this return false, which tells the runtime the
                    // release failed.
                    return RegCloseKey(handle) == ERROR_SUCCESS;
                }
            }

            internal const int ERROR_SUCCESS = 0x0;
            internal const int ERROR_FILE_NOT_FOUND = 2;
            internal const int ERROR_ACCESS_DENIED = 5;
            internal const int ERROR_BAD_IMPERSONATION_LEVEL = 1346;
            /// <summary>
            /// RegGetValue's type restriction for REG_SZ values.
            /// </summary>
            internal const uint RRF_RT_REG_SZ = 0x2;
        }

        /// <summary>
        /// The finalizer path skips the performance-data close but still releases an owned subkey
        /// handle.
        /// </summary>
        ~RegistryKey()
        {
            Dispose(false);
        }

        [SecuritySafeCritical]
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already released the handle, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        [SecuritySafeCritical]
        private void Dispose(bool disposing)
        {
            // The guard makes repeated calls harmless; for a hive key the handle stays set, so
            // only _disposed stops the work repeating.
            if (_disposed || _hkey == null) return;

            if (disposing)
            {
                // Performance data is read through a predefined handle that is closed explicitly
                // here, and only on an explicit Dispose.
                if (_isPerfData)
                    Win32Native.SafeRegistryHandle.RegCloseKey(new IntPtr((int)RegistryHive.PerformanceData));
            }


            // If we are _isHiveKey, don't dispose the handle because we don't really own it.
            if (!_isHiveKey)
            {
                try
                {
                    // Disposing the SafeHandle closes the subkey through ReleaseHandle.
                    _hkey.Dispose();
                }
                catch (System.IO.IOException)
                {
                    // Ignore errors when disposing, as we can't do anything
                    // useful - and we don't want to corrupt any running
                    // process.
                }
                finally
                {
                    // Cleared whether or not disposal threw, so the guard above skips any later
                    // call.
                    _hkey = null;
                }
            }

            _disposed = true;
        }
    }
}
