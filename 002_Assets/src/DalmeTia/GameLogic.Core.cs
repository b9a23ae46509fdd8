using System;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using XtraOps;
using XtraOps.Types;

namespace DalmeTia
{
    /// <summary>
    /// The online match: its setup values (set in the room), the seats, the field, the deck, the turn,
    /// the rules and the flow of a match (deal, turns, card effects, deliveries, eliminations, game set).
    /// The server decides; it tells its clients through ClientRpcs.
    /// </summary>
    public partial class GameLogic : NetworkBehaviour
    {
        #region Singleton
        public static GameLogic Instance { get; private set; }

        public void TrySetSingleton()
        {
            // A second instance destroys its whole GameObject, not just this component.
            if (Instance == null || Instance == this)
            {
                Instance = this;
                return;
            }
            Destroy(gameObject);
        }
        #endregion

        #region Setup values
        [Header("Setup")]
        [SerializeField] MatrixSize fieldSize = new MatrixSize(7, 7);
        [SerializeField] byte playerCount = 2;
        [SerializeField] byte teamCount = 2;
        [SerializeField] byte[] teamNumbers = new byte[0];
        [SerializeField] AIPlayer.AIDifficultyPreset sv_CPULv = AIPlayer.AIDifficultyPreset.NORMAL;
        [SerializeField] CardSuitCount cardSuitCount = CardSuitCount.GetDefaults(49, 2);
        [SerializeField] UtilityPoolConfig utilityPoolConfig;
        [SerializeField] int utilityPerPlayerMax = 4;
        [SerializeField, Tooltip("Seconds a player has for a turn (0 = no limit).")] ushort turnTimeLimit;

        public static readonly byte[] AllowedPlayerCounts = { 2, 4, 6, 8 };
        const int MinRows = 5, MaxRows = 13, DefaultRows = 7, MinStripColumns = 3, MaxColumns = 25;

        /// <summary>The values the room menu shows and edits.</summary>
        [Serializable]
        public struct MatchSettings
        {
            public MatrixSize fieldSize;
            public byte PlayerCount;
            public byte TeamCount;
            public AIPlayer.AIDifficultyPreset CPULevel;
            public byte[] TeamNumbers;
            public MatrixCoordinates[] towerCardPositions;
            public CardSuitCount cardSuitCount;
            public UtilityPoolConfig utilityPoolConfig;
            public ushort TurnTimeLimit;
        }

        public MatchSettings GetSetupValues
        {
            get
            {
                MatchSettings result = default;
                result.fieldSize = fieldSize;
                result.PlayerCount = playerCount;
                result.TeamCount = teamCount;
                result.CPULevel = sv_CPULv;
                result.TeamNumbers = EffectiveTeamNumbers();
                // This is derived from the size and player count each time, not stored.
                result.towerCardPositions = GetTowerCardPositions(fieldSize, playerCount);
                result.cardSuitCount = cardSuitCount;
                // The getter fills in the default pool when none is set, and keeps it for later
                // calls.
                if (utilityPoolConfig.UtilityPool == null || utilityPoolConfig.UtilityPool.Length == 0)
                    utilityPoolConfig = UtilityPoolConfig.GetDefaults(utilityPerPlayerMax);
                result.utilityPoolConfig = utilityPoolConfig;
                result.TurnTimeLimit = turnTimeLimit;
                return result;
            }
        }

        void ApplySetupValues(MatchSettings _settings)
        {
            fieldSize = _settings.fieldSize;
            playerCount = _settings.PlayerCount;
            teamCount = _settings.TeamCount;
            sv_CPULv = _settings.CPULevel;
            // The array is copied so later changes to the settings array do not reach the match.
            teamNumbers = _settings.TeamNumbers.CreateCopy();
            cardSuitCount = _settings.cardSuitCount;
            utilityPoolConfig = _settings.utilityPoolConfig;
            turnTimeLimit = _settings.TurnTimeLimit;
        }

        public int PlayerCount => playerCount;
        public byte[] TeamNumbers { get => teamNumbers; set => teamNumbers = value; }
        public AIPlayer.AIDifficultyPreset CPULevel => sv_CPULv;

        public void SetPlayerCount(byte _playerCount)
        {
            if (!AllowedPlayerCounts.Contains(_playerCount))
                throw new ArgumentOutOfRangeException(nameof(_playerCount), $"A table seats {string.Join(", ", AllowedPlayerCounts)} players, not {_playerCount}!");
            playerCount = _playerCount;
            // A larger player count widens the field to its minimum so every strip keeps 3
            // columns; a smaller count leaves the width as it is.
            if (fieldSize.Columns < MinColumns(playerCount)) fieldSize = new MatrixSize(fieldSize.Rows, MinColumns(playerCount));
        }
        public void SetCPULevel(AIPlayer.AIDifficultyPreset _cpuLevel) => sv_CPULv = _cpuLevel;
        public void SetTeamCount(byte _teamCount) => teamCount = _teamCount;
        public void SetTeamNumbers(byte[] _teamNumbers) => teamNumbers = _teamNumbers.CreateCopy();
        public void SetCardSuitCount(CardSuitCount _cardSuitCount) => cardSuitCount = _cardSuitCount;
        public void SetUtilityPoolConfig(UtilityPoolConfig _utilityPoolConfig) => utilityPoolConfig = _utilityPoolConfig;
        public void SetTurnTimeLimit(ushort _seconds) => turnTimeLimit = _seconds;

