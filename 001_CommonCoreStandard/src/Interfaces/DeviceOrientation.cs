/*
 * Screen orientation of the device; Undefined is the default value.
 */
namespace Common.CoreStandard.Interfaces
{
	public enum DeviceOrientation
	{
		Undefined,
		Portrait,
		Landscape
	}
}
