// Stand-in for the maker's web library (Torlafen.WEB): the outcome of receiving a file store object.
namespace Torlafen.WEB
{
    public class FilePackage
    {
        public FilePackage(bool result, string destinationPath, FileOperationError error)
        {
            Result = result;
            DestinationPath = destinationPath;
            Error = error;
        }

        public bool Result { get; }

        /// <summary>The received file, or the folder a zip package was extracted to; null on failure.</summary>
        public string DestinationPath { get; }

        public FileOperationError Error { get; }

        /// <summary>The received path, or null when nothing was received.</summary>
        public static implicit operator string(FilePackage package) => package?.Result == true ? package.DestinationPath : null;
    }
}
