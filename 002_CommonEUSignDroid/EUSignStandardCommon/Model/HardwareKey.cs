namespace EUSignStandardCommon.Model
{
    /// <summary>
    /// A key on a device: the library's key media type and device indexes.
    /// </summary>
    public class HardwareKey : KeyBase
    {
        public int TypeIndex { get; set; }

        public int DeviceIndex { get; set; }
    }
}
