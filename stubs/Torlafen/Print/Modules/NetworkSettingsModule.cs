// Stand-in for the maker's printer SDK (Torlafen.Print.Modules): a printer's network settings.
using System.Net;
using System.Threading.Tasks;
using Torlafen.Print.PrinterDefinitions;
using Torlafen.Print.Printers;

namespace Torlafen.Print.Modules
{
    public class MacAddress
    {
        private readonly string _value;

        internal MacAddress(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }

    public class NetworkSettingsModule
    {
        private readonly StandInPrinter _printer;
        private string _macAddress;

        internal NetworkSettingsModule(StandInPrinter printer)
        {
            _printer = printer;
        }

        /// <summary>The MAC address as last read from the printer; null before it was reached.</summary>
        public MacAddress MacAddressValue
        {
            get
            {
                _macAddress = _printer.Reach()?.MacAddress ?? _macAddress;
                return _macAddress == null ? null : new MacAddress(_macAddress);
            }
        }

        /// <summary>Reads the configuration from the printer.</summary>
        /// <exception cref="PrinterException">The printer did not answer.</exception>
        public async Task<NetworkConfiguration> GetNetworkConfiguration(bool refresh)
        {
            var device = _printer.Require();
            _macAddress = device.MacAddress;
            return new NetworkConfiguration(Parse(device.IpAddress), Parse(device.SubnetMask), Parse(device.Gateway), device.DhcpMode);
        }

        /// <summary>
        /// Writes a configuration. A static one moves the device to its address; a dynamic one moves it to the
        /// address the DHCP server hands out. False when the printer did not answer or no address was given.
        /// </summary>
        public async Task<bool> SetNetworkConfiguration(NetworkConfiguration configuration, bool persistent)
        {
            var device = _printer.Reach();
            if (device == null || (configuration.DhcpMode == DhcpModes.Static && configuration.IpAddress == null))
            {
                return false;
            }

            if (configuration.DhcpMode == DhcpModes.Static)
            {
                device.IpAddress = configuration.IpAddress.ToString();
            }
            else if (!string.IsNullOrEmpty(device.DhcpAddress))
            {
                device.IpAddress = device.DhcpAddress;
            }

            device.SubnetMask = configuration.StaticSubnetMask?.ToString();
            device.Gateway = configuration.StaticGatewayIP?.ToString();
            device.DhcpMode = configuration.DhcpMode;
            return true;
        }

        private static IPAddress Parse(string address) => IPAddress.TryParse(address ?? "", out var ip) ? ip : null;
    }
}
