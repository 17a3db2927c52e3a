/*
 * Lookless control that exposes a main text, a sub text and a NeedsAttention flag as dependency
 * properties for its template to bind to; the class itself holds only these values. Both texts
 * start empty and the flag starts false.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    public class InstallationUpdateControl : Control
    {
        public static readonly DependencyProperty MainTextProperty = DependencyProperty.Register(nameof(MainText), typeof(string),
            typeof(InstallationUpdateControl), new PropertyMetadata(""));

        public static readonly DependencyProperty NeedsAttentionProperty = DependencyProperty.Register(nameof(NeedsAttention), typeof(bool), typeof(InstallationUpdateControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty SubTextProperty = DependencyProperty.Register(nameof(SubText), typeof(string), typeof(InstallationUpdateControl),
            new PropertyMetadata(""));

        static InstallationUpdateControl()
        {
            // The default style is looked up under this type's own key, so a matching style,
            // usually in the theme resource dictionary, must exist; without it the control has no
            // template and renders nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InstallationUpdateControl), new FrameworkPropertyMetadata(typeof(InstallationUpdateControl)));
        }

        public string MainText
        {
            get => (string)GetValue(MainTextProperty);
            set => SetValue(MainTextProperty, value);
        }

        public bool NeedsAttention
        {
            get => (bool)GetValue(NeedsAttentionProperty);
            set => SetValue(NeedsAttentionProperty, value);
        }

        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set => SetValue(SubTextProperty, value);
        }
    }
}
