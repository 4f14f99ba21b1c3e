/*
 * Settings page bound to SettingsViewModel through the generic BaseContentPage; it declares only
 * an empty constructor, so all its behavior comes from the base class.
 */
using Xamarin.Forms;
using Common.CoreStandard.ViewModel;
using Xamarin.Essentials;
using Plugin.NetStandardStorage;

using DM.ViewModel;
using Plugin.NetStandardStorage.Abstractions.Types;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using MR.Gestures;
using FFImageLoading;
using DM.View.Customizations;
namespace DM.View
{
    public class SettingsPageXaml : BaseContentPage<SettingsViewModel>
    {
        public SettingsPageXaml()
        {
        }        
    }

}
