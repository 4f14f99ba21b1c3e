/*
 * A cell that, when its view is tapped anywhere, sends an "UnfocusCommentAction" message from the
 * current application to any subscribers.
 */
using Common.CoreStandard;
using System;
using Xamarin.Forms;

namespace DM.View.Cell
{
    public partial class CommentOutViewCell : ViewCell
    {
        public CommentOutViewCell()
        {
            InitializeComponent();
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += new EventHandler((s, e) =>
            {
                MessagingCenter.Send(ApplicationBase.Current, "UnfocusCommentAction");
            });
            // This runs after InitializeComponent, which builds View from the XAML.
            this.View.GestureRecognizers.Add(tgr);
        }
    }
}
