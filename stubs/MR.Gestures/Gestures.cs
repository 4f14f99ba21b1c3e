// Stand-in for the MR.Gestures package (not served here): a ListView and a ViewCell that raise the gesture events from Forms' taps.
using System;

namespace MR.Gestures
{
    public class TapEventArgs : EventArgs
    {
    }

    public class LongPressEventArgs : EventArgs
    {
    }

    public class ListView : Xamarin.Forms.ListView
    {
        public ListView()
        {
            ItemTapped += (sender, e) => Tapping?.Invoke(this, new TapEventArgs());
        }

        public event EventHandler<TapEventArgs> Tapping;
    }

    public class ViewCell : Xamarin.Forms.ViewCell
    {
        public ViewCell()
        {
            Tapped += (sender, e) => Tapping?.Invoke(this, new TapEventArgs());
        }

        public event EventHandler<TapEventArgs> Tapping;
        public event EventHandler<LongPressEventArgs> LongPressing;

        /// <summary>
        /// A long press on the cell: the console host calls this.
        /// </summary>
        public void RaiseLongPressing()
        {
            LongPressing?.Invoke(this, new LongPressEventArgs());
        }
    }
}
