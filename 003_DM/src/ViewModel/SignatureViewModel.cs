/*
 * Presents one digital signature on an attachment and re-verifies it on demand. The constructor
 * copies the stored signature fields for display and keeps the signature data and the local file
 * path. Verify reads that file, checks it with SignatureManager, overwrites the displayed fields
 * from the result, then sends the new status to the server. The Height properties hide a row when
 * its text is empty, and setting VerificationStatus also picks the status icon.
 */
using System;
using System.Threading.Tasks;

using EUSignStandardCommon.Model;

using DM.Repository;

using Xamarin.Forms;
using EUSignStandardCommon;

namespace DM.ViewModel
{
    public class SignatureViewModel : Common.CoreStandard.ViewModel.BaseViewModel
    {
        private int _id;
        private string _userSign;
        private string _dateSign;
        private string _email;
        private string _post;
        private string _organization;
        private string _city;
        private string _organizationStateCode;
        private string _userStateCode;
        private string _keyCertificationCenter;
        private string _keyNumber;
        private string _comment;
        private string _verificationStatus;
        private string _statusImageName;
        private bool _isRefreshing;
        /// <summary>
        /// Plain public fields, not bindable properties: Signature is passed to
        /// SignatureManager.Verify along with the data read from FilePath.
        /// </summary>
        public string Signature;
        public string FilePath;

        public SignatureViewModel(Model.Signature signature, string filePath)
        {
            Id = signature.Id;
            UserSign = signature.UserSign;
            // The date is stored as preformatted text, hours:minutes then day.month.year;
            // setVerifyResult uses the same pattern.
            DateSign = signature.DateSign.ToString("HH:mm, dd.MM.yyyy");
            Email = signature.Email;
            Post = signature.Post;
            Organization = signature.Organization;
            City = signature.City;
            OrganizationStateCode = signature.OrganizationStateCode;
            UserStateCode = signature.UserStateCode;
            KeyCertificationCenter = signature.KeyCertificationCenter;
            KeyNumber = signature.KeyNumber;
            Comment = signature.Comment;
            // An empty status falls to the setter's default branch, so a newly built signature
            // shows the yellow icon until it is verified.
            VerificationStatus = "";
            Signature = signature.Sign;
            FilePath = filePath;
        }

        public int Id
        {
            get => _id;
            set => SetPropertyChanged(ref _id, value);
        }

        public string UserSign
        {
            get => _userSign;
            set => SetPropertyChanged(ref _userSign, value);
        }
        /// <summary>
        /// A non-empty value gives the row one star share of space. A null or empty value gives an
        /// absolute height of zero, which hides the row.
        /// </summary>
        public GridLength UserSignHeight => !string.IsNullOrEmpty(UserSign) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string DateSign
        {
            get => _dateSign;
            set => SetPropertyChanged(ref _dateSign, value);
        }
        public GridLength DateSignHeight => !string.IsNullOrEmpty(DateSign) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string Email
        {
            get => _email;
            set => SetPropertyChanged(ref _email, value);
        }

        public string Post
        {
            get => _post;
            set => SetPropertyChanged(ref _post, value);
        }
        public GridLength PostHeight => !string.IsNullOrEmpty(Post) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string Organization
        {
            get => _organization;
            set => SetPropertyChanged(ref _organization, value);
        }
        public GridLength OrganizationHeight => !string.IsNullOrEmpty(Organization) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string City
        {
            get => _city;
            set => SetPropertyChanged(ref _city, value);
        }

        public string OrganizationStateCode
        {
            get => _organizationStateCode;
            set => SetPropertyChanged(ref _organizationStateCode, value);
        }
        public GridLength OrganizationStateCodeHeight => !string.IsNullOrEmpty(OrganizationStateCode) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string UserStateCode
        {
            get => _userStateCode;
            set => SetPropertyChanged(ref _userStateCode, value);
        }

        public string KeyCertificationCenter
        {
            get => _keyCertificationCenter;
            set => SetPropertyChanged(ref _keyCertificationCenter, value);
        }
        public GridLength KeyCertificationCenterHeight => !string.IsNullOrEmpty(KeyCertificationCenter) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string KeyNumber
        {
            get => _keyNumber;
            set => SetPropertyChanged(ref _keyNumber, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetPropertyChanged(ref _comment, value);
        }
        public GridLength CommentHeight => !string.IsNullOrEmpty(Comment) ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

        public string VerificationStatus
        {
            get => _verificationStatus;
            set
            {
                SetPropertyChanged(ref _verificationStatus, value);
                // The icon follows the status: "+" gives green, "-" gives red, and anything else,
                // including the empty initial value, gives yellow. For example, a failed check
                // sets "-" and the red icon appears.
                switch (value)
                {
                    case "+":
                        StatusImageName = "award_green.png";
                        break;
                    case "-":
                        StatusImageName = "award_red.png";
                        break;
                    default:
                        StatusImageName = "award_yellow.png";
                        break;
                }
            }
        }

        public string StatusImageName
        {
            get => _statusImageName;
            set => SetPropertyChanged(ref _statusImageName, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetPropertyChanged(ref _isRefreshing, value);
        }

        /// <summary>
        /// IsRefreshing is cleared after the result is applied but before the server update. So the
        /// refresh indicator stops while UpdateAttachmentSignature is still running.
        /// </summary>
        public async Task Verify()
        {
            IsRefreshing = true;

            var data = await Common.CoreStandard.Helpers.FileHelper.GetFileData(FilePath);
            var result = await SignatureManager.Verify(Signature, data);
            setVerifyResult(result);
            
            IsRefreshing = false;
            // The server receives VerificationStatus as just set by setVerifyResult, together with
            // result.Info, which is passed even when the check failed.
            await SignatureRepository.UpdateAttachmentSignature(Id, VerificationStatus, result.Info);
        }

        private void setVerifyResult(SignatureResult result)
        {
            // On success, every displayed certificate field except Comment is replaced from
            // result.Info. On failure, those same fields are blanked, which also collapses their
            // rows, and Comment keeps its loaded value.
            if(result.Success)
            {
                DateSign = result.Info.DateSign.ToString("HH:mm, dd.MM.yyyy");
                UserSign = result.Info.UserSign;
                Email = result.Info.Email;
                Post = result.Info.Post;
                Organization = result.Info.Organization;
                City = result.Info.City;
                OrganizationStateCode = result.Info.OrganizationStateCode;
                UserStateCode = result.Info.UserStateCode;
                KeyCertificationCenter = result.Info.KeyCertificationCenter;
                KeyNumber = result.Info.KeyNumber;
                VerificationStatus = "+";
            }
            else
            {
                // Chained assignment runs right to left, with each property setter receiving
                // string.Empty in turn.
                DateSign = UserSign = Email = Post = Organization 
                    = City = OrganizationStateCode = UserStateCode 
                    = KeyCertificationCenter = KeyNumber = string.Empty;
                VerificationStatus = "-";
            }
        }
    }
}