        /// <summary>'+' adds two rows (the middle row stays in the middle), '-' takes two away, 'd' restores the default.</summary>
        public void EditTable_Rows(char _moreLessOrDefault)
        {
            int rows = fieldSize.Rows;
            if (_moreLessOrDefault == '+') rows += 2;
            else if (_moreLessOrDefault == '-') rows -= 2;
            else if (_moreLessOrDefault == 'd') rows = DefaultRows;
            // Rows stay odd so there is always one middle row shared by both sides. '+' from 7
            // gives 9, an even 8 would become 9, and the bounds 5 and 13 are odd themselves, so
            // the clamp keeps the number odd.
            rows = Mathf.Clamp(rows | 1, MinRows, MaxRows);
            fieldSize = new MatrixSize(rows, fieldSize.Columns);
        }

        /// <summary>'+' adds a column, '-' takes one away, 'd' restores the default for the player count.</summary>
        public void EditTable_Columns(char _moreLessOrDefault)
        {
            int columns = fieldSize.Columns;
            if (_moreLessOrDefault == '+') columns++;
            else if (_moreLessOrDefault == '-') columns--;
            else if (_moreLessOrDefault == 'd') columns = DefaultColumns(playerCount);
            // The minimum follows the player count: with 8 players, '-' stops at 12 columns.
            columns = Mathf.Clamp(columns, MinColumns(playerCount), MaxColumns);
            fieldSize = new MatrixSize(fieldSize.Rows, columns);
        }

        /// <summary>
        /// Half the players sit on each side, with at least one seat per side, so the divisions
        /// below never use zero.
        /// </summary>
        static int SeatsPerSide(int _players) => Mathf.Max(1, _players / 2);
        /// <summary>
        /// Each seat's strip needs at least 3 columns and the field at least 5. So 2 players give
        /// 5, 4 give 6, 6 give 9 and 8 give 12.
        /// </summary>
        static int MinColumns(int _players) => Mathf.Max(MinStripColumns * SeatsPerSide(_players), 5);
        /// <summary>
        /// Four more columns are added per extra seat on a side: 2 players give 7, 4 give 11, 6
        /// give 15 and 8 give 19.
        /// </summary>
        static int DefaultColumns(int _players) => 7 + 4 * (SeatsPerSide(_players) - 1);

        /// <summary>Team numbers by turns: with two teams, players 1, 3, 5 ... are team 1 and 2, 4, 6 ... team 2.</summary>
        public static byte[] GetTeamNumbers(byte _teamCount, byte[] _teamNumbers)
        {
            for (int i = 0; i < _teamNumbers.Length; i++)
                _teamNumbers[i] = (byte)(_teamCount > 0 ? i % _teamCount + 1 : i + 1);
            return _teamNumbers;
        }

        /// <summary>The set team numbers, or one team per player (free for all) when none were set.</summary>
        byte[] EffectiveTeamNumbers()
        {
            // The set team numbers count only when there is one per player and none is 0. A copy
            // goes out so the caller cannot change the stored array.
            if (teamNumbers != null && teamNumbers.Length == playerCount && teamNumbers.All(t => t > 0))
                return teamNumbers.CreateCopy();
            // A team count of 0 or 1, or one as large as the player count, means free for all:
            // each player gets their own number from 1 to playerCount.
            if (teamCount > 1 && teamCount < playerCount)
                return GetTeamNumbers(teamCount, new byte[playerCount]);
            return GetTeamNumbers(playerCount, new byte[playerCount]);
        }
        #endregion

        #region Rules
        [Header("Rules")]
        [SerializeField] bool rule_AllowTeamUtilityShare = false;
        [SerializeField] bool rule_AllowStealingCrowbars = true;
        [SerializeField] bool rule_AllowCollectiveCardPeeking = true;
        [SerializeField] bool rule_AllowDoublingDown = true;
        [SerializeField] bool d_cl_requireValidation = true;

        public bool Rule_AllowTeamUtilityShare => rule_AllowTeamUtilityShare;
        public bool Rule_AllowStealingCrowbars => rule_AllowStealingCrowbars;
        public bool Rule_AllowCollectiveCardPeeking => rule_AllowCollectiveCardPeeking;
        public bool Rule_AllowDoublingDown => rule_AllowDoublingDown;
        #endregion

        #region Seats, shelves and teams
        [Header("Seats")]
        [SerializeField, Tooltip("Every seat of the table, in player order.")] AIPlayer[] aiPlayers = new AIPlayer[0];
        [SerializeField, Tooltip("Every player's utility shelf, in player order.")] UtilityShelf[] utilityShelves = new UtilityShelf[0];
        [SerializeField] bool rotatePlayerSeating = true;
        [SerializeField] bool rotateCardsBySeating = true;
        [SerializeField] float seatDistance = 1.25f;
        [SerializeField] float seatSpacing = 1.5f;
        [SerializeField] float shelfDistance = 1f;

        /// <summary>
        /// The arrays may hold more seats than the match uses; only the first playerCount entries
        /// count.
        /// </summary>
        public AIPlayer[] AIPlayers => aiPlayers.Take(playerCount).ToArray();
        public UtilityShelf[] UtilityShelvesTrimmed => utilityShelves.Take(playerCount).ToArray();
        public bool RotatePlayerSeating => rotatePlayerSeating;
        public Vector3 FieldRotation => fieldRotation;

        /// <summary>
        /// Player numbers start at 1, while indexes start at 0.
        /// </summary>
        public AIPlayer GetPlayerNumberAIPlayer(int _playerNumber) => AIPlayers[_playerNumber - 1];
        public AIPlayer GetCurrentAIPlayer() => GetPlayerNumberAIPlayer(CurrentTurnPlayerNumber);
        public AIPlayer LocalClientAIPlayer => AIPlayers.ElementAt_Catch(LocalClientPlayerNumber - 1);
        public int GetPlayerTeamNumber(int _playerNumber) => GetPlayerNumberAIPlayer(_playerNumber).TeamNumber;

