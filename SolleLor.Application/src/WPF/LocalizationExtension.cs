/*
 * Binds one way to TranslationSource.Instance. Given a name, the path "[name]" reads that key
 * through the source's indexer and follows its change notifications.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Shell;

namespace SolleLor.Application.WPF
{
    public class LocalizationExtension : Binding
    {
        public LocalizationExtension()
        {
            Mode = BindingMode.OneWay;
            Source = TranslationSource.Instance;
        }

        public LocalizationExtension(string name)
            : base($"[{name}]")
        {
            Mode = BindingMode.OneWay;
            Source = TranslationSource.Instance;
        }
    }
}
