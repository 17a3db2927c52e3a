// Stand-in for the maker's file library (Torlafen.FileSystem): empties a folder, keeping the folder.
using System.IO;

namespace Torlafen.FileSystem
{
    public static class MyDirectory
    {
        public static void CleanupDirectory(string path)
        {
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return;
            }

            foreach (var file in directory.GetFiles())
            {
                file.Delete();
            }

            foreach (var child in directory.GetDirectories())
            {
                child.Delete(true);
            }
        }
    }
}
