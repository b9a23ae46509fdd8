#define DEBUGMODE

using System;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using QuickOutline;
#endif
using UnityEngine;
using XtraOps;
#if UNRESOLVED_USINGS
using Arson.ChipScape.Gameboard;
#endif
using Unity.Netcode;
using System.Linq;

using static XtraOps.NetworkOps;
using static XtraOps.CollectionOps;
using Cysharp.Threading.Tasks;
using BraleDor;
using XtraOps.Types;
#if UNRESOLVED_USINGS
using XtraOps.Singletons;
using DalmeTia.Helpers;
using DalmeTia.Types;
using static BraleDor.ArsonMath;
#endif
using static BraleDor.DebugConsole;
using static XtraOps.OpsVector3;
#if UNRESOLVED_USINGS
using static XtraOps.OpsTransform;
#endif
using static XtraOps.NetworkOps;
#if UNRESOLVED_USINGS
using static DalmeTia.StackingHelpers;
#endif

#if UNRESOLVED_USINGS
using CompactedHitResults = BraleDor.CompactedArrayTools.CompactedHitResults.CompactedHitResult;
#endif

namespace DalmeTia
{
    public partial class GameLogic : NetworkBehaviour
    {
        #region GLOBAL METHODS / FUNCTIONS

        private Vector3 GetLocalClientCardRotation(Vector3 _currentRotation)
        {
            AIPlayer localAIPlayer = AIPlayers[LocalClientPlayerNumber - 1];
            
            Vector3 clientToField = localAIPlayer.CinematicRig.Head.transform.position - transform.position;
            Vector3[] fieldDirs =
            {
                transform.TransformDirection(Vector3.right),
                transform.TransformDirection(Vector3.left),
                transform.TransformDirection(Vector3.forward),
                transform.TransformDirection(Vector3.back),
            };
            Vector3 chosenDir = FindClosestVectorFromDirection(fieldDirs, clientToField.normalized);
            Debug.DrawLine(transform.position, transform.position + chosenDir, Color.magenta, 5);
            DebugOps.DrawSphere(localAIPlayer.CinematicRig.Head.transform.position, 0.1f, Color.magenta, 5);

            Vector3 resultDir = _currentRotation;
            if (chosenDir == fieldDirs[0])
                resultDir = _currentRotation + Vector3.up * cardRot_tr;
            else if (chosenDir == fieldDirs[1])
                resultDir = _currentRotation + Vector3.up * cardRot_tl;
            else if (chosenDir == fieldDirs[2])
                resultDir = _currentRotation + Vector3.up * 0;
            else if (chosenDir == fieldDirs[3])
                resultDir = _currentRotation + Vector3.up * cardRot_tb;
            return resultDir;
        }

        #region G2C HELPERS

        [ServerOnly]
        public void PlayerDC_CheckAIPlayerTakeover(ulong _clientId)
        {
            _ = ThrowIfNotServer(nameof(PlayerDC_CheckAIPlayerTakeover));
            if (Instance.GameSet) return;

            if (Instance.CurrentTurnClientId != _clientId)
                return;
            if (!Instance.IsClientInputAllowed(_clientId))
                return;

            int disconnectedClientPlayerNo = NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(_clientId);
            if (NetworkCustomUtilities.Instance.IsClientConnected(_clientId)) // if client decided to AFK
            {
                LogWarning($"CL_{_clientId}-P{disconnectedClientPlayerNo} went AFK in the middle of their turn! An AIPlayer will now take over.", ServerOnly: true, ClientOnly: true);
                Log($"Enforcing CPU_{disconnectedClientPlayerNo} difficulty: {AIPlayer.AIDifficultyPreset.FAIR}", ServerOnly: true, ClientOnly: true);
                GetPlayerNumberAIPlayer(disconnectedClientPlayerNo).DifficultyConfig = AIPlayer.GetAIDifficultyPreset(AIPlayer.AIDifficultyPreset.FAIR);
            }
            else // if client disconnected for real
            {
                LogWarning($"CL_{_clientId}-P{NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(_clientId)} disconnected in the middle of their turn! An AIPlayer will now take over.", ServerOnly: true, ClientOnly: true);
                Log($"Enforcing CPU_{disconnectedClientPlayerNo} difficulty: {sv_CPULv.ToString()}", ServerOnly: true, ClientOnly: true);
                GetPlayerNumberAIPlayer(disconnectedClientPlayerNo).DifficultyConfig = AIPlayer.GetAIDifficultyPreset(sv_CPULv);               
            }
            
            if (Instance.OngoingDoubleDownPrompt)
            {
                if (Utility.HeldUtility != null)
                    Utility.HeldUtility.DropThisUtility(false);

                Instance.GetCurrentAIPlayer().HandleDoubleDown();
            }
            else if (Instance.OngoingDelivery)
            {
                Utility[] strayUtilities = GetAllStrayUtilities();
                if (strayUtilities.Length != 0)
                {
                    int emptyShelfIndex = GetCurrentPlayerUtilityShelf().GetIndexOfFirstEmptyLocker();
                    if (emptyShelfIndex > -1)
                        GetElementAtFlatIndex(GetCurrentPlayerUtilityShelf().Lockers, emptyShelfIndex).AI_ActionRequest_TryStore(CurrentTurnPlayerNumber, strayUtilities[0].NetworkObjectId);
                    else
                        strayUtilities[0].ActionRequest_TryDiscard(CurrentTurnPlayerNumber);
                }
                else
                {
                    PlayerDC_CleanUpStrayUtilities();
                    Instance.GetCurrentAIPlayer().HandleTakeTurn();
                }
            }
            else
            {
                PlayerDC_CleanUpStrayUtilities();
                Instance.GetCurrentAIPlayer().HandleTakeTurn();
            }
        }