        public UtilityShelf GetPlayerIndexUtilityShelf(int _playerIndex)
        {
            // The index is checked against the player count, not the array length, so unused seats
            // are refused.
            if (_playerIndex < 0 || _playerIndex >= PlayerCount)
                throw new ArgumentOutOfRangeException(nameof(_playerIndex), $"No player {_playerIndex + 1} at a table of {PlayerCount}!");
            return utilityShelves[_playerIndex];
        }
        public UtilityShelf GetPlayerNumberUtilityShelf(int _playerNumber) => GetPlayerIndexUtilityShelf(_playerNumber - 1);
        public UtilityShelf GetCurrentPlayerUtilityShelf() => GetPlayerNumberUtilityShelf(CurrentTurnPlayerNumber);

        /// <summary>
        /// Example: the numbers 1, 2, 1, 2 for 4 players are 2 distinct values, fewer than 4, so it
        /// is a team battle.
        /// </summary>
        public bool IsTeamBattle => EffectiveTeamNumbers().Distinct().Count() < PlayerCount;
        public int CurrentTeamNumber => GetCurrentAIPlayer().TeamNumber;

        public bool IsLocalClientAlive => IsPlayerIndexAlive(LocalClientPlayerNumber - 1);
        public bool IsLocalClientTeamAlive => LocalClientAIPlayer != null && LocalClientAIPlayer.IsTeamAlive();
        public bool IsLocalClientOnCurrentTeam => LocalClientAIPlayer != null && LocalClientAIPlayer.TeamNumber == CurrentTeamNumber;

        /// <summary>A player lives while their tower card does not burn.</summary>
        public bool IsPlayerIndexAlive(int _playerIndex)
        {
            // Before a deal, or for an index with no tower, the player counts as alive.
            if (fieldCards == null || fieldCards.Length == 0 || !TowerCardPositions.IsIndexValid(_playerIndex)) return true;
            AcreCard tower = fieldCards[TowerCardPositions[_playerIndex].Row, TowerCardPositions[_playerIndex].Column];
            return tower == null || !tower.IsOnFire;
        }

        /// <summary>1 for the players of the team still standing; the earlier a player fell, the lower their rank.</summary>
        public int GetPlayerNumberRank(int _playerNumber)
        {
            AIPlayer player = GetPlayerNumberAIPlayer(_playerNumber);
            if (player.IsTeamAlive()) return 1;
            // This counts only players who fell after this one and whose team is down too.
            // Example: with 4 players each on their own team, where player 3 fell and then player
            // 1, player 1 ranks 2 and player 3 ranks 3.
            int fallenLater = deathOrder.Skip(deathOrder.IndexOf(_playerNumber) + 1).Count(n => !GetPlayerNumberAIPlayer(n).IsTeamAlive());
            return 2 + fallenLater;
        }

        public bool DidPlayerNumberDieFirst(int _playerNumber) => deathOrder.Count > 0 && deathOrder[0] == _playerNumber;
        #endregion

        #region Field and deck
        [Header("Field")]
        [SerializeField] CardDeck cardDeck;
        [SerializeField, Tooltip("How far apart is each card?")] Vector2 cardOffset = new Vector2(0.3f, 0.4f);
        [SerializeField] Vector3 fieldRotation;
        [SerializeField] Vector3 cardRotation = new Vector3(90f, 0f, 0f);
        [SerializeField] float cardRot_tr = 90f;
        [SerializeField] float cardRot_tl = -90f;
        [SerializeField] float cardRot_tb = 180f;
        [SerializeField] GraveyardPhysicalConfig graveyardPhysicalCfg = new GraveyardPhysicalConfig { LocalPosition = new Vector3(-1.5f, 0f, 0f), CardOffset = 0.01f, Pivot = 0.5f };
        [SerializeField, Tooltip("Number of physics ticks to wait for the camera to look at something. (50Hz)")] int cameraLookAwaitTicks = 45;
        [SerializeField] AudioSFX sfxError;

        [Serializable]
        public struct GraveyardPhysicalConfig
        {
            public Vector3 LocalPosition;
            public Vector3 LocalRotation;
            public Vector3 CardRotation;
            public float CardOffset;
            [Range(0f, 1f)] public float Pivot;
        }

        AcreCard[,] fieldCards = new AcreCard[0, 0];
        Vector3[,] cardPositions = new Vector3[0, 0];
        List<AcreCard> graveyard = new List<AcreCard>();
        AcreCard mostRecentCardFlipped;
        AcreCard secondMostRecentCardFlipped;
        MatrixCoordinates[] TowerCardPositions = new MatrixCoordinates[0];
        MatrixCoordinates[] OpeningCardPositions = new MatrixCoordinates[0];
        /// <summary>Per player: the box of the field they may flip, as {first column, first row, last column, last row}.</summary>
        int[][] PlayerFieldBounds_xyXY = new int[0][];

        public AcreCard[,] FieldCards => fieldCards;
        public CardDeck CardDeck => cardDeck;

        public MatrixCoordinates MatrixCoordsOfAcreCard(AcreCard _acreCard)
        {
            int flatIndex = fieldCards.FlatIndexOf(_acreCard);
            if (flatIndex < 0) return new MatrixCoordinates(-1, -1);
            return fieldCards.CoordsAtFlatIndex(flatIndex);
        }

        /// <summary>Each player's tower stands on the far row of their side, in the middle of their strip.</summary>
        static MatrixCoordinates[] GetTowerCardPositions(MatrixSize _fieldSize, int _players)
        {
            int[][] bounds = GetPlayerFieldBounds(_fieldSize, _players);
            return Enumerable.Range(0, _players).Select(i =>
            {
                bool south = i < SeatsPerSide(_players);
                // Example: a 7x7 field with 2 players puts the towers at row 0 and row 6, both in
                // column 3.
                return new MatrixCoordinates(south ? 0 : _fieldSize.Rows - 1, (bounds[i][0] + bounds[i][2]) / 2);
            }).ToArray();
        }

