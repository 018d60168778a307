namespace Obrotro.Ica.Tools.IcaConfiguration
{
    /// <summary>
    /// Values of the Windows SDK that the program passes to native calls.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// MsiOpenPackageEx flag: open the package without checking the machine's installed state.
        /// </summary>
        public const int MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE = 1;
    }
}
