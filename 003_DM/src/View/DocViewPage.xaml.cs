/*
 * Shows one document from its view model: its details, an attachments list and the selected
 * attachment in a PDF view, with actions to add, save, delete or sign an attachment and to list
 * its signatures. OnSizeAllocated builds the grid in code: side-by-side columns in landscape or on
 * phones, and stacked rows in portrait. The row or column definitions it keeps in fields are later
 * resized by the details toggle and by full screen, so both do nothing until the first layout.
 * Details load once in OnLoaded and again on two MessagingCenter messages that are subscribed only
 * while the page is visible. Every attachment action works on _currentAttachment, which
 * openAttachment sets.
 */
using Acr.UserDialogs;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using DM.Model;
using DM.Properties;
using EUSignStandardCommon;
using FFImageLoading.Forms;
using MR.Gestures;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.NetStandardStorage.Implementations;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.CoreStandard.Controls;
using Plugin.Permissions.Abstractions;

namespace DM.View
{
    public partial class DocViewPage : DocViewPageXaml
    {
        #region privates

        private const int _toolbarHeight = 50;
        /// <summary>
        /// Thickness in pixels of the toggle strips between panes, subtracted when the details or
        /// document length is computed.
        /// </summary>
        private const int _toggleLineLength = 20;
        /// <summary>
        /// Width of the attachments list column when shown; in portrait it is also subtracted from
        /// the document row height.
        /// </summary>
        private const int _attachmentsLength = 100;

        private const int _fbHorizontalMargin = 25;
        private const int _fbVerticalMargin = 45;
        private const int _fbHorizontalMargin_Phone = 10;
        private const int _fbVerticalMargin_Phone = 35;

        /// <summary>
        /// Ids of the entries offered in the actions popup; actionChose switches on these values.
        /// </summary>
        private const int saveAttachmentAction = 1;
        private const int addAttachmentAction = 2;
        private const int deleteAttachmentAction = 3;
        private const int attachmentSignaturesAction = 4;
        private const int signAttachmentAction = 5;

        /// <summary>
        /// Last allocated page size. It lets OnSizeAllocated skip an unchanged size, and the
        /// toggles reuse it to compute absolute lengths.
        /// </summary>
        private double _width, _height;
        /// <summary>
        /// Details pane length while minimized; OnSizeAllocated sets it to 0 on phones.
        /// </summary>
        private int _minDetailsLength = 350;
        /// <summary>
        /// Attachment currently shown and highlighted; the save, delete, sign and signatures
        /// actions act on it.
        /// </summary>
        private ViewModel.AttachmentViewModel _currentAttachment;
        private int _attachmentIndex;

        /// <summary>
        /// Hold ColumnDefinitions in the column layout or RowDefinitions in the row layout, so one
        /// field serves both. Whether _detailsViewLength is a ColumnDefinition tells later methods
        /// which layout is active. All three stay null until the first OnSizeAllocated.
        /// </summary>
        private BindableObject _documentViewLength;
        private BindableObject _detailsViewLength;
        private BindableObject _detailsToggleLength;
        private bool _autoToggle;
        private DateTime _startPageDate;

        #endregion privates

        #region properties

        public bool IsAgreement { get; set; }

        /// <summary>
        /// Whether the attachments list column is shown. setAttachmentsVisibility keeps it up to
        /// date, and setFullScreen restores it after hiding the list.
        /// </summary>
        private bool _previewsIsVisible = true;

        #endregion properties

        #region cosnstructors

        /// <summary>
        /// Shared constructor. The public constructors set the document identifiers only after it
        /// returns, so nothing is loaded here; loading waits for OnLoaded.
        /// </summary>
        private DocViewPage()
        {
            InitializeComponent();
            _startPageDate = DateTime.Now;

            initView();

            ViewModel.ShowHtmlDescriptionCommand = new Command(showHtmlDescription);
            ViewModel.ShowAdditionalCommand = new Command(showAdditionalInfo);
        }

        public DocViewPage(int taskId) : this()
        {
            // Selects the document by task id.
            ViewModel.Id = taskId;
        }

        public DocViewPage(string arso, string keyValue, string kidCopy) : this()
        {
            // Selects the document by three keys; openAttachment fills the same fields from the
            // Rel* values to switch to a related document.
            ViewModel.Arso = arso;
            ViewModel.KeyValue = keyValue;
            ViewModel.KidCopy = kidCopy;
        }

        #endregion

        #region events