        /// <summary>
        /// The first half of the players sit on the south side (row 0), left to right; the others on the north
        /// side, right to left. Each side is split into strips, one per seat; every strip reaches the middle row.
        /// </summary>
        static int[][] GetPlayerFieldBounds(MatrixSize _fieldSize, int _players)
        {
            int perSide = SeatsPerSide(_players), middle = _fieldSize.Rows / 2, width = _fieldSize.Columns / perSide;
            var result = new int[_players][];
            for (int i = 0; i < _players; i++)
            {
                bool south = i < perSide;
                // North seats count strips backwards, so with 4 players, player 3 uses strip 1 and
                // player 4 uses strip 0.
                int strip = south ? i : perSide - 1 - (i - perSide);
                // Strip width comes from integer division and the last strip takes the remainder.
                // Example: 11 columns for 4 players give width 5, so strip 0 covers columns 0 to 4
                // and strip 1 covers columns 5 to 10.
                int x = strip * width, X = strip == perSide - 1 ? _fieldSize.Columns - 1 : x + width - 1;
                // Both boxes include the middle row. With 7 rows, south covers rows 0 to 3 and
                // north covers rows 3 to 6.
                result[i] = south ? new[] { x, 0, X, middle } : new[] { x, middle, X, _fieldSize.Rows - 1 };
            }
            return result;
        }

        /// <summary>The fire starts from the middle row, shared by both sides.</summary>
        static MatrixCoordinates[] GetOpeningCardPositions(MatrixSize _fieldSize) =>
            Enumerable.Range(0, _fieldSize.Columns).Select(c => new MatrixCoordinates(_fieldSize.Rows / 2, c)).ToArray();

        void ComputeFieldLayout()
        {
            TowerCardPositions = GetTowerCardPositions(fieldSize, playerCount);
            OpeningCardPositions = GetOpeningCardPositions(fieldSize);
            PlayerFieldBounds_xyXY = GetPlayerFieldBounds(fieldSize, playerCount);
        }

        Vector3[,] GetFieldPositions3D()
        {
            var positions = new Vector3[fieldSize.Rows, fieldSize.Columns];
            Quaternion rotation = Quaternion.Euler(fieldRotation);
            for (int row = 0; row < fieldSize.Rows; row++)
                for (int column = 0; column < fieldSize.Columns; column++)
                {
                    // This centres the grid on this transform. With 7 columns spaced 0.3 apart,
                    // column 0 sits at -0.9 and column 6 at 0.9.
                    var local = new Vector3((column - (fieldSize.Columns - 1) / 2f) * cardOffset.x, 0f, (row - (fieldSize.Rows - 1) / 2f) * cardOffset.y);
                    positions[row, column] = transform.position + rotation * local;
                }
            return positions;
        }

        void PlaceCardOnFieldAtIndex(AcreCard _acreCard, int _flatIndex)
        {
            fieldCards.CoordsAtFlatIndex(_flatIndex, out int row, out int column);
            fieldCards[row, column] = _acreCard;
            _acreCard.gameObject.SetActive(true);
            _acreCard.transform.position = cardPositions[row, column];
            _acreCard.transform.eulerAngles = cardRotation + fieldRotation + Vector3.forward * cardRot_tb;
            // A dealt card always starts unstruck by the hatchet.
            _acreCard.StruckByHatchet = false;
        }

        /// <summary>Utilities spawned in the match that are in no player's locker (held, on a lift, dropped).</summary>
        Utility[] GetAllStrayUtilities() =>
            NetworkCustomUtilities.SpawnedObjects.Values.Select(netObj => netObj.GetComponent<Utility>())
                .Where(utility => utility != null && utility.GetOwnerPlayerNumber() == -1).ToArray();

        public void DismissAllLifts()
        {
            foreach (UtilityShelf utilityShelf in UtilityShelvesTrimmed)
                if (utilityShelf.UtilityLiftRef != null && utilityShelf.UtilityLiftRef.IsPresent)
                    utilityShelf.UtilityLiftRef.Dismiss();
        }
        #endregion

        #region Seating
        void SpatialSetup_2P(int _localPlayerNumber) => SeatPlayers(1, _localPlayerNumber);
        void SpatialSetup_4P(int _localPlayerNumber) => SeatPlayers(2, _localPlayerNumber);
        void SpatialSetup_6P(int _localPlayerNumber) => SeatPlayers(3, _localPlayerNumber);
        void SpatialSetup_8P(int _localPlayerNumber) => SeatPlayers(4, _localPlayerNumber);

        /// <summary>
        /// Seats the players around the table (south side left to right, then north side right to left), each
        /// with their shelf behind them. With rotated seating the table turns so the local player sits south.
        /// </summary>
        void SeatPlayers(int _perSide, int _localPlayerNumber)
        {
            // The local player sits north when their number is past the south seats; the table
            // then turns 180 degrees so they appear south.
            bool localSitsNorth = _localPlayerNumber > _perSide;
            fieldRotation = new Vector3(0f, rotatePlayerSeating && localSitsNorth ? 180f : 0f, 0f);
            Quaternion tableRotation = Quaternion.Euler(fieldRotation);
            AIPlayer[] players = AIPlayers;
            for (int i = 0; i < players.Length; i++)
            {
                bool south = i < _perSide;
                int strip = south ? i : _perSide - 1 - (i - _perSide);
                // Seats are centred on the table: with 2 per side spaced 1.5 apart, strips 0 and 1
                // sit at -0.75 and 0.75.
                var local = new Vector3((strip - (_perSide - 1) / 2f) * seatSpacing, 0f, south ? -seatDistance : seatDistance);
                // North seats face the other way, toward the table.
                Quaternion facing = tableRotation * Quaternion.Euler(0f, south ? 0f : 180f, 0f);
                players[i].transform.position = transform.position + tableRotation * local;
                players[i].transform.rotation = facing;
                UtilityShelf shelf = utilityShelves.ElementAt_Catch(i);
                if (shelf != null)
                {
                    // The shelf stands behind its player, against their facing.
                    shelf.transform.position = players[i].transform.position - players[i].transform.forward * shelfDistance;
                    shelf.transform.rotation = facing;
                }
            }
        }
        #endregion