        [ServerOnly]
        private void PlayerDC_CleanUpStrayUtilities()
        {
            _ = ThrowIfNotServer(nameof(PlayerDC_CleanUpStrayUtilities));
            Utility[] strayUtilities = GetAllStrayUtilities();
            int emptyShelfIndex = 0;
            foreach (Utility strayUtility in strayUtilities)
            {
                if (strayUtility.LastKnownOwnerPlayerNumber > 0)
                {
                    emptyShelfIndex = GetPlayerNumberUtilityShelf(strayUtility.LastKnownOwnerPlayerNumber).GetIndexOfFirstEmptyLocker();
                    if (emptyShelfIndex > -1)
                    {
                        strayUtility.SyncUtilityLocation(strayUtility.LastKnownOwnerPlayerNumber, (byte)emptyShelfIndex);
                        strayUtility.SyncUtilityLocation_ServerToClientsRpc(NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray());
                    }
                    else
                        strayUtility.DiscardUtility();
                }
                else
                    strayUtility.DiscardUtility();
            }
        }

        #endregion

        #region S2C RPCS

        /// <summary>
        /// Checks if the specified client has its respective InputState to true
        /// </summary>
        /// <param name="_clientId">Specified ClientId</param>
        /// <returns></returns>
        public bool IsClientInputAllowed(ulong _clientId)
        {
            bool resultState = false;
            if (clientInputStates.TryGetValue(_clientId, out resultState) == false)
                return false;
            return resultState;
        }
        /// <summary>
        /// Sets the specified client's respective InputState
        /// </summary>
        /// <param name="_clientId">Spcified ClientId</param>
        /// <param name="_state">True or False</param>
        /// <returns></returns>
        public void SetClientInputState(ulong _clientId, bool _state)
        {
            clientInputStates[_clientId] = _state;
            if (LocalClientId == _clientId) CameraController.Instance.SetInputState(_state, _state);
        }

        /// <summary>
        /// Sets the InputState of every known client
        /// </summary>
        /// <param name="_state">True or False</param>
        public void SetAllClientInputStates(bool _state)
        {
            foreach (ulong clientId in clientInputStates.Keys)
                SetClientInputState(clientId, _state);
        }

        // Sets a client's InputState to true for All Clients
        [ServerOnly]
        public void AllowClientInputState_ServerToNetworkRpc(ulong _clientId)
        {
            _ = ThrowIfNotServer(nameof(AllowClientInputState_ServerToNetworkRpc));
            SetClientInputState(_clientId, true);
            AllowClientInputState_ClientRpc((byte)_clientId);
        }
        
