/*
 * Extends the WPF text box with two bindable dependency properties, a field name and a string form
 * element, both defaulting to null.
 */
using System.Windows;
using System.Windows.Controls;
using SolleLor.Application.WPF.Views.RegistrationPages;

namespace SolleLor.Application.WPF.Controls
{
    public class ZohoTextBox : TextBox
    {
        /// <summary>
        /// Neither property registers a change callback, so setting them triggers nothing inside
        /// this class; they only carry values for bindings and templates.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(ZohoTextBox), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty FieldProperty =
            DependencyProperty.Register("Field", typeof(StringZohoFormElement), typeof(ZohoTextBox), new PropertyMetadata(null));
        public StringZohoFormElement Field
        {
            get { return (StringZohoFormElement)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }
        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }
    }
}
