// Stand-in for the Acr.UserDialogs package (not served here): the default dialogs, printed with UserDialogs.Print and answered with UserDialogs.Ask.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    internal class ConsoleUserDialogs : IUserDialogs
    {
        private ProgressDialog _loading;

        public void Toast(string message)
        {
            UserDialogs.Print("[toast] " + message);
        }

        /// <summary>
        /// Position is ignored here; the library shows the toast at the top or bottom as set.
        /// </summary>
        public void Toast(ToastConfig config)
        {
            Toast(config.Message);
        }

        /// <summary>
        /// okText is ignored here, unlike the library, whose alert shows it on its button.
        /// </summary>
        public void Alert(string message, string title = null, string okText = null)
        {
            UserDialogs.Print("[alert] " + withTitle(title, message));
        }

        public void Alert(AlertConfig config)
        {
            Alert(config.Message, null, config.OkText);
        }

        /// <summary>
        /// The task completes as soon as the line is printed, unlike the library's AlertAsync,
        /// which completes only when the user dismisses the alert.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public async void Confirm(ConfirmConfig config)
        {
            // The answer comes later; OnAction runs after it, as when the user taps a button.
            bool confirmed = await ConfirmAsync(config.Message, null, config.OkText, config.CancelText);
            config.OnAction?.Invoke(confirmed);
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            okText = okText ?? "OK";
            cancelText = cancelText ?? "Cancel";
            var answer = await UserDialogs.Ask($"[confirm] {withTitle(title, message)} (y = {okText}, n = {cancelText})");
            answer = answer?.Trim() ?? string.Empty;
            switch (answer.ToLowerInvariant())
            {
                case "y":
                case "yes":
                case "ok":
                case "1":
                    return true;
            }
            return string.Equals(answer, okText, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var options = new List<string>();
            if (buttons != null)
            {
                options.AddRange(buttons);
            }
            if (destructive != null)
            {
                options.Add(destructive);
            }
            if (cancel != null)
            {
                options.Add(cancel);
            }
            UserDialogs.Print("[choose] " + title);
            for (int i = 0; i < options.Count; i++)
            {
                UserDialogs.Print($"  {i + 1}. {options[i]}");
            }
            var answer = (await UserDialogs.Ask("Number of the choice:"))?.Trim();
            if (cancelToken.HasValue && cancelToken.Value.IsCancellationRequested)
            {
                return cancel;
            }
            if (int.TryParse(answer, out int number) && number >= 1 && number <= options.Count)
            {
                return options[number - 1];
            }
            // The text of an option is accepted too; anything else cancels.
            var chosen = options.Find(o => string.Equals(o, answer, StringComparison.OrdinalIgnoreCase));
            return chosen ?? cancel;
        }

        /// <summary>
        /// inputType is ignored here, so a Password prompt does not hide what is typed, while the
        /// library masks it.
        /// </summary>
        public async Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            var prompt = "[prompt] " + withTitle(title, message);
            if (!string.IsNullOrEmpty(placeholder))
            {
                prompt += $" ({placeholder})";
            }
            var answer = await UserDialogs.Ask(prompt);
            // The end of the input cancels the prompt.
            return new PromptResult(answer != null, answer ?? string.Empty);
        }

        /// <summary>
        /// onCancel and cancelText are ignored and onCancel never runs, unlike the library, which
        /// shows a cancel button that runs it.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            var dialog = new ProgressDialog(title, false);
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        /// <summary>
        /// CancelText and OnCancel of the config are ignored here as well.
        /// </summary>
        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ProgressDialog(config.Title, config.IsDeterministic);
            dialog.Show();
            return dialog;
        }

        public void ShowLoading(string title = null)
        {
            _loading?.Hide();
            _loading = new ProgressDialog(title, false);
            _loading.Show();
        }

        public void HideLoading()
        {
            _loading?.Hide();
            _loading = null;
        }

        private static string withTitle(string title, string message)
        {
            return string.IsNullOrEmpty(title) ? message : title + ": " + message;
        }

        private class ProgressDialog : IProgressDialog
        {
            private readonly bool _isDeterministic;
            private string _title;
            private int _percentComplete;
            private bool _isShowing;

            public ProgressDialog(string title, bool isDeterministic)
            {
                _title = title;
                _isDeterministic = isDeterministic;
            }

            public string Title
            {
                get => _title;
                set
                {
                    _title = value;
                    if (_isShowing)
                    {
                        UserDialogs.Print("[loading] " + _title);
                    }
                }
            }

            public int PercentComplete
            {
                get => _percentComplete;
                set
                {
                    // Only each new tenth is printed, so a download does not flood the console.
                    bool print = _isShowing && _isDeterministic && value / 10 != _percentComplete / 10;
                    _percentComplete = value;
                    if (print)
                    {
                        UserDialogs.Print($"[loading] {_title} {value}%");
                    }
                }
            }

            public void Show()
            {
                _isShowing = true;
                UserDialogs.Print("[loading] " + _title);
            }

            public void Hide()
            {
                _isShowing = false;
            }

            public void Dispose()
            {
                Hide();
            }
        }
    }
}
