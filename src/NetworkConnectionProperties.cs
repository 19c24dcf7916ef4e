namespace Elneto.Utilities
{
    /// <summary>
    /// How an adapter gets its IPv4 address, and its address, gateway and mask, as
    /// NetworkUtils.GetNetworkConnectionMethod finds them.
    /// </summary>
    public class NetworkConnectionProperties
    {
        public NetworkConnectionStatus ConnectionType { get; set; }
        public string IPAddress { get; set; }
        public string DefaultGateWay { get; set; }
        public string SubnetMask { get; set; }
    }
}
