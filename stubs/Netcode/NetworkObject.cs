// Stand-in for Unity Netcode's NetworkObject and NetworkSpawnManager (the package is not served here):
// spawning registers the object under a new id and calls OnNetworkSpawn on its NetworkBehaviours;
// despawning calls OnNetworkDespawn and, unless told otherwise, destroys the object. Objects placed in
// the loaded scenes are spawned when the server starts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    /// <summary>
    /// Registers spawned objects with the manager and calls their behaviours' spawn and despawn
    /// hooks; despawning here makes no server check, though in Netcode only the server may despawn.
    /// </summary>
    public class NetworkObject : MonoBehaviour
    {
        static ulong s_nextId = 1;

        public ulong NetworkObjectId { get; private set; }
        public ulong OwnerClientId { get; internal set; }
        public bool IsSpawned { get; private set; }
        public bool IsSceneObject { get; private set; }
        public NetworkManager NetworkManager => networkManager != null ? networkManager : NetworkManager.Singleton;
        public bool IsOwner => NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;
        public bool IsOwnedByServer => OwnerClientId == NetworkManager.ServerClientId;

        NetworkManager networkManager;

        /// <summary>
        /// destroyWithScene is ignored here; Netcode uses it to destroy the object when its scene
        /// unloads.
        /// </summary>
        public void Spawn(bool destroyWithScene = false) => SpawnInternal(NetworkManager.ServerClientId, false);

        internal void SpawnAsSceneObject(NetworkManager manager)
        {
            networkManager = manager;
            SpawnInternal(NetworkManager.ServerClientId, true);
        }

        void SpawnInternal(ulong ownerClientId, bool sceneObject)
        {
            var manager = NetworkManager;
            if (manager == null || !manager.IsListening) throw new NotListeningException("NetworkManager is not listening, start a server or host before spawning objects");
            if (!manager.IsServer) throw new NotServerException("Only server can spawn NetworkObjects");
            if (IsSpawned) throw new SpawnStateException("Object is already spawned");
            networkManager = manager;
            NetworkObjectId = s_nextId++;
            OwnerClientId = ownerClientId;
            IsSceneObject = sceneObject;
            IsSpawned = true;
            manager.SpawnManager.SpawnedObjects[NetworkObjectId] = this;
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
                behaviour.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            NetworkManager?.SpawnManager.SpawnedObjects.Remove(NetworkObjectId);
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
                behaviour.OnNetworkDespawn();
            if (destroy) Destroy(gameObject);
        }

        internal override void OnDestroyInternal()
        {
            if (IsSpawned) { IsSpawned = false; NetworkManager?.SpawnManager.SpawnedObjects.Remove(NetworkObjectId); }
            base.OnDestroyInternal();
        }
    }

    public class NetworkSpawnManager
    {
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();
    }

    public class NotListeningException : Exception { public NotListeningException(string message) : base(message) { } }
    public class SpawnStateException : Exception { public SpawnStateException(string message) : base(message) { } }
}
