/*
 * Lets a page react when navigation arrives at it or leaves it.
 */
namespace SolleLor.Application.WPF.Views.Navigation
{
    public interface IPageViewModel
    {
        void OnNavigateTo();
        void OnNavigateAway();
    }
}
