using System;
using System.Linq;
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.Rendering;

using Cysharp.Threading.Tasks;

using MyBox;

using XtraOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static XtraOps.Debugger;
#endif

using BraleDor;
using LocalizationManagerRuntime;

namespace ZaltaTix
{
    [Outdated("SYNCED!")]
    [RequireComponent(typeof(PlayerInput))]
    public class NewPlayerController : MonoBehaviour
    {
        #region Properties

        public static NewPlayerController Instance { get; private set; }
        public void TrySetSingleton()
        {
            if (Instance == this) return;

            if (Instance == null)
            {
                Instance = this;
                return;
            }

            try
            { Destroy(gameObject.transform.root.gameObject); }
            catch (Exception e)
            { Debug.LogException(e); }
        }
        public void ForceSetSingleton()
        {
            try
            {
                if (Instance != null)
                { Destroy(Instance.transform.root.gameObject); }
            }
            catch (Exception e)
            { Debug.LogException(e); }

            Instance = this;
        }

        CancellationToken ctod;
        public CancellationToken CTOD => ctod;

        #endregion //* Properties

        #region Camera and Tracking

        #region Properties

        [Header("Tracking")]
        [SerializeField] float lerpSpeed_ = 0.2f;
        float lerpSpeed
        {
            get => lerpSpeed_;
            set => lerpSpeed_ = value;
        }                       //* Base speed at which the camera lerps towards its target.
        public float LerpSpeed
        {
            get => lerpSpeed;
            set => lerpSpeed = value;
        }
        [SerializeField] float lerpSpeed60Hz = 0.17f;

        [SerializeField] bool allowCursorBias = false;
        public bool AllowCursorBias
        {
            get => allowCursorBias;
            set => allowCursorBias = value;
        }
        [SerializeField] bool SmoothCamera;
        [SerializeField] float lerpCursorBias = 0.015625f;       //* Mimics a value of 1/(4*60)=0.004166666 on a 240Hz monitor.
        [SerializeField] float baseAspect = 16f/9;                //* Widescreen.

        YieldInstruction CamWait()
        {
            if (SmoothCamera)
                return null;
            else
                return YieldOps.FixedUpdate;
        }

        [MustBeAssigned]
        [SerializeField][Header("Tracking Ref Objects")]
        Camera thisCamera;                  //* Reference: this (player camera).
        public Camera ThisCamera  => thisCamera;
        Coroutine cameraTrackingCoroutine;
        Vector3 smoothDampRotationVelocity = Vector3.zero;

        bool includeShakeOffset = false;
        public bool IncludeShakeOffset
        {
            get => includeShakeOffset;
            set => includeShakeOffset = value;
        }

        [SerializeField] Camera currentRefCamera;           //* Reference: Currently-requested field location.
        public Camera CurrentRefCamera => currentRefCamera;

        [MustBeAssigned][SerializeField] Light cameraLight;              //* Reference: Primary camera light.
        Coroutine primaryLightTrackingCoroutine;
        [MustBeAssigned][SerializeField] Light cameraLightB;             //* Reference: Secondary camera light.
        Coroutine secondaryLightTrackingCoroutine;

        [MustBeAssigned][SerializeField] Camera fieldCamera;         //* Reference: Expected cam location at the desk.
        [MustBeAssigned][SerializeField] Light fieldLight;           //* Reference: Fixed field area light.
        [MustBeAssigned][SerializeField] Camera utilityShelfCamera;  //* Reference: Utility shelf cam location.
        [MustBeAssigned][SerializeField] Light utilityShelfLight;    //* Reference: Utility shelf ambient light.
        [MustBeAssigned][SerializeField] Camera exitCamera;          //* Reference: Exit cam location.
        [MustBeAssigned][SerializeField] Light exitLight;            //* Reference: Exit ambient light.

        [MustBeAssigned][SerializeField] Camera utilityLiftCamera;   //* Reference: UtilityLift ambient light.

        [MustBeAssigned][SerializeField] CinematicRig cinematicRig;

        float addScale;
        float addAmplitude;

        [Header("Turbulence")]
        [SerializeField] float scale = 0.1f;
        [SerializeField] float amplitude = 0.05f;
        Vector3 offset = Vector3.zero;
        Vector3 phase = Vector3.zero;
        Vector3 shakeOffset = Vector3.zero;

        #endregion //* Properties
        #region Methods

        void HandleCameraTurbulence()
        {
            if (phase == Vector3.zero)
            { phase = new(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767)); }
            if (offset == Vector3.zero)
            { offset = new(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767)); }

