using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using BraleDor;

/// <summary>
/// Finds the rooms hosted on the local network (it sits on the NetworkManager): sends one discovery request
/// by UDP to the discovery port, as a broadcast or to this machine, and collects the answers that come back
/// within <c>listenSeconds</c>. An answer is "name\nport"; the address is the one it came from.
/// </summary>
public class LanServerDiscoveryAsync : MonoBehaviour
{
    public const string DiscoveryRequest = "SELSAREX_LAN_DISCOVERY";

    [SerializeField] int discoveryPort = 47777;
    [SerializeField] float listenSeconds = 1f;
    // Where a broadcast request goes: a setting, this machine's loopback range unless a scene points it at a LAN's broadcast address.
    [SerializeField] string broadcastAddress = "127.255.255.255";

    readonly List<ServerInfo> discoveredServerInfos = new();

    public IEnumerator DiscoverLanServersAsync(bool useBroadcast)
    {
        discoveredServerInfos.Clear();

        using (var udp = new UdpClient(0) { EnableBroadcast = useBroadcast })
        {
            byte[] request = Encoding.UTF8.GetBytes(DiscoveryRequest);
            try
            {
                udp.Send(request, request.Length, new IPEndPoint(useBroadcast ? IPAddress.Parse(broadcastAddress) : IPAddress.Loopback, discoveryPort));
            }
            catch (SocketException e)
            {
                DebugConsole.LogWarning<LanServerDiscoveryAsync>($"Discovery request failed: {e.Message}");
                yield break;
            }

            float endTime = Time.unscaledTime + listenSeconds;
            while (Time.unscaledTime < endTime)
            {
                while (udp.Available > 0)
                {
                    IPEndPoint sender = null;
                    string[] answer = Encoding.UTF8.GetString(udp.Receive(ref sender)).Split('\n');
                    if (answer.Length == 2 && ushort.TryParse(answer[1], out _))
                        discoveredServerInfos.Add(new ServerInfo { Name = answer[0], IPAddress = sender.Address.ToString(), TrafficPort = answer[1] });
                }
                yield return null;
            }
        }
    }

    /// <summary>The rooms found by the last discovery.</summary>
    public ServerInfo[] GetDiscoveredServerInfos_DA() => discoveredServerInfos.ToArray();
}
