/*
 * Displays a PDF in a modal page. The constructor adds a Done button and stores the path, title
 * and temp name. On load, the file is read into memory and given to the viewer control. A save
 * from the viewer writes its stream into the platform temp folder under the temp name.
 */
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.ViewModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.CoreStandard.Properties;

namespace Common.CoreStandard.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewerPage : PdfViewerPageXaml
    {
        private string _docPath = string.Empty;

        public PdfViewerPage(string title, string tempName, string documentPath)
        {
            InitializeComponent();

            ToolbarItem toolbarItemDone = new ToolbarItem() { Text = Properties.Resources.Done };
            if (Device.RuntimePlatform == Device.iOS)
            {
                toolbarItemDone.Priority = -1;
            }
            toolbarItemDone.Clicked += onDoneClicked;
            ToolbarItems.Add(toolbarItemDone);

            _docPath = documentPath;
            ViewModel.Title = title;
            // A null or empty temp name falls back to the title, so saves always get a file name.
            ViewModel.TempName = string.IsNullOrEmpty(tempName) ? title : tempName;
        }

        protected override async void OnLoaded()
        {
            base.OnLoaded();

            // The file is read only after the page loads, so the constructor does no file access.
            var data = await FileHelper.GetFileData(_docPath);

            Stream docStream = new MemoryStream(data);

            pdfViewerControl.LoadDocument(docStream);
        }

        private void onDoneClicked(object sender, System.EventArgs e)
        {
            // Closing uses PopModalAsync, which relies on the page having been pushed modally.
            Navigation.PopModalAsync();
        }

        private async void PdfViewerControl_OnDocumentSaveInitiated(object sender, Syncfusion.SfPdfViewer.XForms.DocumentSaveInitiatedEventArgs args)
        {
            var tempName = ViewModel.TempName;
            Stream stream = args.SaveStream;
            // The temp folder path comes from the platform's IFileSystemHelper registered with the
            // DependencyService.
            var tempPath = await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath();
            await FileHelper.Create(tempName, stream, tempPath);
        }
    }

    public class PdfViewerPageXaml : BaseContentPage<PdfViewerViewModel>
    {
    }
}
