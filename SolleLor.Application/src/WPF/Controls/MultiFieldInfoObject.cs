/*
 * Groups several ZohoFieldInfo entries under one FieldInfoObject. Each instance gets its own
 * watched collection, and each entry added to it has its ErrorsUpdated forwarded as this object's
 * ErrorsUpdated, so one FieldHostControl refreshes for errors in any entry.
 */
using Torlafen.FileSystem.Extensions;
using Torlafen.WEB.ZOHO.Records.Enums;
using System;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace SolleLor.Application.WPF.Controls
{
    public class MultiFieldInfoObject : FieldInfoObject
    {
        public static readonly DependencyProperty FieldInfoCollectionProperty;
        public static readonly DependencyPropertyKey FieldInfoCollectionPropertyKey;

        static MultiFieldInfoObject()
        {
            // Read-only registration: anyone can read and bind the collection, but only code
            // holding the key can replace it.
            FieldInfoCollectionPropertyKey = DependencyProperty.RegisterReadOnly(nameof(FieldInfoCollection), typeof(ObservableCollection<ZohoFieldInfo>),
                typeof(MultiFieldInfoObject), new PropertyMetadata(new ObservableCollection<ZohoFieldInfo>()));
            FieldInfoCollectionProperty = FieldInfoCollectionPropertyKey.DependencyProperty;
        }

        public MultiFieldInfoObject()
        {
            ObservableCollection<ZohoFieldInfo> collection = new();
            collection.CollectionChanged += Collection_CollectionChanged;
            // Setting a fresh collection per instance keeps instances from sharing the single
            // default collection stored in the metadata.
            SetValue(FieldInfoCollectionPropertyKey, collection);
        }
        public ObservableCollection<ZohoFieldInfo> FieldInfoCollection => (ObservableCollection<ZohoFieldInfo>)GetValue(FieldInfoCollectionProperty);

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added or replaced entries are hooked; removals and resets carry no NewItems and
            // end here.
            if (e.NewItems == null)
                return;

            foreach (var element in e.NewItems)
            {
                if (element is ZohoFieldInfo fieldInfo)
                {
                    fieldInfo.ErrorsUpdated += (s, a) => OnErrorsUpdated();
                }
            }
        }
    }
}
