namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ServiceProcess;
    using System.Threading;
    using Obrotro.Ica.Tools.IcaConfiguration.PInvoke;

    /// <summary>
    /// Utility allows starting and stopping of service
    /// </summary>
    public static class WindowsService
    {
        /// <summary>
        /// Default time out in seconds
        /// </summary>
        public const int DefaultServiceTimeoutSeconds = 300;

        /// <summary>
        /// Poll interval for every wait loop. Timeouts are checked only after a poll, so a TimedOut
        /// result can arrive up to about 250 ms past the limit.
        /// </summary>
        private const int DefaultSleepMilliseconds = 250;

        /// <summary>
        /// Start a service by name
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <returns>Service Status</returns>
        public static WindowsServiceStatus Start(string serviceName)
        {
            // An empty name is rejected with ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            return Start(new string[] { serviceName }, TimeSpan.FromSeconds(DefaultServiceTimeoutSeconds))[0];
        }

        /// <summary>
        /// Start a service by name
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="timeout">Timeout to wait for service start</param>
        /// <returns>Service Status</returns>
        public static WindowsServiceStatus Start(string serviceName, TimeSpan timeout)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            return Start(new string[] { serviceName }, timeout)[0];
        }

        /// <summary>
        /// Start services
        /// </summary>
        /// <param name="serviceNames">Service names</param>
        /// <returns>Service status list. Values positions are exactly the same as input service name array.</returns>
        public static WindowsServiceStatus[] Start(string[] serviceNames)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            // The default timeout scales with the count and is shared by the whole batch: 3
            // services get 900 seconds in total, not 300 each. An empty array returns an empty
            // result at once.
            return Start(serviceNames, TimeSpan.FromSeconds(DefaultServiceTimeoutSeconds * serviceNames.Length));
        }

        /// <summary>
        /// Start list of services
        /// </summary>
        /// <param name="serviceNames">Service names</param>
        /// <param name="timeout">Timeout to wait for service start</param>
        /// <returns>Service status list. Values positions are exactly the same as input service name array.</returns>
        public static WindowsServiceStatus[] Start(string[] serviceNames, TimeSpan timeout)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            WindowsServiceStatus[] result = new WindowsServiceStatus[serviceNames.Length];
            // Keyed by input position, so results line up with serviceNames even when a name
            // appears twice.
            Dictionary<int, ServiceController> serviceControllers = new Dictionary<int, ServiceController>(serviceNames.Length);
            List<ServiceController> created = new List<ServiceController>(serviceNames.Length);

            // start all services
            for (int index = 0; index < serviceNames.Length; index++)
            {
                ServiceController service = new ServiceController(serviceNames[index]);
                created.Add(service);

                // Missing services are reported as ServiceNotFound and not waited on.
                if (!DoesServiceExist(service))
                {
                    result[index] = WindowsServiceStatus.ServiceNotFound;
                    continue;
                }

                ServiceControllerStatus status = service.Status;
                // Only Stopped or StopPending services get a Start call. Any other state,
                // including Paused or StartPending, counts as Successful at once without waiting.
                if (status == ServiceControllerStatus.Stopped || status == ServiceControllerStatus.StopPending)
                {
                    try
                    {
                        service.Start();
                        // Added only after Start returns, so services that failed to start are
                        // never polled.
                        serviceControllers.Add(index, service);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        result[index] = WindowsServiceStatus.Failed;
                    }
                    catch (InvalidOperationException)
                    {
                        // We are putting notification on several service. 
                        // Either control is passed to us and we cannot start the service.
                        result[index] = WindowsServiceStatus.Failed;
                    }
                }
                else
                {
                    result[index] = WindowsServiceStatus.Successful;
                }
            }

            // wait for start.
            DateTime startTime = DateTime.UtcNow;

            // One clock covers the whole batch and starts after all Start calls are issued. The
            // loop ends once every pending service has been resolved and removed.
            while (serviceControllers.Count > 0)
            {
                Thread.Sleep(DefaultSleepMilliseconds);

                // iterate over a copy, since the dictionary is modified inside the loop

                foreach (KeyValuePair<int, ServiceController> controller in new Dictionary<int, ServiceController>(serviceControllers))
                {
                    ServiceController service = controller.Value;
                    // Status is cached by ServiceController until Refresh is called.
                    service.Refresh();

                    ServiceControllerStatus status = service.Status;
                    switch (status)
                    {
                        // StartPending, and any state not listed, falls through to the timeout
                        // check.
                        case ServiceControllerStatus.StartPending:
                            break;

                        case ServiceControllerStatus.Running:
                            result[controller.Key] = WindowsServiceStatus.Successful;
                            serviceControllers.Remove(controller.Key);
                            continue;

                        // A service that goes back to Stopped after Start is treated as a failed
                        // start.
                        case ServiceControllerStatus.Stopped:
                            result[controller.Key] = WindowsServiceStatus.Failed;
                            serviceControllers.Remove(controller.Key);
                            continue;
                    }

                    // UtcNow keeps the elapsed time free of daylight-saving shifts.
                    if ((DateTime.UtcNow - startTime) > timeout)
                    {
                        result[controller.Key] = WindowsServiceStatus.TimedOut;
                        serviceControllers.Remove(controller.Key);
                    }
                }
            }

            created.ForEach(service => service.Dispose());
            return result;
        }

        /// <summary>
        /// Stop a service by name
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <returns>Service Status</returns>
        public static WindowsServiceStatus Stop(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            return Stop(new string[] { serviceName }, TimeSpan.FromSeconds(DefaultServiceTimeoutSeconds))[0];
        }

        /// <summary>
        /// Stop a service by name
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="timeout">Timeout to wait for service to stop</param>
        /// <returns>Service Status</returns>
        public static WindowsServiceStatus Stop(string serviceName, TimeSpan timeout)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            return Stop(new string[] { serviceName }, timeout)[0];
        }

        /// <summary>
        /// Stop list of services
        /// </summary>
        /// <param name="serviceNames">Service names</param>
        /// <returns>Service status list. Values positions are exactly the same as input service name array.</returns>
        public static WindowsServiceStatus[] Stop(string[] serviceNames)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            return Stop(serviceNames, TimeSpan.FromSeconds(DefaultServiceTimeoutSeconds * serviceNames.Length));
        }

        /// <summary>
        /// Stop list of services
        /// </summary>
        /// <param name="serviceNames">Service names</param>
        /// <param name="timeout">Timeout to wait for service to stop</param>
        /// <returns>Service status list. Values positions are exactly the same as input service name array.</returns>
        public static WindowsServiceStatus[] Stop(string[] serviceNames, TimeSpan timeout)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            WindowsServiceStatus[] result = new WindowsServiceStatus[serviceNames.Length];
            Dictionary<int, ServiceController> serviceControllers = new Dictionary<int, ServiceController>(serviceNames.Length);
            List<ServiceController> created = new List<ServiceController>(serviceNames.Length);

            // stop all services
            for (int index = 0; index < serviceNames.Length; index++)
            {
                ServiceController service = new ServiceController(serviceNames[index]);
                created.Add(service);

                if (!DoesServiceExist(service))
                {
                    result[index] = WindowsServiceStatus.ServiceNotFound;
                    continue;
                }

                // don't wait,if stopped...
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    result[index] = WindowsServiceStatus.Successful;
                    continue;
                }

                try
                {
                    // A service already stopping gets no second Stop call. It is only waited on.
                    if (service.Status != ServiceControllerStatus.StopPending)
                    {
                        service.Stop();
                    }
                    // Added only when Stop did not throw, so failed stops are never polled.
                    serviceControllers.Add(index, service);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    result[index] = WindowsServiceStatus.Failed;
                }
                catch (InvalidOperationException)
                {
                    // We are putting notification on several service. 
                    // Either control is passed to us and we cannot stop the service.
                    result[index] = WindowsServiceStatus.Failed;
                }
            }

            // wait for stop.
            DateTime stopTime = DateTime.UtcNow;

            while (serviceControllers.Count > 0)
            {
                Thread.Sleep(DefaultSleepMilliseconds);

                // iterate over a copy, since the dictionary is modified inside the loop

                foreach (KeyValuePair<int, ServiceController> controller in new Dictionary<int, ServiceController>(serviceControllers))
                {
                    ServiceController service = controller.Value;
                    service.Refresh();

                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        result[controller.Key] = WindowsServiceStatus.Successful;
                        serviceControllers.Remove(controller.Key);
                        continue;
                    }

                    // Any state other than Stopped, including Running, keeps waiting until the
                    // shared timeout.
                    if ((DateTime.UtcNow - stopTime) > timeout)
                    {
                        result[controller.Key] = WindowsServiceStatus.TimedOut;
                        serviceControllers.Remove(controller.Key);
                        continue;
                    }
                }
            }

            created.ForEach(service => service.Dispose());
            return result;
        }

        /// <summary>
        /// Waits for a service to enter a state
        /// </summary>
        /// <param name="serviceName">The name</param>
        /// <param name="waitForService">The state to wait for</param>
        /// <returns>The result of the operation</returns>
        public static WindowsServiceStatus WaitFor(string serviceName, WaitForService waitForService)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            return WaitFor(new string[] { serviceName }, waitForService, TimeSpan.FromSeconds(DefaultServiceTimeoutSeconds))[0];
        }

        /// <summary>
        /// Waits for a service to enter a state
        /// </summary>
        /// <param name="serviceName">The name</param>
        /// <param name="waitForService">The state to wait for</param>
        /// <param name="timeout">The timeout</param>
        /// <returns>The result of the operation</returns>
        public static WindowsServiceStatus WaitFor(string serviceName, WaitForService waitForService, TimeSpan timeout)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            return WaitFor(new string[] { serviceName }, waitForService, timeout)[0];            
        }

        /// <summary>
        /// Waits for multiple services to enter a state
        /// </summary>
        /// <param name="serviceNames">The service names.</param>
        /// <param name="waitForService">To filter status to wait for.</param>
        /// <returns>Wait status</returns>
        public static WindowsServiceStatus[] WaitFor(string[] serviceNames, WaitForService waitForService)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            return WaitFor(serviceNames, waitForService, TimeSpan.FromSeconds(DefaultServiceTimeoutSeconds * serviceNames.Length));            
        }

        /// <summary>
        /// Waits for multiple services to enter a state
        /// </summary>
        /// <param name="serviceNames">The service names</param>
        /// <param name="waitForService">The state to wait for.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>The result of the operation</returns>
        public static WindowsServiceStatus[] WaitFor(string[] serviceNames, WaitForService waitForService, TimeSpan timeout)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            // As in Start and Stop, a missing service is reported as ServiceNotFound and not polled.
            WindowsServiceStatus[] result = new WindowsServiceStatus[serviceNames.Length];
            Dictionary<int, ServiceController> serviceControllers = new Dictionary<int, ServiceController>(serviceNames.Length);
            List<ServiceController> created = new List<ServiceController>(serviceNames.Length);

            // create a controller for each service
            for (int index = 0; index < serviceNames.Length; index++)
            {
                ServiceController service = new ServiceController(serviceNames[index]);
                created.Add(service);
                if (!DoesServiceExist(service))
                {
                    result[index] = WindowsServiceStatus.ServiceNotFound;
                    continue;
                }
                serviceControllers.Add(index, service);
            }

            // wait for the requested state.
            DateTime startTime = DateTime.UtcNow;

            while (serviceControllers.Count > 0)
            {
                // sleep
                Thread.Sleep(DefaultSleepMilliseconds);

                foreach (KeyValuePair<int, ServiceController> controller in new Dictionary<int, ServiceController>(serviceControllers))
                {
                    ServiceController service = controller.Value;

                    service.Refresh();

                    // A waitForService value other than these three never matches, so only the
                    // timeout ends its wait.
                    if ((waitForService == WaitForService.ToStart && service.Status == ServiceControllerStatus.Running)
                        || (waitForService == WaitForService.ToStop && service.Status == ServiceControllerStatus.Stopped)
                        || (waitForService == WaitForService.ToPause && service.Status == ServiceControllerStatus.Paused))
                    {
                        result[controller.Key] = WindowsServiceStatus.Successful;
                        serviceControllers.Remove(controller.Key);
                    }
                    else if ((DateTime.UtcNow - startTime) > timeout)
                    {
                        result[controller.Key] = WindowsServiceStatus.TimedOut;
                        serviceControllers.Remove(controller.Key);   
                    }
                }
            }

            created.ForEach(service => service.Dispose());
            return result;
        }

        /// <summary>
        /// Change start mode for a service
        /// </summary>
        /// <param name="serviceName">Service Name</param>
        /// <param name="startMode">Start Mode</param>
        public static void ChangeStartMode(string serviceName, ServiceStartMode startMode)
        {
            // A service that does not exist is silently ignored.
            if (!DoesServiceExist(serviceName))
            {
                return;
            }

            // IMPORTANT: If this service is set to disable WE MUST stop it first, else
            // the change start mode call will fail. :-(
            if (startMode == ServiceStartMode.Disabled)
            {
                // The Stop result is ignored, so the start mode change goes ahead even after a
                // failed or timed-out stop. It may block for up to the 300 second default.
                Stop(serviceName);
            }

            UnsafeNativeWindowsMethods.ChangeServiceStartMode(serviceName, startMode);
        }

        private static bool DoesServiceExist(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    return DoesServiceExist(service);
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Existence is probed by reading Status, which throws InvalidOperationException when no
        /// such service is installed.
        /// </summary>
        private static bool DoesServiceExist(ServiceController service)
        {
            try
            {
                // Required to get changes 
                service.Refresh();
                // Read only for its side effect of throwing. The value is discarded.
                service.Status.ToString(); // To force execution of expression
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static bool IsServiceRunning(string serviceName)
        {
            // A null or empty name returns false.
            if (!string.IsNullOrEmpty(serviceName))
            {
                // succeeds if the service exists, install is defined by a successful registration,
                using (ServiceController service = new ServiceController(serviceName))
                {
                    // A service that is not installed is not running.
                    if (DoesServiceExist(service) && service.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

 }
