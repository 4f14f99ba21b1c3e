/*
 * Declares a page typed on AddResolutionViewModel; its constructor passes the caller's view model
 * to the generic base page and does nothing else, so all page behaviour comes from that base.
 */
using Common.CoreStandard.ViewModel;
using DM.Model;
using DM.ViewModel;
using Xamarin.Forms;
using Acr.UserDialogs;
using Common.EUSignStandard;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Rg.Plugins.Popup.Services;

namespace DM.View
{
    public class AddTaskPageXaml : BaseContentPage<AddResolutionViewModel>
    {
        public AddTaskPageXaml(AddResolutionViewModel addResolutionViewModel) : base(addResolutionViewModel)
        {
        }
    }
}
