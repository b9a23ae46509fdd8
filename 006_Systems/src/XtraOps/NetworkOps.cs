/*
 * Static helpers over Unity Netcode's NetworkManager singleton and plain .NET networking:
 * ClientRpcParams that target chosen client ids, guard checks that either log and return false or
 * throw when the local instance is not running, not connected or not the server, and lookups of
 * local, public and reverse-DNS host information. The guards share IsNetworkActive, which treats a
 * missing singleton, or one that is not listening, as offline. The async lookups fall back to a
 * loopback string or to the input address instead of failing.
 */
#region

using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.NetworkInformation;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

#endregion

namespace XtraOps
{
    public static class NetworkOps
    {
        public static ClientRpcParams ClientRpcParamsTarget(ulong _targetClientId) =>
        new ClientRpcParams
        {
            Send =
            new ClientRpcSendParams
            {
                TargetClientIds =
                new[]
                    {
                        _targetClientId
                    }
            }
        };

        public static ClientRpcParams ClientRpcParamsTarget(ulong[] _targetClientIds) =>
        new ClientRpcParams
        {
            Send =
            new ClientRpcSendParams
            {
                TargetClientIds = _targetClientIds
            }
        };

        public static ClientRpcParams ClientRpcParamsTargetEVERYONE =>
        ClientRpcParamsTarget(NetworkManager.Singleton.ConnectedClientsIds.ToArray());

        public static bool IsNetworkActive(bool _alert)
        {
            NetworkManager manager = NetworkManager.Singleton;

            if (manager == null)
            {
                if (_alert) Debug.LogError("NetworkManager.Singleton is null!");
                return false;
            }

            if (manager.IsListening == false)
            {
                if (_alert) Debug.LogError("NetworkManager is not started as a client, server, or host.");
                return false;
            }

            return true;
        }

        public static bool IsConnected()
        {
            NetworkManager manager = NetworkManager.Singleton;
            if (manager == null) return false;

            if (manager.IsServer) return true;
            // A server counts as connected at once; a client or host also needs IsConnectedClient.
            return (manager.IsHost || manager.IsClient) && manager.IsConnectedClient;
        }

        public static void ThrowIfNotConnectedClient(string _methodName)
        {
            // When networking isn't running, this logs through IsNetworkActive and returns without
            // throwing; the exception is only for a running instance that isn't a connected
            // client.
            if (IsNetworkActive(true) == false) return;

            if (NetworkManager.Singleton.IsConnectedClient == false)
            {
                throw new System.InvalidOperationException
                ($"Method '{_methodName}' is marked as [NetworkOnly] but was called on a offline instance!" +
                 "\n*(Unity.Netcode.NetworkManager.Singleton.IsConnectedClient == false)");
            }
        }

        public static bool ThrowIfNotServer([CallerMemberName] string _methodName = "")
        {
            // Returns false after logging when offline, true on a server, and throws on a running
            // non-server, so a false result lets the caller skip server work while offline.
            if (IsNetworkActive(true) == false) return false;

            if (NetworkManager.Singleton.IsServer == false)
            {
                throw new System.InvalidOperationException
                ($"Method '{_methodName}' is marked as [ServerOnly] but was called on a non-server instance.");
            }
            return true;
        }

        public static bool IsServer(bool _silentFail = true)
        {
            // With the default _silentFail of true nothing is logged; passing false logs why the
            // check failed.
            if (IsNetworkActive(!_silentFail) == false) return false;

            if (NetworkManager.Singleton.IsServer == false)
            {
                return false;
            }

            return true;
        }

        public static string GetLocalIPAddress()
        {
            string localIP = "127.0.0.1";

            foreach (NetworkInterface @interface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (@interface.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.Wireless80211)
                {
                    foreach (UnicastIPAddressInformation ip in @interface.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            localIP = ip.Address.ToString();
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(localIP) && localIP != "127.0.0.1") break;
            }

            return localIP;
        }

        /// <summary>
        /// Calls to this empty method are left out unless the STRIP symbol is defined where they
        /// are written, and it does nothing either way.
        /// </summary>
        [Conditional("STRIP")]
        public static void NotSecure()
        {
        }

        public static async UniTask<string> GetPublicIPAddress_Async()
        {
            string publicIP = "127.0.0.1";
            string url      = "https://ipinfo.io/ip";

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                await request.SendWebRequest();

                // publicIP keeps the loopback default unless the request reports Success; on
                // success the raw response body text is returned.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    publicIP = request.downloadHandler.text;
                    Debug.Log("External IP Address: " + publicIP);
                }
                else
                {
                    Debug.LogError("Error getting external IP: " + request.error);
                }
            }

            return publicIP;
        }
        
        public static async UniTask<string> TryGetHostNameFromIP_Async(string _ipAddress, int _timeoutMs = 5000)
        {
            try
            {
                if (IPAddress.TryParse(_ipAddress, out IPAddress parsedIpAddress))
                {
                    // The result is the reverse-lookup host name; an unparsable string, a lookup
                    // exception or exceeding _timeoutMs, which makes Timeout throw, all give back
                    // the original string.
                    return (await Dns.GetHostEntryAsync(parsedIpAddress).AsUniTask().Timeout(TimeSpan.FromMilliseconds(_timeoutMs))).HostName;
                } 
            } catch  { return _ipAddress; }

            return _ipAddress;
        }
        
        public static async UniTask<string[]> TryGetHostNamesFromIPs_Async(string[] _ipAddresses, int _timeoutMs = 5000)
        {
            string[] hostNames = new string[_ipAddresses.Length];
            
            // Lookups run one after another, so the worst case is length times the timeout: four
            // unreachable addresses at 5000 ms take about 20 seconds. Results keep the input
            // order.
            for (int i = 0; i < _ipAddresses.Length; i++)
                hostNames[i] = await TryGetHostNameFromIP_Async(_ipAddresses[i], _timeoutMs);
            
            return hostNames;
        }
    }
}
