/*
 * Runs the effects of single utilities and keeps their place in sync between server and clients.
 * Water and bear-trap routines are fire-and-forget UniTasks that check whether the current turn is
 * a CPU's, play its cinematic, and hand input back when done; the bear trap then drops and
 * discards itself. The server reveals card types and locker positions to chosen clients by
 * ClientRpc, and StoreInLocker makes sure the utility sits in exactly one locker and is not held.
 * A coroutine fades the model and its sound out in place.
 */
using System;
using System.Collections;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using XtraOps;
using XtraOps.Types;

namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        #region Water
        /// <summary>The CPU plays its use cinematic first; any player then pours the water on the card.</summary>
        private async UniTaskVoid UtilityFunction_Water_RT(AcreCard _acreCard)
        {
            // Exceptions in a UniTaskVoid are not observed by any caller, so the catch logs them
            // here.
            try
            {
                // Waits one physics tick before reading whose turn it is.
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    // Exactly one of the two routines starts, each forgotten rather than awaited;
                    // the return keeps the CPU from also getting the third-person routine.
                    AI_UtilityFunction_Water_RT(_acreCard).Forget();
                    return;
                }
                UtilityFunction_Water_ThirdPerson_RT(_acreCard).Forget();
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #endregion

        #region Bear trap
        /// <summary>The trap lets its player peek at a burning card, then it is spent.</summary>
        private async UniTaskVoid UtilityFunction_BearTrap_RT(AcreCard _acreCard)
        {
            try
            {
                bool isAIPlayer = GameLogic.Instance.IsCurrentPlayerAIPlayer();
                if (isAIPlayer) await AI_UseUtilityCinematic_RT();

                // Locks the local client's input while the card is peeked at.
                GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
                _acreCard.CinematicPeer();
                while (_acreCard.IsPeering)
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) return;

                DropThisUtility(false);
                // For a CPU turn, the server gives input back to the turn's client and reports the
                // utility routine complete. Otherwise the server, or the client whose turn it is,
                // restores input.
                if (IsServer && isAIPlayer)
                {
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                    AI_UtilityFunctionRoutineComplete(false);
                }
                else if (IsServer || GameLogic.Instance.CurrentTurnClientId == NetworkManager.Singleton.LocalClientId)
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);

                // The discard comes last, after input was restored.
                DiscardUtility();
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #endregion

        #region Card type reveal
        /// <summary>The server reveals a card's type to the clients allowed to see it.</summary>
        [ClientRpc]
        private void LoadAcreCardType_ClientRpc(AcreCard.AcreEvents _cardType, ClientRpcParams _clientRpcParams = default)
        {
            // Only remote clients store the revealed type; the host returns at once.
            if (IsHost) return;
            serverSideCardType = _cardType;
        }
        #endregion

        #region Location sync
        /// <summary>Server: puts this utility into the given locker of the given player.</summary>
        [ServerOnly]
        public void SyncUtilityLocation(int _playerNumber, byte _lockerIndex)
        {
            NetworkOps.ThrowIfNotServer(nameof(SyncUtilityLocation));
            StoreInLocker(_playerNumber, _lockerIndex);
        }

        /// <summary>Server: tells the given clients in which locker this utility lies.</summary>
        [ServerOnly]
        public void SyncUtilityLocation_ServerToClientsRpc(ulong[] _clientIds)
        {
            NetworkOps.ThrowIfNotServer(nameof(SyncUtilityLocation_ServerToClientsRpc));
            // The locker's row is sent as the player number and its column as the locker index,
            // both cast to sbyte.
            MatrixCoordinates lockerCoords = GetLockerCoords();
            SyncUtilityLocation_ClientRpc((sbyte)lockerCoords.Row, (sbyte)lockerCoords.Column, NetworkOps.ClientRpcParamsTarget(_clientIds));
        }

        [ClientRpc]
        private void SyncUtilityLocation_ClientRpc(sbyte _playerNumber, sbyte _lockerIndex, ClientRpcParams _clientRpcParams = default)
        {
            // A player number below 1 or a locker index below 0 makes the client do nothing, and
            // so does being the host.
            if (IsHost || _playerNumber < 1 || _lockerIndex < 0) return;
            StoreInLocker(_playerNumber, (byte)_lockerIndex);
        }

        private void StoreInLocker(int _playerNumber, byte _lockerIndex)
        {
            Locker locker = GameLogic.Instance.GetPlayerNumberUtilityShelf(_playerNumber).Lockers.GetElementAtFlatIndex(_lockerIndex);
            // Already in that locker: nothing to do, and the steps below would otherwise empty it.
            if (locker.StoredUtility == this) return;
            // Clears every other locker on every shelf that holds this utility, so it ends up in
            // only one.
            foreach (Locker other in GameLogic.Instance.UtilityShelvesTrimmed.SelectMany(shelf => shelf.Lockers.FlattenArray()).Where(l => l.StoredUtility == this))
                other.AI_RemoveStoredUtility();
            // A held utility is dropped before it is stored.
            if (HeldUtility == this) DropThisUtility(false);
            locker.TryStoreUtility(this, true);
        }
        #endregion

        #region Dematerialization
        /// <summary>The utility fades out where it is (after a CPU used it).</summary>
        private IEnumerator DematerializeCinematic_RT()
        {
            // Without a cached renderer it takes the last Renderer among its children.
            if (renderer == null) renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
            // Starts from full opacity so the fade below begins from a visible model.
            HandleModelFading(1f);
            AudioSource sfx = SFXSourcePool.Instance.SpawnSFX(transform.position, materializeSFX, false, false, false, false, false);
            // Lowers the pitch by 0.2 and sets spatialBlend to 0, so the sound plays the same
            // wherever the camera is.
            sfx.pitch -= 0.2f;
            sfx.spatialBlend = 0f;
            // Holds for 25 physics ticks before the fade starts.
            for (int i = 0; i < 25; i++) yield return YieldOps.FixedUpdate;
            float duration = 0.5f;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                // The fade runs for 0.5 s of game time: at elapsed 0.25, lerpFinal is 0.5, so the
                // model fade and the volume are both 0.5.
                float lerpFinal = Mathf.Lerp(0f, 1f, elapsed / duration);
                HandleModelFading(Mathf.Lerp(1f, 0f, lerpFinal));
                sfx.volume = Mathf.Lerp(1f, 0f, lerpFinal);
                yield return null;
                elapsed += Time.deltaTime;
            }
            // Holds another 25 physics ticks after the fade, so a caller waiting on this coroutine
            // resumes only then.
            for (int i = 0; i < 25; i++) yield return YieldOps.FixedUpdate;
        }
        #endregion
    }
}
