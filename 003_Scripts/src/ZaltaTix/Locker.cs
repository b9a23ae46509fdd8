/*
 * A Unity component for one lockable shelf slot that can hold at most one utility object. Use and
 * Inspect branch on whether the slot is locked, holds a utility or stands open, and Inspect also
 * refreshes the on-screen prompts and outlines through a short coroutine. Opening and closing are
 * coroutines that animate a door model over FixedUpdate steps and keep State at Busy until they
 * finish. The fetch and store cinematics start those coroutines and poll State to sequence the
 * camera, player input and the stored utility. A UtilityShelf on the direct parent supplies the
 * auto-lock default and is told to validate after each store.
 */
using UnityEngine;
using BraleDor;
using ZaltaTix;
using VInspector;
using MyBox;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;
using System.Collections;
using XtraOps;

namespace ZaltaTix
{
    /// <summary>
    /// storedUtility, isLocked and isAjar together choose the branch in Use, Inspect and
    /// HandlePrompts, checked in that order of priority: lock first, then stored utility, then open
    /// state.
    /// </summary>
    public class ShelfSlot : MonoBehaviour, IInteractable, IForceInitialize
    {
        #region IInteractable Values_________________________
        /// <summary>
        /// This byte is never read here; it only carries the inspector foldout attribute, as do the
        /// other Foldout and EndFoldout bytes.
        /// </summary>
        [Foldout("IInteractable")]
        byte Foldout_IInteractable_Values;

        #region Props
        /// <summary>
        /// Open_RT and Close_RT set this to Busy for the whole animation and back to Ready at the
        /// end; TryStoreUtility refuses to act unless it is Ready.
        /// </summary>
        public UseState State
        {
            get { return _state; }
            set { _state = value; }
        }
        [SerializeField] UseState _state;

        /// <summary>
        /// Returned by Inspect only when the slot is unlocked, empty and closed.
        /// </summary>
        [Multiline]
        [SerializeField] string _desc = "LOCKER\nStores a utility.";
        public string Desc
        {
            get { return _desc; }
            set { _desc = value; }
        }

        [SerializeField] bool reportMissingTranslation = true;
        public bool ReportMissingTranslation
        {
            get { return reportMissingTranslation; }
        }
        #endregion
        #region On Click Behaviour
        /// <summary>
        /// Countdown for the prompt routine. 2 means an Inspect has just started it, 1 means
        /// prompts are shown and waiting to be hidden, 0 means they are hidden.
        /// </summary>
        [SerializeField] byte focusState;
        [SerializeField] GameObject promptLock;
        [SerializeField] GameObject promptBrokenLock;
        [SerializeField] GameObject promptDeny;
        [SerializeField] GameObject promptStoreUtility;
        [SerializeField] GameObject promptIdentifier;
        [SerializeField] OutlineFlashing[] outlineFlashings; // Assigned prefab outlines component
        /// <summary>
        /// Kept so a newer Inspect can stop the running prompt routine before it starts another.
        /// </summary>
        Coroutine handlePromptRoutine;

        /// <summary>
        /// Order of checks: a locked slot only plays the locked sound, even if it holds a utility.
        /// A filled slot starts the fetch cinematic. Otherwise an open slot closes, locking if the
        /// shelf locks by default, and the parent shelf is asked to close all its slots.
        /// </summary>
        public void Use()
        {
            if (isLocked)
            {
                SFXSourcePool.Instance.SpawnSFX(transform.position, lockedSFX);
                return;
            }

            if (storedUtility != null)
            {
                Cinematic_Fetch();
                return;
            }

            if (IsAjar)
            {
                Close(ShouldAutoLock());
            }

            // GetUtilityShelf logs an error but still returns null when the parent has no
            // UtilityShelf, hence this check.
            UtilityShelf utilityShelf = GetUtilityShelf();
            if (utilityShelf != null)
            {
                utilityShelf.CloseAllShelfSlots();
            }
        }
        #endregion
        #region Description Behaviour
        /// <summary>
        /// Each call restarts the prompt refresh as a side effect, then returns text using the same
        /// priority as Use: locked text, the stored utility's own Inspect text, the close hint
        /// while open, or Desc.
        /// </summary>
        public string Inspect()
        {
            HandlePrompt();

            if (isLocked)
                return "LOCKER\n(Locked)";

            if (StoredUtility != null)
                return StoredUtility.Inspect();

            if (IsAjar)
                return "\"Open Locker\"\n" + "Click to close.";

            return Desc;
        }

