/*
 * Moves a single shared gamepad focus between world-space objects. While an instance holds focus,
 * it reads the joystick each frame and fires a direction event once per push. It then hands focus
 * to a wired neighbour or, failing that, to the nearest registered instance inside a search cone
 * in screen or world space. The static INIT supplies the cursor camera and callbacks for the
 * joystick value, input permission, camera-controller presence and cursor placement, and it has to
 * run before any instance updates. Setting focus goes through SetControllerFocus, which records
 * the target at the front of a shared most-recent-first history that the fallback routines
 * consult. The focused instance also pulls the cursor onto itself each frame, drops focus when it
 * is off screen or hidden behind colliders, and when disabled tries for a limited number of steps
 * to pass focus on.
 */
using BraleDor;
using Cysharp.Threading.Tasks;
using MyBox;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using VInspector;
using XtraOps;
using static BraleDor.DebugConsole;
using static XtraOps.CameraOps;
using static XtraOps.DataOps;
using static XtraOps.OpsVector2;
using static XtraOps.OpsVector3;
using static XtraOps.StrOps;
using static XtraOps.UniTaskOps;

/// <summary>
/// Instances form a shared pool of focus targets. State that must be the same for every instance
/// (focus, history, joystick tracking, callbacks) lives in static fields, while instance fields set
/// how this instance accepts focus and searches for the next one.
/// </summary>
public class GamepadNav : MonoBehaviour, IForceInitialize
{
    [SerializeField]
    private bool forceInitialize = true;
    bool IForceInitialize.ForceInitialize => forceInitialize;
    bool IForceInitialize.Initialized { get; set; }
    /// <summary>
    /// Adds this instance to the same pool that Awake adds to; the pool is a HashSet, so running
    /// both leaves a single entry.
    /// </summary>
    void IForceInitialize.Init()
    {
        s_allControlNavs_c.Add(this);
    }

    /// <summary>
    /// The static camera and callbacks below are stored by INIT and shared by every instance; the
    /// getters invoke them as stored.
    /// </summary>
    private static Camera s_cursorCamera;
    public static Camera CursorCamera => s_cursorCamera;
    private static Func<Vector2> s_inputJoystickValue_Callback;
    public static Vector2 GetInputJoystickValue => s_inputJoystickValue_Callback.Invoke();
    private static Func<bool> s_inputAllowed_Callback;
    public static bool IsInputAllowed => s_inputAllowed_Callback.Invoke();
    /// <summary>
    /// Until INIT replaces it, this reports the camera controller as missing, which makes
    /// SetControllerFocus, HandleJoyStickInputDirection and BringCursorToSelf return early.
    /// </summary>
    private static Func<bool> s_camConNullCheck_Callback = () => true;
    public static bool IsCamConNull => s_camConNullCheck_Callback.Invoke();
    private static Action<Vector3> s_SetCursorToWorldPoint_Callback;
    public static Action<Vector3> SetCursorToWorldPoint_Callback => s_SetCursorToWorldPoint_Callback; 
    /// <param name="_cursorCam">Pass the camera that renders the cursor.</param>
    public static void INIT ( 
        Camera _cursorCam ,
        Func<Vector2> _inputJoystickValue_Callback ,
        Func<bool> _inputAllowed_Callback ,
        Func<bool> _camConNullCheck_Callback ,
        Action<Vector3> _SetCursorToWorldPoint_Callback )
    {
        // Each call overwrites every stored value, so a later INIT fully replaces the earlier set;
        // arguments are stored as given.
        s_cursorCamera = _cursorCam;
        s_inputJoystickValue_Callback = _inputJoystickValue_Callback;
        s_inputAllowed_Callback = _inputAllowed_Callback;
        s_camConNullCheck_Callback = _camConNullCheck_Callback;
        s_SetCursorToWorldPoint_Callback = _SetCursorToWorldPoint_Callback;
    }

    /// <summary>
    /// A stick magnitude below this resets the press counter and fires nothing; the same value is
    /// passed to VectorToDirection.
    /// </summary>
    [SerializeField] private float eventTriggerThresholdValue = 0.5f;
    /// <summary>
    /// Static so one stick push counts once across all instances. After focus moves to a neighbour,
    /// the neighbour sees pressTime already at 1 and does not move again until the stick is
    /// released or turned.
    /// </summary>
    [ShowInInspector, VInspector.ReadOnly] private static int pressTime = 0;
    [ShowInInspector, VInspector.ReadOnly]
    public static GamepadNav currentFocus;
    [VInspector.ReadOnly, ShowInInspector] private static float joystickMagnitude;
    /// <summary>
    /// Last direction recorded by whichever instance was focused. It keeps its value after the
    /// stick is released, and TryRetarget reuses it as its search direction.
    /// </summary>
    [ShowInInspector, VInspector.ReadOnly] private static OpsVector2.Direction8 joystickDirection = Direction8.Center;
    private OpsVector2.Direction8 ownJoystickDirection;

    /// <summary>
    /// Same order as the neighbors array: up, down, left, right.
    /// </summary>
    public static readonly Vector2[] VectorDirections = new Vector2[]
    {
        Vector2.up,
        Vector2.down,
        Vector2.left,
        Vector2.right,
    };

