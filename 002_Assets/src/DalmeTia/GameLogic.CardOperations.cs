using System;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using XtraOps;
using XtraOps.Types;

namespace DalmeTia
{
    public partial class GameLogic: NetworkBehaviour
    {
        //// Utility Server To Client Sync.
        #region UTILITIES

        [ServerOnly]
        public async Cysharp.Threading.Tasks.UniTaskVoid GiveUtilityToCurrentPlayer(UtilityType _utilityType)
        {
            NetworkOps.ThrowIfNotServer(nameof(GiveUtilityToCurrentPlayer));

            UtilityShelf utilityShelf = Instance.GetCurrentPlayerUtilityShelf(); 

            // Only continue if there's an open spot to store the utility.
            if (utilityShelf.GetIndexOfFirstEmptyLocker() < 0)
                return;

            // Ensure that all clients (including server) are able to catch the announcement of the spawned object (queuing).
            GiveUtilityToCurrentPlayer_ListenForNetworkObjectSpawn_ClientRpc();

            // We don't want the server to spawn the object until all clients are ready. We also don't want to take ALL night.
            await NetworkCustomUtilities.AwaitClientsReady_Async(5f, 15f, true, "GiveUtilityToCurrentPlayer(" + _utilityType.ToString() + ")");

            // Server spawns utility for all object, its OnNextworkSpawn event must have a listener already ready (called from ServerClientRpc origin).
            NetworkCustomUtilities.Instance.SpawnNetworkObject_V2(utilityShelf.GetUtilityPrefabNetObj(_utilityType).GetComponent<NetworkObject>()); 
        }
        [ReadyUp, ClientRpc]
        private void GiveUtilityToCurrentPlayer_ListenForNetworkObjectSpawn_ClientRpc()
        {
            NetworkCustomUtilities.OnNetworkObjectSpawned_Id += GiveUtilityToCurrentPlayer_OnNetworkObjectSpawned;
            NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
        }
        private void GiveUtilityToCurrentPlayer_OnNetworkObjectSpawned(ulong _networkObjectId)
        {
            NetworkCustomUtilities.OnNetworkObjectSpawned_Id -= GiveUtilityToCurrentPlayer_OnNetworkObjectSpawned;

            Utility utility = NetworkCustomUtilities.GetSpawnedNetObj<Utility>(_networkObjectId);

            // Store utility to be given, pass targetPlayerNumber with it.
            Instance.GetPlayerNumberUtilityShelf(Instance.CurrentTurnPlayerNumber).TryAddUtilityToFirstEmptyLocker(utility, true);

            utility.Reclaim();
        }
        [ServerOnly]
        public async Cysharp.Threading.Tasks.UniTaskVoid GiveUtilityToPlayer(UtilityType _utilityType, byte _playerNumber)
        {
            NetworkOps.ThrowIfNotServer(nameof(GiveUtilityToPlayer));

            UtilityShelf utilityShelf = Instance.GetPlayerNumberUtilityShelf(_playerNumber);

            // Only continue if there's an open spot to store the utility.
            if (utilityShelf.GetIndexOfFirstEmptyLocker() < 0)
                return;

            // Ensure that all clients (including server) are able to catch the announcement of the spawned object (queuing).
            GiveUtilityToPlayer_ListenForNetworkObjectSpawn_ClientRpc(_playerNumber);

            // We don't want the server to spawn the object until all clients are ready. We also don't want to take ALL night.
            await NetworkCustomUtilities.AwaitClientsReady_Async();

            // Server spawns utility for all object, its OnNextworkSpawn event must have a listener already ready (called from ServerClientRpc origin).
            NetworkCustomUtilities.Instance.SpawnNetworkObject_V2(utilityShelf.GetUtilityPrefabNetObj(_utilityType).GetComponent<NetworkObject>()); 
        }
        [ClientRpc, ReadyUp]
        private void GiveUtilityToPlayer_ListenForNetworkObjectSpawn_ClientRpc(byte _playerNumber)
        {
            Action<ulong> handler = null;
            handler = (_networkObjectId) => { NetworkCustomUtilities.OnNetworkObjectSpawned_Id -= handler; GiveUtilityToPlayer_OnNetworkObjectSpawned(_networkObjectId, _playerNumber); };
            NetworkCustomUtilities.OnNetworkObjectSpawned_Id += handler;
            NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
        }
        private void GiveUtilityToPlayer_OnNetworkObjectSpawned(ulong _networkObjectId, byte _playerNumber)
        {
            Utility utility = NetworkCustomUtilities.GetSpawnedNetObj<Utility>(_networkObjectId);

            // Store utility to be given, pass targetPlayerNumber with it.
            Instance.GetPlayerNumberUtilityShelf(_playerNumber).TryAddUtilityToFirstEmptyLocker(utility, true);

            utility.Reclaim();
        }
        /// <summary>
        /// Utilities only
        /// </summary>
        [ServerOnly]
        public void DestroyAllUtilities()
        {
            NetworkOps.ThrowIfNotServer(nameof(DestroyAllUtilities));

            // For each object spawned, check if it is an utility. Destroy it when so.
            foreach (Utility _utilityToDeSpawn in NetworkCustomUtilities.NetworkManagerSingleton.SpawnManager.SpawnedObjects.Values.Where(_networkObject => _networkObject.GetComponent<Utility>() != null).Select(_networkObject => _networkObject.GetComponent<Utility>()).ToArray())
                _utilityToDeSpawn.NetworkObject.Despawn();
        }
        #endregion UTILITIES


