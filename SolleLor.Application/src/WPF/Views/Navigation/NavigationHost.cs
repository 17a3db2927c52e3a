/*
 * Page node for linked navigation. Each host wraps one page object and holds separate next and
 * previous links; setting one link never updates the other host's reverse link.
 */
namespace SolleLor.Application.WPF.Views.Navigation
{
    public class NavigationHost
    {
        public NavigationHost(object pageObject)
        {
            this.PageObject = pageObject;
        }
        public NavigationHost NextPage { get; private set; }
        public object PageObject { get; }
        public NavigationHost PreviousPage { get; private set; }
        public void SetNextPage(NavigationHost nextPage)
        {
            this.NextPage = nextPage;
        }
        public void SetPreviousPage(NavigationHost previousPage)
        {
            this.PreviousPage = previousPage;
        }
    }
}
