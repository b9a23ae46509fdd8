/*
 * Represents one locker on a player's utility shelf, or the ShelfSlot of a shelf's UtilityLift,
 * that holds at most one Utility and animates its door. Local input enters through Use, which
 * validates a store or grab and forwards it to GameLogic RPCs; the granted callbacks then run a
 * camera-and-door cinematic, with a watch variant for clients whose turn it isn't. Door animations
 * are async loops stepped on FixedUpdate that set State to Busy and flip isAjar only when they
 * finish, so cinematics poll IsAjar to order open, transfer and close. Inspect drives hover
 * prompts and outline colours through a small focusState machine.
 */
using System;
using System.Collections;

using XtraOps;

using UnityEngine;
using Cysharp.Threading.Tasks;

using BraleDor;

using DDebugConsole = BraleDor.DebugConsole;
using VInspector;
using MyBox;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;
using FoldoutAttribute = VInspector.FoldoutAttribute;

namespace DalmeTia
{
    public class Locker : MonoBehaviour, IInteractable, IForceInitialize
    {
        #region Statics
        /// <summary>
        /// Static, so one flag covers every Locker; Log, LogWarning and LogError all return early
        /// when it is false.
        /// </summary>
        [ShowInInspector]
        [SerializeField]
        public static bool s_debugLog = true;
        #endregion

        [Header("Locker")]
        [SerializeField] private Utility storedUtility = null;
        /// <summary>
        /// Distance along the locker's up axis added to its pivot when SyncStoredUtilityPosition
        /// places the stored utility.
        /// </summary>
        [SerializeField] private float storedUtilityHeightOffset = 0f;

        /// <summary>
        /// Set only by SetAjarState, which runs at the very end of Open_RT and Close_RT, so it
        /// stays false for the whole opening animation and true for the whole closing one.
        /// </summary>
        [ReadOnly]
        [SerializeField] private bool isAjar = default;

        [SerializeField] private GameObject doorModel = default;

        #region Open/Close Configs
        /// <summary>
        /// When true, the cinematics close the door after the utility has been taken or placed.
        /// </summary>
        [SerializeField]
        private bool autoClose = true;

        [Header("Open/Close")]
        [SerializeField] private Vector3 rotationOpen = new Vector3(90f, -90f, 0f);
        [SerializeField] private Vector3 rotationClosed = new Vector3(90f, 0f, 0f);

        /// <summary>
        /// Total animation length in FixedUpdate steps, split into two halves. With 25, each half
        /// loops while i &lt; 12.5, so i runs 0 to 12: 13 steps per half and 26 in all.
        /// </summary>
        [SerializeField] private int durationf = 25;
        /// <summary>
        /// Passed to Ops.ELerp for the first half of each door animation, and the four bounce
        /// values to Ops.BounceCurve for the second half.
        /// </summary>
        [SerializeField] private float bounce_elerpSteepness = 0.05f;
        [SerializeField] private float bounce_power = 0.05f;
        [SerializeField] private float bounce_freq = 8f;
        [SerializeField] private float bounce_dampening = 4f;

        /// <summary>
        /// Local offset from the locker, converted with TransformDirection, that the camera looks
        /// from when it frames the open door.
        /// </summary>
        [SerializeField] private Vector3 open_lookFromLocalPoint = new Vector3(-1f, 0.16666666f, 0.16666666f);
        #endregion

        [Header("Utility Storage")]
        [SerializeField] private Vector3 store_iLocalPosition = Vector3.right * -1.25f;
        /// <summary>
        /// Fraction of the remaining distance covered in each placement step. At 0.15, 0.85^25 ≈
        /// 0.017 of the distance is left after 25 steps, about 0.02 units from a 1.25 start.
        /// </summary>
        [SerializeField] private float store_LerpSteepness = 0.15f;
        /// <summary>
        /// When false, Cinematic_UtilityPlaced_RT only waits its 25 steps with the utility held at
        /// the start offset, then sets full fade.
        /// </summary>
        [SerializeField] private bool useReLerp = true;
        #region cache
        /// <summary>
        /// Cache for TryGetUtilityLift: Item1 is the result, Item2 the lift found, Item3 whether
        /// the search has run. Once Item3 is true the search never runs again for this instance.
        /// </summary>
        [CachedResult] private (bool, UtilityLift, bool) tryGetUtilityLift_staticResult = (false, null, false);
        /// <summary>
        /// Holds the shelf found by GetUtilityShelf; a failed search is not cached, so it is
        /// retried on every access.
        /// </summary>
        [CachedResult] private UtilityShelf getUtilityShelf_c = default;
        #endregion


        #region IInteractable interface boilerplate
        #region State
        [Foldout("IInteractable")]
        byte Foldout_IInteractable = default;

        [Multiline]
        [SerializeField] private string _desc = "LOCKER\nStores a utility.";
        [SerializeField] private bool reportMissingTranslation = true;

        [SerializeField] private UseState _state = default;
        #endregion

        #region Prompting
        /// <summary>
        /// Exposes the serialized forceInitialize flag through the interface; Initialized is a
        /// plain auto-property.
        /// </summary>
        bool IForceInitialize.ForceInitialize => forceInitialize;
        bool IForceInitialize.Initialized { get; set; }
        [SerializeField] private bool forceInitialize = true;
        /// <summary>
        /// Preloads the locked, open and close clips so the first door animation doesn't wait on
        /// loading.
        /// </summary>
        void IForceInitialize.Init()
        { lockedSFX.TryPreload();openSFX.TryPreload();closeSFX.TryPreload(); }

        /// <summary>
        /// <para>Will be shown in the case that the <see cref="Locker"/> is belongs to the enemy team.</para>
        /// </summary>
        [SerializeField] private GameObject promptLock = null;
        [SerializeField] private GameObject promptBrokenLock = null;

