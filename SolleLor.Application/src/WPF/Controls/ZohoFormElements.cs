/*
 * Defines an attached FieldInfo property that inherits down the WPF element tree, so a value set
 * on a container can be read from any descendant through GetFieldInfo.
 */
using System.Windows;
using SolleLor.Application.WPF.Views.ComponentPages;

namespace SolleLor.Application.WPF.Controls
{
    public class ZohoFormElements : DependencyObject
    {
        public static readonly DependencyProperty FieldInfoProperty = DependencyProperty.RegisterAttached("FieldInfo", typeof(ZohoFieldInfo), typeof(ZohoFormElements), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static ZohoFieldInfo GetFieldInfo(DependencyObject obj)
        {
            return (ZohoFieldInfo)obj.GetValue(FieldInfoProperty);
        }

        /// <summary>
        /// Follows the static Get/Set accessor pattern that XAML needs to set an attached property.
        /// </summary>
        public static void SetFieldInfo(DependencyObject obj, ZohoFieldInfo value)
        {
            obj.SetValue(FieldInfoProperty, value);
        }
    }
}
