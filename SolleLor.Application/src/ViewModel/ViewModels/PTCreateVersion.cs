namespace SolleLor.Application.ViewModel.ViewModels
{
    /// <summary>
    /// The PTCreate edition the user chose: Standard or Pro, and for the PowerTouch models the
    /// PowerTouch 9200 or Easy package.
    /// </summary>
    public enum PTCreateVersion
    {
        Standard,
        Pro,
        PowerTouch9200,
        Easy
    }
}