        /// <summary>
        /// Details start minimized. On phones the attachments column starts hidden. The toggle
        /// strips get tap recognizers in code.
        /// </summary>
        private void initView()
        {
            ViewModel.DetailsIsMinimized = true;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                setAttachmentsVisibility(false);
                ViewModel.DetailsIsMinimized = true;
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += onToggleAttachmentsListClicked;
            toggleAttachments.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += onToggleDetailsClicked;
            toggleDetails.GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The bool payload is passed as onlyDescription, so a description-only update leaves
            // the open attachment in place.
            MessagingCenter.Subscribe<ApplicationBase, bool>(this, "DocumentDetailsUpdatedAction", (sender, onlyDescription) =>
            {
                loadDetails(onlyDescription);
            });

            // After the responsible is changed, only the description is reloaded, so the viewer
            // keeps its attachment.
            MessagingCenter.Subscribe<ApplicationBase, int>(this, "ChangeResponsibleAction", async (sender, resolutionId) =>
            {
                await changeResolution(resolutionId);
                loadDetails(true);
            });
        }
        protected override void OnLoaded()
        {
            base.OnLoaded();

            // First full load. firstTime lets loadDetails hide the attachments list for small
            // documents.
            loadDetails(false, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing here means a page that is no longer visible does not reload on these
            // messages.
            MessagingCenter.Unsubscribe<ApplicationBase, bool>(this, "DocumentDetailsUpdatedAction");
            MessagingCenter.Unsubscribe<ApplicationBase, int>(this, "ChangeResponsibleAction");
        }

        #endregion events

        #region private methods

        /// <summary>
        /// Shows a loading dialog while the view model loads, rebuilds the phone title, then
        /// adjusts the panes. Unless only the description was reloaded, it ends by opening the
        /// first attachment.
        /// </summary>
        private async void loadDetails(bool onlyDecription = false, bool firstTime = false)
        {
            UserDialogs.Instance.ShowLoading(DM.Properties.Resources.DocumentLoading);

            await ViewModel.LoadDocumentDetails(onlyDecription);

            UserDialogs.Instance.HideLoading();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                initTitlePhone();
            }

            // Only on the first load: a document with 0 or 1 attachments hides the list, since
            // there is nothing to choose between.
            if (firstTime && ViewModel.Attachments.Count < 2)
            {
                setAttachmentsVisibility(false);
            }

            // With no attachment, or only a related one, the PDF view has nothing to show, so
            // minimized details are expanded.
            if (ViewModel.Attachments.Count == 0 || (ViewModel.Attachments.Count == 1 && ViewModel.Attachments[0].IsRelated))
            {
                if (ViewModel.DetailsIsMinimized)
                {
                    doToggleDetails();
                }
            }

            if (!onlyDecription)
            {
                // Clearing the selection first stops openAttachment from resetting the highlight
                // of the attachment picked before the reload.
                _currentAttachment = null;
                selectAttachment();
            }
        }

        /// <summary>
        /// Phone title: one star column, the name in row 0 and the date in a second auto row only
        /// when HasDate. Both children are removed first so repeated loads do not add them twice.
        /// </summary>
        private void initTitlePhone()
        {
            titleGrid.RowDefinitions.Clear();
            titleGrid.ColumnDefinitions.Clear();

            titleGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            titleGrid.Children.Remove(nameTitle);
            titleGrid.Children.Remove(dateTitleGrid);

            titleGrid.Children.Add(nameTitle, 0, 0);
            if (ViewModel.HasDate)
            {
                titleGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                titleGrid.Children.Add(dateTitleGrid, 0, 1);
            }
        }

        /// <summary>
        /// Rebuilds the document grid whenever the page size changes; the toggles and full screen
        /// later resize the definitions stored here.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Set before the same-size check, so phones always use 0 even when the layout is
                // skipped.
                _minDetailsLength = 0;
            }

            // An unchanged size keeps the existing definitions and so the current toggle and
            // full-screen state.
            if (width == _width && height == _height)
            {
                return;
            }

            _width = width;
            _height = height;

