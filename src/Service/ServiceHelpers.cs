/*
 * Defines settable data shapes that group driver service entries by component, and a helper that
 * lists the local machine's device driver services, logging rather than throwing when that query
 * fails.
 */
using System;
using System.ServiceProcess;

using Obrotro.Ica.Tools.IcaConfiguration.Logging;

namespace Obrotro.Ica.Tools.IcaConfiguration.Service
{
    public class driverVDAProductType
    {
        public string serviceName { get; set; }
        public int installType { get; set; }

        public driverVDAProductType() { }
    }
    public class DriversPerComponent
    {
        public string componentName { get; set; }
        public driverVDAProductType[] drivers { get; set; }

        public DriversPerComponent() { }

    }

    /// <summary>
    /// The nesting runs list, then per-component entries, then each driver's service name and
    /// install type.
    /// </summary>
    public class ComponentDriverList
    {
        public string[] Comment { get; set; }
        public DriversPerComponent[] driversPerComponent { get; set; }

        public ComponentDriverList() { }
    }

    public class ServiceHelpers
    {
        private ILogger logger;

        public ServiceHelpers(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns null, not an empty array, when GetDevices throws, so callers must check for
        /// null.
        /// </summary>
        public ServiceController[] getDeviceServices()
        {
            ServiceController[] drivers = null;
            try
            {
                drivers = ServiceController.GetDevices();
            }
            catch (Exception ex)
            {
                logger.LogException("Can not query ServiceController for services" + ex.ToString());
            }

            return drivers;
        }


    }

    /// <summary>
    /// Named members take 0 through 3 in declaration order; UNKNOWN alone is pinned to -1.
    /// </summary>
    public enum installTypeJsonValues { CWA, WS_ONLY, TS_ONLY, BOTH_WS_TS, UNKNOWN = -1 }
}
