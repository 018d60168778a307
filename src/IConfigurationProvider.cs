using Obrotro.Ica.Tools.IcaConfiguration.Exceptions;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Obrotro.Ica.Tools.IcaConfiguration.Utils;
using Microsoft.TeamFoundation.Common;
using System.ServiceProcess;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
  /// <summary>
  /// Operations a configuration run performs on the host. Some members work in pairs:
  /// SaveHdxRegistryConfig records the registry values that RestoreHdxRegistryConfig later puts
  /// back, and HidePendingReboots is paired with RestorePendingReboots. The save takes a List of
  /// file names while the restore takes an array. OpenFirewallPorts takes the port as a string, and
  /// its groupName is null when the caller omits it.
  /// </summary>
  public interface IConfigurationProvider
  {
    /// <summary>
    /// Checks if ICA is installed on the system.
    /// </summary>
    bool IsIcaInstalled { get; }

    /// <summary>
    /// Checks if the Operating system is of Server type.
    /// </summary>
    bool IsServerOs { get; }

    /// <summary>
    /// Checks if the Operating system is of WorkStation type.
    /// </summary>
    bool IsWorkStationOs { get; }

    /// <summary>
    /// This method adds a new group to the local machine.
    /// </summary>
    /// <param name="groupName">Specifies the Name of the group.</param>
    /// <param name="groupDescription">Specifies the description of the group.</param>
    void CreateGroup(string groupName, string groupDescription);

    /// <summary>
    /// Saves the original state of the registry value for each hex file.
    /// </summary>
    /// <param name="filesList">List of hex files that needs to applied</param>
    /// <param name="data">Contains the configuration data</param>
    void SaveHdxRegistryConfig(System.Collections.Generic.List<string> filesList, ConfigurationData data);

    /// <summary>
    /// Restores the original registry value for each HDx configuration file/param.
    /// </summary>
    /// <param name="filesList">List of the hdx registry files that is applied for the required registry settings</param>
    /// <param name="data">Contains the configuration data</param>
    void RestoreHdxRegistryConfig(string[] filesList, ConfigurationData data);

    /// <summary>
    /// Adds the ICA Rules to the Firewall Rules.
    /// </summary>
    /// <param name="port">Specifies the Port that needs to be added.</param>
    /// <param name="portFriendlyName">Specifies the friendly name of the port that needs to be added.</param>
    /// <param name="portFriendlyDescription">Specifies the friendly description of the port that needs to be added.</param>
    /// <param name="protocol">Specifies the protocol allowed for the port.</param>
    /// <param name="groupName">Optional group name to whose users the rule should apply to.</param>
    void OpenFirewallPorts(string port, string portFriendlyName, string portFriendlyDescription, NET_FW_IP_PROTOCOL_ protocol, string groupName = null);

    /// <summary>
    /// Checks whether the ObrotroFiles are present.
    /// </summary>
    bool CheckObrotroFilesPresent();

    /// <summary>
    /// Restores the ObrotroFiles.
    /// </summary>
    /// <param name="obrotroFilesPresent">Flag to verify if installer has installed the obrotro files.</param>
    void RestoreObrotroFiles(bool obrotroFilesPresent);

    /// <summary>
    /// This method hides the pending reboots.
    /// </summary>
    void HidePendingReboots();

    /// <summary>
    /// This method restores the pending reboots.
    /// </summary>
    void RestorePendingReboots();

    /// <summary>
    /// Sets the VDA access control.
    /// </summary>
    void VdaAccessControl();

    /// <summary>
    /// This method prints configuration to console output.
    /// </summary>
    void PrintConfiguration(ConfigurationData preferences);
  }
}
