using System;
using System.Collections.Generic;
using XtraOps;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using TMPro;
using System.Linq;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using UnityEngine.InputSystem.Users;
#endif
using BraleDor;
using ZaltaTix;
using static XtraOps.OpsVector2;
using VInspector;
#if UNRESOLVED_USINGS
using VInspector.Libs;
#endif
using MyBox;
using static XtraOps.DebugOps;
using static XtraOps.StrOps;
#if UNRESOLVED_USINGS
using static XtraOps.ColorOps.Colors;
using static XtraOps.StrOps.Arrows;
#endif
using static XtraOps.InputOps;
using static XtraOps.ColorOps;
using static XtraOps.Ops;
using Cysharp.Threading.Tasks;
#if UNRESOLVED_USINGS
using XtraOps.UI;
#endif

[Obsolete("Use GamepadNav")]
public class ControllerNavigation : MonoBehaviour {

    /* Callbacks: Begin */
    private static Func<Camera> s_cursorCamera_Callback =
        () => NewPlayerController.Instance.CursorCamera;
    public static Camera CursorCamera => s_cursorCamera_Callback();

    private static Func<Vector2> s_inputJoystickValue_Callback =
        () => NewPlayerController.Instance.Input_JoystickValue;
    public static Func<Vector2> GetInputJoystickValue {
        get => s_inputJoystickValue_Callback;
        set => s_inputJoystickValue_Callback = value;
    }

    private static Func<Vector2> s_inputCursorPosition_Callback =
        () => NewPlayerController.Instance.Input_CursorPosition;
    public static Func<Vector2> GetInputCursorPosition {
        get => s_inputCursorPosition_Callback;
        set => s_inputCursorPosition_Callback = value;
    }

    private static Func<bool> s_inputAllowed_Callback =
        () => NewPlayerController.Instance.InputAllowed;
    public static Func<bool> IsInputAllowed {
        get => s_inputAllowed_Callback;
        set => s_inputAllowed_Callback = value;
    }

    private static Func<bool> s_camConNullCheck_Callback =
        () => NewPlayerController.Instance == null;
    public static Func<bool> IsCamConNull {
        get => s_camConNullCheck_Callback;
        set => s_camConNullCheck_Callback = value;
    }

    private static Action<Vector3> s_SetCursorToWorldPoint_Callback =
        (vec3) => NewPlayerController.Instance.SetCursorToWorldPoint(vec3);

    public static Action<Vector3> SetCursorToWorldPoint_Callback {
        get => s_SetCursorToWorldPoint_Callback;
        set => s_SetCursorToWorldPoint_Callback = value;
    }
    /* Callbacks: End */

    public static void INIT(
        Func<Camera> _cursorCam_Callback,
        Func<Vector2> _inputJoystickValue_Callback,
        Func<Vector2> _inputCursorPosition_Callback,
        Func<bool> _inputAllowed_Callback,
        Func<bool> _camConNullCheck_Callback,
        Action<Vector3> _SetCursorToWorldPoint_Callback
        ) {
        s_cursorCamera_Callback = _cursorCam_Callback;
        s_inputJoystickValue_Callback = _inputJoystickValue_Callback;
        s_inputCursorPosition_Callback = _inputCursorPosition_Callback;
        s_inputAllowed_Callback = _inputAllowed_Callback;
        s_camConNullCheck_Callback = _camConNullCheck_Callback;
        s_SetCursorToWorldPoint_Callback = _SetCursorToWorldPoint_Callback;
    }

    [ShowInInspector, VInspector.ReadOnly] public static ControllerNavigation currentFocus = null;
    [ShowInInspector, VInspector.ReadOnly] private static float joystickMagnitude;
    private OpsVector2.Direction8 ownJoystickDirection;
    [ShowInInspector, VInspector.ReadOnly] private static int pressTime = 0;
    [ShowInInspector, VInspector.ReadOnly] private static OpsVector2.Direction8 joystickDirection = OpsVector2.Direction8.None;
    [SerializeField] private float eventTriggerThresholdValue = 0.5f;

    [Tooltip("This ControllerNav must be on screen in order to be selected.")]
    [SerializeField] private bool mustBeOnScreen = true;