        #region Turn state
        [Header("Turn")]
        [SerializeField] int currentTurnIndex;
        [SerializeField] bool ongoingDelivery;
        [SerializeField] bool ongoingDoubleDownPrompt;
        [SerializeField] bool gameSet = true;
        [SerializeField] bool isTurnStalled;
        [SerializeField] AcreCard.AcreEvents doubleDownCardType = AcreCard.AcreEvents.Null;
        bool doubleDownCardStruckByHatchet;
        readonly Dictionary<ulong, bool> clientInputStates = new Dictionary<ulong, bool>();
        NetVar<byte> afkPlayerNumber = new NetVar<byte>(0);
        readonly List<int> deathOrder = new List<int>();

        Action<ulong> giveUtilityToPlayer_handler;
        Func<string> ongoingSequence_Callback = () => string.Empty;
        Func<bool> seqCheck_PlayerBecomesCPU_Callback = () => false;
        Action seq_PlayerBecomesCPU_Callback = () => { };

        public UnityEvent OnGameSet = new UnityEvent();
        public UnityEvent OnNextTurn = new UnityEvent();
        public UnityEvent OnCleanupReset = new UnityEvent();

        public int CurrentTurnPlayerNumber => currentTurnIndex + 1;
        public bool OngoingDelivery { get => ongoingDelivery; set => ongoingDelivery = value; }
        public bool OngoingDoubleDownPrompt => ongoingDoubleDownPrompt;
        public bool GameSet => gameSet;
        /// <summary>Normally false. If true, the AI players wait before taking their turn (for sequences).</summary>
        public bool IsTurnStalled { get => isTurnStalled; set => isTurnStalled = value; }
        public bool IsDoublingDown => doubleDownCardType != AcreCard.AcreEvents.Null;
        public AcreCard.AcreEvents DoubleDownCardType => doubleDownCardType;
        public bool DoubleDownCard_WasStruckByHatchet => doubleDownCardStruckByHatchet;

        /// <summary>
        /// It is nobody's turn once the game is set.
        /// </summary>
        public bool IsPlayersTurn(int _playerNumber) => !gameSet && _playerNumber == CurrentTurnPlayerNumber;
        public bool IsLocalClientsTurn() => IsPlayersTurn(LocalClientPlayerNumber);

        public void BeginDoubleDownPrompt() => ongoingDoubleDownPrompt = true;
        public void EndDoubleDownPrompt() => ongoingDoubleDownPrompt = false;

        public void SetDoubleDownCardInfo(AcreCard.AcreEvents _type, bool _struckByHatchet)
        {
            doubleDownCardType = _type;
            doubleDownCardStruckByHatchet = _struckByHatchet;
        }

        public void ClearDoubleDownCardInfo() => SetDoubleDownCardInfo(AcreCard.AcreEvents.Null, false);

        /// <summary>Ticks (at 50 Hz) scaled to the current time scale: the same stretch of real time.</summary>
        public static int ScaledTime(float _ticks) => Mathf.RoundToInt(_ticks * Time.timeScale);
        #endregion

        #region Match flow
        /// <summary>Server: sends the setup values to every client, which deals the same field; then the first turn starts.</summary>
        [ServerOnly]
        public void Setup_ServerToClientsRpc()
        {
            NetworkOps.ThrowIfNotServer(nameof(Setup_ServerToClientsRpc));
            // The seed goes to every client along with the settings so that all of them shuffle
            // alike.
            Setup_ClientRpc(GetSetupValues, UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            StartMatch_Server().Forget();
        }

        [ClientRpc]
        void Setup_ClientRpc(MatchSettings _settings, int _deckSeed)
        {
            // The host is the server and already holds these values.
            if (!IsHost) ApplySetupValues(_settings);
            Setup_Client(_deckSeed);
            Cinematic_ReadyUp_Async(() => CinematicManager.Instance.OnlineVs_Intro(PlayerCount)).Forget();
        }

        /// <summary>Every client plays a cinematic the server waits for (the match intro: it lifts the countdown's blackout
        /// once the cards are dealt; a player's defeat), then is ready for the next turn.</summary>
        async UniTaskVoid Cinematic_ReadyUp_Async(Action _play)
        {
            try
            {
                _play();
                while (AnyOngoingSequence)
                    if (await UniTaskOps.Yield_WhileAlive(destroyCancellationToken, this, PlayerLoopTiming.FixedUpdate)) return;
            }
            catch (Exception e)
            {
                LogError($"{e}");
            }
            // This is reached after an exception too, so a failing cinematic still reports ready
            // and the server's wait is not held up by it.
            NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
        }

        /// <summary>Deals the field from a deck shuffled with the server's seed, so every client holds the same field.</summary>
        void Setup_Client(int _deckSeed)
        {
            // The last match is cleared before the deal, so no old card or utility remains.
            CleanupReset();

            byte[] teams = EffectiveTeamNumbers();
            AIPlayer[] players = AIPlayers;
            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetTeamNumber(teams[i]);
                players[i].DifficultyConfig = AIPlayer.GetAIDifficultyPreset(sv_CPULv);
                players[i].WipeSpyglassMemory();
                clientInputStates[GetPlayerClientId(i + 1)] = false;
            }

            ComputeFieldLayout();
            SeatLocalClient(LocalClientPlayerNumber);
            // This comes after seating because the positions are turned by fieldRotation, which
            // seating sets.
            cardPositions = GetFieldPositions3D();

            // The seed arrives from the server and is set right before the deck is filled and
            // shuffled, so every client draws the same order. A UnityEngine.Random call in between
            // that runs on only some clients would give those clients a different field.
            UnityEngine.Random.InitState(_deckSeed);
            cardDeck.Populate(cardSuitCount.Blanks, cardSuitCount.Redraws, cardSuitCount.Utilities, PlayerCount);
            cardDeck.Shuffle();

            fieldCards = new AcreCard[fieldSize.Rows, fieldSize.Columns];
            for (int i = 0; i < fieldCards.Length; i++)
            {
                // Tower positions take tower cards; every other spot takes the next unused card.
                bool isTower = TowerCardPositions.Contains(fieldCards.CoordsAtFlatIndex(i));
                AcreCard acreCard;
                bool drawn = isTower ? cardDeck.TryDrawTowerCard(out acreCard, true) : cardDeck.TryDrawNextUnusedCard(out acreCard, true);
                // The deck must hold a card for every spot: a 7x7 field needs 49.
                if (!drawn) throw new InvalidOperationException($"The deck ran out of cards while dealing a {fieldSize.Rows}x{fieldSize.Columns} field!");
                PlaceCardOnFieldAtIndex(acreCard, i);
            }
            PopulateGraveyard();
            // The fires start from the flat index of player 1's tower card.
            if (ForestFireManager.Instance != null) ForestFireManager.Instance.InitializeFires(fieldSize, fieldCards.FlatIndexOf(fieldCards[TowerCardPositions[0].Row, TowerCardPositions[0].Column]));

            gameSet = false;
            currentTurnIndex = 0;
            UpdateAvailableFieldCards();
        }

