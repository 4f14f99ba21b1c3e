/*
 * Main launcher activity that hosts the Forms app returned by CreateApplication and opens for
 * browsable view intents with either of two custom data schemes. OnCreate sets the toolbar layout
 * and the popup plugin, runs the base setup, preloads a fixed list of native libraries, then
 * colors the status bar and swaps the splash theme for the app theme.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Android.Content;
using Common.CoreDroid;
using Common.CoreStandard;
using Common.CoreStandard.Interfaces;
using Android.Graphics;
using Plugin.LocalNotifications;

namespace DM.Droid
{
	/// <summary>
	/// SingleTop means a view intent that arrives while this activity is already on top goes to
	/// that activity instead of stacking a second one.
	/// </summary>
	[Activity(Label = "@string/app_name",
		Name = "com.it.smartmanager2018.MainActivity",
		Icon = "@drawable/icon",
		Theme = "@style/SM_IT_Theme.Splash",
		MainLauncher = true,
		LaunchMode = LaunchMode.SingleTop,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
		AlwaysRetainTaskState = true,
		StateNotNeeded = false)]
	[IntentFilter(new[] { global::Android.Content.Intent.ActionView, },
		Categories = new[] {
			global::Android.Content.Intent.CategoryBrowsable,
			global::Android.Content.Intent.CategoryDefault
		},
		DataScheme = "smartmanager.2018.itconfigs")]
	[IntentFilter(new[] { global::Android.Content.Intent.ActionView, },
		Categories = new[] {
			global::Android.Content.Intent.CategoryBrowsable,
			global::Android.Content.Intent.CategoryDefault
		},
		DataScheme = "smartmanager.2018.itconfig")]
	public class MainActivity : MainActivityBase
	{
		public override ApplicationBase CreateApplication() => new App();

		protected override void OnCreate(Bundle bundle)
		{
			// The toolbar layout and the popup plugin are set before base.OnCreate runs, and this
			// order keeps them ready for it.
			ToolbarResource = Resource.Layout.Toolbar;
			Rg.Plugins.Popup.Popup.Init(this, bundle);

			base.OnCreate(bundle);

			global::Common.EUSignDroid.IEUSignCP.PreLoadLibraries(new string[] {
				"cac", "cagui", "cspb", "cspe", "cspib", "ekc1",
				"euscp", "km.ekc1", "km.fs", "km", "ldapc",
				"osi", "pkif", "usb"
			});

			// The status bar color call exists only from API level 21, so older devices keep the
			// theme's default status bar.
			if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
			{
				Window.SetStatusBarColor(Android.Graphics.Color.ParseColor(ApplicationBase.Current.MainAppColorHex));
			}

			Window.SetBackgroundDrawableResource(Resource.Drawable.dm_background_Primary);
			// The Splash theme in the attribute covers startup, and AppTheme takes over once
			// creation is done.
			SetTheme(Resource.Style.AppTheme);
		}
	}
}
