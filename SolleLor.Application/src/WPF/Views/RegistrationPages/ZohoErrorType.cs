/*
 * Lists form error kinds; None is zero, which is the default for an unset value.
 */
namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public enum ZohoErrorType
    {
        None,
        MissingRequired,
        InvalidEmail,
        InvalidPhone
    }
}
