/*
 * Names one web location, BartenderInstaller, whose implicit value is zero.
 */
namespace SolleLor.Application.WPF.Views.FinishPage
{
    public enum WebLocations
    {
        BartenderInstaller
    }
}
