/*
 * Implements IWindowService without showing any window: modal displays report true at once and
 * modeless ones do nothing.
 */
namespace SolleLor.Application.WPF.Views.RegistrationPages;
#nullable enable

public class NullWindowService : IWindowService
{
    public bool? DisplayModalViewModel(object viewmodelInstance)
    {
        return true;
    }
    public void DisplayModelessViewModel(object viewmodelInstance)
    {
    }
}
