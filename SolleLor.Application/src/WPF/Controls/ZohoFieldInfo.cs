/*
 * Wraps one form element as field info and keeps listening to whichever element is currently
 * assigned. When Field changes, the handler is removed from the old element and FieldUpdated
 * fires. A new handler is then attached to the new element, so its ErrorValue changes call
 * OnErrorsUpdated on the base class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using SolleLor.Application.WPF.Views.RegistrationPages;

namespace SolleLor.Application.WPF.Controls
{
    public class ZohoFieldInfo : FieldInfoObject
    {
        public event EventHandler FieldUpdated;

        /// <summary>
        /// Stored so that the same delegate instance can be detached later; a new lambda would not
        /// match on removal.
        /// </summary>
        private PropertyChangedEventHandler FieldHandler { get; set; }

        public ZohoFormElement Field
        {
            get { return (ZohoFormElement)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }

        public static readonly DependencyProperty FieldProperty =
            DependencyProperty.Register("Field", typeof(ZohoFormElement), typeof(ZohoFieldInfo), new PropertyMetadata(null,Field_PropertyChanged));

        private static void Field_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fieldInfoObject = d as ZohoFieldInfo;

            if (e.NewValue != e.OldValue)
            {
                if (e.OldValue is ZohoFormElement oldField)
                {
                    oldField.PropertyChanged -= fieldInfoObject.FieldHandler;
                }

                // Raised even when the new value is null, so listeners learn that the field was
                // cleared.
                fieldInfoObject.FieldUpdated?.Invoke(fieldInfoObject, new EventArgs());
                if (fieldInfoObject.Field is null)
                {
                    return;
                }

                // Only the new element keeps a handler, so its ErrorValue changes refresh the
                // errors.
                fieldInfoObject.FieldHandler = (fieldObject, propertyChangedArgs) =>
                    fieldInfoObject.Field_PropertyChanged(fieldObject, propertyChangedArgs,fieldInfoObject);
                fieldInfoObject.Field.PropertyChanged += fieldInfoObject.FieldHandler;
            }
        }

        private void Field_PropertyChanged(object fieldObject, PropertyChangedEventArgs propertyChangedArgs, ZohoFieldInfo fieldInfo)
        {
            // Any other property change on the element is ignored.
            if (propertyChangedArgs.PropertyName == nameof(fieldInfo.Field.ErrorValue))
            {
                OnErrorsUpdated();
            }
        }
    }
}