        /// <summary>
        /// While focusState is 2 the running routine is still in its first wait and will show the
        /// prompts anyway, so it is not restarted. At 1 or 0 the old routine is stopped and a fresh
        /// one begins.
        /// </summary>
        void HandlePrompt()
        {
            if (focusState == 2) return;
            if (handlePromptRoutine != null) StopCoroutine(handlePromptRoutine);
            handlePromptRoutine = StartCoroutine(HandlePrompts_RT());
        }

        /// <summary>
        /// Runs over two fixed steps. The first HandlePrompts call shows the prompts and drops
        /// focusState to 1; the second hides them and drops it to 0 unless focusState has gone back
        /// to 2.
        /// </summary>
        IEnumerator HandlePrompts_RT()
        {
            focusState = 2;

            // Waiting one physics step before showing the prompts lets the player's held-utility
            // state settle first.
            yield return YieldOps.FixedUpdate;
            HandlePrompts();
            yield return YieldOps.FixedUpdate;  // Executes 1 frame slower than the player's
            if (focusState == 2) yield break;   // If the player is yet to re-focus this object
            HandlePrompts();
        }

        /// <summary>
        /// At focusState 2 it turns the outlines on in white, hides all five prompts, then shows at
        /// most one of them. Locked slots show deny (red) when the held utility fails
        /// Validate_Crowbar, broken lock (yellow) when it passes, and lock (red) with empty hands.
        /// Unlocked empty slots show deny, store or identifier. An unlocked slot holding a utility
        /// gets white outlines and no prompt. At 1 everything is turned off; at 0 nothing happens.
        /// </summary>
        void HandlePrompts()
        {

            if (focusState == 2)
            {
                focusState--;
                foreach (var outline in outlineFlashings)
                {
                    outline.enabled = true;
                    outline.OutlineRef.enabled = true;
                    outline.Color1 = Color.white;
                }

                promptLock.SetActive(false);
                promptBrokenLock.SetActive(false);
                promptDeny.SetActive(false);
                promptStoreUtility.SetActive(false);
                promptIdentifier.SetActive(false);


                if (isLocked)
                {
                    // Both crowbar branches need a held utility, so the final else covers empty
                    // hands. Validate_Crowbar may be called twice for one refresh.
                    if (Utility.HeldUtility != null && !Utility.HeldUtility.Validate_Crowbar(this))
                    {
                        promptDeny.SetActive(true);

                        foreach (var outline in outlineFlashings)
                        {
                            outline.Color1 = Color.red;
                        }

                        return;
                    }
                    else if (Utility.HeldUtility != null && Utility.HeldUtility.Validate_Crowbar(this))
                    {
                        foreach (var outline in outlineFlashings)
                        {
                            outline.Color1 = Color.yellow;
                        }

                        promptBrokenLock.SetActive(true);
                        return;
                    }
                    else
                    {
                        foreach (var outline in outlineFlashings)
                        {
                            outline.Color1 = Color.red;
                        }

                        promptLock.SetActive(true);
                        return;
                    }
                }

                else if (storedUtility == null)
                {
                    // Reached only when the slot is unlocked and empty. Unlike the locked branch,
                    // the outlines stay white even for the deny prompt.
                    if (Utility.HeldUtility != null && !Utility.HeldUtility.AllowStorage)
                    {
                        promptDeny.SetActive(true);
                        return;
                    }

                    else if (Utility.HeldUtility != null)
                    {
                        promptStoreUtility.SetActive(true);
                        return;
                    }

                    else
                    {
                        promptIdentifier.SetActive(true);
                        return;
                    }
                }
            }

            else if (focusState == 1)
            {
                // Reached on the routine's second call. It disables both the flashing component
                // and its referenced outline, so nothing stays highlighted.
                focusState--;
                foreach (var outline in outlineFlashings)
                {
                    outline.enabled = false;
                    outline.OutlineRef.enabled = false;
                }
                promptLock.SetActive(false);
                promptBrokenLock.SetActive(false);
                promptDeny.SetActive(false);
                promptStoreUtility.SetActive(false);
                promptIdentifier.SetActive(false);
            }
        }
        #endregion
        [EndFoldout]
        byte EndFoldout_IInteractable_Values;
        #endregion
        #region IForceInitialize Values_______________________
        [Foldout("IForceInitialize")]
        byte Foldout_IForceInitialize;

