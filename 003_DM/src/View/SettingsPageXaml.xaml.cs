using Xamarin.Forms;
using Common.CoreStandard.Extensions;
using Common.CoreStandard.ViewModel;
using Xamarin.Essentials;
using Plugin.NetStandardStorage;

using Common.SharedSource.Extensions;
using Common.CoreStandard.ViewModel.Blank.TableView;
using DM.ViewModel;
using Common.CoreStandard.Manager;
using Plugin.NetStandardStorage.Abstractions.Types;
using Common.CoreStandard.Abstractions.Database;
using Common.CoreStandard.Common;
using Common.CoreStandard.Dependency;
using Common.CoreStandard.Application;
using Common.CoreStandard.ViewModel.Blank.Other.Device;
using Newtonsoft.Json;
using Common.CoreStandard.ViewModel.Blank;
using FFImageLoading.Forms;
using MR.Gestures;
using FFImageLoading;
using DM.View.Customizations;
using DM.Extensions;
namespace DM.View
{
    /// <summary>
    /// Settings page bound to SettingsViewModel through the generic base page, which supplies its
    /// view model type. No behaviour is added here, so anything the page shows or does comes from
    /// the base page and the view model.
    /// </summary>
    public class SettingsPageXaml : BaseContentPage<SettingsViewModel>
    {
        /// <summary>
        /// The constructor is left empty; any setup the base constructor does still runs before
        /// this body.
        /// </summary>
        public SettingsPageXaml()
        {
        }        
    }

}
