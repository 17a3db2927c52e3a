/*
 * Lists five input error kinds, implicitly numbered zero to four in order.
 */
namespace SolleLor.Application.ViewModel
{
    public enum InputErrors
    {
        EmptyInput,
        InvalidCharacter,
        ParseError,
        WrongSectionCount,
        TooLong
    }
}