        [ServerOnly]
        async UniTaskVoid StartMatch_Server()
        {
            await NetworkCustomUtilities.AwaitClientsReady_Async(40f, 60f, false, nameof(StartMatch_Server));   // every client plays the intro first
            _ = SeqCheck_PlayerBecomesCPU;                                        // notes who is connected as the first turn begins
            // Passing false keeps index 0, so player 1 starts unless their tower already burns.
            NextTurn_Server(false);
        }

        /// <summary>Server: passes the turn (or keeps it: redraw, double down), syncs the turn to every client and lets the CPU play.</summary>
        [ServerOnly]
        public void NextTurn_Server(bool _proceedWithNextPlayer)
        {
            NetworkOps.ThrowIfNotServer(nameof(NextTurn_Server));
            if (gameSet) return;

            // The turn also moves on when the current player is dead, even if they would have kept
            // it.
            bool turnPasses = _proceedWithNextPlayer || !IsPlayerIndexAlive(currentTurnIndex);
            if (turnPasses)
            {
                // This skips players whose tower burns, and it needs at least one live player to
                // end.
                do currentTurnIndex = (currentTurnIndex + 1) % PlayerCount;
                while (!IsPlayerIndexAlive(currentTurnIndex));
                // A new player's turn clears the AFK mark.
                if (AfkPlayerNumber != 0) AfkPlayerNumber_Set(0);
            }

            // The state goes out before the next-turn RPC so that clients update the available
            // cards with the new turn.
            SyncGameState_ServerToClientsRpc();
            NextTurn_ClientRpc();
            SyncClientInputState_STCsRpg();
            if (TurnIndicator.Instance != null) TurnIndicator.Instance.UpdateTurnIndicator_Next_STCRpc();

            // This is checked only when the turn passes to another player.
            if (turnPasses && SeqCheck_PlayerBecomesCPU) PlayerBecomesCPU_Server().Forget();   // the player left since the last player's turn began
            if (IsCurrentPlayerAIPlayer())
                GetCurrentAIPlayer().HandleTakeTurn();
        }

        /// <summary>Server: the player whose turn begins has left; every client sees the CPU take their seat over, and the CPU
        /// waits for them (the turn is stalled) before it plays.</summary>
        [ServerOnly]
        async UniTaskVoid PlayerBecomesCPU_Server()
        {
            isTurnStalled = true;
            Seq_PlayerBecomesCPU_STCRpc();
            await NetworkCustomUtilities.AwaitClientsReady_Async(20f, 40f, false, nameof(PlayerBecomesCPU_Server));
            isTurnStalled = false;
        }

        [ClientRpc]
        void NextTurn_ClientRpc()
        {
            UpdateAvailableFieldCards();
            OnNextTurn?.Invoke();
        }

        [ClientRpc]
        void SyncGameState_ClientRpc(GameState _gameState)
        {
            if (!IsHost) SyncGameState_Client(_gameState);
        }

        /// <summary>Every client: the server granted a flip; the card shows what it is and turns over.</summary>
        [ClientRpc]
        void FlipCard_Execute_ClientRpc(MatrixCoordinates _matrixCoordinates, AcreCard.AcreEvents _acreEvent)
        {
            SetClientInputState(LocalClientId, false);
            FieldCards.GetElementAtCoords(_matrixCoordinates).RequestGranted_Use(_acreEvent);
        }

        /// <summary>Server: the effect of a card once its flip has played out.</summary>
        [ServerOnly]
        public void ExecuteCardEffect_Server(AcreCard _acreCard)
        {
            NetworkOps.ThrowIfNotServer(nameof(ExecuteCardEffect_Server));
            Log($"P{CurrentTurnPlayerNumber} flipped {_acreCard.AcreEvent}{(_acreCard.StruckByHatchet ? " (hatchet)" : "")} at {MatrixCoordsOfAcreCard(_acreCard)}");

            // A tower flip comes first: it ends any double down. The player number is the tower's
            // index in TowerCardPositions plus one.
            if (_acreCard.IsTowerCard)
            {
                ClearDoubleDownCardInfo();
                PlayerEliminated_Server(Array.IndexOf(TowerCardPositions, MatrixCoordsOfAcreCard(_acreCard)) + 1).Forget();
                return;
            }
            // This is checked before the hatchet case, so a struck second card of a double down
            // still settles the bet and adds 2 to a payout.
            if (IsDoublingDown)
            {
                ResolveDoubleDown_Server(_acreCard);
                return;
            }
            // A card struck by the hatchet has no effect of its own; the turn passes.
            if (_acreCard.StruckByHatchet)
            {
                NextTurn_Server(true);
                return;
            }
            switch (_acreCard.AcreEvent)
            {
                case AcreCard.AcreEvents.Redraw:
                    NextTurn_Server(false);
                    break;
                case AcreCard.AcreEvents.FoundUtility:
                    DeliverUtilities_Server(1).Forget();
                    break;
                default:
                    NextTurn_Server(true);
                    break;
            }
        }

