/*
 * Pairs a value with a bindable Should flag that starts true; every set, even to the same value,
 * raises PropertyChanged, which FinishViewModel uses to refresh WillLaunch.
 */
using Torlafen.Common.UI.WPF;

namespace SolleLor.Application.WPF.Views.FinishPage
{
  public class ShouldDecorator<T> : ViewModelBase
  {
    private bool _shouldDo = true;
    public ShouldDecorator(T value)
    {
      Value = value;
    }

    public T Value { get; }
    public bool Should
    {
      get => _shouldDo;
      set
      {
        _shouldDo = value;
        OnPropertyChanged(nameof(Should));
      }
    }
  }
}
