/*
 * Declares one parameterless Launch action that takes no arguments and returns nothing.
 */
namespace SolleLor.Application.WPF.Views.FinishPage
{
    public interface ILaunch
    {
        void Launch();
    }
}
