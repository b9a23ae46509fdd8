/*
 * Builds and manages one shelf of ShelfSlot objects laid out in a grid, and brings new utilities
 * to it through a UtilityLift. On Start it generates a grid of local positions from
 * shelfDimensions and shelfSpacing, then moves them by the shelf position and shelfRotation. It
 * instantiates one slot per position into lockers, applies the slot rotation and, one second
 * later, wires gamepad navigation between neighboring slots. Most other methods read or edit that
 * lockers grid: querying contents, locking and closing, storing by flat index, repairing
 * duplicates and encoding it for the AI. Delivery methods spawn a prefab chosen from
 * UtilityPrefabs onto the lift, while ally and enemy lookups go through GameLogic and are cached
 * against the current team numbers.
 */
using MyBox;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using Cysharp.Threading.Tasks;
using ZaltaTix;
using BraleDor;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using XtraOps.Types;
using XtraOps;
using static BraleDor.FInitUtils;
using static BraleDor.DebugConsole;
using Object = UnityEngine.Object;


public class UtilityShelf : MonoBehaviour
{
    // - - - - - - - - - - - - - - - - - - - - - - - - - 

    #region Variables & Accessors:

    private CancellationToken ctod_;
    /// <summary>
    /// Passed to Yield_WhileAlive in OnUtilitySpawned_Async; when that call returns true the spawn
    /// animation returns at once.
    /// </summary>
    public CancellationToken CTOD => ctod_;

    [Tooltip("GameObject to spawn when a Utility is added to the UtilityShelf.")]
    [SerializeField] private UtilityPrefabs utilityPrefabs;
    /// <summary>
    /// GetRandomUtilityType draws only from this array and IsUtilityAllowed checks it. The default
    /// holds five entries and can be overridden in the inspector.
    /// </summary>
    [Tooltip("Utilities that are allowed to appear in game.")]
    [SerializeField]
    private UtilityType[] utilityPool =
    new UtilityType[5] {
        UtilityType.Hatchet,
        UtilityType.Spyglass,
        UtilityType.Water,
        UtilityType.Crowbar,
        UtilityType.Arson
    };

    // - - - - - - - - - - - - 

    [Header("Shelf Configuration")]
    [Tooltip("GameObject that will serve as the ShelfSlot. \nHolds one Utility.")]
    [SerializeField] private GameObject ShelfSlotPrefab;
    /// <summary>
    /// Floored to ints in GenerateGridPositions2D: x gives the column count and y the row count, so
    /// (3.9, 2) builds a 2 by 3 grid of six slots.
    /// </summary>
    [Tooltip("How many Utilities along the X and Y axis?")]
    [SerializeField] private Vector2 shelfDimensions;
    [Tooltip("How far apart is each Utility?")]
    [SerializeField] private Vector2 shelfSpacing;
    [SerializeField]
    [Tooltip("Which direction is the shelf facing?")]
    private Vector3 shelfRotation;
    [Tooltip("Which direction is each ShelfSlot facing?")]
    [SerializeField] private Vector3 shelfSlotRotation;
    /// <summary>
    /// Every spawned slot is locked when this is set, and CloseAllShelfSlots passes the same flag
    /// to each Close call.
    /// </summary>
    [SerializeField]
    [Tooltip("Enable if shelf belongs to the opponent. \nUsed to guard the opponent's locker from the player.")]
    private bool lockSlotsByDefault;
    /// <summary>
    /// Assigned in InitializeShelfSlots with world positions indexed [row, column], the same shape
    /// as lockers.
    /// </summary>
    [SerializeField]
    [Tooltip("Shelf Slots will be spawned at these positions.")]
    private Vector3[,] shelfSlotPositions;

    // - - - - - - - - - - - -

    [SerializeField]
    [Tooltip("Stores references to each ShelfSlot.")]
    private ShelfSlot[,] lockers;

    // - - - - - - - - - - - -

    [Header("Utility Delivery")]
    [SerializeField] private UtilityLift utilityLift;

    // - - - - - - - - - - - -

    private byte getRandomUtilityType_Rerolls = 64;

    // - - - - - - - - - - - -

    [CachedResult] private AIPlayer aiPlayer_c;
    /// <summary>
    /// Each tuple pairs a copy of GameLogic.Instance.TeamNumbers with the array built from it. The
    /// stored array is reused only while the current team numbers match that copy element by
    /// element.
    /// </summary>
    [CachedResult] private (byte[], UtilityShelf[]) allyUtilityShelfs_cached = (new byte[0], null);
    [CachedResult] private (byte[], ShelfSlot[]) allyShelfSlots_cached = (new byte[0], null);
    [CachedResult] private (byte[], ShelfSlot[]) enemyShelfSlots_cached = (new byte[0], null);
    /// <summary>
    /// Created on first use in GetEnemyUtilityShelfs with a structural comparer, so byte arrays
    /// with equal contents count as the same key.
    /// </summary>
    [CachedResult] private Cache<byte[], UtilityShelf[]> enemyUtilityShelfs_cached;

    // - - - - - - - - - - - -


    [Header("DEBUG OPTIONS:")]
    [SerializeField] private bool debugLog = true;

    // - - - - - - - - - - - -

