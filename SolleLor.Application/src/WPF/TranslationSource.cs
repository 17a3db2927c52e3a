/*
 * Serves localized strings from the Strings resources through a string indexer on one shared
 * instance. Changing CurrentCulture also sets CultureInfo.CurrentUICulture. It then raises
 * PropertyChanged with an empty name, which WPF reads as all properties changed, so bindings to
 * the indexer fetch their text again.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace SolleLor.Application.WPF
{
    public class TranslationSource : INotifyPropertyChanged
    {
        private readonly ResourceManager resManager = SolleLor.Application.WPF.Properties.Strings.ResourceManager;
        private CultureInfo currentCulture = null;

        public static TranslationSource Instance { get; } = new TranslationSource();

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                if (currentCulture != value)
                {
                    currentCulture = value;
                    CultureInfo.CurrentUICulture = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Before a culture is first set, currentCulture is null and ResourceManager uses the
        /// current UI culture.
        /// </summary>
        public string this[string key] => resManager.GetString(key, currentCulture);
    }
}