        /// <summary>
        /// The second card of a double down settles the bet: a utility card pays utilities (utility + utility
        /// 3, redraw + utility 2, blank + utility 1; a hatchet strike adds 2 per card), a redraw lets the player
        /// go again, anything else busts.
        /// </summary>
        [ServerOnly]
        void ResolveDoubleDown_Server(AcreCard _secondCard)
        {
            AcreCard.AcreEvents first = doubleDownCardType, second = _secondCard.AcreEvent;
            int payout = GetDoubleDownPayout(first, doubleDownCardStruckByHatchet, second, _secondCard.StruckByHatchet);
            ClearDoubleDownCardInfo();
            SyncDoubleDownCardInfo_ClientRpc(AcreCard.AcreEvents.Null, false);

            // Without a payout, the turn is kept when either card was a redraw. For example,
            // redraw then blank passes false, so the same player flips again.
            if (payout > 0) DeliverUtilities_Server(payout).Forget();
            else NextTurn_Server(first != AcreCard.AcreEvents.Redraw && second != AcreCard.AcreEvents.Redraw);
        }

        public static int GetDoubleDownPayout(AcreCard.AcreEvents _first, bool _firstStruckByHatchet, AcreCard.AcreEvents _second, bool _secondStruckByHatchet)
        {
            if (_second != AcreCard.AcreEvents.FoundUtility) return 0;
            int payout;
            switch (_first)
            {
                case AcreCard.AcreEvents.FoundUtility: payout = 3; break;
                case AcreCard.AcreEvents.Redraw: payout = 2; break;
                case AcreCard.AcreEvents.Nothing: payout = 1; break;
                default: return 0;
            }
            if (_firstStruckByHatchet) payout += 2;
            // Example: utility then utility, both struck by the hatchet, pays 3 + 2 + 2 = 7. A
            // first card of any other kind pays nothing.
            if (_secondStruckByHatchet) payout += 2;
            return payout;
        }

        [ClientRpc]
        void SyncDoubleDownCardInfo_ClientRpc(AcreCard.AcreEvents _type, bool _struckByHatchet)
        {
            // The host set this itself on the server side.
            if (!IsHost) SetDoubleDownCardInfo(_type, _struckByHatchet);
        }

        /// <summary>Server: the player (whose turn it is: a tower stands in its own player's strip) flipped their tower; once one
        /// team is left standing the game is set, else every client sees the player retire (their model burns away), then the turn passes.</summary>
        [ServerOnly]
        async UniTaskVoid PlayerEliminated_Server(int _playerNumber)
        {
            // Teams are counted only from players whose tower does not burn.
            int teamsAlive = AIPlayers.Where(ai => IsPlayerIndexAlive(ai.PlayerIndex)).Select(ai => ai.TeamNumber).Distinct().Count();
            PlayerEliminated_ClientRpc((byte)_playerNumber, teamsAlive > 1);
            // One team or none left ends the match right away. The game set RPC follows the
            // elimination RPC, with no ready wait and no further turn.
            if (teamsAlive <= 1) { GameSet_ClientRpc(); return; }
            await NetworkCustomUtilities.AwaitClientsReady_Async(20f, 40f, false, nameof(PlayerEliminated_Server));
            NextTurn_Server(true);
        }

        [ClientRpc]
        void PlayerEliminated_ClientRpc(byte _playerNumber, bool _matchGoesOn)
        {
            // Each player is listed once, in the order they fell; the ranks read this order.
            if (!deathOrder.Contains(_playerNumber)) deathOrder.Add(_playerNumber);
            Log($"P{_playerNumber} ({NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(_playerNumber, -1)}) lost their tower!");
            if (_matchGoesOn) Cinematic_ReadyUp_Async(() => CinematicManager.Instance.PlayerDefeatSequence()).Forget();
        }

        [ClientRpc]
        void GameSet_ClientRpc()
        {
            // A ClientRpc also runs on the host, so this sets the server's own gameSet. From then
            // on NextTurn_Server returns early and a running delivery stops handing out utilities.
            gameSet = true;
            SetAllClientInputStates(false);
            Log("GAME SET!");
            OnGameSet?.Invoke();
        }

