namespace Obrotro.Ica.Tools.IcaConfiguration
{
    /// <summary>
    /// Values are the Win32 system error codes of the same names, so they can be compared directly
    /// with a native return value.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        InsufficientBuffer = 122,
        AlreadyExists = 183,
        MoreData = 234,
        NoMoreItems = 259
    }

    public enum ExecutionMode
    {
        /// <summary>
        /// Configure is 0, so an unset or default ExecutionMode field means Configure.
        /// </summary>
        Configure = 0,
        Reconfigure = 1,
        DumpConfiguration = 2,
        Upgrade = 3,
        CleanUp = 4,
        PreCleanUp = 5,
        ConfigureUpsServer = 6
    }

    public enum OS
    {
        Unknown = 0,
        /// <summary>
        /// Same value as Unknown: ConfigurationProvider.OSVersion reads it as "not yet queried",
        /// and GetVersionEx answers it for a version it does not map.
        /// </summary>
        UnSupportedOS = 0,
        Windows2000 = 1,
        Windows2000Server = 2,
        WindowsXP = 3,
        WindowsServer2003 = 4,
        WindowsServer2003R2 = 5,
        WindowsVista = 6,
        WindowsServer2008 = 7,
        WindowsServer2008R2 = 8,
        Windows7 = 9,
        Windows8 = 10,
        Windows8Server = 11
    }

    /// <summary>
    /// Values of the ProductInstalled registry value; IsIcaInstalled compares it with ICA.
    /// </summary>
    public enum Product
    {
        ICA = 1
    }
}
