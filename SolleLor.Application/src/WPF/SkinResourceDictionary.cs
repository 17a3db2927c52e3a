/*
 * Loads one of several skin resource dictionaries, chosen by the OEM vendor setting. Each Uri
 * setter re-runs UpdateSource, which takes the Uri for the configured vendor and assigns it to
 * Source only when it is set and different.
 */
using System;
using System.Windows;
using Torlafen.WEB;

namespace SolleLor.Application.WPF
{
    public class SkinResourceDictionary : ResourceDictionary
    {
        public Uri SyranexSource
        {
            get { return _syranexSource; }
            set
            {
                _syranexSource = value;
                UpdateSource();
            }
        }

        public Uri DrariLioSource
        {
            get { return _drariLioSource; }
            set
            {
                _drariLioSource = value;
                UpdateSource();
            }
        }

        public Uri TorlafenSource
        {
            get { return _torlafenSource; }
            set
            {
                _torlafenSource = value;
                UpdateSource();
            }
        }

        public Uri ElveLixSource
        {
            get { return _elveLixSource; }
            set
            {
                _elveLixSource = value;
                UpdateSource();
            }
        }

        public Uri SakuraSource
        {
            get { return _sakuraSource; }
            set
            {
                _sakuraSource = value;
                UpdateSource();
            }
        }
        /// <summary>
        /// Example: with OEM set to Syranex, setting TorlafenSource first finds SyranexSource still
        /// null and changes nothing. Setting SyranexSource later loads it, so the order in which
        /// XAML sets these properties does not matter.
        /// </summary>
        private void UpdateSource()
        {
            // Vendors not listed, including Torlafen, fall back to TorlafenSource.
            var source = Properties.Settings.Default.OEM switch
            {
                Vendor.ElveLix => ElveLixSource,
                Vendor.Syranex => SyranexSource,
                Vendor.DrariLio => DrariLioSource,
                Vendor.Sakura => SakuraSource,
                _ => TorlafenSource,
            };

            // Skipping an equal Uri avoids reloading the dictionary when a setter for another
            // vendor runs after the matching one.
            if (source is not null && this.Source != source)
                this.Source = source;
        }
        private Uri _syranexSource;
        private Uri _drariLioSource;
        private Uri _torlafenSource;
        private Uri _elveLixSource;
        private Uri _sakuraSource;
    }
}
