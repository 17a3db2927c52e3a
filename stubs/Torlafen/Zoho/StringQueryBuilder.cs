// Stand-in for the maker's Zoho form library (Torlafen.Zoho): one text field of a record, with its checks.
using System;
using System.Text.RegularExpressions;

namespace Torlafen.Zoho
{
    public class StringQueryBuilder
    {
        private static readonly Regex EmailFormat = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex PhoneFormat = new Regex(@"^\+?[0-9 ()./-]*$");

        internal StringQueryBuilder(string fieldName, bool isRequired = false, FieldFormat format = FieldFormat.Text)
        {
            FieldName = fieldName;
            IsRequired = isRequired;
            Format = format;
        }

        internal enum FieldFormat
        {
            Text,
            Email,
            Phone
        }

        public string Value { get; set; }

        internal string FieldName { get; }

        internal bool IsRequired { get; }

        internal FieldFormat Format { get; }

        /// <summary>
        /// The message for the field's first fault, or null when the value may be sent.
        /// </summary>
        internal string Validate()
        {
            if (string.IsNullOrWhiteSpace(Value))
            {
                return IsRequired ? $"{FieldName}: a value is required" : null;
            }

            switch (Format)
            {
                case FieldFormat.Email when !EmailFormat.IsMatch(Value.Trim()):
                    return $"{FieldName}: not a valid email address";
                case FieldFormat.Phone when !PhoneFormat.IsMatch(Value.Trim()) || CountDigits(Value) < 7:
                    return $"{FieldName}: not a valid phone number";
                default:
                    return null;
            }
        }

        private static int CountDigits(string value)
        {
            var count = 0;
            foreach (var c in value)
            {
                if (char.IsDigit(c))
                {
                    count++;
                }
            }

            return count;
        }
    }
}
