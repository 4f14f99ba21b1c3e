namespace DM.View
{
    using Common.CoreStandard;
    using DM.Helpers;
    using DM.Tools;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Rg.Plugins.Popup.Pages;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Страница фильтра
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : PopupPage
    {
        /// <summary>
        /// Список переключателей
        /// </summary>
        List<Switch> _switches;

        /// <summary>
        /// Автопереключение
        /// </summary>
        bool _autoToggle = false;

        /// <summary>
        /// Значение фильтра
        /// </summary>
        DocumentFilter _filter = null;

        /// <summary>
        /// Текущее значение статуса
        /// </summary>
        DocumentFilter.StatusItem _statusValue;

        /// <summary>
        /// Помощник обрабатывает документы
        /// </summary>
        bool _helperExec = false;

        /// <summary>
        /// Период (даты фильтра) и контроль (мои, на контроле, задачи подчинённых: InControl 0, 1, 2)
        /// </summary>
        PeriodView _periodView;
        List<Switch> _controlSwitches;

        /// <summary>
        /// Даты, показанные при открытии: фильтр меняется, только если их изменили
        /// </summary>
        System.DateTime _shownDateFrom;
        System.DateTime _shownDateTo;

        public FilterPage()
        {
            InitializeComponent();

            _switches = new List<Switch>
            {
                activeSwitch,
                processedSwitch
            };

            // Tapping the background and the back button both save the filter, so either way of
            // closing keeps the choice.
            BackgroundClicked += onCloseFilter;

            var filter = DocumentFilter.GetInstance();

            _statusValue = filter.Status;
            _helperExec = filter.HelperExec;

            initView();
            initPeriodAndControl(filter);
        }

        /// <summary>
        /// Период и контроль под переключателями статуса. Без верхней границы (DateTo = MinValue)
        /// период показывается по сегодняшний день.
        /// </summary>
        void initPeriodAndControl(DocumentFilter filter)
        {
            _periodView = new PeriodView(filter.DateFrom, filter.DateTo == System.DateTime.MinValue ? System.DateTime.Today : filter.DateTo);
            var controlView = new ControlView();
            _controlSwitches = new List<Switch>
            {
                controlView.FindByName<Switch>("mySwitch"),
                controlView.FindByName<Switch>("onControlSwitch"),
                controlView.FindByName<Switch>("subordinateTasksSwitch")
            };
            _controlSwitches[filter.InControl].IsToggled = true;

            filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            filterGrid.Children.Add(_periodView, 0, 2, 7, 8);
            filterGrid.Children.Add(controlView, 0, 2, 8, 9);

            _shownDateFrom = _periodView.FindByName<DatePicker>("DateFrom").Date;
            _shownDateTo = _periodView.FindByName<DatePicker>("DateTo").Date;
        }

        /// <summary>
        /// Функция инициализи
        /// </summary>
        void initView()
        {
            activeSwitch.IsToggled = _statusValue == DocumentFilter.StatusItem.Active;
            processedSwitch.IsToggled = _statusValue == DocumentFilter.StatusItem.Done;

            foreach (var sw in _switches)
            {
                // Handlers are attached only after the initial states are set, so setting them
                // does not run onToggled.
                sw.Toggled += onToggled;
            }

            if (Settings.ExistHelper)
            {
                helperSwitch.IsToggled = _helperExec;
                // The helper filter applies only to active documents, so its switch is usable only
                // while Active is selected.
                helperSwitch.IsEnabled = _statusValue == DocumentFilter.StatusItem.Active;

                helperSwitchRow.Height = new GridLength(1, GridUnitType.Star);
                helperDescriptionRow.Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                // Zero-height rows hide the helper switch and its description when no assistant is
                // set up.
                helperSwitchRow.Height = new GridLength(0, GridUnitType.Absolute);
                helperDescriptionRow.Height = new GridLength(0, GridUnitType.Absolute);
            }
        }

        /// <summary>
        /// Обшработчик переключени
        /// </summary>
        void onToggled(object sender, ToggledEventArgs e)
        {
            if (_autoToggle)
                return;

            var currentSwitch = (Switch)sender;

            // A switch may not be turned off directly; forcing it back on keeps exactly one of the
            // two switches on at all times.
            if (!e.Value)
            {
                currentSwitch.IsToggled = true;
                return;
            }

            // Clearing the other switches raises their Toggled events; this flag makes onToggled
            // ignore them so they are not forced back on.
            _autoToggle = true;

            foreach (var sw in _switches.Where(sw => sw.Id != currentSwitch.Id))
            {
                sw.IsToggled = false;
            }

            _autoToggle = false;

            // Only two switches are grouped, so turning one on means the other was turned off: the
            // active one maps to Active, any other to Done.
            statusChanged(currentSwitch == activeSwitch ? DocumentFilter.StatusItem.Active : DocumentFilter.StatusItem.Done);
        }

        /// <summary>
        /// Вызывается когда поменялось начения статуса
        /// </summary>
        /// <param name="status">новый статус</param>
        void statusChanged(DocumentFilter.StatusItem status)
        {
            _statusValue = status;
            
            if (Settings.ExistHelper)
            {
                helperSwitch.IsEnabled = status == DocumentFilter.StatusItem.Active;
            }
        }

        /// <summary>
        /// Обновлени фильтра
        /// </summary>
        void updateFilter()
        {
            var filter = DocumentFilter.GetInstance();

            // Compare before assigning, or the change in the helper choice would be lost.
            bool changedHelper = _helperExec != filter.HelperExec;

            filter.HelperExec = _helperExec;

            // Only a period or control the user changed goes to the filter.
            bool changedPeriodOrControl = updatePeriodAndControl(filter);

            // The helper choice only affects the Active list, so a helper change with Processed
            // selected saves quietly without reloading the folders.
            if (filter.Status != _statusValue || (filter.Status == DocumentFilter.StatusItem.Active && changedHelper) || changedPeriodOrControl)
            {
                filter.Status = _statusValue;
                MessagingCenter.Send<ApplicationBase>(ApplicationBase.Current, "ReloadFoldersAction");
            }
        }

        /// <summary>
        /// Переносит изменённые даты периода и выбор контроля в фильтр; возвращает, изменилось ли что-то
        /// </summary>
        bool updatePeriodAndControl(DocumentFilter filter)
        {
            var dateFrom = _periodView.FindByName<DatePicker>("DateFrom").Date;
            var dateTo = _periodView.FindByName<DatePicker>("DateTo").Date;
            var inControl = _controlSwitches.FindIndex(sw => sw.IsToggled);
            bool changed = dateFrom != _shownDateFrom || dateTo != _shownDateTo || inControl != filter.InControl;

            if (dateFrom != _shownDateFrom)
                filter.DateFrom = dateFrom;
            if (dateTo != _shownDateTo)
                filter.DateTo = dateTo;
            filter.InControl = inControl;

            return changed;
        }

        /// <summary>
        /// Обработчик нажатия кнопки назад на устройстве
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            updateFilter();
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Обработчик нажатия на фон станицы (закрытия по фону)
        /// </summary>
        void onCloseFilter(object sender, System.EventArgs e)
        {
            updateFilter();
        }

        /// <summary>
        /// Обработчик нажатия на переключатель
        /// </summary>
        void helperOnToggled(object sender, ToggledEventArgs e)
        {
            _helperExec = e.Value;
        }
    }
}
