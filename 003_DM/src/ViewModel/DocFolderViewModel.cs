/*
 * Wraps a DocFolder in a bindable item that shows its name, code and a count badge, and recolours
 * itself for the selected or unselected state. The constructor copies the folder's values and then
 * applies the unselected colours; callers change the look later through SetStyle. The colours come
 * partly from fixed hex values and partly from the running application's resources.
 */
using Common.CoreStandard.ViewModel;
using DM.Model;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class DocFolderViewModel : BaseViewModel
    {
        #region Поля
        private string _name;
        private string _code;
        private int _count;
        private Color _backgroundColor;
        private Color _textColor;
        private Color _badgeColor;
        #endregion

        public string Name { get => _name; set => SetPropertyChanged(ref _name, value); }
        public string Code { get => _code; set => SetPropertyChanged(ref _code, value); }
        /// <summary>
        /// IsCountVisible is computed from Count, so it is re-announced only when
        /// SetPropertyChanged reports that Count actually changed, letting the badge hide when the
        /// count drops to 0.
        /// </summary>
        public int Count { get => _count; set { if (SetPropertyChanged(ref _count, value)) OnPropertyChanged(nameof(IsCountVisible)); } }
        public bool IsCountVisible => Count > 0;
        public Color BackgroundColor { get => _backgroundColor; set => SetPropertyChanged(ref _backgroundColor, value); }
        public Color TextColor { get => _textColor; set => SetPropertyChanged(ref _textColor, value); }
        public Color BadgeColor { get => _badgeColor; set => SetPropertyChanged(ref _badgeColor, value); }

        public DocFolder Folder { get; private set; }

        public DocFolderViewModel(DocFolder folder)
        {
            // The source folder is kept so callers can get back to the model behind this item.
            Folder = folder;
            Name = folder.Name;
            Code = folder.Code;
            Count = folder.Count;

            // Every new item starts unselected, so it has valid colours before any selection
            // happens.
            SetStyle(false);
        }

        /// <summary>
        /// Selected items take MainColor as background with light text; unselected ones swap those
        /// two. The keys MainColor and BadgeUnselectedColor must exist in the current application's
        /// resources and hold Color values, or the cast fails.
        /// </summary>
        public void SetStyle(bool isSelected)
        {
            if (isSelected)
            {
                BackgroundColor = (Color)Common.CoreStandard.ApplicationBase.Current.Resources["MainColor"];
                TextColor = Color.FromHex("F6F7F8");
                BadgeColor = Color.FromHex("#00A651");
            }
            else
            {
                BackgroundColor = Color.FromHex("F6F7F8");
                TextColor = (Color)Common.CoreStandard.ApplicationBase.Current.Resources["MainColor"];
                BadgeColor = (Color)Common.CoreStandard.ApplicationBase.Current.Resources["BadgeUnselectedColor"];
            }
        }
    }
}