    [Tooltip("If true, raycasts will be used to locate this instance."), SerializeField]
    private bool mustBeUnobscured;

    [MyBox.ReadOnly(nameof(mustBeUnobscured), true)]
    [Tooltip("Disable if an infinite raycast check to this ControllerNav would hit " +
    "a separate collider behind it because the ControllerNav itself lacks collision.")]
    [SerializeField]
    private bool useInfiniteRayCastDistance = true;

    [Tooltip("This ControllerNav must be active in hierarchy in order to be selected.")]
    [SerializeField]
    private bool mustBeActiveInHierarchy = true;

    [Tooltip("This ControllerNav script must be enabled in order to be selected.")]
    [SerializeField]
    private bool mustBeEnabled = true;

    [Tooltip("Allow cursor to target this object when a fallback target is needed.")]
    [SerializeField]
    private bool allowFallbackTargeting = true;
    public bool AllowFallbackTargeting {
        get => allowFallbackTargeting;
        set => allowFallbackTargeting = value;
    }


    public UnityEvent OnNavUp;
    public UnityEvent OnNavDown;
    public UnityEvent OnNavLeft;
    public UnityEvent OnNavRight;

    [Tooltip("[0] Up\n[1] Down\n[2] Left\n[3] Right")]
    [SerializeField] private ControllerNavigation[] neighbors = new ControllerNavigation[4];

    public ControllerNavigation UpNeighbor { get => neighbors[0]; set => neighbors[0] = value; }
    public ControllerNavigation DownNeighbor { get => neighbors[1]; set => neighbors[1] = value; }
    public ControllerNavigation LeftNeighbor { get => neighbors[2]; set => neighbors[2] = value; }
    public ControllerNavigation RightNeighbor { get => neighbors[3]; set => neighbors[3] = value; }

    [Tooltip("-1 = disabled")]
    [SerializeField] private float autoLocateNeighborsRange = -1;
    [SerializeField] private float angleDegThreshold = 90;

    [Tooltip("When auto-targeting, this ControllerNav will perform a primary search at " +
    "a smaller angle before searching at full-angle in order " +
    "to prioritize objects that deviate less from the search direction over objects that are closer.")]
    [SerializeField] private bool accuracyOverProximity;
    [ConditionalField(nameof(accuracyOverProximity))]
    [SerializeField] private float accurateSearchAngle = 45;

    [Tooltip("When auto-targeting, if nothing is found within the original search angle, this ControllerNav will perform another search at a broader angle.")]
    [SerializeField] private bool peripheralBroadSearch;
    [ConditionalField(nameof(peripheralBroadSearch))]
    [SerializeField] private float boardSearchAngle = 179;

    [Tooltip("Toggle the \"Draw Custom Plane\" flag to preview this.")]
    [ConditionalField(nameof(useScreenSpaceDirection), inverse: true)]
    [SerializeField] private DebugBox customSpace;

    [Tooltip("When auto-targeting, this ControllerNav will interpret directions in screen-space.")]
    [SerializeField] private bool useScreenSpaceDirection = true;

    [ConditionalField(nameof(useScreenSpaceDirection), inverse: true)]
    [SerializeField] private bool useLocalRotation;

    [SerializeField] private bool eightDirectional;
    public static readonly Vector2[] VectorDirections = new Vector2[] {
        Vector2.up, Vector2.down, Vector2.left, Vector2.right
    };

    private static Ray rayInfo;
    private static RaycastHit hitInfo;

