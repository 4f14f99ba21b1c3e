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
            // Subscriptions key on ApplicationBase.Current as sender, so only messages sent from
            // that instance reach this cell; each appearance adds another subscription.
            MessagingCenter.Subscribe<ApplicationBase>(ApplicationBase.Current, "FocusCommentAction", sender => {
                this.newMessageEditor.Focus();
            });

            MessagingCenter.Subscribe<ApplicationBase>(ApplicationBase.Current, "UnfocusCommentAction", sender => {
                this.newMessageEditor.Unfocus();
            });
        }

        void onAddCommentTapped (object sender, EventArgs e)
        {
            // The cast throws if BindingContext is another type; a null context skips the command.
            AddCommentViewModel vm = (AddCommentViewModel)this.BindingContext;
            vm?.AddCommentCommand.Execute(vm.Comment);
        }
    }
}
