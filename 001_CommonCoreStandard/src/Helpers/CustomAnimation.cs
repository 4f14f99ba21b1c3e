/*
 * Animates a colour on a visual element by interpolating between two colours and passing each step
 * to a callback, and exposes the run as an awaitable task. CancelAnimation stops it through the
 * shared animation name "ColorTo".
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public static class CustomAnimation
    {
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            // Each channel moves linearly as t goes from 0 to 1; for example, halfway from black
            // to white gives RGB 0.5, 0.5, 0.5 with alpha unchanged.
            Func<double, Color> transform = (t) =>
              Color.FromRgba(fromColor.R + t * (toColor.R - fromColor.R),
                             fromColor.G + t * (toColor.G - fromColor.G),
                             fromColor.B + t * (toColor.B - fromColor.B),
                             fromColor.A + t * (toColor.A - fromColor.A));
            return ColorAnimation(self, "ColorTo", transform, callback, length, easing);
        }

        public static void CancelAnimation(this VisualElement self)
        {
            self.AbortAnimation("ColorTo");
        }

        static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback,
            uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            // Frames come every 16 ms over length ms (250 by default), with linear easing unless
            // another easing is given. The task completes with the finished callback's cancelled
            // flag, so it yields true when the animation is aborted.
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }
    }
}
