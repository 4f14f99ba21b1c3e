/*
 * Wraps a Resolution model for display. The constructor copies its fields, formats the planned
 * date as text, maps Status "+" to IsDone, and splits participants by role into co-executor and
 * observer lists. Read-only properties derive layout values from these: joined name strings, row
 * heights that collapse to zero for empty lists, paddings that follow IsDublicateText, and an
 * approval icon and column width that follow NeedApprove. These derived properties raise no change
 * notification of their own, so bindings see later changes only when they reread them.
 * ChangeResponsible passes this view model to the command supplied at construction.
 */
using DM.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.CoreStandard;
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class ResolutionViewModel : DetailViewModel
    {
        int _id;
        string _declarer;
        string _performer;
        string _performerId;
        bool _isResponsible;
        string _descript;
        string _datePlan;
        bool _needApprove;
        Color _performerColor;
        bool _isDublicateText;
        bool _isDone;
        string _role;
        List<Participant> _coExecutors = new List<Participant>();
        List<Participant> _observers = new List<Participant>();

        /// <summary>
        /// With this constructor the IsResponsible setter never runs, so PerformerColor keeps its
        /// default, and ChangeResponsibleCommand stays null.
        /// </summary>
        public ResolutionViewModel()
        {

        }

        public ResolutionViewModel(Resolution resolution, ICommand changeResponsibleCommand)
        {
            Id = resolution.Id;
            Declarer = resolution.Declarer;
            Performer = resolution.Performer;
            PerformerId = resolution.PerformerId;
            IsResponsible = resolution.IsResponsible;
            Descript = resolution.Descript;
            // DateTime.MinValue stands for no planned date and becomes an empty string. Any other
            // date becomes two-digit day, two-digit month and four-digit year, joined by literal
            // dots.
            DatePlan = resolution.DatePlan != DateTime.MinValue ? resolution.DatePlan.ToString("dd.MM.yyyy") : string.Empty;
            NeedApprove = resolution.NeedApprove;
            // Only the exact status "+" counts as done. Any other value, null included, gives
            // false.
            IsDone = resolution.Status == "+";
            Role = resolution.Role;
            // With no participant list both lists stay empty. A participant whose role is neither
            // "COEXECUTOR" nor "OBSERVER" is dropped. Participants are added to the lists made by
            // the field initializers.
            if (resolution.Participants != null)
            {
                foreach (var participant in resolution.Participants)
                {
                    if (participant.Role == "COEXECUTOR")
                    {
                        CoExecutors.Add(participant);
                    }
                    if (participant.Role == "OBSERVER")
                    {
                        Observers.Add(participant);
                    }
                }
            }
            ChangeResponsibleCommand = changeResponsibleCommand;
        }

        public int Id
        {
            get { return _id; }
            set { SetPropertyChanged(ref _id, value); }
        }

        public string Declarer
        {
            get { return _declarer; }
            set { SetPropertyChanged(ref _declarer, value); }
        }

        public string Performer
        {
            get { return _performer; }
            set { SetPropertyChanged(ref _performer, value); }
        }

        public string PerformerId
        {
            get { return _performerId; }
            set { SetPropertyChanged(ref _performerId, value); }
        }

        public bool IsResponsible
        {
            get { return _isResponsible; }
            set
            {
                SetPropertyChanged(ref _isResponsible, value);
                // A responsible performer gets a fixed reddish color. Any other performer uses the
                // app's "TextColor" resource.
                PerformerColor = _isResponsible ? Color.FromHex("#AB5256") : (Color)ApplicationBase.Current.Resources["TextColor"];
            }
        }

        public string Descript
        {
            get { return _descript; }
            set { SetPropertyChanged(ref _descript, value); }
        }

        public string DatePlan
        {
            get { return _datePlan; }
            set { SetPropertyChanged(ref _datePlan, value); }
        }

        public bool NeedApprove
        {
            get { return _needApprove; }
            set { SetPropertyChanged(ref _needApprove, value); }
        }

        public Color PerformerColor
        {
            get { return _performerColor; }
            set { SetPropertyChanged(ref _performerColor, value); }
        }

        public bool IsDublicateText
        {
            get { return _isDublicateText; }
            set { SetPropertyChanged(ref _isDublicateText, value); }
        }

        public bool IsDone
        {
            get { return _isDone; }
            set { SetPropertyChanged(ref _isDone, value); }
        }

        public string Role
        {
            get { return _role; }
            set { SetPropertyChanged(ref _role, value); }
        }

        public List<Participant> CoExecutors
        {
            get { return _coExecutors; }
            set { SetPropertyChanged(ref _coExecutors, value); }
        }

        public string CoExecutorsString
        {
            get
            {
                // Joins the names with ", ". An empty list gives an empty string, for example no
                // co-executors gives "".
                return string.Join(", ", CoExecutors.Select(e => e.Name));
            }
        }

        public GridLength CoExecutorsHeight
        {
            get
            {
                // A height of zero hides the row when there are no co-executors. Auto sizes the
                // row to its content.
                return CoExecutors.Count == 0 ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Auto);
            }
        }

        public List<Participant> Observers
        {
            get { return _observers; }
            set { SetPropertyChanged(ref _observers, value); }
        }

        public string ObserversString
        {
            get
            {
                return string.Join(", ", Observers.Select(e => e.Name));
            }
        }

        public GridLength ObserversHeight
        {
            get
            {
                // Same rule as CoExecutorsHeight, applied to the observers list.
                return Observers.Count == 0 ? new GridLength(0, GridUnitType.Absolute) : new GridLength(1, GridUnitType.Auto);
            }
        }

        public ICommand ChangeResponsibleCommand { get; }

        /// <summary>
        /// When IsDublicateText is true, the bottom padding drops from 5 to 0.
        /// </summary>
        public Thickness GridPadding { get { return new Thickness(5, 5, 5, IsDublicateText ? 0 : 5); } }

        public Thickness CellPadding { get { return new Thickness(0, 0, 0, IsDublicateText ? 0 : 5); } }

        public string ControlImage
        {
            get
            {
                // An empty string means no icon is shown when no approval is needed.
                if (!NeedApprove) return string.Empty;
                return "k_letter_red.png";
            }
        }

        public double ControlColumnWidth
        {
            // A 26-unit column for the approval icon, or 0 so the column takes no space.
            get { return NeedApprove ? 26 : 0; }
        }

        public string DoneImage
        {
            get
            {
                if (!IsDone) return string.Empty;
                return "accept_mid.png";
            }
        }

        public void ChangeResponsible()
        {
            // Passes itself so the shared command handler knows which resolution to act on.
            ChangeResponsibleCommand.Execute(this);
        }
    }
}
