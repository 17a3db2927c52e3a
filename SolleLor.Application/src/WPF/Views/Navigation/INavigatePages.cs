/*
 * Exposes forward and backward navigation both as bindable commands and as methods taking a reset
 * flag, plus nullable peeks at the adjacent pages.
 */
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views.Navigation
{
    public interface INavigatePages
    {
        ICommand NextPageCommand { get; }
        ICommand PreviousPageCommand { get; }
        InstallerPage? PeekNextPage { get; }
        InstallerPage? PeekPreviousPage { get; }
        void NextPage(bool resetViewModel);
        void PreviousPage(bool resetViewModel);
    }
}