    /// <summary>
    /// Leaves focus unchanged when the camera controller is reported missing. With _mustBeOnScreen,
    /// it also leaves focus unchanged when the target does not project onto the screen, logging the
    /// screen point, screen size, resolution and camera pixel size against the calling object. On
    /// success the target becomes currentFocus and moves to the front of the history.
    /// </summary>
    public void SetControllerFocus ( GamepadNav _currentFocus , bool _mustBeOnScreen = true )
    {
        if ( IsCamConNull )
            return;

        Vector2 screenPoint = Vector2.zero;
        if ( _mustBeOnScreen )
            if ( !TryGetWorldToScreenPoint( CursorCamera , _currentFocus.gameObject.transform.position , out screenPoint ) )
            {
                Vector2 screenDimensions = new(Screen.width , Screen.height);
                Debug.Log(
                    $"WARNING: Next point of controller focus is NOT on screen." +
                    $"\n    screenPoint: {screenPoint}; screenDimensions: {screenDimensions}; screenRes: {Screen.currentResolution}" +
                    $"\n    cam.pixels: ({CursorCamera.pixelWidth},{CursorCamera.pixelHeight})" ,
                    gameObject);
                return;
            }

        currentFocus = _currentFocus;
        AdmitToFocusHistory( _currentFocus );
    }
    public void SetControllerFocusToSelf ()
    {
        // Uses this instance's own mustBeOnScreen flag; every search result and neighbour move in
        // this class takes this path.
        SetControllerFocus(this, mustBeOnScreen);
    }

    public bool IsCurrentlyFocused => currentFocus == this;

    [SerializeField, Tooltip("If true, raycasts will be used to locate this instance.")]
    private bool mustBeUnobscured;

    /// <summary>
    /// Raised by HandleJoyStickInputDirection on a fresh press in that direction, before any
    /// neighbour or automatic move. Diagonal presses raise none of these events.
    /// </summary>
    public UnityEvent OnNavUp;
    public UnityEvent OnNavDown;
    public UnityEvent OnNavLeft;
    public UnityEvent OnNavRight;

    [SerializeField, Tooltip("This ControllerNav must be on screen in order to be selected.")]
    private bool mustBeOnScreen = true;
    [SerializeField, Tooltip("Disable if an infinite raycast check to this ControllerNav would hit a separate collider behind it because the ControllerNav itself lacks collision.")]
    [MyBox.ReadOnly("mustBeUnobscured" , true)] private bool useInfiniteRayCastDistance = true;
    [SerializeField, Tooltip("This ControllerNav must be active in hierarchy in order to be selected.")]
    private bool mustBeActiveInHierarchy = true;
    [SerializeField, Tooltip("This ControllerNav script must be enabled in order to be selected.")]
    private bool mustBeEnabled = true;
    [SerializeField, Tooltip("Allow cursor to target this object when a fallback target is needed.")]
    private bool allowFallbackTargeting = true;
    public bool AllowFallbackTargeting { get { return allowFallbackTargeting; } set { allowFallbackTargeting = value; } }

    /// <summary>
    /// Indexed 0 up, 1 down, 2 left, 3 right, matching the properties below. A null entry makes
    /// that direction fall through to the automatic search.
    /// </summary>
    [SerializeField, Tooltip("[0] Up\n[1] Down\n[2] Left\n[3] Right")]
    private GamepadNav[] neighbors = new GamepadNav[4];
    /// <summary>
    /// <para/>[<see cref = "Direction8"/>]
    /// <para/>[0][<see cref = "Direction.Up"/>]
    /// </summary>
    public GamepadNav UpNeighbor { get { return neighbors[0]; } set { neighbors[0] = value; } }
    /// <summary>
    /// <para/>[<see cref = "Direction8"/>]
    /// <para/>[1][<see cref = "Direction.Down"/>]
    /// </summary>
    public GamepadNav DownNeighbor { get { return neighbors[1]; } set { neighbors[1] = value; } }
    /// <summary>
    /// <para/>[<see cref = "Direction8"/>]
    /// <para/>[2][<see cref = "Direction.Left"/>]
    /// </summary>
    public GamepadNav LeftNeighbor { get { return neighbors[2]; } set { neighbors[2] = value; } }
    /// <summary>
    /// <para/>[<see cref = "Direction8"/>]
    /// <para/>[3][<see cref = "Direction.Right"/>]
    /// </summary>
    public GamepadNav RightNeighbor { get { return neighbors[3]; } set { neighbors[3] = value; } }

    /// <summary>
    /// Radius of the automatic neighbour search. Zero or negative turns that search off, and the
    /// default -1 does so. Both search forms reached from TryFindClosestValidControlNav measure it
    /// as world distance.
    /// </summary>
    [SerializeField, Tooltip("-1 = disabled")]
    private float autoLocateNeighborsRange = -1;
    /// <summary>
    /// Full cone width in degrees; candidates are kept within half of it on either side of the
    /// direction, so 90 admits up to 45° off-axis. A half-width of 180 or more skips the angle
    /// test.
    /// </summary>
    [SerializeField]
    private float angleDegThreshold = 90f;

