/*
 * Wraps shutting the application down in one parameterless method.
 */
namespace SolleLor.Application.WPF.Views.Navigation
{
    public interface IShutdownApplication
    {
        void Shutdown();
    }
}
