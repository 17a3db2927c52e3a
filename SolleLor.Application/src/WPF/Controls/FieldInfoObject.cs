/*
 * Base object for a form field: it carries the field's name and an ErrorsUpdated event that only
 * derived classes can raise, through OnErrorsUpdated, and that FieldHostControl listens to.
 */
using System;
using System.Windows;

namespace SolleLor.Application.WPF.Controls
{
    public class FieldInfoObject : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(FieldInfoObject),
                new FrameworkPropertyMetadata(null));

        public event EventHandler ErrorsUpdated;

        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }

        protected void OnErrorsUpdated()
        {
            ErrorsUpdated?.Invoke(this, new EventArgs());
        }
    }
}