        #region CAMERA_CONTROLLER
        // Ticks used by CameraController to anticipate camera movement completetion.
        public int CameraLookAwaitTicks { get { return cameraLookAwaitTicks; } protected set { cameraLookAwaitTicks = value; } }
        // Seconds used by CameraController to anticipate camera movement completetion. Use for API only. Use CameraLookAwaitTicks internally.
        public float CameraLookAwaitSecs { get { return cameraLookAwaitTicks / 50f; } }
        #endregion CAMERA_CONTROLLER


        #region MATRIX_OPERATIONS
        public bool IsTowerCardIndex(int _flatIndex) => TowerCardPositions.Contains(fieldCards.CoordsAtFlatIndex(_flatIndex));
        public bool IsOpeningCardIndex(int _flatIndex) => OpeningCardPositions.Contains(fieldCards.CoordsAtFlatIndex(_flatIndex));
        public bool IsOpeningCardCoords(MatrixCoordinates _matrixCoords) => OpeningCardPositions.Contains(_matrixCoords);
        #endregion MATRIX_OPERATIONS

        #region CARD_OPERATIONS
        public AcreCard MostRecentCardFlipped { get => mostRecentCardFlipped; }
        public AcreCard SecondMostRecentCardFlipped { get => secondMostRecentCardFlipped; }
        public void SetMostRecentCardFlipped(AcreCard _acreCard) { secondMostRecentCardFlipped = mostRecentCardFlipped; mostRecentCardFlipped = _acreCard; }
        public AcreCard[] GetEndageredFieldCards()
        {
            List<AcreCard> endangeredCards = new List<AcreCard>();

            AcreCard acreCard;
            for (int i = 0; i < fieldCards.Length; i++)
            {
                acreCard = fieldCards.GetElementAtFlatIndex(i);
                if (acreCard.IsEndangered())
                    endangeredCards.Add(acreCard);
            }

            return endangeredCards.ToArray();
        }
        public void UpdateAvailableFieldCards()
        {
            foreach (AcreCard acreCard in graveyard)
                acreCard.Disable();

            AcreCard acreCard_;
            for (int i = 0; i < fieldCards.Length; i++)
            {
                acreCard_ = fieldCards.GetElementAtFlatIndex(i);

                if (acreCard_.IsCardAllowedToFlip())
                    acreCard_.Enable();
                else
                    acreCard_.Disable();
            }
        }
        [ServerOnly]
        public void UpdateAvailableFieldCards_STCRpc()
        {
            NetworkOps.ThrowIfNotServer(nameof(UpdateAvailableFieldCards_STCRpc));

            if (IsOwner && IsOwnedByServer)
            {
                UpdateAvailableFieldCards_ClientRpc();
                return;
            }
        }
        /// <summary>Server to clients.</summary>
        [ClientRpc] private void UpdateAvailableFieldCards_ClientRpc()
        {
            UpdateAvailableFieldCards();
        }
        public AcreCard[] GetAvailableFieldCards()
        {
            List<AcreCard> availableCards = new List<AcreCard>();

            AcreCard acreCard;
            for (int i = 0; i < Instance.FieldCards.Length; i++)
            {
                acreCard = Instance.FieldCards.GetElementAtFlatIndex(i);
                if (acreCard.IsCardAllowedToFlip())
                    availableCards.Add(acreCard);
            }
            return availableCards.ToArray();
        }
        public AcreCard[] GetFieldCardsWithinDomainOfPlayer(int _playerNumber)
        {
            return fieldCards.GetBoxSelection(PlayerFieldBounds_xyXY[_playerNumber - 1]);
        }
        public AcreCard[] GetRemainingFieldCards()
        {
            List<AcreCard> remainingFieldCards = new List<AcreCard>();

            AcreCard acreCard;
            for (int i = 0; i < Instance.FieldCards.Length; i++)
            {
                acreCard = Instance.FieldCards.GetElementAtFlatIndex(i);
                if (!acreCard.IsOnFire)
                    remainingFieldCards.Add(acreCard);
            }
            return remainingFieldCards.ToArray();
        }
        public int GetCountOfRemainingFieldCards()
        {
            int remainingFieldCards = 0;
            for (int i = 0; i < Instance.FieldCards.Length; i++)
                if (!Instance.FieldCards.GetElementAtFlatIndex(i).IsOnFire)
                    remainingFieldCards++;
            return remainingFieldCards;
        }
        public int RemainingCountCardOfType(AcreEvent _type)
        {
            int cardDeckCountByType = CardDeck.AcreCards.Length;

            switch (_type)
            {
                case AcreEvent.Blank:
                    cardDeckCountByType = CardDeck.CardSuitCount.Blanks;
                    break;
                case AcreEvent.Redraw:
                    cardDeckCountByType = CardDeck.CardSuitCount.Redraws;
                    break;
                case AcreEvent.FoundUtility:
                    cardDeckCountByType = CardDeck.CardSuitCount.Utilities;
                    break;
#if OTHER_GAME_CODE // Left out: Assistance, Prevent and Advantage are another game's card events; AcreEvent has none.
                case AcreEvent.Assistance:
                    throw new NotSupportedException();
                case AcreEvent.Prevent:
                    throw new NotSupportedException();
                case AcreEvent.Advantage:
                    throw new NotSupportedException();
#endif
                default:
                    break;
            }

            foreach (AcreCard acreCard in CardDeck.AcreCards)
                if ((AcreEvent)acreCard.AcreEvent == _type && acreCard.IsOnFire)
                    cardDeckCountByType--;

            return cardDeckCountByType;
        }
        #endregion CARD_OPERATIONS
        #region GRAVEYARD_OPERATIONS
        public AcreCard[] GraveyardCards { get => graveyard.ToArray(); }
        public void PopulateGraveyard()
        {
            graveyard = new List<AcreCard>();

            while (CardDeck.TryDrawNextUnusedCard(out AcreCard acreCard))
                graveyard.Insert(0, acreCard);

            UpdateGraveyardPositions(1f, true, true);

            foreach (AcreCard acreCard in graveyard)
                acreCard.IsOnFire = false;
        }
        /// <summary>Position values for each graveyard card.</summary>
        private Vector3[] GetGraveyardPositions(int _cardCount)
        {
            Vector3[] positions = new Vector3[_cardCount];
            Vector3 relativeDirectionAngle = Quaternion.Euler(graveyardPhysicalCfg.LocalRotation) * transform.forward;
            float totalLength = (_cardCount - 1) * graveyardPhysicalCfg.CardOffset;
            Vector3 lengthShift = graveyardPhysicalCfg.LocalPosition + relativeDirectionAngle * (totalLength * graveyardPhysicalCfg.Pivot);
            for (int i = 0; i < _cardCount; i++)
                positions[i] = transform.position + lengthShift - relativeDirectionAngle * graveyardPhysicalCfg.CardOffset * i;
            return positions;
        }
        /// <summary>Lerp them to cashed positions.</summary>
        public void UpdateGraveyardPositions(float _lerpSpeed = 0.25f, bool _affectRotation = false, bool _keepFaceDown = true)
        {
            Vector3[] graveyardPositions = GetGraveyardPositions(graveyard.Count);
            Vector3 graveyardRotation = graveyardPhysicalCfg.CardRotation;
            if (_keepFaceDown)
                graveyardRotation += new Vector3(0, 0, cardRot_tb);

            for (int i = 0; i < graveyard.Count; i++)
            {
                AcreCard acreCard = graveyard[i];

                acreCard.transform.position = Vector3.Lerp(acreCard.transform.position, graveyardPositions[i], _lerpSpeed);
                if (_affectRotation)
                    acreCard.transform.eulerAngles = OpsVector3.LerpAngles_Shifted(acreCard.transform.eulerAngles, graveyardRotation, _lerpSpeed, cardRot_tl);
            }
        }
        #endregion GRAVEYARD_OPERATIONS
        public void ReplaceCardOnField(AcreCard _acreCard, int _ticks) { ReplaceCardOnField_Async(_acreCard, _ticks).Forget(); }
        private async Cysharp.Threading.Tasks.UniTaskVoid ReplaceCardOnField_Async(AcreCard _acreCard, int _ticks)
        {
            _acreCard.WasUnflipped();
            AcreCard replacementCard = graveyard.Last();
            graveyard.Remove(replacementCard);

            Quaternion replacementCard_tRotation = _acreCard.transform.rotation * Quaternion.Euler(_acreCard.AnimAddRotation);

            // Find field index of card to be replaced and nullify the reference.
            int indexOfFlippedCard = fieldCards.FlatIndexOf(_acreCard);
            fieldCards.CoordsAtFlatIndex(indexOfFlippedCard, out int row, out int column);
            fieldCards[row, column] = null;

            graveyard.Insert(0, _acreCard);

            Vector3 replacementCard_iPosition = replacementCard.transform.position;

            PlaceCardOnFieldAtIndex(replacementCard, indexOfFlippedCard);

            Vector3 replacementCard_fPosition = replacementCard.transform.position;

            replacementCard.transform.position = replacementCard_iPosition;

            // Phase one anim. Quick sink.
            int frames = 0;
            while (frames < (float)_ticks / 2)
            {
                UpdateGraveyardPositions(0.25f, true, true);
                _acreCard.transform.position += Vector3.up * 0.01f;
                replacementCard.transform.position = Vector3.Lerp(replacementCard.transform.position, replacementCard_fPosition + (Vector3.up * 0.05f), 0.25f);
                replacementCard.transform.rotation = Quaternion.Lerp(replacementCard.transform.rotation, replacementCard_tRotation, 0.25f);

                // Wait one (server network) frame, calculate when specific amount of frames has passed and break loop.
                // Phase one. Card above height after earlier raise. Rest at slightly above resting point.
                await Cysharp.Threading.Tasks.UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                frames++;
            }
            // Phase two anim. Slow rise.
            frames = 0;
            while (frames < (float)_ticks / 2)
            {
                UpdateGraveyardPositions(0.25f, true, true);
                replacementCard.transform.position = Vector3.Lerp(replacementCard.transform.position, replacementCard_fPosition, 0.25f);

                // Wait one (server network) frame, calculate when specific amount of frames has passed and break loop.
                await Cysharp.Threading.Tasks.UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                frames++;
            }

            // Done.
            UpdateGraveyardPositions(1f, true, true);
            replacementCard.transform.position = replacementCard_fPosition;
            replacementCard.transform.eulerAngles = cardRotation + Vector3.forward * cardRot_tb;

            UpdateAvailableFieldCards();
        }