            // Columns: document star, toggle 20, details. For example, at width 1000 minimized
            // details take 350 and the document 630; expanded, details take 980 and the document
            // 0.
            if (width > height || Device.Idiom == TargetIdiom.Phone)
            {
                documentGrid.RowDefinitions.Clear();
                documentGrid.ColumnDefinitions.Clear();

                documentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                _documentViewLength = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                documentGrid.ColumnDefinitions.Add((ColumnDefinition)_documentViewLength);

                _detailsToggleLength = new ColumnDefinition { Width = new GridLength(_toggleLineLength, GridUnitType.Absolute) };
                documentGrid.ColumnDefinitions.Add((ColumnDefinition)_detailsToggleLength);
                _detailsViewLength = new ColumnDefinition { Width = new GridLength(ViewModel.DetailsIsMinimized ? _minDetailsLength : (int)width - _toggleLineLength, GridUnitType.Absolute) };
                documentGrid.ColumnDefinitions.Add((ColumnDefinition)_detailsViewLength);

                documentGrid.Children.Remove(toggleDetails);
                documentGrid.Children.Remove(detailsView);

                documentGrid.Children.Add(toggleDetails, 1, 0);
                documentGrid.Children.Add(detailsView, 2, 0);

                setToggleDetailsImage(true);
            }
            else
            {
                // Rows: document, toggle 20, details star. For example, at height 1200 minimized
                // gives a document row of 1200-20-350-100=730 and details 450; expanded gives a
                // document row of 0.
                documentGrid.RowDefinitions.Clear();
                documentGrid.ColumnDefinitions.Clear();

                documentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                _documentViewLength = new RowDefinition { Height = new GridLength(ViewModel.DetailsIsMinimized ? (int)height - _toggleLineLength - _minDetailsLength - _attachmentsLength : 0, GridUnitType.Absolute) };
                documentGrid.RowDefinitions.Add((RowDefinition)_documentViewLength);

                _detailsToggleLength = new RowDefinition { Height = new GridLength(_toggleLineLength, GridUnitType.Absolute) };
                documentGrid.RowDefinitions.Add((RowDefinition)_detailsToggleLength);
                _detailsViewLength = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                documentGrid.RowDefinitions.Add((RowDefinition)_detailsViewLength);

                documentGrid.Children.Remove(toggleDetails);
                documentGrid.Children.Remove(detailsView);

                documentGrid.Children.Add(toggleDetails, 0, 1);
                documentGrid.Children.Add(detailsView, 0, 2);

                setToggleDetailsImage(false);
            }

