// Common.CoreDroid (the project's Android base library, missing from the repository): the device's
// orientation, from the size of its screen (DM_SCREEN on this host).
using Common.CoreStandard.Interfaces;
using Xamarin.Forms;

namespace Common.CoreDroid
{
    public class DeviceOrientationProvider : IDeviceOrientationProvider
    {
        public DeviceOrientation GetOrientation()
        {
            var size = Device.Info.ScaledScreenSize;
            return size.Width > size.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }
    }
}