        #region NGO_CALLBACKS
        public override void OnNetworkSpawn()
        {
            NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnect;
            NetworkManager.Singleton.OnClientStopped += OnClientStopped;
        }
        public override void OnNetworkDespawn() => Cleanup();
        [Callback, Unused] private void OnClientConnectedCallback(ulong _clientId) { }
        [Callback] private void OnClientDisconnect(ulong _clientId)
        {
            if (IsServer)
                PlayerDC_CheckAIPlayerTakeover(_clientId);
        }
        [Callback, Unused] private void OnClientStarted() { }
        [Callback] private void OnClientStopped(bool _wasUnexpected) => Log($"Client stopped. Unexpected: {_wasUnexpected}");
        [Callback, Unused] private void OnServerStarted() { }
        [Callback, Unused] private void OnServerStopped(bool _wasUnexpected) { }
        [Callback, Unused] private void OnTransportFailure() { }
        #endregion NGO_CALLBACKS


        #region PLAYER_ALT_CONTROL
        /// <summary>Server authoritative setting of the AFK player number.</summary>
        [ServerOnly] public void AfkPlayerNumber_Set(byte _state)
        {
            NetworkOps.ThrowIfNotServer(nameof(AfkPlayerNumber_Set));

            if (!afkPlayerNumber.IsSyncRpcInitialized)
                afkPlayerNumber = new((value, clientRpcParams) => { SyncByte_ClientRpc(value, clientRpcParams); }, afkPlayerNumber.Value);

            afkPlayerNumber.Set(_state);
        }
        [ClientRpc] void SyncByte_ClientRpc(byte _value, ClientRpcParams clientRpcParams = default)
        {
            if (!IsHost)
                afkPlayerNumber.ClientSet(_value);
        }
        [NetworkSafe] public byte AfkPlayerNumber { get => afkPlayerNumber.Value; }
        [NetworkSafe] public bool IsPlayerNumberAFK(int _playerNumber) => AfkPlayerNumber == _playerNumber;
        [NetworkSafe] public bool IsCurrentPlayerAFK { get => IsPlayerNumberAFK(CurrentTurnPlayerNumber); }
        /// <summary>Authoritative. NOT owner-only.</summary>
        [ServerOnly] public void SetCurrentPlayerAsAFK() { NetworkOps.ThrowIfNotServer(nameof(SetCurrentPlayerAsAFK)); AfkPlayerNumber_Set((byte)CurrentTurnPlayerNumber); }
        #endregion PLAYER_ALT_CONTROL