        /// <summary>
        /// <para>Will be shown in the case that a deniable action is triggered.</para>
        /// <para>
        /// <list type="bullet">
        /// <br>• Storage request with invalid/forbidden utility</br>
        /// </list>
        /// </para>
        /// </summary>
        [SerializeField] private GameObject promptDeny = null;

        /// <summary>
        /// <para>Will be shown when <see cref="Utility.HeldUtility"/> is not <see langword="null"/> while that<br/>
        /// utility has <c><b><see cref="Utility.AllowStorage"/> = <see langword="true"/></b></c>.</para>
        /// </summary>
        [SerializeField] private GameObject promptStoreUtility = null;

        /// <summary>
        /// <para>Will be shown when locker isn't locked, doesn't contain a utility, and player isn't holding any utility.</para>
        /// </summary>
        [SerializeField] private GameObject promptIdentifier = null;

        /// <summary>
        /// Each entry has both its own enabled flag and its OutlineRef toggled by HandlePrompts;
        /// the array must be assigned, because it is looped over without a null check.
        /// </summary>
        [SerializeField] private OutlineFlashing[] outlineFlashings = null;

        /// <summary>
        /// Kept so HandlePrompt can stop a running prompt routine before it starts a new one.
        /// </summary>
        Coroutine handlePromptRoutine = null;

        [EndFoldout]
        byte EndFoldout_IInteractable = default;

        [Foldout("IForceInitialize")]
        byte Foldout_IForceInitialize = default;

        [SerializeField] private AudioSFX lockedSFX = default;
        [SerializeField] private AudioSFX openSFX = default;
        [SerializeField] private AudioSFX closeSFX = default;

        [EndFoldout]
        byte EndFoldout_IForceInitialize = default;
        #endregion
        #endregion

        #region IInteractable/Establish State events
        void SetState(UseState _newState) => State = _newState;
        #endregion
        #region IInteractable events


