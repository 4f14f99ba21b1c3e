/*
 * Reports the device's current screen orientation as a DeviceOrientation value.
 */
namespace Common.CoreStandard.Interfaces
{
	public interface IDeviceOrientationProvider
	{
		DeviceOrientation GetOrientation();
	}
}
