/*
 * Refreshes page details when the application base reports load progress or a loaded attachment.
 */
using System;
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

namespace DM.View {
    public partial class DocViewPage : DocViewPageXaml {
        private void applicationBase_FileLoadProgress(ApplicationBase sender, bool onlyDescription) {
            loadDetails(onlyDescription, false);
        }

        /// <summary>
        /// The resolution change is awaited first, so details reload only after it completes; the
        /// first argument here is fixed at true rather than forwarded.
        /// </summary>
        private async void applicationBase_AttachmentLoaded(ApplicationBase sender, int resolutionId) {
            await changeResolution(resolutionId);
            loadDetails(true, false);
        }
    }
}
