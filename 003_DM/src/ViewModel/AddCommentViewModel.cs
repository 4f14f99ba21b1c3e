/*
 * Holds the text of a new comment and the command that submits it. Changes to the text raise
 * notifications through the base class, so a bound view stays in step.
 */
using System.Windows.Input;

namespace DM.ViewModel
{
    public class AddCommentViewModel : DetailViewModel
    {
        public AddCommentViewModel(ICommand addCommentCommand) 
        {
            AddCommentCommand = addCommentCommand;
        }
        
        
        private string _comment;
        /// <summary>
        /// Starts true, and nothing in this class sets it otherwise, so only callers change it.
        /// </summary>
        private bool _isInited = true;

        public bool IsInited
        {
            get { return _isInited; }
            set { SetPropertyChanged(ref _isInited, value); }
        }
        
        public string Comment 
        {
            get { return _comment; }
            set { SetPropertyChanged(ref _comment, value); }
        }

        public ICommand AddCommentCommand { get; }
    }
}
