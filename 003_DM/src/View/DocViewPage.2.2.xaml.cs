using Xamarin.Forms;
using MR.Gestures;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Common.CoreStandard;
using DM.View.Cell;
using Plugin.NetStandardStorage;
using PdfView = Common.CoreStandard.Controls.PdfView;
using FFImageLoading.Forms;
using Acr.UserDialogs;

namespace DM.View
{
	public partial class DocViewPage : DocViewPageXaml
	{
	}
}
