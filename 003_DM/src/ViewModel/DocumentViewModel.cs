/*
 * Turns one Document model into display-ready values for a list row. FillDocumentViewModel copies
 * and converts the model fields into notifying properties. The read-only properties then work out
 * row and column sizes, a title, a sub-task label, an icon and a color from those stored values
 * each time they are read. Visibility is expressed as GridLength values, one star to show a row or
 * column and zero absolute units to collapse it, so a view can bind sizes directly. The computed
 * members keep no state of their own, so they always reflect the stored properties at the moment
 * of reading.
 */
using System;
using Common.CoreStandard.ViewModel;
using DM.Model;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class DocumentViewModel : BaseViewModel
    {
        private int _id;
        private string _arso;
        private string _keyValue;

        private string _kidCopy;
        
        private string _requisistes;
        private string _date;
        private bool _hasDate;
        private string _signType;
        private string _docType;
        private string _organization;
        private string _user;
        private string _shortInfo;
        private bool _isImmediately;
        private int _prescriptionSubTasksCount;
        private int _doneSubTasksCount;
        private bool _isAuto;
        private string _performer;
        private string _performerId;
        private string _declarer;
        private string _declarerId;
        private string _resolutionText;
        private string _resolutionDate;
        private bool _isResponsible;
        private bool _isAgreement;
        private bool _needApprove;
        private bool _isNotRead;
        private string _role;
        private bool _hasRole;
        private GridLength _roleWidth;
        private string _roleImage;
        private bool _needComment;

        #region Constructors

        /// <summary>
        /// Leaves every property at its default, so every computed size collapses to zero and Name
        /// is null.
        /// </summary>
        public DocumentViewModel()
        {
        }

        /// <summary>
        /// The document must not be null, because FillDocumentViewModel reads its members directly.
        /// </summary>
        public DocumentViewModel(Document document)
        {
            FillDocumentViewModel(document);
        }

        #endregion

        #region Properties

        public int Id
        {
            get => _id;
            set => SetPropertyChanged(ref _id, value);
        }

        public string Arso
        {
            get => _arso;
            set => SetPropertyChanged(ref _arso, value);
        }

        public string KeyValue
        {
            get => _keyValue;
            set => SetPropertyChanged(ref _keyValue, value);
        }

        public string KidCopy
        {
            get => _kidCopy;
            set => SetPropertyChanged(ref _kidCopy, value);
        }

        public string Requisites
        {
            get => _requisistes;
            set => SetPropertyChanged(ref _requisistes, value);
        }

        public string Date
        {
            get => _date;
            set => SetPropertyChanged(ref _date, value);
        }

        /// <summary>
        /// Set from the model's plan date; DateWidth and DateIconWidth both follow it.
        /// </summary>
        public bool HasDate
        {
            get => _hasDate;
            set
            {
                SetPropertyChanged(ref _hasDate, value);
            }
        }

        public string SignType
        {
            get => _signType;
            set => SetPropertyChanged(ref _signType, value);
        }

        public string DocType
        {
            get => _docType;
            set => SetPropertyChanged(ref _docType, value);
        }

        public string Organization
        {
            get => _organization;
            set => SetPropertyChanged(ref _organization, value);
        }

        public string User
        {
            get => _user;
            set => SetPropertyChanged(ref _user, value);
        }

        public string ShortInfo
        {
            get => _shortInfo;
            set => SetPropertyChanged(ref _shortInfo, value);
        }

        public bool IsImmediately
        {
            get => _isImmediately;
            set => SetPropertyChanged(ref _isImmediately, value);
        }

        public int PrescriptionSubTasksCount
        {
            get => _prescriptionSubTasksCount;
            set => SetPropertyChanged(ref _prescriptionSubTasksCount, value);
        }

        public int DoneSubTasksCount
        {
            get => _doneSubTasksCount;
            set => SetPropertyChanged(ref _doneSubTasksCount, value);
        }

        public bool IsAuto
        {
            get => _isAuto;
            set => SetPropertyChanged(ref _isAuto, value);
        }

        public string Performer
        {
            get => _performer;
            set => SetPropertyChanged(ref _performer, value);
        }

        public string PerformerId
        {
            get => _performerId;
            set => SetPropertyChanged(ref _performerId, value);
        }

        public string Declarer
        {
            get => _declarer;
            set => SetPropertyChanged(ref _declarer, value);
        }

        public string DeclarerId
        {
            get => _declarerId;
            set => SetPropertyChanged(ref _declarerId, value);
        }

        public string ResolutionText
        {
            get => _resolutionText;
            set => SetPropertyChanged(ref _resolutionText, value);
        }

        public bool NeedComment
        {
            get => _needComment;
            set => SetPropertyChanged(ref _needComment, value);
        }

        /// <summary>
        /// Collapses the resolution row when IsAuto is set or ResolutionText is null or empty. For
        /// example, IsAuto false with text present gives one star, while IsAuto true gives zero
        /// whatever the text.
        /// </summary>
        public GridLength ResolutionHeight
        {
            get
            {
                return IsAuto || string.IsNullOrEmpty(ResolutionText) 
                    ? new GridLength(0, GridUnitType.Absolute) 
                    : new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The description row stays visible when there are sub-tasks, even if the short info
        /// is empty.
        /// </summary>
        public GridLength DescriptionHeight
        {
            get
            {
                return string.IsNullOrEmpty(ShortInfo) && !HasSubTasks 
                    ? new GridLength(0, GridUnitType.Absolute) 
                    : new GridLength(1, GridUnitType.Star);
            }
        }

        public string ResolutionDate
        {
            get => _resolutionDate;
            set => SetPropertyChanged(ref _resolutionDate, value);
        }

        public bool IsResponsible
        {
            get => _isResponsible;
            set => SetPropertyChanged(ref _isResponsible, value);
        }

        /// <summary>
        /// Gives the column one star only for responsible documents and zero width otherwise.
        /// </summary>
        public GridLength MainWidth
        {
            get
            {
                return IsResponsible ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);
            }
        }

        public bool IsAgreement
        {
            get => _isAgreement;
            set => SetPropertyChanged(ref _isAgreement, value);
        }

        public bool NeedApprove
        {
            get => _needApprove;
            set => SetPropertyChanged(ref _needApprove, value);
        }

        public bool IsNotRead
        {
            get => _isNotRead;
            set => SetPropertyChanged(ref _isNotRead, value);
        }

        public string Role
        {
            get => _role;
            set => SetPropertyChanged(ref _role, value);
        }

        public bool HasRole
        {
            get => _hasRole;
            set => SetPropertyChanged(ref _hasRole, value);
        }

        public GridLength RoleWidth
        {
            get => _roleWidth;
            set => SetPropertyChanged(ref _roleWidth, value);
        }

        public string RoleImage
        {
            get => _roleImage;
            set => SetPropertyChanged(ref _roleImage, value);
        }

        /// <summary>
        /// A fixed 25-unit column when IsImmediately is set, otherwise zero; NeedApproveWidth below
        /// follows the same rule for NeedApprove.
        /// </summary>
        public GridLength ImmediatelyWidth => new GridLength((IsImmediately ? 25d : 0d), GridUnitType.Absolute);

        public GridLength NeedApproveWidth => new GridLength((NeedApprove ? 25d : 0d), GridUnitType.Absolute);

        public GridLength DateWidth => HasDate
            ? new GridLength(1, GridUnitType.Star)
            : new GridLength(0, GridUnitType.Absolute);

        /// <summary>
        /// The date icon takes a fixed 23 units only when HasDate is set, while DateWidth above
        /// takes one star.
        /// </summary>
        public GridLength DateIconWidth => new GridLength(HasDate ? 23d : 0d, GridUnitType.Absolute);

        /// <summary>
        /// Prefixes the type only when DocType has visible characters. For example, DocType "Order"
        /// and Requisites "No 5" give "Order No 5", while a blank DocType gives just "No 5".
        /// </summary>
        public string Name => !string.IsNullOrWhiteSpace(DocType) ? string.Join(" ", new[] {DocType, Requisites}) : Requisites;

        /// <summary>
        /// Collapses the organization row when the organization is null or empty.
        /// </summary>
        public GridLength OrganizationHeight =>
            !string.IsNullOrEmpty(Organization)
                ? new GridLength(1, GridUnitType.Star)
                : new GridLength(0, GridUnitType.Absolute);

        /// <summary>
        /// The prescribed count is checked, so a document with sub-tasks but none done still shows
        /// progress.
        /// </summary>
        public bool HasSubTasks => PrescriptionSubTasksCount > 0;

        /// <summary>
        /// Shows prescribed first, then done; 3 prescribed and 1 done gives "3 / 1".
        /// </summary>
        public string SubTasks => $"{PrescriptionSubTasksCount} / {DoneSubTasksCount}";

        public GridLength SubTasksWidth => HasSubTasks
            ? new GridLength(1, GridUnitType.Star)
            : new GridLength(0, GridUnitType.Absolute);

        /// <summary>
        /// Null when there are no sub-tasks. Otherwise it is user_blue.png while any prescribed
        /// sub-task is not done, and checked_user.png when the counts are equal, for example 3 and
        /// 3.
        /// </summary>
        public string SubTasksImage 
            => !HasSubTasks ? null :
                PrescriptionSubTasksCount != DoneSubTasksCount 
                    ? "user_blue.png"
                    : "checked_user.png";

        /// <summary>
        /// Uses the application's TitleColor resource unless all prescribed sub-tasks are done, so
        /// it needs Application.Current to be set and that resource to be defined. Equal non-zero
        /// counts switch it to the fixed hex color.
        /// </summary>
        public Color SubTasksColor
            => !HasSubTasks || PrescriptionSubTasksCount != DoneSubTasksCount 
                    ? (Color)Application.Current.Resources["TitleColor"]
                    : Color.FromHex("#A6D785");

        #endregion

        #region Methods

        /// <summary>
        /// Protected so a derived class can refill from a model. The order of assignments matters:
        /// Requisites and DocType are set before ShortInfo because ShortInfo compares against Name,
        /// and HasDate is set before Date because Date reads it.
        /// </summary>
        protected void FillDocumentViewModel(Document document)
        {
            Id = document.Id;
            Arso = document.Arso;
            KeyValue = document.KeyValue;
            KidCopy = document.KidCopy;
            Requisites = document.Caption;
            // DateTime.MinValue is the default for a DateTime, so a model without a plan date gets
            // HasDate false.
            HasDate = document.DocPlanDate != DateTime.MinValue;
            // Formatted as day.month.year with two-digit day and month; with no date the text is
            // empty instead.
            Date = HasDate ? document.DocPlanDate.ToString("dd.MM.yyyy") : string.Empty;
            SignType = document.SignType;
            DocType = document.DocType;
            Organization = document.Organization;
            // Drops the document text when it repeats the computed title, so the description row
            // does not show it twice. For example, Name "Order No 5" and DocText "Order No 5" give
            // an empty ShortInfo.
            ShortInfo = Name == document.DocText ? string.Empty : document.DocText;
            IsImmediately = document.IsImportant;
            // These two counts drive HasSubTasks, the SubTasks label, its icon and its color.
            PrescriptionSubTasksCount = document.ChildCount;
            DoneSubTasksCount = document.ChildDoneCount;
            // IsAuto and ResolutionText come from IsGenerate and Name, and together they decide
            // ResolutionHeight.
            IsAuto = document.IsGenerate;
            Performer = document.Performer;
            PerformerId = document.PerformerId;
            Declarer = document.Declarer;
            DeclarerId = document.DeclarerId;
            ResolutionText = document.Name;
            ResolutionDate = document.DatePlan.ToString("dd.MM.yyyy");
            IsResponsible = document.IsResponsible;
            IsAgreement = document.IsAgree;
            NeedApprove = document.NeedApprove;
            NeedComment = document.NeedComment;
            // Only an IsRead of exactly 1 counts as read; 0 or any other value marks the row as
            // not read.
            IsNotRead = document.IsRead != 1;
            Role = document.Role;
            HasRole = document.HasRole;
            // The role column width is copied from the model as is rather than computed here.
            RoleWidth = document.RoleWidth;
            RoleImage = document.RoleImage;
        }

        #endregion
    }
}
