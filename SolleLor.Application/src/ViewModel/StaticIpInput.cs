/*
 * Holds the three address fields of the static-IP editor as text, checking each assignment and
 * exposing the parsed IPAddress values for building a NetworkConfiguration. Errors are kept per
 * property name in ErrorProvider, which backs GetErrors and HasErrors for WPF validation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;
using Torlafen.Print.PrinterDefinitions;

namespace SolleLor.Application.ViewModel
{
    public class StaticIpInput : ViewModelBase, INotifyDataErrorInfo
    {
        public DictionaryDataErrorProvider<InputErrors> ErrorProvider { get; } = new DictionaryDataErrorProvider<InputErrors>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public string GatewayIpSetting
        {
            get => _gatewayIp;
            set
            {
                // When the text parses, the stored text becomes the parsed address's ToString.
                // Otherwise the typed text is kept so the user can correct it, and the parsed
                // property is null. The other two setters follow the same rule.
                GatewayIp = ValidateAndCoerceIpString(nameof(GatewayIpSetting), value);
                _gatewayIp = GatewayIp?.ToString() ?? value;
                OnPropertyChanged();
            }
        }

        public bool HasErrors => ErrorProvider.HasErrors;

        public string IpAddressSetting
        {
            get => _userIp;
            set
            {
                IpAddress = ValidateAndCoerceIpString(nameof(IpAddressSetting), value);
                _userIp = IpAddress?.ToString() ?? value;
                OnPropertyChanged();
            }
        }

        public string SubnetMaskSetting
        {
            get => _subnetMask;
            set
            {
                SubnetMask = ValidateAndCoerceIpString(nameof(SubnetMaskSetting), value);
                _subnetMask = SubnetMask?.ToString() ?? value;
                OnPropertyChanged();
            }
        }

        internal IPAddress GatewayIp { get; set; }
        internal IPAddress IpAddress { get; set; }
        internal IPAddress SubnetMask { get; set; }

        public IEnumerable GetErrors(string propertyName) => ErrorProvider.GetErrors(propertyName);

        public NetworkConfiguration GetNetworkConfig(NetworkConfiguration current)
        {
            // Any field that did not parse makes this null rather than a partial configuration.
            if (GatewayIp is null || IpAddress is null || SubnetMask is null)
                return null;

            return current.GetStaticConfig(IpAddress, SubnetMask, GatewayIp);
        }
        private string _gatewayIp;
        private string _subnetMask;
        private string _userIp;

        private IPAddress ValidateAndCoerceIpString(string name, string ipAddress)
        {
            // Earlier errors for this field are dropped first, so only the checks on the newest
            // value remain. Several can apply at once: "a.b" records both InvalidCharacter and
            // WrongSectionCount.
            ErrorProvider.ClearErrors(name);

            var emptyInput = string.IsNullOrEmpty(ipAddress);
            var invalidChars = !ipAddress.All(c => char.IsDigit(c) || c == '.');
            var hasFourSections = ipAddress.Split('.').Count() is 4;

            if (emptyInput)
                ErrorProvider.AddError(name, InputErrors.EmptyInput);
            if (invalidChars)
                ErrorProvider.AddError(name, InputErrors.InvalidCharacter);
            if (!hasFourSections)
                ErrorProvider.AddError(name, InputErrors.WrongSectionCount);

            var valid = emptyInput is false && invalidChars is false && hasFourSections is true;
            if (valid)
            {
                try
                {
                    return IPAddress.Parse(ipAddress);
                }
                catch
                {
                    ErrorProvider.AddError(name, InputErrors.ParseError);
                    return null;
                }
            }

            return null;
        }
    }
}
