/*
 * Gets location-tracking settings for a device, keyed by its MAC address, and posts coordinates to
 * a URL the caller supplies.
 */
using Common.CoreStandard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Common.CoreStandard.Repository
{
    public static class LocationRepository
    {
        public static Task<LocationTrackingParameters> GetTrackingParameters(string macAddress)
        {
            return WebServiceHelper.Execute<LocationTrackingParameters>(
                "GPS.LOGINDEVICE", new { uhdev = macAddress });
        }

        public static Task TrackLocation(int trackingId, double latitude, double longitude, string url)
        {
            // The coordinates go out as a list holding a single [latitude, longitude] pair.
            return WebServiceHelper.Post(url,
                new { propid = trackingId, o = new List<double[]> { new double[] { latitude, longitude } } });
        }
    }
}
