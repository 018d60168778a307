using Obrotro.Ica.Tools.IcaConfiguration.Exceptions;
using Obrotro.Ica.Tools.IcaConfiguration.Utils;
using System.ServiceProcess;

namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    public enum WaitForService
    {
        ToStart = 0,
        ToStop = 1,
        ToPause = 2
    }

    public enum WindowsServiceStatus
    {
        None = 0,
        /// <summary>
        /// Shares the value 0 with None, so the two compare equal and cannot be told apart.
        /// </summary>
        ServiceNotFound = 0,
        Successful = 1,
        Failed = 2,
        TimedOut = 3
    }
}