            // The new definitions were created at normal sizes, so an active full screen is
            // applied again.
            if (ViewModel.IsFullScreen)
            {
                setFullScreen(ViewModel.IsFullScreen);
            }
        }

        /// <summary>
        /// Offers actions only when an attachment is selected: save first, then sign, signatures if
        /// IsSign and delete if IsMy. With no selection the list is empty and no popup opens.
        /// </summary>
        private async void tapExActionsTapped(object sender, EventArgs e)
        {
            var actions = new List<ListItem>();
            if (_currentAttachment != null)
            {
                actions.Insert(0, new ListItem
                {
                    Id = saveAttachmentAction,
                    Name = DM.Properties.Resources.Save + " " + _currentAttachment.FileName
                });
                actions.Add(new ListItem
                {
                    Id = signAttachmentAction,
                    Name = DM.Properties.Resources.SignAttachment
                });
                if (_currentAttachment.IsSign)
                {
                    actions.Add(new ListItem
                    {
                        Id = attachmentSignaturesAction,
                        Name = DM.Properties.Resources.AttachmentSignatures
                    });
                }
                if (_currentAttachment.IsMy)
                {
                    actions.Add(new ListItem
                    {
                        Id = deleteAttachmentAction,
                        Name = DM.Properties.Resources.DeleteAttachment
                    });
                }
            }

            if (actions.Count == 0)
            {
                return;
            }

            await Navigation.PushPopupAsync(new ListPage(actions, new Command(actionChose), false));
        }

        /// <summary>
        /// Dispatches on the chosen item's Id; a null choice or an unknown id does nothing.
        /// </summary>
        private void actionChose(object item)
        {
            if (item == null)
            {
                return;
            }

            var action = item as ListItem;
            switch ((int)action.Id)
            {
                case saveAttachmentAction:
                    saveAttachment();
                    break;
                case addAttachmentAction:
                    addAttachment();
                    break;
                case deleteAttachmentAction:
                    deleteAttachment();
                    break;
                case attachmentSignaturesAction:
                    openAttachmentSignatures();
                    break;
                case signAttachmentAction:
                    signAttachment();
                    break;
            }
        }

        /// <summary>
        /// Needs storage permission. A cancelled pick (null data or empty file name) stops
        /// silently.
        /// </summary>
        private async void addAttachment()
        {
            if (!await PermissionsHelper.CheckAndSetPermission(Permission.Storage))
            {
                return;
            }

            FileData fileData = await CrossFilePicker.Current.PickFile();
            if (string.IsNullOrEmpty(fileData?.FileName))
            {
                return;
            }

            UserDialogs.Instance.ShowLoading(DM.Properties.Resources.AttachmentAdding);

            bool success = await ViewModel.AddAttachment(fileData);

            UserDialogs.Instance.HideLoading();

            // After a successful upload, the details are reloaded and the newest attachment is
            // selected.
            if (success)
            {
                UserDialogs.Instance.ShowLoading(DM.Properties.Resources.DocumentLoading);

                await ViewModel.LoadDocumentDetails();

                UserDialogs.Instance.HideLoading();

                // A related entry is treated as the last item, so the new attachment is the one
                // before it. For example, 3 items with the last related selects index 1.
                var newAttachmentIndex = ViewModel.Attachments.Count - 1;
                if (ViewModel.Attachments[newAttachmentIndex].IsRelated)
                {
                    newAttachmentIndex -= 1;
                }
                selectAttachment(newAttachmentIndex);
            }
            else
            {
                UserDialogs.Instance.Toast(DM.Properties.Resources.CantAddAttachment);
            }
        }

        /// <summary>
        /// Downloads the attachment first when it has no local path, reads the whole file into
        /// memory and hands the bytes to the picker's save dialog.
        /// </summary>
        private async void saveAttachment()
        {
            if (!await PermissionsHelper.CheckAndSetPermission(Permission.Storage))
            {
                return;
            }

            if (string.IsNullOrEmpty(_currentAttachment.LocalFilePath))
            {
                await ViewModel.LoadAttachment(_currentAttachment);
            }

            byte[] fileBytes;
            using (var stream = new FileSystem().GetFileFromPath(_currentAttachment.LocalFilePath).Open(System.IO.FileAccess.Read))
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    stream.CopyTo(ms);
                    fileBytes = ms.ToArray();
                }
            }

            var saveFile = new FileData
            {
                DataArray = fileBytes,
                FileName = _currentAttachment.FileName
            };
            await CrossFilePicker.Current.SaveFile(saveFile);

            // Folder name for the toast only, chosen by platform; the toast is shown after
            // SaveFile returns, whatever it did.
            string path;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    path = DM.Properties.Resources.RootDirectory;
                    break;
                case Device.iOS:
                    path = "Documents";
                    break;
                default:
                    path = "LocalState";
                    break;
            }
            UserDialogs.Instance.Toast(DM.Properties.Resources.FileSavedIn + " " + path);
        }

        /// <summary>
        /// On success a full reload runs, which clears the selection and opens the first
        /// attachment.
        /// </summary>
        private async void deleteAttachment()
        {
            UserDialogs.Instance.ShowLoading(DM.Properties.Resources.AttachmentDeleting);

            bool deleteResult = await ViewModel.RemoveAttachment(_currentAttachment);

            UserDialogs.Instance.HideLoading();

            if (deleteResult)
            {
                loadDetails();
            }
            else
            {
                UserDialogs.Instance.Toast(DM.Properties.Resources.CantDeleteAttachment);
            }
        }

        /// <summary>
        /// SignaturesPage receives a local file path, so the attachment is downloaded first when
        /// needed.
        /// </summary>
        private async void openAttachmentSignatures()
        {
            if (string.IsNullOrEmpty(_currentAttachment.LocalFilePath))
            {
                await ViewModel.LoadAttachment(_currentAttachment);
            }

            await Navigation.PushPopupAsync(new SignaturesPage(_currentAttachment.Id, _currentAttachment.LocalFilePath));
        }

        private async void signAttachment()
        {
            // The loading handle is passed to the view model so the signing step can work with the
            // dialog; it is hidden afterwards.
            var loading = UserDialogs.Instance.Loading(DM.Properties.Resources.SignatureCreating);

            SignatureResult result = await ViewModel.SignAttachment(_currentAttachment, loading);

            loading.Hide();

            // Shows either the success text or the error text from the result; on success a reload
            // shows the new signature state.
            UserDialogs.Instance.Toast(result.Success ? DM.Properties.Resources.SignatureCreated : result.Error);

            if (result.Success)
            {
                loadDetails();
            }
        }

        /// <summary>
        /// Opens the attachment at index from the list's ItemsSource. If the source is not a
        /// Collection or is empty, nothing happens. A related entry is not opened here, so loading
        /// never jumps to the related document on its own.
        /// </summary>
        private async void selectAttachment(int index = 0)
        {
            var attachmentsCollection = attachmentsListView.ItemsSource as System.Collections.ObjectModel.Collection<ViewModel.AttachmentViewModel>;
            if (attachmentsCollection != null && attachmentsCollection.Count > 0)
            {
                var defAttachment = attachmentsCollection[index];
                if (defAttachment.IsRelated)
                {
                    return;
                }
                await openAttachment(defAttachment);
            }
        }

        /// <summary>
        /// Null clears the viewer. A related entry switches the whole page to the related document:
        /// Id is set to -1, the keys are copied from the Rel* values and the page reloads.
        /// Otherwise the highlight moves and the viewer loads the URI from the view model.
        /// </summary>
        private async Task openAttachment(ViewModel.AttachmentViewModel attachment)
        {
            if (attachment == null)
            {
                pdfView.Uri = string.Empty;
                return;
            }
            if (attachment.IsRelated)
            {
                pdfView.Uri = string.Empty;
                ViewModel.Id = -1;
                ViewModel.Arso = ViewModel.RelArso;
                ViewModel.KeyValue = ViewModel.RelKeyValue;
                ViewModel.KidCopy = ViewModel.RelKidCopy;
                loadDetails();
                return;
            }

            if (_currentAttachment != null)
            {
                _currentAttachment.SetStyle(false);
            }

            _currentAttachment = attachment;
            _currentAttachment.SetStyle(true);

            pdfView.Uri = await ViewModel.OpenAttachment(_currentAttachment);
        }

        #endregion private methods

        #region events

        private async void onAttachmentTapped(object sender, TapEventArgs e)
        {
            // The attachment comes from the BindingContext of the gesture cell that raised the
            // event.
            var attachment = (sender as MR.Gestures.ViewCell).BindingContext as ViewModel.AttachmentViewModel;

            await openAttachment(attachment);
        }

        /// <summary>
        /// Opens the pressed attachment if it is not already current, and awaits it so the actions
        /// popup is built for it.
        /// </summary>
        private async void onAttachmentLongPressing(object sender, LongPressEventArgs e)
        {
            var attachment = (sender as MR.Gestures.ViewCell).BindingContext as ViewModel.AttachmentViewModel;

            if (_currentAttachment != attachment)
            {
                await openAttachment(attachment);
            }

            tapExActionsTapped(sender, null);
        }

        private void onAddAttachmentTapped(object sender, EventArgs e)
        {
            addAttachment();
        }

        /// <summary>
        /// Asks the view model to set the responsible. The id is stored locally only on success;
        /// the caller then reloads the description.
        /// </summary>
        private async Task changeResolution(int resolutionId)
        {
            UserDialogs.Instance.ShowLoading(DM.Properties.Resources.ResponsibleSetting);

            bool success = await ViewModel.SetResolutionResponsible(resolutionId);

            UserDialogs.Instance.HideLoading();

            if (success)
            {
                ViewModel.ResponsibleResolutionId = resolutionId;
            }
            else
            {
                UserDialogs.Instance.Toast(DM.Properties.Resources.CantSetResponsible);
            }
        }

        private void onNextDocTapped(object sender, EventArgs e)
        {
            changeDocument(false);
        }

        private void onPrevDocTapped(object sender, EventArgs e)
        {
            changeDocument(true);
        }

        /// <summary>
        /// The view model decides whether a neighbouring document exists. If one does, the viewer
        /// is cleared before the reload so the old document does not stay on screen. The tap
        /// handlers ignore the returned value.
        /// </summary>
        private bool changeDocument(bool needPrev)
        {
            var nextAviable = ViewModel.ChangeDocument(needPrev);

            if (nextAviable)
            {
                pdfView.Uri = string.Empty;
                loadDetails();
            }
            return nextAviable;
        }

        private void onToggleFullScreenTapped(object sender, EventArgs e)
        {
            ViewModel.IsFullScreen = !ViewModel.IsFullScreen;
            setFullScreen(ViewModel.IsFullScreen);
        }

        /// <summary>
        /// Before the first layout there is nothing to resize. In columns, full screen zeroes the
        /// details and the toggle; in rows, the details row goes to 0 and the document row to star.
        /// Leaving full screen restores the sizes used by the toggle.
        /// </summary>
        private void setFullScreen(bool isFullScreen)
        {
            if (_detailsViewLength == null)
            {
                return;
            }

            if (_detailsViewLength is ColumnDefinition)
            {
                ((ColumnDefinition)_detailsViewLength).Width = new GridLength(isFullScreen ? 0 : ViewModel.DetailsIsMinimized ? _minDetailsLength : _width - _toggleLineLength, GridUnitType.Absolute);
                ((ColumnDefinition)_detailsToggleLength).Width = new GridLength(isFullScreen ? 0 : _toggleLineLength, GridUnitType.Absolute);
            }
            else
            {
                ((RowDefinition)_detailsViewLength).Height = isFullScreen ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Star);
                ((RowDefinition)_documentViewLength).Height = isFullScreen ? new GridLength(1, GridUnitType.Star) : new GridLength(ViewModel.DetailsIsMinimized ?
                    _height - _toggleLineLength - _minDetailsLength - _attachmentsLength : 0, GridUnitType.Absolute);
                ((RowDefinition)_detailsToggleLength).Height = new GridLength(isFullScreen ? 0 : _toggleLineLength, GridUnitType.Absolute);
            }

            // setAttachmentsVisibility overwrites _previewsIsVisible, so the flag is saved and put
            // back. Leaving full screen then shows the list again only if it was visible before.
            var previewsWereVisible = _previewsIsVisible;
            setAttachmentsVisibility(!isFullScreen && _previewsIsVisible);
            _previewsIsVisible = previewsWereVisible;

            // The attachments toggle strip is hidden as well in full screen.
            attachmentsToggleColumn.Width = new GridLength(isFullScreen ? 0 : _toggleLineLength, GridUnitType.Absolute);
            fullScreenImage.Source = isFullScreen ? "full_screen_exit.png" : "switch_to_full_screen.png";
        }

        private void onBackClicked(object sender, EventArgs e)
        {
            // Closes the page by popping the modal stack; the task is not awaited.
            Navigation.PopModalAsync();
        }

        private void onToggleDetailsClicked(object sender, EventArgs e)
        {
            doToggleDetails();
        }

        /// <summary>
        /// Flips the minimized flag and resizes only the absolute definition: the details column in
        /// columns, or the document row in rows. The star definition takes what is left.
        /// </summary>
        private void doToggleDetails()
        {
            if (_detailsViewLength == null)
            {
                return;
            }

            ViewModel.DetailsIsMinimized = !ViewModel.DetailsIsMinimized;
            if (_detailsViewLength is ColumnDefinition)
            {
                ((ColumnDefinition)_detailsViewLength).Width = new GridLength(ViewModel.DetailsIsMinimized ? _minDetailsLength : (int)_width - _toggleLineLength, GridUnitType.Absolute);
            }
            else
            {
                ((RowDefinition)_documentViewLength).Height = new GridLength(ViewModel.DetailsIsMinimized ? (int)_height - _toggleLineLength - _minDetailsLength - _attachmentsLength : 0, GridUnitType.Absolute);
            }

            // The arrow images follow the layout: left and right for columns, up and down for
            // rows.
            setToggleDetailsImage(_detailsViewLength is ColumnDefinition);
        }

        private void onToggleAttachmentsListClicked(object sender = null, EventArgs e = null)
        {
            toggleAttachmentsList();
        }

        private void toggleAttachmentsList()
        {
            setAttachmentsVisibility(!_previewsIsVisible);
        }

        /// <summary>
        /// Sets the list column to 100 or 0, records the new state and updates the toggle arrow.
        /// </summary>
        private void setAttachmentsVisibility(bool isVisible)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                attachmentsColumn.Width = new GridLength(isVisible ? _toolbarHeight : _fbHorizontalMargin_Phone, GridUnitType.Absolute);
            }
            attachmentsColumn.Width = new GridLength(isVisible ? _attachmentsLength : 0, GridUnitType.Absolute);

            _previewsIsVisible = isVisible;

            setTogglePreviewImage();
        }

        private void setTogglePreviewImage()
        {
            // Left arrow while the list is shown, right arrow while it is hidden.
            toggleAttachmentsImage.Source = _previewsIsVisible ? "left_white.png" : "right_white.png";
        }

        /// <summary>
        /// isAlbumOrientation is true for the column layout; the arrow also depends on whether
        /// details are minimized.
        /// </summary>
        private void setToggleDetailsImage(bool isAlbumOrientation)
        {
            var imageUri = "";
            if (isAlbumOrientation)
            {
                imageUri = ViewModel.DetailsIsMinimized ? "left_white.png" : "right_white.png";
            }
            else
            {
                imageUri = ViewModel.DetailsIsMinimized ? "up_white_padding.png" : "down_white_padding.png";
            }

            toggleDetailsImage.Source = imageUri;
        }

        #endregion events
    }
}
