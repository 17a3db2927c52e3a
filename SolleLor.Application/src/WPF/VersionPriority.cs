namespace SolleLor.Application.WPF
{
    /// <summary>
    /// Which manifest entry a model or title gets when the manifest lists several versions.
    /// </summary>
    public enum VersionPriority
    {
        Release,
        Beta
    }
}
