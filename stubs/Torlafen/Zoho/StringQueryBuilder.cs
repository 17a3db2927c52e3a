// Stand-in for the maker's Zoho form library (Torlafen.Zoho): one text field of a record, with its required check.
namespace Torlafen.Zoho
{
    public class StringQueryBuilder
    {
        internal StringQueryBuilder(string fieldName, bool isRequired = false)
        {
            FieldName = fieldName;
            IsRequired = isRequired;
        }

        public string Value { get; set; }

        internal string FieldName { get; }

        internal bool IsRequired { get; }

        /// <summary>
        /// The message for a required field left empty, or null when the value may be sent.
        /// </summary>
        internal string Validate()
        {
            return IsRequired && string.IsNullOrEmpty(Value) ? $"{FieldName}: a value is required" : null;
        }
    }
}