		// Sets a client's InputState to true for only the Specified Client
        [ServerOnly]
        public void AllowClientInputState_ServerToClientRpg(ulong _clientId)
        {
            _ = ThrowIfNotServer(nameof(AllowClientInputState_ServerToClientRpg));
            SetClientInputState(_clientId, true);
            AllowClientInputState_ClientRpc((byte)_clientId, ClientRpcParamsTarget(_clientId));
        }

        [ClientRpc]
        private void AllowClientInputState_ClientRpc(byte _clientId, ClientRpcParams clientRpcParams = default)
        {
            if (IsHost) return;
            SetClientInputState(_clientId, true);
        }

        [ServerOnly]
        private void SetClientInputState_STCRpg(ulong _clientId, bool _state)
        {
            _ = ThrowIfNotServer(nameof(SetClientInputState_STCRpg));
            SetClientInputState(_clientId, _state);

            bool isInputAllowed = _state && AfkPlayerNumber != GetClientPlayerNumber(_clientId);
            if (!NetworkCustomUtilities.Instance.IsClientConnected(_clientId)) return;
            SetClientInputState_ClientRpc(_clientId, isInputAllowed, ClientRpcParamsTarget(_clientId));
        }

        [ClientRpc]
        private void SetClientInputState_ClientRpc(ulong _clientId, bool _state, ClientRpcParams clientRpcParams = default)
        {
            if (IsHost) return;
            SetClientInputState(_clientId, _state);
        }

		// Sets the respective InputState to all Clients
        [ServerOnly]
        public void SyncClientInputState_STCsRpg()
        {
            _ = ThrowIfNotServer(nameof(SyncClientInputState_STCsRpg));
            for (int i = 1; i <= PlayerCount; i++)
            {
                ulong _clientId = NetworkCustomUtilities.Instance.GetPlayerNumberClientId(i);
                SetClientInputState_STCRpg(_clientId, _clientId == CurrentTurnClientId);
            }
        }
        #endregion

        #region Action Request Termplate


		/// <summary>
		/// Run local validation checks if:
		/// <para>1. The local client has <b>no</b> pending request.</para>
		/// <para>2. The local client's InputState is TRUE</para>
		/// <para>If satisfied, proceed with action request.</para>
		/// </summary>
		/// <param name="_senderId"></param>
		/// <returns></returns>
		public bool ValidateGenericRequestConditions(ulong _senderId)
        {
            // For debug testing bypassing validation
            if (d_cl_requireValidation == false)
                return true;

            // If client already has pending request -> return false
            if (NetworkCustomUtilities.Instance.IsClientRequestPending(_senderId))
            {
                if (IsServer)
                    LogError($"DENIED: Client {_senderId} already has a pending server request! (Local validation didn't catch this?)");
                else
                    Log($"DENIED: Client {_senderId} already has a pending server request!");
                if (IsServer)
                    NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId);
                return false;
            }

            // If client input isn't allowed -> return false & clear pendingRequest flag in server
            if (IsClientInputAllowed(_senderId) == false)
            {
                if (IsServer)
                    LogError($"\nDENIED: Client {_senderId} InputState is false! Not allowed to input at this time.  (Local validation didn't catch this?)");
                else 
                    Log($"\nDENIED: Client {_senderId} InputState is false! Not allowed to input at this time.");
                if (IsServer)
                    NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId);
                return false;
            }
            NetworkCustomUtilities.Instance.SetClientPendingRequest(_senderId);

