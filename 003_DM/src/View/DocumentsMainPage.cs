using System;
using System.Collections.Generic;
using Common.CoreStandard;
using Common.CoreStandard.ViewModel;
using DM.ViewModel;
using Xamarin.Forms;

namespace DM.View
{
    /// <summary>
    /// Main page after sign-in: the folder menu as master and the document list as detail. It
    /// opens a document, the settings and a new task when the other pages ask for them.
    /// </summary>
    public class DocumentsMainPage : BaseMasterDetailPage
    {
        private readonly DocsListPage _docsListPage;

        public DocumentsMainPage()
        {
            // The master page must have a title before it is set.
            Master = new MenuPage { Title = " " };

            _docsListPage = new DocsListPage();
            _docsListPage.OnMenuClicked += onMenuClicked;
            Detail = _docsListPage;

            SubscribeToMessages();
        }

        /// <summary>
        /// Called before this page is replaced or the user logs out, so that the dropped page
        /// no longer opens anything.
        /// </summary>
        public void UnsubscribeMessages()
        {
            UnsubscribeFromMessages();
        }

        protected override void SubscribeToMessages()
        {
            // Documents with a task id are opened by the id, the others by their key values.
            MessagingCenter.Subscribe<ApplicationBase, int>(this, "DocumentClickedAction", async (sender, taskId) =>
            {
                await Navigation.PushModalAsync(new DocViewPage(taskId));
            });

            MessagingCenter.Subscribe<ApplicationBase, Dictionary<string, string>>(this, "DocumentClickedAction", async (sender, values) =>
            {
                await Navigation.PushModalAsync(new DocViewPage(values["ARSO"], values["KEYVALUE"], values["KIDCOPY"]));
            });

            // Settings and the new task page close themselves with PopModalAsync.
            MessagingCenter.Subscribe<ApplicationBase>(this, "OpenSettingsAction", async (sender) =>
            {
                await Navigation.PushModalAsync(new NavigationPage(new SettingsPage()));
            });

            MessagingCenter.Subscribe<ApplicationBase>(this, "OpenAddTaskAction", async (sender) =>
            {
                await Navigation.PushModalAsync(new NavigationPage(new AddTaskPage(new AddResolutionViewModel())));
            });

            // On a phone the menu covers the list, so it is closed once a folder is chosen.
            MessagingCenter.Subscribe<ApplicationBase, int>(this, "FolderClickedAction", (sender, count) =>
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    IsPresented = false;
                }
            });
        }

        public override void UnsubscribeFromMessages()
        {
            MessagingCenter.Unsubscribe<ApplicationBase, int>(this, "DocumentClickedAction");
            MessagingCenter.Unsubscribe<ApplicationBase, Dictionary<string, string>>(this, "DocumentClickedAction");
            MessagingCenter.Unsubscribe<ApplicationBase>(this, "OpenSettingsAction");
            MessagingCenter.Unsubscribe<ApplicationBase>(this, "OpenAddTaskAction");
            MessagingCenter.Unsubscribe<ApplicationBase, int>(this, "FolderClickedAction");
        }

        private void onMenuClicked(object sender, EventArgs e)
        {
            IsPresented = !IsPresented;
        }
    }
}
