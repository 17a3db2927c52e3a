// Stand-in for the maker's Zoho form library (Torlafen.Zoho): the fields of a product registration record and the record they build.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Torlafen.Zoho
{
    public class RegistrationRecordBuilder
    {
        public RegistrationRecordBuilder(ZohoForm form, IEnumerable<ProductFamily> families)
        {
            Form = form ?? throw new ArgumentNullException(nameof(form));
            ProductFamily = new ProductFamilySelectionBuilder(families ?? throw new ArgumentNullException(nameof(families)));
        }

        internal ZohoForm Form { get; }

        public NameBuilder Name { get; } = new NameBuilder();

        public AddressBuilder Address { get; } = new AddressBuilder();

        public StringQueryBuilder Email { get; } = new StringQueryBuilder("Email", true);

        public StringQueryBuilder PhoneNumber { get; } = new StringQueryBuilder("Phone_Number");

        public StringQueryBuilder Company { get; } = new StringQueryBuilder("Company");

        public StringQueryBuilder Title { get; } = new StringQueryBuilder("Title");

        public StringQueryBuilder SerialNumber { get; } = new StringQueryBuilder("Serial_Number", true);

        public StringQueryBuilder Comments { get; } = new StringQueryBuilder("Comments");

        public StringQueryBuilder ReceiveEmailsOptIn { get; } = new StringQueryBuilder("Receive_Emails");

        public ProductFamilySelectionBuilder ProductFamily { get; }

        private IEnumerable<StringQueryBuilder> TopLevelFields => new[]
        {
            Email, PhoneNumber, Company, Title, SerialNumber, Comments, ReceiveEmailsOptIn,
            ProductFamily.ProductFamilyName, ProductFamily.SelectedPrinter, ProductFamily.SelectedIndustry
        };

        /// <summary>
        /// One message per field that may not be sent; empty when the record is complete.
        /// </summary>
        internal IList<string> Validate()
        {
            return Name.Fields.Concat(Address.Fields).Concat(TopLevelFields)
                .Select(f => f.Validate())
                .Where(m => m != null)
                .ToList();
        }

        /// <summary>
        /// The record as the form receives it: {"data": {field: value, "Name": {...}, "Address": {...}}}.
        /// Empty fields are left out.
        /// </summary>
        internal JObject Build()
        {
            var data = Group(TopLevelFields);
            data["Name"] = Group(Name.Fields);
            data["Address"] = Group(Address.Fields);
            return new JObject { ["data"] = data };
        }

        private static JObject Group(IEnumerable<StringQueryBuilder> fields)
        {
            var group = new JObject();
            foreach (var field in fields.Where(f => !string.IsNullOrEmpty(f.Value)))
            {
                group[field.FieldName] = field.Value;
            }

            return group;
        }
    }

    public class NameBuilder
    {
        internal NameBuilder()
        {
        }

        public StringQueryBuilder First { get; } = new StringQueryBuilder("first_name", true);

        public StringQueryBuilder Last { get; } = new StringQueryBuilder("last_name", true);

        internal IEnumerable<StringQueryBuilder> Fields => new[] { First, Last };
    }

    public class AddressBuilder
    {
        internal AddressBuilder()
        {
        }

        public StringQueryBuilder Line1 { get; } = new StringQueryBuilder("address_line_1", true);

        public StringQueryBuilder Line2 { get; } = new StringQueryBuilder("address_line_2");

        public StringQueryBuilder DistrictCity { get; } = new StringQueryBuilder("district_city", true);

        public StringQueryBuilder StateProvince { get; } = new StringQueryBuilder("state_province", true);

        public StringQueryBuilder PostalCode { get; } = new StringQueryBuilder("postal_code", true);

        public StringQueryBuilder Country { get; } = new StringQueryBuilder("country", true);

        internal IEnumerable<StringQueryBuilder> Fields => new[] { Line1, Line2, DistrictCity, StateProvince, PostalCode, Country };
    }
}
