/*
 * Gathers the fields of a task to add or edit (its text, plan date, performer, co-performers and
 * observers) and sends them through ResolutionRepository. The three constructors chain. The
 * parameterless one sets defaults for an independent task, the document one ties the task to a
 * document, and the third fills every field from an existing task and switches to edit mode. There
 * are two saving schemes. The older one makes one repository call per entry in Performers and,
 * when editing, compares them against Resolutions. The newer one makes a single call carrying
 * Performer plus a participant list built from CoPerformers and Observers.
 */
using Common.CoreStandard.Tools;
using DM.Model;
using DM.Repository;
using DM.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DM.ViewModel
{
    public class AddResolutionViewModel : DetailViewModel
    {
        private ObservableCollectionFast<User> _allUsers;
        public ObservableCollectionFast<User> AllUsers
        {
            get { return _allUsers; }
            set { SetPropertyChanged(ref _allUsers, value); }
        }

        private ObservableCollectionFast<ResolutionPerformerViewModel> _performers;
        public ObservableCollectionFast<ResolutionPerformerViewModel> Performers
        {
            get { return _performers; }
            set { SetPropertyChanged(ref _performers, value); }
        }

        private User _performer;
        public User Performer
        {
            get { return _performer; }
            set 
            {
                SetPropertyChanged(ref _performer, value);
                // The icon follows the selection: failed.png once a performer is set, and back to
                // down.png when it is cleared.
                PerformerEntryIcon = value == null ? "down.png" : "failed.png";
            }
        }

        private string _performerEntryIcon = "down.png";
        public string PerformerEntryIcon
        {
            get { return _performerEntryIcon; }
            set { SetPropertyChanged(ref _performerEntryIcon, value); }
        }

        private ObservableCollectionFast<UserViewModel> _coPerformers;
        public ObservableCollectionFast<UserViewModel> CoPerformers
        {
            get { return _coPerformers; }
            set { SetPropertyChanged(ref _coPerformers, value); }
        }

        private ObservableCollectionFast<UserViewModel> _observers;
        public ObservableCollectionFast<UserViewModel> Observers
        {
            get { return _observers; }
            set { SetPropertyChanged(ref _observers, value); }
        }

        private ResolutionViewModel _currentTask;
        public ResolutionViewModel CurrentTask
        {
            get { return _currentTask; }
            set => SetPropertyChanged(ref _currentTask, value);
        }

        private string _resolutionText;
        public string ResolutionText
        {
            get { return _resolutionText; }
            set { SetPropertyChanged(ref _resolutionText, value); }
        }

        private DateTime _datePlan;
        public DateTime DatePlan
        {
            get { return _datePlan; }
            set { SetPropertyChanged(ref _datePlan, value); }
        }

        private string _buttonText;
        public string ButtonText
        {
            get => _buttonText;
            set => SetPropertyChanged(ref _buttonText, value);
        }

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set => SetPropertyChanged(ref _titleText, value);
        }

        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Existing tasks that share the edited task's text, taken from
        /// GetDublicateTextResolutions. Only the editing constructor assigns it, and SaveResolution
        /// iterates it, so SaveResolution needs that constructor to have run.
        /// </summary>
        public IEnumerable<ResolutionViewModel> Resolutions;
        public bool EditMode;
        public bool HasResponsible;

        /// <summary>
        /// Stays -1 until AddResolution or SaveResolution meets a performer marked IsResponsible;
        /// after that it holds that performer's task id.
        /// </summary>
        public int ResponsibleResolutionId = -1;

        public DocumentDetailsViewModel DocumentViewModel;

        /// <summary>
        /// True after the parameterless constructor; both document constructors set it to false.
        /// </summary>
        public bool IsIndependentTask = true;

        public AddResolutionViewModel()
        {
            // The default plan date is one day from creation at the same time of day, e.g. created
            // at 10:00 gives 10:00 on the following day.
            DatePlan = DateTime.Now.AddDays(1);
            AllUsers = new ObservableCollectionFast<User>();
            Performers = new ObservableCollectionFast<ResolutionPerformerViewModel>();
            CoPerformers = new ObservableCollectionFast<UserViewModel>();
            Observers = new ObservableCollectionFast<UserViewModel>();
            ButtonText = DM.Properties.Resources.Add;
            TitleText = DM.Properties.Resources.AddingTask;
            IsIndependentTask = true;
        }

        public AddResolutionViewModel(DocumentDetailsViewModel docViewModel) : this()
        {
            DocumentViewModel = docViewModel;
            IsIndependentTask = false;
        }

        public AddResolutionViewModel(DocumentDetailsViewModel docViewModel, ResolutionViewModel resolutionViewModel) : this(docViewModel)
        {
            // This must run before the loop further down, which walks Resolutions.
            Resolutions = docViewModel.GetDublicateTextResolutions(resolutionViewModel);
            ResolutionText = resolutionViewModel.Descript;
            CurrentTask = resolutionViewModel;
            Performer = new User {Id = resolutionViewModel.PerformerId, Name = resolutionViewModel.Performer};
            foreach (var p in resolutionViewModel.CoExecutors)
            {
                CoPerformers.Add(new UserViewModel() {Id = p.UserId, Name = p.Name});
            }

            foreach (var s in resolutionViewModel.Observers)
            {
                Observers.Add(new UserViewModel() { Id = s.UserId, Name = s.Name});
            }

            // The stored plan date is a dd.MM.yyyy string. ParseExact with the invariant culture
            // throws a FormatException for any other shape.
            DatePlan = DateTime.ParseExact(resolutionViewModel.DatePlan, "dd.MM.yyyy", CultureInfo.InvariantCulture);

            // Each duplicate-text task becomes one row in Performers, so editing starts with one
            // row per existing task's performer.
            foreach (var resolution in Resolutions)
            {
                Performers.Add(new ResolutionPerformerViewModel(resolution));
                // Records whether any of these tasks is the document's responsible one.
                if (resolution.Id == docViewModel.ResponsibleResolutionId)
                {
                    HasResponsible = true;
                }
            }

            ButtonText = DM.Properties.Resources.Save;
            TitleText = DM.Properties.Resources.EditingTask;
            EditMode = true;
        }

        public async Task LoadUsers()
        {
            var users = await UserRepository.GetUsers();
            if (users != null)
            {
                // A null reply leaves the current list untouched instead of clearing it.
                AllUsers.Reset(users);
            }
        }

        /// <summary>
        /// Older scheme: one repository call per performer, taken from the given list or, when none
        /// is passed, from Performers.
        /// </summary>
        public async Task<bool> AddResolution(IEnumerable<ResolutionPerformerViewModel> performers = null)
        {
            var result = string.Empty;

            foreach (var performer in performers ?? Performers)
            { 
                // Documents flagged IsAuto are addressed by Arso, KeyValue and KidCopy. All others
                // are addressed by document id, which is 0 when there is no document.
                if (DocumentViewModel != null && DocumentViewModel.IsAuto)
                {
                    result = await ResolutionRepository.AddResolution(DocumentViewModel.Arso, DocumentViewModel.KeyValue, DocumentViewModel.KidCopy, 
                        performer.Id, ResolutionText, DatePlan, ResolutionText, performer.NeedApprove);
                }
                else
                {
                    result = await ResolutionRepository.AddResolution(performer.Id, ResolutionText, DatePlan, ResolutionText, DocumentViewModel?.Id??0, performer.NeedApprove);
                }

                if (performer.IsResponsible)
                {
                    // The repository returns the new task id as text. Convert.ToInt32 throws a
                    // FormatException if that text is not numeric.
                    ResponsibleResolutionId = Convert.ToInt32(result);
                }
            }

            // Only the last call decides the result; with no performers the result is an empty
            // string, so false.
            return !string.IsNullOrEmpty(result) && Convert.ToInt32(result)>0;
        }

        /// <summary>
        /// Newer scheme: one repository call for Performer, with co-performers and observers passed
        /// as participants. Performer must be set, because its Id is read directly.
        /// </summary>
        public async Task<bool> AddResolutionNewScheme()
        {
            var result = string.Empty;
            if (DocumentViewModel != null && DocumentViewModel.IsAuto)
            {
                result = await ResolutionRepository.AddResolution(DocumentViewModel.Arso, DocumentViewModel.KeyValue, DocumentViewModel.KidCopy,
                    Performer.Id, ResolutionText, DatePlan, ResolutionText, getParticipants());
            }
            else
            {
                result = await ResolutionRepository.AddResolution(Performer.Id, ResolutionText, DatePlan, ResolutionText, DocumentViewModel?.Id ?? 0, getParticipants());
            }

            // Success means the returned id converts to a number above zero.
            return Convert.ToInt32(result) > 0;
        }

        /// <summary>
        /// Saves by comparison. Each existing task whose performer is still in Performers is kept,
        /// and edited if the date or text changed. Each task whose performer is gone is deleted,
        /// and any performers left over are added as new tasks.
        /// </summary>
        public async Task<bool> SaveResolution()
        {
            var newPerformers = new List<ResolutionPerformerViewModel>();
            newPerformers.AddRange(Performers);
            var isAdded = true;
            foreach (var resolution in Resolutions)
            {
                var isNewPerformer = GetPerformerById(newPerformers, resolution.PerformerId);
                if (isNewPerformer != null)
                {
                    if (isNewPerformer.IsResponsible)
                    {
                        ResponsibleResolutionId = resolution.Id;
                    }
                    // Dates are compared as dd.MM.yyyy strings, so a change in time of day alone
                    // does not trigger an edit.
                    if (DatePlan.ToString("dd.MM.yyyy") != resolution.DatePlan || ResolutionText != resolution.Descript)
                    {
                        // Because && short-circuits, once any step fails the later edits, deletes
                        // and adds are skipped, although the loop keeps running.
                        isAdded = isAdded && await EditResolution(resolution.Id, DatePlan, resolution.PerformerId, ResolutionText);
                    }
                    // Removing the matched performer leaves newPerformers holding only those that
                    // have no existing task.
                    newPerformers.Remove(isNewPerformer);
                }
                else
                {
                    isAdded = isAdded && await DeleteResolution(resolution.Id);
                }
            }

            if (newPerformers.Count > 0)
            {
                isAdded = isAdded && await AddResolution(newPerformers);
            }

            return isAdded;
        }

        public async Task<bool> SaveResolutionNewScheme()
        {
            // CurrentTask and Performer must both be set, and only the editing constructor sets
            // CurrentTask.
            return Convert.ToBoolean(await ResolutionRepository.EditResolution(CurrentTask.Id, Performer.Id, ResolutionText, DatePlan, ResolutionText, getParticipants()));
        }

        private async Task<bool> EditResolution(int id, DateTime planDate, string performerId, string resolutionText)
        {
            return Convert.ToBoolean(await ResolutionRepository.EditResolution(id, performerId, resolutionText, planDate, resolutionText));
        }

        private async Task<bool> DeleteResolution(int id)
        {
            return Convert.ToBoolean(await ResolutionRepository.DeleteResolution(id));
        }

        /// <summary>
        /// Linear search that returns the first performer whose Id is exactly equal (ordinal,
        /// case-sensitive), or null when none matches.
        /// </summary>
        public ResolutionPerformerViewModel GetPerformerById(IEnumerable<ResolutionPerformerViewModel> performers, string id)
        {
            foreach (var performer in performers)
            {
                if (performer.Id == id)
                {
                    return performer;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search over users: the first exact Id match, or null.
        /// </summary>
        public UserViewModel GetuserById(IEnumerable<UserViewModel> users, string id)
        {
            foreach (var user in users)
            {
                if (user.Id == id)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Co-performers come first with role COEXECUTOR, then observers with role OBSERVER. A
        /// person who is in both lists appears twice.
        /// </summary>
        private List<Participant> getParticipants()
        {
            var result = new List<Participant>();
            foreach (var cExecutor in CoPerformers)
            {
                result.Add(new Participant(cExecutor.Id, cExecutor.Name, "COEXECUTOR"));
            }
            foreach (var cObserver in Observers)
            {
                result.Add(new Participant(cObserver.Id, cObserver.Name, "OBSERVER"));
            }
            return result;
        }
    }
}
