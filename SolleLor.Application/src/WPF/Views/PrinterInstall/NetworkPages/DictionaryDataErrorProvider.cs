/*
 * Implements INotifyDataErrorInfo by keeping a list of errors for each property name in a
 * dictionary. Adding an error that is not already present, or clearing a property that has errors,
 * raises ErrorsChanged for that name so WPF bindings ask GetErrors again.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class DictionaryDataErrorProvider<TError> : INotifyDataErrorInfo
    {
        /// <summary>
        /// A key is created only by AddError, and the new error is added right after, so each
        /// stored list is non-empty and HasErrors can just test whether any key exists.
        /// </summary>
        private readonly Dictionary<string, List<TError>> _errorsByPropertyName = new Dictionary<string, List<TError>>();
        public event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public bool HasErrors => _errorsByPropertyName.Any();

        public void AddError(string propertyName, TError error)
        {
            if (!_errorsByPropertyName.ContainsKey(propertyName))
            {
                _errorsByPropertyName[propertyName] = new List<TError>();
            }

            // Duplicates are found with List.Contains, that is, default equality for TError;
            // re-adding an existing error leaves the list unchanged and raises no event.
            if (_errorsByPropertyName[propertyName].Contains(error))
            {
                return;
            }

            _errorsByPropertyName[propertyName].Add(error);
            OnErrorsChanged(propertyName);
        }

        /// <summary>
        /// Removes every error for the property at once; a name with no errors raises no event.
        /// </summary>
        public void ClearErrors(string propertyName)
        {
            if (!_errorsByPropertyName.ContainsKey(propertyName))
            {
                return;
            }

            _errorsByPropertyName.Remove(propertyName);
            OnErrorsChanged(propertyName);
        }

        /// <summary>
        /// Returns null for a name without errors, otherwise the stored list itself, which later
        /// AddError calls keep changing.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (!_errorsByPropertyName.ContainsKey(propertyName))
            {
                return null;
            }

            return _errorsByPropertyName[propertyName];
        }

        private void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
