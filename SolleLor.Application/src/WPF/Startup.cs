/*
 * Runs the WPF installer. Main takes a single-instance lock, sets up the log and the UI language,
 * then builds the App. It then sets the working directory, loads the offline configuration, and
 * picks the transfer mode and file locations for the OEM. After logging a start banner, it creates
 * the FileStore, opens up the PTI folder, and runs MainWindow with an ApplicationFlowViewModel as
 * its data context. When the app exits, App_Exit cleans the installer temp path. A finally block
 * always releases the lock, even if startup or Run throws.
 */
using Torlafen.Common;
using Torlafen.Common.Logging;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF.Properties;
using SolleLor.Extensions;
using Torlafen.WEB;
using Torlafen.WEB.Locations;
using System;
using System.Collections.Immutable;
using System.Reflection;
using System.Windows;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using Settings = SolleLor.Application.WPF.Properties.Settings;
using Torlafen.FileSystem;
using SolleLor.Application.WPF.OfflineMode;
using System.IO;

namespace SolleLor.Application.WPF
{
    public static class Startup
    {
        public const string SyranexName = "Syranex";
        public const string DrariLioName = "DrariLio";
        public const string SakuraName = "Sakura";
        public const string ElveLixName = "ElveLix";

        /// <summary>
        /// Shorthand for the Settings.Default singleton; each access reads the current value.
        /// </summary>
        private static Settings MySettings => Settings.Default;

        /// <summary>
        /// Subscribed in Main just before Run, so it runs once at app shutdown.
        /// </summary>
        private static void App_Exit(object sender, ExitEventArgs e)
        {
            MyDirectory.CleanupDirectory(FileStore.GetInstallerTempPath());
        }

        /// <summary>
        /// Splits ModelSelection on commas and keeps only entries for which TryParse returns a
        /// value; entries it returns null for are dropped without a log. The query is lazy and is
        /// materialized once by ToImmutableArray in Main.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<PrinterModel> GetModelSelectionFromAppSettings()
            => MySettings.ModelSelection.Split(',')
                .Select(s => PrinterModelRecord.TryParse(s))
                .Where(m => m != null)
                .Select(m => m.Value);

        private static void LogStartingSequence(Tracer trace, FileStoreTransferMode fileMode, IFileStoreLocations fileLocations, bool offlineMode)
        {
            string assyVersion = "SolleLor Version " + Assembly.GetExecutingAssembly().GetName().Version;
            string ruleLine = Enumerable.Repeat("-", assyVersion.Length + 18).Aggregate((a, b) => a + b);
            string dashes = Enumerable.Repeat("-", 8).Aggregate((a, b) => a + b);
            trace.Info($"{Environment.NewLine}{ruleLine}{Environment.NewLine}{dashes} {assyVersion} {dashes}{Environment.NewLine}{ruleLine}");

            trace.Info("ManifestFile: InstallerManifest.json");
            trace.Info($"Network Location: {fileLocations.NetworkLocation}");
            trace.Info($"Download Location: {fileLocations.DownloadLocation}");
            trace.Info($"Transfer Mode: {fileMode}");
            trace.Info($"Offline Mode: {offlineMode}");
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var oem = MySettings.OEM;
            // The lock name is the OEM enum name plus ".Installer", e.g. "Syranex.Installer". A
            // null result means another instance holds it, so this one exits before creating a log
            // or an App.
            var instanceGuard = SingleInstanceManager.GetInstance(oem.ToString() + ".Installer", new Guid("ba981164-9852-40a5-9ec5-dde8b1042d3d"));
            
            if (instanceGuard == null)
                return;

            // The log comes first so every later step can trace. The language is set before the
            // App and windows exist, so they pick up the chosen culture.
            var trace = SetupTrace();
            SetupLanguage(trace);
            var app = new App(trace);

            try
            {
                // Relative paths used later resolve against the executable's folder, not the
                // folder it was launched from.
                SetWorkingDirectory(trace);

                var task = OfflineInstallerConfiguration.TryLoadAsync();
                // Startup blocks here until the offline configuration has loaded; a null result
                // selects online mode in GetOfflineSettings.
                task.Wait();
                var offlineConfig = task.Result;

                var (transferMode, fileLocations, offlineMode) = GetOfflineSettings(offlineConfig, oem);
                var modelRestrictions = GetModelSelectionFromAppSettings().ToImmutableArray();

                LogStartingSequence(trace, transferMode, fileLocations, offlineMode);

                var fileStore = new FileStore(fileLocations, trace, transferMode);

                // The common application data folder, e.g. C:\ProgramData on a default Windows
                // install, plus PTI. A missing folder is only logged as a warning.
                string ptiFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PTI";
                if (Directory.Exists(ptiFolder))
                {
                    trace.Info("Granting everyone rights to PTI folder");
                    UtilityFunctions.GrantEveryoneRights(ptiFolder, trace);
                }
                else
                {
                    trace.Warning("Could not grant everyone rights to PTI folder, directory did not exist");
                }

                var win = new MainWindow();

                var versionToSelect = Settings.Default.VersionToSelect;
                trace.Info($"Parsed Version Priority. [Priority: {versionToSelect}]");

                // Transfer mode, locations, the offline flag and the version priority go both to
                // the view model factory and to the flow view model, so both work from the same
                // settings.
                var appFlow = new ApplicationFlowViewModel(new ViewModelFactory(oem, fileLocations, transferMode, offlineMode, trace, versionToSelect)
                    , MySettings.ShowRegistrationPage, new Views.Navigation.ManifestFileParser(), app, modelRestrictions, versionToSelect, oem
                    , new InstallerWindowService(), trace, fileStore);

                win.DataContext = appFlow;

                try
                {
                    app.Exit += App_Exit;
                    app.Run(win);
                }
                catch (Exception ex)
                {
                    // Logs the failure, then rethrows so the process still ends with the error;
                    // the outer finally still releases the lock.
                    trace.Critical(ExceptionMessage.Fatal(ex));
                    throw;
                }
            }
            finally
            {
                instanceGuard.Dispose();
            }
        }

