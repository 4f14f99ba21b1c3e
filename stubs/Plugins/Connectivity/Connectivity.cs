// Stand-in for the Xam.Plugin.Connectivity package (not served here): network state from this machine's interfaces and a real TCP connect.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new TcpConnectivity();
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }

    internal class TcpConnectivity : IConnectivity
    {
        /// <summary>
        /// True while any interface is up; the loopback one counts, since the server may be on
        /// this machine.
        /// </summary>
        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up
            || i.NetworkInterfaceType == NetworkInterfaceType.Loopback);

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    var finished = await Task.WhenAny(connect, Task.Delay(msTimeout));
                    if (finished != connect)
                    {
                        // The late failure of the abandoned attempt is observed and dropped.
                        _ = connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                        return false;
                    }
                    await connect;
                    return client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
