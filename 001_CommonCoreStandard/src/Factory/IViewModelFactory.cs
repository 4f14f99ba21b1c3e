/*
 * Contract for getting view models by key, one overload taking an activator, plus Reset.
 */
using System;

namespace Common.CoreStandard.Factory
{
	public interface IViewModelFactory<TKey, TViewModel>
	{
		TViewModel GetViewModel(TKey key);

		TViewModel GetViewModel(TKey key, Func<TViewModel> activator);

		void Reset();
	}
}
