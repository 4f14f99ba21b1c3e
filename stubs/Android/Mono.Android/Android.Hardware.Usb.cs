// Stand-in for the Android.Hardware.Usb part of Mono.Android (Xamarin.Android, not available here). A USB
// token is a device: the host lists the devices named in $DM_HOME/usb.json, an optional array of
// { "vendorId": 1003, "productId": 37633, "descriptorsFile": "token.bin" } (a relative path is taken from
// $DM_HOME); with no file there is no device. Opening a device opens its descriptors file: its descriptor is
// the connection's FileDescriptor and its bytes are the raw USB descriptors. RequestPermission grants the
// permission, as the user would, and broadcasts the answer to the pending intent's receivers.
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Newtonsoft.Json;

namespace Android.Hardware.Usb
{
    public class UsbManager : Java.Lang.Object
    {
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        private readonly string _home;
        private readonly HashSet<string> _granted = new HashSet<string>();

        internal UsbManager(string home)
        {
            _home = home;
        }

        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                var file = Path.Combine(_home, "usb.json");
                var configs = File.Exists(file)
                    ? JsonConvert.DeserializeObject<List<UsbDeviceConfig>>(File.ReadAllText(file))
                    : new List<UsbDeviceConfig>();
                var devices = new Dictionary<string, UsbDevice>();
                for (int i = 0; i < configs.Count; i++)
                {
                    var name = "/dev/bus/usb/001/" + (i + 2).ToString("000");
                    devices[name] = new UsbDevice(name, configs[i].VendorId, configs[i].ProductId,
                        Path.Combine(_home, configs[i].DescriptorsFile ?? ""));
                }
                return devices;
            }
        }

        public bool HasPermission(UsbDevice device)
        {
            lock (_granted)
            {
                return _granted.Contains(device.DeviceName);
            }
        }

        public void RequestPermission(UsbDevice device, PendingIntent pi)
        {
            lock (_granted)
            {
                _granted.Add(device.DeviceName);
            }
            var intent = new Intent(pi.Intent);
            intent.PutExtra(ExtraDevice, device);
            intent.PutExtra(ExtraPermissionGranted, true);
            Context.SendBroadcast(intent);
        }

        public UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            if (!HasPermission(device) || !File.Exists(device.DescriptorsFile))
            {
                return null;
            }
            return new UsbDeviceConnection(device.DescriptorsFile);
        }

        private class UsbDeviceConfig
        {
            public int VendorId { get; set; }

            public int ProductId { get; set; }

            public string DescriptorsFile { get; set; }
        }
    }

    public class UsbDevice : Java.Lang.Object
    {
        internal UsbDevice(string deviceName, int vendorId, int productId, string descriptorsFile)
        {
            DeviceName = deviceName;
            VendorId = vendorId;
            ProductId = productId;
            DescriptorsFile = descriptorsFile;
        }

        public string DeviceName { get; }

        public int VendorId { get; }

        public int ProductId { get; }

        internal string DescriptorsFile { get; }
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        private readonly FileStream _stream;

        internal UsbDeviceConnection(string descriptorsFile)
        {
            _stream = new FileStream(descriptorsFile, FileMode.Open, FileAccess.Read);
        }

        public int FileDescriptor => _stream.SafeFileHandle.DangerousGetHandle().ToInt32();

        public byte[] GetRawDescriptors()
        {
            var bytes = new byte[_stream.Length];
            _stream.Position = 0;
            _stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        protected override void Dispose(bool disposing)
        {
            _stream.Dispose();
            base.Dispose(disposing);
        }
    }
}