        /// <summary>
        /// Server: the current player's lift comes up and brings the utilities one by one; the player stores
        /// each (the CPU stores them at once); then the lift goes down and the turn passes.
        /// </summary>
        [ServerOnly]
        async UniTaskVoid DeliverUtilities_Server(int _count)
        {
            try
            {
                int playerNumber = CurrentTurnPlayerNumber;
                UtilityShelf shelf = GetPlayerNumberUtilityShelf(playerNumber);
                UtilityLift lift = shelf.UtilityLiftRef;
                // This is set and synced before the lift is called, so clients see the delivery as
                // ongoing while the lift rises.
                ongoingDelivery = true;
                SyncGameState_ServerToClientsRpc();
                CallLift_ClientRpc((byte)playerNumber);
                while (!lift.IsPresent)
                    if (await UniTaskOps.Yield_WhileAlive(destroyCancellationToken, this, PlayerLoopTiming.FixedUpdate)) return;

                // The loop stops early when the shelf has no empty locker or the game is set, so
                // fewer than _count utilities may arrive. A payout of 7 with 2 empty lockers
                // delivers 2.
                for (int i = 0; i < _count && shelf.GetIndexOfFirstEmptyLocker() > -1 && !gameSet; i++)
                {
                    // Every client hooks the spawn event and reports ready before the server
                    // spawns the utility, so no client misses the spawn.
                    DeliverUtility_ListenForNetworkObjectSpawn_ClientRpc((byte)playerNumber);
                    await NetworkCustomUtilities.AwaitClientsReady_Async(5f, 15f, false, nameof(DeliverUtilities_Server));
                    shelf.TEST_SpawnRandomUtility_Online();

                    while (lift.ShelfSlot.StoredUtility == null)
                        if (await UniTaskOps.Yield_WhileAlive(destroyCancellationToken, this, PlayerLoopTiming.FixedUpdate)) return;
                    Utility delivered = lift.ShelfSlot.StoredUtility;

                    if (IsPlayerAIPlayer(playerNumber))
                    {
                        // The CPU stores the utility at once: it leaves the lift for the first
                        // empty locker, with input opened for the CPU's client id before the store
                        // request.
                        lift.ShelfSlot.AI_RemoveStoredUtility();
                        Locker emptyLocker = shelf.Lockers.GetElementAtFlatIndex(shelf.GetIndexOfFirstEmptyLocker());
                        SetClientInputState(GetPlayerClientId(playerNumber), true);
                        emptyLocker.AI_ActionRequest_TryStore(playerNumber, delivered.NetworkObjectId);
                    }
                    else SetClientInputState_STCRpg(GetPlayerClientId(playerNumber), true);   // the player takes it from the lift
                    // Wait until the utility is stored in a locker (a player may be taken over by the CPU meanwhile).
                    while (delivered != null && delivered.GetOwnerPlayerNumber() == -1)
                        if (await UniTaskOps.Yield_WhileAlive(destroyCancellationToken, this, PlayerLoopTiming.FixedUpdate)) return;
                    lift.ShelfSlot.AI_RemoveStoredUtility();   // a CPU that took the player over stored it straight from the lift (GameLogic.PlayerDC_CheckAIPlayerTakeover)
                }

                // The lift must be down before the turn passes.
                DismissLift_ClientRpc((byte)playerNumber);
                while (lift.IsPresent)
                    if (await UniTaskOps.Yield_WhileAlive(destroyCancellationToken, this, PlayerLoopTiming.FixedUpdate)) return;
                ongoingDelivery = false;
                NextTurn_Server(true);
            }
            catch (Exception e)
            {
                LogError($"{e}");
            }
        }

        [ClientRpc]
        void CallLift_ClientRpc(byte _playerNumber)
        {
            ongoingDelivery = true;
            GetPlayerNumberUtilityShelf(_playerNumber).UtilityLiftRef.Call(false, false, false);
        }

        [ClientRpc]
        void DismissLift_ClientRpc(byte _playerNumber) => GetPlayerNumberUtilityShelf(_playerNumber).UtilityLiftRef.Dismiss();

        [ClientRpc, ReadyUp]
        void DeliverUtility_ListenForNetworkObjectSpawn_ClientRpc(byte _playerNumber)
        {
            giveUtilityToPlayer_handler = _networkObjectId =>
            {
                // The handler unhooks itself on the first spawn, so only the next spawned object
                // goes onto the lift.
                NetworkCustomUtilities.OnNetworkObjectSpawned_Id -= giveUtilityToPlayer_handler;
                Utility utility = NetworkCustomUtilities.GetSpawnedNetObj<Utility>(_networkObjectId);
                GetPlayerNumberUtilityShelf(_playerNumber).UtilityLiftRef.ShelfSlot.TryStoreUtility(utility, true);
                utility.Reclaim();
            };
            NetworkCustomUtilities.OnNetworkObjectSpawned_Id += giveUtilityToPlayer_handler;
            NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
        }

        /// <summary>Clears the match: cards, utilities and turn state (before a new deal or after a match).</summary>
        public void CleanupReset()
        {
            // The held utility is dropped before the utilities are destroyed.
            if (Utility.HeldUtility != null) Utility.HeldUtility.DropThisUtility(false);
            Utility.ClearHeldUtility();
            // Only the server destroys the networked utilities.
            if (IsServer) DestroyAllUtilities();
            if (cardDeck != null) cardDeck.DestroyAllCards();
            fieldCards = new AcreCard[0, 0];
            graveyard = new List<AcreCard>();
            mostRecentCardFlipped = secondMostRecentCardFlipped = null;
            deathOrder.Clear();
            clientInputStates.Clear();
            ClearDoubleDownCardInfo();
            ongoingDelivery = ongoingDoubleDownPrompt = false;
            // No turn can run until the next deal clears this.
            gameSet = true;
            afkPlayerNumber.ClientSet(0);
            OnCleanupReset?.Invoke();
        }

        /// <summary>Sets a player's team (console); the other clients are told.</summary>
        static async UniTaskVoid MpSetTeam(int _playerNumber, int _teamNumber)
        {
            if (Instance == null) return;
            await UniTask.Yield();
            byte[] teams = Instance.EffectiveTeamNumbers();
            // Player numbers start at 1. The seat changes now, and the stored numbers apply at the
            // next deal. A team number of 0 makes the next deal fall back to the default teams.
            teams[_playerNumber - 1] = (byte)_teamNumber;
            Instance.SetTeamNumbers(teams);
            Instance.GetPlayerNumberAIPlayer(_playerNumber).SetTeamNumber(_teamNumber);
            BraleDor.DebugConsole.Log(PlayerNumberTeams_List(), showStackTrace: false);
        }
        #endregion
    }
}
