/*
 * Writes timestamped entries to the SimpleLogger plugin and lets the user export the whole log.
 * UploadLogActions offers copy to clipboard, save to a file or send by email, and shows a toast
 * when the chosen action fails. Saving and emailing both go through SaveInFile, which writes all
 * log content into a file named after the first log file, in the documents folder.
 * SendLastLogAsAttachment resolves the same path without rewriting it and uploads it through
 * AttachmentHelper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.CoreStandard.Properties;
using Plugin.Messaging;
using Plugin.SimpleLogger;
using Plugin.SimpleLogger.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public static class LogHelper
    {
        public static void Init()
        {
            CrossSimpleLogger.Current.Configure("itlog", 1, 500, LogLevel.Warning);
        }

        public static void WriteToLog(string eventName, string parameters = "", string additional = "")
        {
            // Logging can be switched off at runtime through Settings, in which case calls return
            // without formatting anything.
            if (!Settings.IsLoggingEnabled)
            {
                return;
            }
            // Entries begin with the local time as day.month.year
            // hours:minutes:seconds:milliseconds, followed by the event name and parameters, with
            // " - additional" added when additional is not empty.
            var logValue = string.Format("({0:dd.MM.yyyy HH:mm:ss:fff}) {1}: {2}", DateTime.Now, eventName, parameters);
            if (!string.IsNullOrEmpty(additional))
            {
                logValue += " - " + additional;
            }
            CrossSimpleLogger.Current.Info(logValue);
        }

        public static async void UploadLogActions()
        {
            var result = await UserDialogs.Instance.ActionSheetAsync(Resources.LogUpload, Resources.Cancel, null, null, Resources.CopyToClipboard, Resources.SaveInFile, Resources.SendByEmail);
            // Cancel returns without any message; any other answer that matches none of the three
            // actions leaves isSuccess false and shows the error toast.
            if (result == Resources.Cancel)
            {
                return;
            }
            bool isSuccess = false;
            if (result == Resources.CopyToClipboard)
            {
                isSuccess = await copyToClipboard();
            }
            else if (result == Resources.SaveInFile)
            {
                isSuccess = await saveInFile();
            }
            else if (result == Resources.SendByEmail)
            {
                isSuccess = await sendByEmail();
            }
            if (!isSuccess)
            {
                UserDialogs.Instance.Toast(Resources.UploadLogError);
            }
        }

        private static async Task<bool> copyToClipboard()
        {
            // Any clipboard failure is reported as false instead of being thrown.
            try
            {
                await Clipboard.SetTextAsync(CrossSimpleLogger.Current.GetAllLogContent());
                return true;
            }
            catch
            {
                return false;
            }

        }

        private static async Task<bool> saveInFile()
        {
            var filePath = await SaveInFile();
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            string destination;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    destination = filePath;
                    break;
                case Device.iOS:
                    // On iOS a fixed folder label is shown instead of the file path.
                    destination = "Documents (iTunes)";
                    break;
                default:
                    destination = filePath;
                    break;
            }
            UserDialogs.Instance.Alert(Resources.FileSavedIn + " " + destination);
            return true;
        }

        internal static async Task<string> SaveInFile()
        {
            // The exported file takes the name of the first file the logger reports and is
            // replaced on each export.
            var fileName = CrossSimpleLogger.Current.GetLogFiles()[0];
            var logContent = CrossSimpleLogger.Current.GetAllLogContent();
            var destinationFolder = DependencyService.Get<IFileSystemHelper>().GetDocumentsFolderPath();
            return await FileHelper.CreateTextFile(fileName, logContent, destinationFolder);
        }

        private static async Task<bool> sendByEmail()
        {
            var filePath = await SaveInFile();
            // The message is built with no recipients, so the user picks them in the mail app.
            return sendFileOnEmail(filePath);
        }
        
        public static async Task<bool> SendLastLogAsAttachment(string appId)
        {
            var fileName = CrossSimpleLogger.Current.GetLogFiles()[0];
            var logContent = CrossSimpleLogger.Current.GetAllLogContent();
            var destinationFolder = DependencyService.Get<IFileSystemHelper>().GetDocumentsFolderPath();
            // Unlike SaveInFile, this only resolves the path with OpenIfExists and does not write
            // the current log content into the file.
            var filePath = await FileHelper.GetFilePath(fileName, logContent, destinationFolder);
            return await AttachmentHelper.Upload("WEBAPPS", appId, filePath, "");
        }

        /// <summary>
        /// Создаёт почтовое сообщение с прикреплённым файлом
        /// </summary>
        /// <param name="filePath">Путь к файлу на устройстве</param>
        /// <param name="recipients">Перечень получателей</param>
        /// <returns>True, если сообщение передано на отправку, False - если путь пуст или отправка почты недоступна</returns>
        private static bool sendFileOnEmail(string filePath, IEnumerable<string> recipients = null)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            var emailMessenger = CrossMessaging.Current.EmailMessenger;
            if (!emailMessenger.CanSendEmail)
            {
                return false;
            }
            var email = new EmailMessageBuilder()
              .Subject(Resources.MobileEventsLog + " " + ApplicationBase.Current.AppName)
              .WithAttachment(filePath, "text/plain")
              .Build();
            if (recipients != null)
            {
                email.Recipients.AddRange(recipients);
            }
            emailMessenger.SendEmail(email);
            return true;
        }
    }
}
