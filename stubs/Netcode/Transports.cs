// Stand-ins for the Netcode transports the project configures (the packages are not served here): Unity
// Transport's connection data and the Facepunch (Steam) transport's target. They hold the settings
// only; no socket is opened and no Steam relay is reached.
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkTransport : MonoBehaviour { }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : Unity.Netcode.NetworkTransport
    {
        [System.Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
            public string ServerListenAddress;
        }

        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777, ServerListenAddress = "127.0.0.1" };

        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            ConnectionData.Address = ipv4Address;
            ConnectionData.Port = port;
            if (listenAddress != null) ConnectionData.ServerListenAddress = listenAddress;
        }
    }
}

namespace Netcode.Transports.Facepunch
{
    public class FacepunchTransport : Unity.Netcode.NetworkTransport
    {
        /// <summary>The Steam id of the host a client connects to.</summary>
        public ulong targetSteamId;
    }
}