    [System.Serializable]
    public struct UtilityPrefabs
    {
        /// <summary>
        /// GetUtilityPrefab maps each UtilityType to one of these fields, and field and type names
        /// do not always match: Hatchet uses Chainsaw, Crowbar uses Cuffs and X_BearTrap uses
        /// Barrel.
        /// </summary>
        public GameObject Barrel;
        public GameObject Chainsaw;
        public GameObject Spyglass;
        public GameObject Water;
        public GameObject Cuffs;
        public GameObject Arson;
        public GameObject Key;
        public GameObject Deck;
        public GameObject FiremanMask;
    }

    // - - - - - - - - - - - -

    public GameObject GetUtilityPrefab(UtilityType _utilityType)
    {
        // The prefab stays null for a type missing from the switch or for a field left unassigned.
        // That case is logged with this GameObject as context, and null is still returned.
        GameObject utilityPrefab = null;
        switch (_utilityType)
        {
            case UtilityType.X_BearTrap: utilityPrefab = utilityPrefabs.Barrel; break;
            case UtilityType.Hatchet: utilityPrefab = utilityPrefabs.Chainsaw; break;
            case UtilityType.Spyglass: utilityPrefab = utilityPrefabs.Spyglass; break;
            case UtilityType.Water: utilityPrefab = utilityPrefabs.Water; break;
            case UtilityType.Crowbar: utilityPrefab = utilityPrefabs.Cuffs; break;
            case UtilityType.Arson: utilityPrefab = utilityPrefabs.Arson; break;
            case UtilityType.X_Key: utilityPrefab = utilityPrefabs.Key; break;
            case UtilityType.X_Deck: utilityPrefab = utilityPrefabs.Deck; break;
            case UtilityType.X_FiremanMask: utilityPrefab = utilityPrefabs.FiremanMask; break;
        }

        if (utilityPrefab == null)
        {
            Debug.LogError(
                "Failed to add Utility to shelfUtilities. " + "\n" +
                "No prefab found for Utility: " + "\"" + _utilityType.ToString() + "\"",
                gameObject
            );
        }

        return utilityPrefab;
    }

    /// <summary>
    /// Linear membership check on utilityPool, the same array the random draw uses.
    /// </summary>
    public bool IsUtilityAllowed(UtilityType _utilityType)
        => utilityPool.Contains(_utilityType);

    public bool LockSlotsByDefault => lockSlotsByDefault;

    /// <summary>
    /// Returns the array itself, not a copy, so writes by callers change this shelf's grid.
    /// </summary>
    public ShelfSlot[,] Lockers => lockers;
    /// <summary>
    /// Only transform.position is read here. The grid's orientation comes from the shelfRotation
    /// field, not from the shelf's own transform rotation.
    /// </summary>
    private Vector3[,] GetShelfSlotPositions2D()
    {
        Vector3[,] shelfSlotPositions = CollectionOps.Convert_2DVector2Array_To_2DVector3Array
        (
            GenerateGridPositions2D(shelfDimensions, shelfSpacing)
        );

        CollectionOps.Vec3Matrix_ApplyTransformation
        (
            shelfSlotPositions, transform.position, shelfRotation
        );

        return shelfSlotPositions;
    }

