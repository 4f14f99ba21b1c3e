/*
 * Detail view model holding one bindable Text string, given to the constructor or set later, with
 * its setter going through SetPropertyChanged.
 */
using Common.CoreStandard.ViewModel;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class NoItemsViewModel : DetailViewModel
    {
        string _text;

        public NoItemsViewModel() { }

        public NoItemsViewModel(string text)
        {
            Text = text;
        }

        public string Text
        {
            get { return _text; }
            set { SetPropertyChanged(ref _text, value); }
        }
    }
}