        #region Use
        /// <summary>
        /// Reached from RequestGranted_Grab. With a stored utility it starts the fetch cinematic;
        /// otherwise it closes this door if open and, for shelf lockers, asks the shelf to close
        /// all its lockers. Returns true on every path.
        /// </summary>
        private bool TryUse()
        {
            if (StoredUtility != null)
            {
                Cinematic_Fetch();
                return true;
            }

            if (IsAjar)
                Close();

            if (!BelongsToUtilityLift)
                UtilityShelf.CloseAllLockers();

            return true;
        }
        #region Fetch/Store
        /// <summary>
        /// <para>Takes the stored utility out of the <see cref="Locker"/>.</para>
        /// </summary>
        private void ActionRequest_TryGrab(int _authorPlayerNumber)
        {
            // Use only routes here when nothing is held, so reaching this throw means the caller
            // skipped that check.
            if (Utility.HeldUtility != null)
                throw new InvalidOperationException("Already holding utility! This message should not appear!");

            if (!ValidateRequest_Grab(_authorPlayerNumber))
                return;

            // Lift lockers have no place in the shelf's Lockers grid, so the RPC carries -1
            // instead of a flat index; shelf lockers send their flat index cast to sbyte.
            if (BelongsToUtilityLift)
            {
                GameLogic.Instance.UseLocker_ActionRequest_NTCRpc((byte)PlayerNumber, -1);
                return;
            }

            GameLogic.Instance.UseLocker_ActionRequest_NTCRpc((byte)PlayerNumber, (sbyte)UtilityShelfFlatIndex);
        }
        /// <summary>
        /// <para>Used ONLY by SERVER to trigger fetch needed by AI Player.</para>
        /// <para>NOTE: Must be called by SERVER!</para>
        /// </summary>
        [Unused]
        public void AI_ActionRequest_TryGrab(int _authorPlayerNumber)
        {
            // Runs the same checks as the local path, then passes the author player number to the
            // server-side request explicitly, since no local client owns this action.
            if (!ValidateRequest_Grab(_authorPlayerNumber))
                return;

            GameLogic.Instance.AI_UseLocker_ActionRequest_Server((byte)PlayerNumber, (sbyte)UtilityShelfFlatIndex, _authorPlayerNumber);
        }
        /// <summary>
        /// Builds on ValidateRequest_Use and adds the grab-specific checks in order: no delivery in
        /// progress, nothing already held, something stored, and the stored utility's own pickup
        /// check. Each failure is logged with a prefix such as "P2.Locker.ValidateRequest_Grab()|".
        /// </summary>
        public bool ValidateRequest_Grab(int _authorPlayerNumber)
        {
            string logBase = $"P{_authorPlayerNumber}.Locker.{nameof(ValidateRequest_Grab)}()|";

            // If validation is turned off in GameLogic, ValidateRequest_Use returns true early,
            // but the grab checks below still run.
            if (!ValidateRequest_Use(_authorPlayerNumber))
                return false;

            if (GameLogic.Instance.OngoingDelivery)
            {
                Log($"{logBase} DENIED: Cannot grab from Locker during an OngoingDelivery!");
                return false;
            }

            if (Utility.HeldUtility != null)
            {
                Log($"{logBase} ERROR: Already holding a {Utility.HeldUtility.UtilityType}!");
                return false;
            }

            if (StoredUtility == null)
            {
                Log($"{logBase} ERROR: Nothing stored in that locker!");
                return false;
            }

            if (!StoredUtility.ValidateRequest_PickupUtility(_authorPlayerNumber))
            {
                Log($"{logBase} DENIED: {StoredUtility.UtilityType.Colored()}{".ValidateRequest_PickupUtility"}" + $" returned FALSE!");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Marks the locker Busy before TryUse so no second request passes the Ready check while
        /// the fetch cinematic is starting; Open_RT later sets it back to Ready.
        /// </summary>
        public void RequestGranted_Grab()
        {
            State = UseState.Busy;
            TryUse();
        }
        #endregion
        #region Store
        /// <summary>
        /// <para>Stores a utility in the selected <see cref="Locker"/>.</para>
        /// </summary>
        private void ActionRequest_TryStore(int _authorPlayerNumber, ulong _utilityNetworkObjectId)
        {
            // Use only routes here when a utility is held, so this branch logs and stops rather
            // than sending a request with a stale id.
            if (Utility.HeldUtility == null)
            {
                LogError($"ERROR: ActionRequest_TryStore() - Utility.HeldUtility was null! This message should not appear!");
                return;
            }

            if (!ValidateRequest_Store(_authorPlayerNumber, _utilityNetworkObjectId))
                return;

            GameLogic.Instance.LockerStore_ActionRequest_NTCRpc((byte)PlayerNumber, (sbyte)UtilityShelfFlatIndex, _utilityNetworkObjectId);
        }
        /// <summary>
        /// Server-side variant for AI players: the same validation, then the author player number
        /// goes to GameLogic directly.
        /// </summary>
        public void AI_ActionRequest_TryStore(int _authorPlayerNumber, ulong _utilityNetworkObjectId)
        {
            if (!ValidateRequest_Store(_authorPlayerNumber, _utilityNetworkObjectId))
                return;

            GameLogic.Instance.AI_LockerStore_ActionRequest_Server((byte)PlayerNumber, (sbyte)UtilityShelfFlatIndex, _utilityNetworkObjectId, _authorPlayerNumber);
        }
        /// <summary>
        /// Checks in order: the shared use rules, not a lift slot, the id resolves to a spawned
        /// NetworkObject carrying a Utility, the utility allows storage, it has no other known
        /// owner, the locker is empty, and State is Ready.
        /// </summary>
        public bool ValidateRequest_Store(int _authorPlayerNumber, ulong _utilityNetworkObjectId)
        {
            string logBase = $"P{_authorPlayerNumber}.Locker.{nameof(ValidateRequest_Store)}()|";

            if (!ValidateRequest_Use(_authorPlayerNumber))
                return false;

            // Lift lockers pass ValidateRequest_Use when the lift is present, but storing into
            // them is refused here outright.
            if (TryGetUtilityLift(out UtilityLift utilityLiftRef))
            {
                LogError($"{logBase} DENIED: Locker belongs to a UtilityLift that cannot store utilities!");
                return false;
            }

            if (!NetworkCustomUtilities.SpawnedObjects.TryGetValue(_utilityNetworkObjectId, out var networkObject))
            {
                LogError($"{logBase} ERROR: _utilityNetworkObjectId doesn't point to any spawned NetworkObject! ({_utilityNetworkObjectId})");
                return false;
            }

            var _utility = networkObject.GetComponent<Utility>();

            if (_utility == null)
            {
                LogError($"{logBase} ERROR: NetworkObject contains no Utility component! ({networkObject.gameObject})");
                return false;
            }

            if (!_utility.AllowStorage)
            {
                LogError($"{logBase} DENIED: Cannot store {_utility.UtilityType}!");
                return false;
            }

            int knownOwnerPlayerNumber = _utility.GetOwnerPlayerNumber();
            // An owner number of -1 means no known owner, so any player may store it; otherwise
            // only that owner can. Example: owner 3 with author 1 is denied.
            if (knownOwnerPlayerNumber != -1 && knownOwnerPlayerNumber != _authorPlayerNumber)
            {
                LogError
                (
                    $"{logBase} DENIED: This {_utility.UtilityType.ToString()}" +
                    $" belongs to Player {knownOwnerPlayerNumber}!" +
                    $"  *AuthorPlayerNumber: {_authorPlayerNumber}"
                );
                return false;
            }

            if (StoredUtility != null)
            {
                LogError($"{logBase} DENIED: Locker already has {StoredUtility.UtilityType}!");
                return false;
            }

            if (State != UseState.Ready)
            {
                LogError($"{logBase} DENIED: Locker.UseState Inactive!");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Drops whatever is held, makes the utility named by the network id the held one, and
        /// passes that held utility to Cinematic_Store. State is set to Ready first because
        /// TryStoreUtility, called inside the cinematic, refuses when it isn't.
        /// </summary>
        public void RequestGranted_Store(ulong _utilityNetworkObjectId)
        {
            Utility.HeldUtility?.DropThisUtility(true);
            Utility.SetHeldUtility(NetworkCustomUtilities.NetworkManagerSingleton.SpawnManager.SpawnedObjects[_utilityNetworkObjectId].GetComponent<Utility>());
            State = UseState.Ready;
            Cinematic_Store(Utility.HeldUtility);
        }
        #endregion
        /// <summary>
        /// Shared gate for grab and store. When GameLogic's D_CL_RequireValidation is off, it only
        /// warns and returns true; otherwise it requires the author's turn, access to this locker,
        /// a present lift for lift lockers, and no open DoubleDownPrompt.
        /// </summary>
        private bool ValidateRequest_Use(int _authorPlayerNumber)
        {
            string logBase = $"P{_authorPlayerNumber}.Locker.{nameof(ValidateRequest_Use)}()|";

            if (GameLogic.Instance == null)
            {
                LogError($"{logBase} ERROR: GameLogic.Instance was null!");
                return false;
            }

            if (!GameLogic.Instance.D_CL_RequireValidation)
            {
                LogWarning($"{logBase} WARNING: Validation check was bypassed!");
                return true;
            }

            if (!GameLogic.Instance.IsPlayersTurn(_authorPlayerNumber))
            {
                LogError
                (
                    $"{logBase} DENIED: Must be the player's turn!\n" +
                    $"  *AuthorPlayerNumber: {_authorPlayerNumber}\n" +
                    $"  *CurrentTurnPlayerNumber: {GameLogic.Instance.CurrentTurnPlayerNumber}"
                );
                return false;
            }

            // Access is by owner, or by team when team sharing is on; see IsAccessibleToPlayer.
            if (!IsAccessibleToPlayer(_authorPlayerNumber))
            {
                Log
                (
                    $"{logBase} DENIED: ShelfSlot is locked!\n" +
                    $"  *Author PlayerNumber: {_authorPlayerNumber}\n" +
                    $"  *Locker PlayerNumber: {PlayerNumber}"
                );
                return false;
            }

            if (TryGetUtilityLift(out UtilityLift utilityLiftRef) && !utilityLiftRef.IsPresent)
            {
                Log($"{logBase} DENIED: Locker belongs to a UtilityLift that isn't present!");
                return false;
            }

            if (GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                Log($"{logBase} Cannot use locker during an ongoing DoubleDownPrompt!");
                return false;
            }

            return true;
        }
        #endregion
        #endregion


        #region Properties/Handlers
        public Utility StoredUtility => storedUtility;
        /// <summary>
        /// On the server, a non-null utility is also tagged with this locker's player number as its
        /// known owner. Clearing to null tags nothing, and the utility keeps its last tag.
        /// </summary>
        private void SetStoredUtility(Utility _utility)
        {
            storedUtility = _utility;

            if (NetworkCustomUtilities.Instance.IsServer && _utility != null)
                _utility.SetKnownOwnerPlayerNumber((byte)PlayerNumber);
        }
        /// <summary>
        /// Goes through SetStoredUtility so the server owner tagging still applies.
        /// </summary>
        public void ForceSetStoredUtility(Utility _utility) => SetStoredUtility(_utility);

        /// <summary>
        /// <para>Returns <see cref="bool"/>: <see langword="true"/> if <see cref="Locker"/> <i>doesn't</i> belong to <see cref="GameLogic.CurrentTeamNumber"/>.</para>
        /// </summary>
        public bool IsLocked => !BelongsToCurrentTeam;

        /// <returns><see langword="bool"/>: <see langword="true"/> if <see cref="Locker"/> is open.</returns>
        public bool IsAjar => isAjar;
        public void SetAjarState(bool _isAjar) => isAjar = _isAjar;

        /// <summary>
        /// Refuses when not Ready, when locked unless _ignoreLocks is true, or when occupied; a
        /// lock or occupancy refusal also plays the camera deny sound. On success it drops the
        /// utility from the hand, records it, snaps it into place, marks it Ready and closes an
        /// open door.
        /// </summary>
        public bool TryStoreUtility(Utility _utility, bool _ignoreLocks = false)
        {
            if (State != UseState.Ready)
                return false;

            if (!_ignoreLocks && IsLocked)
            {
                Log($"TryStoreUtility({_utility?.UtilityType.Colored()}): LOCKED! (Locker_{GetIdentifier()})");
                CameraController.Instance.SFX_Deny();
                return false;
            }

            if (StoredUtility != null)
            {
                CameraController.Instance.SFX_Deny();
                Log($"[ERROR] TryStoreUtility({_utility?.UtilityType.Colored()}): Locker({GetIdentifier()}) is already occupied!");
                return false;
            }

            // DropThisUtility comes before SetStoredUtility so the drop logic acts on the utility
            // before the locker takes it over.
            _utility.DropThisUtility(true);
            SetStoredUtility(_utility);
            SyncStoredUtilityPosition();
            _utility.State = UseState.Ready;

            if (IsAjar) Close();

            return true;
        }
        /// <summary>
        /// Clears only the reference through SetStoredUtility; the utility's GameObject is not
        /// touched here.
        /// </summary>
        public void TryDestroyStoredUtility()
        {
            if (StoredUtility == null)
                return;

            SetStoredUtility(null);
        }
        /// <summary>
        /// Places the stored utility at the locker pivot raised by storedUtilityHeightOffset along
        /// the locker's up axis, and copies the locker's rotation. Example: offset 0.5 with an
        /// upright locker puts it half a unit above the pivot.
        /// </summary>
        public void SyncStoredUtilityPosition()
        {
            if (StoredUtility == null)
                return;

            StoredUtility.transform.position = transform.position;
            StoredUtility.transform.position += transform.up * storedUtilityHeightOffset;
            StoredUtility.transform.rotation = transform.rotation;
        }
        #endregion
        #region Methods
        /// <remarks>
        /// <para>Purely for clarity.</para>
        /// </remarks>
        public void Open() => Open_RT().Forget();
        /// <summary>
        /// Returns early if already open. The first half eases the door from closed to open; the
        /// second half blends from open back toward closed by the BounceCurve value; then it snaps
        /// exactly to rotationOpen.
        /// </summary>
        private async UniTaskVoid Open_RT()
        {
            try
            {
                if (IsAjar)
                {
                    Log($"Open_RT()| Already open!");
                    return;
                }

                State = UseState.Busy;


                SFXSourcePool.Instance.SpawnSFX(transform.position, openSFX);


                // Dividing by 2f keeps the fraction, so an odd duration such as 25 gives 12.5 and
                // the loop condition i < 12.5 still runs 13 steps.
                float halfTimef = durationf / 2f;
                int i = 0;
                float LerpVal;

                while (i < halfTimef)
                {
                    // i / halfTimef goes 0, 0.08 … 0.96 with the default 25, never reaching 1; the
                    // snap after the second loop fixes the final pose.
                    LerpVal = Ops.ELerp(0f, 1f, (i / halfTimef), bounce_elerpSteepness);
                    doorModel.transform.localEulerAngles = Vector3.Lerp(rotationClosed, rotationOpen, LerpVal);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    i++;
                }

                i = 0;

                while (i < halfTimef)
                {
                    LerpVal = Ops.BounceCurve(bounce_power, bounce_freq, bounce_dampening, (i / halfTimef));
                    doorModel.transform.localEulerAngles = Vector3.Lerp(rotationOpen, rotationClosed, LerpVal);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    i++;
                }


                // Forces the exact open pose, since neither loop reaches t = 1.
                doorModel.transform.localEulerAngles = rotationOpen;

                // The ajar flag flips only now, which is what the cinematics wait for before they
                // move the utility.
                SetAjarState(true);
                State = UseState.Ready;
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"BREAK!");
            }
        }

        /// <remarks>
        /// <para>Purely for clarity.</para>
        /// </remarks>
        public void Close() => Close_RT();
        /// <summary>
        /// Mirror of Open_RT: returns if already closed, eases from open to closed, plays the close
        /// sound at the midpoint, runs the bounce half from closed toward open, then snaps to
        /// rotationClosed and clears isAjar.
        /// </summary>
        private async UniTask Close_RT()
        {
            try
            {
                if (!IsAjar)
                {
                    Log($"Close_RT(): Already closed!");
                    return;
                }

                State = UseState.Busy;


                float halfTimef = durationf / 2f;
                int i = 0;


                float LerpVal;
                while (i < halfTimef)
                {
                    LerpVal = Ops.ELerp(0f, 1f, (i / halfTimef), bounce_elerpSteepness);
                    doorModel.transform.localEulerAngles = Vector3.Lerp(rotationOpen, rotationClosed, LerpVal);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    i++;
                }


                // The sound plays after the swing, where Open_RT plays its sound before the swing.
                SFXSourcePool.Instance.SpawnSFX(transform.position, closeSFX);


                i = 0;

                while (i < halfTimef)
                {
                    LerpVal = Ops.BounceCurve(bounce_power, bounce_freq, bounce_dampening, (i / halfTimef));
                    doorModel.transform.localEulerAngles = Vector3.Lerp(rotationClosed, rotationOpen, LerpVal);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    i++;
                }


                doorModel.transform.localEulerAngles = rotationClosed;

                SetAjarState(false);
                State = UseState.Ready;
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"BREAK!");
            }
        }
        #region Cinematics
        #region Fetch
        /// <summary>
        /// Picks the variant by turn: the turn owner gets the camera-led fetch, other clients get
        /// the watch version that fades the utility out.
        /// </summary>
        private void Cinematic_Fetch()
        {
            if (!GameLogic.Instance.IsLocalClientsTurn())
            {
                Cinematic_Fetch_Watch_RT().Forget();
                return;
            }

            Cinematic_Fetch_RT().Forget();
        }
        /// <summary>
        /// Sequence: frame the locker, open and wait for isAjar, hand the utility to TryPickup,
        /// return the camera and lights to the shelf, close and wait, then clear the slot and give
        /// input back to the current-turn client only.
        /// </summary>
        private async UniTaskVoid Cinematic_Fetch_RT()
        {
            try
            {
                if (StoredUtility == null)
                {
                    LogError($"Cinematic_Fetch_RT(): storedUtility is null! This message should not appear.");
                    return;
                }


                // Looks at the locker pivot from the pivot plus open_lookFromLocalPoint turned
                // into world space, so the framing follows the locker's rotation.
                CameraController.Instance
                    .LookAtPoint
                    (
                        transform.position,
                        transform.position + transform.TransformDirection(open_lookFromLocalPoint),
                        70f
                    );

                Open();
                while (!IsAjar)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);

                // Called while the slot still references the utility; the reference is cleared
                // only after the door has closed.
                StoredUtility.TryPickup();


                CameraController.Instance
                    .LookFromCamera(UtilityShelf.CameraRef);
                CameraController.Instance
                    .LerpPrimaryLight(UtilityShelf.CameraRef.transform);
                CameraController.Instance
                    .LerpSecondaryLight(UtilityShelf.LightRef);
                CameraController.Instance.Nav_QuickPivot();


                if (autoClose && isAjar)
                    Close();
                
                while (IsAjar)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);

                // Cleared only after the close so the stored reference stays valid during the
                // animation.
                SetStoredUtility(null);
                // Input is switched off for all clients first, then on for the current-turn
                // client, so no other client keeps input from before the cinematic.
                GameLogic.Instance.SetAllClientInputStates(false);
                GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"BREAK!");
            }
        }
        /// <summary>
        /// <para>Used by by clients who don't own current turn, but are peering through the <see cref="Locker"/>'s <see cref="UtilityShelf.CameraRef"/>.</para>
        /// </summary>
        private async UniTaskVoid Cinematic_Fetch_Watch_RT()
        {
            try
            {
                if (StoredUtility == null)
                {
                    LogError($"Cinematic_Fetch_RT(): storedUtility is null! This message should not appear.");
                    return;
                }

                Open();
                while (!IsAjar)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);

                await Cinematic_UtilityTaken_RT();
                while (StoredUtility != null)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);

