/*
 * Holds the signatures of one attachment for display. RefreshSignatures, skipped while IsBusy is
 * true, loads them from SignatureRepository by AttachmentId. Each signature is wrapped in a
 * SignatureViewModel that also gets AttachmentFilePath, and the Signatures contents are replaced
 * in one Reset. A null response becomes an empty list, so that refresh clears the signatures
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.CoreStandard.Tools;
using Common.CoreStandard.ViewModel;
using DM.Model;
using DM.Repository;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class SignaturesViewModel : BaseViewModel
    {
        ObservableCollectionFast<SignatureViewModel> _signatures;
        /// <summary>
        /// Public fields with no change notification. Both are read again on every load, so
        /// changing them affects the next refresh.
        /// </summary>
        public long AttachmentId;
        public string AttachmentFilePath;

        public SignaturesViewModel(long attachmentId, string attachmentFilePath)
        {
            AttachmentId = attachmentId;
            AttachmentFilePath = attachmentFilePath;
            // Created here so that ResetSignatures always has a collection to Reset.
            Signatures = new ObservableCollectionFast<SignatureViewModel>();
        }

        public ObservableCollectionFast<SignatureViewModel> Signatures
        {
            get { return _signatures; }
            set { SetPropertyChanged(ref _signatures, value); }
        }

        public async Task RefreshSignatures()
        {
            if (IsBusy)
                return;

            using (new Busy(this))
            {
                ResetSignatures(await LoadSignatures());
            }
        }

        protected async Task<IEnumerable<SignatureViewModel>> LoadSignatures()
        {
            var newSignatures = await SignatureRepository.GetAttachmentSignatures(AttachmentId);
            // A null repository result becomes an empty list, so the refresh then empties the
            // collection instead of keeping stale items.
            return newSignatures != null ? getViewModels(newSignatures) : new List<SignatureViewModel>();
        }

        void ResetSignatures(IEnumerable<SignatureViewModel> signatures)
        {
            // A null sequence leaves the current signatures as they are. LoadSignatures itself
            // never returns null.
            if (signatures == null)
                return;
            // The sequence is copied into a list before Reset, so it is walked exactly once.
            var newSignaturesList = new List<SignatureViewModel>(signatures);
            Signatures.Reset(newSignaturesList);
        }

        IEnumerable<SignatureViewModel> getViewModels(IEnumerable<Signature> signatures)
        {
            var newSignaturesList = new List<SignatureViewModel>();
            foreach (var signature in signatures ?? new List<Signature>())
            {
                newSignaturesList.Add(new SignatureViewModel(signature, AttachmentFilePath));
            }
            return newSignaturesList;
        }
    }
}
