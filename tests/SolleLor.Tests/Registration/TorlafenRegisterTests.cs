/*
 * Checks that registration can still be skipped when building it fails, with the file store
 * pointed at an empty temporary folder that holds no product definitions.
 */
using System.Threading.Tasks;
using Moq;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.Navigation;
using SolleLor.Application.WPF.Views.RegistrationPages;
using SolleLor.Tests.Install;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF.Command.Generic;
using Torlafen.WEB;
using Xunit;

namespace SolleLor.Tests.Registration
{
    public class TorlafenRegisterTests
    {
        [Fact]
        public async Task Registration_can_be_skipped_when_the_product_definitions_did_not_download()
        {
            using (var store = new TempFolder())
            {
                var pages = new Mock<INavigatePages>();
                var page = new TorlafenRegisterVM(Mock.Of<IPrinterInstallationInfo>(), new FileStore(Stores.Local(store.Path), new NullTracer(), FileStoreTransferMode.Local),
                    pages.Object, Mock.Of<IWindowService>(), new NullTracer());

                // With nothing in the store, building reports false instead of throwing.
                Assert.False(await ((AsyncCommand<object, bool>)page.StartBuildingCommand).ExecuteAsync(null));
                page.GoToOptionalCommand.Execute(null);
                page.SkipRegistrationCommand.Execute(null);

                Assert.Null(page.TorlafenRegistrationBuilder);
                // Skipping leaves no registration builder and moves on through the navigator
                // exactly once, passing false for resetViewModel.
                pages.Verify(p => p.NextPage(false), Times.Once);
            }
        }
    }
}