        #region EVENT_TO_CALLBACK
        [Temp] public delegate void WhosTurnIsItAnswerCallback(int _playerNumber);
        [Temp] public event WhosTurnIsItAnswerCallback OnWhosTurnIsItAnswer;
        /// <summary>Assume is player turn.</summary>
        [Temp] public void WhosTurnIsIt_Invoke() => OnWhosTurnIsItAnswer?.Invoke(CurrentTurnPlayerNumber);
        [Temp] public delegate void AllowPlayerInputCallback(int _playerNumber);
        [Temp] public event AllowPlayerInputCallback OnAllowPlayerInput = delegate { };
        /// <summary>Assume is player turn.</summary>
        [Temp] public void AllowPlayerInput() => OnAllowPlayerInput?.Invoke(CurrentTurnPlayerNumber);

        public delegate void EventHappenedCallback(bool value);
        public event EventHappenedCallback OnEventHappened;
        /// <summary>Example of subscribing to event with self-unsubscribe.</summary>
        private void ListenForEvent() { OnEventHappened += OnceEventHappened; }
        private void OnceEventHappened(bool answer)
        {
            Console.WriteLine($"Do something because event happened!");
            OnEventHappened -= OnceEventHappened;
        }
        #endregion EVENT_TO_CALLBACK