        // Return file mode but also network location based on OEM, so that it respects settings
        private static (FileStoreTransferMode fileMode, IFileStoreLocations fileLocations, bool offlineMode) GetOfflineSettings(OfflineInstallerConfiguration config, Vendor oem)
        {
            // Any loaded offline configuration switches to offline mode.
            bool offline = config != null;
            // Used only online: UseLocalNetwork forces Local, otherwise the mode stays Unknown.
            FileStoreTransferMode mode = MySettings.UseLocalNetwork ? FileStoreTransferMode.Local : FileStoreTransferMode.Unknown;
            IFileStoreLocations locations;

            switch (oem)
            {
                case Vendor.DrariLio:
                    locations = new DrariLioLocations();
                    break;
                case Vendor.ElveLix:
                    locations = new ElveLixFileStoreLocations() { NetworkLocation = MySettings.ElveLixNetworkLocation, DownloadLocation = MySettings.ElveLixDownloadLocation };
                    break;
                case Vendor.Syranex:
                    locations = new SyranexFileStoreLocations() { DownloadLocation = MySettings.SyranexDownloadLocation, NetworkLocation = MySettings.SyranexNetworkLocation };
                    break;
                // Any vendor without its own case uses the Torlafen locations read from settings.
                default:
                    locations = new TorlafenFileStoreLocations() { NetworkLocation = MySettings.TorlafenNetworkLocation, DownloadLocation = MySettings.TorlafenDownloadLocation };
                    break;
            }

            // Online returns the vendor's locations. Offline discards them: the mode is always
            // Local, with Torlafen locations whose network location is the configuration's
            // RelativePath and whose download location is null.
            if (!offline)
            {
                return (mode, locations, offline);
            }
            else
            {
                return (FileStoreTransferMode.Local, new TorlafenFileStoreLocations() { DownloadLocation = null, NetworkLocation = config.RelativePath }, offline);
            }
        }

        private static void SetupLanguage(Tracer trace)
        {
            // An empty setting falls back to the current culture name, e.g. "de-DE", and stores it
            // in the in-memory settings.
            if (string.IsNullOrEmpty(Settings.Default.Language))
                Settings.Default.Language = CultureInfo.CurrentCulture.Name;
            // This setter also changes CurrentUICulture, so the second log line shows the chosen
            // language.
            TranslationSource.Instance.CurrentCulture = new CultureInfo(Settings.Default.Language);
            trace.Info($"[INFO] CultureInfo.CurrentCulture: {CultureInfo.CurrentCulture}");
            trace.Info($"[INFO] CultureInfo.CurrentUICulture: {CultureInfo.CurrentUICulture}");
        }

        /// <summary>
        /// One shared source named "ptinstaller". The Tracer and TracerST both attach to it, so
        /// they write to the same log file.
        /// </summary>
        private static TraceSource Source { get; } = new TraceSource("ptinstaller");

        private static Tracer SetupTrace()
        {
            var appUri = ApplicationUri.TorlafenApplication("ptinstaller", null);

            //Add File listener
            // Append mode keeps earlier runs in the same log file instead of truncating it.
            Source.Listeners.Add(new ArchivableFileListener(appUri.LogPath, "ptinstaller.log", append: true));

            var tracer = new Tracer();
            tracer.AssociateSource(Source);
            TracerST.Instance.AssociateSource(Source);
            return tracer;
        }

        private static void SetWorkingDirectory(ITrace trace)
        {
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            trace.Info($"Set working directory. [Path: {dir}]");
            Directory.SetCurrentDirectory(dir);
        }
    }
}
