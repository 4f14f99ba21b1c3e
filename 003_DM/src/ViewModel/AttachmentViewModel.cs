/*
 * Presents one attachment of a document. It holds file identity and metadata copied from an
 * Attachment, local paths for the downloaded file and a PDF copy, icon names derived from the
 * extension and flags, and a selected or unselected look. The constructor chain runs
 * SetStyle(false) first, so each instance built here starts with the unselected look before the
 * fields are copied. DocImageName maps the extension to an icon, and AdditionalImageName picks a
 * badge for signed or related files. Date, Version and Comment feed success and failure detail
 * lines built the same way as in AgreementViewModel.
 */
using Common.CoreStandard.ViewModel;
using DM.Model;
using System;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class AttachmentViewModel : BaseViewModel
    {
        public AttachmentViewModel()
        {
            SetStyle(false);
        }

        public AttachmentViewModel(Attachment attachment) : this()
        {
            Id = attachment.Id;
            Ndor = attachment.Ndor;
            FileName = attachment.FileName;
            TempName = attachment.TempName;
            User = attachment.User;
            DateAdd = attachment.DateAdd;
            IsMy = attachment.IsMy;
            FileExt = attachment.FileExt;
            IsSign = attachment.IsSign;
            IsRelated = attachment.IsRelated;
        }

        private long _id;
        public long Id
        {
            get => _id;
            set => SetPropertyChanged(ref _id, value);
        }

        private int _ndor;
        public int Ndor
        {
            get => _ndor;
            set => SetPropertyChanged(ref _ndor, value);
        }

        private string _fileName;
        public string FileName
        {
            get => _fileName;
            set => SetPropertyChanged(ref _fileName, value);
        }

        private string _tempName;
        public string TempName
        {
            get => _tempName;
            set => SetPropertyChanged(ref _tempName, value);
        }

        private string _user;
        public string User
        {
            get => _user;
            set => SetPropertyChanged(ref _user, value);
        }

        private DateTime _dateAdd;
        public DateTime DateAdd
        {
            get => _dateAdd;
            set => SetPropertyChanged(ref _dateAdd, value);
        }

        private bool _isMy;
        public bool IsMy
        {
            get => _isMy;
            set => SetPropertyChanged(ref _isMy, value);
        }

        private string _fileExt;
        public string FileExt
        {
            get => _fileExt;
            // A null value is stored as an empty string, which DocImageName then maps to
            // document.png.
            set => SetPropertyChanged(ref _fileExt, value ?? string.Empty);
        }

        string _comm;
        public string Comm
        {
            get { return _comm; }
            set { SetPropertyChanged(ref _comm, value); }
        }

        private bool _isSign;
        public bool IsSign
        {
            get => _isSign;
            set => SetPropertyChanged(ref _isSign, value);
        }

        private bool _isRelated;
        public bool IsRelated
        {
            get => _isRelated;
            set => SetPropertyChanged(ref _isRelated, value);
        }
        
        private string _localFilePath;
        public string LocalFilePath
        {
            get => _localFilePath;
            set => SetPropertyChanged(ref _localFilePath, value);
        }

        public string DocImageName
        {
            get
            {
                // Matching is case-insensitive through ToUpper, e.g. "Docx" becomes "DOCX" and
                // maps to doc.png. Any unlisted extension, including an empty one, falls through
                // to document.png.
                switch (FileExt.ToUpper())
                {
                    case "DOC":
                    case "DOCX":
                        return "doc.png";
                    case "JPG":
                    case "JPEG":
                    case "PNG":
                        return "image.png";
                    case "PDF":
                        return "pdf.png";
                    case "PPT":
                    case "PPTX":
                        return "ppt.png";
                    case "RAR":
                        return "rar.png";
                    case "XLS":
                    case "XLSX":
                        return "xls.png";
                    case "ZIP":
                        return "zip.png";
                    default:
                        return "document.png";
                }
            }
        }

        public string AdditionalImageName
        {
            get
            {
                // Signed takes priority, so a file that is both signed and related shows
                // award.png. A file that is neither gives an empty name.
                if (IsSign)
                {
                    return "award.png";
                }
                if (IsRelated)
                {
                    return "related.png";
                }
                return "";
            }
        }

        private bool _hasPdf;
        public bool HasPdf
        {
            get => _hasPdf;
            set => SetPropertyChanged(ref _hasPdf, value);
        }

        private string _localPdfFilePath;
        public string LocalPdfFilePath
        {
            get => _localPdfFilePath;
            set => SetPropertyChanged(ref _localPdfFilePath, value);
        }

        private string _date;
        public string Date
        {
            get { return _date; }
            set { SetPropertyChanged(ref _date, value); }
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            set { SetPropertyChanged(ref _version, value); }
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set { SetPropertyChanged(ref _comment, value); }
        }

        /// <summary>
        /// Date, then Comment, separated by one space; an empty Comment leaves a trailing space.
        /// </summary>
        public string SuccessDetails => string.Format("{0} {1}", Date, Comment);
        /// <summary>
        /// The same HTML as AgreementViewModel.FailDetails: a red "not agreed" label, the date, a
        /// fixed "version 1" label and the comment.
        /// </summary>
        public string FailDetails => "<font color=\"red\">Не узгоджено. </font>" + Date + "(Версія 1)<br>Коментар: " + Comment;

        private Color _backgroundColor;
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => SetPropertyChanged(ref _backgroundColor, value);
        }

        private FontAttributes _textAttribute;
        public FontAttributes TextAttribute
        {
            get => _textAttribute;
            set => SetPropertyChanged(ref _textAttribute, value);
        }

        /// <summary>
        /// Selected items get a darker grey background and bold text. Unselected items get a
        /// lighter background and normal weight.
        /// </summary>
        public void SetStyle(bool isSelected)
        {
            if (isSelected)
            {
                BackgroundColor = Color.FromHex("#DDDDDD");
                TextAttribute = FontAttributes.Bold;
            }
            else
            {
                BackgroundColor = Color.FromHex("#F6F7F8");
                TextAttribute = FontAttributes.None;
            }
        }
    }
}
