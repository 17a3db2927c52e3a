/*
 * Declares a signature taking a current value and two bounds and returning a double.
 */
namespace SolleLor.Application.ViewModel.ViewModels
{
    public delegate double RateCalculationDelegate(double current, double from, double to);
}
