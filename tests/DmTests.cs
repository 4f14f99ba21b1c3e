using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.WebService;
using DM.Repository;
using DM.Tools;
using DM.ViewModel;
using Xunit;

namespace DM.Tests
{
    [Collection("server")]
    public class DmTests
    {
        public DmTests(ServerFixture fixture)
        {
            Settings.Url = fixture.Server.ServiceUrl;
        }

        [Fact]
        public async Task The_status_filter_chooses_active_or_done_documents()
        {
            await LoginHelper.Login("ivanov", "1111");
            // The filter instance is shared, so Folder and Status are put back before any assert.
            // A failing assert then cannot leave a changed filter to the next test.
            var filter = DocumentFilter.GetInstance();
            filter.Folder = "";

            filter.Status = DocumentFilter.StatusItem.Active;
            var active = await DocumentRepository.GetDocuments(filter);
            filter.Status = DocumentFilter.StatusItem.Done;
            var done = await DocumentRepository.GetDocuments(filter);
            filter.Status = DocumentFilter.StatusItem.Active;

            Assert.NotEmpty(active);
            Assert.NotEmpty(done);
            // Active rows carry STATUS "" or "*", and done rows carry "+" or "-".
            Assert.All(active, row => Assert.Contains((string)row["STATUS"], new[] { "", "*" }));
            Assert.All(done, row => Assert.Contains((string)row["STATUS"], new[] { "+", "-" }));
        }

        [Fact]
        public async Task A_folders_count_is_the_number_of_its_documents_in_the_list()
        {
            await LoginHelper.Login("ivanov", "1111");
            var filter = DocumentFilter.GetInstance();
            filter.Status = DocumentFilter.StatusItem.Active;
            var folders = await FolderRepository.GetFolders(filter);
            // A folder with a nonzero count is picked so that the count comparison below cannot
            // pass with zero on both sides.
            var folder = folders.First(f => f.Count > 0);

            filter.Folder = folder.Code;
            var viewModel = new DocumentsViewModel();
            // RefreshDocuments must run on the main thread, and OnMain waits for it to finish
            // there.
            await ServerFixture.OnMain(viewModel.RefreshDocuments);
            filter.Folder = "";

            Assert.Equal(folder.Count, viewModel.Documents.Count);
            Assert.All(viewModel.Documents, document => Assert.False(string.IsNullOrEmpty(document.Requisites)));
        }
    }
}