    [SerializeField, Tooltip("When auto-targeting, this ControllerNav will perform a primary search at a smaller angle before searching at full-angle in order to prioritize objects that deviate less from the search direction over objects that are closer.")]
    private bool accuracyOverProximity;
    [ConditionalField("accuracyOverProximity")]
    [SerializeField]
    private float accurateSearchAngle = 45f;
    [SerializeField, Tooltip("When auto-targeting, if nothing is found within the original search angle, this ControllerNav will perform another search at a broader angle.")]
    private bool peripheralBroadSearch;
    /// <summary>
    /// Third and widest cone: 179 admits anything less than 89.5° off the search direction.
    /// </summary>
    [SerializeField, ConditionalField("peripheralBroadSearch")]
    private float boardSearchAngle = 179f;

    /// <summary>
    /// When off, the 2D direction is turned into a world direction through ToCustomSpace and the
    /// world-space search is used.
    /// </summary>
    [SerializeField, Tooltip("When auto-targeting, this ControllerNav will interpret directions in screen-space.")]
    private bool useScreenSpaceDirection = true;
    [SerializeField, ConditionalField("useScreenSpaceDirection" , true),
        Tooltip("Toggle the \"Draw Custom Plane\" flag to preview this.")]
    private DebugOps.DebugBox customSpace = new()
    {
        bounds = new( Vector3.zero , new( .1f , .1f , 0f ) ),
    };
    [SerializeField, ConditionalField("useScreenSpaceDirection" , true)]
    private bool useLocalRotation;
    [SerializeField]
    private bool eightDirectional;
    /// <summary>
    /// Lifts the 2D direction to (x, y, 0) and rotates it by customSpace's rotation, bringing in
    /// this object's rotation when useLocalRotation is set. Example: with identity rotations,
    /// Vector2.up becomes world up (0, 1, 0).
    /// </summary>
    Vector3 ToCustomSpace ( Vector2 vector2 )
    {
        DebugOps.DebugBox debugBox = customSpace;
        if ( useLocalRotation )
        {
            debugBox.rotation = transform.rotation;
            debugBox.rotation *= customSpace.rotation;
        }

        return debugBox.rotation * ( Vector3 ) vector2;
    }

