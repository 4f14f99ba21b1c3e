// Stand-in for the Acr.UserDialogs package (not served here): the settings and results of its dialogs.
using System;

namespace Acr.UserDialogs
{
    public enum ToastPosition
    {
        Top,
        Bottom
    }

    public enum InputType
    {
        Default,
        Password
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public ToastPosition Position { get; set; } = ToastPosition.Bottom;
    }

    public class AlertConfig
    {
        public string Message { get; set; }
        public string OkText { get; set; }
    }

    public class ConfirmConfig
    {
        public string Message { get; set; }
        /// <summary>
        /// OkText and CancelText start as null here, while the library's ConfirmConfig starts them
        /// at its default texts; ConfirmAsync here fills in OK and Cancel.
        /// </summary>
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Action<bool> OnAction { get; set; }
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public string CancelText { get; set; }
        public Action OnCancel { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }
}
