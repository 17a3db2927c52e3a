/*
 * Code-behind for a language picker. It lists each culture that has its own Strings resource set.
 * When the user picks one, it switches both the translation source and the thread's current
 * culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Controls;
using SolleLor.Application.WPF.Properties;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectView.xaml
    /// </summary>
    public partial class SelectView : UserControl
    {
        public SelectView()
        {
            InitializeComponent();

            Language_ComboBox.ItemsSource = GetAvailableCultures().ToArray();
            // The initial selection is set before the handler is attached, so setting it does not
            // apply the current culture a second time.
            Language_ComboBox.SelectedItem = TranslationSource.Instance.CurrentCulture;
            Language_ComboBox.SelectionChanged += Language_ComboBox_SelectionChanged;
        }

        public static IEnumerable<CultureInfo> GetAvailableCultures()
        {
            List<CultureInfo> result = new List<CultureInfo>();
            ResourceManager rm = new ResourceManager(typeof(Strings));
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                try
                {
                    if (culture.Equals(CultureInfo.InvariantCulture))
                        continue; // do not use "=="; won't work

                    // With tryParents false, a culture counts only if it has its own resources. If
                    // only a "de" set exists, "de" is listed but "de-DE" is not.
                    ResourceSet rs = rm.GetResourceSet(culture, true, false);
                    if(rs != null)
                        result.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                    //NOP
                }
            }
            return result;
        }

        private void Language_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CultureInfo info = (sender as ComboBox).SelectedItem as CultureInfo;
            TranslationSource.Instance.CurrentCulture = info;
            // SetupPrinterVM reads CultureInfo.CurrentCulture to choose the Japanese download
            // page, so this line affects that choice.
            CultureInfo.CurrentCulture = info;
        }
    }
}
