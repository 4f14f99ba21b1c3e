/*
 * Presents one comment in a thread: the author, date, message and agree status copied from a
 * Comment, plus display values derived from them. The status string drives the icon, the icon
 * column width and the background colour. IsMy compares the author with the signed-in user id in
 * Settings to choose between incoming and outgoing colours.
 */
using System;
using Common.CoreStandard;
using Common.CoreStandard.Helpers;
using DM.Model;
using Xamarin.Forms;

namespace DM.ViewModel
{
    public class CommentViewModel : DetailViewModel
    {
        public CommentViewModel()
        {
        }

        public CommentViewModel(Comment comment)
        {
            UserId = comment.UserId;
            UserName = comment.UserName;
            // DateTime.MinValue means no date and is shown as empty. Any other date is formatted
            // as day.month.two-digit-year hours:minutes.
            Date = comment.Date != DateTime.MinValue ? comment.Date.ToString("dd.MM.yy HH:mm") : string.Empty;
            Message = comment.Message;
            Status = comment.IsAgree;
        }

        private string _userId;
        public string UserId 
        {
            get => _userId;
            set => SetPropertyChanged(ref _userId, value);
        }

        private string _userName;
        public string UserName 
        {
            get => _userName;
            set => SetPropertyChanged(ref _userName, value);
        }

        private string _userPhoto;
        public string UserPhoto 
        {
            // Falls back to user_photo.png when the photo was never set.
            get => _userPhoto ?? "user_photo.png";
            set
            {
                var userPhoto = "user_photo.png";
                if (!string.IsNullOrEmpty(value))
                {
                    // A non-empty value is turned into a URL with GetContentFileUrl; null or empty
                    // gives the placeholder.
                    userPhoto = value.GetContentFileUrl();
                }
                SetPropertyChanged(ref _userPhoto, userPhoto);
            }
        }

        private string _date;
        public string Date 
        {
            get => _date;
            set => SetPropertyChanged(ref _date, value);
        }

        private string _message;
        public string Message 
        {
            get => _message;
            set => SetPropertyChanged(ref _message, value);
        }

        private string _status;
        public string Status 
        {
            get => _status;
            set => SetPropertyChanged(ref _status, value);
        }

        /// <summary>
        /// Compares ignoring case. UserId must not be null, because Equals is called on it.
        /// </summary>
        public bool IsMy => UserId.Equals(Common.CoreStandard.Helpers.Settings.UserId, StringComparison.OrdinalIgnoreCase);

        public string StatusImage
        {
            get
            {
                if (string.IsNullOrEmpty(Status))
                {
                    return "";
                }

                // Only "+" counts as agreed; any other non-empty status, such as "-", shows
                // failed.png.
                return Status == "+" ? "succeed.png" : "failed.png";
            }
        }

        public double StatusColumnWidth => string.IsNullOrEmpty(StatusImage) ? 0 : 40;
        public bool HasStatus => !string.IsNullOrEmpty(StatusImage);

        public Color BackgroundColor
        {
            get
            {
                // Status colours win over authorship. Without a "+" or "-" status, the colour is
                // CommentInColor for other people's comments and CommentOutColor for the user's
                // own.
                if (Status == "+")
                {
                    return Color.FromHex("#C9FFC9");
                }
                if (Status == "-")
                {
                    return Color.FromHex("#FFE8E8");
                }
                if (!IsMy)
                {
                    return (Color)ApplicationBase.Current.Resources["CommentInColor"];
                }
                return (Color)ApplicationBase.Current.Resources["CommentOutColor"];
            }
        }

    }
}
