/*
 * Hosts a field's content and keeps its error text current. Setting FieldInfo moves the
 * ErrorsUpdated subscription from the previous FieldInfoObject to the new one, and each raised
 * event makes the template's ErrorMessageDisplay text block pull its bound text again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Controls
{
    /// <summary>
    /// Interaction logic for FieldHostControl.xaml
    /// </summary>
    public partial class FieldHostControl : ContentControl
    {
        public static readonly DependencyProperty FieldInfoProperty = DependencyProperty.Register(nameof(FieldInfo), typeof(FieldInfoObject),
            typeof(FieldHostControl), new PropertyMetadata(null, FieldInfo_PropertyChanged));

        private static void FieldInfo_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            FieldHostControl hostControl = (FieldHostControl)d; //Will never fail, as the DP's owner type must be this.
            // Unsubscribing the old object stops it from refreshing this control after it has been
            // replaced.
            if (e.OldValue is FieldInfoObject oldFieldInfo)
                oldFieldInfo.ErrorsUpdated -= hostControl.FieldInfo_ErrorsUpdated;
            if (e.NewValue != null)
            {
                hostControl.FieldInfo.ErrorsUpdated += hostControl.FieldInfo_ErrorsUpdated;
            }
        }

        public FieldHostControl()
        {
            InitializeComponent();
        }

        public FieldInfoObject FieldInfo
        {
            get => (FieldInfoObject)GetValue(FieldInfoProperty);
            set => SetValue(FieldInfoProperty, value);
        }

        private void FieldInfo_ErrorsUpdated(object sender, EventArgs args)
        {
            // Needs a TextBlock named ErrorMessageDisplay in the template with a binding on Text;
            // UpdateTarget copies the binding source's current value into it, so the message
            // refreshes whenever the FieldInfo announces new errors.
            var errorMessageDisplay = (TextBlock)Template.FindName("ErrorMessageDisplay", this);
            errorMessageDisplay.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
        }
    }
}
