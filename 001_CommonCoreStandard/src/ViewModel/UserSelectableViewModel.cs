using System;
using System.Linq;
using Common.CoreStandard.Model;
using Common.CoreStandard.Tools;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// A user in the multi-choice lists: the user's data plus whether the row is checked.
	/// </summary>
	public class UserSelectableViewModel : BaseViewModel
	{
		private const string CheckImageName = "check_mark.png";

		private bool _isSelected;

		public UserSelectableViewModel(User user)
		{
			Id = user.Id;
			Name = user.Name;
			PhotoUrl = user.PhotoUrl;
			// A user without a colour of his own gets a random avatar colour, kept for the life of
			// this row.
			Color = string.IsNullOrEmpty(user.Color) ? ColorService.ChooseAvatarColor() : user.Color;
		}

		public string Id { get; }

		public string Name { get; }

		/// <summary>
		/// Surname and initials ("Surname N.P."), for the tokens and the strip of chosen users.
		/// </summary>
		public string ShortName
		{
			get
			{
				if (string.IsNullOrWhiteSpace(Name))
				{
					return Name;
				}

				var parts = Name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				if (parts.Length == 1)
				{
					return parts[0];
				}

				return parts[0] + " " + string.Concat(parts.Skip(1).Select(p => p.Substring(0, 1) + "."));
			}
		}

		/// <summary>
		/// Avatar colour as a hex string.
		/// </summary>
		public string Color { get; }

		public string PhotoUrl { get; }

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (SetPropertyChanged(ref _isSelected, value))
				{
					OnPropertyChanged(nameof(CheckImage));
				}
			}
		}

		/// <summary>
		/// The check mark of a chosen row; nothing for the others.
		/// </summary>
		public string CheckImage
		{
			get { return IsSelected ? CheckImageName : null; }
		}

		public User ToUser()
		{
			return new User
			{
				Id = Id,
				Name = Name,
				Color = Color,
				PhotoUrl = PhotoUrl
			};
		}
	}
}
