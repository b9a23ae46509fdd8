using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using BraleDor;
using DalmeTia;

/// <summary>
/// Finds the rooms hosted on the local network (it sits on the NetworkManager): sends one discovery request
/// by UDP to the discovery port, as a broadcast or to this machine, and collects the answers that come back
/// within <c>listenSeconds</c>. An answer is "name\nport"; the address is the one it came from.
/// While the NetworkManager hosts, it answers each request that reaches the discovery port with its room's name and port.
/// </summary>
public class LanServerDiscoveryAsync : MonoBehaviour
{
    /// <summary>
    /// Answerers reply only when a whole datagram decodes as UTF-8 to exactly this text, so both
    /// sides must use the same string.
    /// </summary>
    public const string DiscoveryRequest = "SELSAREX_LAN_DISCOVERY";

    [SerializeField] int discoveryPort = 47777;
    [SerializeField] float listenSeconds = 1f;
    // Where a broadcast request goes: a setting, this machine's loopback range unless a scene points it at a LAN's broadcast address.
    [SerializeField] string broadcastAddress = "127.255.255.255";

    readonly List<ServerInfo> discoveredServerInfos = new();
    UdpClient answerer;

    void Awake()
    {
        NetworkManager networkManager = GetComponent<NetworkManager>();
        networkManager.OnServerStarted += AnswerDiscoveryRequests;
        // Disposing the socket makes the pending ReceiveAsync in Answer throw, which ends its
        // loop.
        networkManager.OnServerStopped += _ => answerer?.Dispose();
    }

    void OnDestroy() => answerer?.Dispose();

    void AnswerDiscoveryRequests()
    {
        // Built once when the server starts, so a room name changed later is not sent. A room
        // "Den" on port 7777 answers "Den\n7777".
        byte[] answer = Encoding.UTF8.GetBytes($"{NetworkCustomUtilities.Instance.ServerName}\n{GetComponent<UnityTransport>().ConnectionData.Port}");
        try
        {
            answerer = new UdpClient(AddressFamily.InterNetwork);
            // Set before Bind, because the option only affects a bind that comes after it.
            answerer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);     // other rooms hosted on this machine listen too
            answerer.Client.Bind(new IPEndPoint(IPAddress.Any, discoveryPort));
        }
        catch (SocketException e)
        {
            DebugConsole.LogWarning<LanServerDiscoveryAsync>($"Cannot answer discovery requests: {e.Message}");
            // The host keeps running; it only cannot be found by discovery.
            return;
        }
        DebugConsole.Log<LanServerDiscoveryAsync>($"Answering LAN discovery requests on port {discoveryPort}");
        Answer(answerer, answer);
    }

    // Answers on a worker thread: no frame waits on the socket, and a request is answered between frames too.
    static async void Answer(UdpClient _udp, byte[] _answer)
    {
        try
        {
            while (true)
            {
                UdpReceiveResult request = await _udp.ReceiveAsync().ConfigureAwait(false);
                if (Encoding.UTF8.GetString(request.Buffer) == DiscoveryRequest)
                    await _udp.SendAsync(_answer, _answer.Length, request.RemoteEndPoint).ConfigureAwait(false);
            }
        }
        catch (Exception e) when (e is ObjectDisposedException || e is SocketException) { }     // the room closed
    }

    public IEnumerator DiscoverLanServersAsync(bool useBroadcast)
    {
        // Cleared first so rooms from an earlier search never mix in. The list fills during the
        // search, so reading it before the search ends gives a partial result.
        discoveredServerInfos.Clear();

        // Port 0 lets the system pick a free local port, so answers come back to this socket and
        // never clash with the answerer's discovery port.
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

            // Unscaled time, so a paused or slowed timeScale does not stretch the window. With
            // listenSeconds 1, listening ends about a second after the request.
            float endTime = Time.unscaledTime + listenSeconds;
            while (Time.unscaledTime < endTime)
            {
                // Drains every queued answer before yielding the frame.
                while (udp.Client.Poll(1000, SelectMode.SelectRead))     // each frame waits up to a millisecond for an answer
                {
                    IPEndPoint sender = null;
                    string[] answer = Encoding.UTF8.GetString(udp.Receive(ref sender)).Split('\n');
                    // Answers that are not exactly two lines, or whose port does not parse as
                    // 0..65535, are dropped. A host that answers twice is listed twice.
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