        #region Props
        /// <summary>
        /// The interface reads this serialized flag. Initialized is an auto-property that this
        /// class never sets itself.
        /// </summary>
        bool IForceInitialize.ForceInitialize => forceInitialize;
        [SerializeField] bool forceInitialize = true;
        bool IForceInitialize.Initialized { get; set; }

        [SerializeField] AudioSFX lockedSFX;
        [SerializeField] AudioSFX openSFX;
        [SerializeField] AudioSFX closeSFX;

        // Implement IForceInitialize interface method
        void IForceInitialize.Init()
        {
            // Reached only through the IForceInitialize interface. It asks each of the three door
            // sounds to preload.
            lockedSFX.TryPreload();
            openSFX.TryPreload();
            closeSFX.TryPreload();
        }
        #endregion
        [EndFoldout]
        byte EndFoldout_IForceInitialize;
        #endregion

        /// <summary>
        /// Holds at most one utility. Besides the cinematics, only TryStoreUtility,
        /// SetStoredUtility, RemoveStoredUtility and TryDestroyStoredUtility change it.
        /// </summary>
        [Header("ShelfSlot")]
        [ReadOnly]
        [SerializeField] Utility storedUtility;
        public Utility StoredUtility
        {
            get { return storedUtility; }
        }
        /// <summary>
        /// Distance along the slot's local up axis at which the stored utility sits; read only by
        /// SyncStoredUtilityPosition.
        /// </summary>
        [SerializeField] float storedUtilityHeightOffset;

        /// <summary>
        /// Unlike TryStoreUtility, this and RemoveStoredUtility change only the reference. They do
        /// not drop, position, validate or touch the door.
        /// </summary>
        public void SetStoredUtility(Utility _utility)
        {
            storedUtility = _utility;
        }

        public void RemoveStoredUtility()
        {
            storedUtility = null;
        }


        /// <summary>
        /// Checks run in a set order. A non-Ready State returns silently. A lock returns with a
        /// warning and the deny sound unless _ignoreLocks is set. An occupied slot plays the deny
        /// sound. Only then is the utility dropped, recorded, snapped into place and validated
        /// against the shelf.
        /// </summary>
        public void TryStoreUtility(Utility _utility, bool _ignoreLocks = false)
        {
            if (State != UseState.Ready)
            {
                return;
            }

            if (_ignoreLocks == false && isLocked)
            {
                DebugOps.Warning<ShelfSlot>("LOCKED!", gameObject);
                NewPlayerController.Instance.SFX_Deny();
                return;
            }

            if (storedUtility != null)
            {
                NewPlayerController.Instance.SFX_Deny();
                return;
            }

            // The utility is dropped before it is recorded, so its position is overwritten by the
            // sync that follows.
            _utility.DropThisUtility(true);
            storedUtility = _utility;
            SyncStoredUtilityPosition();

            if (TryGetUtilityShelf(out UtilityShelf shelf))
            {
                shelf.ValidateStorage();
            }
            // Sets the stored utility's own State, not this slot's.
            _utility.State = UseState.Ready;

            // An open slot closes itself after storing, locking when the shelf's default says so.
            if (IsAjar)
            {
                Close(ShouldAutoLock());
            }
        }

        /// <summary>
        /// Destroys the utility's whole GameObject and clears the reference; does nothing when the
        /// slot is empty.
        /// </summary>
        public void TryDestroyStoredUtility()
        {
            if (storedUtility == null)
                return;

            Destroy(storedUtility.gameObject);
            storedUtility = null;
        }


        /// <summary>
        /// Position is the slot position plus up × offset, and rotation is copied. For example, a
        /// slot at (1,0,0) with up (0,1,0) and offset 0.2 puts the utility at (1,0.2,0).
        /// </summary>
        public void SyncStoredUtilityPosition()
        {
            if (storedUtility == null) return;
            storedUtility.transform.position = transform.position;
            storedUtility.transform.position += transform.up * storedUtilityHeightOffset;
            storedUtility.transform.rotation = transform.rotation;
        }