            return true;
        }

        public bool ActionRequest_ValidateAFKState(ulong _clientId, string _source)
        {
            int _playerNumber = NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(_clientId);
            
            // For debug testing bypassing validation
            if (D_CL_RequireValidation == false)
                return true;
            
            // If client player number is AFK -> return false
            if (IsPlayerNumberAFK(_playerNumber))
            {
                string sourcePrefix = $"P{_playerNumber}.{_source}: ";
                LogError($"\n{sourcePrefix} [DENIED] P{_playerNumber} ({NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(_playerNumber, -1)}) is AFK!");
                return false;
            }
            return true;
        }
        #endregion

        #endregion

        #region THIS PLAYER METHODS

        #region THIS -> FLIP ACRES
        // Called By: LocalClient   (Available)
        // Serves As: LocalClient   (Available)
        // Grants To: LocalClient 

        /// <summary>
        /// Flip Card logic called By Client & Serves As Client. Prior to a Server Rpc, it will first determine if the request can be skipped by
        /// checking whether:
        /// <para>1. The local client has no pending request.</para>
        /// <para>2. The local client's InputState is TRUE</para>
        /// <para>If satisfied, proceed with action request.</para>
        /// </summary>
        [ActionReqNTCRpc]
        public void FlipCard_ActionRequest_NTCRpc(MatrixCoordinates _matrixCoordinates)
        {
            if (ActionRequest_ValidateAFKState(LocalClientId, $"{nameof(FlipCard_ActionRequest_NTCRpc)}({_matrixCoordinates})") == false)
                return;
            
            if (NetworkCustomUtilities.Instance.IsHoes)
            {
                FlipCard_ValidateRequest_Server(_matrixCoordinates, 0);
                return;
            }
            // Validates local generic request conditions (pending request, client input state)
            if (!ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId))
                return;
            FlipCard_ActionRequest_ServerRpc(_matrixCoordinates);
        }

        [ServerRpc(RequireOwnership = false)]
        private void FlipCard_ActionRequest_ServerRpc(MatrixCoordinates _matrixCoordinates, ServerRpcParams _rpcParams = default)
        {
            if (ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId, $"{nameof(FlipCard_ActionRequest_ServerRpc)}({_matrixCoordinates})") == false)
                return;
            
            FlipCard_ValidateRequest_Server(_matrixCoordinates, _rpcParams.Receive.SenderClientId);
        }

        // Called By: ServerSide    (Unavailable)
        // Serves As: ClientSide    (Unavailable)
        // Grants To: ServerSide  

        [ServerOnly]
        private void FlipCard_ValidateRequest_Server(MatrixCoordinates _matrixCoordinates, ulong _senderId)
        {
            _ = ThrowIfNotServer(nameof(FlipCard_ValidateRequest_Server));

            if (ValidateGenericRequestConditions(_senderId) == false)
                return;

            // Validate flip request
            AcreCard currentAcre = Instance.FieldCards.GetElementAtCoords(_matrixCoordinates);
            int senderPlayerNumber = GetClientPlayerNumber(_senderId);
            bool isValidated = currentAcre.ValidateRequest_Use(senderPlayerNumber);

            if (isValidated == false)
            {
                LogError(   $"[ERROR] GameLogic.{nameof(FlipCard_ValidateRequest_Server)}(): PL_{senderPlayerNumber}.AcreCard.ValidateRequest_Use({senderPlayerNumber}) returned false!\n" +
                            $"This could mean that the client's local Validation check was bypassed somehow.");
                
                NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId); // Clear flag that client has no pending ActionRequest
                return;
            }

            // Grant request if validated
            FlipCard_Execute_ClientRpc(_matrixCoordinates, currentAcre.AcreEvent);
            SetClientInputState(_senderId, false); // Disable client input
            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId); // Clear flag that client has no pending ActionRequest
        }

        [ServerOnly]
        public void AI_FlipCard_ActionRequest_Server(MatrixCoordinates _matrixCoordinates, int _playerNumber)
        {
            _ = ThrowIfNotServer(nameof(AI_FlipCard_ActionRequest_Server));
            FlipCard_ValidateRequest_Server(_matrixCoordinates, GetPlayerClientId(_playerNumber));
        }

        #endregion

        #region THIS -> DOUBLE DOWN
        // Called By: LocalClient   (Available)
        // Serves As: LocalClient   (Available)
        // Grants To: LocalClient 

        /// <summary>
        /// Double Down Card logic called By Client & Serves As Client. Prior to a Server Rpc, it will first determine if the request can be skipped by
        /// checking whether:
        /// <para>1. The local client has no pending request.</para>
        /// <para>2. The local client's InputState is TRUE</para>
        /// <para>If satisfied, proceed with action request.</para>
        /// </summary>
        [ActionReqNTCRpc]
        public void DoubleDownCard_ActionRequest_NTCRpc(MatrixCoordinates _matrixCoordinates)
        {
            if (ActionRequest_ValidateAFKState(LocalClientId, $"{nameof(DoubleDownCard_ActionRequest_NTCRpc)}({_matrixCoordinates})") == false)
                return;           
            
            if (IsOwner && IsOwnedByServer)
            {
                DoubleDownCard_ValidateRequest_Server(_matrixCoordinates, 0);
                return;
            }

            // Validates local generic request conditions (pending request, client input state)
            if (!ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId))
                return;

            DoubleDownCard_ActionRequest_ServerRpc(_matrixCoordinates);
        }

        // Called By: LocalClient   (Available)
        // Serves As: ServerSide    (Unavailable)
        // Grants To: ServerSide   

        [ServerRpc(RequireOwnership = false)]
        private void DoubleDownCard_ActionRequest_ServerRpc(MatrixCoordinates _matrixCoordinates, ServerRpcParams _rpcParams = default)
        {
            if (ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId, $"{nameof(DoubleDownCard_ActionRequest_ServerRpc)}({_matrixCoordinates})") == false)
                return;
                
            DoubleDownCard_ValidateRequest_Server(_matrixCoordinates, _rpcParams.Receive.SenderClientId);
        }

        // Called By: ServerSide    (Unavailable)
        // Serves As: ClientSide    (Unavailable)
        // Grants To: ServerSide    

        [ServerOnly]
        private void DoubleDownCard_ValidateRequest_Server(MatrixCoordinates _matrixCoordinates, ulong _senderId)
        {
            _ = ThrowIfNotServer(nameof(DoubleDownCard_ValidateRequest_Server));

            if (ValidateGenericRequestConditions(_senderId) == false)
                return;

            // Validate double down request
            AcreCard cachedCard = Instance.FieldCards.GetElementAtCoords(_matrixCoordinates);
            int senderPlayerNumber = GetClientPlayerNumber(_senderId);
            bool isValidated = cachedCard.ValidateRequest_DoubleDown(senderPlayerNumber);

            if (isValidated == false)
            {
                LogError(   $"WARNING: GameLogic.DoubleDownCard_ValidateRequest_Server() - " +
                            $"AcreCard.ValidateRequest_DoubleDown({senderPlayerNumber}) returned false!\n" +
                            $"This could mean that the client's local Validation check was bypassed somehow.");
                
                NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId); // Clear flag that client has no pending ActionRequest
                return;
            }

            // Grant request if validated
            DoubleDownCard_Execute_ClientRpc(_matrixCoordinates);

            // Disable sender input
            SetClientInputState(_senderId, false);

            // Clear flag that client has no pending ActionRequest
            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId); 
        }

        [ClientRpc]
        private void DoubleDownCard_Execute_ClientRpc(MatrixCoordinates _matrixCoordinates)
        {
            SetClientInputState(LocalClientId, false);
            Instance.FieldCards.GetElementAtCoords(_matrixCoordinates).RequestGranted_DoubleDown();
        }

        [ServerOnly]
        public void AI_DoubleDownCard_ActionRequest_Server(MatrixCoordinates _matrixCoordinates, int _playerNumber)
        {
            _ = ThrowIfNotServer(nameof(AI_DoubleDownCard_ActionRequest_Server));
            DoubleDownCard_ValidateRequest_Server(_matrixCoordinates, GetPlayerClientId(_playerNumber));
        }
        #endregion

        #region THIS -> STAND CARD
        // Called By: LocalClient   (Available)
        // Serves As: LocalClient   (Available)
        // Grants To: LocalClient 

        [ActionReqNTCRpc]
        public void StandCard_ActionRequest_NTCRpc(MatrixCoordinates _matrixCoordinates)
        {
            if (ActionRequest_ValidateAFKState(LocalClientId, $"{nameof(StandCard_ActionRequest_NTCRpc)}({_matrixCoordinates})") == false)
                return;
            
            if (IsOwner && IsOwnedByServer)
            {
                StandCard_ValidateRequest_Server(_matrixCoordinates, 0);
                return;
            }

            // Validates local generic request conditions (pending request, client input state)
            if (!ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId))
                return;

            StandCard_ActionRequest_ServerRpc(_matrixCoordinates);
        }

        // Called By: LocalClient   (Available)
        // Serves As: ServerSide    (Unavailable)
        // Grants To: ServerSide   

        [ServerRpc(RequireOwnership = false)]
        private void StandCard_ActionRequest_ServerRpc(MatrixCoordinates _matrixCoordinates, ServerRpcParams _rpcParams = default)
        {
            if (ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId, $"{nameof(StandCard_ActionRequest_ServerRpc)}({_matrixCoordinates})") == false)
                return;
             
            StandCard_ValidateRequest_Server(_matrixCoordinates, _rpcParams.Receive.SenderClientId);
        }

        // Called By: ServerSide    (Unavailable)
        // Serves As: ClientSide    (Unavailable)
        // Grants To: ServerSide  

        [ServerOnly]
        private void StandCard_ValidateRequest_Server(MatrixCoordinates _matrixCoordinates, ulong _senderId)
        {
            _ = ThrowIfNotServer(nameof(StandCard_ValidateRequest_Server));

            if (ValidateGenericRequestConditions(_senderId) == false)
                return;

            // Validate stand request
            AcreCard currentAcre = Instance.FieldCards.GetElementAtCoords(_matrixCoordinates);
            int senderPlayerNumber = GetClientPlayerNumber(_senderId);
            bool isValidated = currentAcre.ValidateRequest_Stand(senderPlayerNumber);

            if (isValidated == false)
            {
                LogError(   $"WARNING: AcreCard.ValidateRequest_Stand(Player {senderPlayerNumber}) (ServerSide) returned false!\n" +
                            $"This could mean that the client's local Validation check was bypassed somehow.");
                
                NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId); // Clear flag that client has no pending ActionRequest
                return;
            }

            // Grant request if validated
            StandCard_Execute_ClientRpc(_matrixCoordinates);

            // Disable sender input
            SetClientInputState(_senderId, false);

            // Clear flag that client has no pending ActionRequest
            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId); 
        }

        [ClientRpc]
        private void StandCard_Execute_ClientRpc(MatrixCoordinates _matrixCoordinates)
        {
            SetClientInputState(LocalClientId, false);
            Instance.FieldCards.GetElementAtCoords(_matrixCoordinates).RequestGranted_Stand();
        }

        [ServerOnly]
        public void AI_StandCard_ActionRequest_Server(MatrixCoordinates _matrixCoordinates, int _playerNumber)
        {
            _ = ThrowIfNotServer(nameof(AI_StandCard_ActionRequest_Server));
            StandCard_ValidateRequest_Server(_matrixCoordinates, GetPlayerClientId(_playerNumber));
        }
        #endregion

        #region THIS -> USE LOCKER
        // Called By: LocalClient   (Available)
        // Serves As: LocalClient   (Available)
        // Grants To: LocalClient 

        [ActionReqNTCRpc]
        public void UseLocker_ActionRequest_NTCRpc(byte _targetPlayerNumber, sbyte _lockerIndex)
        {
            var shelfTargetLocker = FlattenArray(Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber).Lockers);

			if (_lockerIndex > -1 && !IsIndexValid(shelfTargetLocker, _lockerIndex))
            {
                LogError($"\nERROR: UseLocker_ActionRequest_NTCRpc(): Locker index was out of range! (PL_{_targetPlayerNumber.Colored()}, Locker[{_lockerIndex.Colored()}])");
                return;
            }

            if (ActionRequest_ValidateAFKState(LocalClientId, $"{nameof(UseLocker_ActionRequest_NTCRpc)}(PL_{_targetPlayerNumber}, Locker[{_lockerIndex}])") == false)
                return;

			if (NetworkCustomUtilities.Instance.IsHoes)
			{
				UseLocker_ValidateRequest_Server(_targetPlayerNumber, _lockerIndex, 0);
				return;
			}

			// Validates local generic request conditions (pending request, client input state)
			if (!ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId))
				return;

            UseLocker_ActionRequest_ServerRpc(_targetPlayerNumber, _lockerIndex);
        }

        // Called By: LocalClient   (Available)
        // Serves As: ServerSide    (Unavailable)
        // Grants To: ServerSide   

        [ServerRpc(RequireOwnership = false)]
        private void UseLocker_ActionRequest_ServerRpc(byte _targetPlayerNumber, sbyte _lockerIndex, ServerRpcParams _rpcParams = default)
        {
			if (ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId, $"{nameof(UseLocker_ActionRequest_ServerRpc)}(PL_{_targetPlayerNumber}, Locker[{_lockerIndex}])") == false)
				return;
			
            UseLocker_ValidateRequest_Server(_targetPlayerNumber, _lockerIndex, _rpcParams.Receive.SenderClientId);
        }
        #endregion
        #endregion
    }
}
