using Cysharp.Threading.Tasks;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using Netcode.Extensions;
using QuickOutline;
#endif
using System;
using System.Linq;
using TMPro;
#if UNRESOLVED_USINGS
using Unity.Collections;
#endif
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
#if UNRESOLVED_USINGS
using Utilities;
#endif
using XtraOps;
using static DalmeTia.NetworkCustomUtilities;
#if UNRESOLVED_USINGS
using static BraleDor.AI;
#endif
using static BraleDor.DebugConsole;
#if UNRESOLVED_USINGS
using static BraleDor.HighPerformanceUpdates;
using static XtraOps.ScriptingOps;
using static XtraOps.AttributeOps;
using static XtraOps.Math;
#endif
using static XtraOps.StrOps;
using static XtraOps.ObjOps;
using static XtraOps.NetworkOps;
#if UNRESOLVED_USINGS
using static XtraOps.PhysicsOps;
#endif
using static XtraOps.CollectionOps;
#if UNRESOLVED_USINGS
using static XtraOps.UiOps;
#endif
using BraleDor;

namespace DalmeTia
{
    public partial class GameLogic : NetworkBehaviour
    {
        #region Locker
        #region Locker Common
        #region HoES
        #region Locker Use
        [ServerOnly]
        private void UseLocker_ValidateRequest_Server(byte _targetPlayerNumber, sbyte _lockerIndex, ulong _authorId)
        {
            NetworkOps.ThrowIfNotServer(nameof(UseLocker_ValidateRequest_Server));

            if (!ValidateGenericRequestConditions(_authorId))
                return;

            var container = Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber);
            Locker locker;
            if (_lockerIndex < 0)
            {
                locker = container.UtilityLiftRef.ShelfSlot;
            }
            else
            {
                locker = container.Lockers.GetElementAtFlatIndex(_lockerIndex);
            }

            int authorPlayerNumber = GetClientPlayerNumber(_authorId);
            if (!locker.ValidateRequest_Grab(authorPlayerNumber))
            {
                LogError($"ERROR: GameLogic.UseLocker_ValidateRequest_Server() - Locker.ValidateRequest_Use({authorPlayerNumber}) returned false!\n" +
                    "This could mean that the client's local Validation check was bypassed somehow.");
                NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_authorId);
                return;
            }

            UseLocker_Execute_ClientRpc(_targetPlayerNumber, _lockerIndex);
            SetClientInputState(_authorId, false);

