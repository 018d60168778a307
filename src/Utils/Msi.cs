/*
 * Wraps Windows Installer native calls that read product and package properties, find installed
 * products by upgrade code, and patch, configure, install or log. Reading a property opens an
 * installed product or a package file into an MsiHandle and switches installer UI off. It then
 * reads the value with a length probe and a sized read, restores the prior UI level and lets the
 * handle close on dispose, all under one static lock. Version checks enumerate the products
 * related to an upgrade code by rising index, keep those whose state is Default, and parse their
 * ProductVersion into MsiVersion.
 */
namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using Obrotro.Ica.Tools.IcaConfiguration.Logging;
    using Obrotro.Ica.Tools.IcaConfiguration.PInvoke;
    using Unity;

    internal class Msi
    {
        private readonly IUnityContainer _container;

        /// <summary>
        /// Resolved once in the constructor; the instance methods write parse failures and lookup
        /// results to it.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Installer property names passed as the property argument of the property readers below.
        /// </summary>
        public static string ProductCodeId
        {
            get { return "ProductCode"; }
        }

        public static string ProductVersionId
        {
            get { return "ProductVersion"; }
        }

        public static string UpgradeCodeId
        {
            get { return "UpgradeCode"; }
        }

        public static string ProductNameId
        {
            get { return "ProductName"; }
        }

        /// <summary>
        /// Shared by both property readers, so opening a handle and saving and restoring the UI
        /// level happen for one caller at a time; without it one thread could restore a level that
        /// another thread had just set.
        /// </summary>
        private static object packageProductLock = new object();
 
        public Msi(IUnityContainer container)
        {
            _container = container;
            // The container must be able to resolve ILogger, or construction fails.
            _logger = _container.Resolve<ILogger>();
        }

        /// <summary>
        /// Returns null when the product cannot be opened, and an empty string when it opens but
        /// the property cannot be read.
        /// </summary>
        public static string GetInstalledProductProperty(string productCode, string property)
        {
            string value = null;
            lock (packageProductLock)
            {
                using (MsiHandle msiHandle = new MsiHandle())
                {
                    // Installer UI is turned off while the product is opened; the previous level
                    // is kept so it can be put back.
                    var previousUILevel = SetInternalUI(UnsafeNativeWindowsMethods.InstallUILevel.None, IntPtr.Zero);

                    if (Msi.OpenProduct(productCode, msiHandle) == 0)
                    {
                        value = Msi.GetProductProperty(msiHandle, property);
                    }

                    // The saved level is restored before the using block disposes the handle.
                    SetInternalUI(previousUILevel, IntPtr.Zero);     
                }
            }

            return value;
        }

        /// <summary>
        /// Appends the version of each installed related product to the caller's list; the result
        /// reports whether the list is non-empty afterwards, so entries already in it also count.
        /// </summary>
        public bool GetInstalledVersions(string upgradeCode, IList<MsiVersion> versions)
        {
            uint i = 0;
            string productCode = null;
            // The index starts at 0 and rises by one per call; the first index that does not
            // return a product code ends the loop.
            while ((productCode = Msi.EnumRelatedProducts(upgradeCode, i++)) != null)
            {
                if (Msi.QueryProductState(productCode) == UnsafeNativeWindowsMethods.PackageInstallState.Default)
                {
                    MsiVersion version;
                    if (GetInstalledProductVersion(productCode, out version))
                    {
                        versions.Add(version);
                    }
                }
            }

            return versions.Count > 0;
        }

        /// <summary>
        /// Opens the package file with the ignore-machine-state flag; unlike
        /// GetInstalledProductProperty, a failed open throws ArgumentException carrying the native
        /// error code.
        /// </summary>
        public static string GetPackageProperty(string packagePath, string property)
        {
            string value = null;
            lock (packageProductLock)
            {
                using (MsiHandle msiHandle = new MsiHandle())
                {
                    var previousUILevel = SetInternalUI(UnsafeNativeWindowsMethods.InstallUILevel.None, IntPtr.Zero);

                    uint res = Msi.OpenPackage(packagePath, true, msiHandle);

                    if (res == 0)
                    {
                        value = Msi.GetProductProperty(msiHandle, property);
                    }

                    SetInternalUI(previousUILevel, IntPtr.Zero);

                    // The throw comes after the UI level is restored and still inside the using
                    // block, so the handle is disposed on the way out.
                    if (res != 0)
                    {
                        throw new ArgumentException(
                            Strings.ErrorOpeningMSIPackage(res.ToString(CultureInfo.CurrentCulture), packagePath));
                    }
                }
            }

            return value;
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1021:AvoidOutParameters",
            MessageId = "1#")]
        public bool GetInstalledProductVersion(string productCode, out MsiVersion version)
        {
            string versionString = GetInstalledProductProperty(productCode, Msi.ProductVersionId);
            try
            {
                version = MsiVersion.FromString(versionString);
                return true;
            }
            catch (ArgumentException argument)
            {
                _logger.LogError("Error getting product version: {0}", argument.Message);
                version = MsiVersion.Min;
                return false;
            }
        }

        ///
        /// Returns the version of the given package, or "0.0.0.0" if the package version
        /// is not present, in which case an exception is written to the log.
        ///
        public MsiVersion GetPackageVersion(string packagePath)
        {
            MsiVersion version;
            // An empty path is rejected here without touching the installer; both fallbacks give a
            // packed value of 0, the same as MsiVersion.Min.
            if (string.IsNullOrEmpty(packagePath) == false)
            {
                try
                {
                    // Catches ArgumentException from two sources: a package that fails to open and
                    // a ProductVersion that does not parse.
                    version = MsiVersion.FromString(GetPackageProperty(packagePath, Msi.ProductVersionId));
                }
                catch (ArgumentException argument)
                {
                    string message = string.Format(
                        CultureInfo.CurrentCulture, 
                        "{0} {1}",
                        Strings.MissingPackage(packagePath), 
                        argument.Message);

                    _logger.LogError(message);

                    version = MsiVersion.FromString("0.0.0.0");
                }
            }
            else
            {
                _logger.LogError("Empty package name passed to MSI::GetPackageVersion");
                return MsiVersion.FromString("0.0.0.0");
            }

            return version;
        }

        public static string GetPackageUpgradeCode(string packagePath)
        {
            return GetPackageProperty(packagePath, Msi.UpgradeCodeId);
        }

        /// <summary>
        /// Requires the Default install state and a readable version, and the version must fall
        /// within both bounds, inclusive, for true.
        /// </summary>
        private bool IsProductInstalled(
            string upgradeCode, 
            string productCode, 
            MsiVersion minVersion, 
            MsiVersion maxVersion)
        {
            if (Msi.QueryProductState(productCode) == UnsafeNativeWindowsMethods.PackageInstallState.Default)
            {
                MsiVersion version;
                if (GetInstalledProductVersion(productCode, out version))
                {
                    // Packed values are compared, so with min 1.0.0 and max MsiVersion.Max,
                    // version 0.9.500 (0x000901F4) is below 0x01000000 and is logged as an old
                    // version.
                    var retVal = version >= minVersion && version <= maxVersion;
                    
                    if (retVal)
                    {
                        _logger.LogInfo("Found installed MSI product upgrade code'{0}', product code {2}, version '{1}'", upgradeCode, version, productCode);
                    }
                    else
                    {
                        _logger.LogInfo("Found installed MSI product upgrade code'{0}', product code {2}, OLD VERSION '{1}'", upgradeCode, version, productCode);
                    }

                    return retVal;
                }
                else
                {
                    _logger.LogInfo("Unable to get ProductVersion for upgrade code {1}, product code '{0}'", productCode, upgradeCode);
                }
            }

            return false;
        }

        /// <summary>
        /// Tests whether a product is installed by testing whether a product with the indicated upgradeCode exists on the host machine.
        /// </summary>
        /// <param name="upgradeCode">An MSI upgrade code.</param>
        /// <param name="minVersion">The inclusive minimum value for an acceptable version.</param>
        /// <param name="maxVersion">The inclusive maximum value for an acceptable version.</param>
        /// <returns><c>true</c> if the product is installed; otherwise, <c>false</c>.</returns>
        public bool IsUpgradeCodeInstalled(string upgradeCode, MsiVersion minVersion, MsiVersion maxVersion)
        {
            // Stops at the first related product that passes IsProductInstalled; the not-installed
            // log line is written only after enumeration runs out.
            uint i = 0;
            string productCode = null;
            while ((productCode = EnumRelatedProducts(upgradeCode, i++)) != null)
            {
                if (IsProductInstalled(upgradeCode, productCode, minVersion, maxVersion))
                {
                    return true;
                }
            }

            _logger.LogInfo("Product with upgrade code {0} is not installed.", upgradeCode);
            return false;

        }

        ///
        /// Returns true if package with given product code is installed already on the machine with UpgradeCode 'upgradeCode'
        ///
        public bool IsProductCodeInstalled(string upgradeCode, string productCode)
        {
            // Compares the product code with each related product code using an ordinal,
            // case-insensitive match and checks neither install state nor version; a null or empty
            // productCode never matches, so every related product is enumerated and false is
            // returned.
            uint i = 0;
            string installedProductCode = null;
            while ((installedProductCode = EnumRelatedProducts(upgradeCode, i++)) != null)
            {
                if ((string.IsNullOrEmpty(productCode) == false) &&
                    (string.IsNullOrEmpty(installedProductCode) == false) &&
                    (string.Compare(productCode, installedProductCode, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    _logger.LogInfo("Found installed MSI product upgrade code'{0}', product code {1}", upgradeCode, productCode);
                    return true;
                }
            }

            _logger.LogInfo("Product with upgrade code {0} is not installed.", upgradeCode);
            return false;
        }

        ///
        /// Returns true if installed product with UpgradeCode 'upgradeCode' has version between 'minVersion' and 'maxVersion' (inclusive)
        ///
        public bool IsUpgradeCodeInstalled(Guid upgradeCode, MsiVersion minVersion, MsiVersion maxVersion)
        {
            // Guid.ToString gives the hyphenated form without braces, so braces are added to form
            // the 38-character code that the string overload passes on.
            string upgradeCodeString = "{" + upgradeCode.ToString() + "}";
            return IsUpgradeCodeInstalled(upgradeCodeString, minVersion, maxVersion);
        }

        /// <summary>
        /// Returns the native result, 0 on success, and stores whatever handle came back in
        /// msiHandle; disposing msiHandle closes it.
        /// </summary>
        public static uint OpenProduct(string product, MsiHandle msiHandle)
        {
            IntPtr hInstall;
            uint res = UnsafeNativeWindowsMethods.MsiOpenProduct(product, out hInstall);
            msiHandle.Handle = hInstall;
            return res;
        }

        /// <summary>
        /// Clears the stored handle only when the close succeeds, leaving it set on failure.
        /// </summary>
        public static uint CloseHandle(MsiHandle msiHandle)
        {
            uint res = UnsafeNativeWindowsMethods.MsiCloseHandle(msiHandle.Handle);
            if (res == 0)
            {
                msiHandle.Handle = IntPtr.Zero;
            }
            return res;
        }

        /// <summary>
        /// Returns the level in effect before the call, which the property readers pass back to
        /// restore it.
        /// </summary>
        internal static UnsafeNativeWindowsMethods.InstallUILevel SetInternalUI(
            UnsafeNativeWindowsMethods.InstallUILevel uiLevel,
            IntPtr phWindow)
        {
            return (UnsafeNativeWindowsMethods.InstallUILevel)UnsafeNativeWindowsMethods.MsiSetInternalUI((uint)uiLevel, phWindow);
        }

        public static string GetProductProperty(MsiHandle msiHandle, string property)
        {
            // Two-call pattern: a zero-capacity buffer makes the first call report ERROR_MORE_DATA
            // and set length to the value's size without the terminating null; any other result
            // gives an empty string.
            int length = 0;
            // First get the length
            if (UnsafeNativeWindowsMethods.MsiGetProductProperty(msiHandle.Handle, property, new StringBuilder(length), ref length) != UnsafeNativeWindowsMethods.ERROR_MORE_DATA)
            {
                return "";
            }

            // Now get the string
            StringBuilder productValue = new StringBuilder(++length);

            if (UnsafeNativeWindowsMethods.MsiGetProductProperty(msiHandle.Handle, property, productValue, ref length) != (uint) ErrorCode.Success)
            {
                return "";
            }

            return productValue.ToString(0, length);
        }

        public static uint OpenPackage(string packagePath, MsiHandle msiHandle)
        {
            IntPtr hInstall;
            uint res = UnsafeNativeWindowsMethods.MsiOpenPackage(packagePath, out hInstall);
            msiHandle.Handle = hInstall;
            return res;
        }

        /// <summary>
        /// Passes the ignore-machine-state flag when requested and 0 otherwise; like the other open
        /// methods, it stores the handle even when the result is nonzero.
        /// </summary>
        public static uint OpenPackage(string packagePath, bool ignoreMachineState, MsiHandle msiHandle)
        {
            System.IntPtr hInstall;
            uint res = UnsafeNativeWindowsMethods.MsiOpenPackageEx(packagePath, (uint)(ignoreMachineState ? Constants.MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE : 0), out hInstall);
            msiHandle.Handle = hInstall;
            return res;
        }

        /// <summary>
        /// The raw native result is cast straight to the enum, so values outside its named members
        /// pass through unchanged.
        /// </summary>
        internal static UnsafeNativeWindowsMethods.PackageInstallState QueryProductState(string product)
        {
            return (UnsafeNativeWindowsMethods.PackageInstallState)UnsafeNativeWindowsMethods.MsiQueryProductState(product);
        }

        /// <summary>
        /// Capacity 39 holds a braced GUID of 38 characters plus the terminator; any non-success
        /// result returns null, which is what ends the enumeration loops above.
        /// </summary>
        public static string EnumRelatedProducts(string upgradeCode, uint index)
        {
            StringBuilder productCode = new StringBuilder(39);
            if (UnsafeNativeWindowsMethods.MsiEnumRelatedProducts(upgradeCode, 0, index, productCode) == UnsafeNativeWindowsMethods.ERROR_SUCCESS)
            {
                return productCode.ToString();
            }

            return null;
        }

        /// <summary>
        /// For the Default install type the installPackage argument is ignored and 0 is passed in
        /// its place.
        /// </summary>
        internal static uint ApplyPatch(string patchPackage, string installPackage, UnsafeNativeWindowsMethods.InstallType type, string commandLine)
        {
            if (type == UnsafeNativeWindowsMethods.InstallType.Default)
            {
                return UnsafeNativeWindowsMethods.MsiApplyPatch(patchPackage, 0, (int)type, commandLine);
            }

            return UnsafeNativeWindowsMethods.MsiApplyPatch(patchPackage, installPackage, (int)type, commandLine);
        }

        /// <summary>
        /// A null product code is passed as a null pointer through a separate native overload.
        /// </summary>
        internal static uint ApplyMultiplePatches(string patchPackages, string productCode, string propertiesList)
        {
            if (productCode == null)
            {
                return UnsafeNativeWindowsMethods.MsiApplyMultiplePatches(patchPackages, IntPtr.Zero, propertiesList);
            }

            return UnsafeNativeWindowsMethods.MsiApplyMultiplePatches(patchPackages, productCode, propertiesList);
        }

        internal static uint ConfigureProduct(
            string product, 
            UnsafeNativeWindowsMethods.InstallLevel installLevel, 
            UnsafeNativeWindowsMethods.PackageInstallState state)
        {
            return UnsafeNativeWindowsMethods.MsiConfigureProduct(product, (int)installLevel, (int)state);
        }

        internal static uint ConfigureProduct(
            string product, 
            UnsafeNativeWindowsMethods.InstallLevel installLevel, 
            UnsafeNativeWindowsMethods.PackageInstallState state,
            string commandLine)
        {
            return UnsafeNativeWindowsMethods.MsiConfigureProductEx(product, (int)installLevel, (int)state, commandLine);
        }

        internal static ErrorCode InstallProduct(string packagePath, string commandLine)
        {
            return (ErrorCode)UnsafeNativeWindowsMethods.MsiInstallProduct(packagePath, commandLine);
        }

        internal static uint EnableLog(
            UnsafeNativeWindowsMethods.InstallLogMode logMode, 
            string fileName, 
            UnsafeNativeWindowsMethods.InstallLogAttributes logAttributes)
        {
            return UnsafeNativeWindowsMethods.MsiEnableLog((int)logMode, fileName, (int)logAttributes);
        }
    }
}
