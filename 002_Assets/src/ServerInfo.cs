using System;

/// <summary>A room found on the local network: its name and the address and port its host's transport listens on.</summary>
[Serializable]
public struct ServerInfo
{
    public string Name;
    public string IPAddress;
    /// <summary>
    /// Kept as the received text. Discovery only stores values that parse as a ushort.
    /// </summary>
    public string TrafficPort;
}
