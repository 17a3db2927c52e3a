/*
 * Test helpers shared by the install tests. They provide a throwaway folder that can hold zip
 * packages, locations for a local or an online file store, a polling wait for timer-driven
 * progress, and a small HTTP server that serves a folder on the loopback address. A test usually
 * creates a TempFolder and may put packages or a manifest in it. It then either points a store at
 * the path or starts a LoopbackServer over it. The server's Held task lets a test stall every
 * answer.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Torlafen.WEB;
using Torlafen.WEB.Locations;
using Xunit;

namespace SolleLor.Tests.Install
{
    /// <summary>A temporary folder, deleted again on Dispose.</summary>
    internal sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID suffix gives each instance its own folder, so tests running at the same time
        /// don't share files.
        /// </summary>
        public TempFolder() => Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SolleLorTest" + Guid.NewGuid().ToString("N"))).FullName;

        public string Path { get; }

        /// <summary>Writes a zip package holding one text file at a store path such as "Software/EasyPrint/1.0.zip".</summary>
        public void AddPackage(string storePath, string text = "package")
        {
            var file = System.IO.Path.Combine(Path, storePath);
            // The package's parent folders, such as Software/EasyPrint for
            // "Software/EasyPrint/1.0.zip", must exist before File.Create.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            // The entry and the zip directory are written as the writer and then the archive are
            // disposed, so the file is complete only after both close.
            using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("readme.txt").Open()))
            {
                writer.Write(text);
            }
        }

        public void Dispose() => Directory.Delete(Path, true);
    }

    internal static class Stores
    {
        /// <summary>The sample file store shipped under stubs/filestore.</summary>
        public static string Sample
        {
            get
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test binaries' folder to the one holding the solution file. If
                // there is none above, folder becomes null and the next check throws
                // NullReferenceException.
                while (!File.Exists(Path.Combine(folder.FullName, "SolleLor.sln")))
                {
                    folder = folder.Parent;
                }

                return Path.Combine(folder.FullName, "stubs", "filestore");
            }
        }

        /// <summary>
        /// A local store gets only a network location and an online store only a download location.
        /// </summary>
        public static IFileStoreLocations Local(string folder) => new TorlafenFileStoreLocations { NetworkLocation = folder };

        public static IFileStoreLocations Online(string address) => new TorlafenFileStoreLocations { DownloadLocation = address };

        /// <summary>Progress animations run on timers: waits until the condition holds, for at most five seconds.</summary>
        public static async Task Until(Func<bool> condition)
        {
            // 200 tries of 25 ms give the five-second limit. The condition is checked once more
            // after the loop, so the assert sees its final value.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }

            Assert.True(condition());
        }
    }

    /// <summary>Serves a folder over HTTP on 127.0.0.1, as an online file store.</summary>
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;

        public LoopbackServer(string folder)
        {
            _folder = folder;
            // A listener on port 0 gets a free port from the OS, and the port is released again
            // before HttpListener claims it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The /store/ prefix is what ServeAsync strips to map a request onto the folder.
            Address = $"http://127.0.0.1:{port}/store/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            // The serve loop runs in the background without its task being kept, and it ends once
            // the listener stops.
            Task.Run(ServeAsync);
        }

        public string Address { get; }

        /// <summary>Requests are answered once this completes.</summary>
        public Task Held { get; set; } = Task.CompletedTask;

        public void Dispose() => _listener.Close();

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener makes GetContextAsync throw, which ends the loop. Every
                    // request, including one already accepted, waits here on Held.
                    context = await _listener.GetContextAsync();
                    await Held;
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    // For example, /store/Software/EasyPrint/1.0.zip maps to
                    // Software/EasyPrint/1.0.zip under the folder, with escaped characters decoded
                    // first.
                    var file = Path.Combine(_folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring("/store/".Length)));
                    if (File.Exists(file))
                    {
                        var bytes = File.ReadAllBytes(file);
                        // Setting the length before writing sends the body with a fixed
                        // Content-Length.
                        context.Response.ContentLength64 = bytes.Length;
                        await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }

                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client went away, e.g. a cancelled download.
                }
            }
        }
    }
}
