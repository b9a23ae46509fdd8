using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DalmeTia;
using Unity.Netcode;
using UnityEngine;
using XtraOps;

public partial class UIMenuRoomSetup
{
    /// <summary>
    /// The player's entrance into the room: waits until the session has seated the players and the room's match
    /// settings have arrived (the host loads them, a guest gets them from the host), then the room name flickers in.
    /// </summary>
    async UniTask RoomEntrySequence_Async()
    {
        // Both conditions are polled once per FixedUpdate. The name must not show before the seats
        // and settings exist.
        while (!NetworkCustomUtilities.Instance.PlayerNumbersInitialized || !matchSettings.Init)
        {
            // A true result ends the sequence without ever showing the room name.
            if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) return;
        }

        uiCountdown.gameObject.SetActive(true);
        await FlickerUI_Async(CTOD, uiCountdown.gameObject, uicfg_ecs.flickerTime);
    }

    /// <summary>
    /// Keeps the roster up to date while the room menu is open: rebuilt when the connected clients or the seats
    /// change; otherwise the team buttons and the ready marks follow the room's state (which starts the countdown
    /// once the host is ready).
    /// </summary>
    async UniTask UpdateUIClientList_Loop(CancellationToken _token)
    {
        // Null forces a full rebuild on the first pass, so the empty baselines below are replaced
        // before they are ever compared.
        ulong[] clientIds_i = null;
        (byte players, byte teamCount) seats_i = default;
        byte[] teamNumbers_i = { };
        ulong[] clientsReady_i = { };

        while (true)
        {
            ulong[] clientIds = NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray();
            // SequenceEqual is order-sensitive, so the same clients in a new order also trigger a
            // rebuild.
            if (clientIds_i == null || !clientIds_i.SequenceEqual(clientIds) || seats_i != (matchSettings.Players, matchSettings.TeamCount))
            {
                TryUpdateUIClientList();
                clientIds_i = clientIds;
                seats_i = (matchSettings.Players, matchSettings.TeamCount);
                // A copy keeps the baseline from sharing the live TeamNumbers array.
                teamNumbers_i = matchSettings.TeamNumbers.CreateCopy();
                clientsReady_i = ConnectedClientsReady;
            }
            else
            {
                // Passed by ref so the method can advance the baseline it compares against.
                TryUpdateUIRoster_TeamButtons(ref teamNumbers_i);
                TryUpdateUIClientList_ClientsReady(clientIds, ref clientsReady_i);
            }

            if (await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.FixedUpdate)) return;
        }
    }

    /// <summary>The server's match settings, to every client (or the one in _clientRpcParams); each shows them in the room's setup info.</summary>
    [ClientRpc]
    void SyncSetupInfo_ClientRpc(SetupInfo _setupInfo, ClientRpcParams _clientRpcParams = default)
    {
        // The host is the server and already holds these settings, so only guests adopt them.
        if (!NetworkManager.Singleton.IsHost)
            matchSettings = _setupInfo;

        UIUpdate_SetupInfo(_setupInfo);
        UIUpdate_SetupInfo_UtilityPoolConfig(_setupInfo);
    }
}
