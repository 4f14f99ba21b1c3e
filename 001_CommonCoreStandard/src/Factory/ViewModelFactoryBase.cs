/*
 * Keeps one view model per key. The first request for a key builds the view model, either through
 * the given activator or through a constructor that takes the key, and later requests return that
 * same cached instance until Reset empties the cache.
 */
using System;
using System.Collections.Generic;
using Common.CoreStandard.ViewModel;
using Acr.UserDialogs;

namespace Common.CoreStandard.Factory
{
    public class ViewModelFactoryBase<TKey, TViewModel> : IViewModelFactory<TKey, TViewModel> where TViewModel : BaseViewModel
    {
        protected readonly Dictionary<TKey, TViewModel> Cache = new Dictionary<TKey, TViewModel>();

        public virtual TViewModel GetViewModel(TKey key)
        {
            return GetViewModel(key, null);
        }

        public TViewModel GetViewModel(TKey key, Func<TViewModel> activator)
        {
            // A null key only shows a toast; the method does not return here and keeps going.
            if (key == null) UserDialogs.Instance.Toast("Хаб не определен");
            if (Cache.ContainsKey(key))
            {
                return Cache[key];
            }

            // The default activator needs TViewModel to have a public constructor that accepts the
            // key; otherwise Activator.CreateInstance throws.
            activator = activator ?? (() => (TViewModel)Activator.CreateInstance(typeof(TViewModel), key));

            var result = activator();

            Cache[key] = result;
            return result;
        }

        public void Reset()
        {
            Cache.Clear();
        }
    }
}