    private void HandleJoyStickInputDirection(Vector2 _joystickValue) {
        if (!IsCurrentlyFocused) {
            return;
        }

        if (IsCamConNull()) {
            return;
        }

        if (!IsCurrentInputDeviceGamepad()) {
            return;
        }

        if (!IsInputAllowed()) {
            return;
        }

        joystickMagnitude = _joystickValue.magnitude;
        
        if (joystickMagnitude < eventTriggerThresholdValue) {
            pressTime = 0;
            return;
        }

        ownJoystickDirection = VectorToDirection(_joystickValue, eventTriggerThresholdValue, eightDirectional);

        if (joystickDirection != ownJoystickDirection) {
            joystickDirection = ownJoystickDirection;
            pressTime = 0;
            return;
        }

        if (pressTime > 0) {
            return;
        }

        pressTime++;

        joystickDirection = VectorToDirection(_joystickValue, eventTriggerThresholdValue, eightDirectional);

        switch (joystickDirection) {
            case OpsVector2.Direction8.None:
                return;

            case OpsVector2.Direction8.Up:
                OnNavUp?.Invoke();
                if (UpNeighbor != null) {
                    UpNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;

            case OpsVector2.Direction8.Down:
                OnNavDown?.Invoke();
                if (DownNeighbor != null) {
                    DownNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;

            case OpsVector2.Direction8.Left:
                OnNavLeft?.Invoke();
                if (LeftNeighbor != null) {
                    LeftNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;

            case OpsVector2.Direction8.Right:
                OnNavRight?.Invoke();
                if (RightNeighbor != null) {
                    RightNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;
        }

        AutoTargetNearbyControllerNav(joystickDirection, autoLocateNeighborsRange, angleDegThreshold);
    }

    public void SetControllerFocus(
        ControllerNavigation _currentFocus,
        bool _mustBeOnScreen = true
        ) {
        if (IsCamConNull()) {
            return;
        }

        if (_mustBeOnScreen && !CameraOps.IsWorldPointOnScreen(CursorCamera, _currentFocus.gameObject.transform.position)) {
            Vector2 screenPoint = (Vector2)CursorCamera.WorldToScreenPoint(_currentFocus.gameObject.transform.position);
            Vector2 screenDimensions = new Vector2(Screen.width, Screen.height);

            UnityEngine.Debug.Log(
                $"WARNING: Next point of controller focus is NOT on screen." +
                $"\n    screenPoint: {screenPoint}; screenDimensions: {screenDimensions}; screenRes: {Screen.currentResolution}" +
                $"\n    cam.pixels: ({CursorCamera.pixelWidth},{CursorCamera.pixelHeight})",
                this.gameObject
                );

            return;
        }

        currentFocus = _currentFocus;
        
        AdmitToFocusHistory(_currentFocus);
    }

    public void SetControllerFocusToSelf() => SetControllerFocus(this, mustBeOnScreen);

    public bool IsCurrentlyFocused => currentFocus == this;

    public static ControllerNavigation[] FocusHistory => s_focusHistory.ToArray();
    [ShowInInspector, VInspector.ReadOnly] private static List<ControllerNavigation> s_focusHistory = new List<ControllerNavigation>();

    public static bool TryGetMostRecent(ControllerNavigation[] _cNavs, bool _validate, out ControllerNavigation _mostRecentCNav) {
        if (_validate) {
            if (IsCamConNull()) {
                throw new NullReferenceException($"CameraController is null!)");
            }

            if (CursorCamera == null) {
                throw new NullReferenceException($"CursorCamera is null!");
            }
        }

        _mostRecentCNav = null;

        int indexOf;
        int smallestIndexOf = int.MaxValue;

        ControllerNavigation cNav;
        for (int i = 0; i < _cNavs.Length; i++) {
            cNav = _cNavs[i];

            indexOf = FocusHistory.IndexOf(cNav);

            if (indexOf > -1 && indexOf < smallestIndexOf) {
                if (!_validate || cNav.IsControlNavAValidFallbackTarget(CursorCamera, true)) {
                    _mostRecentCNav = cNav;
                    smallestIndexOf = indexOf;
                }
            }
        }

        if (_mostRecentCNav == null) {
            return false;
        }

        return true;
    }

    public static void FallbackTarget_MostRecentControllerNav(Camera _camera, Vector2 _screenSpacePosition) {
        ControllerNavigation[] cNavs;
        ControllerNavigation tempResult_mostRecent;
        ControllerNavigation tempResult_closestCNav;

        // NOTE: Remove nulls in case a ControllerNav has been destroyed.
        for (int i = s_focusHistory.Count - 1; i > -1; i--) {
            if (s_focusHistory[i] == null) {
                s_focusHistory.RemoveAt(i);
            }
        }

        {
            cNavs = s_focusHistory.ToArray();
            tempResult_mostRecent = null;
            if (TryGetMostRecentValidFallbackTargetControlNav(_camera, cNavs, ref tempResult_mostRecent)) {
                tempResult_mostRecent.SetControllerFocusToSelf();
                
                DebugConsole.Log<ControllerNavigation>(
                    $"FallbackTarget_MostRecentControllerNav(): " +
                    $"FallbackTarget (Most Recent) = \"{tempResult_mostRecent.gameObject.name.Qt().Clrd("#FF5A5A")}\"",
                    tempResult_mostRecent.gameObject,
                    true, false, true
                );
                return;
            }
        }

        {
            tempResult_closestCNav = null;
            cNavs = GetAllControlNavs(2);
            if (TryFindClosestValidFallbackTargetControlNavInScreenSpace(_camera, _screenSpacePosition, cNavs, ref tempResult_closestCNav)) {

                tempResult_closestCNav.SetControllerFocusToSelf();
                DebugConsole.Log<ControllerNavigation>(
                    $"FallbackTarget_MostRecentControllerNav(): " +
                    $"FallbackTarget (Closest Valid) = {tempResult_closestCNav.gameObject.name.Qt().Clrd("#FF5A5A")}",
                    tempResult_closestCNav.gameObject,
                    true, false, true
                );
                return;
            }
        }

        DebugConsole.Log<ControllerNavigation>(
            $"FallbackTarget_MostRecentControllerNav(): No FallbackTarget found.",
            null,
            true, false, true
        );
    }

    private static void AdmitToFocusHistory(ControllerNavigation _controllerNav) {
        s_focusHistory.Remove(_controllerNav);
        s_focusHistory.Insert(0, _controllerNav);
    }

    private static bool TryGetMostRecentValidFallbackTargetControlNav(Camera _camera, ControllerNavigation[] _controllerNavs, ref ControllerNavigation _result) {
        ControllerNavigation mostRecent = null;
        foreach (ControllerNavigation cNav in _controllerNavs) {
            if (cNav == null) {
                continue;
            }

            if (cNav.IsControlNavAValidFallbackTarget(_camera, true)) {
                mostRecent = cNav;
                break;
            }
        }

        if (mostRecent == null) {
            return false;
        }


        _result = mostRecent;
        return true;
    }

    private static bool TryFindClosestValidFallbackTargetControlNavInScreenSpace(Camera _camera, Vector2 _screenSpacePosition, ControllerNavigation[] _controllerNavs, ref ControllerNavigation _result) {
        float closestDistance = float.MaxValue;
        ControllerNavigation closestCNav = null;

        Vector3 cNavScreenPosition;
        float measuredDistance;

        foreach (ControllerNavigation cNav in _controllerNavs) {
            if (!cNav.IsControlNavAValidFallbackTarget(_camera, false)) {
                continue;
            }

            cNavScreenPosition = _camera.WorldToScreenPoint(cNav.transform.position);
            measuredDistance = OpsVector2.DistanceTo(_screenSpacePosition, (Vector2)cNavScreenPosition);

            if (measuredDistance >= closestDistance) {
                continue;
            }

            if (cNav.mustBeUnobscured && !cNav.IsUnobstructed(_camera)) {
                continue;
            }

            closestDistance = measuredDistance;
            closestCNav = cNav;
        }

        if (closestCNav == null) {
            return false;
        }

        _result = closestCNav;
        return true;
    }

    private bool IsUnobstructed(Camera _camera) {
        rayInfo = _camera.ScreenPointToRay(_camera.WorldToScreenPoint(this.gameObject.transform.position));
        float rayLength = useInfiniteRayCastDistance ? float.PositiveInfinity : OpsVector3.DistanceTo(_camera.transform.position, this.transform.position);
        if (Physics.Raycast(
            rayInfo, out hitInfo,
            rayLength,
            layerMask: Physics.DefaultRaycastLayers,
            queryTriggerInteraction: QueryTriggerInteraction.Ignore
            ) &&
            hitInfo.collider != null &&
            hitInfo.collider.gameObject != this.gameObject
            ) {
            return false;
        }
        return true;
    }

    public bool IsControlNavAValidFallbackTarget(Camera _camera, bool _checkRaycast) {
        if (!AllowFallbackTargeting) {
            return false;
        }

        if (mustBeActiveInHierarchy && !gameObject.activeInHierarchy) {
            return false;
        }

        if (mustBeEnabled && !enabled) {
            return false;
        }

        if (mustBeOnScreen && !CameraOps.IsWorldPointOnScreen(_camera, transform.position)) {
            return false;
        }

        if (_checkRaycast && mustBeUnobscured && !IsUnobstructed(_camera)) {
            return false;
        }

        return true;
    }

    public bool AutoTargetNearbyControllerNav(OpsVector2.Direction8 _joystickDirection, float _worldSpaceMaxRange, float _angleDegThreshold) {
        if (_worldSpaceMaxRange <= 0) {
            return false;
        }

        ControllerNavigation[] controlNavs = GetAllControlNavs(2);

        if (_joystickDirection == OpsVector2.Direction8.None) {
            return false;
        }

        Vector2 direction = OpsVector2.DirectionToVector(_joystickDirection);

        if (accuracyOverProximity) {
            if (TryFindClosestValidControlNav(
                CursorCamera,
                transform.position,
                direction,
                _worldSpaceMaxRange,
                accurateSearchAngle,
                controlNavs,
                out ControllerNavigation accurateControlNav
                )) {
                accurateControlNav.SetControllerFocusToSelf();
                return true;
            }
        }

        if (TryFindClosestValidControlNav(
            CursorCamera,
            transform.position,
            direction,
            _worldSpaceMaxRange,
            _angleDegThreshold,
            controlNavs,
            out ControllerNavigation result
            )) {
            result.SetControllerFocusToSelf();
            return true;
        }

        if (peripheralBroadSearch) {
            if (TryFindClosestValidControlNav(
                CursorCamera,
                transform.position,
                direction,
                _worldSpaceMaxRange,
                boardSearchAngle,
                controlNavs,
                out ControllerNavigation broadSearch
                )) {
                broadSearch.SetControllerFocusToSelf();
                return true;
            }
        }

        return false;
    }

    /* Method: AutoLocateCursorScreenSpaceNeighbor()
     * Description:
     *    This is a fallback method incase all NavigationGroup objects fail to properly handle
     *       navigation on their own. It is used when there is no designated ControllerNavigation
     *       that can be traversed to.
     */
    public static bool AutoLocateCursorScreenSpaceNeighbor(Camera _camera, OpsVector2.Direction8 _joystickDirection, float _angleDegThreshold) {
        ControllerNavigation[] controlNavs = GetAllControlNavs(2);

        if (_joystickDirection == OpsVector2.Direction8.None) {
            return false;
        }

        Vector2 direction = OpsVector2.DirectionToVector(_joystickDirection);

        Vector3 worldSpacePoint = _camera.transform.position;
        bool madeWorldSpaceContact = Physics.Raycast(
            CursorCamera.ScreenPointToRay(GetInputCursorPosition()),
            out RaycastHit hitInfo,
            float.PositiveInfinity,
            layerMask: Physics.DefaultRaycastLayers,
            queryTriggerInteraction: QueryTriggerInteraction.Ignore
            );
        if (madeWorldSpaceContact) {
            worldSpacePoint = hitInfo.point;
        }

        if (TryFindClosestValidControlNavInScreenSpace(
            _camera,
            worldSpacePoint,
            direction,
            float.PositiveInfinity,
            180,
            controlNavs,
            out ControllerNavigation result
            )) {
            result.SetControllerFocusToSelf();
            return true;
        }

        return false;
    }

    private bool TryFindClosestValidControlNav(
        Camera _camera,
        Vector3 _worldSpacePosition,
        Vector2 _direction2D, float _worldSpaceMaxRange,
        float _angleDegThreshold,
        ControllerNavigation[] _controllerNavs,
        out ControllerNavigation _result
        ) {
        if (useScreenSpaceDirection) {
            return TryFindClosestValidControlNavInScreenSpace(_camera, _worldSpacePosition, _direction2D, _worldSpaceMaxRange, _angleDegThreshold, _controllerNavs, out _result);
        }

        Vector3 customSpaceDirection = ToCustomSpace(_direction2D);
        return TryFindClosestValidControlNavInWorldSpace(_camera, _worldSpacePosition, customSpaceDirection, _worldSpaceMaxRange, _angleDegThreshold, _controllerNavs, out _result);
    }

    public static bool TryFindClosestValidControlNavInScreenSpace(Camera _camera, Vector3 _worldSpacePosition, Vector2 _screenSpaceDirection, float _worldSpaceMaxRange, float _angleDegThreshold, ControllerNavigation[] _controllerNavs, out ControllerNavigation _result) {
        _result = null;

        if (_worldSpaceMaxRange <= 0) {
            return false;
        }

        Vector2 normalized_screenSpaceDirection = _screenSpaceDirection.normalized;
        float closestDistance = float.MaxValue;
        ControllerNavigation closestCNav = null;

        float measuredDistance;

        Vector2 startScreenPosition = _camera.WorldToScreenPoint(_worldSpacePosition);
        Vector3 cNavScreenPosition;
        Vector2 targetCNavDirection;
        float halfAngleDegThreshold = _angleDegThreshold / 2;

        foreach (ControllerNavigation cNav in _controllerNavs) {
            if (cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy) {
                continue;
            }

            if (cNav.mustBeEnabled && !cNav.enabled) {
                continue;
            }

            measuredDistance = OpsVector3.DistanceTo(_worldSpacePosition, cNav.gameObject.transform.position);

            if (measuredDistance > _worldSpaceMaxRange || measuredDistance >= closestDistance) {
                continue;
            }

            if (cNav.mustBeOnScreen && !CameraOps.IsWorldPointOnScreen(_camera, cNav.transform.position)) {
                continue;
            }

            cNavScreenPosition = _camera.WorldToScreenPoint(cNav.transform.position);

            if (halfAngleDegThreshold < 180) {
                targetCNavDirection = (new Vector2(cNavScreenPosition.x, cNavScreenPosition.y) - startScreenPosition).normalized;

                float _angleDegAbsolute = Mathf.Acos(Vector2.Dot(normalized_screenSpaceDirection, targetCNavDirection)) * Mathf.Rad2Deg;
                
                if (_angleDegAbsolute > halfAngleDegThreshold) {
                    continue;
                }
            }

            if (cNav.mustBeUnobscured && !cNav.IsUnobstructed(_camera)) {
                continue;
            }

            if (measuredDistance >= closestDistance) {
                continue;
            }

            closestDistance = measuredDistance;
            closestCNav = cNav;
        }

        if (closestCNav == null) {
            return false;
        }

        _result = closestCNav;
        return true;
    }

    public static bool TryFindClosestValidControlNavInWorldSpace(Camera _camera, Vector3 _worldSpacePosition, Vector3 _worldSpaceDirection, float _worldSpaceMaxRange, float _angleDegThreshold, ControllerNavigation[] _controllerNavs, out ControllerNavigation _result) {
        _result = null;

        if (_worldSpaceMaxRange <= 0) {
            return false;
        }

        Vector3 xformedworldSpaceDirection = _worldSpaceDirection.normalized;
        float closestDistance = float.MaxValue;
        ControllerNavigation closestCNav = null;

        float measuredDistance;

        Vector3 vectorToTarget;
        float halfAngleDegThreshold = _angleDegThreshold / 2;

        foreach (ControllerNavigation cNav in _controllerNavs) {
            if (cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy) {
                continue;
            }

            if (cNav.mustBeEnabled && !cNav.enabled) {
                continue;
            }

            measuredDistance = OpsVector3.DistanceTo(_worldSpacePosition, cNav.gameObject.transform.position);

            if (measuredDistance > _worldSpaceMaxRange || measuredDistance >= closestDistance) {
                continue;
            }

            if (cNav.mustBeOnScreen && !CameraOps.IsWorldPointOnScreen(_camera, cNav.transform.position)) {
                continue;
            }

            if (halfAngleDegThreshold < 180) {
                vectorToTarget = (cNav.gameObject.transform.position - _worldSpacePosition).normalized;

                float _angleDegAbsolute = Mathf.Acos(Vector3.Dot(xformedworldSpaceDirection, vectorToTarget)) * Mathf.Rad2Deg;
                
                if (_angleDegAbsolute > halfAngleDegThreshold) {
                    continue;
                }
            }

            if (cNav.mustBeUnobscured && !cNav.IsUnobstructed(_camera)) {
                continue;
            }

            if (measuredDistance >= closestDistance) {
                continue;
            }

            closestDistance = measuredDistance;
            closestCNav = cNav;
        }

        if (closestCNav == null) {
            return false;
        }

        _result = closestCNav;
        return true;
    }

    [UnusedAttribute]
    private static void FallbackTargetScreenSpaceNeighbor(Camera _camera, Vector2 _screenSpacePosition) {
        ControllerNavigation[] cNavs = GetAllControlNavs(2);
        ControllerNavigation result = null;
        if (TryFindClosestValidFallbackTargetControlNavInScreenSpace(_camera, _screenSpacePosition, cNavs, ref result)) {
            result.SetControllerFocusToSelf();
        }
    }

    private static ControllerNavigation[] GetAllControlNavs(int _frequency = 2) {
        if (DateTime.Now >= allControlNavs_c.Item2.AddMilliseconds(1000 / _frequency)) {
            allControlNavs_c.Item2 = DateTime.Now;
            allControlNavs_c.Item1 = FindAllComponentsOfTypeInLoadedScenes<ControllerNavigation>();
        }

        return allControlNavs_c.Item1;
    }
    [CachedResult]
    static (ControllerNavigation[] cNavs, DateTime lastUpdated) allControlNavs_c;

    private Vector3 ToCustomSpace(Vector2 vector2) {
        DebugBox box = customSpace;

        if (useLocalRotation) {
            box.rotation = transform.rotation;
            box.rotation *= customSpace.rotation;
        }
        
        Vector3 vector = (Vector3)vector2;
        return box.rotation * vector;
    }

    private void BringCursorToSelf() {
        if (!IsCurrentlyFocused) {
            return;
        }

        if (IsCamConNull()) {
            return;
        }

        if (!IsCurrentInputDeviceGamepad()) {
            return;
        }

        if (mustBeOnScreen && !CameraOps.IsWorldPointOnScreen(CursorCamera, gameObject.transform.position)) {
            currentFocus = null;
            return;
        }

        if (!IsInputAllowed()) {
            return;
        }

        if (mustBeUnobscured && !IsUnobstructed(CursorCamera)) {
            currentFocus = null;
            return;
        }

        SetCursorToWorldPoint_Callback(base.transform.position);
    }

    private void Update() {
        HandleJoyStickInputDirection(GetInputJoystickValue());
        BringCursorToSelf();
    }

    private void FixedUpdate() { }

    private void OnDisable() {
        if (IsCurrentlyFocused) {
            TryRetarget().Forget();
        }
    }

    private async UniTaskVoid TryRetarget() {
        for (int i = 0; i < 25; i++) {
            if ((gameObject.activeInHierarchy || !mustBeActiveInHierarchy) && enabled) {
                return;
            }
            if (IsCurrentlyFocused) {
                BringCursorToSelf();
                AutoTargetNearbyControllerNav(joystickDirection, autoLocateNeighborsRange, angleDegThreshold);
            }
            else {
                return;
            }
            if (await UniTaskOps.Yield_WhileAlive(UniTaskOps.GodToken, this, PlayerLoopTiming.FixedUpdate, false)) {
                return;
            }
        }
    }

    public static MoveDirection GetJoystickMoveDirection(Vector2 _input, float _threshold = 0.5f) {
        if (_input.magnitude < _threshold) {
            return MoveDirection.None;
        }
        else if (Mathf.Abs(_input.x) > Mathf.Abs(_input.y)) {
            return _input.x > 0 ? MoveDirection.Right : MoveDirection.Left;
        }

        return _input.y > 0 ? MoveDirection.Up : MoveDirection.Down;
    }

    public static void ExecuteNavigation(Vector2 direction) {
        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null) {
            return;
        }

        var moveDirection = GetJoystickMoveDirection(direction, 0.5f); // threshold can be adjusted.

        var axisData = new AxisEventData(EventSystem.current) {
            moveVector = direction,
            moveDir = moveDirection
        };

        EventSystem.current.SetSelectedGameObject(EventSystem.current.currentSelectedGameObject);
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, axisData, ExecuteEvents.moveHandler);
    }
}