            if (TurnIndicator.Instance != null)
                TurnIndicator.Instance.Timer_BypassSuspend();

            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_authorId);
        }

        [ClientRpc]
        private void UseLocker_Execute_ClientRpc(byte _targetPlayerNumber, sbyte _lockerIndex)
        {
            if (!NetworkManager.IsListening)
                return;

            //Client-side:
            if (IsClient || IsHost)
            {
                SetClientInputState(LocalClientId, false);

                var container = Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber);
                Locker locker;
                if (_lockerIndex < 0)
                {
                    locker = container.UtilityLiftRef.ShelfSlot;
                }
                else
                {
                    locker = container.Lockers.GetElementAtFlatIndex(_lockerIndex);
                }

                locker.RequestGranted_Grab();
            }
        }

        [Unused]
        [ServerOnly]
        public void AI_UseLocker_ActionRequest_Server(byte _targetPlayerNumber, sbyte _lockerIndex, int _authorPlayerNumber)
        {
            NetworkOps.ThrowIfNotServer(nameof(AI_UseLocker_ActionRequest_Server));

            UseLocker_ValidateRequest_Server(_targetPlayerNumber, _lockerIndex, GetPlayerClientId(_authorPlayerNumber));
        }
        #endregion


        #region Locker STORE
        [ActionReqNTCRpc]
        public void LockerStore_ActionRequest_NTCRpc(byte _targetPlayerNumber, sbyte _lockerIndex, ulong _utilityNetworkObjectId)
        {
            var flattenLockers = Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber).Lockers.FlattenArray();
            if (_lockerIndex > -1 && !flattenLockers.IsIndexValid(_lockerIndex))
            {
                LogError($"\nERROR: Locker index was out of range!");
                return;
            }

            if (!ActionRequest_ValidateAFKState(LocalClientId,
                $"{nameof(LockerStore_ActionRequest_ServerRpc)}(PL_{_targetPlayerNumber}, Locker[{_lockerIndex}])"))
                return;

            if (NetworkCustomUtilities.Instance.IsHoes)
            {
                LockerStore_ValidateRequest_Server(_targetPlayerNumber, _lockerIndex, _utilityNetworkObjectId, NetworkManager.ServerClientId);
            }
            else
            {
                if (!ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId))
                    return;

                LockerStore_ActionRequest_ServerRpc(_targetPlayerNumber, _lockerIndex, _utilityNetworkObjectId);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void LockerStore_ActionRequest_ServerRpc(byte _targetPlayerNumber, sbyte _lockerIndex, ulong _utilityNetworkObjectId, ServerRpcParams _rpcParams = default)
        {
            if (!NetworkManager.IsListening)
                return;

            //Server-side
            if (IsServer || IsHost)
            {
                if (!ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId,
                    $"{nameof(LockerStore_ActionRequest_ServerRpc)}(PL_{_targetPlayerNumber}, Locker[{_lockerIndex}])"))
                    return;

                LockerStore_ValidateRequest_Server(_targetPlayerNumber, _lockerIndex, _utilityNetworkObjectId, _rpcParams.Receive.SenderClientId);
            }
        }
        #endregion
        #endregion


        #region Locker STORE
        #region HoES
        [ServerOnly]
        private void LockerStore_ValidateRequest_Server(byte _targetPlayerNumber, sbyte _lockerIndex, ulong _utilityNetworkObjectId, ulong _authorId)
        {
            NetworkOps.ThrowIfNotServer(nameof(LockerStore_ValidateRequest_Server));

            if (!ValidateGenericRequestConditions(_authorId))
                return;

            var container = Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber);
            Locker locker;
            if (_lockerIndex < 0)
            {
                locker = container.UtilityLiftRef.ShelfSlot;
            }
            else
            {
                locker = container.Lockers.GetElementAtFlatIndex(_lockerIndex);
            }

            int authorPlayerNumber = GetClientPlayerNumber(_authorId);
            if (!locker.ValidateRequest_Store(authorPlayerNumber, _utilityNetworkObjectId))
            {
                LogError($"ERROR: GameLogic.LockerStore_ValidateRequest_Server() - Locker.ValidateRequest_UseStore({authorPlayerNumber}) returned false!\n" +
                    "This could mean that the client's local Validation check was bypassed somehow.");
                NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_authorId);
                return;
            }

            LockerStore_Execute_ClientRpc(_targetPlayerNumber, _lockerIndex, _utilityNetworkObjectId);
            SetClientInputState(_authorId, false);

            if (TurnIndicator.Instance != null)
                TurnIndicator.Instance.Timer_BypassSuspend();

            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_authorId);
        }

        [ClientRpc]
        private void LockerStore_Execute_ClientRpc(byte _targetPlayerNumber, sbyte _lockerIndex, ulong _utilityNetworkObjectId)
        {
            if (!NetworkManager.IsListening)
                return;

            //Client-side:
            if (IsClient || IsHost)
            {
                SetClientInputState(LocalClientId, false);

                var container = Instance.GetPlayerNumberUtilityShelf(_targetPlayerNumber);
                Locker locker;
                if (_lockerIndex < 0)
                {
                    locker = container.UtilityLiftRef.ShelfSlot;
                }
                else
                {
                    locker = container.Lockers.GetElementAtFlatIndex(_lockerIndex);
                }

                locker.RequestGranted_Store(_utilityNetworkObjectId);
            }
        }

        [ServerOnly]
        public void AI_LockerStore_ActionRequest_Server(byte _targetPlayerNumber, sbyte _lockerIndex, ulong _utilityNetworkObjectId, int _authorPlayerNumber)
        {
            NetworkOps.ThrowIfNotServer(nameof(AI_LockerStore_ActionRequest_Server));

            LockerStore_ValidateRequest_Server(_targetPlayerNumber, _lockerIndex, _utilityNetworkObjectId, GetPlayerClientId(_authorPlayerNumber));
        }
        #endregion
        #endregion
        #endregion
        #endregion


        #region Ongoing Sequence Check
        public System.Func<string> OngoingSequence_Callback { get => ongoingSequence_Callback; set => ongoingSequence_Callback = value; }
        /// <summary>return OngoingSequence_Callback.Invoke();</summary>
        public string OngoingSequence => OngoingSequence_Callback.Invoke();
        public bool AnyOngoingSequence => !string.IsNullOrEmpty(OngoingSequence);

        #region Player Becomes CPU Sequence
        public System.Func<bool> SeqCheck_PlayerBecomesCPU_Callback_Set(System.Func<bool> _func) => seqCheck_PlayerBecomesCPU_Callback = _func;
        private bool SeqCheck_PlayerBecomesCPU => seqCheck_PlayerBecomesCPU_Callback.Invoke();


        /// <summary>Executes its target on a Current Turn Player becomes CPU condition only if true.</summary>
        public System.Action Seq_PlayerBecomesCPU_Callback_Set(System.Action _func) => seq_PlayerBecomesCPU_Callback = _func;
        [ServerOnly]
        private void Seq_PlayerBecomesCPU_STCRpc()
        {
            NetworkOps.ThrowIfNotServer(nameof(Seq_PlayerBecomesCPU_STCRpc));
            if (IsOwner && IsOwnedByServer)
            {
                Seq_PlayerBecomesCPU_ClientRpc();
                return;
            }
        }

        [ClientRpc]
        private void Seq_PlayerBecomesCPU_ClientRpc()
        {
            if (!NetworkManager.IsListening)
                return;

            //Client-side
            if (IsClient || IsHost)
            {
                seq_PlayerBecomesCPU_Callback.Invoke();
            }
        }
        #endregion
        #endregion


        #region Main Behaviors
        void Awake()
        {
            TrySetSingleton();
            TeamNumbers = new byte[PlayerCount];
        }

        void Start()
        {}

        void Update()
        {}

        void FixedUpdate()
        {}
        #endregion


        #region Init
        private void Cleanup()
        {
            if (NetworkManager.Singleton == null)
                return;

            NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnect;
            NetworkManager.Singleton.OnClientStopped -= OnClientStopped;
        }

        void OnDestroy()
        {
            Cleanup();
        }

        void OnApplicationQuit()
        {
            Cleanup();
        }
        #endregion


        void Log(string _message, bool ServerOnly = false, bool ClientOnly = false)
        {
            if (!GameConfig.IsDevConsoleEnabled() || (ServerOnly && !ClientOnly && !IsServer) || (ClientOnly && !ServerOnly && IsServer))
                return;

            BraleDor.DebugConsole.Log(GetType(), _message, gameObject);
        }

        void LogWarning(string _message, bool ServerOnly = false, bool ClientOnly = false)
        {
            if (!GameConfig.IsDevConsoleEnabled() || (ServerOnly && !ClientOnly && !IsServer) || (ClientOnly && !ServerOnly && IsServer))
                return;

            BraleDor.DebugConsole.LogWarning(GetType(), _message, gameObject);
        }

        void LogError(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled())
                return;

            BraleDor.DebugConsole.LogError<GameLogic>(_message, gameObject);
        }

        #region Misc
        public void SFX_Error()
        {
            SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxError);
        }
        #endregion


        #region DevConsole Commands
        #region Command Processing
        [BraleDor.Command("GameLogic_Online", "CMD_HEADER")]
        private static void CmdHeader()
        {}


        #region Command Helpers
        private static void PrintStringList(string[] _array, string _title)
        {
            string str = $"{_title}: (<color=#b8d7a2>{_array.Length}</color>)";
            for (int i = 0; i < _array.Length; i++)
            {
                str += $"\n    [<color=#b8d7a2>{i}</color>] <color=#FFFFFF>{_array[i]}</color>";
            }
            str += "\n";
            BraleDor.DebugConsole.Log(str, showStackTrace: false);
        }
        #endregion

        #region Sorted
        #region Mechanics
        [BraleDor.Command("mp_give", "(Cheat) Gives the current player the specified utility.")]
        public static void ProcessCommand_MpGive()
        {
            string CommandInfo()
            {
                string clnCmd = "mp_give";
                CommandManager.TryGetCommandDesc(clnCmd, out string clnCmdDesc);
                return $"<color=#ff5a5a>\"{clnCmd}\"</color>\n" +
                    $" - {clnCmdDesc}\n" +
                    $" - Usage: <color=#FFFFFF>{clnCmd} <player-number> <utility></color>\n";
            }
            if (!CommandManager.AnyArgumentProvided())
            {
                BraleDor.DebugConsole.Log($"{CommandInfo()}", showStackTrace: false);
                return;
            }

            bool skipPlrNum = CommandManager.TryParseNextArg_String(out string plrNum);
            bool skipGpType = CommandManager.TryParseNextArg_String(out string utilType);

            if (!skipPlrNum)
            {
                BraleDor.DebugConsole.LogError($"\nERROR: No player number or utility type provided!\n", showStackTrace: false);
                BraleDor.DebugConsole.Log($"{CommandInfo()}", showStackTrace: false);
                return;
            }

            if (!skipGpType)
            {
                if (!Enum.TryParse(plrNum, true, out UtilityType _uType))
                {
                    BraleDor.DebugConsole.LogError($"\nERROR: Invalid UtilityType!\n", showStackTrace: false);
                    BraleDor.DebugConsole.Log($"{CommandInfo()}", showStackTrace: false);
                    return;
                }
                Instance.GiveUtilityToPlayer(_uType, (byte)Instance.CurrentTurnPlayerNumber).Forget();
                BraleDor.DebugConsole.Log("Gave " + NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(Instance.CurrentTurnPlayerNumber, -1) + " utility: " + _uType + "\n", showStackTrace: false);
            }
            else
            {
                if (!Enum.TryParse(utilType, true, out UtilityType _uType))
                {
                    BraleDor.DebugConsole.LogError($"\nERROR: Invalid UtilityType!\n", showStackTrace: false);
                    BraleDor.DebugConsole.Log($"{CommandInfo()}", showStackTrace: false);
                    return;
                }

                if (!plrNum.TryParseInt(out int _pNum))
                {
                    BraleDor.DebugConsole.LogError($"\nERROR: Invalid Player Number!\n", showStackTrace: false);
                    BraleDor.DebugConsole.Log($"{CommandInfo()}", showStackTrace: false);
                    return;
                }
                Instance.GiveUtilityToPlayer(_uType, (byte)_pNum).Forget();
                BraleDor.DebugConsole.Log("Gave " + NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(_pNum, -1) + " utility: " + _uType + "\n", showStackTrace: false);
            }
        }
        #endregion

        #region Cheats
        #region Rigging
        [BraleDor.Command("mp_enforceutility", "(Cheat) Forces a given player to always receive a given utility type.")]
        public static void ProcessCommand_MpEnforceUtility()
        {
            if (!CommandManager.AnyArgumentProvided())
            {
                BraleDor.DebugConsole.Log(CommandInfo_MpEnforceUtility(), showStackTrace: false);
                return;
            }

            if (!CommandManager.TryParseNextArg_Int(out int pNum))
            {
                BraleDor.DebugConsole.LogError($"\nERROR: Invalid player number!\n", showStackTrace: false);
                BraleDor.DebugConsole.Log(CommandInfo_MpEnforceUtility(), showStackTrace: false);
                return;
            }

            if (!CommandManager.AnyArgumentProvided())
            {
                Instance.GetPlayerNumberUtilityShelf(pNum).EnforceUtility = string.Empty;
                BraleDor.DebugConsole.Log($"P{pNum} will now receive utilities as normal.\n", showStackTrace: false);
                return;
            }

            if (!CommandManager.TryParseNextArg_String(out string uTypStr))
            {
                BraleDor.DebugConsole.LogError($"\nERROR: Invalid UtilityType!\n", showStackTrace: false);
                BraleDor.DebugConsole.Log(CommandInfo_MpEnforceUtility(), showStackTrace: false);
                return;
            }

            bool gotUtilityType = Enum.TryParse(uTypStr, true, out UtilityType utilType);

            if (!gotUtilityType)
            {
                BraleDor.DebugConsole.LogError($"\nERROR: Invalid UtilityType!\n", showStackTrace: false);
                BraleDor.DebugConsole.Log(CommandInfo_MpEnforceUtility(), showStackTrace: false);
                return;
            }

            Instance.GetPlayerNumberUtilityShelf(pNum).EnforceUtility = utilType.ToString();
            BraleDor.DebugConsole.Log($"P{pNum} will now only receive: <color=#b8d7a2>{utilType.ToString()}</color>\n", showStackTrace: false);
        }

        private static string CommandInfo_MpEnforceUtility()
        {
            string clnCmd = "mp_enforceutility";
            CommandManager.TryGetCommandDesc(clnCmd, out string clnCmdDesc);
            return $"<color=#ff5a5a>\"{clnCmd}\"</color>\n" +
                $" - {clnCmdDesc}\n" +
                $" - Usage: <color=#FFFFFF>{clnCmd} <player-number> <utility></color>\n";
        }

        [BraleDor.Command("mp_locker", "Use the locker of a given player.")]
        public static void ProcessCommand_MpLocker()
        {
            bool skipLckIndex = CommandManager.TryParseNextArg_Int(out int pNum);
            bool skipLckIndex_1 = CommandManager.TryParseNextArg_Int(out int lckIndex);
            if (skipLckIndex && !skipLckIndex_1)
            {
                if (!Instance.GetPlayerNumberUtilityShelf(Instance.LocalClientPlayerNumber).Lockers.IsFlatIndexValid(pNum))
                {
                    BraleDor.DebugConsole.LogError($"\nERROR: Invalid locker index!\n");
                    BraleDor.DebugConsole.Log(CommandInfo_MpLocker());
                    return;
                }
                Instance.GetPlayerNumberUtilityShelf(Instance.LocalClientPlayerNumber).Lockers.GetElementAtFlatIndex(pNum).Use();
                return;
            }
            if (skipLckIndex)
            {
                if (!Instance.AIPlayers.IsIndexValid(pNum - 1))
                {
                    BraleDor.DebugConsole.LogError($"\nERROR: Invalid playernumber!\n");
                    BraleDor.DebugConsole.Log(CommandInfo_MpLocker());
                    return;
                }
                if (!Instance.GetPlayerNumberUtilityShelf(pNum).Lockers.IsFlatIndexValid(lckIndex))
                {
                    BraleDor.DebugConsole.LogError($"\nERROR: Invalid locker index!\n");
                    BraleDor.DebugConsole.Log(CommandInfo_MpLocker());
                    return;
                }
                Instance.GetPlayerNumberUtilityShelf(pNum).Lockers.GetElementAtFlatIndex(lckIndex).Use();
                return;
            }
            BraleDor.DebugConsole.Log(CommandInfo_MpLocker());
        }

        private static string CommandInfo_MpLocker()
        {
            string clnCmd = "mp_locker";
            CommandManager.TryGetCommandDesc(clnCmd, out string clnCmdDesc);
            return $"<color=#ff5a5a>\"{clnCmd}\"</color>\n" +
                $" - {clnCmdDesc}\n" +
                $" - Usage: <color=#FFFFFF>{clnCmd} <player-number> <locker-index></color>\n";
        }
        #endregion

        #region Rules
        [BraleDor.Command("mp_rule_AllowTeamUtilityShare", "Allows team members to access each other's Lockers.")]
        private static void ProcCmd_RuleAllowTeamUtilityShare()
        {
            if (Instance == null)
            {
                BraleDor.DebugConsole.LogError<GameLogic>("[ERROR] No instance assigned!");
                return;
            }
            string alias = "mp_rule_AllowTeamUtilityShare";

            string CommandInfo()
            {
                string currVal = $"{Instance.Rule_AllowTeamUtilityShare}";
                string defVal = $"{false}";
                CommandManager.TryGetCommandDesc(alias, out string cmdDesc);
                return $"{Qt(alias).Clrd("#FF5A5A")}" +
                    $" = {Qt(currVal).Clrd("#FF5A5A")}"
                    + $" ( def. {Qt(defVal).Clrd("#FF5A5A")} )\n" +
                    $" - {cmdDesc}\n" +
                    $" - Usage: <color=#FFFFFF>{alias} <true-false></color>\n";
            }
            if (!CommandManager.AnyArgumentProvided())
            {
                BraleDor.DebugConsole.Log(CommandInfo(), showStackTrace: false);
                return;
            }

            CommandManager.TryParseNextArg_Bool(out bool nextVal);

            Instance.rule_AllowTeamUtilityShare = nextVal;

            BraleDor.DebugConsole.Log<GameLogic>($"{QtClrd(alias, "#FF5A5A")}" +
                $" set to {Instance.Rule_AllowTeamUtilityShare.Colored()}");
        }
        #endregion
        #endregion
        #region DevConsole
        #region Team system
        /// <summary>Sets team number of the given player.</summary>
        [Command("mp_setteam", "Sets team number of the given player. (not working)")]
        public static void ProcessCommand_MpSetTeam()
        {
            if (!CommandManager.TryParseNextArg_Int(out int pNum))
            {
                BraleDor.DebugConsole.LogError($"\nERROR: Invalid player number!\n", showStackTrace: false);
                BraleDor.DebugConsole.Log(CommandInfo_MpSetTeam(), showStackTrace: false);
                BraleDor.DebugConsole.Log(PlayerNumberTeams_List(), showStackTrace: false);
                return;
            }

            if (!CommandManager.TryParseNextArg_Int(out int tNum))
            {
                BraleDor.DebugConsole.LogError($"\nERROR: Invalid team number!\n", showStackTrace: false);
                BraleDor.DebugConsole.Log(CommandInfo_MpSetTeam(), showStackTrace: false);
                BraleDor.DebugConsole.Log(PlayerNumberTeams_List(), showStackTrace: false);
                return;
            }

            MpSetTeam(pNum, tNum).Forget();
        }

        private static string CommandInfo_MpSetTeam()
        {
            string clnCmd = "mp_setteam";
            CommandManager.TryGetCommandDesc(clnCmd, out string clnCmdDesc);
            return $"<color=#ff5a5a>\"{clnCmd}\"</color>\n" +
                $" - {clnCmdDesc}\n" +
                $" - Usage: <color=#FFFFFF>{clnCmd} <player-number> <team-number></color>\n";
        }

        private static string PlayerNumberTeams_List()
        {
            try
            {
                string[] arrNames = new string[Instance.PlayerCount];
                for (int i = 0; i < arrNames.Length; i++)
                {
                    arrNames[i] = $"\"{NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(i + 1, -1)}\"";
                }
                arrNames.Select(x => x.ToString()).ToArray().AlignedLengths();

                var header = "\nPlayer Team Numbers:";
                for (int i = 0; i < arrNames.Length; i++)
                {
                    int pNum = i + 1;
                    var PNWrap = Instance.IsPlayerAIPlayer(pNum) ? $"[<color=#b8d7a2>CPU{pNum}</color>]" : $"[<color=#b8d7a2>PL_{pNum}</color>]";
                    header += $"\n  {PNWrap} <color=#ff5a5a>{arrNames[i]}</color>: <color=#b8d7a2>TEAM_{Instance.GetPlayerTeamNumber(pNum)}</color>";
                }
                header += "\n";
                return header;
            }
            catch (Exception e)
            {
                BraleDor.DebugConsole.LogError($"{e}");
                return string.Empty;
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
