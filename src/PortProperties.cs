namespace Elneto.Utilities
{
    /// <summary>
    /// The send and receive port ranges of one service, from a row of the port allocation table.
    /// </summary>
    public class PortProperties
    {
        public PortProperties(string serviceName, int startSendPort, int endSendPort, int startReceivePort, int endReceivePort)
        {
            ServiceName = serviceName;
            StartSendPort = startSendPort;
            EndSendPort = endSendPort;
            StartReceivePort = startReceivePort;
            EndReceivePort = endReceivePort;
        }

        public string ServiceName { get; private set; }
        public int StartSendPort { get; private set; }
        public int EndSendPort { get; private set; }
        public int StartReceivePort { get; private set; }
        public int EndReceivePort { get; private set; }
    }
}
