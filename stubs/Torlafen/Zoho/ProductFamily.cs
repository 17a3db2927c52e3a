// Stand-in for the maker's Zoho form library (Torlafen.Zoho): product families read from the product definitions file, and the
// family, printer and industry chosen for a registration record.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Torlafen.Zoho
{
    public class ProductFamily
    {
        [JsonConstructor]
        internal ProductFamily(string productFamilyName, IEnumerable<string> printers, IEnumerable<string> industries)
        {
            ProductFamilyName = productFamilyName;
            PrinterSelection = (printers ?? Enumerable.Empty<string>()).ToList();
            IndustrySelection = (industries ?? Enumerable.Empty<string>()).ToList();
        }

        public string ProductFamilyName { get; }

        public IEnumerable<string> PrinterSelection { get; }

        internal IEnumerable<string> IndustrySelection { get; }
    }

    public class SelectionFactory
    {
        /// <summary>
        /// Reads a JSON array of families:
        /// [{"ProductFamilyName": "...", "Printers": ["..."], "Industries": ["..."]}].
        /// </summary>
        public IEnumerable<ProductFamily> GetProductFamilySelection(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                var families = JsonConvert.DeserializeObject<List<ProductFamily>>(reader.ReadToEnd());
                return (families ?? new List<ProductFamily>()).Where(f => !string.IsNullOrEmpty(f?.ProductFamilyName)).ToList();
            }
        }
    }

    public class ProductFamilySelectionBuilder
    {
        internal ProductFamilySelectionBuilder(IEnumerable<ProductFamily> families)
        {
            ProductSelection = families.ToList();
        }

        public IEnumerable<ProductFamily> ProductSelection { get; }

        public ProductFamily SelectedProductFamily { get; private set; }

        public IEnumerable<string> PrinterSelection => SelectedProductFamily?.PrinterSelection ?? Enumerable.Empty<string>();

        public IEnumerable<string> IndustrySelection => SelectedProductFamily?.IndustrySelection ?? Enumerable.Empty<string>();

        public StringQueryBuilder SelectedPrinter { get; } = new StringQueryBuilder("Printer", true);

        public StringQueryBuilder SelectedIndustry { get; } = new StringQueryBuilder("Industry");

        internal StringQueryBuilder ProductFamilyName { get; } = new StringQueryBuilder("Product_Family", true);

        /// <summary>
        /// Null clears the choice. A printer or industry the new family does not offer is cleared.
        /// </summary>
        public void SelectProductFamily(ProductFamily family)
        {
            if (family != null && !ProductSelection.Contains(family))
            {
                throw new ArgumentException($"{family.ProductFamilyName} is not a family of this form", nameof(family));
            }

            SelectedProductFamily = family;
            ProductFamilyName.Value = family?.ProductFamilyName;
            if (!PrinterSelection.Contains(SelectedPrinter.Value))
            {
                SelectedPrinter.Value = null;
            }

            if (!IndustrySelection.Contains(SelectedIndustry.Value))
            {
                SelectedIndustry.Value = null;
            }
        }

        public void SelectPrinter(string printer) => Select(SelectedPrinter, PrinterSelection, printer);

        public void SelectIndustry(string industry) => Select(SelectedIndustry, IndustrySelection, industry);

        /// <summary>
        /// Picks the first family offering the model and that printer. Names match ignoring case, spaces and
        /// punctuation, so "SignatureSlide" finds "Signature Slide". False leaves the choice as it was.
        /// </summary>
        public bool SelectProductFamilyFromPrinter(string printerModel)
        {
            var key = Simplify(printerModel);
            foreach (var family in ProductSelection)
            {
                var printer = family.PrinterSelection.FirstOrDefault(p => key.Length > 0 && Simplify(p) == key);
                if (printer != null)
                {
                    SelectProductFamily(family);
                    SelectPrinter(printer);
                    return true;
                }
            }

            return false;
        }

        private static void Select(StringQueryBuilder field, IEnumerable<string> choices, string value)
        {
            if (value != null && !choices.Contains(value))
            {
                throw new ArgumentException($"{value} is not offered for {field.FieldName}", nameof(value));
            }

            field.Value = value;
        }

        private static string Simplify(string name) =>
            new string((name ?? "").Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());
    }
}
