/*
 * Base of the view models: properties store through SetPropertyChanged, which raises
 * PropertyChanged only on a real change, and IsBusy also raises IsNotBusy, which reads the same
 * field.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Common.CoreStandard.ViewModel
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		private bool _isBusy;
		private string _title;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (SetPropertyChanged(ref _isBusy, value))
					OnPropertyChanged(nameof(IsNotBusy));
			}
		}

		public bool IsNotBusy
		{
			get { return !_isBusy; }
		}

		public string Title
		{
			get { return _title; }
			set { SetPropertyChanged(ref _title, value); }
		}

		protected bool SetPropertyChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// The default comparer handles null and value types alike; setting IsBusy to true
			// twice returns false the second time and raises nothing.
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;

			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
