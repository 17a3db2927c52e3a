/*
 * Pairs a ZohoErrorType with the message text for it, defaulting to None and an empty string. As a
 * DependencyObject, both values can be set in XAML and bound.
 */
using SolleLor.Application.WPF.Views.RegistrationPages;
using System.Windows;

namespace SolleLor.Application.WPF.Controls
{
    public class ZohoErrorMessage : DependencyObject
    {

        public static readonly DependencyProperty ErrorTypeProperty =
            DependencyProperty.Register(nameof(ErrorType), typeof(ZohoErrorType), typeof(ZohoErrorMessage), new PropertyMetadata(ZohoErrorType.None));

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(ZohoErrorMessage), new PropertyMetadata(""));

        public ZohoErrorType ErrorType
        {
            get => (ZohoErrorType)GetValue(ErrorTypeProperty);
            set => SetValue(ErrorTypeProperty, value);
        }

        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }
    }
}