    /// <summary>
    /// Element [i, j] is (j * offset.x, i * offset.y). For example, size (3, 2) with offset (1.5,
    /// 2) gives [1, 2] = (3, 2). A size between 0 and 1 on either axis floors to zero and yields an
    /// empty grid.
    /// </summary>
    private Vector2[,] GenerateGridPositions2D(Vector2 _gridSize, Vector2 _offset)
    {
        int _gridSizeX = Mathf.FloorToInt(_gridSize.x);
        int _gridSizeY = Mathf.FloorToInt(_gridSize.y);
        var _grid = new Vector2[_gridSizeY, _gridSizeX];

        for (int i = 0; i < _gridSizeY; i++)
        {
            for (int j = 0; j < _gridSizeX; j++)
            {
                _grid[i, j] = new Vector2(j * _offset.x, i * _offset.y);
            }
        }

        return _grid;
    }
    /// <summary>
    /// Replaces lockers with a new array shaped like _positions. SetParent keeps the world position
    /// set just before it. Each slot prefab must carry a ShelfSlot component, because it is fetched
    /// both for storage and for locking.
    /// </summary>
    private void SpawnShelfSlotsAtPositions(Vector3[,] _positions)
    {
        lockers = new ShelfSlot[_positions.GetLength(0), _positions.GetLength(1)];

        // Length counts every element of the 2D array, so one loop covers both dimensions through
        // CoordsAtFlatIndex.
        for (int i = 0; i < _positions.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(_positions, i, out var posX, out var posZ);
            var _position = _positions[posX, posZ];
            GameObject _shelfSlot = FInitUtils.Instantiate(ShelfSlotPrefab);
            _shelfSlot.transform.position = _position;
            _shelfSlot.transform.SetParent(gameObject.transform);
            lockers[posX, posZ] = _shelfSlot.GetComponent<ShelfSlot>();
            if (lockSlotsByDefault)
            {
                _shelfSlot.GetComponent<ShelfSlot>().Lock();
            }
        }
    }
    /// <summary>
    /// Every slot gets the same world euler angles. They are independent of shelfRotation, which
    /// only moves the slot positions.
    /// </summary>
    private void SetShelfSlotRotations(Vector3 _eulerRotation)
    {
        for (int i = 0; i < lockers.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockers, i, out var posX, out var posZ);
            var _rotation = _eulerRotation;
            lockers[posX, posZ].transform.eulerAngles = _rotation;
        }
    }
    /// <summary>
    /// Slots that are not ajar are skipped and keep their current state.
    /// </summary>
    public void CloseAllShelfSlots()
    {
        for (int i = 0; i < lockers.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockers, i, out var posX, out var posZ);
            var lockerSlot = lockers[posX, posZ];
            if (lockerSlot.IsAjar)
            {
                lockerSlot.Close(lockSlotsByDefault);
            }
        }
    }
    /// <summary>
    /// Returns on the first ajar slot; an empty grid returns false.
    /// </summary>
    public bool AnyOpenLockers()
    {
        for (int i = 0; i < lockers.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockers, i, out var posX, out var posZ);
            if (lockers[posX, posZ].IsAjar) { return true; }
        }
        return false;
    }
    /// <summary>
    /// Leaves lockSlotsByDefault unchanged, so a later CloseAllShelfSlots still receives the
    /// original flag.
    /// </summary>
    public void UnlockAllLockers()
    {
        for (int i = 0; i < lockers.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockers, i, out var posX, out var posZ);
            var lockerSlot = lockers[posX, posZ];
            if (lockerSlot.IsLocked)
            {
                lockerSlot.Unlock();
            }
        }
    }
    /// <summary>
    /// Empty slots are dropped, and the order follows FlattenArray. A Utility held by two slots
    /// appears twice until AuditUtilityStorageLocation resolves it.
    /// </summary>
    public Utility[] GetUtilities()
    {
        return Lockers
        .FlattenArray()
        .Where(x => x.StoredUtility != null)
        .Select(x => x.StoredUtility).ToArray();
    }
    /// <summary>
    /// Rebuilds the list from GetUtilities on every call, so each balancing check in
    /// GetRandomUtilityType scans the whole grid.
    /// </summary>
    public int CountOfUtilityType(UtilityType _utilityType, bool includeTeamInventory = false)
    {
        return GetUtilities().Where(x => x.UtilityType == _utilityType).Count();
    }
    /// <summary>
    /// Walks every slot by its array bounds and audits each stored Utility. After the first audit
    /// of a duplicated Utility, the other slots no longer hold it, so later visits find a single
    /// match and return early.
    /// </summary>
    public void ValidateStorage()
    {
        var __ = Lockers;
        var _upper_0 = __.GetUpperBound(0);
        var _upper_1 = __.GetUpperBound(1);
        var _lower_0 = __.GetLowerBound(0);
        var _lower_1 = __.GetLowerBound(1);

        for (int i = _lower_0; i <= _upper_0; i++)
        {
            for (int j = _lower_1; j <= _upper_1; j++)
            {
                var _locker = __[i, j];
                if (_locker.StoredUtility == null) { continue; }

                AuditUtilityStorageLocation
                (
                    _locker.StoredUtility
                );
            }
        }
    }
    /// <summary>
    /// Collects every slot whose StoredUtility is this exact instance and returns if fewer than two
    /// match. Otherwise it warns, empties all the matching slots, stores the Utility back in the
    /// one nearest its current position and snaps it there.
    /// </summary>
    private void AuditUtilityStorageLocation(Utility _utility)
    {
        var _shelfSlotsContainingUtility = new List<ShelfSlot>();

        var _lockerArr = Lockers;
        var _upper_0 = _lockerArr.GetUpperBound(0);
        var _upper_1 = _lockerArr.GetUpperBound(1);
        var _lower_0 = _lockerArr.GetLowerBound(0);
        var _lower_1 = _lockerArr.GetLowerBound(1);

        for (int i = _lower_0; i <= _upper_0; i++)
        {
            for (int j = _lower_1; j <= _upper_1; j++)
            {
                var _shelfSlot = _lockerArr[i, j];

                if (_shelfSlot.StoredUtility == null) { continue; }
                if (_shelfSlot.StoredUtility != _utility) { continue; }

                _shelfSlotsContainingUtility.Add(_shelfSlot);
            }
        }

        if (_shelfSlotsContainingUtility.Count < 2) { return; }

        LogWarning<UtilityShelf>(
            "[WARNING] "
            + StrOps.Colored(_utility.UtilityType)
            + " is stored in more than one locker! Auditing storage location...",
            _utility.gameObject,
            true,
            false,
            true
        );

        // Starts at float.MaxValue so the first slot always wins. Squared distance orders slots
        // the same way as distance without a square root.
        var _shelfSlotClosestToUtilityWithSquareDist
            = (_shelfSlot: (ShelfSlot)null, _squareDist: float.MaxValue);

        // Each slot is emptied in the same pass that measures it, which is why the winner is
        // stored again after the loop. With <=, the later slot in the list wins a tie.
        foreach (var _shelfSlot in _shelfSlotsContainingUtility)
        {
            _shelfSlot.RemoveStoredUtility();
            var _squareDist = _shelfSlot.transform.position
                .SquareDistanceTo(_utility.transform.position);
            if (_squareDist <= _shelfSlotClosestToUtilityWithSquareDist._squareDist)
            {
                _shelfSlotClosestToUtilityWithSquareDist._shelfSlot = _shelfSlot;
                _shelfSlotClosestToUtilityWithSquareDist._squareDist = _squareDist;
            }
        }

        // The list has at least two entries here, so a closest slot is always chosen.
        _shelfSlotClosestToUtilityWithSquareDist._shelfSlot.SetStoredUtility(_utility);
        _shelfSlotClosestToUtilityWithSquareDist._shelfSlot.SyncStoredUtilityPosition();
    }
    /// <summary>
    /// For each slot, and for each of four directions where TryGetArrayNeighbor finds a slot, this
    /// sets the matching neighbor field on the slot's GamepadNav and adds a listener that moves
    /// controller focus there. InitializeShelfSlots calls it through Invoke one second after the
    /// slots are built.
    /// </summary>
    private void InitializeShelfSlotControllerNavigation()
    {
        var lockersArr = lockers;
        for (int i = 0; i < lockersArr.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockersArr, i, out var posX, out var posZ);
            var thisCNav = lockersArr[posX, posZ].GetComponent<GamepadNav>();
            // Shared across all four directions and passed by ref; each direction reads it only
            // after TryGetArrayNeighbor returns true.
            ShelfSlot _shelfSlotNeighbor = null;

            // UP
            if
            (
                CollectionOps.TryGetArrayNeighbor
                (
                    lockersArr, posX, posZ,
                    CollectionOps.ArrayDirection.Up,
                    ref _shelfSlotNeighbor
                )
            )
            {
                // Copied into a local so that each lambda captures its own neighbor, not the
                // shared ref variable that later directions overwrite.
                var shelfSlotNeighborCNav = _shelfSlotNeighbor.GetComponent<GamepadNav>();

                UnityAction _action = () =>
                {
                    shelfSlotNeighborCNav.SetControllerFocusToSelf();
                };
                thisCNav.OnNavUp.AddListener(_action);
                thisCNav.UpNeighbor = shelfSlotNeighborCNav;
            }

            // DOWN
            if
            (
                CollectionOps.TryGetArrayNeighbor
                (
                    lockersArr, posX, posZ,
                    CollectionOps.ArrayDirection.Down,
                    ref _shelfSlotNeighbor
                )
            )
            {
                var shelfSlotNeighborCNav = _shelfSlotNeighbor.GetComponent<GamepadNav>();

                UnityAction _action = () =>
                {
                    shelfSlotNeighborCNav.SetControllerFocusToSelf();
                };
                thisCNav.OnNavDown.AddListener(_action);
                thisCNav.DownNeighbor = shelfSlotNeighborCNav;
            }

            // LEFT
            if
            (
                CollectionOps.TryGetArrayNeighbor
                (
                    lockersArr, posX, posZ,
                    CollectionOps.ArrayDirection.Left,
                    ref _shelfSlotNeighbor
                )
            )
            {
                var shelfSlotNeighborCNav = _shelfSlotNeighbor.GetComponent<GamepadNav>();

                UnityAction _action = () =>
                {
                    shelfSlotNeighborCNav.SetControllerFocusToSelf();
                };
                thisCNav.OnNavLeft.AddListener(_action);
                thisCNav.LeftNeighbor = shelfSlotNeighborCNav;
            }

            // RIGHT
            if
            (
                CollectionOps.TryGetArrayNeighbor
                (
                    lockersArr, posX, posZ,
                    CollectionOps.ArrayDirection.Right,
                    ref _shelfSlotNeighbor
                )
            )
            {
                var shelfSlotNeighborCNav = _shelfSlotNeighbor.GetComponent<GamepadNav>();

                UnityAction _action = () =>
                {
                    shelfSlotNeighborCNav.SetControllerFocusToSelf();
                };
                thisCNav.OnNavRight.AddListener(_action);
                thisCNav.RightNeighbor = shelfSlotNeighborCNav;
            }
        }
    }


    public UtilityLift UtilityLiftRef => utilityLift;
    /// <summary>
    /// The lift slot is unlocked and its interior lit synchronously. The spawn, the lift call and
    /// the wait run in a coroutine.
    /// </summary>
    public void DeliverUtility(UtilityType _utilityType, bool _allowDismissButton = true, bool _allowAutoDismiss = true, bool _disableInputAfterDismissal = true)
    {
        UtilityLiftRef.ShelfSlot.Unlock();
        UtilityLiftRef.SetDarkInterior(false);
        StartCoroutine(DeliverUtility2_RT(_utilityType, _allowDismissButton, _allowAutoDismiss, _disableInputAfterDismissal));
    }
    /// <summary>
    /// Sets the global OngoingDelivery flag, stores the new utility on the lift slot while ignoring
    /// locks and calls the lift. It then polls each fixed step until IsPresent. This coroutine does
    /// not clear the flag.
    /// </summary>
    IEnumerator DeliverUtility2_RT(UtilityType _utilityType, bool _allowDismissButton, bool _allowAutoDismiss, bool _disableInputAfterDismissal)
    {
        GameLogic.Instance.OngoingDelivery = true;
        GameObject _utilityPrefab = FInitUtils.Instantiate(GetUtilityPrefab(_utilityType));
        utilityLift.ShelfSlot.TryStoreUtility(_utilityPrefab.GetComponent<Utility>(), true);
        utilityLift.Call(_allowDismissButton, _allowAutoDismiss, _disableInputAfterDismissal);
        while (!utilityLift.IsPresent) { yield return new WaitForFixedUpdate(); }
    }
    /// <summary>
    /// Uses the balanced draw, with every lift option enabled.
    /// </summary>
    public void DeliverRandomUtility() { DeliverUtility(GetRandomUtilityType(), true, true, true); }


    public void MaterializeRandomUtility() => MaterializeUtility(GetRandomUtilityType());
    /// <summary>
    /// Same spawn and store as the delivery coroutine, but without calling the lift or waiting, so
    /// the utility sits on the lift slot at once.
    /// </summary>
    public void MaterializeUtility(UtilityType _utilityType)
    {
        GameLogic.Instance.OngoingDelivery = true;
        GameObject _utilityObject = FInitUtils.Instantiate(GetUtilityPrefab(_utilityType));
        Utility _utilityComponent = _utilityObject.GetComponent<Utility>();
        utilityLift.ShelfSlot.TryStoreUtility(_utilityObject.GetComponent<Utility>(), true);
    }
    public void SpawnRandomUtility_Fast() => SpawnUtility_Fast(GetRandomUtilityType());
    /// <summary>
    /// Never uses the lift slot: OnUtilitySpawned_Async animates the utility out of the lift and is
    /// started without being awaited. Outside play mode the method returns before spawning
    /// anything.
    /// </summary>
    public void SpawnUtility_Fast(UtilityType _utilityType)
    {
        GameLogic.Instance.OngoingDelivery = true;

        if (!Application.isPlaying) { return; }

        var _utilityPrefab = GetUtilityPrefab(_utilityType);
        GameObject _utilityObject = FInitUtils.Instantiate(_utilityPrefab);
        Utility _utilityComponent = _utilityObject.GetComponent<Utility>();
        OnUtilitySpawned_Async(_utilityComponent).Forget();
    }
    /// <summary>
    /// Blocks input, places the utility at the lift and hides it. It disables its collider and the
    /// lift collider found by TryGetComponentInHierarchy, locks the lift slot and switches to the
    /// lift camera, then slides and fades the model in. Exceptions are logged here because nothing
    /// awaits this task.
    /// </summary>
    private async UniTaskVoid OnUtilitySpawned_Async(Utility utilityObject)
    {
        try
        {
            NewPlayerController.Instance.SetInputState_None();
            utilityObject.transform.position = UtilityLiftRef.transform.position;
            utilityObject.transform.rotation = UtilityLiftRef.transform.rotation;
            utilityObject.HandleModelFading(0);
            utilityObject.GetComponent<Collider>().enabled = false;
            Collider collider = null;
            if (UtilityLiftRef.gameObject.TryGetComponentInHierarchy(ref collider))
            {
                collider.enabled = false;
            }
            UtilityLiftRef.ShelfSlot.Lock();

            NewPlayerController.Instance.LookFromCamera(NewPlayerController.Instance.UtilityLiftCamera);
            NewPlayerController.Instance.LerpPrimaryLight(NewPlayerController.Instance.transform);

            var _desiredPos = Vector3.zero;
            var _startPos = utilityObject.transform.position;

            // The target is UtilityFloatDistance along the utility's negative right axis, which
            // matches the lift's right axis after the rotation copy. For example, distance 0.5
            // with right = (1, 0, 0) gives start + (-0.5, 0, 0).
            _desiredPos = _startPos
            + utilityObject.transform.right.normalized * -UtilityLiftRef.UtilityFloatDistance;

            var _startDist = _startPos.DistanceTo(_desiredPos);

            float _dist = 0;
            // Each step closes 20% of the remaining gap, so after n steps the fraction left is
            // 0.8^n: 0.8 after one step, about 0.33 after five and under 0.004 after 25. The fade
            // value is 1 minus that fraction, so the model goes from nearly hidden to nearly
            // opaque.
            for (int i = 0; i < 25; ++i)
            {
                utilityObject.transform.position = Vector3.Lerp
                (
                    utilityObject.transform.position,
                    _desiredPos,
                    0.2f
                );

                _dist = utilityObject.transform.position.DistanceTo(_desiredPos) / _startDist;

                utilityObject.HandleModelFading(Mathf.Lerp(1, 0, _dist));

                // A true result returns immediately, which skips the remaining steps, the pickup
                // and the input change below.
                if (await CTOD.Yield_WhileAlive(this)) { return; }
            }

            // The lerp never quite reaches the target, so full opacity is set explicitly.
            utilityObject.HandleModelFading(1);
            if (await CTOD.Yield_WhileAlive(this)) { return; }

            utilityObject.HandleModelFading(1);
            // Only on the local client's turn is the utility picked up and the view turned back to
            // the shelf. A detached task then waits half the navigation cooldown in FixedUpdate
            // timing and auto-targets only if input is allowed and a gamepad is active.
            if (GameLogic.Instance.IsLocalClientsTurn())
            {
                utilityObject.TryPickup();
                NewPlayerController.Instance.LookAtUtilityShelf();
                UniTask.Create
                (
                    async () =>
                    {
                        await UniTask.WaitForSeconds
                        (
                            NewPlayerController.Instance.NavigationCooldown / 2,
                            delayTiming: PlayerLoopTiming.FixedUpdate
                        );
                        if (NewPlayerController.Instance.InputAllowed
                        && InputOps.IsCurrentInputDeviceGamepad())
                        {
                            NewPlayerController.Instance.GamepadAutoTarget();
                        }
                    }
                ).Forget();
            }

            // Input was set to none at the start of the animation; here it changes to use-only,
            // and only on the local client's turn.
            if (GameLogic.Instance.IsLocalClientsTurn())
            {
                NewPlayerController.Instance.SetInputState_UseOnly();
            }

            // Not awaited, and reached whichever client's turn it is.
            GameLogic.Instance.OnAllUtilitiesStored_Server().Forget();
        }
        catch (Exception e)
        {
            LogError<UtilityShelf>($"{e}", null, true, false, true);
        }
    }

    /// <summary>
    /// Draws from utilityPool and, when _applyLimit is set, rebalances by this shelf's own counts.
    /// For example, holding two Hatchets and two Spyglasses, a Hatchet draw becomes Spyglass, then
    /// Hatchet or Arson, and the final check turns that Hatchet into Arson, so Arson results.
    /// </summary>
    public UtilityType GetRandomUtilityType(bool _applyLimit = true)
    {
        // Lowered before the _applyLimit check, so unlimited calls also use up the counter without
        // refilling it.
        getRandomUtilityType_Rerolls--;

        var _randomUtilityType = utilityPool.X_GetRandom();
        if (!_applyLimit) { return _randomUtilityType; }

        // Reached once the counter has run down, either through Crowbar rerolls within one chain
        // or through unlimited calls. The raw draw is returned without balancing and the counter
        // is refilled.
        if (getRandomUtilityType_Rerolls < 1)
        {
            getRandomUtilityType_Rerolls = 64;
            return _randomUtilityType;
        }

        // A Crowbar while more than one is held triggers a fresh draw by recursion. Each level
        // lowers the counter, so at most about 64 levels run before a raw draw is accepted.
        if 
        (
            _randomUtilityType == UtilityType.Crowbar 
        && CountOfUtilityType(UtilityType.Crowbar) > 1
        )
        {
            return GetRandomUtilityType();
        }
        // The checks run in order and each sees the previous result, so a Hatchet swapped to
        // Spyglass can be swapped again by the next check.
        if
        (
            _randomUtilityType == UtilityType.Hatchet
        && CountOfUtilityType(UtilityType.Hatchet) > 1
        )
        {
            _randomUtilityType = UtilityType.Spyglass;
        }
        if
        (
            _randomUtilityType == UtilityType.Spyglass
        && CountOfUtilityType(UtilityType.Spyglass) > 1
        )
        {
            // The integer Range(0, 2) returns 0 or 1, giving even odds of Hatchet or Arson.
            _randomUtilityType = UnityEngine.Random.Range(0, 2) == 0 ? UtilityType.Hatchet : UtilityType.Arson;
        }
        if
        (
            _randomUtilityType == UtilityType.Hatchet
        && CountOfUtilityType(UtilityType.Hatchet) > 1
        && CountOfUtilityType(UtilityType.Spyglass) > 1
        )
        {
            _randomUtilityType = UtilityType.Arson;
        }

        // Refilled on every limited call that finishes balancing, so the bound applies per call
        // chain.
        getRandomUtilityType_Rerolls = 64;
        return _randomUtilityType;
    }

    /// <summary>
    /// Returns the first flat index whose slot holds nothing, in CoordsAtFlatIndex order, or -1
    /// when every slot is filled. A locked slot can still be returned.
    /// </summary>
    public int FirstFlatIndexOfEmptyLocker()
    {
        for (int i = 0; i < lockers.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockers, i, out var posX, out var posZ);

            var _locker = lockers[posX, posZ];
            if (_locker.StoredUtility == null) { return i; }
        }
        return -1;
    }
    /// <summary>
    /// Returns false only when the slot is already occupied. True means the slot was empty and a
    /// store was attempted, whatever TryStoreUtility itself returns.
    /// </summary>
    public bool TryAddUtilityToShelfSlotAtFlatIndex(Utility _utility, int _index, bool _ignoreLock)
    {
        CollectionOps.CoordsAtFlatIndex(lockers, _index, out var posX, out var posZ);
        var _lockerSlot = lockers[posX, posZ];
        if (_lockerSlot.StoredUtility != null) { return false; }
        _lockerSlot.TryStoreUtility(_utility, _ignoreLock);
        return true;
    }
    /// <summary>
    /// Returns false when the shelf is full; otherwise it stores at the first empty flat index.
    /// </summary>
    public bool TryAddUtilityToFirstEmptyShelfSlotFlatIndex(Utility _utility, bool _ignoreLock)
    {
        var _shelfSlot = FirstFlatIndexOfEmptyLocker();
        if (_shelfSlot < 0) { return false; }
        return TryAddUtilityToShelfSlotAtFlatIndex(_utility, _shelfSlot, _ignoreLock);
    }

    /// <summary>
    /// Takes the first match in FlattenArray order. The ref is assigned only on success, so on
    /// false the caller's value stays as passed.
    /// </summary>
    public bool TryGetFirstLockerContainingUtility(ref ShelfSlot _shelfSlot, UtilityType _utilityType)
    {
        foreach (var _locker in lockers.FlattenArray())
        {
            if (_locker.StoredUtility == null) { continue; }
            if (_locker.StoredUtility.UtilityType != _utilityType) { continue; }
            _shelfSlot = _locker;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gathers every enemy slot holding the type, across all enemy shelves, and assigns one at
    /// random. On false the ref is left untouched.
    /// </summary>
    public bool TryGetEnemyRandomLockerContainingUtility(ref ShelfSlot _locker, UtilityType _utilityType)
    {
        var _enemyLockers = GetEnemyLockers();
        var _enemyLockersWithUtility = new List<ShelfSlot>();

        foreach (var _enemyLocker in _enemyLockers)
        {
            if (_enemyLocker.StoredUtility == null) { continue; }
            if (_enemyLocker.StoredUtility.UtilityType != _utilityType) { continue; }
            _enemyLockersWithUtility.Add(_enemyLocker);
        }

        if (_enemyLockersWithUtility.Count < 1) { return false; }
        _locker = _enemyLockersWithUtility.X_GetRandom();
        return true;
    }

    /// <summary>
    /// Scans GameLogic.Instance.AIPlayers for the player whose shelf, per
    /// GetPlayerNumberUtilityShelf, is this object. A miss logs an error and returns null, and
    /// because null is not cached the scan repeats on the next call.
    /// </summary>
    private AIPlayer GetAIPlayer()
    {
        if (aiPlayer_c != null) { return aiPlayer_c; }
        for (int i = 0; i < GameLogic.Instance.AIPlayers.Length; i++)
        {
            var _aiPlayer = GameLogic.Instance.AIPlayers[i];
            if (GameLogic.Instance.GetPlayerNumberUtilityShelf(_aiPlayer.PlayerNumber)
            == this)
            {
                aiPlayer_c = _aiPlayer;
                break;
            }
        }
        if (aiPlayer_c == null)
        LogError<UtilityShelf>("[WARNING] UtilityShelf.GetAIPlayer() returned null! This UtilityShelf has no owner???", gameObject, true, false, true);
        return aiPlayer_c;
    }
    public AIPlayer AIPlayer => GetAIPlayer();

    /// <summary>
    /// Reuses the cached array while the stored copy of TeamNumbers still matches. Otherwise it
    /// rebuilds the array from AIPlayer's allies and stores a fresh copy, so later changes to
    /// GameLogic's array are detected.
    /// </summary>
    public UtilityShelf[] GetAllyUtilityShelfs()
    {
        if (allyUtilityShelfs_cached.Item2 != null
        && allyUtilityShelfs_cached.Item1.SequenceEqual(GameLogic.Instance.TeamNumbers))
        {
            return allyUtilityShelfs_cached.Item2;
        }

        var _allyUtilityShelfs = new List<UtilityShelf>();
        var ally_AIPlayers = AIPlayer.GetAllyAIPlayers();

        for (int i = 0; i < ally_AIPlayers.Length; i++)
        {
            var _aiPlayer = ally_AIPlayers[i];
            _allyUtilityShelfs.Add
            (GameLogic.Instance.GetPlayerNumberUtilityShelf(_aiPlayer.PlayerNumber));
        }

        allyUtilityShelfs_cached.Item2 = _allyUtilityShelfs.ToArray();
        allyUtilityShelfs_cached.Item1 = GameLogic.Instance.TeamNumbers.CreateCopy();

        return allyUtilityShelfs_cached.Item2;
    }
    /// <summary>
    /// Same idea through a Cache keyed by the current TeamNumbers array with structural comparison,
    /// so a changed team layout misses and rebuilds. The factory passed to the constructor returns
    /// null; misses are filled here through Store.
    /// </summary>
    public UtilityShelf[] GetEnemyUtilityShelfs()
    {
        if(enemyUtilityShelfs_cached == null)
        {
            enemyUtilityShelfs_cached = new Cache<byte[], UtilityShelf[]>(k => null, comparer: new StructuralComparer<byte[]>());
        }
        var _key = GameLogic.Instance.TeamNumbers;
        if (enemyUtilityShelfs_cached.TryGet(_key, out var hit))
            return hit;

        List<UtilityShelf> _enemyUtilityShelfs = new List<UtilityShelf>();
        var _enemyAIPlayers = AIPlayer.GetEnemyAIPlayers();
        for (int i = 0; i < _enemyAIPlayers.Length; i++)
        {
            var _aiPlayer = _enemyAIPlayers[i];
            _enemyUtilityShelfs.Add
            (GameLogic.Instance.GetPlayerNumberUtilityShelf(_aiPlayer.PlayerNumber));
        }

        enemyUtilityShelfs_cached.Store(_key, _enemyUtilityShelfs.ToArray());
        return _enemyUtilityShelfs.ToArray();
    }
    [Unused]
    public ShelfSlot[] GetAllyShelfSlots()
    {
        if (allyShelfSlots_cached.Item2 != null
        && allyShelfSlots_cached.Item1.SequenceEqual(GameLogic.Instance.TeamNumbers))
        {
            return allyShelfSlots_cached.Item2;
        }

        var _allyShelfSlots = new List<ShelfSlot>();
        var _allyUtilityShelfs = GetAllyUtilityShelfs();

        for (int i = 0; i < _allyUtilityShelfs.Length; i++)
        {
            var _allyUtilityShelf = _allyUtilityShelfs[i];

            _allyShelfSlots.AddRange(_allyUtilityShelf.Lockers.FlattenArray());
        }

        allyShelfSlots_cached.Item2 = _allyShelfSlots.ToArray();
        allyShelfSlots_cached.Item1 = GameLogic.Instance.TeamNumbers.CreateCopy();

        return allyShelfSlots_cached.Item2;
    }
    /// <summary>
    /// Concatenates the flattened slot grids of every enemy shelf, cached against a copy of
    /// TeamNumbers as in GetAllyUtilityShelfs. Those shelves must already have built their lockers.
    /// </summary>
    public ShelfSlot[] GetEnemyLockers()
    {
        if (enemyShelfSlots_cached.Item2 != null
        && enemyShelfSlots_cached.Item1.SequenceEqual(GameLogic.Instance.TeamNumbers))
        {
            return enemyShelfSlots_cached.Item2;
        }

        var _enemyShelfSlots = new List<ShelfSlot>();
        var _enemyUtilityShelfs = GetEnemyUtilityShelfs();

        for (int i = 0; i < _enemyUtilityShelfs.Length; i++)
        {
            var _enemyUtilityShelf = _enemyUtilityShelfs[i];
            
            _enemyShelfSlots.AddRange(_enemyUtilityShelf.Lockers.FlattenArray());
        }

        enemyShelfSlots_cached.Item2 = _enemyShelfSlots.ToArray();
        enemyShelfSlots_cached.Item1 = GameLogic.Instance.TeamNumbers.CreateCopy();

        return enemyShelfSlots_cached.Item2;
    }


    // AI

    // - - - - - - - - - - - -
    public bool AI_TryAcceptDelivery()
    {
        // Moves the lift's utility into this shelf's first empty slot while ignoring locks. The
        // empty slot is found before the lift slot is cleared, so on a full shelf the delivery
        // stays on the lift and false is returned.
        var _utility = UtilityLiftRef.ShelfSlot.StoredUtility;

        if (_utility == null)
        { Debug.Log("UtilityLiftRef.ShelfSlot.StoredUtility == null", gameObject); return false; }

        var _shelfSlotFirstEmptyFlatIndex = FirstFlatIndexOfEmptyLocker();

        if (_shelfSlotFirstEmptyFlatIndex < 0)
        { Debug.Log("AI_TryAcceptUtilityDeliveryFromLift(): shelfSlotFirstEmptyFlatIndex < 0", gameObject); return false; }

        UtilityLiftRef.ShelfSlot.RemoveStoredUtility();
        TryAddUtilityToShelfSlotAtFlatIndex
        (
            _utility,
            _shelfSlotFirstEmptyFlatIndex,
            _ignoreLock: true
        );
        return true;
    }
    /// <summary>
    /// Returns true with nothing to do when the lift is empty. Otherwise it rejects at even odds,
    /// dismissing the lift only if _autoDismissLift is set; false means the AI keeps the delivery.
    /// </summary>
    public bool AI_TryRejectDelivery(bool _autoDismissLift = false)
    {
        if (UtilityLiftRef.ShelfSlot.StoredUtility == null)
        { return true; }

        var _willDismissLift = UnityEngine.Random.Range(minInclusive: 0, maxExclusive: 2) < 1;
        if (_willDismissLift)
        {
            if (_autoDismissLift) { utilityLift.Dismiss(); }
            Debug.Log("AI_TryRejectDelivery(): Delivery Rejected.", gameObject);
            return true;
        }

        Debug.Log("AI_TryRejectDelivery(): Delivery Accepted.", gameObject);
        return false;
    }
    /// <summary>
    /// Picks a slot uniformly over lockers.Length, whether or not it is occupied, and destroys what
    /// it holds. It then moves the lift's utility there while ignoring locks, returning false only
    /// when the lift is empty.
    /// </summary>
    public bool AI_TrySwapDeliveryAtRandomIndex()
    {
        var _utility = UtilityLiftRef.ShelfSlot.StoredUtility;

        if (_utility == null)
        { Debug.Log("AI_TrySwapDeliveryAtRandomIndex(): \nUtilityLiftRef.ShelfSlot.StoredUtility == null", gameObject); return false; }

        var _randomLockerIndex = UnityEngine.Random.Range(0, lockers.Length);
        CollectionOps.CoordsAtFlatIndex(lockers, _randomLockerIndex, out var posX, out var posZ);
        var _randomShelfSlot = lockers[posX, posZ];

        _randomShelfSlot.TryDestroyStoredUtility();
        UtilityLiftRef.ShelfSlot.RemoveStoredUtility();
        _randomShelfSlot.TryStoreUtility(_utility, _ignoreLocks: true);
        return true;
    }

    /// <summary>
    /// Gives one entry per slot in flat index order, each holding the UtilityType's integer value,
    /// so a 2 by 3 shelf yields six floats.
    /// </summary>
    public float[] AI_GetInventoryData()
    {
        // -1 when nothing is stored
        float[] _inventoryData = new float[lockers.Length];

        for (int i = 0; i < lockers.Length; i++)
        {
            CollectionOps.CoordsAtFlatIndex(lockers, i, out var posX, out var posZ);
            var _locker = lockers[posX, posZ];
            if (_locker.StoredUtility == null) { _inventoryData[i] = -1; }
            else
            {
                _inventoryData[i] = (int)_locker.StoredUtility.UtilityType;
            }
        }
        return _inventoryData;
    }

    // - - - - - - - - - - - -

    #endregion

    // - - - - - - - - - - - - - - - - - - - - - - - - - 

    #region Methods:

    private void Start()
    {
        InitializeShelfSlots();
    }
    /// <summary>
    /// The order matters: positions come first, spawning fills lockers, and rotation needs lockers.
    /// Navigation is wired one second later through Invoke, which calls the private method by its
    /// name string.
    /// </summary>
    private void InitializeShelfSlots()
    {
        shelfSlotPositions = GetShelfSlotPositions2D();
        SpawnShelfSlotsAtPositions(shelfSlotPositions);
        SetShelfSlotRotations(shelfSlotRotation);

        Invoke(nameof(InitializeShelfSlotControllerNavigation), 1f);
    }
    /// <summary>
    /// Forwards to DebugConsole.Log with this type and uses this GameObject as context when none is
    /// given. It does nothing while debugLog is off.
    /// </summary>
    void Log
    (
        string _message,
        GameObject _context = null
    )
    {
        if (debugLog == false) { return; }

        DebugConsole.Log
        (
            GetType(),
            _message,
            _context ?? gameObject,
            true,
            false,
            true
        );
    }
    #endregion
}
