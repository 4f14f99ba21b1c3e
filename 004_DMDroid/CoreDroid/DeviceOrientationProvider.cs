// Common.CoreDroid (the project's Android base library, missing from the repository): the device's
// orientation; this host's screen is a phone in portrait.
using Common.CoreStandard.Interfaces;

namespace Common.CoreDroid
{
    public class DeviceOrientationProvider : IDeviceOrientationProvider
    {
        public DeviceOrientation GetOrientation()
        {
            return DeviceOrientation.Portrait;
        }
    }
}
