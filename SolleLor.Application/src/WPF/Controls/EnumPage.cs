using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    /// <summary>
    /// One page of an EnumPageViewer. Its Content is shown while the viewer's CurrentPage equals
    /// EnumMatch; a page whose EnumMatch is null is the fallback.
    /// </summary>
    public class EnumPage : ContentControl
    {
        public static readonly DependencyProperty EnumMatchProperty =
            DependencyProperty.Register(nameof(EnumMatch), typeof(object), typeof(EnumPage),
                new PropertyMetadata(null));

        public object EnumMatch
        {
            get => GetValue(EnumMatchProperty);
            set => SetValue(EnumMatchProperty, value);
        }
    }
}
