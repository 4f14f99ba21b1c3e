/*
 * Models one performer row while a resolution is being edited. A row is built either from a User,
 * which makes a new performer with no responsibility or approval, or from an existing
 * ResolutionViewModel, whose performer fields are copied and which is marked not new. Three flags
 * drive derived display values. IsResponsible picks a red or gray user icon, NeedApprove picks a
 * red or gray letter icon, and IsNew picks a transparent or gray background. The derived values
 * are assigned only inside the flag setters, so they follow the flags only when the flags are
 * changed through the properties.
 */
using DM.Model;
using DM.Repository;
using DM.Tools;
using Xamarin.Forms;
using Common.CoreStandard.ViewModel;

namespace DM.ViewModel
{
    public class ResolutionPerformerViewModel : BaseViewModel
    {
        string _id;
        string _name;
        bool _isResponsible;
        string _responsibleImage;
        bool _needApprove;
        string _controlImage;
        bool _isNew;
        Color _controlBackgroundColor;

        /// <summary>
        /// With this constructor no flag setter runs. ResponsibleImage, ControlImage and
        /// ControlBackgroundColor keep their defaults until a flag is set.
        /// </summary>
        public ResolutionPerformerViewModel()
        {

        }

        public ResolutionPerformerViewModel(User user)
        {
            Id = user.Id;
            Name = user.Name;
            // The flags are assigned even when the value is false, so their setters run and fill
            // in the icons and background.
            IsResponsible = false;
            NeedApprove = false;
            IsNew = true;
        }

        public ResolutionPerformerViewModel(ResolutionViewModel resolution)
        {
            Id = resolution.PerformerId;
            Name = resolution.Performer;
            IsResponsible = resolution.IsResponsible;
            NeedApprove = resolution.NeedApprove;
            // IsNew set to false gives a gray background, which sets performers already on the
            // resolution apart from ones added as new (transparent).
            IsNew = false;
        }

        public string Id
        {
            get { return _id; }
            set { SetPropertyChanged(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetPropertyChanged(ref _name, value); }
        }

        public bool IsResponsible
        {
            get { return _isResponsible; }
            set
            {
                SetPropertyChanged(ref _isResponsible, value);
                // Swaps the icon whenever responsibility changes. For example, setting true shows
                // "user_red.png" and setting false again shows "user_gray.png".
                ResponsibleImage = _isResponsible ? "user_red.png" : "user_gray.png";
            }
        }

        public string ResponsibleImage
        {
            get { return _responsibleImage; }
            set { SetPropertyChanged(ref _responsibleImage, value); }
        }

        public bool NeedApprove
        {
            get { return _needApprove; }
            set
            {
                SetPropertyChanged(ref _needApprove, value);
                ControlImage = _needApprove ? "k_letter_red.png" : "k_letter_gray.png";
            }
        }

        public string ControlImage
        {
            get { return _controlImage; }
            set { SetPropertyChanged(ref _controlImage, value); }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                SetPropertyChanged(ref _isNew, value);
                // Only new performers get a transparent background.
                ControlBackgroundColor = _isNew ? Color.Transparent : Color.Gray;
            }
        }

        public Color ControlBackgroundColor
        {
            get { return _controlBackgroundColor; }
            set { SetPropertyChanged(ref _controlBackgroundColor, value); }
        }
    }
}
