/*
 * Moves gamepad "focus" between ControllerNav objects in the loaded scenes and keeps the cursor on
 * whichever one holds it. Every instance runs Update, but only the one equal to the static
 * currentFocus reads the joystick. It then fires a direction event and hands focus to an explicit
 * neighbor, or to the nearest valid ControllerNav found by an angle-limited search. Focus changes
 * go through SetControllerFocus, which also moves the nav to the front of a static history list.
 * The fallback methods use that list when nothing is focused. Camera and input access goes through
 * static callbacks that default to CameraController.Instance; INIT replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MyBox;
using TMPro;
using BraleDor;
using VInspector;
using XtraOps;
using static XtraOps.DebugOps;
using UnityEngine;
using DalmeTia;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControllerNav : MonoBehaviour
{
    /// <summary>
    /// Each default callback reads CameraController.Instance only when it is invoked, so the
    /// singleton need only exist at call time; INIT overwrites all six.
    /// </summary>
    private static System.Func<UnityEngine.Camera> s_cursorCamera_Callback = () => CameraController.Instance.CursorCamera;
    private static System.Func<Vector2> s_inputJoystickValue_Callback = () => CameraController.Instance.Input_JoystickValue;
    private static System.Func<Vector2> s_inputCursorPosition_Callback = () => CameraController.Instance.Input_CursorPosition;
    private static System.Func<bool> s_inputAllowed_Callback = () => CameraController.Instance.InputAllowed;
    /// <summary>
    /// Callers check IsCamConNull before using the other callbacks, because with the defaults those
    /// would dereference a null Instance.
    /// </summary>
    private static System.Func<bool> s_camConNullCheck_Callback = () => CameraController.Instance == null;
    
    private static System.Action<Vector3> s_SetCursorToWorldPoint_Callback = (vec3) => CameraController.Instance.SetCursorToWorldPoint(vec3);
    
    /// <summary>
    /// Static and shared by all instances: only the instance equal to this value handles joystick
    /// input and moves the cursor. Null means nothing is focused.
    /// </summary>
    [VInspector.ReadOnly, ShowInInspector] public static ControllerNav currentFocus = null;
    
    /// <summary>
    /// Stick magnitude below this resets pressTime, so the stick must be released before it can
    /// trigger again; the value is also passed to VectorToDirection.
    /// </summary>
    [SerializeField] private float eventTriggerThresholdValue = 0.5f;
    [Tooltip("This ControllerNav must be on screen in order to be selected.")][SerializeField] private bool mustBeOnScreen = true;
    [Tooltip("Disable if an infinite raycast check to this ControllerNav would hit a separate collider behind it because the ControllerNav itself lacks collision.")][MyBox.ReadOnly("mustBeUnobscured", true)][SerializeField] private bool useInfiniteRayCastDistance = true;
    [Tooltip("This ControllerNav must be active in hierarchy in order to be selected.")][SerializeField] private bool mustBeActiveInHierarchy = true;
    [SerializeField, Tooltip("This ControllerNav script must be enabled in order to be selected.")] private bool mustBeEnabled = true;
    [SerializeField, Tooltip("Allow cursor to target this object when a fallback target is needed.")] private bool allowFallbackTargeting = true;
    
    /// <summary>
    /// Index order must match the UpNeighbor, DownNeighbor, LeftNeighbor and RightNeighbor
    /// properties.
    /// </summary>
    [Tooltip("[0] Up\n" +
             "[1] Down\n" +
             "[2] Left\n" +
             "[3] Right")]
    [SerializeField] private ControllerNav[] neighbors = new ControllerNav[4];
    /// <summary>
    /// Any value of zero or less makes AutoTargetNearbyControllerNav return false at once, so only
    /// explicit neighbors are used.
    /// </summary>
    [Tooltip("-1 = disabled")]
    [SerializeField] private float autoLocateNeighborsRange = -1; // Target Search Range
    /// <summary>
    /// Full cone width: the searches compare against half of it, so 90 allows 45 degrees either
    /// side of the stick direction.
    /// </summary>
    [SerializeField] private float angleDegThreshold = 90;  // exclusion Zone width
    [ConditionalField(nameof(accuracyOverProximity)), SerializeField] private float accurateSearchAngle = 45;
    /// <summary>
    /// Also halved: 179 gives 89.5 degrees either side. The angle test is skipped only when the
    /// half is 180 or more, meaning a value of 360 or above.
    /// </summary>
    [ConditionalField(nameof(peripheralBroadSearch)), SerializeField] private float boardSearchAngle = 179;
    
    [SerializeField, Tooltip("When auto-targeting, this ControllerNav will interpret directions in screen-space.")] private bool useScreenSpaceDirection = true;
    
    [Tooltip("When auto-targeting, this ControllerNav will perform a primary search at a smaller angle before searching at " +
             "full-angle in order to prioritize objects that deviate less from the search direction over objects that are closer.")]
    [SerializeField] private bool accuracyOverProximity;
    
    [SerializeField, Tooltip("When auto-targeting, if nothing is found within the original search angle, this ControllerNav " +
                             "will perform another search at a broader angle.")]
    private bool peripheralBroadSearch;

    /// <summary>
    /// Shared by all instances. It is 0 while navigation is armed and becomes 1 once a move has
    /// fired for the current push.
    /// </summary>
    [VInspector.ReadOnly, ShowInInspector] private static int pressTime = 0;

    /// <summary>
    /// The default lastCachedAt is DateTime.MinValue, so the first GetAllControlNavs call always
    /// fills the cache.
    /// </summary>
    [CachedResult] private static (ControllerNav[] cachedResult, DateTime lastCachedAt) allControlNavs_c;

    public static Camera CursorCamera => s_cursorCamera_Callback();
    public static Vector2 GetInputJoystickValue => s_inputJoystickValue_Callback();
    public static Vector2 GetInputCursorPosition => s_inputCursorPosition_Callback();
    public static bool IsInputAllowed => s_inputAllowed_Callback();
    public static bool IsCamConNull => s_camConNullCheck_Callback();
    public static Action<Vector3> SetCursorToWorldPoint_Callback => s_SetCursorToWorldPoint_Callback;

    /// <summary>
    /// Replaces the default CameraController-based accessors, so navigation can run against any
    /// camera and input source. It must be called before the first Update that should use the new
    /// sources.
    /// </summary>
    public static void INIT(System.Func<Camera> _cursorCam_Callback,
        System.Func<Vector2> _inputJoystickValue_Callback,
        System.Func<Vector2> _inputCursorPosition_Callback,
        System.Func<bool> _inputAllowed_Callback,
        System.Func<bool> _camConNullCheck_Callback,
        System.Action<Vector3> _SetCursorToWorldPoint_Callback)
    {
        s_cursorCamera_Callback = _cursorCam_Callback;
        s_inputJoystickValue_Callback = _inputJoystickValue_Callback;
        s_inputCursorPosition_Callback = _inputCursorPosition_Callback;
        s_inputAllowed_Callback = _inputAllowed_Callback;
        s_camConNullCheck_Callback = _camConNullCheck_Callback;
        s_SetCursorToWorldPoint_Callback = _SetCursorToWorldPoint_Callback;
    }

    /// <summary>
    /// Can hand focus to any nav, not only this one. An off-screen target is logged and rejected
    /// with focus left unchanged; otherwise focus moves and the target goes to the front of the
    /// history.
    /// </summary>
    public void SetControllerFocus(ControllerNav _currentFocus, bool _mustBeOnScreen = true)
    {
        if(IsCamConNull)
            return;

        if (_mustBeOnScreen && !CursorCamera.IsWorldPointOnScreen(_currentFocus.gameObject.transform.position))
        {
            Vector2 screenPoint = CursorCamera.WorldToScreenPoint(_currentFocus.gameObject.transform.position);
            Vector2 screenDimensions = new Vector2(Screen.width, Screen.height);
            Debug.Log($"WARNING: Next point of controller focus is NOT on screen." +
                      $"\n    screenPoint: {screenPoint}; screenDimensions: {screenDimensions}; screenRes: {Screen.currentResolution}" +
                      $"\n    cam.pixels: ({CursorCamera.pixelWidth},{CursorCamera.pixelHeight})", gameObject);
            return;
        }
        
        currentFocus = _currentFocus;
        AdmitToFocusHistory(_currentFocus);
    }
    public void SetControllerFocusToSelf()
    {
        SetControllerFocus(this, mustBeOnScreen);
    }
    public bool IsCurrentlyFocused => currentFocus == this;

    /// <summary>
    /// Fires at most one move per stick push. Example: the stick is pushed right with magnitude
    /// 0.8. On the first frame the direction differs from the stored joystickDirection, so it is
    /// stored and the method returns. On the next frame it matches and pressTime is 0, so pressTime
    /// becomes 1 and the move runs. Later frames return until the stick drops below the threshold
    /// or changes direction.
    /// </summary>
    private void HandleJoyStickInputDirection(Vector2 _joystickValue)
    {
        if (!IsCurrentlyFocused)
            return;
        if(IsCamConNull)
            return;
        if (InputOps.IsCurrentInputDeviceGamepad() == false)
            return;
        if(IsInputAllowed == false)
            return;
        
        _joystickMagnitude = _joystickValue.magnitude;
        if (_joystickMagnitude < eventTriggerThresholdValue) 
        {
            pressTime = 0;
            return;
        }

        // Stored per instance and compared with the static joystickDirection, so a direction left
        // behind by another instance still counts as unchanged.
        ownJoystickDirection = _joystickValue.VectorToDirection(eventTriggerThresholdValue,eightDirectional);
        if (joystickDirection != ownJoystickDirection)
        {
            joystickDirection = ownJoystickDirection;
            pressTime = 0;
            return;
        }
        if(pressTime != 0) // pressTime ensures we only boot this once
            return;
        
        pressTime++;
        joystickDirection = _joystickValue.VectorToDirection(eventTriggerThresholdValue, eightDirectional);
        
        // The direction event fires even when a neighbor exists. Diagonals, which occur when
        // eightDirectional is set, and directions without a neighbor fall through to the automatic
        // search below.
        switch(joystickDirection)
        {
            case OpsVector2.Direction8.None:
                return;
            case OpsVector2.Direction8.North:
                OnNavUp?.Invoke();
                if (UpNeighbor != null)
                {
                    UpNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;
            case OpsVector2.Direction8.South:
                OnNavDown?.Invoke();
                if (DownNeighbor != null)
                {
                    DownNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;
            case OpsVector2.Direction8.West:
                OnNavLeft?.Invoke();
                if (LeftNeighbor != null)
                {
                    LeftNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;
            case OpsVector2.Direction8.East:
                OnNavRight?.Invoke();
                if (RightNeighbor != null)
                {
                    RightNeighbor.SetControllerFocusToSelf();
                    return;
                }
                break;
        }
        
        // Uses this instance's serialized range and cone; a range of zero or less makes the search
        // a no-op.
        AutoTargetNearbyControllerNav(joystickDirection, autoLocateNeighborsRange, angleDegThreshold);
    }
    /// <summary>
    /// _frequency is refreshes per second, so the default 2 rescans the scenes at most every 1000 /
    /// 2 = 500 ms. Between rescans the cached array is returned as is, so it can include navs that
    /// were destroyed since.
    /// </summary>
    private static ControllerNav[] GetAllControlNavs(int _frequency = 2)
    {
        if (DateTime.Now >= allControlNavs_c.lastCachedAt.AddMilliseconds(1000 / _frequency))
        {
            allControlNavs_c.lastCachedAt = DateTime.Now;
            allControlNavs_c.cachedResult = Ops.FindAllComponentsOfTypeInLoadedScenes<ControllerNav>();
        }

        return allControlNavs_c.cachedResult;

    }

    /// <summary>
    /// Called every Update but acts only for the focused nav while a gamepad is in use. Focus is
    /// dropped (set to null) if this nav is off-screen, or if it must be unobscured and is blocked.
    /// The off-screen check runs before the input-allowed check, so it can clear focus even while
    /// input is blocked.
    /// </summary>
    private void BringCursorToSelf()
    {
        if(!IsCurrentlyFocused)
            return;
        if(IsCamConNull)
            return;
        if (InputOps.IsCurrentInputDeviceGamepad() == false)
            return;
        if (mustBeOnScreen && !CursorCamera.IsWorldPointOnScreen(gameObject.transform.position))
        {
            currentFocus = null;
            return;
        }
        if(IsInputAllowed == false)
            return;
        if (mustBeUnobscured && !IsUnobstructed(CursorCamera))
        {
            currentFocus = null;
            return;
        }
        
        SetCursorToWorldPoint_Callback(this.transform.position);
    }

    public bool AllowFallbackTargeting
    {
        get => allowFallbackTargeting;
        set => allowFallbackTargeting = value;
    }
    
    /// <summary>
    /// The four properties read and write neighbors[0..3], in the order shown in the neighbors
    /// tooltip.
    /// </summary>
    public ControllerNav UpNeighbor
    {
        get => neighbors[0];
        set => neighbors[0] = value;
    }

    public ControllerNav DownNeighbor
    {       
        get => neighbors[1];
        set => neighbors[1] = value;
    }
    public ControllerNav LeftNeighbor
    {        
        get => neighbors[2];
        set => neighbors[2] = value;
    }
    public ControllerNav RightNeighbor
    {       
        get => neighbors[3];
        set => neighbors[3] = value;
    }

    /// <summary>
    /// index = 'VectorDirections.IndexOf(<direction>)'
    /// </summary>
    public static readonly Vector2[] VectorDirections = { Vector2.up, Vector2.down, Vector2.left, Vector2.right };

    [ConditionalField(nameof(useScreenSpaceDirection),true), Tooltip("Toggle the \"Draw Custom Plane\" flag to preview this."), SerializeField]
    private DebugBox customSpace;

    [ConditionalField(nameof(useScreenSpaceDirection),true),SerializeField] private bool useLocalRotation;
    /// <summary>
    /// With useLocalRotation, the rotation is this object's rotation followed by
    /// customSpace.rotation. The 2D vector becomes (x, y, 0) before rotating, so with an identity
    /// rotation "right" maps to (1, 0, 0).
    /// </summary>
    private Vector3 ToCustomSpace(Vector2 vector2)
    {
        var dBox = customSpace;
        if (useLocalRotation)
        {
            dBox.rotation = transform.rotation;
            dBox.rotation *= customSpace.rotation;
        }
        Vector3 vec3 = vector2;
        return dBox.rotation * vec3;
    }

    [SerializeField] private bool eightDirectional = false;
    
    /// <summary>
    /// Up to three searches run in order (narrow accurate cone, normal cone, broad cone), and the
    /// first that finds a target takes focus. Each search picks the closest nav within its cone, so
    /// the narrow pass can prefer a farther nav that lies more directly in line.
    /// </summary>
    public bool AutoTargetNearbyControllerNav(OpsVector2.Direction8 _joystickDirection, float _worldSpaceMaxRange, float _angleDegThreshold)
    {
        if (_worldSpaceMaxRange <= 0)
            return false;
        
        ControllerNav[] s_controlNavs = GetAllControlNavs();
        if (_joystickDirection == OpsVector2.Direction8.None)
            return false;
        
        Vector2 direction2D = _joystickDirection.DirectionToVector();

        ControllerNav target;
        if (accuracyOverProximity && TryFindClosestValidControlNav(CursorCamera, transform.position, direction2D, _worldSpaceMaxRange, accurateSearchAngle, s_controlNavs, out target))
        {
            target.SetControllerFocusToSelf();
            return true;
        }
        if (TryFindClosestValidControlNav(CursorCamera, transform.position, direction2D, _worldSpaceMaxRange, _angleDegThreshold, s_controlNavs, out target))
        {
            target.SetControllerFocusToSelf();
            return true;
        }
        if (peripheralBroadSearch && TryFindClosestValidControlNav(CursorCamera, transform.position, direction2D, _worldSpaceMaxRange, boardSearchAngle, s_controlNavs, out target))
        {
            target.SetControllerFocusToSelf();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// The search starts from where the cursor ray first hits a non-trigger collider, or from the
    /// camera position if the ray hits nothing. The range is unlimited, and the 180-degree cone
    /// accepts targets up to 90 degrees off the stick direction.
    /// </summary>
    public static bool AutoLocateCursorScreenSpaceNeighbor(Camera _camera, OpsVector2.Direction8 _joystickDirection, float _angleDegThreshold)
    {
        ControllerNav[] s_controlNavs = GetAllControlNavs();
        if (_joystickDirection == OpsVector2.Direction8.None)
            return false;
        
        Vector2 direction2D = _joystickDirection.DirectionToVector();
        ControllerNav target;
        Vector3 start = _camera.transform.position;
        if (Physics.Raycast(CursorCamera.ScreenPointToRay(GetInputCursorPosition), out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            start = hit.point;
        
        if (TryFindClosestValidControlNavInScreenSpace(_camera, start, direction2D, Mathf.Infinity, 180, s_controlNavs, out target))
        {
            target.SetControllerFocusToSelf();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Screen-space mode compares directions on screen. Otherwise the stick vector is turned into a
    /// 3D direction by ToCustomSpace and compared in world space.
    /// </summary>
    private bool TryFindClosestValidControlNav(Camera _camera, Vector3 _worldSpacePosition, Vector2 _direction2D, 
        float _worldSpaceMaxRange, float _angleDegThreshold, ControllerNav[] _controllerNavs, out ControllerNav _result)
    {
        if (useScreenSpaceDirection)
            return TryFindClosestValidControlNavInScreenSpace(_camera, _worldSpacePosition, _direction2D, _worldSpaceMaxRange, _angleDegThreshold, _controllerNavs, out _result);
        
        // else, use a custom space
        var vec3 = ToCustomSpace(_direction2D);

        return TryFindClosestValidControlNavInWorldSpace(_camera, _worldSpacePosition, vec3, _worldSpaceMaxRange, _angleDegThreshold, _controllerNavs, out _result);
    }
    
    // verbose, but supports *any* projection type
    public static bool TryFindClosestValidControlNavInScreenSpace(Camera _camera, Vector3 _worldSpacePosition, Vector2 _screenSpaceDirection, float _worldSpaceMaxRange, float _angleDegThreshold, ControllerNav[] _controllerNavs, out ControllerNav _result)
    {
        // _result is cleared first, so it is null on every false return.
        _result = null;
        
        if(_worldSpaceMaxRange <= 0)
            return false;
        
        // Normalized so that the dot product below equals the cosine of the angle between the two
        // directions.
        _screenSpaceDirection = _screenSpaceDirection.normalized;
        
        float shortestDistance = float.MaxValue;
        ControllerNav result = null;
        float dist;
        // Ranking uses world-space distance even though direction is judged in screen space, so
        // the nearest nav in the world wins among those inside the cone.
        Vector2 startScreenPoint = _camera.WorldToScreenPoint(_worldSpacePosition);
        Vector3 otherScreenPoint;
        Vector2 newScreenDir;
        float angleDegThresholdHalf = (_angleDegThreshold / 2.0f);
        foreach (var cNav in _controllerNavs)
        {
            if (cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy) continue;
            if (cNav.mustBeEnabled && !cNav.enabled) continue;
            dist = _worldSpacePosition.DistanceTo(cNav.gameObject.transform.position);
            if (dist > _worldSpaceMaxRange) continue;
            // This cheap distance rejection runs before the on-screen, angle and raycast tests, so
            // farther candidates skip the costlier checks.
            if (dist >= shortestDistance) continue;
            if (cNav.mustBeOnScreen && !_camera.IsWorldPointOnScreen(cNav.transform.position)) continue;
            otherScreenPoint = _camera.WorldToScreenPoint(cNav.transform.position);
            if (angleDegThresholdHalf < 180.0f)
            {
                newScreenDir = (new Vector2(otherScreenPoint.x, otherScreenPoint.y) - startScreenPoint).normalized;
                // Example: direction (1,0) and candidate direction (0.707,0.707) give a dot of
                // 0.707, which is 45 degrees. With a 90-degree cone the half is 45, and 45 > 45 is
                // false, so the candidate stays.
                if (Mathf.Acos(Vector2.Dot(_screenSpaceDirection, newScreenDir)) * Mathf.Rad2Deg > angleDegThresholdHalf) continue;
            }
            // The raycast runs only for navs that require it, and only after every other filter
            // has passed.
            if (cNav.mustBeUnobscured && !cNav.IsUnobstructed(_camera)) continue;
            if (dist >= shortestDistance) continue;
            shortestDistance = dist;
            result = cNav;
        }

        if (result == null)
            return false;
        
        _result = result;
        return true;
    }

    // PREFERRED Method - requires orthographic projection, but is _far_ more performant than its screen-space equivalent.
    public static bool TryFindClosestValidControlNavInWorldSpace(Camera _camera, Vector3 _worldSpacePosition, Vector3 _worldSpaceDirection, float _worldSpaceMaxRange, float _angleDegThreshold, ControllerNav[] _controllerNavs, out ControllerNav _result)
    {
        // Same filtering and closest-distance ranking as the screen-space search, but the angle is
        // measured between 3D vectors in world space.
        _result = null;
        
        if(_worldSpaceMaxRange <= 0)
            return false;
        
        _worldSpaceDirection = _worldSpaceDirection.normalized;
        
        float shortestDistance = float.MaxValue;
        ControllerNav result = null;
        float dist;
        Vector3 newWorldDir;
        float angleDegThresholdHalf = (_angleDegThreshold / 2.0f);
        foreach (var cNav in _controllerNavs)
        {
            if (cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy) continue;
            if (cNav.mustBeEnabled && !cNav.enabled) continue;
            dist = _worldSpacePosition.DistanceTo(cNav.gameObject.transform.position);
            if (dist > _worldSpaceMaxRange) continue;
            if (dist >= shortestDistance) continue;
            if (cNav.mustBeOnScreen && !_camera.IsWorldPointOnScreen(cNav.transform.position)) continue;
            if (angleDegThresholdHalf < 180.0f)
            {
                newWorldDir = (cNav.transform.position - _worldSpacePosition).normalized;
                // Both vectors are unit length, so the dot product is the cosine of the 3D angle
                // between the search direction and the direction to the candidate.
                if (Mathf.Acos(Vector3.Dot(_worldSpaceDirection, newWorldDir)) * Mathf.Rad2Deg > angleDegThresholdHalf) continue;
            }
            if (cNav.mustBeUnobscured && !cNav.IsUnobstructed(_camera)) continue;
            if (dist >= shortestDistance) continue;
            shortestDistance = dist;
            result = cNav;
        }

        if (result == null)
            return false;
        
        _result = result;
        return true;
    }

    [Unused]
    private static void FallbackTargetScreenSpaceNeighbor(Camera _camera, Vector2 _screenSpacePosition)
    {
        ControllerNav[] s_controlNavs = GetAllControlNavs();
        ControllerNav result = null;
        if (TryFindClosestValidFallbackTargetControlNavInScreenSpace(_camera, _screenSpacePosition, s_controlNavs, ref result))
            result.SetControllerFocusToSelf();
    }

    /// <summary>
    /// Ranks by on-screen pixel distance from the given point, using the x and y of the projected
    /// position. The validity test skips the raycast; a raycast runs only for navs that require it
    /// and are still closer than the best found so far.
    /// </summary>
    private static bool TryFindClosestValidFallbackTargetControlNavInScreenSpace(Camera _camera, Vector2 _screenSpacePosition, 
        ControllerNav[] _controllerNavs, ref ControllerNav _result)
    {
        float shortestDistance = float.MaxValue;
        ControllerNav result = null;
        foreach (var cNav in _controllerNavs)
        {
            if (!cNav.IsControlNavAValidFallbackTarget(_camera,_checkRaycast:false)) continue;
            var otherScreenPoint = _camera.WorldToScreenPoint(cNav.transform.position);
            float dist = OpsVector2.DistanceTo(_screenSpacePosition, otherScreenPoint);
            
            if (dist >= shortestDistance)
                continue;
            
            if (cNav.mustBeUnobscured && !cNav.IsUnobstructed(_camera))
                continue;
            
            if (dist >= shortestDistance)
                continue;
            
            shortestDistance = dist;
            result = cNav;
        }

        if (result == null)
            return false;
        
        _result = result;
        return true;
    }
    
    /// <summary>
    /// Shared by all instances. It holds the last settled stick direction, which TryRetarget reuses
    /// as its search direction.
    /// </summary>
    [VInspector.ReadOnly, ShowInInspector] private static OpsVector2.Direction8 joystickDirection = OpsVector2.Direction8.None;

    [VInspector.ReadOnly, ShowInInspector] static float _joystickMagnitude = 0;
    OpsVector2.Direction8 ownJoystickDirection;

    /// <summary>
    /// Most recent focus is at index 0, and each nav appears at most once. Destroyed navs can
    /// remain until FallbackTarget_MostRecentControllerNav prunes them.
    /// </summary>
    [VInspector.ReadOnly, ShowInInspector] private static List<ControllerNav> s_focusHistory = new ();

    /// <summary>
    /// Builds a new array on every access.
    /// </summary>
    public static ControllerNav[] FocusHistory => s_focusHistory.ToArray();

    /// <summary>
    /// Among the given navs, picks the one focused most recently, meaning the lowest history index;
    /// navs never focused are ignored. Example: history [C, A, B] with candidates [A, B] gives A at
    /// index 1. With _validate it throws if the camera controller or camera is missing, and it
    /// skips navs that fail the full validity check, including the raycast.
    /// </summary>
    public static bool TryGetMostRecent(ControllerNav[] _cNavs, bool _validate, out ControllerNav _mostRecentCNav)
    {
        if (_validate)
        {
            if (IsCamConNull)
                throw new System.NullReferenceException("CameraControllerI is null!)");
            if(CursorCamera == null)
                throw new System.NullReferenceException("CursorCamera is null!");            
        }
        _mostRecentCNav = null;
        ControllerNav cNav;
        int lowestIndex = int.MaxValue;
        for (int i = 0; i < _cNavs.Length; i++)
        {
            cNav = _cNavs[i];
            int index = FocusHistory.IndexOf(cNav);
            if (index <= -1)
                continue;
            if (index >= lowestIndex)
                continue;

            if(_validate && !cNav.IsControlNavAValidFallbackTarget(CursorCamera, true))
                continue;

            _mostRecentCNav = cNav;
            lowestIndex = index;
        }
            
        if (_mostRecentCNav == null)
            return false;
        
        return true;
    }

    public static void FallbackTarget_MostRecentControllerNav(Camera _camera, Vector2 _screenSpacePosition)
    {
        // Iterates backwards so that RemoveAt does not shift entries that are still unchecked.
        // Destroyed Unity objects compare equal to null and are removed here.
        for (int i = s_focusHistory.Count-1; i > -1; i--)
        {
            if (s_focusHistory[i] == null)
                s_focusHistory.RemoveAt(i);
        }
        
        ControllerNav[] s_controlNavs = s_focusHistory.ToArray();
        ControllerNav result = null;
        // The most recently focused valid nav is tried first. Only if none qualifies is the nav
        // closest to the given screen point used.
        if (TryGetMostRecentValidFallbackTargetControlNav(_camera, s_controlNavs, ref result))
        {
            result.SetControllerFocusToSelf();
            DebugConsole.Log<ControllerNav>("FallbackTarget_MostRecentControllerNav(): FallbackTarget (Most Recent) = \"" + result.gameObject.name.Qt().Clrd("#FF5A5A") + "\"", result.gameObject);
        
            return;
        }

        result = null;
        s_controlNavs = GetAllControlNavs();
        if (TryFindClosestValidFallbackTargetControlNavInScreenSpace(_camera, _screenSpacePosition, s_controlNavs, ref result))
        {
            result.SetControllerFocusToSelf();
            DebugConsole.Log<ControllerNav>("FallbackTarget_MostRecentControllerNav(): FallbackTarget (Closest Valid) = " +result.gameObject.name.Qt().Clrd("#FF5A5A"), result.gameObject);
            
            return;
        }
        
        DebugConsole.Log<ControllerNav>("FallbackTarget_MostRecentControllerNav(): No FallbackTarget found.");   
    }

    /// <summary>
    /// Move-to-front: admitting C to [A, B, C] gives [C, A, B], so the list grows only when a nav
    /// not already present is admitted.
    /// </summary>
    private static void AdmitToFocusHistory(ControllerNav _controllerNav)
    {
        s_focusHistory.Remove(_controllerNav);
        s_focusHistory.Insert(0,_controllerNav);

    }

    /// <summary>
    /// The array is in history order, so the first nav that passes the full validity check, raycast
    /// included, is the most recent valid one.
    /// </summary>
    private static bool TryGetMostRecentValidFallbackTargetControlNav(Camera _camera, ControllerNav[] _controllerNavs, ref ControllerNav _result)
    {
        ControllerNav result = null;
        foreach (var cNav in _controllerNavs)
        {
            if (cNav == null) continue;
            if (!cNav.IsControlNavAValidFallbackTarget(_camera, _checkRaycast: true))
                continue;

            result = cNav;
            break;
        }

        if (result == null)
            return false;
        
        _result = result;
        return true;
    }

    /// <summary>
    /// Scratch values shared by every instance and overwritten by each IsUnobstructed call.
    /// </summary>
    private static Ray rayInfo;
    private static RaycastHit hitInfo;
    
    [SerializeField, Tooltip("If true, raycasts will be used to locate this instance.")] private bool mustBeUnobscured;

    /// <summary>
    /// Casts from the camera through this object's screen position, either without limit or up to
    /// the camera-to-object distance. It reports obstruction only when the first non-trigger hit
    /// belongs to a different GameObject, which includes a collider on a child object. A hit on
    /// this object's own collider, or no hit at all, counts as clear.
    /// </summary>
    private bool IsUnobstructed(Camera _camera)
    {
        rayInfo = _camera.ScreenPointToRay(_camera.WorldToScreenPoint(gameObject.transform.position));
        float distance = Mathf.Infinity;
        if (!useInfiniteRayCastDistance)
            distance = _camera.transform.position.DistanceTo(this.transform.position);
        if(Physics.Raycast(rayInfo, out hitInfo, distance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore) && hitInfo.collider != null && hitInfo.collider.gameObject != gameObject)
            return false;
        return true;
    }

    /// <summary>
    /// Applies the same per-nav flags as the searches, plus the fallback opt-in. _checkRaycast lets
    /// callers skip the costly obstruction test.
    /// </summary>
    public bool IsControlNavAValidFallbackTarget(Camera _camera, bool _checkRaycast = true)
    {
        if (!AllowFallbackTargeting)
            return false;
        if(mustBeActiveInHierarchy && !gameObject.activeInHierarchy)
            return false;
        if(mustBeEnabled && !enabled)
            return false;
        if (mustBeOnScreen && !_camera.IsWorldPointOnScreen(transform.position))
            return false;
        if (_checkRaycast && mustBeUnobscured && !IsUnobstructed(_camera))
            return false;
        return true;
    }
    
    
    public UnityEvent OnNavUp;
    public UnityEvent OnNavDown;
    public UnityEvent OnNavLeft;
    public UnityEvent OnNavRight;
    
    /// <summary>
    /// The dominant axis wins, and ties go to the vertical axis: (0.6, 0.6) has magnitude 0.85,
    /// passes a 0.5 threshold, and returns Up.
    /// </summary>
    public static MoveDirection GetJoystickMoveDirection(Vector2 _input, float _threshold = 0.5f)
    {
        if (_input.magnitude < _threshold)
            return MoveDirection.None;
        
        if (Mathf.Abs(_input.x) > Mathf.Abs(_input.y))
            return _input.x > 0 ? MoveDirection.Right : MoveDirection.Left;
        
        return _input.y > 0 ? MoveDirection.Up : MoveDirection.Down;
    }

    /// <summary>
    /// Works on the EventSystem's selected UI object, separately from ControllerNav focus. It does
    /// nothing when no EventSystem or no selection exists.
    /// </summary>
    public static void ExecuteNavigation(Vector2 direction)
    {
        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
            return;

        MoveDirection navDirection = GetJoystickMoveDirection(direction);

        AxisEventData axisEventData = new AxisEventData(EventSystem.current)
        {
            moveVector = direction,
            moveDir = navDirection
        };

        EventSystem.current.SetSelectedGameObject(EventSystem.current.currentSelectedGameObject);
        
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
    }

    /// <summary>
    /// Input is handled before the cursor move. If focus passes to a neighbor, BringCursorToSelf
    /// returns here because this nav is no longer focused, and the new nav moves the cursor in its
    /// own Update.
    /// </summary>
    private void Update()
    {
        HandleJoyStickInputDirection(GetInputJoystickValue);
        BringCursorToSelf();
    }

    private void FixedUpdate()
    {
        
    }

    /// <summary>
    /// Only the focused nav starts a retarget, and the loop runs without being awaited.
    /// </summary>
    private void OnDisable()
    {
        if(IsCurrentlyFocused)
            TryRetarget().Forget();
    }
    
    /// <summary>
    /// Makes up to 25 attempts, one per FixedUpdate wait. It stops early once this nav is usable
    /// again, once focus has moved elsewhere, or when the awaited yield returns true. Each attempt
    /// searches from this nav using the last shared stick direction, and a None direction finds
    /// nothing.
    /// </summary>
    private async UniTaskVoid TryRetarget()
    {
        for (int i = 0; i < 25; i++)
        {
            // The nav counts as usable again when the script is enabled and the object is active
            // in the hierarchy, or when being active is not required.
            if ((gameObject.activeInHierarchy || !mustBeActiveInHierarchy) && enabled)
                return;
            
            if (!IsCurrentlyFocused)
                return;
            
            BringCursorToSelf();
            AutoTargetNearbyControllerNav(joystickDirection, autoLocateNeighborsRange, angleDegThreshold);
            if (await UniTaskOps.Yield_WhileAlive(UniTaskOps.GodToken, this, PlayerLoopTiming.FixedUpdate, false))
                return;
        }
    }
}
