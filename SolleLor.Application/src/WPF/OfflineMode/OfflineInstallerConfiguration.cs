using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SolleLor.Application.WPF.OfflineMode
{
    /// <summary>
    /// The file that makes a program folder an offline installer. It names the folder, relative to the
    /// program, that holds the file store the program then copies from.
    /// </summary>
    public class OfflineInstallerConfiguration
    {
        public const string FileName = "OfflineInstaller.json";

        public OfflineInstallerConfiguration(string relativePath)
        {
            RelativePath = relativePath;
        }

        public string RelativePath { get; }

        /// <summary>
        /// Reads the file from the current directory, which Startup sets to the program's folder first. Null
        /// when there is no such file, that is when the program is not an offline installer.
        /// </summary>
        public static async Task<OfflineInstallerConfiguration> TryLoadAsync()
        {
            if (!File.Exists(FileName))
            {
                return null;
            }

            using (var reader = File.OpenText(FileName))
            {
                return JsonConvert.DeserializeObject<OfflineInstallerConfiguration>(await reader.ReadToEndAsync());
            }
        }

        internal void Save(string programFolder) =>
            File.WriteAllText(Path.Combine(programFolder, FileName), JsonConvert.SerializeObject(this, Formatting.Indented));
    }
}
