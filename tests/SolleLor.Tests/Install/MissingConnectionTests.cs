/*
 * Tests the page shown when the manifest can't be fetched. Its retry command downloads the
 * manifest again through a file store, raises DownloadComplete with the package and asks the
 * navigator for the next page. Cancel stops a retry that is still pending, and Close shuts the
 * application down. Each test builds a temporary folder and a loopback HTTP server over it, so one
 * folder serves as either a local or an online store. Mocks of the navigator and of shutdown
 * record which of their calls the page makes.
 */
using System.IO;
using System.Threading.Tasks;
using Moq;
using SolleLor.Application.WPF.Views;
using SolleLor.Application.WPF.Views.InstallPages;
using SolleLor.Application.WPF.Views.Navigation;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.WEB;
using Xunit;

namespace SolleLor.Tests.Install
{
    public class MissingConnectionTests
    {
        [Theory]
        [InlineData(FileStoreTransferMode.Local)]
        [InlineData(FileStoreTransferMode.Unknown)]
        public async Task Retrying_the_manifest_download_succeeds_once_the_file_is_there(FileStoreTransferMode mode)
        {
            using (var folder = new TempFolder())
            using (var server = new LoopbackServer(folder.Path))
            {
                // Local mode reads the folder directly; Unknown mode goes through the loopback
                // server's address, so one folder backs both theory rows.
                var locations = mode == FileStoreTransferMode.Local ? Stores.Local(folder.Path) : Stores.Online(server.Address);
                var pages = new Mock<INavigatePages>();
                var page = new MissingConnectionViewModel(new FileStore(locations, new NullTracer(), mode).GetManifestFileObject(),
                    InstallerPage.Choose, pages.Object, Vendor.Torlafen, Mock.Of<IShutdownApplication>(), new NullTracer());
                FilePackage received = null;
                page.DownloadComplete += (s, package) => received = package;
                // The cast exposes ExecuteAsync, whose bool result the test awaits; any other
                // command type makes the cast throw InvalidCastException.
                var retry = (AsyncCommand<object, bool>)page.RetryCommand;

                // The folder is still empty, so the first retry fails, raises no package and
                // doesn't navigate.
                Assert.False(await retry.ExecuteAsync(null));
                Assert.Equal(ActionState.Failed, page.RetryState);
                Assert.Null(received);

                // Putting the sample manifest in place lets the same command succeed on its next
                // run, with no new page needed.
                File.Copy(Path.Combine(Stores.Sample, FileStore.ManifestFileName), Path.Combine(folder.Path, FileStore.ManifestFileName));
                Assert.True(await retry.ExecuteAsync(null));

                Assert.Equal(ActionState.Finished, page.RetryState);
                Assert.NotNull(new ManifestFileParser().ParseManifest(received));
                // Times.Once counts every NextPage(false) call, so this also proves the failed
                // attempt never navigated.
                pages.Verify(p => p.NextPage(false), Times.Once);
            }
        }

        [Fact]
        public async Task A_cancelled_retry_stays_on_the_page_a_later_one_goes_on_and_close_shuts_down()
        {
            using (var folder = new TempFolder())
            using (var server = new LoopbackServer(folder.Path))
            {
                File.Copy(Path.Combine(Stores.Sample, FileStore.ManifestFileName), Path.Combine(folder.Path, FileStore.ManifestFileName));
                var pages = new Mock<INavigatePages>();
                var shutdown = new Mock<IShutdownApplication>();
                var page = new MissingConnectionViewModel(new FileStore(Stores.Online(server.Address), new NullTracer(), FileStoreTransferMode.Unknown).GetManifestFileObject(),
                    InstallerPage.Choose, pages.Object, Vendor.Torlafen, shutdown.Object, new NullTracer());
                var retry = (AsyncCommand<object, bool>)page.RetryCommand;
                // Until this source completes, the server answers no request, so the first retry
                // is still in flight when Cancel runs.
                var held = new TaskCompletionSource<bool>();
                server.Held = held.Task;

                var first = retry.ExecuteAsync(null);
                page.CancelCommand.Execute(null);
                // A cancelled retry completes with false rather than throwing.
                Assert.False(await first);

                Assert.Equal(ActionState.Cancelled, page.RetryState);
                pages.Verify(p => p.NextPage(It.IsAny<bool>()), Times.Never);
                // Releasing Held lets the server answer again, and the second retry then finds the
                // manifest copied at the start.
                held.SetResult(true);
                Assert.True(await retry.ExecuteAsync(null));
                pages.Verify(p => p.NextPage(false), Times.Once);
                // Close stays available after a successful retry and hands off to the shutdown
                // service.
                Assert.True(page.CloseCommand.CanExecute(null));
                page.CloseCommand.Execute(null);
                shutdown.Verify(s => s.Shutdown(), Times.Once);
            }
        }
    }
}
