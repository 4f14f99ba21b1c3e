/*
 * Loads the document list and keeps a filtered view of it for display. RefreshDocuments asks
 * DocumentRepository for rows matching Filter and fills in missing keys. It then turns the rows
 * into Document objects through a JSON round trip and wraps each one in a DocumentViewModel. The
 * result replaces Documents, and a background pass copies the entries matching SearchText into
 * FilteredDocuments. ContextSearch instead sends SearchText to the repository and writes the
 * results straight into FilteredDocuments, leaving Documents unchanged. DocumentsList and the
 * context-search flag are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Common.CoreStandard.Converters;
using Common.CoreStandard.Exceptions;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using DM.Model;
using DM.Repository;
using DM.Tools;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class DocumentsViewModel : BaseViewModel
    {
        private ObservableCollectionFast<DocumentViewModel> _documents;
        private ObservableCollectionFast<DocumentViewModel> _filteredDocuments;

        private bool _noItems;
        private bool _isMenuButtonVisible;
        /// <summary>
        /// Assigning 45 uses GridLength's implicit conversion from double, which gives an absolute
        /// height of 45 units; MenuButtonWidth starts at zero the same way.
        /// </summary>
        private GridLength _searchHeight = 45;
        private string _menuButtonIcon = "hamburger_white.png";
        private GridLength _menuButtonWidth = 0;

        private string _searchText;
        private bool _isSearch;

        private CancellationTokenSource _lastCancelSource;

        /// <summary>
        /// Static, so the value read through IsContextSearch is shared by every instance. The menu
        /// button and search updates in its setter still run only on the instance whose setter is
        /// called.
        /// </summary>
        private static bool _isContextSearch;

        #region Constructors

        public DocumentsViewModel()
        {
            Filter = DocumentFilter.GetInstance();
            Documents = new ObservableCollectionFast<DocumentViewModel>();
            FilteredDocuments = new ObservableCollectionFast<DocumentViewModel>();
        }

        #endregion

        #region Properties

        public DocumentFilter Filter { get; set; }

        public static List<Document> DocumentsList { get; set; }

        public ObservableCollectionFast<DocumentViewModel> Documents
        {
            get { return _documents; }

            set { SetPropertyChanged(ref _documents, value); }
        }

        public ObservableCollectionFast<DocumentViewModel> FilteredDocuments
        {
            get { return _filteredDocuments; }
            set { SetPropertyChanged(ref _filteredDocuments, value); }
        }

        public bool NoItems
        {
            get { return _noItems; }
            set { SetPropertyChanged(ref _noItems, value); }
        }

        public GridLength SearchHeight
        {
            get { return _searchHeight; }
            set { SetPropertyChanged(ref _searchHeight, value); }
        }

        public bool IsMenuButtonVisible
        {
            get { return _isMenuButtonVisible; }
            set
            {
                SetPropertyChanged(ref _isMenuButtonVisible, value);
                // The menu button keeps its 36-unit column while it is visible or context search
                // is on; only when both flags are false does the width drop to zero.
                MenuButtonWidth = value || IsContextSearch ? 36 : 0;
            } 
        }

        public GridLength MenuButtonWidth
        {
            get { return _menuButtonWidth; }
            set { SetPropertyChanged(ref _menuButtonWidth, value); } 
        }

        public string MenuButtonIcon
        {
            get { return _menuButtonIcon; }
            set { SetPropertyChanged(ref _menuButtonIcon, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetPropertyChanged(ref _searchText, value);
                // IsSearch is true only for non-empty text outside context search. For example,
                // "abc" gives true normally, but the same text during context search gives false.
                IsSearch = !string.IsNullOrEmpty(value) && !IsContextSearch;
            }
        }

        public bool IsSearch
        {
            get { return _isSearch; }
            set { SetPropertyChanged(ref _isSearch, value); }
        }

        public bool IsContextSearch
        {
            get { return _isContextSearch; }
            set
            {
                SetPropertyChanged(ref _isContextSearch, value);
                // A visible button already has width 36 from IsMenuButtonVisible, so only a hidden
                // button's width follows the context flag here.
                if (!IsMenuButtonVisible)
                {
                    MenuButtonWidth = value ? 36 : 0;
                }
                MenuButtonIcon = value ? "left_white.png" : "hamburger_white.png";

                // Recomputed with the new flag value, using the same rule as SearchText's setter.
                IsSearch = !string.IsNullOrEmpty(SearchText) && !value;
            }
        }

        #endregion

        #region Methods

        public async Task RefreshDocuments()
        {
            // Returns without loading while IsBusy is set, so a refresh requested during another
            // refresh or search is dropped, not queued.
            if (IsBusy)
            {
                return;
            }

            using (new Busy(this))
            {
                // ResetDocuments is not awaited. Documents is replaced before this returns, but
                // FilteredDocuments is filled later by the background filter pass, possibly after
                // the Busy scope ends.
                ResetDocuments(await LoadDocuments());
            }
        }

        public async Task ContextSearch()
        {
            if (IsBusy)
            {
                return;
            }

            using (new Busy(this))
            {
                // Results go straight to FilteredDocuments; Documents and the local text filter
                // are not involved.
                List<DocumentViewModel> res = new List<DocumentViewModel>(await SearchDocuments());

                FilteredDocuments.Reset(res);
                NoItems = FilteredDocuments.Count == 0;

                // An empty result clears IsSearch even though SearchText may still be non-empty.
                if (FilteredDocuments.Count == 0)
                {
                    IsSearch = false;
                }
            }
        }

        protected async Task<IEnumerable<DocumentViewModel>> SearchDocuments()
        {
            try
            {
                List<Dictionary<string, object>> documents =
                    await DocumentRepository.SearchDocuments(SearchText);

                foreach (Dictionary<string, object> resultRow in documents)
                {
                    // Search rows may lack DOC_CAPTION, so NAME is copied in to keep Requisites
                    // filled. A row with neither key throws KeyNotFoundException from the indexer.
                    if (!resultRow.ContainsKey("DOC_CAPTION"))
                    {
                        resultRow.Add("DOC_CAPTION", resultRow["NAME"]);
                    }
                    if (!resultRow.ContainsKey("ISREAD"))
                    {
                        // A missing read flag counts as read, so IsNotRead is false for such rows.
                        resultRow.Add("ISREAD", 1);
                    }
                }

                // The rows are serialized to JSON and read back as Document, so each key reaches
                // whichever Document member its JSON mapping names. Dates are written in ISO
                // format and parsed by JsonDateTimeConverter.
                List<Document> doc = JsonConvert.DeserializeObject<List<Document>>(
                        JsonConvert.SerializeObject(documents, new JsonSerializerSettings {DateFormatHandling = DateFormatHandling.IsoDateFormat}),
                        new JsonDateTimeConverter());

                return doc != null ? getViewModels(doc) : new List<DocumentViewModel>();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        protected async Task<IEnumerable<DocumentViewModel>> LoadDocuments()
        {
            try
            {
                // A null result from the repository becomes an empty list, so the refresh goes on
                // with zero documents.
                List<Dictionary<string, object>> documents = await DocumentRepository.GetDocuments(Filter);

                if (documents == null)
                {
                    return new List<DocumentViewModel>();
                }

                foreach (Dictionary<string, object> resultRow in documents)
                {
                    // List rows use different key names from the ones Document reads. Each missing
                    // DOC_ key is copied from its list counterpart, and an existing key is never
                    // overwritten.
                    if (!resultRow.ContainsKey("DOC_CAPTION"))
                    {
                        resultRow.Add("DOC_CAPTION", resultRow["NAME"]);
                    }

                    if (!resultRow.ContainsKey("DOC_TEXT"))
                    {
                        resultRow.Add("DOC_TEXT", resultRow["DESCRIPT"]);
                    }

                    if (!resultRow.ContainsKey("DOC_PLANDATE"))
                    {
                        resultRow.Add("DOC_PLANDATE", resultRow["DATEPLAN"]);
                    }

                    if (!resultRow.ContainsKey("DOC_IMPORTANT"))
                    {
                        // PRIORITY must be boxed as a long, or the unboxing cast throws. For
                        // example, PRIORITY 2 gives DOC_IMPORTANT true and 0 gives false.
                        resultRow.Add("DOC_IMPORTANT", (long) resultRow["PRIORITY"] > 0);
                    }

                    if (!resultRow.ContainsKey("ISREAD"))
                    {
                        resultRow.Add("ISREAD", 1);
                    }
                }

                // Stored in the static DocumentsList, so the last loaded list is visible to every
                // instance.
                DocumentsList = JsonConvert.DeserializeObject<List<Document>>(
                    JsonConvert.SerializeObject(documents, new JsonSerializerSettings {DateFormatHandling = DateFormatHandling.IsoDateFormat}),
                    new JsonDateTimeConverter());

                return DocumentsList != null ? getViewModels(DocumentsList) : new List<DocumentViewModel>();
            }
            catch (Exception e)
            {
                // Any failure above, including missing keys and bad casts, is logged and rethrown
                // as RepositoryException with the original kept as the inner exception.
                Debug.WriteLine(e.Message);
                throw new RepositoryException("Ошибка формирования списка документов", e);
            }
        }

        /// <summary>
        /// Null input leaves both collections untouched; otherwise Documents is replaced and a new
        /// filter pass starts.
        /// </summary>
        private async void ResetDocuments(IEnumerable<DocumentViewModel> documents)
        {
            if (documents == null)
            {
                return;
            }

            List<DocumentViewModel> docs = new List<DocumentViewModel>(documents);

            Documents.Reset(docs);

            await MakeFilteredDocuments();
        }

        /// <summary>
        /// Only the most recent call, whose token is still live, writes FilteredDocuments and
        /// NoItems.
        /// </summary>
        public async Task MakeFilteredDocuments()
        {
            // The previous pass is cancelled immediately, so its continuation sees the cancelled
            // token and is skipped.
            _lastCancelSource?.Cancel();

            _lastCancelSource = new CancellationTokenSource();
            CancellationToken token = _lastCancelSource.Token;

            try
            {
                // The filter runs on a pool thread over the current SearchText and Documents. The
                // continuation is scheduled on the synchronization context captured here, so
                // results land on the caller's context. FromCurrentSynchronizationContext throws
                // InvalidOperationException when no such context exists.
                await Task.Factory
                    .StartNew(() => filterDocuments(SearchText, Documents), token)
                    .ContinueWith(
                        t =>
                        {
                            // A faulted or cancelled filter task leaves FilteredDocuments and
                            // NoItems as they were, and the filter's exception is not rethrown.
                            if (t.IsFaulted || t.IsCanceled)
                            {
                                return;
                            }

                            FilteredDocuments.Reset(t.Result);
                            NoItems = FilteredDocuments.Count == 0;
                        },
                        token,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (TaskCanceledException)
            {
                // Reached when a newer pass cancelled this continuation before it ran, which is
                // the expected outcome of superseding it.
                Debug.WriteLine("FilterDocuments: task {0}", TaskStatus.Canceled);
            }
        }

        /// <summary>
        /// A document matches when the text occurs, case-insensitively under the current culture,
        /// in Requisites, DocType, Organization or ShortInfo, with null fields skipped. For
        /// example, "ord" matches DocType "Order".
        /// </summary>
        private ObservableCollectionFast<DocumentViewModel> filterDocuments(string searchText, ObservableCollectionFast<DocumentViewModel> allDocuments)
        {
            // Null search text is treated as empty, which passes every document through
            // unfiltered.
            searchText = searchText ?? "";

            ObservableCollectionFast<DocumentViewModel> result = new ObservableCollectionFast<DocumentViewModel>();

            if (!string.IsNullOrEmpty(searchText))
            {
                foreach (DocumentViewModel documentViewModel in allDocuments)
                {
                    if (documentViewModel.Requisites != null && documentViewModel.Requisites.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1
                        || documentViewModel.DocType != null && documentViewModel.DocType.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1
                        || documentViewModel.Organization != null && documentViewModel.Organization.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1
                        || documentViewModel.ShortInfo != null && documentViewModel.ShortInfo.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        result.Add(documentViewModel);
                    }
                }
            }
            else
            {
                result.AddRangeTop(allDocuments);
            }

            return new ObservableCollectionFast<DocumentViewModel>(result);
        }

        /// <summary>
        /// Null input yields an empty list; otherwise each document becomes its own
        /// DocumentViewModel, in input order.
        /// </summary>
        private static IEnumerable<DocumentViewModel> getViewModels(IEnumerable<Document> documents)
        {
            List<DocumentViewModel> documentViewModels = new List<DocumentViewModel>();

            foreach (Document document in documents ?? new List<Document>())
            {
                documentViewModels.Add(new DocumentViewModel(document));
            }

            return documentViewModels;
        }

        #endregion
    }
}
