// Stand-in for the Acr.UserDialogs package (not served here): the dialog service the app calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Toast(string message);
        void Toast(ToastConfig config);
        void Alert(string message, string title = null, string okText = null);
        void Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null);
        void Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        IProgressDialog Progress(ProgressDialogConfig config);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    /// <summary>
    /// Unlike the library's IProgressDialog, this one has no Show or IsShowing, so a caller can
    /// hide a dialog but cannot show it again or ask whether it shows.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        void Hide();
    }
}
