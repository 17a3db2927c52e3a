// Stand-in for the maker's common library (Torlafen.Common): where an application keeps its files.
using System;
using System.IO;

namespace Torlafen.Common
{
    public class ApplicationUri
    {
        private ApplicationUri(string root) => Root = root;

        public string Root { get; }
        public string LogPath => Path.Combine(Root, "Logs");

        public static ApplicationUri TorlafenApplication(string applicationName, string subFolder) =>
            new ApplicationUri(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Torlafen", applicationName, subFolder ?? string.Empty));
    }
}
