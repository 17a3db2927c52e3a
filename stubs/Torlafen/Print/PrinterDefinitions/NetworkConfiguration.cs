// Stand-in for the maker's printer SDK (Torlafen.Print.PrinterDefinitions): network settings and descriptions of a printer.
using System.Net;
using Torlafen.Print.Modules;

namespace Torlafen.Print.PrinterDefinitions
{
    /// <summary>How a printer gets its address.</summary>
    public enum DhcpModes
    {
        Static,
        Dynamic,
        MdnsDhcp,
        CURRENT_DYNAMIC,
        READY_TO_INSTALL
    }

    /// <summary>A printer that can be reached and configured over the network.</summary>
    public interface IHaveNetworkConnection : ITorlafenPrinter
    {
        NetworkSettingsModule NetworkSettings { get; }
    }

    /// <summary>A printer's network configuration; equal when every field is equal.</summary>
    public class NetworkConfiguration
    {
        internal NetworkConfiguration(IPAddress ipAddress, IPAddress staticSubnetMask, IPAddress staticGatewayIP, DhcpModes dhcpMode)
        {
            IpAddress = ipAddress;
            StaticSubnetMask = staticSubnetMask;
            StaticGatewayIP = staticGatewayIP;
            DhcpMode = dhcpMode;
        }

        public IPAddress IpAddress { get; }
        public IPAddress StaticSubnetMask { get; }
        public IPAddress StaticGatewayIP { get; }
        public DhcpModes DhcpMode { get; }

        public NetworkConfiguration GetStaticConfig(IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway) =>
            new NetworkConfiguration(ipAddress, subnetMask, gateway, DhcpModes.Static);

        /// <summary>The same settings with the address handed out by DHCP and announced over mDNS.</summary>
        public NetworkConfiguration GetDynamicConfig() =>
            new NetworkConfiguration(IpAddress, StaticSubnetMask, StaticGatewayIP, DhcpModes.MdnsDhcp);

        public override bool Equals(object obj) =>
            obj is NetworkConfiguration other &&
            Equals(IpAddress, other.IpAddress) &&
            Equals(StaticSubnetMask, other.StaticSubnetMask) &&
            Equals(StaticGatewayIP, other.StaticGatewayIP) &&
            DhcpMode == other.DhcpMode;

        public override int GetHashCode() => (IpAddress?.GetHashCode() ?? 0) ^ (int)DhcpMode;

        public override string ToString() => $"{DhcpMode} {IpAddress} mask {StaticSubnetMask} gateway {StaticGatewayIP}";
    }

    public class PrinterDescription
    {
        public PrinterDescription(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }
}
