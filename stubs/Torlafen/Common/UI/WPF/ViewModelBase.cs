// Stand-in for the maker's WPF helper library (Torlafen.Common.UI.WPF): base of the view models, with no WPF types.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Torlafen.Common.UI.WPF
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public virtual void Dispose()
        {
        }
    }
}
