using Xamarin.Forms;
using MR.Gestures;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Common.CoreStandard;
using DM.View.Cell;
using Plugin.NetStandardStorage;
using PdfView = Common.CoreStandard.Controls.PdfView;
using DM.Model.ViewModels;
using DM.Model.Cell;
using Common.CoreStandard.Documents;
using Common.CoreStandard.Views;
using FFImageLoading.Forms;
using DM.Models;
using Acr.UserDialogs;

namespace DM.View
{
	public partial class DocViewPage : DocViewPageXaml
	{
	}
}
