/*
 * Adds, removes and queries Windows Firewall exceptions for applications, ports and rule groups
 * through two COM objects created once in the constructor: a legacy firewall manager and, where it
 * can be created, an advanced policy object. Each public add or remove call checks
 * IsAdvanceFirewallSupported and takes the advanced rule methods when the policy object exists,
 * otherwise the FW*Simple methods that work on the legacy profiles. CurrentProfileOnly is read at
 * call time and chooses between the active profile and a wider set. Most COM errors are logged and
 * swallowed, other exceptions are logged and rethrown, and Dispose releases both COM objects.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Unity;
using Net = Microsoft.TeamFoundation.Common;
using BuildNet = Microsoft.TeamFoundation.Build.Common;

namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    /// <summary>
    /// Class to configure firewall settings
    /// </summary>
    public sealed class FirewallConfiguration : IDisposable
    {
        // ReSharper disable InconsistentNaming
        private const String ClassName = "FirewallConfiguration";
        /// <summary>
        /// Turned into a Guid and activated by GetFirewallManager to obtain the legacy manager
        /// interface.
        /// </summary>
        private const String CLSID_FIREWALL_MANAGER = "{304CE942-6E39-40D8-943A-B913C40C9CD4}";
        /// <summary>
        /// ProgIDs of COM classes: the first two build legacy authorized-application and open-port
        /// entries, the last two build the advanced policy and its rule objects.
        /// </summary>
        private const String PROGID_ALLOW_APPLICATION = "HNetCfg.FwAuthorizedApplication";
        private const String PROGID_OPEN_PORT = "HNetCfg.FWOpenPort";
        private const String PROGID_ADV_FIREWALL = "HNetCfg.FwPolicy2";
        private const String PROGID_ADV_FIREWALL_RULE = "HNetCfg.FWRule";
        /// <summary>
        /// Service name checked by IsFirewallServiceRunning.
        /// </summary>
        private const String WindowsFirewallServiceName = "MpsSvc";
        // ReSharper restore InconsistentNaming

        private Net.INetFwMgr fwManager = null;
        /// <summary>
        /// Null when the advanced policy could not be created. IsAdvanceFirewallSupported is
        /// derived only from this field, so it decides every advanced-versus-legacy branch.
        /// fwManager can be null in the same way, and then legacy calls throw
        /// NullReferenceException and land in their general catch blocks.
        /// </summary>
        private BuildNet.INetFwPolicy2 fwPolicy2 = null;
        /// <summary>
        /// Set by Dispose so that a second call, including the one made by the finalizer, does not
        /// release the COM objects again.
        /// </summary>
        private bool bDisposed = false;
        private readonly IUnityContainer _container;
        private readonly ILogger _logger;
        /// <summary>
        /// Captured once from the culture current at construction and used only to parse port
        /// numbers on the legacy path of AddPortException.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Constructor. Creates a firewall manager object and a Windows firewall policy object.
        /// all operations will be done on Windows firewall
        /// </summary>
        public FirewallConfiguration(IUnityContainer container)
        {
            // The logger is resolved before the COM objects are created because GetFirewallManager
            // and GetFirewallPolicy2 report their failures through it. Creating them first would
            // turn a failed creation into a NullReferenceException instead of a log entry.
            _container = container;
            _logger = _container.Resolve<ILogger>();
            // Neither creation throws on an activation or COM failure. Each returns null after
            // logging, so construction succeeds even where no usable firewall interface exists.
            fwManager = GetFirewallManager();
            fwPolicy2 = GetFirewallPolicy2();
            // Defaults to the wide scope. Set it before calling the add, remove or rule-group
            // methods, since each reads it when called.
            this.CurrentProfileOnly = false;
        }

        #region Public

        /// <summary>
        /// Check if the windows firewall is enabled
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool IsFirewallEnabled
        {
            get
            {
                bool result;
                using (var logger = _logger.LogFunction<bool>(ClassName, "IsFirewallEnabled"))
                {
                    try
                    {
                        // Only the current profile of the legacy manager is read, even when the
                        // advanced policy exists. A null fwManager throws NullReferenceException
                        // here, and the general catch turns it into false, so a failed query and a
                        // disabled firewall both report false.
                        result = logger.ReturnValue = this.fwManager.LocalPolicy.CurrentProfile.FirewallEnabled;
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("Unable to get Firewall data. COM runtime error {0}", e.ToString());
                        result = false;
                    }
                    catch (ArgumentNullException e)
                    {
                        _logger.LogError("Null reference. This could also happen if firewall is turned off {0}",
                            e.ToString());
                        result = false;
                    }
                    catch (Exception e)
                    {
                        _logger.LogError("Unknown Exception. Unable to get Firewall data {0}", e.ToString());
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Check if the windows firewall service is running
        /// </summary>
        public bool IsFirewallServiceRunning
        {
            get
            {
                bool result = false;
                using (var logger = _logger.LogFunction<bool>(ClassName, "IsFirewallServiceRunning"))
                {
                    // There is no try here, so anything the service check throws reaches the
                    // caller, unlike IsFirewallEnabled.
                    result = logger.ReturnValue = WindowsService.IsServiceRunning(WindowsFirewallServiceName);
                }
                return result;
            }
        }

        /// <summary>
        /// check if the windows firewall supports advanced firewall configuration
        /// </summary>
        public bool IsAdvanceFirewallSupported
        {
            get
            {
                // True exactly when the constructor managed to create the policy object. Only the
                // constructor assigns fwPolicy2, so the answer is fixed for the object's lifetime.
                if (this.fwPolicy2 != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Determines if the rule should be added to the current profile only or to all profiles
        /// </summary>
        public bool CurrentProfileOnly { get; set; }

        /// <summary>
        /// Add application to the firewall exception list,
        /// </summary>
        /// <param name="name">Friendly display name</param>
        /// <param name="applicationPath">Path to application</param>
        /// <param name="description">Description for the firewall rule</param>
        /// <param name="allowedPorts">Port numbers to be allowed on the firewall. Wildcards are allowed. Multiple rules can be separated by ,</param>
        /// <param name="protocol">protocol tcp or udp</param>
        /// <param name="groupName">group name of the rule</param>
        /// <param name="direction">Direction of the rule. in or out</param>
        public void AddApplicationException(String name, String applicationPath, String description, String allowedPorts, Net.NET_FW_IP_PROTOCOL_ protocol, String groupName, BuildNet.NET_FW_RULE_DIRECTION_ direction)
        {
            try
            {
                // The legacy branch uses only name and applicationPath, and ignores description,
                // ports, protocol, group and direction. COMExceptions from either branch are
                // logged and swallowed, so the caller sees no difference from success. Any other
                // exception is logged and rethrown with its original stack.
                if (this.IsAdvanceFirewallSupported)
                    AddRuleToAdvancedFirewall(name, applicationPath, description, allowedPorts, protocol, groupName, direction);
                else
                    this.FWAddAppExceptionSimple(name, applicationPath);
            }
            catch (COMException e)
            {
                _logger.LogError("AddApplicationException: COM runtime error. Failed to add {0} application to firewall exceptions. {1}", name, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("AddApplicationException: Unknown Exception. Failed to add {0} application to firewall exceptions. {1}", name, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Add port to the firewall exception list,
        /// </summary>
        /// <param name="name">Friendly display name</param>
        /// <param name="description">Description for the firewall rule</param>
        /// <param name="allowedPorts">Port numbers to be allowed on the firewall. Wildcards are allowed. Multiple rules can be separated by ,</param>
        /// <param name="protocol">protocol tcp or udp</param>
        /// <param name="groupName">group name of the rule</param>
        /// <param name="direction">Direction of the rule. in or out</param>
        public void AddPortException(String name, String description, String allowedPorts, Net.NET_FW_IP_PROTOCOL_ protocol, String groupName, BuildNet.NET_FW_RULE_DIRECTION_ direction)
        {
            try
            {
                // On the advanced path the whole allowedPorts string, commas and wildcards
                // included, becomes the local ports of one rule. The legacy path splits it and
                // opens each number as its own entry, all under the same name.
                if (this.IsAdvanceFirewallSupported)
                    AddRuleToAdvancedFirewall(name, null, description, allowedPorts, protocol, groupName, direction);
                else
                    // The legacy interface takes one port per exception, so each listed port is added.
                    foreach (String port in allowedPorts.Split(','))
                        this.FWAddPortExceptionSimple(name, Int32.Parse(port, numberFormatInfo), protocol);
            }
            catch (COMException e)
            {
                _logger.LogError("AddApplicationException: COM runtime error. Failed to add {0} application to firewall exceptions. {1}", name, e.ToString());
            }
            catch (ArgumentNullException e)
            {
                // A null allowedPorts on the legacy path fails at Split with
                // NullReferenceException, not here; that goes to the general catch and is
                // rethrown.
                _logger.LogError("AddApplicationException: Null Reference. Port number specified maybe null. {0}", e.ToString());
            }
            catch (FormatException e)
            {
                // Reached when a piece cannot be parsed as an integer on the legacy path, such as
                // "*" or "80-90". With "80,abc", port 80 is already opened when "abc" fails, and
                // nothing is rolled back.
                _logger.LogError("AddApplicationException: Format Exception. Port number {0} specified may not be of correct format. {1}",allowedPorts, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("AddApplicationException: Unknown Exception. Failed to add {0} application to firewall exceptions. {1}", name, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Remove application from the firewall exception list
        /// </summary>
        /// <param name="name">Friendly display name</param>
        /// <param name="applicationPath">Path to application</param>
        public void RemoveApplicationException(String name, String applicationPath)
        {
            try
            {
                // The advanced path removes by rule name and ignores applicationPath. The legacy
                // path removes by applicationPath and ignores name. Callers must pass both values
                // matching how the exception was added.
                if (this.IsAdvanceFirewallSupported)
                    this.RemoveRuleFromAdvancedFirewall(name);
                else
                    this.FWRemoveAppExceptionSimple(applicationPath);
            }
            catch (COMException e)
            {
                _logger.LogError("RemoveApplicationException: COM runtime error. Failed to remove {0} application from firewall exceptions. {1}", name, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("RemoveApplicationException: Unknown Exception. Failed to remove {0} application from firewall exceptions. {1}", name, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Remove port from the firewall exception list
        /// </summary>
        /// <param name="name">Friendly display name</param>
        /// <param name="protocol">Protocol tcp or udp</param>
        public void RemovePortException(String name, Net.NET_FW_IP_PROTOCOL_ protocol)
        {
            try
            {
                // The legacy path looks up the entry by its display name in the current profile
                // and then removes it by port number. The protocol is used only on that path.
                if (this.IsAdvanceFirewallSupported)
                    this.RemoveRuleFromAdvancedFirewall(name);
                else
                    this.FWRemovePortExceptionSimple(name, protocol);
            }
            catch (COMException e)
            {
                _logger.LogError("RemovePortException: COM runtime error. Failed to remove {0} port exception from firewall. {1}", name, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("RemovePortException: Unknown Exception. Failed to remove {0} port exception from firewall. {1}", name, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Check if the specified app is already in the firewall exception list
        /// </summary>
        /// <param name="appName">Friendly display name</param>
        /// <param name="applicationPath">Path to application</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool IsAppAlreadyExcluded(String appName, String applicationPath)
        {
            bool enabled = false;
            try
            {
                // The lookup is keyed by the executable path; appName only labels the log lines.
                // The legacy current profile is used even when the advanced policy is available.
                // If Item throws, the method returns false, so an absent entry and a failed query
                // give the same answer.
                enabled = this.fwManager.LocalPolicy.CurrentProfile.AuthorizedApplications.Item(applicationPath).Enabled;
            }
            catch (COMException e)
            {
                _logger.LogError("{0}: COM runtime error. Failed to find application in firewall exception list. {1}", appName, e.ToString());
                return false;
            }
            catch (Exception e)
            {
                _logger.LogError("{0}: Unknown Exception. {1}", appName, e.ToString());
                return false;
            }
            // Reached only after a successful lookup. The entry's Enabled flag is returned, so a
            // found but disabled entry still yields false.
            _logger.LogInfo("{0}: Found application in firewall exception list.", appName);
            return enabled;
        }

        /// <summary>
        /// Check if the specified port is already in the firewall exception list
        /// </summary>
        /// <param name="portNum">Port number</param>
        /// <param name="protocol">Protocol tcp or udp</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public bool IsPortAlreadyExcluded(int portNum, Net.NET_FW_IP_PROTOCOL_ protocol)
        {
            bool enabled = false;
            try
            {
                // Entries are keyed by the port and protocol pair, so 80/TCP and 80/UDP are
                // separate. As in IsAppAlreadyExcluded, only the legacy current profile is
                // consulted, and a throwing lookup yields false.
                enabled = this.fwManager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Item(portNum, protocol).Enabled;
            }
            catch (COMException e)
            {
                _logger.LogError("{0}: COM runtime error. Failed to find port number in firewall globally open ports. {1}", portNum, e.ToString());
                return false;
            }
            catch (Exception e)
            {
                _logger.LogError("{0}: Unknown Exception. {1}", portNum, e.ToString());
                return false;
            }
            _logger.LogInfo("{0}: Found port in firewall globally open ports.", portNum);
            return enabled;
        }

        /// <summary>
        /// Configre Advance Firewall Rule Group
        /// </summary>
        /// <param name="ruleGroupName">grouo name of the exceptions</param>
        /// <param name="bEnable">true to enable, false to disable exception for rule group</param>
        /// <returns>true if successfully configured rule group else false</returns>
        public bool ConfigureAdvFWRuleGroup(String ruleGroupName, bool bEnable)
        {
            // There is no legacy fallback because rule groups exist only in the advanced policy.
            // Without it the method reports false without trying anything.
            if (!this.IsAdvanceFirewallSupported)
            {
                _logger.LogInfo("ConfigureAdvFWRuleGroup: Advanced Firewall configuration not supported");
                return false;
            }
            try
            {
                // CurrentProfileTypes is a bit mask of the active profiles. int.MaxValue sets
                // every bit below the sign bit, which covers every profile flag.
                if (this.CurrentProfileOnly)
                    this.fwPolicy2.EnableRuleGroup(this.fwPolicy2.CurrentProfileTypes, ruleGroupName, bEnable);
                else
                    this.fwPolicy2.EnableRuleGroup(int.MaxValue, ruleGroupName, bEnable);
            }
            catch (COMException e)
            {
                _logger.LogError("ConfigureAdvFWRuleGroup: COM runtime error. Failed to configure rule group for {0}. {1}", ruleGroupName, e.ToString());
                return false;
            }
            catch (Exception e)
            {
                _logger.LogError("ConfigureAdvFWRuleGroup: Unknown Exception. {0}", e.ToString());
                throw;
            }
            _logger.LogInfo("ConfigureAdvFWRuleGroup: Successfully configured rule group {0}", ruleGroupName);
            return true;
        }

        /// <summary>
        /// Query Advance Firewall if a rule group has already been enabled
        /// </summary>
        /// <param name="ruleGroupName">name of the rule group which is to be queried for</param>
        /// <returns>true if present and enabled else false</returns>
        public bool IsRuleGroupAlreadyEnabled(String ruleGroupName)
        {
            // Same precondition as ConfigureAdvFWRuleGroup. False here can mean unsupported,
            // disabled, or a COM failure.
            if (!this.IsAdvanceFirewallSupported)
            {
                _logger.LogInfo("IsRuleGroupAlreadyEnabled: Advanced Firewall configuration not supported");
                return false;
            }
            try
            {
                // Uses the same profile mask choice as ConfigureAdvFWRuleGroup, so a check is made
                // against the scope a later enable would use.
                if (this.CurrentProfileOnly)
                    return this.fwPolicy2.IsRuleGroupEnabled(this.fwPolicy2.CurrentProfileTypes, ruleGroupName);
                else
                    return this.fwPolicy2.IsRuleGroupEnabled(int.MaxValue, ruleGroupName);
            }
            catch (COMException e)
            {
                _logger.LogError("IsRuleGroupAlreadyEnabled: COM runtime error. {0}", e.ToString());
                return false;
            }
            catch (Exception e)
            {
                _logger.LogError("IsRuleGroupAlreadyEnabled: Unknown Exception. {0}", e.ToString());
                throw;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Gets the Windows Firewall access interface
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private Net.INetFwMgr GetFirewallManager()
        {
            // GetTypeFromCLSID sits outside the try, so anything it throws reaches the constructor
            // uncaught.
            Type objectType = Type.GetTypeFromCLSID(new Guid(CLSID_FIREWALL_MANAGER));
            try
            {
                // The "as" cast gives null rather than an exception if the created object lacks
                // the interface, so fwManager can end up null without any log entry.
                return Activator.CreateInstance(objectType) as Net.INetFwMgr;
            }
            catch (ArgumentNullException e)
            {
                _logger.LogError("GetFirewallManager failed. Null reference. This could also happen if firewall is turned off {0}", e.ToString());
                return null;
            }
            catch (COMException e)
            {
                _logger.LogError("GetFirewallManager failed. COM runtime error {0}", e.ToString());
                return null;
            }
            catch (Exception e)
            {
                _logger.LogError("Unknown Exception. GetFirewallManager failed. {0}", e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Creates the advanced policy object by ProgID. Every failure is logged and yields null,
        /// which makes IsAdvanceFirewallSupported false for this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private BuildNet.INetFwPolicy2 GetFirewallPolicy2()
        {
            try
            {
                // Type.GetTypeFromProgID returns null for an unregistered ProgID, and
                // Activator.CreateInstance then throws ArgumentNullException. That is the catch
                // reached where the advanced policy class is not registered. A failed direct cast
                // would throw InvalidCastException, which the general catch handles.
                return (BuildNet.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(PROGID_ADV_FIREWALL));
            }
            catch (NotSupportedException e)
            {
                _logger.LogError("GetFirewallPolicy2 failed. INetFwPolicy2 is probably not supported in the current OS. INetFwPolicy2 Requires Vista and above.{0}", e.ToString());
                return null;
            }
            catch (ArgumentNullException e)
            {
                _logger.LogError("GetFirewallPolicy2 failed. Null reference. This could also happen if firewall is turned off {0}", e.ToString());
                return null;
            }
            catch (COMException e)
            {
                _logger.LogError("GetFirewallPolicy2 failed. COM runtime error{0}", e.ToString());
                return null;
            }
            catch (Exception e)
            {
                _logger.LogError("Unknown Exception. GetFirewallPolicy2 failed. {0}", e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Helper function to enumerate through the GloballyOpenPorts collection.
        /// This function is written for code clean up reasons. Find and remove the specified friendly name from the firewall.
        /// </summary>
        private void FindAndRemovePortByName(IEnumerator enumerate, FirewallConfiguration fCfg, String friendlyName, Net.NET_FW_IP_PROTOCOL_ protocol)
        {
            Net.INetFwOpenPort port = null;
            bool bFound = false;
            try
            {
                // Stops at the first entry whose Name equals friendlyName under an ordinal,
                // case-sensitive comparison. Later entries with the same name are left in place.
                while (enumerate.MoveNext())
                {
                    port = (Net.INetFwOpenPort)enumerate.Current;
                    if (port != null && String.Equals(port.Name, friendlyName))
                    {
                        bFound = true;
                        _logger.LogInfo("{0} : Found port with specified friendly name.", friendlyName);
                        _logger.LogInfo("{0} : Removing port exception {1}...", friendlyName, port.Port);
                        // Removal goes through fCfg's number-based overload, so it honours
                        // fCfg.CurrentProfileOnly. It also uses the caller's protocol rather than
                        // the protocol stored on the found entry.
                        fCfg.FWRemovePortExceptionSimple(port.Port, protocol);
                        // Breaking right after the removal also keeps the enumerator from
                        // advancing over a collection that has just changed.
                        break; // we are done
                    }
                }
                // A missing name is only logged; no exception tells the caller nothing was
                // removed.
                if (!bFound)
                {
                    _logger.LogInfo("FindAndRemovePortByName: {0} : Port name was not found. No action taken.", friendlyName);
                }
                else
                {
                    _logger.LogInfo("FindAndRemovePortByName: {0} : Port name was found and removed.", friendlyName);
                }
            }
            catch (Exception e)
            {
                _logger.LogError("FindAndRemovePortByName: {0} : Failed to remove port from firewall exceptions. {1}", friendlyName, e.ToString());
                throw;
            }
            finally
            {
                port = null;
            }
        }

        /// <summary>
        /// Builds an allow rule from the arguments. Any existing rule with the same name is deleted
        /// first, so repeated calls replace the rule instead of adding copies.
        /// </summary>
        private void AddRuleToAdvancedFirewall(string name, string applicationPath, string description, string allowedPorts, Net.NET_FW_IP_PROTOCOL_ protocol, string groupName, BuildNet.NET_FW_RULE_DIRECTION_ direction)
        {
            // The rule object is created outside the try, so a creation failure propagates without
            // a log entry and without reaching the finally.
            BuildNet.INetFwRule fwPolicyRule = (BuildNet.INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(PROGID_ADV_FIREWALL_RULE));
            try
            {
                BuildNet.INetFwRules fwRules = this.fwPolicy2.Rules;
                // The loop only detects whether the name exists. The break is needed because
                // Remove changes the collection being enumerated.
                foreach (BuildNet.INetFwRule rule in fwRules)
                {
                    if (rule.Name == name)
                    {
                        fwRules.Remove(name);
                        break;
                    }
                }
                fwPolicyRule.Name = name;
                // Protocol is set before any ports because the firewall accepts local ports only
                // on a rule whose protocol carries ports, such as TCP or UDP.
                fwPolicyRule.Protocol = (int)protocol;
                fwPolicyRule.Description = description;
                // A null or empty path leaves the rule unbound to any executable. AddPortException
                // relies on this to produce a port-only rule.
                if(!string.IsNullOrEmpty(applicationPath))
                    fwPolicyRule.ApplicationName = applicationPath;
                fwPolicyRule.Enabled = true;
                fwPolicyRule.Action = BuildNet.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                fwPolicyRule.Direction = direction;
                // The local and remote addresses "*" and the interface types "All" are fixed here,
                // not taken from the arguments, so the rule applies whatever the address or
                // adapter.
                fwPolicyRule.LocalAddresses = "*";
                fwPolicyRule.InterfaceTypes = "All";
                // Same mask choice as the rule-group methods: the active profiles' bits, or
                // int.MaxValue for every profile.
                if (this.CurrentProfileOnly)
                    fwPolicyRule.Profiles = this.fwPolicy2.CurrentProfileTypes;
                else
                    fwPolicyRule.Profiles = Int32.MaxValue;
                fwPolicyRule.RemoteAddresses = "*";
                fwPolicyRule.EdgeTraversal = false;
                fwPolicyRule.Grouping = groupName;
                fwRules.Add(fwPolicyRule);

                // Ports are applied to the rule fetched back by name after Add. An empty
                // allowedPorts leaves the rule covering any port.
                BuildNet.INetFwRule thisRule = fwRules.Item(name);
                if (!string.IsNullOrEmpty(allowedPorts))
                    thisRule.LocalPorts = allowedPorts;
            }
            catch (COMException e)
            {
                // COM errors here are swallowed, so the COMException catch in
                // AddApplicationException or AddPortException is not reached for failures inside
                // this method.
                _logger.LogError("AddRuleToAdvancedFirewall: COM runtime error. Failed to add application exception rule {0} to Firewall. {1}", name, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("AddRuleToAdvancedFirewall: Unknown Exception. Failed to add application exception rule {0} to Firewall. {1}", name, e.ToString());
                throw;
            }
            finally
            {
                // Releases only the rule object created above. The collection and the fetched rule
                // are not released here.
                Marshal.ReleaseComObject(fwPolicyRule);
            }
        }

        private void RemoveRuleFromAdvancedFirewall(string name)
        {
            try
            {
                // Removes by name only. COM errors are logged and swallowed, and other exceptions
                // are rethrown to the public caller, which logs them again.
                this.fwPolicy2.Rules.Remove(name);
            }
            catch (COMException e)
            {
                _logger.LogError("RemoveRuleFromAdvancedFirewall: COM runtime error. Failed to remove rule  {0} to Firewall. {1}", name, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("RemoveRuleFromAdvancedFirewall: Unknown Exception. Failed to remove rule  {0} to Firewall. {1}", name, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Adds an authorized application to the firewall exception list
        /// </summary>
        /// <param name="appName">Application display name</param>
        private void FWAddAppExceptionSimple(String appName, String applicationPath)
        {
            Type objectType = Type.GetTypeFromProgID(PROGID_ALLOW_APPLICATION);
            // Two separate entries with identical settings are built so that the standard and
            // domain profiles each receive their own object. When CurrentProfileOnly is set, only
            // objectStandrad is added. This setup runs before the try, so a failure here skips
            // both the log and the release.
            Net.INetFwAuthorizedApplication objectStandrad = Activator.CreateInstance(objectType) as Net.INetFwAuthorizedApplication;
            Net.INetFwAuthorizedApplication objectDomain = Activator.CreateInstance(objectType) as Net.INetFwAuthorizedApplication;

            objectStandrad.Name = objectDomain.Name = appName;
            objectStandrad.ProcessImageFileName = objectDomain.ProcessImageFileName = applicationPath;
            objectStandrad.Scope = objectDomain.Scope = Net.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            objectStandrad.IpVersion = objectDomain.IpVersion = Net.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
            objectStandrad.Enabled = objectDomain.Enabled = true;
            // Each profile add has its own COMException catch, so a failure in the standard
            // profile still lets the domain add run. Only non-COM exceptions reach the outer
            // catch, and they are rethrown after the finally releases both objects.
            try
            {
                if (this.CurrentProfileOnly)
                {
                    try
                    {
                        this.fwManager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(objectStandrad);
                        _logger.LogInfo("{0}: Successfully added application to firewall Current Profile exception list and enabled it.", appName);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0}: COM runtime error. Failed to add the application to the firewall Current Profile exception list. {1}", appName, e.ToString());
                    }
                }
                else
                {
                    try
                    {
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD).AuthorizedApplications.Add(objectStandrad);
                        _logger.LogInfo("{0}: Successfully added application to firewall Standard Profile exception list and enabled it.", appName);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0}: COM runtime error. Failed to add the application to the firewall Standard Profile exception list. {1}", appName, e.ToString());
                    }
                    try
                    {
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN).AuthorizedApplications.Add(objectDomain);
                        _logger.LogInfo("{0}: Successfully added application to firewall Domain Profile exception list and enabled it.", appName);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0}: COM runtime error. Failed to add the application to the firewall Domain Profile exception list. {1}", appName, e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError("{0}: Unknown Exception. {1}", appName, e.ToString());
                throw;
            }
            finally
            {
                Marshal.ReleaseComObject(objectStandrad);
                Marshal.ReleaseComObject(objectDomain);
            }
        }

        /// <summary>
        /// Removes an authorized application from the firewall exception list
        /// </summary>
        /// <param name="applicationPath">Path to Application Executable</param>
        private void FWRemoveAppExceptionSimple(String applicationPath)
        {
            try
            {
                // Legacy application entries are keyed by executable path, so the path must match
                // exactly what FWAddAppExceptionSimple stored.
                if (this.CurrentProfileOnly)
                {
                    try
                    {
                        this.fwManager.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(applicationPath);
                        _logger.LogInfo("{0}: Successfully removed application from firewall current Profile exception list.", applicationPath);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0}: COM runtime error. Failed to remove the application from the firewall current profile exception list. {1}", applicationPath, e.ToString());
                    }
                }
                else
                {
                    // Unlike the add, both removals share one try, so a COMException from the
                    // standard profile skips the domain removal.
                    try
                    {
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD).AuthorizedApplications.Remove(applicationPath);
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN).AuthorizedApplications.Remove(applicationPath);
                        _logger.LogInfo("{0}: Successfully removed application from firewall standard and domain Profile exception list.", applicationPath);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0}: COM runtime error. Failed to remove the application from the firewall standard and domain profile exception list. {1}", applicationPath, e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError("{0}: Unknown Exception. {1}", applicationPath, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Adds a port to the firewall exception list
        /// </summary>
        /// <param name="friendlyName">Port display name</param>
        /// <param name="portNum">Port to be opened</param>
        /// <param name="protocol">Protocol for opening the port. NET_FW_IP_PROTOCOL_TCP or  NET_FW_IP_PROTOCOL_UDP</param>
        private void FWAddPortExceptionSimple(String friendlyName, Int32 portNum, Net.NET_FW_IP_PROTOCOL_ protocol)
        {
            // Mirrors FWAddAppExceptionSimple with one open-port entry per profile. The entries
            // carry the given port and protocol, and scope and IP version are fixed to all and
            // any.
            Type objectType = Type.GetTypeFromProgID(PROGID_OPEN_PORT);
            Net.INetFwOpenPort objectStandrad = Activator.CreateInstance(objectType) as Net.INetFwOpenPort;
            Net.INetFwOpenPort objectDomain = Activator.CreateInstance(objectType) as Net.INetFwOpenPort;

            objectStandrad.Name = objectDomain.Name = friendlyName;
            objectStandrad.Port = objectDomain.Port = portNum;
            objectStandrad.Scope = objectDomain.Scope = Net.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            objectStandrad.Protocol = objectDomain.Protocol = protocol;
            objectStandrad.IpVersion = objectDomain.IpVersion = Net.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
            // Each profile add is caught separately, so one failing profile does not stop the
            // other. Non-COM exceptions are rethrown after both entries are released.
            try
            {
                if (this.CurrentProfileOnly)
                {
                    try
                    {
                        // In the current-profile case only objectStandrad is used; objectDomain is
                        // still created and released.
                        this.fwManager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(objectStandrad);
                        _logger.LogInfo("{0} {1}: Successfully opened port in firewall current profile.", friendlyName, portNum);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0} {1}: COM runtime error. Failed to open port in firewall current profile. {2}", friendlyName, portNum, e.ToString());
                    }
                }
                else
                {
                    try
                    {
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD).GloballyOpenPorts.Add(objectStandrad);
                        _logger.LogInfo("{0} {1}: Successfully opened port in firewall standard profile.", friendlyName, portNum);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0} {1}: COM runtime error. Failed to open port in firewall standard profile. {2}", friendlyName, portNum, e.ToString());
                    }
                    try
                    {
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN).GloballyOpenPorts.Add(objectDomain);
                        _logger.LogInfo("{0} {1}: Successfully opened port in firewall domain profile.", friendlyName, portNum);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("{0} {1}: COM runtime error. Failed to open port in firewall domain profile. {2}", friendlyName, portNum, e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError("{0} {1}: Unknown Exception. {2}", friendlyName, portNum, e.ToString());
                throw;
            }
            finally
            {
                Marshal.ReleaseComObject(objectStandrad);
                Marshal.ReleaseComObject(objectDomain);
            }
        }

        /// <summary>
        /// Removes a port from the firewall
        /// </summary>
        /// <param name="portNum">Port number</param>
        /// <param name="protocol">Protocol to block for the port</param>
        private void FWRemovePortExceptionSimple(Int32 portNum, Net.NET_FW_IP_PROTOCOL_ protocol)
        {
            try
            {
                if (this.CurrentProfileOnly)
                {
                    try
                    {
                        // Entries are removed by the port and protocol pair, so removing 80/TCP
                        // leaves 80/UDP open.
                        this.fwManager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(portNum, protocol);
                        _logger.LogInfo("{0} : Successfully removed port from firewall current profile.", portNum);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("Port {0} : COM runtime error. Failed to remove the open port from firewall current profile. {1}", portNum, e.ToString());
                    }
                }
                else
                {
                    // Both removals share one try, so a COMException from the standard profile
                    // leaves the domain entry in place.
                    try
                    {
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD).GloballyOpenPorts.Remove(portNum, protocol);
                        this.fwManager.LocalPolicy.GetProfileByType(Net.NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN).GloballyOpenPorts.Remove(portNum, protocol);
                        _logger.LogInfo("{0} : Successfully removed port from firewall standard and domain profile.", portNum);
                    }
                    catch (COMException e)
                    {
                        _logger.LogError("Port {0} : COM runtime error. Failed to remove the open port from firewall standard and domain profiles. {1}", portNum, e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Port {0} : Unknown Exception. {1}", portNum, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Removes a port from the firewall
        /// </summary>
        /// <param name="friendlyName">Port display name</param>
        /// <param name="protocol">Protocol to block for the port</param>
        private void FWRemovePortExceptionSimple(String friendlyName, Net.NET_FW_IP_PROTOCOL_ protocol)
        {
            IEnumerator enumerate = null;
            try
            {
                // The search always enumerates the current profile, even when CurrentProfileOnly
                // is false. The port number found there is then removed through the number
                // overload. For example, with an entry named "Web" on 8080 and CurrentProfileOnly
                // false, 8080 under the given protocol is removed from both the standard and
                // domain profiles.
                enumerate = ((IEnumerable)this.fwManager.LocalPolicy.CurrentProfile.GloballyOpenPorts).GetEnumerator();
                // Passing this makes FindAndRemovePortByName call back into this instance's
                // number-based overload and its CurrentProfileOnly setting.
                FindAndRemovePortByName(enumerate, this, friendlyName, protocol);
            }
            catch (COMException e)
            {
                _logger.LogError("Port {0} : COM runtime error. Failed to remove the port from firewall exceptions. {1}", friendlyName, e.ToString());
            }
            catch (Exception e)
            {
                _logger.LogError("Port {0} : Unknown Exception. Failed to remove the port from firewall exceptions. {1}", friendlyName, e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Releases COM interfaces
        /// </summary>
        public void Dispose()
        {
            // Each COM object is released only if its creation succeeded in the constructor, and
            // only on the first call.
            if (!bDisposed)
            {
                if (fwManager != null)
                {
                    Marshal.ReleaseComObject(fwManager);
                }
                if (fwPolicy2 != null)
                {
                    Marshal.ReleaseComObject(fwPolicy2);
                }
            }
            bDisposed = true;

            // Suppressing finalization after an explicit Dispose keeps the finalizer from running
            // Dispose again later.
            GC.SuppressFinalize(this);
        }

        ~FirewallConfiguration()
        {
            // The finalizer runs Dispose when the caller never did, so the COM references are
            // still released. bDisposed prevents a second release.
            Dispose();
        }
        #endregion
    }
}
