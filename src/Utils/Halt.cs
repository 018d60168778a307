/*
 * Declares enumerations for the state a Windows service is awaited to reach and for the result of
 * such a service operation.
 */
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
        ServiceNotFound = 4,
        Successful = 1,
        Failed = 2,
        TimedOut = 3
    }
}
