/*
 * A list cell that hosts a comment editor. While shown, it moves keyboard focus into or out of
 * newMessageEditor when ApplicationBase sends focus or unfocus messages. A tap runs the bound view
 * model's add-comment command with its current comment.
 */
using System;
using Common.CoreStandard;
using DM.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DM.Properties;

namespace DM.View.Cell
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AddCommentViewCell : ViewCell
    {
        public AddCommentViewCell()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscriptions key on this cell as subscriber and are removed when the cell disappears.
            MessagingCenter.Subscribe<ApplicationBase>(this, "FocusCommentAction", sender => {
                // Only messages sent with an ApplicationBase sender reach this handler, and the
                // sender itself is ignored.
                this.newMessageEditor.Focus();
            });

            MessagingCenter.Subscribe<ApplicationBase>(this, "UnfocusCommentAction", sender => {
                this.newMessageEditor.Unfocus();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The message names and sender type must match the Subscribe calls exactly, or those
            // callbacks stay registered.
            MessagingCenter.Unsubscribe<ApplicationBase>(this, "FocusCommentAction");
            MessagingCenter.Unsubscribe<ApplicationBase>(this, "UnfocusCommentAction");
        }

        void onAddCommentTapped (object sender, EventArgs e)
        {
            AddCommentViewModel vm = (AddCommentViewModel)this.BindingContext;
            // A null BindingContext skips the command. A context of any other type makes the cast
            // throw.
            vm?.AddCommentCommand.Execute(vm.Comment);
        }
    }
}
