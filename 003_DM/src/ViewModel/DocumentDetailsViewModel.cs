/*
 * Loads one document's details from the repositories, fills the bindable state from them, and then
 * carries out the user's actions on that document. GetDocumentDetails normalises the raw key/value
 * result through a JSON round trip, and FillDocumentDetailsViewModel turns it into resolutions, a
 * discussion group and attachments. Later calls depend on state set by that fill:
 * IsIndependentTask picks the Id-based or the Arso/KeyValue repository overloads, and
 * DiscussionGroup must end with its add-comment entry. Approval may first sign an attachment or a
 * generated document file, then moves the document through moveDocument. moveDocument repeats the
 * move for as long as the server asks a yes/no question. Navigation uses
 * DocumentsViewModel.DocumentsList and caches the current position in DocumentIndex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.Repository;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using DM.Helpers;
using DM.Model;
using DM.Properties;
using DM.Repository;
using EUSignStandardCommon;
using EUSignStandardCommon.Model;
using Newtonsoft.Json;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;
using Settings = Common.CoreStandard.Helpers.Settings;

namespace DM.ViewModel
{
    /// <summary>
    /// Extends DocumentViewModel and reads its members, such as Id, Arso, KeyValue, KidCopy,
    /// IsAuto, HasDate and SignType. Its fill step runs FillDocumentViewModel before reading any of
    /// them.
    /// </summary>
    public class DocumentDetailsViewModel : DocumentViewModel
    {
        private string _controlLevel;
        private string _docResponsibleText;
        private string _relArso;
        private string _relKeyValue;
        private string _relKidCopy;
        private string _relType;
        private string _relName;
        private bool _isRejectVisible;
        private bool _isApproveWithCommentVisible;
        private string _caption;
        private string _htmlDescription;

        private ObservableCollectionFast<ResolutionViewModel> _myResolutions;
        private ObservableCollectionFast<AgreementViewModel> _prevAgreements;
        private ObservableCollectionFast<AttachmentViewModel> _attachments;
        private ObservableCollectionFast<DetailsGroupViewModel> _groupedDetails;
        private DetailsGroupViewModel _discussionGroup;
        private DocumentContentViewModel _documentContent;
        private bool _isIndependentTask;
        private bool _showEntyComment;
        private GridLength _titleDateLength;
        private GridLength _titleIndentLength;
        /// <summary>
        /// Starts at true. Its setter, which also recomputes IsRejectVisible, is not run for this
        /// initial value.
        /// </summary>
        private bool _isFunctionButtonsVisible = true;
        /// <summary>
        /// The field initializer bypasses the property setter, so DocumentActionsLength and
        /// DetailActionsLength keep their default values until DetailsIsMinimized or IsFullScreen
        /// is assigned.
        /// </summary>
        private bool _detailsIsMinimized = true;
        private bool _isFullScreen;
        private GridLength _documentActionsLength;
        private GridLength _detailActionsLength;
        /// <summary>
        /// Bound flag that is raised while OpenAttachment or LoadAttachment is downloading a file.
        /// </summary>
        private bool _attachmentLoadingRunning;

        /// <summary>
        /// DocumentIndex starts at -1, meaning "not looked up yet", so the first GetDocumentIndex
        /// call searches the list. The collections are created here so the fill can call Clear and
        /// Add on them without null checks.
        /// </summary>
        public DocumentDetailsViewModel()
        {
            DocumentIndex = -1;
            MyResolutions = new ObservableCollectionFast<ResolutionViewModel>();
            PrevAgreements = new ObservableCollectionFast<AgreementViewModel>();
            Attachments = new ObservableCollectionFast<AttachmentViewModel>();
            GroupedDetails = new ObservableCollectionFast<DetailsGroupViewModel>();
        }

        /// <summary>
        /// Fills with onlyDescription false, so attachments and the related-document entry are
        /// built as well.
        /// </summary>
        public DocumentDetailsViewModel(DocumentDetails details) : this()
        {
            FillDocumentDetailsViewModel(details, false);
        }

        public string ControlLevel
        {
            get { return _controlLevel; }
            set { SetPropertyChanged(ref _controlLevel, value); }
        }

        public string DocResponsibleText
        {
            get { return _docResponsibleText; }
            set { SetPropertyChanged(ref _docResponsibleText, value); }
        }

        public string RelArso
        {
            get { return _relArso; }
            set { SetPropertyChanged(ref _relArso, value); }
        }

        public string RelKeyValue
        {
            get { return _relKeyValue; }
            set { SetPropertyChanged(ref _relKeyValue, value); }
        }

        public string RelKidCopy
        {
            get { return _relKidCopy; }
            set { SetPropertyChanged(ref _relKidCopy, value); }
        }

        public string RelType
        {
            get { return _relType; }
            set { SetPropertyChanged(ref _relType, value); }
        }

        public string RelName
        {
            get { return _relName; }
            set { SetPropertyChanged(ref _relName, value); }
        }

        /// <summary>
        /// Setting this recomputes IsRejectVisible as IsAuto &amp;&amp; value.
        /// FillDocumentDetailsViewModel later sets IsRejectVisible = IsAuto without this flag, so a
        /// reload can show Reject again after it was hidden here.
        /// </summary>
        public bool IsFunctionButtonsVisible
        {
            get { return _isFunctionButtonsVisible; }
            set
            {
                SetPropertyChanged(ref _isFunctionButtonsVisible, value);
                IsRejectVisible = IsAuto && IsFunctionButtonsVisible;
            }
        }

        public bool IsRejectVisible
        {
            get { return _isRejectVisible; }
            set { SetPropertyChanged(ref _isRejectVisible, value); }
        }

        public bool IsApproveWithCommentVisible
        {
            get { return _isApproveWithCommentVisible; }
            set { SetPropertyChanged(ref _isApproveWithCommentVisible, value); }
        }

        public string Caption
        {
            get { return _caption; }
            set { SetPropertyChanged(ref _caption, value); }
        }

        public string HtmlDescription
        {
            get { return _htmlDescription; }
            set { SetPropertyChanged(ref _htmlDescription, value); }
        }

        public ObservableCollectionFast<ResolutionViewModel> MyResolutions
        {
            get { return _myResolutions; }
            set { SetPropertyChanged(ref _myResolutions, value); }
        }

        public ObservableCollectionFast<AgreementViewModel> PrevAgreements
        {
            get { return _prevAgreements; }
            set { SetPropertyChanged(ref _prevAgreements, value); }
        }

        public ObservableCollectionFast<AttachmentViewModel> Attachments
        {
            get { return _attachments; }
            set { SetPropertyChanged(ref _attachments, value); }
        }

        public ObservableCollectionFast<DetailsGroupViewModel> GroupedDetails
        {
            get { return _groupedDetails; }
            set { SetPropertyChanged(ref _groupedDetails, value); }
        }

        public DetailsGroupViewModel DiscussionGroup
        {
            get { return _discussionGroup; }
            set { SetPropertyChanged(ref _discussionGroup, value); }
        }

        public ICommand ChangeResolutionPerformerCommand { get; set; }

        public ICommand ShowHtmlDescriptionCommand { get; set; }

        public ICommand ShowAdditionalCommand { get; set; }

        public int DocumentIndex { get; set; }

        public int ResponsibleResolutionId { get; set; }

        public DocumentContentViewModel DocumentContent
        {
            get { return _documentContent; }
            set { SetPropertyChanged(ref _documentContent, value); }
        }

        public bool IsIndependentTask
        {
            get { return _isIndependentTask; }
            set { SetPropertyChanged(ref _isIndependentTask, value); }
        }

        public bool ShowEntyComment
        {
            get { return _showEntyComment; }
            set { SetPropertyChanged(ref _showEntyComment, value); }
        }

        /// <summary>
        /// Computed on every read and never raised as a change. It is 0 on desktop idiom and 36 on
        /// every other idiom.
        /// </summary>
        public GridLength FullScrButtonLength
        {
            get { return new GridLength((Device.Idiom == TargetIdiom.Desktop) ? 0 : 36); }
        }

        public GridLength TitleDateLength
        {
            get { return _titleDateLength; }
            set { SetPropertyChanged(ref _titleDateLength, value); }
        }

        public GridLength TitleIndentLength
        {
            get { return _titleIndentLength; }
            set { SetPropertyChanged(ref _titleIndentLength, value); }
        }

        /// <summary>
        /// The two action rows swap widths. Minimized gives document actions 50 and detail actions
        /// 0; expanded gives 0 and 50. This setter does not look at IsFullScreen, so it replaces
        /// the full-screen layout if it is set while full screen.
        /// </summary>
        public bool DetailsIsMinimized
        {
            get { return _detailsIsMinimized; }
            set
            {
                SetPropertyChanged(ref _detailsIsMinimized, value);
                DocumentActionsLength = new GridLength(DetailsIsMinimized ? 50 : 0);
                DetailActionsLength = new GridLength(DetailsIsMinimized ? 0 : 50);
            }
        }

        /// <summary>
        /// Full screen forces the document-action row (50) and hides the detail-action row (0).
        /// Leaving full screen restores the widths that DetailsIsMinimized implies.
        /// </summary>
        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set
            {
                SetPropertyChanged(ref _isFullScreen, value);
                if (IsFullScreen)
                {
                    DocumentActionsLength = new GridLength(50);
                    DetailActionsLength = new GridLength(0);
                }
                else
                {
                    DocumentActionsLength = new GridLength(DetailsIsMinimized ? 50 : 0);
                    DetailActionsLength = new GridLength(DetailsIsMinimized ? 0 : 50);
                }
            }
        }

        public GridLength DocumentActionsLength
        {
            get { return _documentActionsLength; }
            private set { SetPropertyChanged(ref _documentActionsLength, value); }
        }

        public GridLength DetailActionsLength
        {
            get { return _detailActionsLength; }
            private set { SetPropertyChanged(ref _detailActionsLength, value); }
        }

        public bool AttachmentLoadingRunning
        {
            get { return _attachmentLoadingRunning; }
            set { SetPropertyChanged(ref _attachmentLoadingRunning, value); }
        }

        /// <summary>
        /// A call made while IsBusy is true returns at once; it is dropped, not queued.
        /// onlyDescription is passed to the fill, where true leaves the Attachments list untouched.
        /// </summary>
        public async Task LoadDocumentDetails(bool onlyDescription = false)
        {
            if (IsBusy) return;

            using (new Busy(this))
            {
                var details = await GetDocumentDetails();
                FillDocumentDetailsViewModel(details, onlyDescription);

                // IsNotRead is read after the fill, so the folder-refresh message uses the state
                // of the freshly loaded document.
                if (IsNotRead)
                    MessagingCenter.Send(ApplicationBase.Current, "RefreshFoldersAsyncAction");

                // fillContactsPhotos is async void and is not awaited. Photos therefore arrive
                // after this method returns, and their failures do not reach this caller.
                fillContactsPhotos();
            }
        }

        /// <summary>
        /// Looks the document up by Id when Id is positive, otherwise by the Arso/KeyValue/KidCopy
        /// triple. A null or empty answer becomes an empty DocumentDetails instead of null.
        /// </summary>
        protected async Task<DocumentDetails> GetDocumentDetails()
        {
            var documentDetails = (Id > 0)
                ? await DocumentRepository.GetDocumentDetails(Id)
                : await DocumentRepository.GetDocumentDetails(Arso, KeyValue, KidCopy);

            if (documentDetails == null || documentDetails.Count == 0)
                return new DocumentDetails();

            // Each DOC_ key that is missing is copied from its older counterpart (NAME, DESCRIPT,
            // DATEPLAN, PRIORITY), so one DocumentDetails shape serves both kinds of server
            // answer.
            if (!documentDetails.ContainsKey("DOC_CAPTION"))
                documentDetails.Add("DOC_CAPTION", documentDetails["NAME"]);
            if (!documentDetails.ContainsKey("DOC_TEXT"))
                documentDetails.Add("DOC_TEXT", documentDetails["DESCRIPT"]);
            if (!documentDetails.ContainsKey("DOC_PLANDATE"))
                documentDetails.Add("DOC_PLANDATE", documentDetails["DATEPLAN"]);
            // PRIORITY is unboxed as long and then narrowed to int. DOC_IMPORTANT is true only for
            // a positive priority, for example 2 gives true while 0 or -1 give false.
            if (!documentDetails.ContainsKey("DOC_IMPORTANT"))
                documentDetails.Add("DOC_IMPORTANT", (int)(long)documentDetails["PRIORITY"] > 0);
            // The dictionary is serialised with Microsoft-format dates and then deserialised into
            // the typed DocumentDetails, using the shared date converter to read those dates back.
            var json = JsonConvert.SerializeObject(documentDetails,
                new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat });
            return JsonConvert.DeserializeObject<DocumentDetails>(json,
                new Common.CoreStandard.Converters.JsonDateTimeConverter());
        }

        /// <summary>
        /// Skips the contacts request when there are no commenters, and skips updating when the
        /// repository returns nothing.
        /// </summary>
        private async void fillContactsPhotos()
        {
            var contactsIds = getContactsIds();
            if (contactsIds == null || contactsIds.Count == 0) return;
            var contacts = await ContactsRepository.UpdateContacts(contactsIds, false, true);
            if (contacts == null || contacts.Count == 0) return;
            setContactsPhotos(contacts);
        }

        /// <summary>
        /// Walks DiscussionGroup, which only exists after a fill. The `as` cast skips entries that
        /// are not comments, such as the trailing add-comment entry, and each user id is kept once.
        /// </summary>
        private List<string> getContactsIds()
        {
            var contactsIds = new List<string>();
            foreach (var detail in DiscussionGroup)
            {
                var comment = detail as CommentViewModel;
                if (comment != null && !contactsIds.Contains(comment.UserId))
                {
                    contactsIds.Add(comment.UserId);
                }
            }
            return contactsIds;
        }

        /// <summary>
        /// Only comments whose user is found among the returned contacts get a photo; the others
        /// keep whatever UserPhoto they had.
        /// </summary>
        private void setContactsPhotos(List<Contact> contacts)
        {
            foreach (var detail in DiscussionGroup)
            {
                var comment = detail as CommentViewModel;
                if (comment == null)
                    continue;
                var contact = findContact(contacts, comment.UserId);
                if (contact != null)
                    comment.UserPhoto = contact.PhotoName;
            }
        }

        /// <summary>
        /// Linear search returning the first contact with a matching UserId, or null if there is
        /// none.
        /// </summary>
        private Contact findContact(IEnumerable<Contact> contacts, string userId)
        {
            foreach (var contact in contacts)
            {
                if (contact.UserId == userId)
                    return contact;
            }
            return null;
        }

        /// <summary>
        /// Gathers the current resolution plus every later one with the same Declarer and Descript
        /// (current-culture, case-insensitive). All are flagged IsDublicateText except the last.
        /// Example: A(X,"Do"), B(Y,"Do"), C(x,"do") from index 0 gives [A true, C false]. A
        /// resolution with no later match gives [A false].
        /// </summary>
        private List<ResolutionViewModel> getDublicateResolutions(Resolution current, int index, List<Resolution> resolutions)
        {
            var res = new List<ResolutionViewModel> { new ResolutionViewModel(current, ChangeResolutionPerformerCommand) { IsDublicateText = true } };
            for (var j = index + 1; j < resolutions.Count; j++)
            {
                var subRes = resolutions[j];
                if (!current.Declarer.Equals(subRes.Declarer, StringComparison.CurrentCultureIgnoreCase) ||
                    !current.Descript.Equals(subRes.Descript, StringComparison.CurrentCultureIgnoreCase))
                    continue;
                var resModel = new ResolutionViewModel(subRes, ChangeResolutionPerformerCommand) { IsDublicateText = true };
                res.Add(resModel);
            }
            res[res.Count - 1].IsDublicateText = false;
            return res;
        }

        /// <summary>
        /// Runs the base fill first and reads IsAuto, HasDate and the other base members only after
        /// it.
        /// </summary>
        private void FillDocumentDetailsViewModel(DocumentDetails details, bool onlyDescription)
        {
            FillDocumentViewModel(details);

            IsRejectVisible = IsAuto;
            IsApproveWithCommentVisible = details.IsAgree && details.UseAgreeWithComment;
            DocResponsibleText = details.DocResponsibleText;
            RelArso = details.RelArso;
            RelKeyValue = details.RelKeyValue;
            RelKidCopy = details.RelKidCopy;
            RelType = details.RelType;
            RelName = details.RelName;
            Caption = details.Caption;

            // A document with neither Arso nor KeyValue counts as an independent task. From then
            // on, attachment, comment and HTML operations use the Id-based variants.
            IsIndependentTask = string.IsNullOrEmpty(details.Arso) && string.IsNullOrEmpty(details.KeyValue);

            HtmlDescription = IsIndependentTask ? details.HtmlDescript : details.DocTextHtml;

            // With a date, the title gets a 100-wide date column and a 20-wide indent; without
            // one, both collapse to 0.
            TitleDateLength = new GridLength(HasDate ? 100 : 0);
            TitleIndentLength = new GridLength(HasDate ? 20 : 0);

            // A new collection is assigned instead of clearing the old one, so bindings see a
            // whole-property change.
            GroupedDetails = new ObservableCollectionFast<DetailsGroupViewModel>();

            DocumentContent = new DocumentContentViewModel(details, ShowHtmlDescriptionCommand, ShowAdditionalCommand);

            var resGroup = new DetailsGroupViewModel { Name = IsIndependentTask ? Resources.MyTasks : Resources.TasksFromMe, ShortName = "Res" };
            // MyResolutions is cleared here, but ResponsibleResolutionId is not reset. If no
            // resolution is responsible, it keeps the value from an earlier fill.
            MyResolutions.Clear();
            if (details.MyResolutions == null)
                details.MyResolutions = new List<Resolution>();

            for (var i = 0; i < details.MyResolutions.Count; i++)
            {
                var res = details.MyResolutions[i];
                // Runs before the duplicate skip, so the last responsible resolution in server
                // order wins, even one already placed by a duplicate group.
                if (res.IsResponsible)
                    ResponsibleResolutionId = res.Id;
                // In grouped mode, getDublicateResolutions has already added later duplicates.
                // Their own turn in the loop finds them by Id and skips them, so no resolution
                // appears twice.
                if (FindResolutionById(res.Id) != null)
                    continue;
                // With tasks actions on, each resolution is its own entry marked as not a
                // duplicate. Otherwise matching resolutions are added as a block, and only the
                // last in the block is unflagged.
                if (DM.Helpers.Settings.UseTasksActions)
                    MyResolutions.Add(new ResolutionViewModel(res, ChangeResolutionPerformerCommand) { IsDublicateText = false });
                else
                    MyResolutions.AddRangeBottom(getDublicateResolutions(res, i, details.MyResolutions), false);
            }

            resGroup.Reset(MyResolutions);
            // The add-resolution entry is appended after the resolutions, so it sits at the end of
            // the group.
            resGroup.Add(new AddResolutionViewModel(this));

            // A new discussion group is built on every fill, and a null comment list is treated as
            // empty.
            DiscussionGroup = new DetailsGroupViewModel { Name = Resources.Discussion, ShortName = "Disc" };
            foreach (var comment in details.Comments ?? new List<Comment>())
            {
                DiscussionGroup.Add(new CommentViewModel(comment));
            }

            // When only the description is refreshed, the existing Attachments, including any
            // local file paths already downloaded, are kept as they are.
            if (!onlyDescription)
            {
                Attachments.Clear();
                foreach (var attachment in details.Attachments ?? new List<Attachment>())
                {
                    Attachments.Add(new AttachmentViewModel(attachment));
                }

                // A related document is shown as an extra attachment marked IsRelated. Its
                // two-line FileName is the type and name, and its FileExt is set to RelName.
                if (!string.IsNullOrEmpty(details.RelName))
                {
                    Attachments.Add(new AttachmentViewModel
                    {
                        FileName = details.RelType + "\n" + details.RelName,
                        FileExt = details.RelName,
                        IsRelated = true
                    });
                }
            }

            if (resGroup.Count > 0)
                GroupedDetails.Add(resGroup);

            // This entry must stay last in DiscussionGroup. addComment inserts new comments at
            // Count - 1 and casts LastOrDefault to AddCommentViewModel.
            DiscussionGroup.Add(new AddCommentViewModel(new Command(OnAddComment)));

            // The discussion group is always added, and comes after the resolutions group when
            // that group is added.
            GroupedDetails.Add(DiscussionGroup);
        }

        /// <summary>
        /// Linear search of the current MyResolutions, returning null when no entry has the id. The
        /// fill uses it to skip resolutions that are already present.
        /// </summary>
        public ResolutionViewModel FindResolutionById(int id)
        {
            foreach (var res in MyResolutions)
            {
                if (res.Id == id)
                    return res;
            }
            return null;
        }

        /// <summary>
        /// Uses the same case-insensitive Declarer/Descript match as getDublicateResolutions. The
        /// given resolution is included in the result when it is itself in MyResolutions.
        /// </summary>
        public IEnumerable<ResolutionViewModel> GetDublicateTextResolutions(ResolutionViewModel resolution)
        {
            var res = new List<ResolutionViewModel>();
            foreach (var res1 in MyResolutions)
            {
                if (!resolution.Declarer.Equals(res1.Declarer, StringComparison.CurrentCultureIgnoreCase) ||
                    !resolution.Descript.Equals(res1.Descript, StringComparison.CurrentCultureIgnoreCase))
                    continue;
                res.Add(res1);
            }
            return res;
        }

        /// <summary>
        /// True as soon as any resolution in MyResolutions is marked responsible.
        /// </summary>
        public bool MyResolutionsHasMain()
        {
            foreach (var res in MyResolutions)
            {
                if (res.IsResponsible)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only calls the server and converts its answer to bool. The local resolution view models
        /// and ResponsibleResolutionId are not changed here.
        /// </summary>
        public async Task<bool> SetResolutionResponsible(int id)
        {
            var result = await ResolutionRepository.SetResolutionResponsible(id);
            return Convert.ToBoolean(result);
        }

        /// <summary>
        /// Wraps openAttachment with the AttachmentLoadingRunning flag. The returned value is a
        /// local PDF path, or null when the server gives no attachment record.
        /// </summary>
        public async Task<string> OpenAttachment(AttachmentViewModel attachmentModel)
        {
            AttachmentLoadingRunning = true;
            var res = await openAttachment(attachmentModel);
            AttachmentLoadingRunning = false;
            return res;
        }

        /// <summary>
        /// A PDF path already downloaded is reused without any request. Otherwise the attachment
        /// record is fetched by Id for independent tasks, or by Arso/KeyValue, and then downloaded.
        /// </summary>
        private async Task<string> openAttachment(AttachmentViewModel attachmentModel)
        {
            if (!string.IsNullOrEmpty(attachmentModel.LocalPdfFilePath))
                return attachmentModel.LocalPdfFilePath;

            var attachmentResult = IsIndependentTask
                ? await AttachmentRepository.GetAttachmentFile(Id, attachmentModel.Ndor)
                : await AttachmentRepository.GetAttachmentFile(Arso, KeyValue, attachmentModel.Ndor);

            // An empty answer or one without ID yields null, and the attachment model is left
            // unchanged.
            if (attachmentResult == null || attachmentResult.Count == 0 ||
                !attachmentResult.ContainsKey("ID"))
                return null;

            attachmentModel.Id = (long)attachmentResult["ID"];
            // A missing PDF key means no converted PDF is available on the server.
            attachmentModel.HasPdf = attachmentResult.ContainsKey("PDF") && (bool)attachmentResult["PDF"];
            attachmentModel.TempName = (string)attachmentResult["FILENAME"];

            return await loadAttachmentPdf(attachmentModel);
        }

        /// <summary>
        /// A native PDF is downloaded once and serves as both the original and the PDF path. When
        /// HasPdf is set, the converted copy, e.g. "a1.docx" becoming "a1.pdf", is downloaded and
        /// replaces the PDF path. If neither applies, LocalPdfFilePath is returned as
        /// openAttachment left it, which is null or empty.
        /// </summary>
        private async Task<string> loadAttachmentPdf(AttachmentViewModel attachmentModel)
        {
            var folder = await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath();

            if (attachmentModel.FileExt.Equals("pdf", StringComparison.OrdinalIgnoreCase))
            {
                var pdfPath = await FileDownloader.DownloadFile(folder, attachmentModel.TempName, Common.CoreStandard.Helpers.Extensions.GetFileUrl(attachmentModel.TempName));
                attachmentModel.LocalPdfFilePath = attachmentModel.LocalFilePath = pdfPath;
            }
            if (attachmentModel.HasPdf)
            {
                var pdfName = Path.ChangeExtension(attachmentModel.TempName, @"pdf");
                var pdfPath = await FileDownloader.DownloadFile(folder, pdfName, Common.CoreStandard.Helpers.Extensions.GetFileUrl(pdfName));
                attachmentModel.LocalPdfFilePath = pdfPath;
            }
            return attachmentModel.LocalPdfFilePath;
        }

        /// <summary>
        /// Always downloads the original file by TempName into the temp folder, with no cache
        /// check, and records its path in LocalFilePath. The signing code relies on it for the
        /// bytes to sign.
        /// </summary>
        public async Task<string> LoadAttachment(AttachmentViewModel attachmentModel)
        {
            LogHelper.WriteToLog(@"LoadAttachment", @"Start");
            AttachmentLoadingRunning = true;
            var folder = await DependencyService.Get<IFileSystemHelper>().GetTempFolderPath();
            LogHelper.WriteToLog(@"LoadAttachment Original", @"Start");
            var originalPath = await FileDownloader.DownloadFile(folder, attachmentModel.TempName, Common.CoreStandard.Helpers.Extensions.GetFileUrl(attachmentModel.TempName));
            LogHelper.WriteToLog(@"LoadAttachment Original", @"End");
            attachmentModel.LocalFilePath = originalPath;
            AttachmentLoadingRunning = false;
            LogHelper.WriteToLog(@"LoadAttachment", @"End");
            return originalPath;
        }

        /// <summary>
        /// Uploads the bytes first and then registers the server-side name under the picked file's
        /// display name. Attachments is not updated here, so a reload is needed to show the new
        /// entry.
        /// </summary>
        public async Task<bool> AddAttachment(FileData fileData)
        {
            var fileName = await FileUploaderPCL.UploadFile(fileData.FileName, fileData.DataArray);
            var fileResult = IsIndependentTask
                ? await AttachmentRepository.AddAttachment(Id, fileData.FileName, fileName)
                : await AttachmentRepository.AddAttachment(Arso, KeyValue, fileData.FileName, fileName);
            return Convert.ToBoolean(fileResult);
        }

        /// <summary>
        /// Removes by the attachment's Ndor within this document, choosing the Id-based or the
        /// Arso/KeyValue overload as the other attachment calls do.
        /// </summary>
        public async Task<bool> RemoveAttachment(AttachmentViewModel attachmentModel)
        {
            var fileResult = IsIndependentTask
                ? await AttachmentRepository.RemoveAttachment(Id, attachmentModel.Ndor)
                : await AttachmentRepository.RemoveAttachment(Arso, KeyValue, attachmentModel.Ndor);
            return Convert.ToBoolean(fileResult);
        }

        /// <summary>
        /// Removes by attachment Id alone, without document keys. signDocument uses this to drop
        /// the generated document file when signing or finishing fails.
        /// </summary>
        public async Task<bool> RemoveAttachment(long attachmentId)
        {
            LogHelper.WriteToLog(@"RemoveAttachment", @"Start");
            var fileResult = await AttachmentRepository.RemoveAttachment(attachmentId);
            LogHelper.WriteToLog(@"RemoveAttachment", @"Success - " + fileResult);
            LogHelper.WriteToLog(@"RemoveAttachment", @"End");
            return Convert.ToBoolean(fileResult);
        }

        /// <summary>
        /// Moves Id to the neighbouring document in the shared list and keeps DocumentIndex on the
        /// new position. Example: with 3 documents at index 2, next returns false and prev sets
        /// index 1 and that document's Id. Details are not reloaded here.
        /// </summary>
        public bool ChangeDocument(bool needPrev)
        {
            DocumentIndex = GetDocumentIndex(Id);
            if (DocumentIndex < 0)
                return false;

            if (needPrev)
            {
                if (DocumentIndex == 0)
                    return false;
                DocumentIndex--;
            }
            else
            {
                if (DocumentIndex == DocumentsViewModel.DocumentsList.Count - 1)
                    return false;
                DocumentIndex++;
            }
            Id = DocumentsViewModel.DocumentsList[DocumentIndex].Id;
            return true;
        }

        /// <summary>
        /// A cached DocumentIndex of 0 or more is returned as is. The id is only searched for when
        /// the cache is -1, as after construction or RemoveDocumentAtIndex. A null list gives -1.
        /// </summary>
        public int GetDocumentIndex(int id)
        {
            if (DocumentsViewModel.DocumentsList == null)
                return -1;
            if (DocumentIndex >= 0)
                return DocumentIndex;
            for (int i = 0; i < DocumentsViewModel.DocumentsList.Count; i++)
            {
                if (DocumentsViewModel.DocumentsList[i].Id == id)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Resets the cached index to -1 so the next lookup searches the shortened list by Id.
        /// </summary>
        public void RemoveDocumentAtIndex(int index)
        {
            if (DocumentsViewModel.DocumentsList == null || index < 0)
                return;
            DocumentsViewModel.DocumentsList.RemoveAt(index);
            DocumentIndex = -1;
        }

        /// <summary>
        /// Runs as the add-comment entry's command. Empty text only shows a toast; otherwise a
        /// loading dialog wraps the request.
        /// </summary>
        public async void OnAddComment(object textObj)
        {
            var comment = (string)textObj;
            if (string.IsNullOrEmpty(comment))
            {
                UserDialogs.Instance.Toast(Resources.EnterMessageText);
                return;
            }

            UserDialogs.Instance.ShowLoading(Resources.CommentAdding);
            bool result;
            try
            {
                result = await addComment(comment);
            }
            catch (FormatException)
            {
                result = false;
            }
            UserDialogs.Instance.HideLoading();

            if (!result)
                UserDialogs.Instance.Toast(Resources.CantAddComment);
        }

        /// <summary>
        /// An empty server answer counts as success, as does text that converts to true. For
        /// example "True" succeeds and "False" fails.
        /// </summary>
        private async Task<bool> addComment(string text)
        {
            var commentResult = IsIndependentTask
                ? await CommentRepository.AddComment(Id, text)
                : await CommentRepository.AddComment(Arso, KeyValue, KidCopy, text);

            var isSuccess = string.IsNullOrEmpty(commentResult) || Convert.ToBoolean(commentResult);
            if (isSuccess)
            {
                // The comment is shown locally with the current user's name and id and local time,
                // inserted just before the trailing add-comment entry so that entry stays last. No
                // photo lookup is done for it.
                DiscussionGroup.Insert(DiscussionGroup.Count - 1, new CommentViewModel(new Comment()
                {
                    UserName = Settings.UserName,
                    UserId = Settings.UserId,
                    Date = DateTime.Now,
                    Message = text,
                    IsAgree = ""
                }));

                ShowEntyComment = false;

                // Relies on the fill's rule that the last entry is the AddCommentViewModel; the
                // entry's text is cleared for the next comment.
                var tmpEntryAppend = (AddCommentViewModel)DiscussionGroup.LastOrDefault();
                tmpEntryAppend.IsInited = true;
                tmpEntryAppend.Comment = string.Empty;

                MessagingCenter.Send(ApplicationBase.Current, "UnfocusCommentAction");
            }

            return isSuccess;
        }

        /// <summary>
        /// First asks the server to prepare the attachment. A null answer skips straight to signing
        /// the local file. Otherwise the answer refreshes Id, TempName, FileExt and HasPdf, and the
        /// original is downloaded again.
        /// </summary>
        public async Task<SignatureResult> SignAttachment(AttachmentViewModel attachment, IProgressDialog loading)
        {
            LogHelper.WriteToLog(@"SignAttachment", @"Start");
            var signAttachmentResult = await SignatureRepository.BeforeSignAttachment(attachment.Id);
            if (signAttachmentResult != null)
            {
                LogHelper.WriteToLog(@"SignAttachment", @"BeforeSignAttachment Result != NULL");
                var tempName = signAttachmentResult.ContainsKey("FILENAME") ? (string)signAttachmentResult["FILENAME"] : null;

                // Fails when ID is missing, or when FILENAME is missing or empty while NEEDSIGN is
                // present and false. For example {ID, NEEDSIGN=false} with no FILENAME gives
                // CantSignAttachment.
                if ((string.IsNullOrEmpty(tempName) && signAttachmentResult.ContainsKey("NEEDSIGN") && !(bool)signAttachmentResult["NEEDSIGN"]) || !signAttachmentResult.ContainsKey("ID"))
                {
                    LogHelper.WriteToLog(@"SignAttachment", @"Error", Resources.CantSignAttachment);
                    return new SignatureResult(Resources.CantSignAttachment);
                }

                attachment.TempName = tempName;
                attachment.Id = (long)signAttachmentResult["ID"];
                attachment.FileExt = (string)signAttachmentResult["FILETYPE"];
                if (signAttachmentResult.ContainsKey("PDF"))
                    attachment.HasPdf = (bool)signAttachmentResult["PDF"];

                await LoadAttachment(attachment);
            }
            // Covers the case with no prepare answer: a file that was never downloaded is fetched
            // before its bytes are read.
            if (string.IsNullOrEmpty(attachment.LocalFilePath))
                await LoadAttachment(attachment);

            LogHelper.WriteToLog(@"SignAttachment FileHelper.GetFileData", @"Start");
            var buffer = await FileHelper.GetFileData(attachment.LocalFilePath);
            LogHelper.WriteToLog(@"SignAttachment FileHelper.GetFileData", @"End");
            // Signs the raw file bytes with the stored user and server ids. A failed signature is
            // returned unchanged, and nothing is uploaded.
            var sign = await SignatureManager.Sign(buffer, loading, Common.CoreStandard.Helpers.Settings.StorageUserId, Common.CoreStandard.Helpers.Settings.ServerId);
            if (!sign.Success)
            {
                LogHelper.WriteToLog("SignAttachment Sign", "FAIL");
                return sign;
            }

            var isSuccess = await SignatureRepository.SignAttachment(attachment.Id, sign.Signature, sign.Info);
            var isSignAttachment = Convert.ToBoolean(isSuccess);
            LogHelper.WriteToLog(@"SignAttachment Result", isSuccess);
            // A signature that was made but not accepted by the server is turned into a failure
            // carrying UploadSignatureError.
            if (!isSignAttachment)
            {
                sign.Success = false;
                sign.Error = Resources.UploadSignatureError;
            }
            LogHelper.WriteToLog(@"SignAttachment", @"End");
            return sign;
        }

        /// <summary>
        /// Returns an empty string on success and an error text otherwise. The server first creates
        /// a document file (ID, FILETYPE, FILENAME), which is downloaded and signed through
        /// SignAttachment. The file is then confirmed with the server's task result and the
        /// signature.
        /// </summary>
        private async Task<string> signDocument(IProgressDialog loading)
        {
            LogHelper.WriteToLog(@"SignDocument", @"Start");
            var signResult = await SignatureRepository.SignDocumentResolution(Id);
            if (signResult == null)
            {
                LogHelper.WriteToLog(@"SignDocument", @"Result=NULL " + Resources.ErrorWhileSigningDocument);
                return Resources.ErrorWhileSigningDocument;
            }
            // A server-supplied ERRORMESSAGE is returned to the caller as the error text.
            if (signResult.ContainsKey("ERRORMESSAGE"))
            {
                LogHelper.WriteToLog(@"SignDocument", string.Format("Result=NULL {0}", signResult["ERRORMESSAGE"]));
                return (string)signResult["ERRORMESSAGE"];
            }
            if (!signResult.ContainsKey("ID") || !signResult.ContainsKey("FILETYPE") || !signResult.ContainsKey("FILENAME"))
            {
                LogHelper.WriteToLog(@"SignDocument", @"Result=NULL " + Resources.ErrorWhileSigningDocument);
                return Resources.ErrorWhileSigningDocument;
            }
            var docAttachment = new AttachmentViewModel
            {
                Id = (long)signResult["ID"],
                FileExt = (string)signResult["FILETYPE"],
                TempName = (string)signResult["FILENAME"],
            };
            // This task result is kept and handed back unchanged to AfterSignDocumentResolution
            // once the signature exists.
            var docSignResult = signResult["SignDocumentTasksResult"];
            docAttachment.LocalPdfFilePath = docAttachment.LocalFilePath = await LoadAttachment(docAttachment);
            var signObj = await SignAttachment(docAttachment, loading);
            if (!signObj.Success)
            {
                LogHelper.WriteToLog(@"SignDocument SignAttachment", @"FAIL");
                // The generated file is removed by id so a failed signing leaves no extra
                // attachment behind; the same happens below when confirmation fails.
                await RemoveAttachment(docAttachment.Id);
                return string.IsNullOrEmpty(signObj.Error) ? Resources.ErrorWhileSigningDocument : signObj.Error;
            }
            var isSuccess = await SignatureRepository.AfterSignDocumentResolution(docSignResult, signObj.Signature);
            LogHelper.WriteToLog(@"SignDocument AfterSignDocumentResolution", @"Success - " + isSuccess);
            if (!Convert.ToBoolean(isSuccess))
            {
                await RemoveAttachment(docAttachment.Id);
                return Resources.ErrorWhileSigningDocument;
            }
            LogHelper.WriteToLog(@"SignDocument", @"End");
            return string.Empty;
        }

        /// <summary>
        /// Rejection is a move with direction 0, carrying the reason as the comment and no signing.
        /// </summary>
        public async Task<DocumentMoveResult> RejectDocument(string reason)
        {
            return await moveDocument(0, reason);
        }

        public async Task<DocumentMoveResult> ApproveDocument(IProgressDialog loading, string comment = "")
        {
            LogHelper.WriteToLog("ApproveDocument", "Start");
            // Non-auto documents are completed directly with the "+" marker, without signing.
            // HideDoc follows success, so a completed document is hidden.
            if (!IsAuto)
            {
                var approveResult = await DocumentRepository.SetDocumentComplete(Id, "+", comment);
                LogHelper.WriteToLog("SetDocumentComplete", "Success - " + approveResult);
                var isSuccess = Convert.ToBoolean(approveResult);
                return new DocumentMoveResult{ Success = isSuccess, HideDoc = isSuccess, Log = isSuccess ? string.Empty : Resources.UnableToPerformAction};
            }

            // SignType is compared upper-cased, so "dlpsigndoc" also matches. An empty type, or
            // any value not listed here, goes straight to the move without signing.
            switch (SignType.ToUpper())
            {
                case "":
                    break;
                case "DLPSIGNDOC":
                    // Only the first attachment is signed, and a document with no attachments is
                    // approved without a signature.
                    if (Attachments.Count != 0)
                    {
                        var attachment = Attachments[0];
                        var signResult = await SignAttachment(attachment, loading);
                        if (!signResult.Success)
                        {
                            return new DocumentMoveResult { Success = false, HideDoc = false, Log = signResult.Error };
                        }
                    }
                    break;
                case "DLPSIGNRES":
                    var signError = await signDocument(loading);
                    if (!string.IsNullOrEmpty(signError))
                    {
                        return new DocumentMoveResult {Success = false, HideDoc = false, Log = signError};
                    }
                    break;
            }

            // Approval is a move with direction 1, made only after any required signature
            // succeeded.
            var res = await moveDocument(1, comment, null);
            LogHelper.WriteToLog("ApproveDocument", "End");
            return res;
        }

        /// <summary>
        /// When the move fails with a YESNO dialog request, the user is asked under the document
        /// Name. The answer is stored in DialogParams.Result and the move is sent again with those
        /// parameters, repeating while the server keeps asking. Other dialog types are returned as
        /// the result.
        /// </summary>
        private async Task<DocumentMoveResult> moveDocument(int direction, string comment, DocumentDialogParams dialogParams = null)
        {
            LogHelper.WriteToLog("MoveDocument", "Start", string.Format("Direction = {0}", direction));
            var docResult = await DocumentRepository.MoveDocument(Arso, KeyValue, KidCopy, direction, comment, false, dialogParams, Id);
            if (!docResult.Success && docResult.DialogParams != null)
            {
                LogHelper.WriteToLog("MoveDocument", "Success = FALSE && DialogParams != NULL");
                if (docResult.DialogParams.DialogType.ToUpper() == @"YESNO")
                {
                    LogHelper.WriteToLog("MoveDocument", "DialogType == YESNO", "Start");
                    var dp = docResult.DialogParams;
                    var result = await UserDialogs.Instance.ConfirmAsync(docResult.DialogParams.Message, Name, Resources.Yes, Resources.No);
                    dp.Result = result;
                    LogHelper.WriteToLog("MoveDocument", "DialogType == YESNO", "End");
                    return await moveDocument(direction, comment, docResult.DialogParams);
                }
            }
            LogHelper.WriteToLog("MoveDocument", "End");
            return docResult;
        }
    }
}
