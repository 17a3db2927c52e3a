// Stand-in for the maker's Zoho form library (Torlafen.Zoho): the Zoho Creator applications and forms the program sends records to.
// No address is built in: it comes from the appSettings entry ZohoRegistrationAddress of the program's configuration.
using System;
using System.Configuration;

namespace Torlafen.Zoho
{
    public static class TorlafenZohoApplications
    {
        public static ZohoApplication ProductRegistrations { get; } = new ZohoApplication("registration-details");
    }

    public class ZohoApplication
    {
        internal ZohoApplication(string registrationFormName)
        {
            RegistrationDetailsForm = new ZohoForm(this, registrationFormName);
        }

        /// <summary>
        /// Base address of the application's forms, for example http://127.0.0.1:8000/product-registrations/.
        /// </summary>
        public Uri Address { get; } =
            Uri.TryCreate(ConfigurationManager.AppSettings["ZohoRegistrationAddress"], UriKind.Absolute, out var address) ? address : null;

        public ZohoForm RegistrationDetailsForm { get; }
    }

    public class ZohoForm
    {
        internal ZohoForm(ZohoApplication application, string name)
        {
            Application = application;
            Name = name;
        }

        internal ZohoApplication Application { get; }

        internal string Name { get; }

        /// <summary>
        /// The form's address: the application's address followed by "form/" and the form's name.
        /// </summary>
        internal Uri Address
        {
            get
            {
                var root = Application.Address ?? throw new InvalidOperationException($"No address is set for the Zoho application of form {Name}");
                var baseText = root.AbsoluteUri.EndsWith("/") ? root.AbsoluteUri : root.AbsoluteUri + "/";
                return new Uri(new Uri(baseText), "form/" + Name);
            }
        }
    }
}
