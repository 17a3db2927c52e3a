/*
 * Pairs a SoftwareTitle value with a display string in one DependencyObject, so both can be
 * declared in XAML and bound. TitleString is independent of Title: setting one never changes the
 * other, so both must be set.
 */
using System.Windows;

namespace SolleLor.Application.WPF.Controls
{
    public class SoftwareTitleInfo : DependencyObject
    {
        /// <summary>
        /// The default is None until a value is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(SoftwareTitle), typeof(SoftwareTitleInfo), new PropertyMetadata(SoftwareTitle.None));

        public static readonly DependencyProperty TitleStringProperty = DependencyProperty.Register(nameof(TitleString), typeof(string),
            typeof(SoftwareTitleInfo), new PropertyMetadata(""));

        public SoftwareTitle Title
        {
            get => (SoftwareTitle)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string TitleString
        {
            get => (string)GetValue(TitleStringProperty);
            set => SetValue(TitleStringProperty, value);
        }
    }
}
