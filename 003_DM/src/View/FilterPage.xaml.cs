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

            // The helper choice only affects the Active list, so a helper change with Processed
            // selected saves quietly without reloading the folders.
            if (filter.Status != _statusValue || (filter.Status == DocumentFilter.StatusItem.Active && changedHelper))
            {
                filter.Status = _statusValue;
                MessagingCenter.Send<ApplicationBase>(ApplicationBase.Current, "ReloadFoldersAction");
            }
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
