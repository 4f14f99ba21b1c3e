/*
 * Defines a Xamarin.Forms page whose generic base ties it to AdditionalInfoPageViewModel, adding
 * no behavior of its own.
 */
using Common.CoreStandard.ViewModel;
using DM.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration;


namespace DM.View
{
	public class AdditionalInfoPageXaml : BaseContentPage<AdditionalInfoPageViewModel>
    {
        /// <summary>
        /// Does no work itself; construction runs only the base class's parameterless constructor.
        /// </summary>
        public AdditionalInfoPageXaml()
        {
        }
    }
}
