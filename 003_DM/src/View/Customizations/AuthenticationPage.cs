/*
 * Subclasses the shared authentication page to set its view model's logo image before the base
 * load logic runs.
 */
using Common.CoreStandard.View;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Xamarin.Forms;

namespace DM.View.Customizations
{
	public class AuthenticationPage : Common.CoreStandard.View.AuthenticationPage
	{
        protected  override async void OnLoaded()
        { 
            ViewModel.LogoImage = "logo_icon_300.png";

            // This runs after the assignment, so base loading code that reads LogoImage sees this
            // file name.
            base.OnLoaded();
        }
    }
}
