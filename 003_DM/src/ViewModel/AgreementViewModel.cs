/*
 * Wraps one Agreement record (name, post, agreed flag, date, version and comment) for display. The
 * constructor copies these fields, and an icon name and detail lines are derived from them.
 */
using DM.Model;
using System;

namespace DM.ViewModel
{
    public class AgreementViewModel : DetailViewModel
    {
        public AgreementViewModel()
        {

        }

        public AgreementViewModel(Agreement agreement)
        {
            Name = agreement.Name;
            Post = agreement.Post;
            IsAgreed = agreement.IsAgreed;
            Date = agreement.Date;
            Version = agreement.Version;
            Comment = agreement.Comment;
        }

        private string _name;
        public string Name
        {
            get => _name;
            set => SetPropertyChanged(ref _name, value);
        }

        private string _post;
        public string Post
        {
            get => _post;
            set => SetPropertyChanged(ref _post, value);
        }

        private bool _isAgreed;
        public bool IsAgreed
        {
            get => _isAgreed;
            set => SetPropertyChanged(ref _isAgreed, value);
        }

        /// <summary>
        /// succeed.png when agreed, failed.png otherwise.
        /// </summary>
        public string StatusImage => IsAgreed ? "succeed.png" : "failed.png";

        public string SuccessDetails => Date + " " + Comment;
        /// <summary>
        /// HTML text made of a red "not agreed" label, the date, a fixed "version 1" label and the
        /// comment. The Version property is not read here.
        /// </summary>
        public string FailDetails   => "<font color=\"red\">Не узгоджено. </font>" + Date + "(Версія 1)<br>Коментар: " + Comment;

        private string _date;
        public string Date
        {
            get => _date;
            set => SetPropertyChanged(ref _date, value);
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            set { SetPropertyChanged(ref _version, value); }
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set { SetPropertyChanged(ref _comment, value); }
        }
    }
}