    /// <summary>
    /// Same three-stage search as the private TryFindClosestValidControlNav, but with the caller's
    /// range and middle cone width instead of autoLocateNeighborsRange and angleDegThreshold. It
    /// returns false for a non-positive range or a centred stick; otherwise the first stage that
    /// finds a candidate moves focus to it.
    /// </summary>
    [UnusedAttribute]
    public bool AutoTargetNearbyControllerNav ( OpsVector2.Direction8 _joystickDirection , float _worldSpaceMaxRange , float _angleDegThreshold )
    {
        if ( _worldSpaceMaxRange <= 0 )
            return false;

        GamepadNav[] validControlNavs = GetAllControlNavs();
        if ( _joystickDirection == Direction8.Center )
            return false;

        Vector2 direction2D = DirectionToVector(_joystickDirection);

        // The narrow cone runs first, so a slightly farther but better aligned target wins over a
        // nearer one off to the side.
        if ( accuracyOverProximity && TryFindClosestValidControlNav( CursorCamera , transform.position , direction2D , _worldSpaceMaxRange , accurateSearchAngle , validControlNavs , out GamepadNav near ) )
        {
            near.SetControllerFocusToSelf();
            return true;
        }
        if ( TryFindClosestValidControlNav( CursorCamera , transform.position , direction2D , _worldSpaceMaxRange , _angleDegThreshold , validControlNavs , out GamepadNav tile ) )
        {
            tile.SetControllerFocusToSelf();
            return true;
        }
        if ( peripheralBroadSearch && TryFindClosestValidControlNav( CursorCamera , transform.position , direction2D , _worldSpaceMaxRange , boardSearchAngle , validControlNavs , out GamepadNav res ) )
        {
            res.SetControllerFocusToSelf();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Entry used by the joystick handler and TryRetarget. It returns false for a centred direction
    /// or when autoLocateNeighborsRange disables the search; otherwise it focuses the first result
    /// of the staged search from this object's position.
    /// </summary>
    public bool AutoTargetNearbyControllerNav ( Camera _camera , OpsVector2.Direction8 _joystickDirection )
    {
        if ( _joystickDirection == Direction8.Center )
            return false;

        if ( autoLocateNeighborsRange <= 0 )
            return false;

        Vector2 direction2D = DirectionToVector(_joystickDirection);

        GamepadNav[] validControlNavs = GetAllControlNavs();
        if ( TryFindClosestValidControlNav( _camera , direction2D , validControlNavs , out GamepadNav res ) )
        {
            res.SetControllerFocusToSelf();
            return true;
        }

        return false;
    }
    /// <summary>
    /// Tries up to three cones and stops at the first hit: accurateSearchAngle when
    /// accuracyOverProximity is set, then angleDegThreshold, then boardSearchAngle when
    /// peripheralBroadSearch is set. With default widths and both flags on, the half-angles are
    /// 22.5°, 45° and 89.5°. Each stage scans the whole pool again.
    /// </summary>
    bool TryFindClosestValidControlNav ( Camera _camera , Vector2 _direction2D , GamepadNav[] _cnavs , out GamepadNav _result )
    {
        if ( accuracyOverProximity && TryFindClosestValidControlNav( _camera , transform.position , _direction2D , autoLocateNeighborsRange , accurateSearchAngle , _cnavs , out _result ) )
            return true;

        if ( TryFindClosestValidControlNav( _camera , transform.position , _direction2D , autoLocateNeighborsRange , angleDegThreshold , _cnavs , out _result ) )
            return true;

        if ( peripheralBroadSearch && TryFindClosestValidControlNav( _camera , transform.position , _direction2D , autoLocateNeighborsRange , boardSearchAngle , _cnavs , out _result ) )
            return true;

        return false;
    }
    /// <summary>
    /// Picks the search space: a screen-space direction with world distance, or a world direction
    /// made by ToCustomSpace. Passing the Vector3 position selects the Vector3 overload of the
    /// screen-space search.
    /// </summary>
    bool TryFindClosestValidControlNav ( Camera _camera , Vector3 _worldSpacePosition , Vector2 _direction2D , float _worldSpaceMaxRange , float _angleDegThreshold , GamepadNav[] _controllerNavs , out GamepadNav _result )
    {
        if ( useScreenSpaceDirection )
        {
            return TryFindClosestValidControlNavInScreenSpace( _camera , _worldSpacePosition , _direction2D , _worldSpaceMaxRange , _angleDegThreshold , _controllerNavs , out _result );
        }
        else
        {
            Vector3 direction2D = ToCustomSpace( _direction2D );
            return TryFindClosestValidControlNavInWorldSpace( _camera , _worldSpacePosition , direction2D , _worldSpaceMaxRange , _angleDegThreshold , _controllerNavs , out _result );
        }
    }
    /// <summary>
    /// Pure screen-pixel search, for an origin that is already a screen point. Distance and angle
    /// are both measured between screen positions. A range of exactly zero is allowed and a
    /// negative one returns false; TargetClosestValidControlNavInScreenSpace passes infinity to
    /// drop the limit.
    /// </summary>
    public static bool TryFindClosestValidControlNavInScreenSpace ( Camera _camera , Vector2 _screenSpacePosition , Vector2 _screenSpaceDirection , float _screenSpaceMaxRange , float _angleDegThreshold , GamepadNav[] _controllerNavs , out GamepadNav _result )
    {
        _result = null;
        if ( _screenSpaceMaxRange < 0 )
            return false;

        Vector2 normalizedDirection = _screenSpaceDirection.normalized;
        float closestDistance = float.MaxValue;
        GamepadNav closestControllerNav = null;
        foreach ( GamepadNav cNav in _controllerNavs )
        {
            // Each candidate's own flags decide which of these filters apply to it.
            if ( cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy )
                continue;
            if ( cNav.mustBeEnabled && !cNav.enabled )
                continue;
            if ( cNav.mustBeOnScreen && !CameraOps.IsWorldPointOnScreen( _camera , cNav.transform.position ) )
                continue;

            // The projected depth (z) is dropped when the point is used as a 2D position for the
            // distance.
            Vector3 cnavScreenSpace = _camera.WorldToScreenPoint( cNav.transform.position );
            float distance = OpsVector2.DistanceTo( _screenSpacePosition , cnavScreenSpace );
            // A candidate that is not strictly nearer than the best so far is skipped, so on equal
            // distances the earlier array entry keeps the slot. The pool comes from a HashSet,
            // whose order is not defined.
            if ( distance > _screenSpaceMaxRange || distance >= closestDistance )
                continue;

            // Half the cone width. Example: 90 gives 45, so with direction up a candidate at
            // screen offset (9, 10) is about 42.0° off and is kept, while (11, 10) is about 47.7°
            // off and is dropped.
            float angleThreshold = _angleDegThreshold / 2f;
            if ( angleThreshold < 180 )
            {
                Vector2 cNavDir = ( new Vector2( cnavScreenSpace.x , cnavScreenSpace.y ) - _screenSpacePosition ).normalized;
                float a = Mathf.Acos( Vector2.Dot( normalizedDirection , cNavDir ) );
                float angle = a * Mathf.Rad2Deg;
                if ( angle > angleThreshold )
                    continue;
            }

            // The raycast runs last, only for candidates that already passed the distance and
            // angle tests.
            if ( cNav.mustBeUnobscured && !cNav.IsUnobstructed( _camera ) )
                continue;

            if ( distance < closestDistance )
            {
                closestDistance = distance;
                closestControllerNav = cNav;
            }
        }

        if ( closestControllerNav == null )
            return false;

        _result = closestControllerNav;
        return true;
    }
    /// <summary>
    /// Mixed-space search: distance is the world distance between positions, limited by
    /// _worldSpaceMaxRange (non-positive returns false). The direction test compares each
    /// candidate's screen projection with the projection of the origin. Here the on-screen check
    /// comes after the distance check.
    /// </summary>
    public static bool TryFindClosestValidControlNavInScreenSpace ( Camera _camera , Vector3 _worldSpacePosition , Vector2 _screenSpaceDirection , float _worldSpaceMaxRange , float _angleDegThreshold , GamepadNav[] _controllerNavs , out GamepadNav _result)
    {
        _result = null;

        if ( _worldSpaceMaxRange <= 0 )
            return false;

        Vector2 normalizedDirection = _screenSpaceDirection.normalized;
        float closestDistance = float.MaxValue;
        GamepadNav closestControllerNav = null;
        foreach ( GamepadNav cNav in _controllerNavs )
        {
            if ( cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy )
                continue;
            if ( cNav.mustBeEnabled && !cNav.enabled )
                continue;

            float distance = OpsVector3.DistanceTo( _worldSpacePosition , cNav.gameObject.transform.position );
            if ( distance > _worldSpaceMaxRange || distance >= closestDistance )
                continue;

            if ( cNav.mustBeOnScreen && !CameraOps.IsWorldPointOnScreen( _camera , cNav.transform.position ) )
                continue;

            Vector3 screenSpacePosition = _camera.WorldToScreenPoint( cNav.transform.position );

            float angleThreshold = _angleDegThreshold / 2f;
            if ( angleThreshold < 180 )
            {
                // Direction from the projected origin to the projected candidate, with depth
                // ignored.
                Vector2 cNavDir = ( new Vector2( screenSpacePosition.x , screenSpacePosition.y ) - ( Vector2 )_camera.WorldToScreenPoint( _worldSpacePosition ) ).normalized;
                float a = Mathf.Acos( Vector2.Dot( normalizedDirection , cNavDir ) );
                float angle = a * Mathf.Rad2Deg;
                if ( angle > angleThreshold )
                    continue;
            }

            if ( cNav.mustBeUnobscured && !cNav.IsUnobstructed( _camera ) )
                continue;

            if ( distance < closestDistance )
            {
                closestDistance = distance;
                closestControllerNav = cNav;
            }
        }

        if ( closestControllerNav == null )
            return false;

        _result = closestControllerNav;
        return true;
    }
    /// <summary>
    /// Distance and direction are both measured in 3D from the origin, so the cone is a 3D cone
    /// around _worldSpaceDirection.
    /// </summary>
    public static bool TryFindClosestValidControlNavInWorldSpace( Camera _camera , Vector3 _worldSpacePosition , Vector3 _worldSpaceDirection , float _worldSpaceMaxRange , float _angleDegThreshold , GamepadNav[] _controllerNavs , out GamepadNav _result )
    {
        _result = null;
        if ( _worldSpaceMaxRange <= 0 )
            return false;

        Vector3 normalizedDirection = _worldSpaceDirection.normalized;
        float closestDistance = float.MaxValue;
        GamepadNav closestControllerNav = null;
        foreach ( GamepadNav cNav in _controllerNavs )
        {
            if ( cNav.mustBeActiveInHierarchy && !cNav.gameObject.activeInHierarchy )
                continue;
            if ( cNav.mustBeEnabled && !cNav.enabled )
                continue;

            float distance = OpsVector3.DistanceTo( _worldSpacePosition , cNav.gameObject.transform.position );
            if ( distance > _worldSpaceMaxRange || distance >= closestDistance )
                continue;

            // The on-screen requirement only applies while playing, so edit-mode callers are not
            // limited by what the camera frames.
            if ( Application.isPlaying && cNav.mustBeOnScreen && !CameraOps.IsWorldPointOnScreen( _camera , cNav.transform.position ) )
                    continue;

            float angleThreshold = _angleDegThreshold / 2f;
            if ( angleThreshold < 180 )
            {
                Vector3 cNavDir = ( cNav.transform.position - _worldSpacePosition ).normalized;
                float a = Mathf.Acos( Vector3.Dot( normalizedDirection , cNavDir ) );
                float angle = a * Mathf.Rad2Deg;
                if ( angle > angleThreshold )
                    continue;
            }

            if ( cNav.mustBeUnobscured && !cNav.IsUnobstructed( _camera ) )
                continue;

            if ( distance < closestDistance )
            {
                closestDistance = distance;
                closestControllerNav = cNav;
            }
        }

        if ( closestControllerNav == null )
            return false;

        _result = closestControllerNav;
        return true;
    }
    /// <summary>
    /// Focuses the nearest candidate inside the cone around the screen point, with no distance
    /// limit. It does nothing for a centred direction or when nothing qualifies.
    /// </summary>
    public static void TargetClosestValidControlNavInScreenSpace ( Camera _camera , Vector2 _screenSpacePosition , OpsVector2.Direction8 _joystickDirection , float _angleDegThreshold )
    {
        GamepadNav[] validControlNavs = GetAllControlNavs();
        if ( _joystickDirection == Direction8.Center )
            return;

        Vector2 direction2D = DirectionToVector(_joystickDirection);

        if ( TryFindClosestValidControlNavInScreenSpace( _camera , _screenSpacePosition , direction2D , float.PositiveInfinity , _angleDegThreshold , validControlNavs , out GamepadNav result ) )
        {
            result.SetControllerFocusToSelf();
        }
    }

    [CachedResult]
    private static HashSet<GamepadNav> s_allControlNavs_c = new();
    /// <summary>
    /// Returns a new array on each call. It drops a literal null key and filters destroyed objects
    /// through Unity's overloaded null comparison.
    /// </summary>
    private static GamepadNav[] GetAllControlNavs ()
    {
        s_allControlNavs_c.Remove( null );
        return
            s_allControlNavs_c
                .Where( ( x ) => x != null && x.gameObject != null )
                .ToArray();
    }

    /// <summary>
    /// Focuses the registered instance nearest to the screen point that passes the fallback checks,
    /// with no range or angle limit.
    /// </summary>
    [UnusedAttribute]
    private static void FallbackTargetScreenSpaceNeighbor ( Camera _camera , Vector2 _screenSpacePosition )
    {
        GamepadNav[] validControlNavs = GetAllControlNavs();
        GamepadNav result = null;
        if ( TryFindClosestValidFallbackTargetControlNavInScreenSpace( _camera , _screenSpacePosition , validControlNavs , ref result ) )
        {
            result.SetControllerFocusToSelf();
        }
    }
    /// <summary>
    /// Finds the nearest fallback-eligible instance in screen pixels. Eligibility is checked
    /// without the raycast, and the raycast then runs only for candidates nearer than the current
    /// best. _result is left untouched when nothing qualifies.
    /// </summary>
    private static bool TryFindClosestValidFallbackTargetControlNavInScreenSpace ( Camera _camera , Vector2 _screenSpacePosition , GamepadNav[] _controllerNavs , ref GamepadNav _result )
    {
        float closestDistance = float.MaxValue;
        GamepadNav closestControllerNav = null;
        foreach ( GamepadNav cNav in _controllerNavs )
        {
            if ( !cNav.IsControlNavAValidFallbackTarget( _camera , false ) )
                continue;

            Vector3 cnavScreenSpace = _camera.WorldToScreenPoint( cNav.transform.position );
            float distance = OpsVector2.DistanceTo( _screenSpacePosition , cnavScreenSpace );
            if ( distance >= closestDistance )
                continue;

            if ( cNav.mustBeUnobscured && !cNav.IsUnobstructed( _camera ) )
                continue;

            if ( distance < closestDistance )
            {
                closestDistance = distance;
                closestControllerNav = cNav;
            }
        }

        if ( closestControllerNav == null )
            return false;

        _result = closestControllerNav;
        return true;
    }

    /// <summary>
    /// Most recent first: index 0 is the latest focus, and each instance appears at most once.
    /// </summary>
    [ShowInInspector, VInspector.ReadOnly]
    private static List<GamepadNav> s_focusHistory = new();
    /// <summary>
    /// Returns a copy; changing the array does not change the history.
    /// </summary>
    public static GamepadNav[] FocusHistory => s_focusHistory.ToArray();
    
    /// <summary>
    /// Returns whichever of _cNavs has the lowest history index; instances never focused are
    /// ignored. Example: history [A, B, C] and _cNavs [C, A] give C at 2, then A at 0, so A. With
    /// _validate it throws when the camera controller or cursor camera is missing, and it skips
    /// candidates that fail the fallback checks, raycast included.
    /// </summary>
    public static bool TryGetMostRecent ( GamepadNav[] _cNavs , bool _validate , out GamepadNav _mostRecentCNav )
    {
        if ( _validate )
        {
            if ( IsCamConNull )
            {
                throw new NullReferenceException( "CameraControllerI is null!)" );
            }
            if ( CursorCamera == null )
            {
                throw new NullReferenceException( "CursorCamera is null!" );
            }
        }

        _mostRecentCNav = null;
        GamepadNav currentNav;
        int minHistoryIndex = int.MaxValue;
        int currentHistoryIndex = int.MaxValue;
        for ( int i = 0 ; i < _cNavs.Length ; i++ )
        {
            currentNav = _cNavs[i];
            currentHistoryIndex = FocusHistory.IndexOf( currentNav );
            if ( currentHistoryIndex > -1 && currentHistoryIndex < minHistoryIndex )
            {
                if ( !_validate || currentNav.IsControlNavAValidFallbackTarget( CursorCamera , true ) )
                {
                    _mostRecentCNav = currentNav;
                    minHistoryIndex = currentHistoryIndex;
                }
            }
        }

        if ( _mostRecentCNav == null )
            return false;

        return true;
    }
    /// <summary>
    /// Fallback order: first the most recent history entry that passes the fallback checks, then
    /// the registered instance nearest _screenSpacePosition, otherwise only a log line. _camera
    /// drives the checks, while the move itself goes through SetControllerFocus and CursorCamera.
    /// </summary>
    public static void FallbackTarget_MostRecentControllerNav ( Camera _camera , Vector2 _screenSpacePosition )
    {
        // Iterates backwards so RemoveAt does not shift entries still to be visited; destroyed
        // instances also compare equal to null here.
        for ( int i = s_focusHistory.Count - 1 ; i > -1 ; i-- )
        {
            if ( s_focusHistory[i] == null )
            {
                s_focusHistory.RemoveAt( i );
            }
        }
        GamepadNav[] validControlNavs = s_focusHistory.ToArray();
        GamepadNav result = null;
        if ( TryGetMostRecentValidFallbackTargetControlNav( _camera , validControlNavs , ref result ) )
        {
            result.SetControllerFocusToSelf();
            Log<GamepadNav>($"{nameof( FallbackTarget_MostRecentControllerNav )}(): FallbackTarget (Most Recent) = " +
                $"\"{Clrd(Qt( result.gameObject.name), "#FF5A5A")}\"" , result.gameObject);
            return;
        }

        // Second stage: the whole pool, ranked only by screen distance.
        validControlNavs = GetAllControlNavs();
        result = null;
        if ( TryFindClosestValidFallbackTargetControlNavInScreenSpace( _camera , _screenSpacePosition , validControlNavs , ref result ) )
        {
            result.SetControllerFocusToSelf();
            Log<GamepadNav>($"{nameof( FallbackTarget_MostRecentControllerNav )}(): FallbackTarget (Closest Valid) = " +
                $"{Clrd(Qt( result.gameObject.name), "#FF5A5A")}" , result.gameObject);
            return;
        }

        Log<GamepadNav>($"{nameof( FallbackTarget_MostRecentControllerNav )}(): No FallbackTarget found.");
    }

    /// <summary>
    /// Removing before inserting keeps one entry per instance, so the list only grows with distinct
    /// instances.
    /// </summary>
    private static void AdmitToFocusHistory ( GamepadNav _controllerNav )
    {
        s_focusHistory.Remove( _controllerNav );
        s_focusHistory.Insert( 0 , _controllerNav );
    }
    /// <summary>
    /// Walks the array in order and returns the first non-null entry that passes the full fallback
    /// checks; given the history array, that is the most recent valid focus.
    /// </summary>
    private static bool TryGetMostRecentValidFallbackTargetControlNav ( Camera _camera , GamepadNav [] _controllerNavs , ref GamepadNav _result )
    {
        GamepadNav mostRecentCNav = null;
        foreach ( GamepadNav c in _controllerNavs )
        {
            if ( c == null )
                continue;

            if ( c.IsControlNavAValidFallbackTarget( _camera , true ) )
            {
                mostRecentCNav = c;
                break;
            }
        }

        if ( mostRecentCNav == null )
            return false;

        _result = mostRecentCNav;
        return true;
    }

    /// <summary>
    /// Static raycast scratch shared by every instance.
    /// </summary>
    private static RaycastHit hitInfo;
    private static Ray rayInfo;
    /// <summary>
    /// Casts from the camera through this object's screen point and reports obstruction only when
    /// the first non-trigger collider hit belongs to another GameObject, which includes a child
    /// object's collider. Hitting nothing counts as unobstructed. With useInfiniteRayCastDistance
    /// off, the ray stops at the camera-to-object distance, so colliders beyond the object are
    /// ignored.
    /// </summary>
    private bool IsUnobstructed ( Camera _camera )
    {
        rayInfo = _camera.ScreenPointToRay( _camera.WorldToScreenPoint( gameObject.transform.position ) );
        float distance = float.PositiveInfinity;
        if ( !useInfiniteRayCastDistance )
            distance = DistanceTo( _camera.transform.position , transform.position );
        if ( Physics.Raycast( rayInfo , out hitInfo , distance , -5 , QueryTriggerInteraction.Ignore ) )
            if ( hitInfo.collider != null && hitInfo.collider.gameObject != gameObject )
            {
                return false;
            }
        return true;
    }
    /// <summary>
    /// Fallback eligibility requires allowFallbackTargeting, plus this instance's active, enabled,
    /// on-screen and (when _checkRaycast is set) unobscured requirements, each applied only when
    /// its flag is set.
    /// </summary>
    public bool IsControlNavAValidFallbackTarget ( Camera _camera , bool _checkRaycast = true )
    {
        if ( !AllowFallbackTargeting )
            return false;
        if ( mustBeActiveInHierarchy && !gameObject.activeInHierarchy )
            return false;
        if ( mustBeEnabled && !enabled )
            return false;
        if ( mustBeOnScreen && !CameraOps.IsWorldPointOnScreen( _camera , transform.position ) )
            return false;
        if ( _checkRaycast && mustBeUnobscured && !IsUnobstructed( _camera ) )
            return false;
        return true;
    }

    /// <summary>
    /// Acts only for the focused instance, with the camera controller present, a gamepad as the
    /// current device and input allowed.
    /// </summary>
    private void HandleJoyStickInputDirection ( Vector2 _joystickValue )
    {
        if ( !IsCurrentlyFocused )
            return;

        if ( IsCamConNull )
            return;

        if ( !InputOps.IsCurrentInputDeviceGamepad() )
            return;

        if ( !IsInputAllowed )
            return;

        // Releasing the stick resets the counter, so the next push in any direction can fire.
        joystickMagnitude = _joystickValue.magnitude;
        if ( joystickMagnitude < eventTriggerThresholdValue )
        {
            pressTime = 0;
            return;
        }

        ownJoystickDirection = OpsVector2.VectorToDirection(_joystickValue, eventTriggerThresholdValue, eightDirectional);
        // A new direction is only recorded on the frame it appears; the action fires on the next
        // frame if the stick still points the same way. Example: stored Left, push Up; frame 1
        // stores Up and returns, frame 2 raises pressTime to 1 and navigates, and later frames
        // return until release. A push matching the stored direction fires on its first frame.
        if ( joystickDirection != ownJoystickDirection )
        {
            joystickDirection = ownJoystickDirection;
            pressTime = 0;
            return;
        }
        else if ( pressTime > 0 )
            return;

        {
            // Counted before acting, so a newly focused neighbour does not repeat the move on its
            // own update.
            pressTime++;

            joystickDirection = OpsVector2.VectorToDirection(_joystickValue, eventTriggerThresholdValue, eightDirectional);
            switch ( joystickDirection )
            {
                // Diagonals from eight-directional mode match no case and go straight to the
                // automatic search. A wired neighbour ends the handling; otherwise the event is
                // still raised and the search runs.
                case Direction8.Center:
                    return;
                case Direction8.Up:
                    OnNavUp?.Invoke();
                    if ( UpNeighbor != null )
                    {
                        UpNeighbor.SetControllerFocusToSelf();
                        return;
                    }
                    break;
                case Direction8.Down:
                    OnNavDown?.Invoke();
                    if ( DownNeighbor != null )
                    {
                        DownNeighbor.SetControllerFocusToSelf();
                        return;
                    }
                    break;
                case Direction8.Left:
                    OnNavLeft?.Invoke();
                    if ( LeftNeighbor != null )
                    {
                        LeftNeighbor.SetControllerFocusToSelf();
                        return;
                    }
                    break;
                case Direction8.Right:
                    OnNavRight?.Invoke();
                    if ( RightNeighbor != null )
                    {
                        RightNeighbor.SetControllerFocusToSelf();
                        return;
                    }
                    break;
            }

            // Returns false without moving when autoLocateNeighborsRange is not positive.
            AutoTargetNearbyControllerNav(CursorCamera, joystickDirection);
        }
    }

    /// <summary>
    /// Keeps the cursor on the focused instance through the INIT callback. The off-screen check
    /// comes before the input check, so being off screen clears the shared focus even when input is
    /// disallowed, while obstruction clears it only when input is allowed.
    /// </summary>
    private void BringCursorToSelf ()
    {

        if ( !IsCurrentlyFocused )
            return;

        if ( IsCamConNull )
            return;

        if ( !InputOps.IsCurrentInputDeviceGamepad() )
            return;

        if ( mustBeOnScreen && !CameraOps.IsWorldPointOnScreen( CursorCamera , gameObject.transform.position ) )
        {
            currentFocus = null;
            return;
        }
        if ( !IsInputAllowed )
            return;

        if ( mustBeUnobscured && !IsUnobstructed( CursorCamera ) )
        {
            currentFocus = null;
            return;
        }

        SetCursorToWorldPoint_Callback.Invoke(transform.position);
    }

    /// <summary>
    /// Picks the dominant axis, and a tie between |x| and |y| goes to the vertical axis. Examples:
    /// (0.6, 0.6) gives Up, (-0.8, 0.3) gives Left, and (0.3, 0.3), with magnitude about 0.42,
    /// gives None at the default 0.5.
    /// </summary>
    public static MoveDirection GetJoystickMoveDirection ( Vector2 _input , float _threshold = 0.5f )
    {
        if ( _input.magnitude < _threshold )
            return MoveDirection.None;

        if ( Mathf.Abs( _input.x ) > Mathf.Abs( _input.y ) )
        {
            if ( _input.x > 0 )
                return MoveDirection.Right;
            else
                return MoveDirection.Left;
        }
        else if ( _input.y > 0 )
            return MoveDirection.Up;
        else
            return MoveDirection.Down;
    }

    /// <summary>
    /// Sends the direction as a UI move event to the EventSystem's selected object; nothing happens
    /// without an EventSystem or a selection. moveDir uses a fixed 0.5 threshold, so a short vector
    /// carries None while moveVector keeps the raw value.
    /// </summary>
    public static void ExecuteNavigation ( Vector2 direction )
    {
        if ( EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null )
            return;

        var eventData = new AxisEventData(EventSystem.current)
        {
            moveVector = direction,
            moveDir = GetJoystickMoveDirection( direction , 0.5f ),
        };

        // Selects the already selected object again before dispatching the move.
        EventSystem.current.SetSelectedGameObject(EventSystem.current.currentSelectedGameObject);

        ExecuteEvents.Execute<IMoveHandler>( EventSystem.current.currentSelectedGameObject , eventData , ExecuteEvents.moveHandler );
    }

    /// <summary>
    /// Joins the shared pool; if Init already added this instance, the HashSet keeps a single
    /// entry.
    /// </summary>
    private void Awake()
    {
        s_allControlNavs_c.Add( this );
    }
    /// <summary>
    /// Every instance, focused or not, invokes the joystick callback each frame, so INIT must have
    /// run first. Both handlers then return early unless this instance holds focus.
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
    /// Only the focused instance starts retargeting. Update no longer runs for a disabled
    /// component, so the retry runs as an async loop.
    /// </summary>
    private void OnDisable ()
    {
        if ( IsCurrentlyFocused )
            TryRetarget().Forget();
    }
    /// <summary>
    /// Runs at most 25 steps, awaiting Yield_WhileAlive between them and stopping when it returns
    /// true. It ends once the object is usable again or no longer focused. Otherwise it reasserts
    /// the cursor, which clears focus if this object is off screen or obscured, and searches from
    /// here in the last stored joystick direction, which finds nothing for a centred direction or a
    /// disabled range.
    /// </summary>
    private async UniTaskVoid TryRetarget ()
    {
        for ( int i = 0 ; i < 25 ; i++ )
        {
            if ( ( gameObject.activeInHierarchy || !mustBeActiveInHierarchy ) && enabled )
                break;

            if ( IsCurrentlyFocused )
            {
                BringCursorToSelf();
                AutoTargetNearbyControllerNav( CursorCamera , joystickDirection );
            }
            else
            {
                break;
            }

            if ( await UniTaskOps.Yield_WhileAlive( GodToken , this ) ) break;
        }
    }

    /// <summary>
    /// The instance stays in the focus history; FallbackTarget_MostRecentControllerNav prunes such
    /// entries, since destroyed objects compare equal to null.
    /// </summary>
    private void OnDestroy ()
    {
        s_allControlNavs_c.Remove( this );
    }
}