            float _x = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale + addScale, amplitude + addAmplitude, offset.x, phase.x);
            float _y = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale + addScale, amplitude + addAmplitude, offset.y, phase.y);
            float _z = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale + addScale, amplitude + addAmplitude, offset.z, phase.z);

            Vector3 _offset = new(_x, _y, _z);
            _offset -= Vector3.one * (amplitude + addAmplitude)/2;

            shakeOffset = _offset;
        }

        public void SetTurbulence(float _scale = 0.1f, float _amplitude = 0.05f)
        {
            scale = _scale;
            amplitude = _amplitude;
        }
        public void SetTurbulenceAmp(float _amplitude = 0.05f)
        {
            amplitude = _amplitude;
        }

        public void SetFieldOfView(float _verticalFOV)
        {
            thisCamera.fieldOfView = _verticalFOV;
            cursorCamera.fieldOfView = _verticalFOV;
        }
        public void SetHorizontalFieldOfView(float _horizontalFOV) => SetFieldOfView(Camera.HorizontalToVerticalFieldOfView(_horizontalFOV, ThisCamera.aspect));

        #region Camera

        //* NOTE: Just an easy way to quickly create coroutines to animate certain parameters.
        public void QuickShake(float _scale = 1026f, float _amplitude = 0.25f, int timef = 30) => StartCoroutine(QuickShake_RT(_scale, _amplitude, timef));
        IEnumerator QuickShake_RT(float _scale, float _amplitude, int timef)
        {
            timef = Mathf.Clamp(timef, 2, Int32.MaxValue);
            for (int i = 0; i < timef; i++)
            {
                addScale = _scale * ((float)i/timef - 1);
                addAmplitude = _amplitude * ((float)i/timef - 1);

                yield return CamWait();
            }
            addScale = 0.0f;
            addAmplitude = 0.0f;
        }

        #region LookAtPoint()
        public void LookAtPoint(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _fov = 70.0f, bool _cameraLightFollowCamera = false, bool _includeShakeOffset = false, bool instant = false)
        {
            if (cameraTrackingCoroutine != null) StopCoroutine(cameraTrackingCoroutine);
            if (instant) { float _lerpSpeed = lerpSpeed; lerpSpeed = 1f; LerpToPoint(_lookAtPoint, _lookFromPoint, _fov, _cameraLightFollowCamera); lerpSpeed = _lerpSpeed; }

            cameraTrackingCoroutine = StartCoroutine(LookAtPoint_RT(_lookAtPoint, _lookFromPoint, _fov, _cameraLightFollowCamera, _includeShakeOffset));
        }

        IEnumerator LookAtPoint_RT(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _fov, bool _cameraLightFollowCamera, bool _includeShakeOffset)
        {
            includeShakeOffset = _includeShakeOffset;
            while (true)
            {
                LerpToPoint(_lookAtPoint, _lookFromPoint, _fov, _cameraLightFollowCamera);

                yield return CamWait();
            }
        }

        void LerpToPoint(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _fov, bool _cameraLightFollowCamera)
        {
            if (thisCamera == null)
                thisCamera = GetComponent<Camera>();

            transform.position = Vector3.Lerp(transform.position, _lookFromPoint + (includeShakeOffset ? shakeOffset : Vector3.zero), lerpSpeed);
            if (_cameraLightFollowCamera) cameraLight.transform.position = Vector3.Lerp(cameraLight.transform.position, transform.position, lerpSpeed);

            Vector3 _rotationVec = _lookAtPoint - transform.position + (includeShakeOffset ? shakeOffset : Vector3.zero);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_rotationVec, Vector3.up), lerpSpeed);

            SetFieldOfView(Mathf.Lerp(thisCamera.fieldOfView, CameraOps.GetCorrectedVFOV(_fov, thisCamera.aspect, baseAspect), lerpSpeed));
        }
        #endregion //* LookAtPoint()

        #region LookAtPointSmoothDamp()
        public void LookAtPointSmoothDamp(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _smoothTime, float _fov = 70.0f, bool _cameraLightFollowCamera = false, bool _includeShakeOffset = false)
        {
            if (cameraTrackingCoroutine != null) StopCoroutine(cameraTrackingCoroutine);

            cameraTrackingCoroutine = StartCoroutine(LookAtPointSmoothDamp_RT(_lookAtPoint, _lookFromPoint, _smoothTime, _fov, _cameraLightFollowCamera, _includeShakeOffset));
        }
        IEnumerator LookAtPointSmoothDamp_RT(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _smoothTime, float _fov, bool _cameraLightFollowCamera, bool _includeShakeOffset)
        {
            includeShakeOffset = _includeShakeOffset;
            Vector3 velocity = Vector3.zero;
            smoothDampRotationVelocity = Vector3.zero;
            while (true)
            {
                LerpToPointSmoothDamp(_lookAtPoint, _lookFromPoint, ref velocity, _smoothTime, _fov, _cameraLightFollowCamera);

                yield return CamWait();
            }
        }
        void LerpToPointSmoothDamp(Vector3 _lookAtPoint, Vector3 _lookFromPoint, ref Vector3 _velocity, float _smoothTime, float _fov, bool _cameraLightFollowCamera)
        {
            if (thisCamera == null)
                thisCamera = GetComponent<Camera>();

            transform.position = Vector3.SmoothDamp(transform.position, _lookFromPoint + (includeShakeOffset ? shakeOffset : Vector3.zero), ref _velocity, _smoothTime);
            if (_cameraLightFollowCamera) cameraLight.transform.position = Vector3.Lerp(cameraLight.transform.position, transform.position, lerpSpeed);

            Vector3 _rotationVec = _lookAtPoint - transform.position + (includeShakeOffset ? shakeOffset : Vector3.zero);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_rotationVec, Vector3.up), lerpSpeed);

            transform.rotation = XtraOps.Ops.SmoothDampQuaternion(transform.rotation, Quaternion.LookRotation(_rotationVec, Vector3.up), ref smoothDampRotationVelocity, _smoothTime);

            SetFieldOfView(Mathf.Lerp(thisCamera.fieldOfView, CameraOps.GetCorrectedVFOV(_fov, thisCamera.aspect, baseAspect), lerpSpeed));
        }
        #endregion //* LookAtPointSmoothDamp()

        #region LookFromCamera()
        public void LookFromCamera(Camera _refCamera)
        {
            if (cameraTrackingCoroutine != null) StopCoroutine(cameraTrackingCoroutine);

            cameraTrackingCoroutine = StartCoroutine(LookFromCamera_RT(_refCamera));
        }

        IEnumerator LookFromCamera_RT(Camera _refCamera)
        {
            if (thisCamera == null)
                thisCamera = GetComponent<Camera>();

            //* Setup Camera parameters mirroring calling _refCamera.
            thisCamera.nearClipPlane = _refCamera.nearClipPlane;
            thisCamera.farClipPlane = _refCamera.farClipPlane;
            thisCamera.clearFlags = _refCamera.clearFlags;
            thisCamera.backgroundColor = _refCamera.backgroundColor;

            currentRefCamera = _refCamera;

            while (true)
            {
                LerpToCamera(currentRefCamera);

                yield return CamWait();
            }
        }

            void LerpToCamera(Camera _refCamera)
            {
                if (thisCamera == null)
                    thisCamera = GetComponent<Camera>();

                //* Lerp to _refCamera's Camera Transform.
                transform.position = Vector3.Lerp(transform.position, _refCamera.transform.position + shakeOffset, lerpSpeed);
                transform.rotation = Quaternion.Lerp(transform.rotation, _refCamera.transform.rotation, lerpSpeed);

                Vector2 cursorPos = Instance.Input_CursorPosition;

                Vector3 rotationVec = cursorCamera.ScreenToWorldPoint(new Vector3(cursorPos.x, cursorPos.y, thisCamera.nearClipPlane)) - transform.position;
                if (allowCursorBias)
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rotationVec, Vector3.up), lerpCursorBias);

                //* Lerp to _refCamera's Focal Length.
                Camera camera = GetComponent<Camera>();
                SetFieldOfView(Mathf.Lerp(camera.fieldOfView, CameraOps.GetCorrectedVFOV(_refCamera, camera.aspect, baseAspect), lerpSpeed));
            }
        #endregion //* LookFromCamera()

        #region LerpPrimaryLight()
        public void LerpPrimaryLight(Transform _transform)
        {
            if (primaryLightTrackingCoroutine != null) StopCoroutine(primaryLightTrackingCoroutine);

            primaryLightTrackingCoroutine = StartCoroutine(LerpPrimaryLight_RT(_transform));
        }
        IEnumerator LerpPrimaryLight_RT(Transform _transform)
        {
            while (true)
            {
                cameraLight.transform.position = Vector3.Lerp(cameraLight.transform.position, _transform.transform.position, lerpSpeed);

                yield return CamWait();
            }
        }
        #endregion //* LerpPrimaryLight()

        #region LerpSecondaryLight()
        public void LerpSecondaryLight(Light _refLight)
        {
            if (secondaryLightTrackingCoroutine != null) StopCoroutine(secondaryLightTrackingCoroutine);

            secondaryLightTrackingCoroutine = StartCoroutine(LerpSecondaryLight_RT(_refLight));
        }

        IEnumerator LerpSecondaryLight_RT(Light _refLight)
        {
            if (_refLight == null)
            {
                yield break;
            }

            while (true)
            {
                LerpSecondaryLightToLight(_refLight);

                yield return CamWait();
            }
        }

            void LerpSecondaryLightToLight(Light _refLight)
            {
                if (cameraLightB == null)
                {
                    Debug.LogError($"LerpToLight(): cameraLightB is null!", gameObject);
                    return;
                }
                if (_refLight == null)
                {
                    Debug.LogError($"LerpToLight(): _refLight is null!", gameObject);
                    return;
                }

                //* Lerp to _refLight's Transform.
                cameraLightB.transform.position = Vector3.Lerp(cameraLightB.transform.position, _refLight.transform.position, lerpSpeed);

                //* Lerp to _refLight's Light Parameters.
                cameraLightB.color = Color.Lerp(cameraLightB.color, _refLight.color, lerpSpeed);
                cameraLightB.intensity = Mathf.Lerp(cameraLightB.intensity, _refLight.intensity, lerpSpeed);
                cameraLightB.range = Mathf.Lerp(cameraLightB.range, _refLight.range, lerpSpeed);
            }
        #endregion //* LerpSecondaryLight()

        #region Fast Lerps
        #region LookAtField()
        public void LookAtField()
        {
            Log("LookAtField()");
            //* Point at the Field Camera.
            LookFromCamera(fieldCamera);
            LerpPrimaryLight(fieldCamera.transform);
            LerpSecondaryLight(fieldLight);

            #region Nav Arrows
            string _left = LocalizationManager.GetLocalizedString("UI Text", "UTILITIES");
            _left += "\n<color=#00000000>InputGlyph.MovL</color>";
            string _right = LocalizationManager.GetLocalizedString("UI Text", "EXIT");
            _right += "\n<color=#00000000>InputGlyph.MovR</color>";

            _left = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_left, inputActionGlyphsTable);
            _right = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_right, inputActionGlyphsTable);

            TrySetNewNavButtonText(_left, _right);
            #endregion //* Nav Arrows

            allowCursorBias = true;

            if (InputOps.IsCurrentInputDeviceGamepad())
            { input_CursorPosition = new(Screen.width/2f, Screen.height/2f); }            //* DEBUG - Temporary.
        }
        #endregion //* LookAtField()

        #region LookAtUtilityShelf()
        public Light UtilityShelfLight => utilityShelfLight;
        public void LookAtUtilityShelf()
        {
            //* Point at the Utility Shelf Camera.
            LookFromCamera(utilityShelfCamera);
            LerpPrimaryLight(utilityShelfCamera.transform);
            LerpSecondaryLight(utilityShelfLight);

            #region Nav Arrows
            string _left = LocalizationManager.GetLocalizedString("UI Text", "EXIT");
            _left += "\n<color=#00000000>InputGlyph.MovL</color>";
            string _right = LocalizationManager.GetLocalizedString("UI Text", "FIELD");
            _right += "\n<color=#00000000>InputGlyph.MovR</color>";

            _left = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_left, inputActionGlyphsTable);
            _right = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_right, inputActionGlyphsTable);

            TrySetNewNavButtonText(_left, _right);
            #endregion //* Nav Arrows

            allowCursorBias = true;
        }
        #endregion //* LookAtUtilityShelf

        #region LookAtExit()
        public void LookAtExit()
        {
            //* Point at the Exit Camera.
            LookFromCamera(exitCamera);
            LerpPrimaryLight(exitCamera.transform);
            LerpSecondaryLight(exitLight);

            #region Nav Arrows
            string _left = LocalizationManager.GetLocalizedString("UI Text", "FIELD");
            _left += "\n<color=#00000000>InputGlyph.MovL</color>";
            string _right = LocalizationManager.GetLocalizedString("UI Text", "UTILITIES");
            _right += "\n<color=#00000000>InputGlyph.MovR</color>";

            _left = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_left, inputActionGlyphsTable);
            _right = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_right, inputActionGlyphsTable);

            TrySetNewNavButtonText(_left, _right);
            #endregion //* Nav Arrows

            allowCursorBias = true;

            if (InputOps.IsCurrentInputDeviceGamepad())
            { input_CursorPosition = new(Screen.width/2f, Screen.height/2f); }            //* DEBUG - Temporary.
        }
        #endregion //* LookAtExit()

        public Camera UtilityLiftCamera => utilityLiftCamera;

        public void LookStopTracking()
        {
            if (cameraTrackingCoroutine != null) StopCoroutine(cameraTrackingCoroutine);
        }
        #endregion //* Fast Lerps
        public CinematicRig CinematicRig => cinematicRig;
        public void LookAtTitle()
        {
            LookFromCamera(titleCamera);
            LerpPrimaryLight(titleCamera.transform);
            LerpSecondaryLight(fieldLight);

            SetInputState_None();
            allowCursorBias = false;
        }

        public void LookAtTitleAlt()
        {
            //* Point at the Title *ALTERNATIVE* Camera.
            LookFromCamera(titleCameraAlt);
            LerpPrimaryLight(titleCameraAlt.transform);
            LerpSecondaryLight(fieldLight);

            SetInputState_None();
            allowCursorBias = false;
        }
        #endregion

        #region Title Screen Logic
        [Header("Title Screen Logic")]
        [SerializeField] Camera titleCamera;
        [SerializeField] Canvas introUI;
        public Canvas IntroUI => introUI;
        [SerializeField] Canvas maskUI;
        public Canvas MaskUI => maskUI;
        [SerializeField] Image img_Blackout;
        public Image ImgBlackout => img_Blackout;
        public bool AutoPlay;

        [SerializeField] Camera titleCameraAlt;

        public void Title_StartGame()
        {
            TutorialSequence.Instance.StartSequence();
        }

        [UnityEventCallback]
        public void Title_ExitGame()
        {
            Ops.ExitGame();
        }
        #endregion //* Title Screen Logic

        #endregion //* Methods
        #endregion //* Camera and Tracking

        #region INPUT HANDLER

        [Separator("<==== ¯\\_(ツ)_/¯ ====>")][Header("INPUT HANDLER")]
        [SerializeField] bool inputAllowed = true;
        public bool InputAllowed => inputAllowed;
        [SerializeField] float navigationCooldown = 0.5f;
        public float NavigationCooldown => navigationCooldown;
        string inspectionRaycastResult = "";

        #region Methods

        #region ShelfNav()
        public void SetInputState(bool _use, bool _navigation)
        {
            if (!InspectionUI.gameObject.activeInHierarchy & _use)
            { InspectionText.text = string.Empty; }

            inputAllowed = _use;

            InspectionUI.gameObject.SetActive(_use);
            NavigationUI.gameObject.SetActive(_navigation);

            ResetButtons();

            if (_use && InputOps.IsCurrentInputDeviceGamepad())
            {
                GamepadAutoTarget();
            }

            inputAllowed = _use;        //* Allow input actions again when all tasks are completed.
        }
        public void GetInputState(out bool _use, out bool _navigation)
        {
            _use = inputAllowed;
            _navigation = NavigationUI.gameObject.activeSelf;
        }
        public void SetInputState_All()         => SetInputState(true, true);
        public void SetInputState_None()        => SetInputState(false, false);
        public void SetInputState_UseOnly()     => SetInputState(true, false);
        public void SetInputState_NavigationOnly()      => SetInputState(false, true);

        [SerializeField][MustBeAssigned] Canvas InspectionUI;
        [MustBeAssigned][SerializeField] TMP_Text InspectionText;       //* Displays the info on the item being pointed at.
        [MustBeAssigned][SerializeField] Canvas NavigationUI;
        [MustBeAssigned][SerializeField] Button UI_left;
        [SerializeField][MustBeAssigned] Button UI_right;

        [SerializeField][MustBeAssigned] UIShake inspectionTextShake;

        [SerializeField][MustBeAssigned] InputActionGlyphsTable inputActionGlyphsTable;
        public InputActionGlyphsTable InputActionGlyphsTable => inputActionGlyphsTable;

        public void UI_NavLeft()
        {
            ResetButtons();
            SetInputState_None();
            if (currentRefCamera == fieldCamera)
            { LookAtUtilityShelf(); }
            else if (currentRefCamera == utilityShelfCamera)
            { LookAtExit(); }
            else if (currentRefCamera == exitCamera)
            { LookAtField(); }
            else
            { LookAtField(); }

            Invoke(nameof(SetInputState_All), navigationCooldown);
        }

        public void UI_NavRight()
        {
            ResetButtons();
            SetInputState_None();
            if (currentRefCamera == fieldCamera)
            { LookAtExit(); }
            else if (currentRefCamera == utilityShelfCamera)
            { LookAtField(); }
            else if (currentRefCamera == exitCamera)
            { LookAtUtilityShelf(); }
            else
            { LookAtField(); }

            Invoke(nameof(SetInputState_All), navigationCooldown);
        }
        #endregion //* ShelfNav()

        #region Nav_QuickPivot()

        public void Nav_QuickPivot()
        {
            if (!GameLogic.Instance.IsPlayersTurn())
                return;
            if (GameLogic.Instance.OngoingDelivery)
                return;

            if (Input_MoveValue.x > 0.5f)
                UI_NavRight();
            else if (Input_MoveValue.x < -0.5f)
                UI_NavLeft();
        }

        #endregion //* Nav_QuickPivot()

        void TrySetNewNavButtonText(string _left, string _right)
        {
            //* Standard
            UI_left .GetComponentInChildren<Text>(true).text = _left;
            UI_right.GetComponentInChildren<Text>(true).text = _right;

            //* TextMeshPro
            UI_left .GetComponentInChildren<TextMeshProUGUI>(true).text = _left;
            UI_right.GetComponentInChildren<TextMeshProUGUI>(true).text = _right;
        }

        void ResetButtons()
        {
            BaseEventData baseEventData = new BaseEventData(UnityEngine.EventSystems.EventSystem.current);
                UI_left.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnDeselect(baseEventData);
                UI_left.OnDeselect(baseEventData);
                UI_right.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnDeselect(baseEventData);
                UI_right.OnDeselect(baseEventData);
        }

        public void GamepadAutoTarget()
        {
            if (Utility.HeldUtility == null)
            {
                ControllerNav_AutoTarget_MostRecentOccupiedLocker();
            }
            else if (GameLogic.Instance.OngoingDelivery)
            {
                Utility.HeldUtility.ControllerNav_TryAutoTarget_Locker();
            }
            else
            {
                if (!Utility.HeldUtility.ControllerNav_TryAutoTarget_Locker())
                    Utility.HeldUtility.ControllerNav_TryAutoTarget_AcreCard();
            }

            GamepadNav.FallbackTarget_MostRecentControllerNav(cursorCamera, input_CursorPosition);

            UniTaskOps.WaitUntilThenDo(
                () => GamepadNav.currentFocus != null,
                () => inputAllowed = true
            ).Forget();
        }

        public bool ControllerNav_FallbackTarget_EmptyLocker()
        {
            foreach (var l in GameLogic.Instance.GetCurrentPlayerUtilityShelf().Lockers.FlattenArray())
            {
                if (l.StoredUtility != null) continue;

                if (l.ControllerNav.IsControlNavAValidFallbackTarget(NewPlayerController.Instance.CursorCamera))
                {
                    l.ControllerNav.SetControllerFocusToSelf();
                    return true;
                }
            }
            Log($"ControllerNav_FallbackTarget_EmptyLocker(): Unable to find empty Locker to Auto-Target{(Utility.HeldUtility != null ? " with " + Utility.HeldUtility.UtilityType.Colored() : string.Empty)}.");
            return false;
        }
        public bool ControllerNav_AutoTarget_MostRecentOccupiedLocker()
        {
            if(!GamepadNav.TryGetMostRecent(
                GameLogic.Instance
                    .GetPlayerNumberUtilityShelf(GameLogic.Instance.LocalClientPlayerNumber)
                    .Lockers
                    .FlattenArray()
                    .Where(l => l.StoredUtility != null)
                    .ToArray()
                    .Select(l => l.ControllerNav)
                    .ToArray(),
                true,
                out GamepadNav gNav)
            ) {
                Log($"ControllerNav_AutoTarget_MostRecentOccupiedLocker(): Unable to find RECENT valid Locker to Auto-Target with EmptyHands.");
                return false;
            }

            gNav.SetControllerFocusToSelf();
            return false;
        }

        void UpdateInspectionText()
        {
            if (Utility.HeldUtility != null)
            {
                inspectionRaycastResult = Utility.HeldUtility.InspectRaycast();

                LocalizationManager.TryGetLocalizedString("Inspection Text", inspectionRaycastResult, out inspectionRaycastResult);

                inspectionRaycastResult = InputActionDeviceGlyphs.InjectInputDeviceGlyph(inspectionRaycastResult, InputActionGlyphsTable);
                InspectionText.text = inspectionRaycastResult.Replace("\\n", "\n");

                return;
            }

            if (TryInspectRaycast(true, out IInteractable _inspectRaycastResult))
            {
                inspectionRaycastResult = _inspectRaycastResult.Inspect();

                LocalizationManager.TryGetLocalizedString(
                    keyTable: "Inspection Text",
                    keyEntry: inspectionRaycastResult,
                    _translatedKeyEntry: out inspectionRaycastResult,
                    _reportNotTranslatedKeyEntryError: _inspectRaycastResult.ReportMissingTranslation
                );
            }
            else
            {
                inspectionRaycastResult = "";
            }

            inspectionRaycastResult = InputActionDeviceGlyphs.InjectInputDeviceGlyph(inspectionRaycastResult, InputActionGlyphsTable);
            InspectionText.text = inspectionRaycastResult.Replace("\\n", "\n");
        }

        void HandleInspectionTextShake()
        {
            if (InspectionText.text.Contains("<color=#00000000>shake</color>"))
            {
                if (!inspectionTextShake.IsShaking)
                    inspectionTextShake.StartShake();
            }
            else if (inspectionTextShake.IsShaking)
                inspectionTextShake.StopShake();
        }

        bool TryUpdateCurrentInputDeviceType(InputDevice _inputDevice)
        {
            if (DebugConsole.IsOpen)            //* DEBUG - WARNING: May or may not prevent other systems from getting triggered by input actions while console is open.
                return false;

            return InputOps.TryUpdateCurrentInputDeviceType(_inputDevice);
        }

        public UnityEngine.Events.UnityEvent OnInput_Use;

        [Callback]
        public void Input_Use(InputAction.CallbackContext _context)
        {
            var _deviceType = InputOps.TryGetInputDeviceType(_context.control.device);
            string _controlPath = _context.control.path;

            if (_deviceType == InputDeviceType.Playstation && _controlPath.Contains("/buttonEast"))
                return;
            if (_deviceType == InputDeviceType.Switch && _controlPath.Contains("/buttonSouth"))
                return;
            if (_deviceType == InputDeviceType.XInput && _controlPath.Contains("/buttonSouth"))
                return;

            if (_context.phase == InputActionPhase.Started)
                isInputtingClick = true;
            if (_context.phase == InputActionPhase.Canceled)
                isInputtingClick = false;

            if (!_context.performed) return;

            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            { Log($"Input_Use(): INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}"); }

            if (!inputAllowed) return;

            if (EventSystem.current.IsPointerOverGameObject())
                return;

            if (GameConfig.IsDevConsoleEnabled())
            {
                if (DebugConsole.IsOpen)
                    return;
            }

            OnInput_Use?.Invoke();

            if (Utility.HeldUtility != null)
            { Utility.HeldUtility.PrimaryFire(); }
            else
            { UseRaycast(); }
        }

        void UseRaycast()
        {
            if (!Physics.Raycast(cursorCamera.ScreenPointToRay(Instance.Input_CursorPosition), out RaycastHit _raycastHit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                SFX_Deny();
                return;
            }
            _DEBUG_RenderHitPoint(_raycastHit.point);       //* DEBUG.

            if (_raycastHit.collider == null)
            {
                SFX_Deny();
                return;
            }
            if (_raycastHit.collider.gameObject == null)
            {
                SFX_Deny();
                return;
            }

            IInteractable _inRaycastEvent = _raycastHit.collider.gameObject.GetComponent<IInteractable>();
            if (_inRaycastEvent == null)
            {
                SFX_Deny();
                return;
            }
            if (_inRaycastEvent.State != UseState.Ready)
            {
                SFX_Deny();
                return;
            }

            _inRaycastEvent.Use();
        }

        [SerializeField] bool isInputtingClick = false;
        public bool IsInputtingClick() => isInputtingClick;

        #region Input Cursor
        [SerializeField] Vector2 input_CursorPosition;
        public Vector2 Input_CursorPosition => input_CursorPosition;

        public void SetCursorToWorldPoint(Vector3 _worldPoint)
        {
            input_CursorPosition = cursorCamera.WorldToScreenPoint(_worldPoint);
        }

        /// <summary>
        ///     Continuously updates CursorPosition with whatever cursor position changes are registered by Input event.
        /// </summary>
        /// <param name="_context"></param>
        public void Input_Cursor(InputAction.CallbackContext _context)
        {
            if (!_context.performed) return;

            input_CursorPosition = _context.ReadValue<Vector2>();

            float _currentTime = Time.timeSinceLevelLoad;
            float _minThreshold = 1;
            if (_currentTime < _minThreshold)
            return;

            string _prevDevice = InputOps.LastUsedInputDeviceName.QtClrd();
            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            {
                Log($"Input_Cursor(): INPUT DEVICE CHANGE DETECTED: {_prevDevice} -> {_context.control.device.name.Qt().Clrd("#FF5A5A")}" +
                    $"\n  input_CursorPosition: {input_CursorPosition.Colored()}");
            }
        }

        public void Input_TouchCursor(InputAction.CallbackContext _context)
        {
            if (!_context.performed) return;

            input_CursorPosition = Touchscreen.current.primaryTouch.position.ReadValue();

            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            { Log($"Input_TouchCursor(): INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}"); }
        }

        #endregion //* Input Cursor

        public void Input_Move(InputAction.CallbackContext _context)
        {
            input_MoveValue = _context.ReadValue<Vector2>();

            if (!_context.performed) return;

            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            { Log($"Input_Move(): INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}"); }

            if (!inputAllowed) return;
            if (!NavigationUI.gameObject.activeInHierarchy) return;

            if (GameConfig.IsDevConsoleEnabled())
            {
                if (DebugConsole.IsOpen)
                    return;
            }

            Vector2 _v = _context.ReadValue<Vector2>();
            float _hDot = Vector2.Dot(Vector2.right, _v);

            if (_hDot > 0.5f)
                UI_NavRight();
            else if (_hDot < -0.5f)
                UI_NavLeft();
        }

        #region RestartGame Input
        [SeparatorAttribute("<==== ¯\\_(ツ)_/¯ ====>")]
        [Header("Restart Game")]

        [SerializeField] ExitGameController exitGameController;
        public ExitGameController RestartGameController => exitGameController;
        public bool AllowRestartGame
        {
            get => exitGameController.AllowRestartGame;
            set => exitGameController.AllowRestartGame = value;
        }

        [SerializeField][ReadOnly] bool input_Start_Active;
        public bool Input_Start_Active => input_Start_Active;
        public void Input_Start(InputAction.CallbackContext _context)
        {
            if (_context.phase == InputActionPhase.Started)
            {
                exitGameController.RestartGame_StartTask();
                input_Start_Active = true;
            }
            if (_context.phase == InputActionPhase.Canceled)
            {
                exitGameController.RestartGame_Canceled();
                input_Start_Active = false;
            }

            if (!_context.performed) return;

            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            { Log($"Input_Start(): INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}"); }
        }
        #endregion //* RestartGame somehow...

        #region Fast forwarding (Unused)
        [Header("DEBUG - Fast Forwarding (Unused)")]
        [SeparatorAttribute("<==== ¯\\_(ツ)_/¯ ====>")]
        [SerializeField] bool allowFastForwarding = false;
        public bool AllowFastForwarding
        {
            get => allowFastForwarding;
            set => allowFastForwarding = value;
        }

        [SerializeField][ReadOnly] bool isInputtingRightClick = false;
        public void Input_FastForward(InputAction.CallbackContext _context)
        {
            if (!allowFastForwarding)
                return;

            if (_context.phase == InputActionPhase.Started)
            {
                Time.timeScale = 2f;
            }
            else if (_context.phase == InputActionPhase.Performed)
            {
                Time.timeScale = 2f;
            }
            else if (_context.phase == InputActionPhase.Canceled)
            {
                Time.timeScale = 1f;
            }
        }
        #endregion //* Fast forwarding (Unused)
        #endregion //* Methods
        #endregion //* INPUT HANDLER

        #region POST-PROCESSING DITHER

        #region Properties

        [Separator("<==== ¯\\_(ツ)_/¯ ====>")][Header("Post-processing")]
        [SerializeField] Volume volume;
        public Volume PPVolume => volume;

        [SerializeField] Material matDither;
        public Material MatDither => matDither;

        float targetRenderScale;

        [SerializeField][Multiline(6)][ReadOnly] string rescaleLowResRenderTexture;
        bool lowResRenderTextureDestroy;

        [SerializeField] RenderTexture lowResRenderTexture;
        [SerializeField] Canvas lowResUI;
        public Canvas LowResUI => lowResUI;

        #endregion //* Properties

        #region Methods

        public void SetDither(float _spread, float _colorResolution, Vector3 _subtract, Vector3 _add)
        {
            matDither.SetFloat("_DitherSpread", _spread);
            matDither.SetFloat("_ColorResolution", _colorResolution);

            matDither.SetVector("_Subtract", _subtract);
            matDither.SetVector("_Add", _add);
        }
        void InitializePostProcessing()
        { 
            if (Application.isMobilePlatform)
                QualitySettings.SetQualityLevel(1);
            else
                QualitySettings.SetQualityLevel(0);

            PerformanceManager.Instance.SetRenderScale(1f);

            matDither.SetFloat("_DitherSpread", 0.02f);
            matDither.SetFloat("_ColorResolution", 32f);
            matDither.SetVector("_Subtract", new Vector3(2f, 1f, 1f));
            matDither.SetVector("_Add", new Vector3(2f, 1f, 1f));

            HandleDynamicResolution(true);
        }
        void HandleDynamicResolution(bool _forceUpdate = false)
        {
            if (!cursorCamera.gameObject.activeInHierarchy && cursorCamera.aspect != thisCamera.aspect)
                cursorCamera.ResetAspect();

            targetRenderScale = PerformanceManager.Instance.LowResMode ? (float) 540/Screen.height : 1;
            CorrectLowResRenderTextureAspect();

            if (!_forceUpdate && PerformanceManager.Instance.GetRenderScale() == targetRenderScale) return;

            PerformanceManager.Instance.SetRenderScale(targetRenderScale);

            matDither.SetFloat("_urpAssetRenderScale", PerformanceManager.Instance.GetRenderScale());
        }

        /// <summary>
        ///     Call whenever targetRenderScale needs to be updated.
        /// </summary>
        void CorrectLowResRenderTextureAspect()
        {
            //* Correct texture aspect for lowResMode.
            if (thisCamera.targetTexture == null) return;

            rescaleLowResRenderTexture = "";
            rescaleLowResRenderTexture += $"\nthisCamera.targetTexture: ({thisCamera.targetTexture.width} x {thisCamera.targetTexture.height})";
            rescaleLowResRenderTexture += $"\nScreen: ({Screen.width} x {Screen.height})";
            rescaleLowResRenderTexture += $"\n{((float) thisCamera.targetTexture.width/thisCamera.targetTexture.height)} = {((float) Screen.width/Screen.height)}";

            if (!PerformanceManager.Instance.LowResMode) return;
            if (Mathf.Approximately((float) Math.Round((float) thisCamera.targetTexture.width/thisCamera.targetTexture.height, 2), (float) Math.Round((float) Screen.width/Screen.height, 2))) return;

            var cachedRT = thisCamera.targetTexture;
            cachedRT.Release();
            RenderTexture _rt = new RenderTexture(Mathf.RoundToInt((float) Screen.width/Screen.height * 540), 540, 8);
            _rt.antiAliasing = 1;
            _rt.wrapMode = TextureWrapMode.Clamp;
            _rt.filterMode = FilterMode.Point;
            thisCamera.targetTexture = _rt;
            lowResRenderTexture = _rt;

            lowResUI.GetComponentInChildren<RawImage>().texture = _rt;

            if (lowResRenderTextureDestroy)
                Destroy(cachedRT);
            else
                lowResRenderTextureDestroy = true;

            Log($"RescaleLowResRenderTexture(): ({thisCamera.targetTexture.width} x {thisCamera.targetTexture.height})");

            ReToggleLowResModeAsync().Forget();
        }

        async UniTask<bool> ReToggleLowResModeAsync()
        {
            if (!PerformanceManager.Instance.LowResMode)
                return false;

            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            //* Toggle off and on on
            PerformanceManager.Instance.ToggleLowResMode();
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            PerformanceManager.Instance.ToggleLowResMode();


            return false;
        }

        ///<summary>
        ///     Sets the rendering mode. This should always be called when LowResMode is about to have a new value.
        /// </summary>
        public void SetLowResMode(bool _active)
        {
            PerformanceManager.Instance.LowResMode = _active;
            SetLowResModeAsync(PerformanceManager.Instance.LowResMode).Forget();
        }
        async UniTask SetLowResModeAsync(bool _active)
        {
            try
            {
                if (_active)
                {
                    //* Wait until the RenderTexture object returns a valid GameObject.
                    var lowResTexSize = 529_200;
                    {while (Application.isPlaying)
                        {
                            if (ThisCamera.pixelHeight * ThisCamera.pixelWidth > lowResTexSize) break;
                            if (!PerformanceManager.Instance.LowResMode) return;
                            if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.Update)) return;
                        }
                    }
                        thisCamera.targetTexture = lowResRenderTexture;

                    lowResUI.gameObject.SetActive(true);
                        await UniTask.WaitForEndOfFrame(this);
                    
                    //* Stage two.
                    var rescaleTask = ForceRescaleWorldSpaceScreenSpaceCanvasesAsync();
                    await UniTask.WaitUntil(
                        () => rescaleTask.Status.IsCompleted(),
                        PlayerLoopTiming.Update
                    );
                }
                else
                {
                    thisCamera.targetTexture = null;
                    lowResUI.gameObject.SetActive(false);

                    //* WORKAROUND - Reset all canvases to default (Camera) render mode, so they don't get caught in the RenderMode.WorldSpace while rescaling.
                    var _cSS = gameObject.GetComponentsInChildren<Canvas>(true);
                    foreach (var c in _cSS)
                    {
                        //* HACK - Caution: Exludes RenderMode.ScreenSpaceOverlay canvases because they're less problematic?.
                        if (c.renderMode != RenderMode.ScreenSpaceOverlay)
                        { c.renderMode = RenderMode.ScreenSpaceCamera; c.worldCamera = thisCamera; }
                    }
                }
            }
            catch (Exception e) { Debug.LogError($"{e}"); }
        }

        public async UniTask<bool> ForceRescaleWorldSpaceScreenSpaceCanvasesAsync()
        {
            //* NOTE: For known Unity issue where RenderMode.World/Screen-Space Canvases get stuck within overstressed (High-Resolution Render Texture) postprocessing and keep rendering very blurry. This function exhausts the WorldSpace/ScreenSpace Canvases to regain their internal sharpness again.
            //! NOTE: They can't directly be rendered into the high-res RenderTexture with Camera.targetTexture for some reason... no matter what.

            if (!PerformanceManager.Instance.LowResMode)
                return false;

            ThisCamera.targetTexture = null;
            
            var wait = UniTask.WaitForEndOfFrame(this);
            await wait;

            //* Step 1 - Overstress canvases and rerender them onto the main ThisCamera to force correction.

            //* WORKAROUND - Reset all canvases to default (Camera) render mode, so they don't get caught in the RenderMode.WorldSpace while rescaling.
            foreach (var c in gameObject.GetComponentsInChildren<Canvas>(true))
            {
                //* HACK - CAUTION: Exludes RenderMode.ScreenSpaceOverlay canvases because they're less problematic?.
                if (c.renderMode != RenderMode.ScreenSpaceOverlay)
                { c.renderMode = RenderMode.ScreenSpaceCamera; c.worldCamera = cursorCamera; }
            }

            //* HACK - BUG - To force this graphical refresh, you have to keep disabling canvas rendering for a couple frames before reenabling it again for each RenderMode.World/ScreenSpace Canvas to force this function to work, otherwise code above resets it too quickly for the glitchy Canvases to update to the new target rendering resolution.
            wait = UniTask.WaitForEndOfFrame(this);
            await wait;
            await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            foreach (var c in gameObject.GetComponentsInChildren<Canvas>(true))
            {
                if (c.renderMode != RenderMode.ScreenSpaceOverlay)
                    c.renderMode = RenderMode.WorldSpace;
            }

            wait = UniTask.WaitForEndOfFrame(this);
            await wait;

            //* Step 2 - Render the canvases into the low-res RenderTexture now that they contain rerendered sharpness again.
            //! BUG - For some reason, canvases refuse to update within lowResMode. Instead, they keep updating with the screen resolution instead of the set target render resolution. They update to properly receive the rescaled graphical fidelity after LowResMode has been toggled off and on again, but fallback to non-functional screen resolution and shitty graphical fidelity otherwise. It seems to be something to do with the RenderTexture Graphical Contexts if canvases that cannot be easily refreshed.
            ThisCamera.targetTexture = lowResRenderTexture;


            return false;
        }

        public void DecoupleLowResRenderTexture()
        {
            if (!PerformanceManager.Instance.LowResMode)
                return;

            ThisCamera.targetTexture = null;
        }
        public void RecoupleLowResRenderTexture()
        {
            if (!PerformanceManager.Instance.LowResMode)
                return;

            ThisCamera.targetTexture = lowResRenderTexture;
        }
        #endregion //* Methods

        #endregion //* POST-PROCESSING DITHER

        #region Stored Utilities

        bool inspectRaycastPause;
        public bool InspectRaycastPause
        {
            get => inspectRaycastPause;
            set => inspectRaycastPause = value;
        }
        bool TryInspectRaycast(bool _mustBeReady, out IInteractable _interactable)
        {
            _interactable = null;
            if (!inputAllowed)
                return false;

            if (!Physics.Raycast(cursorCamera.ScreenPointToRay(input_CursorPosition), out RaycastHit _raycastHit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                return false;

            if (_raycastHit.collider == null)
                return false;
            if (_raycastHit.collider.gameObject == null)
                return false;

            IInteractable _inRaycastEvent = _raycastHit.collider.gameObject.GetComponent<IInteractable>();
            if (_inRaycastEvent == null)
                return false;
            if (_inRaycastEvent.State != UseState.Ready)
                return false;

            _interactable = _inRaycastEvent;
            return true;
        }

        #endregion //* Stored Utilities

        #region GamepadNav
        void Init_GamepadNav()
        {
            GamepadNav.INIT(
                Instance.CursorCamera,
                () => Instance.Input_JoystickValue,
                () => Instance.InputAllowed,
                () => Instance == null,
                vec3 => Instance.SetCursorToWorldPoint(vec3)
            );
        }

        public Camera CursorCamera => cursorCamera;
        public static bool CursorCameraExists => Instance != null && Instance.CursorCamera != null;

        [SerializeField][MustBeAssigned] Camera cursorCamera;
        public Ray GetCameraRayToCursorPosition() => cursorCamera.ScreenPointToRay(NewPlayerController.Instance.Input_CursorPosition);

        #region SoundFX
        public void SFX_Deny() => SFXSourcePool.Instance.SpawnSFX(transform.position, SFXDeny);
        [SerializeField][MustBeAssigned] AudioSFX SFXDeny;
        #endregion //* SoundFX

        [SerializeField][ReadOnly] Vector2 input_MoveValue;
        public Vector2 Input_MoveValue => input_MoveValue;

        [SerializeField] Vector2 input_JoystickValue;
        public Vector2 Input_JoystickValue => input_JoystickValue;
        [SerializeField] float usingJoystickThreshold = 0.125f;
        public void Input_CursorJoystick(InputAction.CallbackContext _context)
        {
            input_JoystickValue = _context.ReadValue<Vector2>();
            if (Input_JoystickValue.magnitude < usingJoystickThreshold) return;

            bool _activeInputDeviceChanged = TryUpdateCurrentInputDeviceType(_context.control.device);
            if (_activeInputDeviceChanged)
            { Log($"Input_CursorJoystick(): INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}"); }

            if (!inputAllowed) return;
            if ((_activeInputDeviceChanged && InputOps.IsCurrentInputDeviceGamepad()) || GamepadNav.currentFocus == null || !GamepadNav.currentFocus.enabled || !GamepadNav.currentFocus.gameObject.activeInHierarchy)
            {
                var _dir = OpsVector2.VectorToDirection(Input_JoystickValue, usingJoystickThreshold);
                GamepadNav.TargetClosestValidControlNavInScreenSpace(cursorCamera, input_CursorPosition, _dir, 90);     //* Allow navigation by switching focus towards whichever closest ControlNav on screen.
            }
        }

        #endregion //* GamepadNav

        #region Unity Messages
        void Awake()
        {
            if (enabled)
                ForceSetSingleton();

            Init_GamepadNav();
        }

        void Start()
        {
            InitializePostProcessing();
            InvokeRepeating(nameof(HandleInspectionTextShake), 0f, 1f/15);
        }

        void FixedUpdate()
        {
            if (inputAllowed)
                UpdateInspectionText();

            HandleDynamicResolution();
        }

        void Update()
        {
            HandleCameraTurbulence();
        }
        #endregion //* Unity Messages

        #region DEBUG
        [Header("DEBUG OPTIONS:")]
        [SerializeField] bool debugLog = true;
        void _DEBUG_RenderHitPoint(Vector3 _hitPoint)
        {
            hitPosition = _hitPoint;
        }
        Vector3 hitPosition;

        void OOnGUI()
        {
            GUI.Label(new Rect(Input_CursorPosition.x, Screen.height - Input_CursorPosition.y, 200f, 200f), $"<here>");
        }

        void Log(string _message, GameObject _context = null)
        {
            if (!debugLog) return;

            DebugConsole.Log<NewPlayerController>(_message, _context??gameObject);
        }
        #endregion //* DEBUG

        #region Dev Commands
        
        [Command("NewPlayerController", "CMD_HEADER")]
        static void CmdHeader() { /*? Stub for DebugConsole-Reference header. */}

        [Command("smoothcam", "(Test) Camera movement update ticks scale with framerate.")]
        public static void ProcessCommand_MpSmoothCam()
        {
            string alias = "smoothcam";

            string CommandInfo()
            {
                string currentST = $"<color=#b8d7a2>{Instance.SmoothCamera}</color>";
                string setST = $"<color=#b8d7a2>{false}</color>";
                CommandManager.TryGetCommandDesc(alias, out var desc);
                return $"<color=#ff5a5a>\"{alias}\"</color>\n - {desc}\n - Usage: <color=#FFFFFF>{alias} <true-false> <utility></color>\n";
            }

            if (!CommandManager.AnyArgumentProvided())
            {
                DebugConsole.Log(CommandInfo(), null); return;
            }
            if (!CommandManager.TryParseNextArg_Bool(out bool input))
            {   DebugConsole.LogError($"\nERROR: Invalid value!\n");
                DebugConsole.Log(CommandInfo(), null); return;
            }

            Instance.SmoothCamera = input;
            Instance.LerpSpeed = input ? Instance.lerpSpeed60Hz : 0.2f;

            DebugConsole.Log($"{alias.QtClrd()} set to {input.Colored()}\n", null);
        }

        #endregion //* Dev Commands
    }
}
