/*
 * Shows a view model either modally, with a nullable result, or modelessly with no result.
 */
namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public interface IWindowService
    {
        bool? DisplayModalViewModel(object viewmodelInstance);
        void DisplayModelessViewModel(object viewmodelInstance);
    }
}
