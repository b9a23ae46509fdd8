// Stand-in for Unity Netcode for GameObjects' NetworkManager (the package is not served here): this
// process is the host (server and local client 0); no transport reaches another machine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        readonly List<ulong> connectedClientsIds = new List<ulong>();

        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsConnectedClient { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }
        public IReadOnlyList<ulong> ConnectedClientsIds => connectedClientsIds;

        void Awake() { if (Singleton == null) Singleton = this; }
        void OnDestroy() { if (Singleton == this) Singleton = null; }

        public bool StartHost()
        {
            if (IsListening) return false;
            IsServer = IsHost = IsClient = IsConnectedClient = IsListening = true;
            LocalClientId = 0;
            connectedClientsIds.Add(LocalClientId);
            return true;
        }
        public void Shutdown(bool discardMessageQueue = false)
        {
            IsServer = IsHost = IsClient = IsConnectedClient = IsListening = false;
            connectedClientsIds.Clear();
        }
    }
}
