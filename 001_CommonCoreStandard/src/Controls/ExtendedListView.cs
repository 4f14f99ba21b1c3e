/*
 * ListView subclass that exposes a ScrolledToBottom event but does not detect scrolling itself;
 * some other code must call OnScrolledToBottom to raise it.
 */
using System;

using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
    public class ExtendedListView : ListView
    {
        #region Delegates

        public event Action ScrolledToBottom;

        #endregion

        #region Constructors

        public ExtendedListView() : base()
        {

        }

        public ExtendedListView(ListViewCachingStrategy listViewCachingStrategy) : base(listViewCachingStrategy)
        {

        }

        #endregion

        #region Public Methods

        public void OnScrolledToBottom()
        {
            // With no subscribers, the null-conditional call does nothing.
            ScrolledToBottom?.Invoke();
        }

        #endregion
    }
}
