/*
 * A radio button that carries four texts for a network-mode choice: a title, a description, a pro
 * and a con, each an empty string by default and exposed as dependency properties for binding. As
 * a RadioButton, checking one option unchecks the others in its group, so a set of these lets the
 * user pick a single mode.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    public class NetworkModeSelection : RadioButton
    {
        public static readonly DependencyProperty ConProperty = DependencyProperty.Register(nameof(Con), typeof(string), typeof(NetworkModeSelection), new PropertyMetadata(""));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(NetworkModeSelection), new PropertyMetadata(""));
        public static readonly DependencyProperty ProProperty = DependencyProperty.Register(nameof(Pro), typeof(string), typeof(NetworkModeSelection), new PropertyMetadata(""));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(NetworkModeSelection),
            new PropertyMetadata(""));

        public string Con
        {
            get => (string)GetValue(ConProperty);
            set => SetValue(ConProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string Pro
        {
            get => (string)GetValue(ProProperty);
            set => SetValue(ProProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