        /// <summary>
        /// isAjar changes only through SetAjarState. isLocked is cleared by Open_RT and the
        /// break-open routine and set by Lock.
        /// </summary>
        [ReadOnly]
        [SerializeField] bool isAjar = false;
        [SerializeField] bool isLocked = false;
        public bool IsAjar => isAjar;
        public bool IsLocked => isLocked;

        /// <summary>
        /// Each returns the value of its assignment, so Lock always returns true and Unlock always
        /// returns false.
        /// </summary>
        public bool Lock() => isLocked = true;
        public bool Unlock() => isLocked = false;

        // Cinematic_BreakOpen()
        public void Cinematic_BreakOpen()
        {
            StartCoroutine(Cinematic_BreakOpen_RT());
        }

        // Cinematic_BreakOpen_RT()
        IEnumerator Cinematic_BreakOpen_RT()
        {
            // Turns the camera, waits 30 fixed steps, then marks the slot open and unlocked. It
            // does not animate doorModel, play a sound or change State.
            NewPlayerController.Instance.LookAtUtilityShelf();
            for (int i = 0; i < 30; i++)
            {
                yield return YieldOps.FixedUpdate;
            }

            SetAjarState(true);
            isLocked = false;
        }

        // Cinematic_Close (lock)
        public void Cinematic_Close(bool _lock)
        {
            StartCoroutine(Cinematic_Close_RT(_lock));
        }

        // Cinematic_Close_RT (lock)
        IEnumerator Cinematic_Close_RT(bool _lock)
        {
            // Unlike Close_RT, it waits two fixed steps and then only flips the flags: no
            // animation, no sound and no Busy state.
            if (IsAjar == false)
            {
                Debug.Log("Cinematic_Close_RT(): Already closed!", gameObject);
                yield break;
            }

            for (int i = 0; i < 1; i++)
            {
                yield return YieldOps.FixedUpdate;
            }
            for (int i = 0; i < 1; i++)
            {
                yield return YieldOps.FixedUpdate;
            }

            SetAjarState(false);
            if (_lock)
            {
                Lock();
            }
        }

        // SetAjarState()
        public void SetAjarState(bool _isAjar)
        {
            isAjar = _isAjar;
        }

        // Open()
        public void Open()
        {
            StartCoroutine(Open_RT());
        }

        // Open_RT()
        IEnumerator Open_RT()
        {
            // An already open slot exits here and leaves State untouched, so callers that poll for
            // Busy continue at once.
            if (IsAjar)
            {
                DebugConsole.LogWarning<ShelfSlot>("Open_RT(): Already open!", gameObject);
                yield break;
            }

            State = UseState.Busy;
            SFXSourcePool.Instance.SpawnSFX(transform.position, openSFX);

            // durationf counts fixed steps for the whole motion. With 25, halfTimef is 12.5, so
            // each loop runs i = 0..12, giving 13 steps per loop and 26 in all.
            float halfTimef = durationf / 2f;

            for (int i = 0; i < halfTimef; i++)
            {
                // Animate rotation with ElasticInOut curve
                float curveTime = Ops.ELerp(0, 1, i / halfTimef, bounce_elerpSteepness);
                // First half: the door eases from closed to open along ELerp.
                doorModel.transform.localEulerAngles = Vector3.Lerp(rotationClosed, rotationOpen, curveTime);
                yield return YieldOps.FixedUpdate;
            }

            // Restart from 0 to animate bounciness
            for (int i = 0; i < halfTimef; i++)
            {
                // Animate rotation with BounceCurve
                float curveTime = Ops.BounceCurve(bounce_power, bounce_freq, bounce_dampening, i / halfTimef);
                // Second half lerps from open back toward closed by the bounce value, so a value
                // of 0 holds the door fully open and positive values swing it partly shut.
                doorModel.transform.localEulerAngles = Vector3.Lerp(rotationOpen, rotationClosed, curveTime);
                yield return YieldOps.FixedUpdate;
            }

            // The loops never reach t = 1 (the last step is 12/12.5 = 0.96), so the final rotation
            // is snapped here.
            doorModel.transform.localEulerAngles = rotationOpen;

            SetAjarState(true);
            // Opening always clears the lock.
            isLocked = false;

            // Ready is the signal that the cinematic coroutines wait for.
            State = UseState.Ready;
        }


        // Close()
        public void Close(bool _lock)
        {
            StartCoroutine(Close_RT(_lock));
        }

