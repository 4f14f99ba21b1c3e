/*
 * Holds the base page bound to ChooseUserViewModel and the event-args type that carries the chosen
 * user to OnUserChoosed handlers.
 */
using System;
using Common.CoreStandard.ViewModel;

namespace Common.CoreStandard.View
{
	public class ChooseUserPageXaml : BaseContentPage<ChooseUserViewModel>
	{
		public ChooseUserPageXaml ()
		{

		}
	}

    public class UserChooseEventArgs : EventArgs
    {
        public Common.CoreStandard.Model.User CurrentUser
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves CurrentUser null until it is set.
        /// </summary>
        public UserChooseEventArgs()
        {
        }

        public UserChooseEventArgs(Common.CoreStandard.Model.User user)
        {
            CurrentUser = user;
        }
    }
}
