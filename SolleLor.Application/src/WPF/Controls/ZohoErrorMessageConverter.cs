/*
 * Turns the error state of one form field, or of a group of fields, into display text for a WPF
 * binding. Convert inspects the bound value, collects the fields that carry errors, and asks
 * GetErrorMessage to format each one through ErrorMessageMap. ErrorMessageMap is a read-only
 * dependency list of templates that each converter instance fills with its own entries. An error
 * type with no matching template yields an empty string, so unmapped errors show nothing.
 * Conversion is one-way, and ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using SolleLor.Application.WPF.Views.ComponentPages;
using SolleLor.Application.WPF.Views.RegistrationPages;

namespace SolleLor.Application.WPF.Controls
{
    public class ZohoErrorMessageConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Registered read-only, so outside code cannot replace the list and can only add entries
        /// to it. The metadata default list object would be shared by every instance.
        /// </summary>
        public static readonly DependencyPropertyKey ErrorMessageMapPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(ErrorMessageMap),
            typeof(List<ZohoErrorMessage>),
            typeof(ZohoErrorMessageConverter),
            new FrameworkPropertyMetadata(new List<ZohoErrorMessage>()));
            
        public static readonly DependencyProperty ErrorMessageMapProperty = ErrorMessageMapPropertyKey.DependencyProperty;

        static ZohoErrorMessageConverter() {
        }

        public ZohoErrorMessageConverter()
        {
            // Gives each converter its own list instead of the metadata default that all instances
            // would share, so entries added in XAML stay with their own converter.
            SetValue(ErrorMessageMapPropertyKey, new List<ZohoErrorMessage>());
        }
        public List<ZohoErrorMessage> ErrorMessageMap => (List<ZohoErrorMessage>)GetValue(ErrorMessageMapProperty);
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If it's a collection of FieldInfoObject
            // Check to see if all fields are empty
            // Check to see if all fields have same error
            // Return aggregate error for all fields individually if all fields not empty and all fields have different errors
            if (value is MultiFieldInfoObject multiFieldObject)
            {
                // A group in which every field is unset shows no message at all.
                if (multiFieldObject.FieldInfoCollection.All(f => f.Field == null))
                {
                    return "";
                }

                List<ZohoFieldInfo> fieldObjectsWithErrors = multiFieldObject.FieldInfoCollection.Where(f => f.Field != null && f.Field.HasErrors).ToList();

                int errorsCount = fieldObjectsWithErrors.Count();
                if (errorsCount == 0)
                {
                    return "";
                }
                // Counted so that several fields failing in the same way collapse into one message
                // named after the whole group.
                var numberOfDifferentErrors = fieldObjectsWithErrors.Select(f => f.Field.ErrorValue).Distinct().Count();
                if (errorsCount == 1)
                {
                    var firstFieldObject = fieldObjectsWithErrors.First();
                    return GetErrorMessage(firstFieldObject.FieldName,firstFieldObject.Field.ErrorValue);
                }
                else if (numberOfDifferentErrors == 1)
                {
                    var firstFieldObject = fieldObjectsWithErrors.First();
                    return GetErrorMessage(multiFieldObject.FieldName, firstFieldObject.Field.ErrorValue);
                }
                // Mixed errors get one message per field, joined by commas. For example, A missing
                // and B with an invalid email give "msgA, msgB", while A and B both missing take
                // the branch above and use the group name.
                return fieldObjectsWithErrors.Select(f => GetErrorMessage(f.FieldName, f.Field.ErrorValue)).Aggregate((s, a) => s + ", " + a);
            }
            else if (value is ZohoFieldInfo singleFieldObject)
            {
                // The null-conditional check makes an unset Field show nothing instead of
                // throwing.
                if (singleFieldObject.Field?.HasErrors == true)
                {
                    return GetErrorMessage(singleFieldObject.FieldName,singleFieldObject.Field.ErrorValue);
                }
                else
                {
                    return "";
                }
            }
            else if (value == null)
            {
                return "";
            }
            // Any other bound type is rejected with an exception.
            throw new ArgumentException("Must be a FieldInfoObject");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string GetErrorMessage(string fieldName, ZohoErrorType errorType)
        {
            var message = ErrorMessageMap.FirstOrDefault(error => error.ErrorType == errorType);
            if (message != null)
            {
                // string.Format puts the field name into {0}; for example, the template "{0} is
                // required" with "Email" gives "Email is required".
                return string.Format(message.ErrorMessage, fieldName);
            }
            else
            {
                return "";
            }
        }
        
    }
}
