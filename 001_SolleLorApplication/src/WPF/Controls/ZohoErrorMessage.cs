using System.Windows;

namespace SolleLor.Application.WPF.Controls
{
    /// <summary>
    /// Pairs an error type with the text shown for it. As a DependencyObject, it can be declared in
    /// XAML.
    /// </summary>
    public class ZohoErrorMessage : DependencyObject
    {

        /// <summary>
        /// The default None stands for no error until a type is set.
        /// </summary>
        public static readonly DependencyProperty ErrorTypeProperty =
            DependencyProperty.Register(nameof(ErrorType), typeof(SolleLor.Application.WPF.Views.RegistrationPages.ZohoErrorType), typeof(ZohoErrorMessage), new PropertyMetadata(SolleLor.Application.WPF.Views.RegistrationPages.ZohoErrorType.None));

        /// <summary>
        /// The empty default keeps an unset message blank.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(ZohoErrorMessage), new PropertyMetadata(""));

        public SolleLor.Application.WPF.Views.RegistrationPages.ZohoErrorType ErrorType
        {
            get => (SolleLor.Application.WPF.Views.RegistrationPages.ZohoErrorType)GetValue(ErrorTypeProperty);
            set => SetValue(ErrorTypeProperty, value);
        }

        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }
    }
}
