// Stand-in for the Windows Firewall COM interop types this program compiles against
// (Microsoft.TeamFoundation.Common and Microsoft.TeamFoundation.Build.Common). It declares
// only the types and members the program uses and contains no implementation. On Windows the
// real interop assemblies and the firewall COM objects serve them; on this Linux host no COM
// exists (see README.md). Enum values are those of netfw.h / icftypes.h.

using System.Collections;

namespace Microsoft.TeamFoundation.Common
{
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17
    }

    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL = 0
    }

    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_ANY = 2
    }

    public enum NET_FW_PROFILE_TYPE_
    {
        NET_FW_PROFILE_DOMAIN = 0,
        NET_FW_PROFILE_STANDARD = 1
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }

        INetFwProfile GetProfileByType(NET_FW_PROFILE_TYPE_ profileType);
    }

    public interface INetFwProfile
    {
        bool FirewallEnabled { get; }

        INetFwAuthorizedApplications AuthorizedApplications { get; }

        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwAuthorizedApplications
    {
        void Add(INetFwAuthorizedApplication app);

        void Remove(string imageFileName);

        INetFwAuthorizedApplication Item(string imageFileName);
    }

    public interface INetFwAuthorizedApplication
    {
        string Name { set; }

        string ProcessImageFileName { set; }

        NET_FW_IP_VERSION_ IpVersion { set; }

        NET_FW_SCOPE_ Scope { set; }

        bool Enabled { get; set; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        void Add(INetFwOpenPort port);

        void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);

        INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }

        NET_FW_IP_VERSION_ IpVersion { set; }

        NET_FW_IP_PROTOCOL_ Protocol { set; }

        int Port { get; set; }

        NET_FW_SCOPE_ Scope { set; }

        /// <summary>
        /// Enabled can only be read here, while the Windows Firewall API's INetFwOpenPort lets it
        /// also be set.
        /// </summary>
        bool Enabled { get; }
    }
}

namespace Microsoft.TeamFoundation.Build.Common
{
    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1
    }

    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    public interface INetFwPolicy2
    {
        int CurrentProfileTypes { get; }

        INetFwRules Rules { get; }

        void EnableRuleGroup(int profileTypesBitmask, string group, bool enable);

        bool IsRuleGroupEnabled(int profileTypesBitmask, string group);
    }

    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);

        void Remove(string name);

        INetFwRule Item(string name);
    }

    /// <summary>
    /// Most properties here have only setters, while the Windows Firewall API's INetFwRule lets
    /// each of them be read as well.
    /// </summary>
    public interface INetFwRule
    {
        string Name { get; set; }

        string Description { set; }

        string ApplicationName { set; }

        int Protocol { set; }

        string LocalPorts { set; }

        string LocalAddresses { set; }

        string RemoteAddresses { set; }

        NET_FW_RULE_DIRECTION_ Direction { set; }

        string InterfaceTypes { set; }

        bool Enabled { set; }

        string Grouping { set; }

        int Profiles { set; }

        bool EdgeTraversal { set; }

        NET_FW_ACTION_ Action { set; }
    }
}
