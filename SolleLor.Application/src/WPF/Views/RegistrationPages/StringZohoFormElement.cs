/*
 * A registration form field that keeps its text inside a Zoho StringQueryBuilder, so editing the
 * field edits the record being built. CheckErrors and IsValid both flag a required field that is
 * null or empty.
 */
using Torlafen.Zoho;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public class StringZohoFormElement : ZohoFormElement
    {
        public StringZohoFormElement(StringQueryBuilder stringQuery, bool isRequired) : base(isRequired)
        {
            Builder = stringQuery;
        }

        public StringQueryBuilder Builder { get; }

        public string Value
        {
            get
            {
                return Builder.Value;
            }
            set
            {
                Builder.Value = value;
                OnPropertyChanged();
                // IsValid depends on Value, so it is raised on every change. HasErrors and
                // ErrorValue change only when CheckErrors runs.
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public override bool CheckErrors()
        {
            // Whitespace counts as a value here, so "   " in a required field passes.
            if (IsRequired && string.IsNullOrEmpty(Value))
            {
                HasErrors = true;
                ErrorValue = ZohoErrorType.MissingRequired;
                return true;
            }
            HasErrors = false;
            ErrorValue = ZohoErrorType.None;

            return false;
        }

        public bool IsValid => !IsRequired || !string.IsNullOrEmpty(Value);
    }
}