        // Close_RT()
        IEnumerator Close_RT(bool _lock)
        {
            // Mirrors Open_RT in reverse, except that the sound plays only once the first half
            // lands.
            if (IsAjar == false)
            {
                Debug.Log("Close_RT(): Already closed!", gameObject);
                yield break;
            }

            State = UseState.Busy;

            float halfTimef = durationf / 2f;

            for (int i = 0; i < halfTimef; i++)
            {
                // Animate rotation with ElasticInOut curve
                float curveTime = Ops.ELerp(0, 1, i / halfTimef, bounce_elerpSteepness);
                doorModel.transform.localEulerAngles = Vector3.Lerp(rotationOpen, rotationClosed, curveTime);
                yield return YieldOps.FixedUpdate;
            }

            // Played when the door reaches closed, before the bounce.
            SFXSourcePool.Instance.SpawnSFX(transform.position, closeSFX);

            // Restart iteration from 0 for bounce
            for (int i = 0; i < halfTimef; i++)
            {
                // Animate rotation with BounceCurve
                float curveTime = Ops.BounceCurve(bounce_power, bounce_freq, bounce_dampening, i / halfTimef);
                doorModel.transform.localEulerAngles = Vector3.Lerp(rotationClosed, rotationOpen, curveTime);
                yield return YieldOps.FixedUpdate;
            }

            // Snapped for the same reason as in Open_RT, since the loops stop short of t = 1.
            doorModel.transform.localEulerAngles = rotationClosed;

            SetAjarState(false);
            // The lock is applied only after the door settles, while State is still Busy.
            if (_lock)
            {
                Lock();
            }

            State = UseState.Ready;
        }

        /// <summary>
        /// autoClose is read only by the fetch and store cinematics. durationf also times Open_RT
        /// and Close_RT.
        /// </summary>
        [Header("BreakOpen Cinematic")]
        [SerializeField] bool autoClose = true;
        [SerializeField] int durationf = 25;

        /// <summary>
        /// bounce_elerpSteepness feeds ELerp in the first half; bounce_power feeds BounceCurve in
        /// the second.
        /// </summary>
        [SerializeField] float bounce_elerpSteepness = 1f;
        [SerializeField] float bounce_power = 1f;

        // Cinematic_Fetch()
        public void Cinematic_Fetch()
        {
            StartCoroutine(Cinematic_Fetch_RT());
        }

        // Cinematic_Fetch_RT()
        IEnumerator Cinematic_Fetch_RT()
        {
            // Saves the player's input flags and turns input off. It then aims the camera, opens
            // the door, uses the stored utility and turns back to the shelf. Last, it closes if
            // autoClose is set, waits for that to finish, empties the slot and restores input.
            if (storedUtility == null)
            {
                Debug.LogError("Cinematic_Fetch_RT(): storedUtility is null! This message should not appear.", gameObject);
                yield break;
            }

            NewPlayerController.Instance.GetInputState(out bool useState, out bool navState);
            NewPlayerController.Instance.SetInputState_None();

            NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + transform.TransformDirection(open_lookFromLocalPoint), 70);
            Open();
            // StartCoroutine runs Open_RT up to its first yield right away, so State is already
            // Busy here unless the door was open.
            while (State == UseState.Busy)
            {
                yield return YieldOps.FixedUpdate;
            }

            // The utility is used while the door stands fully open.
            storedUtility.Use();

            NewPlayerController.Instance.LookAtUtilityShelf();
            NewPlayerController.Instance.Nav_QuickPivot();

            // The close starts only if the door is still open. Its lock follows the shelf default.
            if (autoClose && isAjar)
            {
                Close(ShouldAutoLock());
            }
            while (State == UseState.Busy)
            {
                yield return YieldOps.FixedUpdate;
            }

            // Cleared only after the close finishes, so until then Use and Inspect still see the
            // utility.
            storedUtility = null;
            NewPlayerController.Instance.SetInputState(useState, navState);
        }


        // Cinematic_Store()
        public void Cinematic_Store(Utility _utility)
        {
            StartCoroutine(Cinematic_Store_RT(_utility));
        }