                if (autoClose && isAjar)
                    Close();

                while (IsAjar)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);



                SetStoredUtility(null);
                GameLogic.Instance.SetAllClientInputStates(false);
                GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"BREAK!");
            }
        }
        /// <summary>
        /// Plays the pickup sound, then for 25 FixedUpdate steps moves the utility toward a point 3
        /// units along its negative right axis while its fade goes from 1 at i = 0 to 0 at i = 24.
        /// </summary>
        private async UniTask Cinematic_UtilityTaken_RT()
        {
            var locker = this;
            Utility targetUtility = locker.StoredUtility;
            if (targetUtility == null)
                return;

            targetUtility.SfxPickup();

            targetUtility.transform.position = transform.position;
            targetUtility.transform.rotation = transform.rotation;

            Vector3 _velocity = Vector3.zero;
            Vector3 iPosition = targetUtility.transform.position;
            Vector3 targetPosition = iPosition + (StoredUtility.transform.right.normalized * -3f);

            for (int i = 0; i < 25; ++i)
            {
                // Each step damps from the fixed start point with the velocity carried in
                // _velocity, over a smooth time of 5 fixed steps.
                targetUtility.transform.position =
                    Vector3.SmoothDamp(
                        iPosition,
                        targetPosition,
                        ref _velocity,
                        5f * Time.fixedDeltaTime);
                targetUtility.HandleModelFading(Mathf.Lerp(1f, 0f, (i / 24f)));
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            }


            // Parks the utility 512 units below the world origin, then resets its fade to 1 so it
            // is not left invisible for later use.
            targetUtility.transform.position = Vector3.down * 512f;

            targetUtility.HandleModelFading(1f);

            // Clearing here is what ends the wait loop in Cinematic_Fetch_Watch_RT.
            SetStoredUtility(null);
        }
        #endregion
        #region Store
        /// <summary>
        /// Same turn split as Cinematic_Fetch: the turn owner runs the camera-led store, others the
        /// watch version with the placement animation.
        /// </summary>
        public void Cinematic_Store(Utility _utility)
        {
            if (!GameLogic.Instance.IsLocalClientsTurn())
            {
                Cinematic_Store_Watch_RT(_utility).Forget();
                return;
            }

            Cinematic_Store_RT(_utility).Forget();
        }
        /// <summary>
        /// Refuses if the slot is occupied, frames the locker, opens and waits, stores through
        /// TryStoreUtility, returns the camera to the shelf, closes and waits, then restores input
        /// unless a delivery is in progress.
        /// </summary>
        private async UniTaskVoid Cinematic_Store_RT(Utility _utility)
        {
            try
            {
                if (StoredUtility != null)
                {
                    LogError($"Cinematic_Store_RT(): Locker already has utility! This message should not appear.");
                    throw new Exception("EAT ASS BOZO");
                }
                

                CameraController.Instance
                    .LookAtPoint
                    (
                        transform.position,
                        transform.position + transform.TransformDirection(open_lookFromLocalPoint),
                        70f
                    );

                Open();
                // This wait yields on the default player-loop timing rather than FixedUpdate, so
                // it polls IsAjar each frame.
                while (!IsAjar)
                    await UniTask.Yield();

                TryStoreUtility(_utility);

    
                CameraController.Instance
                    .LookFromCamera(UtilityShelf.CameraRef);
                CameraController.Instance
                    .LerpPrimaryLight(UtilityShelf.CameraRef.transform);
                CameraController.Instance
                    .LerpSecondaryLight(UtilityShelf.LightRef);
                CameraController.Instance.Nav_QuickPivot();
                

                if (autoClose && isAjar)
                    Close();

                while (IsAjar)
                    await UniTask.Yield();
                

                // During an OngoingDelivery, input is not handed back here.
                if (!GameLogic.Instance.OngoingDelivery)
                {
                    GameLogic.Instance.SetAllClientInputStates(false);
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                }
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"BREAK!");
            }
        }
        /// <summary>
        /// <para>Used by by clients who don't own current turn, but are peering through the <see cref="Locker"/>'s <see cref="UtilityShelf.CameraRef"/>.</para>
        /// </summary>
        private async UniTaskVoid Cinematic_Store_Watch_RT(Utility _utility)
        {
            try
            {
                if (StoredUtility != null)
                {
                    LogError($"Cinematic_Store_RT(): Locker already has utility! This message should not appear.");
                    throw new Exception($"Locker already has utility! This message should not appear.");
                }


                Open();
                while (!IsAjar)
                    await UniTask.Yield();

                await Cinematic_UtilityPlaced_RT(_utility);

                // Runs after the animation, so TryStoreUtility's snap moves the utility from its
                // lerped position to the exact stored pose.
                TryStoreUtility(_utility);


                if (autoClose && isAjar)
                    Close();

                while (IsAjar)
                    await UniTask.Yield();

                
                if (!GameLogic.Instance.OngoingDelivery)
                {
                    GameLogic.Instance.SetAllClientInputStates(false);
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                }
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"BREAK!");
            }
        }
        /// <summary>
        /// Drops the utility with false, where TryStoreUtility drops with true, then starts it at
        /// store_iLocalPosition and pulls it toward the locker pivot over 25 FixedUpdate steps.
        /// </summary>
        private async UniTask Cinematic_UtilityPlaced_RT(Utility _utility)
        {
            _utility.DropThisUtility(false);
            _utility.transform.position = transform.position;
            _utility.transform.rotation = transform.rotation;

            Vector3 iPosition = transform.position + transform.TransformDirection(store_iLocalPosition);
            Vector3 targetPosition = transform.position;

            _utility.transform.position = iPosition;

            float fadeValue = 0f;
            for (int i = 0; i < 25; ++i)
            {
                if (useReLerp)
                {
                    _utility.transform.position =
                        Vector3.Lerp(_utility.transform.position, targetPosition, store_LerpSteepness);

                    // The fade lerps toward 1 by i/24: 0 at i = 0, 1/24 at i = 1, and exactly 1 at
                    // i = 24.
                    fadeValue = Mathf.Lerp(fadeValue, 1f, (i / 24f));
                    _utility.HandleModelFading(fadeValue);
                }
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            }
            // Ensures full visibility even when useReLerp is false and the loop never faded.
            _utility.HandleModelFading(1f);
        }
        #endregion
        #endregion
        #endregion


        #region Getters/Units

        /// <summary>
        /// Returns the cached shelf if set; otherwise scans GameLogic's trimmed shelves, matching
        /// either the shelf's lift slot or any cell of its Lockers grid, and caches the first
        /// match.
        /// </summary>
        UtilityShelf GetUtilityShelf()
        {
            if (getUtilityShelf_c != null)
                return getUtilityShelf_c;


            foreach (var _utilityShelf in GameLogic.Instance.UtilityShelvesTrimmed)
            {
                if (_utilityShelf.UtilityLiftRef.ShelfSlot == this)
                {
                    getUtilityShelf_c = _utilityShelf;
                    return getUtilityShelf_c;
                }

                var lockers = _utilityShelf.Lockers;
                // Walks the array by its actual lower and upper bounds in both dimensions rather
                // than assuming zero-based indices.
                for (int row = lockers.GetLowerBound(0); row <= lockers.GetUpperBound(0); row++)
                    for (int column = lockers.GetLowerBound(1); column <= lockers.GetUpperBound(1); column++)
                        if (lockers[row, column] == this)
                        {
                            getUtilityShelf_c = _utilityShelf;
                            return getUtilityShelf_c;
                        }
            }

            LogError($"GetUtilityShelf()| BREAK: ShelfSlot/Locker doesn't belong to a UtilityShelf!");
            return null;
        }

        public UtilityShelf UtilityShelf => GetUtilityShelf();

        /// <summary>
        /// Index of this locker within the shelf's 2D grid, computed by the shelf's FlatIndexOf; it
        /// is cast to sbyte for the RPCs.
        /// </summary>
        public int UtilityShelfFlatIndex => UtilityShelf.Lockers.FlatIndexOf(this);

        public int PlayerIndex => UtilityShelf.PlayerIndex;
        /// <summary>
        /// One-based player number from the shelf's zero-based PlayerIndex; index 0 gives player 1.
        /// </summary>
        public int PlayerNumber => UtilityShelf.PlayerIndex + 1;
        public int TeamNumber => UtilityShelf.TeamNumber;

        public bool BelongsToCurrentPlayer => PlayerNumber == GameLogic.Instance.CurrentTurnPlayerNumber;
        public bool BelongsToCurrentTeam => TeamNumber == GameLogic.Instance.CurrentTeamNumber;

        /// <summary>
        /// True for the owning player, or for a teammate when the team-share rule is on. Example: a
        /// locker owned by player 2 is open to player 4 only if sharing is on and player 4's team
        /// matches this locker's team.
        /// </summary>
        public bool IsAccessibleToPlayer(int _playerNumber)
        {
            if (PlayerNumber == _playerNumber)
                return true;

            if (GameLogic.Instance.Rule_AllowTeamUtilityShare
                    && TeamNumber == GameLogic.Instance.GetPlayerTeamNumber(_playerNumber))
                return true;

            return false;
        }

        /// <remarks>
        /// <para>Will always return <see langword="false"/> if <see cref="Locker"/> doesn't belong to the 'utility lift'.</para>
        /// </remarks>
        public bool TryGetUtilityLift(out UtilityLift _utilityLift)
        {
            _utilityLift = null;

            if (tryGetUtilityLift_staticResult.Item3)
            {
                _utilityLift = tryGetUtilityLift_staticResult.Item2;
                return tryGetUtilityLift_staticResult.Item1;
            }



            for (int i = 0; i < GameLogic.Instance.UtilityShelvesTrimmed.Length; i++)
            {
                if (GameLogic.Instance.UtilityShelvesTrimmed[i].UtilityLiftRef.ShelfSlot == this)
                {
                    _utilityLift = GameLogic.Instance.UtilityShelvesTrimmed[i].UtilityLiftRef;


                    tryGetUtilityLift_staticResult.Item1 = true;
                    tryGetUtilityLift_staticResult.Item2 = _utilityLift;
                    tryGetUtilityLift_staticResult.Item3 = true;

                    return true;
                }
            }


            tryGetUtilityLift_staticResult.Item1 = false;
            tryGetUtilityLift_staticResult.Item2 = _utilityLift;
            tryGetUtilityLift_staticResult.Item3 = true;
            return false;
        }


        /// <summary>
        /// Goes through the cached TryGetUtilityLift, so repeated checks cost only the first
        /// search.
        /// </summary>
        public bool BelongsToUtilityLift => TryGetUtilityLift(out UtilityLift _);


        /// <summary>
        /// Clears the slot through SetStoredUtility, as ForceSetStoredUtility does.
        /// </summary>
        public void AI_RemoveStoredUtility() => SetStoredUtility(null);
        #endregion

        /// <summary>
        /// <para>P[<see cref="PlayerNumber"/>]_[<see cref="UtilityShelfFlatIndex"/>]</para>
        /// </summary>
        public string GetIdentifier() => $"P{ PlayerNumber }_[{ UtilityShelfFlatIndex }]";

        #region IInteractable - Establish State interface handlers
        public UseState State { get => _state; set => _state = value; }
        #endregion
        #region IInteractable - Prompter interface handlers
        public string Desc { get => _desc; set => _desc = value; }

        /// <returns><c><b>bool</b></c></returns>
        public bool ReportMissingTranslation => reportMissingTranslation;

        /// <summary>
        /// <c><b>void:</b></c>
        /// <br>Implemented from <c><see cref="IInteractable"/></c> interface.</br>
        /// <br>NOTE: Must be called LOCAL client.</br>
        /// </summary>
        [NetworkOnly]
        public void Use()
        {
            NetworkOps.ThrowIfNotConnectedClient(nameof(Use));

            if (Utility.HeldUtility != null)
                ActionRequest_TryStore(GameLogic.Instance.LocalClientPlayerNumber, Utility.HeldUtility.NetworkObjectId);
            else
                ActionRequest_TryGrab(GameLogic.Instance.LocalClientPlayerNumber);
        }

        /// <summary>
        /// <c><b>string:</b></c>
        /// <br>Implemented from <c><see cref="IInteractable"/></c> interface.</br>
        /// </summary>
        [NetworkGuarded]
        public string Inspect()
        {
            if (!NetworkOps.IsNetworkActive(false))
                throw new InvalidOperationException($"Client is offline!");

            if (GameLogic.Instance == null)
                throw new InvalidOperationException($"GameLogic.Instance is null!");


            HandlePrompt();


            if (IsLocked)
                return "LOCKER\n(Locked)";

            if (!IsAccessibleToPlayer(GameLogic.Instance.LocalClientPlayerNumber))
                return "LOCKER\n(Locked)";


            if (StoredUtility != null)
                return StoredUtility.Inspect();

            if (IsAjar)
                return "\"Open Locker\"\nClick to close.";

            return Desc;
        }

        /// <summary>
        /// While focusState is 2, a routine is already waiting to show prompts, so extra calls are
        /// ignored; otherwise any previous routine is stopped and a new one started.
        /// </summary>
        private void HandlePrompt()
        {
            if (focusState == 2)
                return;


            if (handlePromptRoutine != null)
                StopCoroutine(handlePromptRoutine);


            handlePromptRoutine = StartCoroutine(HandlePrompts_RT());
        }
        /// <summary>
        /// Sets focusState to 2, shows prompts after one fixed step, and after another checks
        /// again. If Inspect has not restarted the routine by then, the second HandlePrompts call
        /// sees 1 and hides everything.
        /// </summary>
        IEnumerator HandlePrompts_RT()
        {
            focusState = 2;

            yield return new WaitForFixedUpdate();


            HandlePrompts();

            
            yield return new WaitForFixedUpdate();

            
            if (focusState == 2)
                yield break;

            HandlePrompts();
        }
        /// <summary>
        /// 2 means prompts are about to be shown, 1 means shown and waiting to expire, 0 means
        /// hidden.
        /// </summary>
        [SerializeField] byte focusState = default;
        /// <summary>
        /// At 2 it drops to 1, turns outlines on in white, hides all prompts and picks one to show;
        /// at 1 it drops to 0 and hides outlines and prompts; at 0 it does nothing.
        /// </summary>
        void HandlePrompts()
        {
            if (focusState == 2)
            {
                focusState--;

                foreach (var _outlineFlashing in outlineFlashings)
                {
                    _outlineFlashing.enabled = true;
                    _outlineFlashing.OutlineRef.enabled = true;
                    _outlineFlashing.Color1 = Color.white;
                }

                promptLock.SetActive(false);
                promptBrokenLock.SetActive(false);
                promptDeny.SetActive(false);
                promptStoreUtility.SetActive(false);
                promptIdentifier.SetActive(false);



                // Locked or inaccessible: a held utility that fails Validate_Crowbar gives the
                // deny prompt in red, one that passes gives the broken-lock prompt in yellow, and
                // empty hands give the lock prompt in red.
                if (IsLocked || !IsAccessibleToPlayer(GameLogic.Instance.LocalClientPlayerNumber))
                {
                    if (Utility.HeldUtility != null && !Utility.HeldUtility.Validate_Crowbar(this, false))
                    {
                        promptDeny.SetActive(true);

                        foreach (var _outlineFlashing in outlineFlashings)
                            _outlineFlashing.Color1 = Color.red;
                        
                        return;
                    }

                    if (Utility.HeldUtility != null && Utility.HeldUtility.Validate_Crowbar(this, false))
                    {
                        foreach (var _outlineFlashing in outlineFlashings)
                            _outlineFlashing.Color1 = Color.yellow;

                        promptBrokenLock.SetActive(true);
                        
                        return;
                    }

                    foreach (var _outlineFlashing in outlineFlashings)
                        _outlineFlashing.Color1 = Color.red;

                    promptLock.SetActive(true);
                    
                    return;
                }


                // Accessible and empty: deny for a held utility that can't be stored, the store
                // prompt for one that can, and the identifier when nothing is held. An occupied
                // locker shows only the white outline.
                if (StoredUtility == null)
                {
                    if (Utility.HeldUtility != null && !Utility.HeldUtility.AllowStorage)
                    {
                        promptDeny.SetActive(true);
                        
                        return;
                    }

                    if (Utility.HeldUtility != null)
                    {
                        promptStoreUtility.SetActive(true);
                        
                        return;
                    }


                    promptIdentifier.SetActive(true);

                    return;
                }
            }
            else if (focusState == 1)
            {
                focusState--;

                foreach (var _outlineFlashing in outlineFlashings)
                {
                    _outlineFlashing.enabled = false;
                    _outlineFlashing.OutlineRef.enabled = false;
                }


                promptLock.SetActive(false);
                promptBrokenLock.SetActive(false);
                promptDeny.SetActive(false);
                promptStoreUtility.SetActive(false);
                promptIdentifier.SetActive(false);
            }
        }
        #endregion


        #region Controller Navigation Points Configs
        #region References
        [CachedResult] private ControllerNav controllerNav_c = default;
        #endregion

        #region Data
        #endregion

        #region Getters
        /// <summary>
        /// Returns the cached nav, or else the first enabled ControllerNav among active children
        /// and caches it; a failed search is not cached and logs each time.
        /// </summary>
        private ControllerNav GetControllerNav()
        {
            if (controllerNav_c != null)
                return controllerNav_c;


            foreach (var _controllerNav in gameObject.GetComponentsInChildren<ControllerNav>(false))
            {
                if (_controllerNav.enabled)
                {
                    controllerNav_c = _controllerNav;
                    break;
                }
            }

            if (controllerNav_c == null)
                LogError($"[ERROR] Locker.GetControllerNav() returned null!");

            return controllerNav_c;
        }
        #endregion

        #region Units
        public ControllerNav ControllerNav => GetControllerNav();
        #endregion
        #endregion


        #region Debugger Overrides
        /// <summary>
        /// The three log helpers print only when the dev console is enabled and the static
        /// s_debugLog is on, and pass this GameObject as context.
        /// </summary>
        void Log(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled())
                return;

            if (!s_debugLog)
                return;

            DDebugConsole.Log(GetType(), _message, gameObject);
        }
        void LogWarning(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled())
                return;

            if (!s_debugLog)
                return;

            DDebugConsole.LogWarning(GetType(), _message, gameObject);
        }
        void LogError(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled())
                return;

            if (!s_debugLog)
                return;

            DDebugConsole.LogError(GetType(), _message, gameObject);
        }
        #endregion

        [SerializeField]
        #pragma warning disable CS0414
        public bool debugLog = true;
        #pragma warning restore CS0414

        #region Overrides
        [ReadOnly]
        [SerializeField]
        [Separator("DEBUG SLOPTIONS:")]
        [OverrideLabel(".")]
        private bool h_DEBUG_OsPTIONS = default;

        [ReadOnly]
        [SerializeField]
        [Header("DEBUG OPTIONS:")]
        [OverrideLabel(".")]
        private bool h_DEBUG_OPTIONS = default;
        #endregion
    }
}
