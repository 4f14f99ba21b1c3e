/*
 * Turns one DocumentDetails record into bindable values for a document detail screen: text fields,
 * dates formatted as dd.MM.yyyy, flags, counts and role data. Several read-only GridLength
 * properties derive row heights from those values, so empty parts of the layout collapse to zero
 * height. The two commands are supplied by the caller and only exposed for binding.
 */
using Common.CoreStandard.Repository;
using DM.Model;
using DM.Repository;
using System.Windows.Input;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class DocumentContentViewModel : DetailViewModel
    {
        #region Поля

        private string _requisites;
        private string _date;
        private string _docType;
        private string _organization;
        private string _user;
        private string _shortInfo;
        private bool _hasHtmlDescription;
        private bool _isImmediately;
        private int _prescriptionSubTasksCount;
        private int _doneSubTasksCount;
        private bool _isAuto;
        private string _docResponsibleText;
        private string _declarer;
        private string _resolutionText;
        private string _resolutionDate;
        private bool _isResponsible;
        private string _role;
        private bool _hasRole;
        private GridLength _roleWidth;
        private string _roleImage;

        #endregion

        /// <summary>
        /// All values are assigned once here from details; details must not be null.
        /// </summary>
        public DocumentContentViewModel(DocumentDetails details, ICommand showDescriptionCommand, ICommand showAdditionalCommand)
        {
            Requisites = details.Caption;
            Date = details.DocPlanDate.ToString("dd.MM.yyyy");
            DocType = details.DocType;
            Organization = details.Organization;
            // User gets a fixed literal here, not a value from details.
            User = "Брати з організації";
            ShortInfo = details.DocText;

            // The HTML description counts only when DocTextHtml has text, or when both Arso and
            // KeyValue are empty and HtmlDescript has text; && binds tighter than ||. Example:
            // DocTextHtml empty, Arso "A", HtmlDescript "H" gives false.
            var noSecondText = string.IsNullOrEmpty(details.Arso) && string.IsNullOrEmpty(details.KeyValue);
            HasHtmlDescription = !string.IsNullOrEmpty(details.DocTextHtml)
                || noSecondText && !string.IsNullOrEmpty(details.HtmlDescript);
            IsImmediately = details.IsImportant;
            PrescriptionSubTasksCount = details.ChildCount;
            DoneSubTasksCount = details.ChildDoneCount;
            IsAuto = details.IsGenerate;
            Declarer = details.Declarer;
            ResolutionText = details.Name;
            // ResolutionDate comes from DatePlan, while Date above comes from DocPlanDate.
            ResolutionDate = details.DatePlan.ToString("dd.MM.yyyy");
            IsResponsible = details.IsResponsible;
            DocResponsibleText = details.DocResponsibleText;
            Role = details.Role;
            HasRole = details.HasRole;
            RoleWidth = details.RoleWidth;
            RoleImage = details.RoleImage;

            // The commands are stored as given and never replaced, since both properties are
            // get-only.
            ShowHtmlDescriptionCommand = showDescriptionCommand;
            ShowAdditionalCommand = showAdditionalCommand;
        }

        public string Requisites { get => _requisites; set => SetPropertyChanged(ref _requisites, value); }
        public string Date { get => _date; set => SetPropertyChanged(ref _date, value); }
        public string DocType { get => _docType; set => SetPropertyChanged(ref _docType, value); }
        /// <summary>
        /// A height of 0 Absolute hides the row, while 1 Auto sizes it to its content. These
        /// derived properties are recomputed on every read but raise no change notification of
        /// their own.
        /// </summary>
        public GridLength DocTypeHeight => string.IsNullOrWhiteSpace(DocType) ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Auto);
        public string Organization { get => _organization; set => SetPropertyChanged(ref _organization, value); }
        public GridLength OrganizationHeight => string.IsNullOrWhiteSpace(Organization) ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Auto);
        public string User { get => _user; set => SetPropertyChanged(ref _user, value); }
        public string ShortInfo { get => _shortInfo; set => SetPropertyChanged(ref _shortInfo, value); }
        public GridLength ShortInfoHeight => string.IsNullOrWhiteSpace(ShortInfo) ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Auto);
        public bool HasHtmlDescription { get => _hasHtmlDescription; set => SetPropertyChanged(ref _hasHtmlDescription, value); }
        /// <summary>
        /// The description link row is shown only when the rule at construction found an HTML
        /// description.
        /// </summary>
        public GridLength DescriptionLinkHeight => HasHtmlDescription ? new GridLength(1, GridUnitType.Auto) : new GridLength(0, GridUnitType.Absolute);

        public bool IsImmediately { get => _isImmediately; set => SetPropertyChanged(ref _isImmediately, value); }
        public int PrescriptionSubTasksCount { get => _prescriptionSubTasksCount; set => SetPropertyChanged(ref _prescriptionSubTasksCount, value); }
        public int DoneSubTasksCount { get => _doneSubTasksCount; set => SetPropertyChanged(ref _doneSubTasksCount, value); }
        public bool IsAuto { get => _isAuto; set => SetPropertyChanged(ref _isAuto, value); }
        public string DocResponsibleText { get => _docResponsibleText; set => SetPropertyChanged(ref _docResponsibleText, value); }
        public bool HasResponsible => !string.IsNullOrEmpty(DocResponsibleText);
        public GridLength ResponsibleHeight => HasResponsible ? new GridLength(1, GridUnitType.Auto) : new GridLength(0, GridUnitType.Absolute);
        /// <summary>
        /// The colour switches only on IsResponsible, while whether the responsible row appears
        /// depends on DocResponsibleText.
        /// </summary>
        public Color ResponsibleColor => Color.FromHex(IsResponsible ? "#AB5256" : "#999999");
        public string Declarer { get => _declarer; set => SetPropertyChanged(ref _declarer, value); }
        public string ResolutionText { get => _resolutionText; set => SetPropertyChanged(ref _resolutionText, value); }
        public GridLength ResolutionHeight => IsAuto && string.IsNullOrEmpty(ResolutionText) ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Auto);
        public string ResolutionDate { get => _resolutionDate; set => SetPropertyChanged(ref _resolutionDate, value); }
        public bool IsResponsible { get => _isResponsible; set => SetPropertyChanged(ref _isResponsible, value); }
        public string Role { get => _role; set => SetPropertyChanged(ref _role, value); }
        public bool HasRole { get => _hasRole; set => SetPropertyChanged(ref _hasRole, value); }
        public GridLength RoleWidth { get => _roleWidth; set => SetPropertyChanged(ref _roleWidth, value); }
        public string RoleImage { get => _roleImage; set => SetPropertyChanged(ref _roleImage, value); }

        public ICommand ShowHtmlDescriptionCommand { get; }
        public ICommand ShowAdditionalCommand { get; }
    }
}
