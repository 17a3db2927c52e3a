/*
 * Base for a registration form field with a fixed required flag and an error state. Subclasses
 * implement CheckErrors to set HasErrors and ErrorValue, and both setters raise PropertyChanged so
 * bindings refresh.
 */
using Torlafen.Common.UI.WPF;
using Torlafen.Zoho;

namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public abstract class ZohoFormElement : ViewModelBase
    {
        private bool _hasErrors;
        private ZohoErrorType _errorValue;
        /// <summary>
        /// Returns whether the field is in error. TorlafenRegistrationFormVM calls it on each form
        /// element after a rejected submission.
        /// </summary>
        public abstract bool CheckErrors();

        public ZohoFormElement(bool isRequired)
        {
            IsRequired = isRequired;
        }

        public ZohoErrorType ErrorValue
        {
            get { return _errorValue; }
            set
            {
                _errorValue = value;
                OnPropertyChanged();
            }
        }
        public bool HasErrors
        {
            get
            {
                return _hasErrors;
            }
            set
            {
                _hasErrors = value;
                OnPropertyChanged();
            }
        }
        public bool IsRequired { get; }
    }


}