        #region CLIENT_AUTHORITY_CONTROL
        /// <summary>Validation requirement. Only undone if opening match validation and once force disabled.</summary>
        public bool D_CL_RequireValidation
        {
            get => d_cl_requireValidation;
            set => d_cl_requireValidation = value;
        } 
        #endregion CLIENT_AUTHORITY_CONTROL

        //// Multiplayer
        #region GAME_LOGIC_MULTIPLAYER
        /// <summary>Use to convert client owner into seated player number.</summary>
        public int GetClientPlayerNumber(ulong _clientId) => NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(_clientId);
        /// <summary>Use to convert seated player number into client id.</summary>
        public ulong GetPlayerClientId(int _playerNumber) => NetworkCustomUtilities.Instance.GetPlayerNumberClientId(_playerNumber);
        public int LocalClientPlayerNumber { get => GetClientPlayerNumber(NetworkManager.Singleton.LocalClientId); }
        public ulong LocalClientId { get => NetworkManager.Singleton.LocalClientId; }

        #region GAME_STATE_SYNC
        /// <summary>To be used for overwriting host state.</summary>
        private void SyncCurrentTurnIndex_ServerToClientsRpc() => UpdateCurrentTurnIndex_ClientRpc((byte)currentTurnIndex);
        [ClientRpc] private void UpdateCurrentTurnIndex_ClientRpc(byte _currentTurnIndex)
        {
            UpdateCurrentTurnIndex_Client(_currentTurnIndex);
        }

