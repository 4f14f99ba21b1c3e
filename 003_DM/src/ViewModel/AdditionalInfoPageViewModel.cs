/*
 * Backs a page that shows a caption, an optional date and an attachment identified by Arso,
 * KeyValue and KidCopy. Setting HasDate also resizes the date and indent columns, so the header
 * collapses when there is no date. LoadAttachment asks AttachmentRepository for a file name and
 * downloads that file into the temp folder supplied by the IFileSystemHelper service. It then
 * exposes the local path, and AttachmentLoadingRunning is raised while this runs.
 */
using System.Threading.Tasks;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.ViewModel;
using DM.Repository;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class AdditionalInfoPageViewModel : BaseViewModel
    {
        private GridLength _titleDateLength;
        public GridLength TitleDateLength
        {
            get => _titleDateLength;
            set => SetPropertyChanged(ref _titleDateLength, value);
        }

        private GridLength _titleIndentLength;
        public GridLength TitleIndentLength
        {
            get => _titleIndentLength;
            set => SetPropertyChanged(ref _titleIndentLength, value);
        }

        private string _date;
        public string Date
        {
            get => _date;
            set => SetPropertyChanged(ref _date, value);
        }

        private bool _hasDate;
        public bool HasDate
        {
            get => _hasDate;
            set 
            {
                SetPropertyChanged(ref _hasDate, value); 

                // Widths are absolute units: 100 for the date and 20 for the indent when there is
                // a date, and 0 for both when there is not.
                TitleDateLength = new GridLength(value ? 100 : 0);
                TitleIndentLength = new GridLength(value ? 20 : 0);
            }
        }

        private string _caption;
        public string Caption
        {
            get => _caption;
            set => SetPropertyChanged(ref _caption, value);
        }

        private string _arso;
        public string Arso
        {
            get => _arso;
            set => SetPropertyChanged(ref _arso, value);
        }

        private string _keyValue;
        public string KeyValue
        {
            get => _keyValue;
            set => SetPropertyChanged(ref _keyValue, value);
        }

        private string _kidCopy;
        public string KidCopy
        {
            get => _kidCopy;
            set => SetPropertyChanged(ref _kidCopy, value);
        }

        /// <summary>
        /// Empty rather than null until a download succeeds.
        /// </summary>
        private string _localFilePath = string.Empty;
        public string LocalFilePath
        {
            get => _localFilePath;
            set => SetPropertyChanged(ref _localFilePath, value);
        }
        
        private bool _attachmentLoadingRunning;
        public bool AttachmentLoadingRunning
        {
            get => _attachmentLoadingRunning;
            set => SetPropertyChanged(ref _attachmentLoadingRunning, value);
        }
        
        public async Task LoadAttachment()
        {
            AttachmentLoadingRunning = true;
            var fileName = await AttachmentRepository.GetAdditionalInfoFile(Arso, KeyValue, KidCopy);
            // An empty or null file name means there is nothing to download, and LocalFilePath
            // keeps its earlier value.
            if (!string.IsNullOrEmpty(fileName))
            {
                LocalFilePath =await FileDownloader.DownloadFile(await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath(), fileName, fileName.GetFileUrl());
            }
            
            AttachmentLoadingRunning = false;
        }
    }
}
