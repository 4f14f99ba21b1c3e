using EUSignStandardCommon.Model;

namespace EUSignStandardCommon
{
    /// <summary>
    /// A started secure connection: the local port whose gate leads to the gateway.
    /// </summary>
    public class ConnectionResult : EUResultBase
    {
        public ConnectionResult(int localPort)
        {
            Success = true;
            LocalPort = localPort;
        }

        public ConnectionResult(string error) : base(error)
        {
        }

        public ConnectionResult(EUError error) : base(error)
        {
        }

        public int LocalPort { get; set; }
    }
}