        private void UpdateCurrentTurnIndex_Client(byte _currentTurnIndex) => currentTurnIndex = _currentTurnIndex;


        /// <summary>To be used for overwriting clients (by the host).</summary>
        private void SyncGameState_ServerToClientsRpc()
        {
            GameState gameState = default;
            gameState.CurrentTurnIndex = (byte)currentTurnIndex;
            gameState.OngoingDoubleDownPrompt = Instance.OngoingDoubleDownPrompt;
            gameState.OngoingDelivery = Instance.ongoingDelivery;

            SyncGameState_ClientRpc(gameState);
        }

        private void SyncGameState_Client(GameState _gameState)
        {
            currentTurnIndex = _gameState.CurrentTurnIndex;
            ongoingDoubleDownPrompt = _gameState.OngoingDoubleDownPrompt;
            ongoingDelivery = _gameState.OngoingDelivery;
        }
        #endregion GAME_STATE_SYNC

        ////
        public ulong CurrentTurnClientId { get => GetPlayerClientId(CurrentTurnPlayerNumber); }
        /// <summary>Get client ids from AI team-mates.</summary>
        public ulong[] GetCurrentTeamClientIds() => GetCurrentAIPlayer().GetAllyAIPlayers().Select(aiPlayer => GetPlayerClientId(aiPlayer.PlayerNumber)).ToArray();
        [NetworkSafe] public bool IsPlayerAIPlayer(int _playerNumber)
        {
            if (!NetworkCustomUtilities.Instance.IsClientConnected(GetPlayerClientId(_playerNumber)))
                return true;

            return Instance.CurrentTurnPlayerNumber == _playerNumber && IsCurrentPlayerAFK;
        }
        [NetworkSafe] public bool IsCurrentPlayerAIPlayer() => IsPlayerAIPlayer(CurrentTurnPlayerNumber);
        [ServerOnly, Unused] public void StoreUtility_ServerToClientsRpc(ulong _networkObjectId, byte _targetPlayerNumber, sbyte _lockerIndex)
        {
            NetworkOps.ThrowIfNotServer(nameof(StoreUtility_ServerToClientsRpc));
            StoreUtility_ClientRpc(_networkObjectId, _targetPlayerNumber, _lockerIndex);
        }
        /// <summary>Server authoritative.</summary>
        [ClientRpc] private void StoreUtility_ClientRpc(ulong _networkObjectId, byte _targetPlayerNumber, sbyte _lockerIndex)
        {
            StoreUtility_Client(_networkObjectId, _targetPlayerNumber, _lockerIndex);
        }
        private void StoreUtility_Client(ulong _networkObjectId, byte _targetPlayerNumber, sbyte _lockerIndex)
        {
            Utility utility = NetworkCustomUtilities.NetworkManagerSingleton.SpawnManager.SpawnedObjects[_networkObjectId].GetComponent<Utility>();

            UtilityShelf utilityShelf = Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber);
            // No need for a second ownership assignment.
            Locker locker;
            // If no index, store on slot.
            if (_lockerIndex < 0)
                locker = utilityShelf.UtilityLiftRef.ShelfSlot;
            else
                locker = utilityShelf.Lockers.GetElementAtFlatIndex(_lockerIndex);

            locker.TryStoreUtility(utility, true);
        }
        #endregion GAME_LOGIC_MULTIPLAYER


        #region SPATIAL_MANAGEMENT
        /// <summary>The client will see the game from the perspective of their seated spot. Cameras static offsets and card layout will change accordingly</summary>
        private void SeatLocalClient(int _localClientPlayerNumber)
        {
            if (PlayerCount == 2)
                SpatialSetup_2P(_localClientPlayerNumber);
            else if (PlayerCount == 4)
                SpatialSetup_4P(_localClientPlayerNumber);
            else if (PlayerCount == 6)
                SpatialSetup_6P(_localClientPlayerNumber);
            else if (PlayerCount == 8)
                SpatialSetup_8P(_localClientPlayerNumber);
            
            if (Application.isPlaying)
                CameraController.Instance.LookAtField();

            // Everyone else should be adjusted for own view.
            if (rotateCardsBySeating)
                cardRotation = GetLocalClientCardRotation(cardRotation);
        }
        #endregion SPATIAL_MANAGEMENT
    }
}
