/*
 * Cell whose layout comes from compiled XAML; tapping its root view sends the
 * "UnfocusCommentAction" message through MessagingCenter, with the current application as sender,
 * for any subscriber to handle.
 */
using FFImageLoading.Work;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DM.View.Cell
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentInViewCell : ViewCell
    {
        public CommentInViewCell()
        {
            // This must run before the recognizer is attached, because it builds the View from
            // XAML that the gesture is added to.
            InitializeComponent();

            TapGestureRecognizer recognizer = new TapGestureRecognizer();
            recognizer.Tapped += (s, e) =>
            {
                MessagingCenter.Send<Common.CoreStandard.ApplicationBase>(Common.CoreStandard.ApplicationBase.Current, "UnfocusCommentAction");
            };
            this.View.GestureRecognizers.Add(recognizer);
        }
    }
}
