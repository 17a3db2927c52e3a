// Stand-in for the maker's common library (Torlafen.Common): text for Windows Installer exit codes.
namespace Torlafen.Common
{
    public static class MsiInfo
    {
        public static string GetDescriptionFromErrCode(uint errorCode)
        {
            switch (errorCode)
            {
                case 1602: return "The user cancelled installation.";
                case 1603: return "A fatal error occurred during installation.";
                case 1618: return "Another installation is already in progress.";
                case 1619: return "The installation package could not be opened.";
                case 1625: return "The installation is forbidden by system policy.";
                case 1638: return "Another version of this product is already installed.";
                default: return $"Windows Installer error {errorCode}.";
            }
        }
    }
}
