/*
 * Empty view model class that adds nothing beyond what ViewModelBase provides.
 */
using Torlafen.Common.UI.WPF;

namespace SolleLor.Application.ViewModel;

public class CurrentPageVM : ViewModelBase
{
}
