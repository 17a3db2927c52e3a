/*
 * Shows one of its items as a page chosen by an enum value. Whenever the template is applied or
 * CurrentPage changes, UpdatePage scans the items for the EnumPage whose EnumMatch equals
 * CurrentPage, falling back to the page with no EnumMatch, and puts that page's Content into
 * SelectedContent for the template to display.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    [TemplatePart(Name = "PART_SelectedContentHost", Type = typeof(ContentPresenter))]
    public class EnumPageViewer : ItemsControl
    {

        /// <summary>
        /// Each change re-runs the page lookup through CurrentPagePropertyChanged; null selects the
        /// fallback page.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty
            = DependencyProperty.Register("CurrentPage", typeof(Enum), typeof(EnumPageViewer),
                new PropertyMetadata(null, CurrentPagePropertyChanged));

        public static readonly DependencyProperty SelectedContentProperty =
            DependencyProperty.Register("SelectedContent", typeof(object), typeof(EnumPageViewer),
                new PropertyMetadata(null));

        static EnumPageViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumPageViewer),
                new FrameworkPropertyMetadata(typeof(EnumPageViewer)));
        }

        public Enum CurrentPage
        {
            get => (Enum)GetValue(CurrentPageProperty);
            set => SetValue(CurrentPageProperty, value);
        }

        public object SelectedContent
        {
            get => GetValue(SelectedContentProperty);
            set => SetValue(SelectedContentProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            UpdatePage();
        }

        private static void CurrentPagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is EnumPageViewer viewer))
                return;

            viewer.UpdatePage();
        }

        /// <summary>
        /// Enum.Equals matches only the same enum type and value, so a value of another enum type
        /// with the same number doesn't match. When no page matches, the page whose EnumMatch is
        /// null is used; if neither exists the result is null.
        /// </summary>
        private EnumPage GetSelectedPage()
        {
            EnumPage returnPage = null;
            var pages = Items.OfType<EnumPage>().ToList();

            if (CurrentPage != null)
            {
                returnPage = pages.FirstOrDefault(e => CurrentPage.Equals(e.EnumMatch));
            }

            return returnPage ?? pages.FirstOrDefault(e => e.EnumMatch == null);
        }

        /// <summary>
        /// SelectedContent is recomputed only here, so adding or removing items alone doesn't
        /// re-run the lookup; a null page leaves SelectedContent null.
        /// </summary>
        private void UpdatePage()
        {
            SelectedContent = GetSelectedPage()?.Content;
        }
    }
}