        // Cinematic_Store_RT()
        IEnumerator Cinematic_Store_RT(Utility _utility)
        {
            if (storedUtility != null)
            {
                Debug.LogError("Cinematic_Store_RT(): Locker already has utility! This message should not appear.", gameObject);
                yield break;
            }

            NewPlayerController.Instance.GetInputState(out bool useState, out bool navState);
            NewPlayerController.Instance.SetInputState_None();

            NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + transform.TransformDirection(open_lookFromLocalPoint), 70);
            Open();
            while (State == UseState.Busy)
            {
                yield return YieldOps.FixedUpdate;
            }

            // Storage happens only after the door is fully open. By then Open_RT has cleared the
            // lock and reset State to Ready, so both of TryStoreUtility's first checks pass.
            TryStoreUtility(_utility);

            NewPlayerController.Instance.LookAtUtilityShelf();
            NewPlayerController.Instance.Nav_QuickPivot();

            if (autoClose && isAjar)
            {
                Close(ShouldAutoLock());
            }
            while (State == UseState.Busy)
            {
                yield return YieldOps.FixedUpdate;
            }

            // While a delivery is ongoing, the saved input state is not restored.
            if (!GameLogic.Instance.OngoingDelivery)
                NewPlayerController.Instance.SetInputState(useState, navState);

            // **But then if it's not the player's turn, disable user input
            if (!GameLogic.Instance.IsPlayersTurn())
                NewPlayerController.Instance.SetInputState(false, false);

        }

        // GetUtilityShelf()
        public UtilityShelf GetUtilityShelf()
        {
            // Only the direct parent is searched. A missing shelf is logged, but null is still
            // returned.
            if (transform.parent.gameObject.GetComponent<UtilityShelf>() == null)
            {
                Debug.LogError("Locker doesn't belong to a UtilityShelf???", gameObject);
            }
            return transform.parent.gameObject.GetComponent<UtilityShelf>();
        }

        // ShouldAutoLock()
        public bool ShouldAutoLock()
        {
            // Falls back to false when there is no parent shelf.
            if (TryGetUtilityShelf(out UtilityShelf utilityShelf))
            {
                return utilityShelf.LockSlotsByDefault;
            }
            return false;
        }

        // TryGetUtilityShelf
        public bool TryGetUtilityShelf(out UtilityShelf _utilityShelf)
        {
            // The same parent lookup as GetUtilityShelf, but it logs nothing.
            _utilityShelf = transform.parent.gameObject.GetComponent<UtilityShelf>();
            if (_utilityShelf == null)
            {
                return false;
            }
            return true;
        }

        // doorModel
        [Header("Open Animation Parameters")]
        [SerializeField] GameObject doorModel;

        /// <summary>
        /// Local Euler angles for doorModel, blended one component at a time by Vector3.Lerp. For
        /// example, closed (0,0,0) and open (0,-110,0) at t = 0.5 give (0,-55,0).
        /// </summary>
        [SerializeField] Vector3 rotationOpen;
        [SerializeField] Vector3 rotationClosed;

        /// <summary>
        /// Both are passed to BounceCurve in the second half of each door animation.
        /// </summary>
        [SerializeField] float bounce_freq;
        [SerializeField] float bounce_dampening;


        /// <summary>
        /// Turned into world space with TransformDirection, which applies rotation but not scale,
        /// added to the slot position, and passed with it to LookAtPoint.
        /// </summary>
        [SerializeField] Vector3 open_lookFromLocalPoint;

        [CachedResult]
        GamepadNav controllerNav_cached = null;
        /// <summary>
        /// On the first success it searches this object and its active children for the first
        /// enabled GamepadNav and caches it. Later calls return the cache without checking it
        /// again. When nothing is found, it logs an error and returns null, and the next call
        /// searches again.
        /// </summary>
        GamepadNav GetControllerNav()
        {
            if (controllerNav_cached != null)
                return controllerNav_cached;

            GamepadNav[] controllerNavs = gameObject.GetComponentsInChildren<GamepadNav>(false);

            foreach (var temp in controllerNavs)
            {
                if (temp.enabled)
                {
                    controllerNav_cached = temp;
                    break;
                }
            }

            if (controllerNav_cached == null)
                DebugConsole.LogError<ShelfSlot>("[ERROR] Locker.GetControllerNav() returned null!", gameObject);

            return controllerNav_cached;
        }
        /// <summary>
        /// Every access goes through the cache in GetControllerNav.
        /// </summary>
        public GamepadNav ControllerNav => GetControllerNav();
    }
}
