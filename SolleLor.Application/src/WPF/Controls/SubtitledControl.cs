/*
 * Content control that adds a Subtitle string, empty by default, to its content; its default style
 * is looked up under its own type key, so a matching style must exist for it to render.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    public class SubtitledControl : ContentControl
    {
        public static readonly DependencyProperty SubtitleProperty
            = DependencyProperty.Register(nameof(Subtitle), typeof(string), typeof(SubtitledControl),
                new PropertyMetadata(""));

        static SubtitledControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubtitledControl),
                new FrameworkPropertyMetadata(typeof(SubtitledControl)));
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }
    }
}
