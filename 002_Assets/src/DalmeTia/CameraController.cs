using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XtraOps;
using MyBox;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;
using BraleDor;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;
using VInspector;
using System;
using TMPro;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace DalmeTia
{
    [RequireComponent(typeof(PlayerInput))]
    public class CameraController : MonoBehaviour
    {
        #region TRACKING CONFIG
        [Foldout("TRACKING CONFIG:")]
        private byte Foldout_TrackingConfig;

        [SerializeField] private bool allowCursorBias;
        [SerializeField] private float lerpSpeed_ = 0.2f;
        [SerializeField] private float lerpSpeed60Hz = 0.18f;
        [SerializeField] private float lerpCursorBias = 0.015625f;
        [SerializeField, Tooltip("")] private float baseAspect = 1.77777777f;
        [SerializeField] public bool SmoothCamera = false;
        [SerializeField, Tooltip("When enabled, Camera will auto-fade nearby player models to avoid visible clipping.")]
        private bool fadeAvatarsByProx = true;

        [Header("TRACKING REFS")]
        [SerializeField, MustBeAssigned] private Camera thisCamera;
        private Coroutine cameraTrackingCoroutine;
        private bool lookUninterruptable; // set by LookAtPoint(uninterruptable: true): the player's view navigation waits until the next look
        private bool includeShakeOffset = false;
        private Vector3 smoothDampRotationVelocity = Vector3.zero;

        [SerializeField] private Camera currentRefCamera;

        [SerializeField, MustBeAssigned] private Light cameraLight;
        private Coroutine primaryLightTrackingCoroutine;

        [SerializeField, MustBeAssigned] private Light cameraLightB;
        private Coroutine secondaryLightTrackingCoroutine;

        [SerializeField, MustBeAssigned] private Camera fieldCamera;
        [SerializeField, MustBeAssigned] private Light fieldLight;

        [SerializeField, MustBeAssigned] private Camera utilityShelfCamera;
        [SerializeField, MustBeAssigned] private Light utilityShelfLight;

        [SerializeField, MustBeAssigned] private Camera exitCamera;

        [SerializeField, MustBeAssigned] private Camera utilityLiftCamera;

        [SerializeField, MustBeAssigned] private CinematicRig cinematicRig;

        private float addScale = 0;
        private float addAmplitude = 0;

        [EndFoldout]
        private byte EndFoldout_TrackingConfig;
        #endregion

        #region NAVIGATION
        [Header("Navigation:")]

        [SerializeField] private bool inputAllowed = true;
        [SerializeField] private float navigationCooldown = 0.5f;
        [Header("TURBULENCE CONFIG:")]
        [SerializeField] private float scale = 0.1f;
        [SerializeField] private float amplitude = 0.05f;
        private Vector3 offset = Vector3.zero;
        private Vector3 phase = Vector3.zero;
        private Vector3 shakeOffset = Vector3.zero;
        #endregion

        #region UI
        [SerializeField, MustBeAssigned] private Canvas InspectionUI;
        [SerializeField, MustBeAssigned] private TMP_Text InspectionText;
        [SerializeField, MustBeAssigned] private Canvas NavigationUI;
        [SerializeField, MustBeAssigned] private Button UI_left;
        [SerializeField, MustBeAssigned] private Button UI_right;
        [SerializeField, MustBeAssigned] private UIShake inspectionTextShake;
        [SerializeField, MustBeAssigned] private InputActionGlyphsTable inputActionGlyphsTable;
        private string inspectionRaycastResult = "";

        // Implicit Cursor Control Config:
        [SerializeField] private float usingJoystickThreshold = 0.125f;
        #endregion

        #region INPUT
        [SerializeField, ReadOnly] private bool isInputtingClick = false;
        public UnityEvent OnInput_Use;

        [SerializeField, ReadOnly] private Vector2 input_CursorPosition;
        [SerializeField, ReadOnly] private Vector2 input_JoystickValue;

        // LOCAL
        [SerializeField, MustBeAssigned] private Camera cursorCamera;

        // LOCAL
        [SerializeField, MustBeAssigned] private AudioSFX SFXDeny;

        // LOCAL 
        [SerializeField, ReadOnly] private Vector2 input_MoveValue;

        // LOCAL
        [Header("PAUSE MENU:")]
        [SerializeField] private UIPauseMenu uiPauseMenu;
        [SerializeField, ReadOnly] private bool input_Start_Active = false;
        #endregion

        #region POST-PROCESSING
        [Foldout("Post-processing Config")]
        private byte Foldout_PPConfig;

        [SerializeField] private Image ui_blackout;
        [SerializeField] private Volume volume;
        [SerializeField, MustBeAssigned] private Material matDither;
        private float targetRenderScale;
        [SerializeField, Multiline(6), ReadOnly] private string rescaleLowResRenderTexture = null;
        private bool lowResRenderTextureDestroy = false;
        [SerializeField] RenderTexture lowResRenderTexture;
        [SerializeField] private Canvas lowResUI;

        [EndFoldout]
        private byte EndFoldout_PPConfig;
        #endregion

        #region MISC
        private Vector3 hitPosition;
        #endregion

        #region DEBUG
        [Foldout("DEBUG OPTIONS:")]
        private byte Foldout_UnityEditor;

        [SerializeField, ShowInInspector] public static bool s_debugLog = true;

        [EndFoldout]
        private byte EndFoldout_UnityEditor;
        #endregion
        public static CameraController Instance { get; private set; }

        public void TrySetSingleton()
        {
            if (Instance == this)
            {
                return;
            }

            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Destroy any new instances.
                try
                {
                    Destroy(gameObject.transform.root.gameObject);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void ForceSetSingleton()
        {
            // Destroy existing instance.
            try
            {
                if (Instance != null)
                {
                    Destroy(Instance.transform.root.gameObject);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // Assign new instance.
            Instance = this;
        }

        [Temp]
        public void ResetLerpSpeed()
        {
            lerpSpeed = 0.2f;
        }

        private float lerpSpeed { get => lerpSpeed_; set => lerpSpeed_ = value; }

        public float LerpSpeed { get => lerpSpeed; set => lerpSpeed = value; }

        public bool AllowCursorBias { get => allowCursorBias; set => allowCursorBias = value; }

        private YieldInstruction CamWait()
        {
            if (SmoothCamera)
            {
                return null;
            }
            return YieldOps.FixedUpdate;
        }
        public Camera ThisCamera => thisCamera;
        public void SetFieldOfView(float _verticalFOV)
        {
            thisCamera.fieldOfView = _verticalFOV;
            cursorCamera.fieldOfView = _verticalFOV;
        }

        public void SetHorizontalFieldOfView(float _horizontalFOV)
        {
            SetFieldOfView(Camera.HorizontalToVerticalFieldOfView(_horizontalFOV, ThisCamera.aspect));
        }

        public bool IncludeShakeOffset { get => includeShakeOffset; set => includeShakeOffset = value; }

        /// <summary>
        /// Sets up look tracking coroutine for the primary camera.
        /// </summary>
        /// <param name="_lookAtPoint"></param>
        /// <param name="_lookFromPoint"></param>
        /// <param name="_fov"></param>
        /// <param name="_cameraLightFollowCamera"></param>
        /// <param name="_includeShakeOffset"></param>
        /// <param name="uninterruptable">The player's view navigation (left/right) is ignored until the next look.</param>
        public void LookAtPoint(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _fov = 70f, bool _cameraLightFollowCamera = false, bool _includeShakeOffset = false, bool uninterruptable = false)
        {
            lookUninterruptable = uninterruptable;
            if (cameraTrackingCoroutine != null)
            {
                StopCoroutine(cameraTrackingCoroutine);
            }
            cameraTrackingCoroutine = StartCoroutine(LookAtPoint_RT(_lookAtPoint, _lookFromPoint, _fov, _cameraLightFollowCamera, _includeShakeOffset));
        }

        private IEnumerator LookAtPoint_RT(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _fov, bool _cameraLightFollowCamera, bool _includeShakeOffset)
        {
            includeShakeOffset = _includeShakeOffset;
            while (true)
            {
                LerpToPoint(_lookAtPoint, _lookFromPoint, _fov, _cameraLightFollowCamera);
                yield return CamWait();
            }
        }

        private void LerpToPoint(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _fov, bool _cameraLightFollowCamera)
        {
            if (thisCamera == null)
            {
                thisCamera = GetComponent<Camera>();
            }

            transform.position = Vector3.Lerp(transform.position, _lookFromPoint + (includeShakeOffset ? shakeOffset : Vector3.zero), lerpSpeed);

            if (_cameraLightFollowCamera)
            {
                cameraLight.transform.position = Vector3.Lerp(cameraLight.transform.position, transform.position, lerpSpeed);
            }

            Vector3 lookAtRef = (_lookAtPoint - transform.position) + (includeShakeOffset ? shakeOffset : Vector3.zero);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookAtRef, Vector3.up), lerpSpeed);
            SetFieldOfView(Mathf.Lerp(thisCamera.fieldOfView, CameraOps.GetCorrectedVFOV(_fov, thisCamera.aspect, baseAspect), lerpSpeed));
        }

        public void LookAtPointSmoothDamp(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _smoothTime, float _fov = 70f, bool _cameraLightFollowCamera = false, bool _includeShakeOffset = false)
        {
            if (cameraTrackingCoroutine != null)
            {
                StopCoroutine(cameraTrackingCoroutine);
            }
            cameraTrackingCoroutine = StartCoroutine(LookAtPointSmoothDamp_RT(_lookAtPoint, _lookFromPoint, _smoothTime, _fov, _cameraLightFollowCamera, _includeShakeOffset));
        }

        private IEnumerator LookAtPointSmoothDamp_RT(Vector3 _lookAtPoint, Vector3 _lookFromPoint, float _smoothTime, float _fov, bool _cameraLightFollowCamera, bool _includeShakeOffset)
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

        private void LerpToPointSmoothDamp(Vector3 _lookAtPoint, Vector3 _lookFromPoint, ref Vector3 _velocity, float _smoothTime, float _fov, bool _cameraLightFollowCamera)
        {
            if (thisCamera == null)
            {
                thisCamera = GetComponent<Camera>();
            }

            transform.position = Vector3.SmoothDamp(transform.position, _lookFromPoint + (includeShakeOffset ? shakeOffset : Vector3.zero), ref _velocity, _smoothTime);

            if (_cameraLightFollowCamera)
            {
                cameraLight.transform.position = Vector3.Lerp(cameraLight.transform.position, transform.position, lerpSpeed);
            }

            Vector3 lookAtRef = (_lookAtPoint - transform.position) + (includeShakeOffset ? shakeOffset : Vector3.zero);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookAtRef, Vector3.up), lerpSpeed);
            transform.rotation = Ops.SmoothDampQuaternion(transform.rotation, Quaternion.LookRotation(lookAtRef, Vector3.up), ref smoothDampRotationVelocity, _smoothTime);
            SetFieldOfView(Mathf.Lerp(thisCamera.fieldOfView, CameraOps.GetCorrectedVFOV(_fov, thisCamera.aspect, baseAspect), lerpSpeed));
        }

        public Camera CurrentRefCamera => currentRefCamera;

        /// <summary>
        /// Sets up tracking coroutine for the primary camera using _refCamera's transform for input.
        /// </summary>
        /// <param name="_refCamera"></param>
        public void LookFromCamera(Camera _refCamera)
        {
            lookUninterruptable = false;
            if (cameraTrackingCoroutine != null)
            {
                StopCoroutine(cameraTrackingCoroutine);
            }
            cameraTrackingCoroutine = StartCoroutine(LookFromCamera_RT(_refCamera));
        }

        private IEnumerator LookFromCamera_RT(Camera _refCamera)
        {
            if (thisCamera == null)
            {
                thisCamera = GetComponent<Camera>();
            }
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

        private void LerpToCamera(Camera _refCamera)
        {
            if (thisCamera == null)
            {
                thisCamera = GetComponent<Camera>();
            }
            transform.position = Vector3.Lerp(transform.position, _refCamera.transform.position + shakeOffset, lerpSpeed);
            transform.rotation = Quaternion.Lerp(transform.rotation, _refCamera.transform.rotation, lerpSpeed);
            Vector2 input = Instance.Input_CursorPosition;
            Vector3 lookAtRef = cursorCamera.ScreenToWorldPoint(new Vector3(input.x, input.y, thisCamera.nearClipPlane)) - transform.position;
            if (allowCursorBias)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookAtRef, Vector3.up), lerpCursorBias);
            }

            Camera refCamera = GetComponent<Camera>();
            SetFieldOfView(Mathf.Lerp(refCamera.fieldOfView, CameraOps.GetCorrectedVFOV(_refCamera, refCamera.aspect, baseAspect), lerpSpeed));
        }

        /// <summary>
        /// Enables cameraLight tracking to allow cameras to drift over scene while the cameraLight stays in back.
        /// </summary>
        /// <param name="_transform"></param>
        public void LerpPrimaryLight(Transform _transform)
        {
            if (primaryLightTrackingCoroutine != null)
            {
                StopCoroutine(primaryLightTrackingCoroutine);
            }
            primaryLightTrackingCoroutine = StartCoroutine(LerpPrimaryLight_RT(_transform));
        }

        private IEnumerator LerpPrimaryLight_RT(Transform _transform)
        {
            while (true)
            {
                cameraLight.transform.position = Vector3.Lerp(cameraLight.transform.position, _transform.transform.position, lerpSpeed);
                yield return CamWait();
            }
        }

        public void LerpSecondaryLight(Light _refLight)
        {
            if (secondaryLightTrackingCoroutine != null)
            {
                StopCoroutine(secondaryLightTrackingCoroutine);
            }
            secondaryLightTrackingCoroutine = StartCoroutine(LerpSecondaryLight_RT(_refLight));
        }

        private IEnumerator LerpSecondaryLight_RT(Light _refLight)
        {
            if (!_refLight)
            {
                yield break;
            }
            while (true)
            {
                LerpSecondaryLightToLight(_refLight);
                yield return CamWait();
            }
        }

        private void LerpSecondaryLightToLight(Light _refLight)
        {
            if (!cameraLightB)
            {
                Debug.LogError("LerpToLight(): cameraLightB is null!", gameObject);
                return;
            }
            if (!_refLight)
            {
                Debug.LogError("LerpToLight(): _refLight is null!", gameObject);
                return;
            }
            cameraLightB.transform.position = Vector3.Lerp(cameraLightB.transform.position, _refLight.transform.position, lerpSpeed);
            cameraLightB.color = Color.Lerp(cameraLightB.color, _refLight.color, lerpSpeed);
            cameraLightB.intensity = Mathf.Lerp(cameraLightB.intensity, _refLight.intensity, lerpSpeed);
            cameraLightB.range = Mathf.Lerp(cameraLightB.range, _refLight.range, lerpSpeed);
        }
        public bool FadeAvatarsByProx
        {
            get => fadeAvatarsByProx;
            set => fadeAvatarsByProx = value;
        }

        public Camera FieldCamera => fieldCamera;

        public void LookAtField(int _playerNumberPOV = -1)
        {
            if (_playerNumberPOV < 0)
            {
                // Our Avatar.
                GameLogic.Instance.LocalClientAIPlayer.CameraToPlayerSeat();
            }
            else
            {
                // Opponent Avatar.
                GameLogic.Instance.AIPlayers[_playerNumberPOV - 1].CameraToPlayerSeat();
            }

            if (fadeAvatarsByProx)
            {
                foreach (AIPlayer ai in GameLogic.Instance.AIPlayers)
                {
                    ai.CinematicRig.FadeAvatarByProximity(GameLogic.Instance.CameraLookAwaitSecs, 0.5f, 0.2f);
                }
            }
            LookFromCamera(fieldCamera);
            LerpPrimaryLight(fieldCamera.transform);
            LerpSecondaryLight(fieldLight);

            string _left = "<\n<color=#00000000>InputGlyph.MovL</color>";
            string _right = ">\n<color=#00000000>InputGlyph.MovR</color>";
            _left = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_left, inputActionGlyphsTable);
            _right = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_right, inputActionGlyphsTable);
            TrySetNewNavButtonText(_left, _right);

            allowCursorBias = true;
            if (InputOps.IsCurrentInputDeviceGamepad())
            {
                input_CursorPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
            }
        }

        public Light UtilityShelfLight => utilityShelfLight;

        public void LookAtUtilityShelf()
        {
            LookFromCamera(utilityShelfCamera);
            LerpPrimaryLight(utilityShelfCamera.transform);
            LerpSecondaryLight(utilityShelfLight);

            string _left = "<\n<color=#00000000>InputGlyph.MovL</color>";
            string _right =
                $"{LocalizationManagerRuntime.LocalizationManager.GetLocalizedString("UI Text", "FIELD", true)}" +
                $"\n<color=#00000000>InputGlyph.MovR</color>";
            _left = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_left, inputActionGlyphsTable);
            _right = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_right, inputActionGlyphsTable);
            TrySetNewNavButtonText(_left, _right);
            allowCursorBias = true;
        }

        public void LookAtExit()
        {
            LookFromCamera(exitCamera);
            LerpPrimaryLight(exitCamera.transform);
            Light lightRef;
            if (ComponentOps.TryGetComponentInChildren<Light>(exitCamera.gameObject, out lightRef))
            {
                LerpSecondaryLight(lightRef);
            }
            else
            {
                DebugOps.Warning($"LookAtExit(): No light source attached to exitCamera! Ignoring.");
            }

            string _left =
                $"{LocalizationManagerRuntime.LocalizationManager.GetLocalizedString("UI Text", "FIELD", true)}" +
                $"\n<color=#00000000>InputGlyph.MovL</color>";
            string _right = $">\n<color=#00000000>InputGlyph.MovR</color>";
            _left = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_left, inputActionGlyphsTable);
            _right = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_right, inputActionGlyphsTable);
            TrySetNewNavButtonText(_left, _right);

            allowCursorBias = true;
            if (InputOps.IsCurrentInputDeviceGamepad())
            {
                input_CursorPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
            }
        }

        [Obsolete("Each UtilityLift has their own CameraRef now.")]
        public Camera UtilityLiftCamera => utilityLiftCamera;

        public void LookStopTracking()
        {
            if (cameraTrackingCoroutine != null)
            {
                StopCoroutine(cameraTrackingCoroutine);
            }
        }

        public void LightStopTracking()
        {
            if (primaryLightTrackingCoroutine != null)
            {
                StopCoroutine(primaryLightTrackingCoroutine);
            }
            if (secondaryLightTrackingCoroutine != null)
            {
                StopCoroutine(secondaryLightTrackingCoroutine);
            }
        }

        public CinematicRig CinematicRig => cinematicRig;

        private void HandleCameraTurbulence()
        {
            if (phase == Vector3.zero)
            {
                phase = new Vector3(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767));
            }
            if (offset == Vector3.zero)
            {
                offset = new Vector3(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767));
            }
            float newX = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale + addScale, amplitude + addAmplitude, offset.x, phase.x);
            float newY = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale + addScale, amplitude + addAmplitude, offset.y, phase.y);
            float newZ = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale + addScale, amplitude + addAmplitude, offset.z, phase.z);
            Vector3 currentOffset = new Vector3(newX, newY, newZ) - Vector3.one * (amplitude + addAmplitude) / 2;
            shakeOffset = currentOffset;
        }

        public void SetTurbulence(float _scale = 0.1f, float _amplitude = 0.05f)
        {
            scale = _scale;
            amplitude = _amplitude;
        }

        public void QuickShake(float _scale = 1026f, float _amplitude = 0.25f, int timef = 30)
        {
            StartCoroutine(QuickShake_RT(_scale, _amplitude, timef));
        }

        private IEnumerator QuickShake_RT(float _scale, float _amplitude, int timef)
        {
            timef = Mathf.Clamp(timef, 2, Int32.MaxValue);
            for (int i = 0; i < timef; i++)
            {
                addScale = _scale * (((float)i) / timef - 1);
                addAmplitude = _amplitude * (((float)i) / timef - 1);
                yield return CamWait();
            }
            addScale = 0;
            addAmplitude = 0;
        }

        public bool InputAllowed =>
            GameLogic.Instance != null &&
            NetworkCustomUtilities.NetworkManagerSingleton != null &&
            GameLogic.Instance.IsClientInputAllowed(GameLogic.Instance.LocalClientId);

        public float NavigationCooldown => navigationCooldown;

        public void SetInputState(bool _use, bool _navigation)
        {
            InspectionUI.gameObject.SetActive(_use);
            NavigationUI.gameObject.SetActive(_navigation);
            ResetButtons();
            if (_use && InputOps.IsCurrentInputDeviceGamepad())
            {
                GamepadAutoTarget();
            }
            else
            {
                inputAllowed = _use;
            }
        }

        public void GetInputState(out bool _use, out bool _navigation)
        {
            _use = inputAllowed;
            _navigation = NavigationUI.gameObject.activeSelf;
        }

        [Unused]
        public void SetInputState_All()
        {
            SetInputState(true, true);
        }
        public void SetInputState_None()
        {
            SetInputState(false, false);
        }
        [Unused]
        public void SetInputState_UseOnly()
        {
            SetInputState(true, false);
        }
        [Unused]
        public void SetInputState_NavigationOnly()
        {
            SetInputState(false, true);
        }
        public void UI_NavLeft()
        {
            if (lookUninterruptable) return;
            ResetButtons();
            SetInputState_None();
            if (currentRefCamera == fieldCamera)
            {
                float angleRef = transform.eulerAngles.y - Mathf.LerpAngle(transform.eulerAngles.y, utilityShelfCamera.transform.eulerAngles.y, lerpSpeed);
                if (angleRef < 0)
                {
                    transform.eulerAngles += Vector3.up * -Mathf.Abs(angleRef);
                }
                LookAtUtilityShelf();
            }
            else if (currentRefCamera == utilityShelfCamera)
            {
                LookAtExit();
            }
            else if (currentRefCamera == exitCamera)
            {
                float angleRef = transform.eulerAngles.y - Mathf.LerpAngle(transform.eulerAngles.y, utilityShelfCamera.transform.eulerAngles.y, lerpSpeed);
                if (angleRef < 0)
                {
                    transform.eulerAngles += Vector3.up * -Mathf.Abs(angleRef);
                }
                LookAtField();
            }
            else
            {
                LookAtField();
            }
            Invoke("SetInputState_All", navigationCooldown);
        }

        public void UI_NavRight()
        {
            if (lookUninterruptable) return;
            ResetButtons();
            SetInputState_None();
            if (currentRefCamera == fieldCamera)
            {
                float angleRef = transform.eulerAngles.y - Mathf.LerpAngle(transform.eulerAngles.y, exitCamera.transform.eulerAngles.y, lerpSpeed);
                if (angleRef > 0)
                {
                    transform.eulerAngles += Vector3.up * Mathf.Abs(angleRef);
                }
                LookAtExit();
            }
            else if (currentRefCamera == utilityShelfCamera)
            {
                float angleRef = transform.eulerAngles.y - Mathf.LerpAngle(transform.eulerAngles.y, fieldCamera.transform.eulerAngles.y, lerpSpeed);
                if (angleRef > 0)
                {
                    transform.eulerAngles += Vector3.up * Mathf.Abs(angleRef);
                }
                LookAtField();
            }
            else if (currentRefCamera == exitCamera)
            {
                LookAtUtilityShelf();
            }
            else
            {
                LookAtField();
            }
            Invoke("SetInputState_All", navigationCooldown);
        }

        public void Nav_QuickPivot()
        {
            if (!GameLogic.Instance.IsLocalClientsTurn())
            {
                return;
            }

            if (Input_MoveValue.x > 0.5f)
            {
                UI_NavRight();
            }
            else if (Input_MoveValue.x < -0.5f)
            {
                UI_NavLeft();
            }
        }
        private void TrySetNewNavButtonText(string _left, string _right)
        {
            UI_left.GetComponentInChildren<Text>(true).text = _left;
            UI_right.GetComponentInChildren<Text>(true).text = _right;
            UI_left.GetComponentInChildren<TextMeshProUGUI>(true).text = _left;
            UI_right.GetComponentInChildren<TextMeshProUGUI>(true).text = _right;
        }

        private void ResetButtons()
        {
            BaseEventData baseEventData = new BaseEventData(EventSystem.current);

            EventTrigger _util_red_1_Trigger = UI_left.GetComponent<EventTrigger>();
            _util_red_1_Trigger.OnDeselect(baseEventData);
            Selectable _util_red_1_Selectable = UI_left;
            _util_red_1_Selectable.OnDeselect(baseEventData);

            EventTrigger _util_red_2_Trigger = UI_right.GetComponent<EventTrigger>();
            _util_red_2_Trigger.OnDeselect(baseEventData);
            Selectable _util_red_2_Selectable = UI_right;
            _util_red_2_Selectable.OnDeselect(baseEventData);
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
            else if (!Utility.HeldUtility.ControllerNav_TryAutoTarget_Locker())
            {
                Utility.HeldUtility.ControllerNav_TryAutoTarget_AcreCard();
            }
            ControllerNav.FallbackTarget_MostRecentControllerNav(cursorCamera, input_CursorPosition);
            UniTaskOps.WaitUntilThenDo
                (() => ControllerNav.currentFocus != null, () => inputAllowed = true, 0.1f, PlayerLoopTiming.Update).Forget();
        }

        public bool ControllerNav_FallbackTarget_EmptyLocker()
        {
            foreach (Locker _locker in GameLogic.Instance.GetCurrentPlayerUtilityShelf().Lockers.FlattenArray())
            {
                if (_locker.StoredUtility == null)
                {
                    if (_locker.ControllerNav.IsControlNavAValidFallbackTarget(Instance.CursorCamera, true))
                    {
                        _locker.ControllerNav.SetControllerFocusToSelf();
                        return true;
                    }
                }
            }
            string _referTo = string.Empty;
            if (Utility.HeldUtility != null)
            {
                _referTo = $" with {Utility.HeldUtility.UtilityType.Colored()}";
            }
            Log($"ControllerNav_FallbackTarget_EmptyLocker(): Unable to find empty Locker to Auto-Target{_referTo}.");
            return false;
        }

        public bool ControllerNav_AutoTarget_MostRecentOccupiedLocker()
        {
            ControllerNav _recentLocker;
            if (!ControllerNav.TryGetMostRecent(GameLogic.Instance.GetPlayerNumberUtilityShelf(GameLogic.Instance.LocalClientPlayerNumber).
                Lockers.FlattenArray().Where(l => l.StoredUtility != null).ToArray().
                Select(l => l.ControllerNav).ToArray(), true, out _recentLocker))
            {
                Log($"ControllerNav_AutoTarget_MostRecentOccupiedLocker(): Unable to find RECENT valid Locker to Auto-Target with EmptyHands.");
                return false;
            }
            _recentLocker.SetControllerFocusToSelf();
            return false;
        }

        private void UpdateInspectionText()
        {
            if (Utility.HeldUtility != null)
            {
                inspectionRaycastResult = Utility.HeldUtility.InspectRaycast();
                LocalizationManagerRuntime.LocalizationManager.TryGetLocalizedString(
                    "Inspection Text", inspectionRaycastResult, ref inspectionRaycastResult, true, true);
                inspectionRaycastResult = InputActionDeviceGlyphs.InjectInputDeviceGlyph(inspectionRaycastResult, inputActionGlyphsTable);
                InspectionText.text = inspectionRaycastResult.Replace("\\n", "\n");
                return;
            }

            if (TryInspectRaycast(true, out IInteractable _interactable))
            {
                inspectionRaycastResult = _interactable.Inspect();
                LocalizationManagerRuntime.LocalizationManager.TryGetLocalizedString(
                    "Inspection Text", inspectionRaycastResult, ref inspectionRaycastResult, true, _interactable.ReportMissingTranslation);
            }
            else
            {
                inspectionRaycastResult = "";
            }
            inspectionRaycastResult = InputActionDeviceGlyphs.InjectInputDeviceGlyph(inspectionRaycastResult, inputActionGlyphsTable);
            InspectionText.text = inspectionRaycastResult.Replace("\\n", "\n");
        }

        private void HandleInspectionTextShake()
        {
            if (InspectionText.text.Contains("<color=#00000000>shake</color>"))
            {
                if (!inspectionTextShake.IsShaking)
                {
                    inspectionTextShake.StartShake();
                }
                return;
            }
            if (inspectionTextShake.IsShaking)
            {
                inspectionTextShake.StopShake();
            }
        }

        public InputActionGlyphsTable InputActionGlyphsTable => inputActionGlyphsTable;

        private bool TryUpdateCurrentInputDeviceType(InputDevice _inputDevice)
        {
            if (DebugConsole.IsOpen)
            {
                return false;
            }
            return InputOps.TryUpdateCurrentInputDeviceType(_inputDevice);
        }

        public void Input_Use(InputAction.CallbackContext _context)
        {
            InputDeviceType _deviceType = InputOps.TryGetInputDeviceType(_context.control.device);
            string _path = _context.control.path;
            if (_deviceType == InputDeviceType.PS && _path.Contains("/buttonEast"))
            {
                return;
            }
            if (_deviceType == InputDeviceType.XBox && _path.Contains("/buttonSouth"))
            {
                return;
            }
            if (_deviceType == InputDeviceType.Keyboard && _path.Contains("/buttonSouth"))
            {
                return;
            }

            if (_context.phase == InputActionPhase.Started)
            {
                isInputtingClick = true;
            }
            if (_context.phase == InputActionPhase.Canceled)
            {
                isInputtingClick = false;
            }

            if (!_context.performed)
            {
                return;
            }
            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            {
                Log($"INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}");
            }
            if (!InputAllowed)
            {
                return;
            }

            // Ignore for UI:
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // Notify OnInput_Use Subscribers:
            // - Stops Hover UI Animations.
            // - ETC.
            OnInput_Use?.Invoke();

            // If Player currently holding a Utility, allow instead for Primary Use action:
            if (Utility.HeldUtility != null)
            {
                Utility.HeldUtility.PrimaryFire();
                return;
            }

            UseRaycast();
        }

        /// <summary>
        /// Raycasts from MAIN CAM. Invoked by Player via Left-Click.
        /// </summary>
        private void UseRaycast()
        {
            if (!Physics.Raycast(cursorCamera.ScreenPointToRay(Instance.Input_CursorPosition), out RaycastHit _hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                // Deny. Nothing was hit.
                SFX_Deny();
                return;
            }
            DEBUG_RenderHitPoint(_hit.point);

            if (_hit.collider == null)
            {
                // Deny. No collider was hit.
                SFX_Deny();
                return;
            }

            if (_hit.collider.gameObject == null)
            {
                // Deny. No collider was hit.
                SFX_Deny();
                return;
            }

            if (!_hit.collider.gameObject.TryGetComponent<IInteractable>(out IInteractable _interactable))
            {
                // Deny. Not Interactable.
                SFX_Deny();
                return;
            }

            if (_interactable.State != UseState.Ready)
            {
                // Deny. Not Ready to Interact.
                SFX_Deny();
                return;
            }

            // Interact.
            _interactable.Use();
        }

        public bool IsInputtingClick()
        {
            return isInputtingClick;
        }

        public Vector2 Input_CursorPosition
        {
            get
            {
                if (!Application.isFocused)
                {
                    return new Vector2(Screen.width / 2f, Screen.height / 2f);
                }
                return input_CursorPosition;
            }
        }

        public void SetCursorToWorldPoint(Vector3 _worldPoint)
        {
            input_CursorPosition = cursorCamera.WorldToScreenPoint(_worldPoint);
        }

        public void Input_Cursor(InputAction.CallbackContext _context)
        {
            if (!_context.performed)
            {
                return;
            }
            input_CursorPosition = _context.ReadValue<Vector2>();
            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            {
                Log($"INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}");
            }
        }

        private bool TryInspectRaycast(bool _mustBeReady, out IInteractable _interactable)
        {
            _interactable = null;
            if (!inputAllowed)
            {
                return false;
            }

            if (!Physics.Raycast(cursorCamera.ScreenPointToRay(Input_CursorPosition), out RaycastHit _hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                return false;
            }

            if (_hit.collider == null)
            {
                return false;
            }

            if (_hit.collider.gameObject == null)
            {
                return false;
            }

            IInteractable _interactableRef = _hit.collider.gameObject.GetComponent<IInteractable>();
            if (_interactableRef == null)
            {
                return false;
            }

            if (_interactableRef.State != UseState.Ready)
            {
                return false;
            }

            _interactable = _interactableRef;
            return true;
        }

        public void Input_TouchCursor(InputAction.CallbackContext _context)
        {
            if (!_context.performed)
            {
                return;
            }
            input_CursorPosition = Touchscreen.current.primaryTouch.position.ReadValue();
            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            {
                Log($"INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}");
            }
        }

        public Vector2 Input_JoystickValue => input_JoystickValue;

        public void Input_CursorJoystick(InputAction.CallbackContext _context)
        {
            input_JoystickValue = _context.ReadValue<Vector2>();
            if (input_JoystickValue.magnitude < usingJoystickThreshold)
            {
                // Ignore input if no input is detected.
                return;
            }

            bool _new = TryUpdateCurrentInputDeviceType(_context.control.device);
            if (_new)
            {
                Log($"INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}");
            }

            if (!InputAllowed)
            {
                return;
            }

            if ((_new && InputOps.IsCurrentInputDeviceGamepad()) || // Input allowed and new input is XBox
                ControllerNav.currentFocus == null || !ControllerNav.currentFocus.enabled || !ControllerNav.currentFocus.gameObject.activeInHierarchy) // Input allowed and no prior XBox input
            {
                // Implicit Gamepad support
                OpsVector2.Direction8 _dir8 = OpsVector2.VectorToDirection(Input_JoystickValue, usingJoystickThreshold);
                ControllerNav.AutoLocateCursorScreenSpaceNeighbor(cursorCamera, _dir8, 90);
            }
        }

        private void Init_GamepadNav()
        {
            ControllerNav.INIT(
                        () => Instance.CursorCamera,
                        () => Instance.Input_JoystickValue,
                        () => Instance.Input_CursorPosition,
                        () => Instance.InputAllowed,
                        () => Instance == null,
                        (Vector3 vec3) => { Instance.SetCursorToWorldPoint(vec3); }
                        );

            GamepadNav.INIT(
                        Instance.CursorCamera,
                        () => Instance.Input_JoystickValue,
                        () => Instance.InputAllowed,
                        () => Instance == null,
                        (Vector3 vec3) => { Instance.SetCursorToWorldPoint(vec3); }
                        );
        }

        public Camera CursorCamera => cursorCamera;

        public static bool CursorCameraExists => Instance != null && Instance.CursorCamera != null;

        public Ray GetCameraRayToCursorPosition()
        {
            return cursorCamera.ScreenPointToRay(Instance.Input_CursorPosition);
        }

        public void SFX_Deny()
        {
            SFXSourcePool.Instance.SpawnSFX(transform.position, SFXDeny);
        }

        public Vector2 Input_MoveValue => input_MoveValue;

        public void Input_Move(InputAction.CallbackContext _context)
        {
            input_MoveValue = _context.ReadValue<Vector2>();

            if (!_context.performed)
            {
                return;
            }
            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            {
                Log($"INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}");
            }
            if (!InputAllowed)
            {
                return;
            }

            // Ignore input while inactive.
            if (!NavigationUI.gameObject.activeInHierarchy)
            {
                return;
            }

            // Locked Input due to DoubleDown Promp:
            if (GameLogic.Instance != null && GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                return;
            }

            // Ignore input while inputs to DevConsole are enabled.
            if (GameConfig.IsDevConsoleEnabled() && DebugConsole.IsOpen)
            {
                return;
            }

            float x = Vector2.Dot(Vector2.right, input_MoveValue);
            if (x > 0.5f)
            {
                UI_NavRight();
            }
            else if (x < -0.5f)
            {
                UI_NavLeft();
            }
        }

        public UIPauseMenu UIPauseMenu => uiPauseMenu;

        /// <summary>
        /// Gets or sets if Pause Menu is allowed to be triggered.
        /// </summary>
        public bool AllowPauseMenu { get => uiPauseMenu.AllowPauseMenu; set => uiPauseMenu.AllowPauseMenu = value; }

        public bool Input_Start_Active => input_Start_Active;

        public void Input_Start(InputAction.CallbackContext _context)
        {
            if (_context.phase == InputActionPhase.Started)
            {
                uiPauseMenu.RestartGame_StartTask();
                input_Start_Active = true;
            }
            if (_context.phase == InputActionPhase.Canceled)
            {
                uiPauseMenu.RestartGame_Canceled();
                input_Start_Active = false;
            }

            if (!_context.performed)
            {
                return;
            }
            if (TryUpdateCurrentInputDeviceType(_context.control.device))
            {
                Log($"INPUT DEVICE CHANGE DETECTED: {_context.control.device.name.Qt().Clrd("#FF5A5A")}");
            }
        }

        public Image UIBlackout => ui_blackout;
        public Volume PPVolume => volume;
        public Material MatDither => matDither;

        private void InitializePostProcessing()
        {
            if (Application.isMobilePlatform)
            {
                QualitySettings.SetQualityLevel(1);
            }
            else
            {
                QualitySettings.SetQualityLevel(0);
            }

            PerformanceManager.Instance.SetRenderScale(1.0f);

            matDither.SetFloat("_DitherSpread", 0.02f);
            matDither.SetFloat("_ColorResolution", 32f);
            matDither.SetVector("_Subtract", new Vector4(2f, 1f, 1f, 0f));
            matDither.SetVector("_Add", new Vector4(2f, 1f, 1f, 0f));

            HandleDynamicResolution(true);
        }

        private void HandleDynamicResolution(bool _forceUpdate = false)
        {
            // INIT: Sync Screen-space cameras aspect:
            if (!cursorCamera.gameObject.activeInHierarchy && cursorCamera.aspect != thisCamera.aspect)
            {
                cursorCamera.ResetAspect();
            }

            targetRenderScale = PerformanceManager.Instance.LowResMode ? (540f / Screen.height) : 1.0f;

            CorrectLowResRenderTextureAspect();

            if (!_forceUpdate && PerformanceManager.Instance.GetRenderScale() == targetRenderScale)
            {
                return;
            }

            PerformanceManager.Instance.SetRenderScale(targetRenderScale);
            matDither.SetFloat("_urpAssetRenderScale", PerformanceManager.Instance.GetRenderScale());
        }

        private void CorrectLowResRenderTextureAspect()
        {
            if (thisCamera.targetTexture == null)
            {
                return;
            }
            rescaleLowResRenderTexture = "";
            rescaleLowResRenderTexture += $"\nthisCamera.targetTexture: ({thisCamera.targetTexture.width} x {thisCamera.targetTexture.height})";
            rescaleLowResRenderTexture += $"\nScreen: ({Screen.width} x {Screen.height})";
            rescaleLowResRenderTexture += $"\n{(float)thisCamera.targetTexture.width / thisCamera.targetTexture.height} = {(float)Screen.width / Screen.height}";

            if (!PerformanceManager.Instance.LowResMode)
            {
                return;
            }
            if (Mathf.Approximately((float)Math.Round((float)thisCamera.targetTexture.width / thisCamera.targetTexture.height, 2), (float)Math.Round((float)Screen.width / Screen.height, 2)))
            {
                return;
            }

            // Rescale LowRes RenderTexture:
            RenderTexture _releaseTexTemp = thisCamera.targetTexture;
            _releaseTexTemp.Release();

            RenderTexture _newRenderTexture = new RenderTexture(Mathf.RoundToInt((float)Screen.width / Screen.height * 540), 540, 8);
            _newRenderTexture.antiAliasing = 1;
            _newRenderTexture.wrapMode = TextureWrapMode.Clamp;
            _newRenderTexture.filterMode = FilterMode.Point;

            thisCamera.targetTexture = _newRenderTexture;
            lowResRenderTexture = _newRenderTexture;

            lowResUI.GetComponentInChildren<RawImage>().texture = _newRenderTexture;
            if (lowResRenderTextureDestroy)
            {
                Destroy(_releaseTexTemp);
            }
            else
            {
                lowResRenderTextureDestroy = true;
            }
            Log($"RescaleLowResRenderTexture(): ({thisCamera.targetTexture.width} x {thisCamera.targetTexture.height})");

            ReToggleLowResModeAsync().Forget();
        }

        private async UniTaskVoid ReToggleLowResModeAsync()
        {
            if (!PerformanceManager.Instance.LowResMode)
            {
                return;
            }
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            PerformanceManager.Instance.ToggleLowResMode();
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            PerformanceManager.Instance.ToggleLowResMode();
        }

        public Canvas LowResUI => lowResUI;

        public void SetLowResMode(bool _active)
        {
            PerformanceManager.Instance.LowResMode = _active;
            SetLowResModeAsync(PerformanceManager.Instance.LowResMode).Forget();
        }

        private async UniTaskVoid SetLowResModeAsync(bool _active)
        {
            if (_active)
            {
                thisCamera.targetTexture = lowResRenderTexture;
                lowResUI.gameObject.SetActive(true);

                await UniTask.WaitForEndOfFrame(this);

                UniTask _rescaleSSCanvasesAndAwait = ForceRescaleWorldSpaceScreenSpaceCanvasesAsync();
                await UniTask.WaitUntil(() => _rescaleSSCanvasesAndAwait.Status.IsCompleted());
                return;
            }

            thisCamera.targetTexture = null;
            lowResUI.gameObject.SetActive(false);
            foreach (Canvas _canvas in gameObject.GetComponentsInChildren<Canvas>(true))
            {
                if (_canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    _canvas.renderMode = RenderMode.ScreenSpaceCamera;
                    _canvas.worldCamera = thisCamera;
                }
            }
        }

        public async UniTask<bool> ForceRescaleWorldSpaceScreenSpaceCanvasesAsync()
        {
            if (!PerformanceManager.Instance.LowResMode)
            {
                return false;
            }
            thisCamera.targetTexture = null;
            var _frame1 = UniTask.WaitForEndOfFrame(this);
            await _frame1;

            foreach (Canvas _canvas in gameObject.GetComponentsInChildren<Canvas>(true))
            {
                if (_canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    _canvas.renderMode = RenderMode.ScreenSpaceCamera;
                    _canvas.worldCamera = cursorCamera;
                }
            }

            var _frame2 = UniTask.WaitForEndOfFrame(this);
            await _frame2;

            foreach (Canvas _canvas in gameObject.GetComponentsInChildren<Canvas>(true))
            {
                if (_canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    _canvas.renderMode = RenderMode.WorldSpace;
                }
            }

            var _frame3 = UniTask.WaitForEndOfFrame(this);
            await _frame3;

            thisCamera.targetTexture = lowResRenderTexture;
            return false;
        }

        public void DecoupleLowResRenderTexture()
        {
            if (!PerformanceManager.Instance.LowResMode)
            {
                return;
            }
            thisCamera.targetTexture = null;
        }

        public void RecoupleLowResRenderTexture()
        {
            if (!PerformanceManager.Instance.LowResMode)
            {
                return;
            }
            thisCamera.targetTexture = lowResRenderTexture;
        }

        private void Awake()
        {
            ForceSetSingleton();

            Init_GamepadNav();
        }

        private void Start()
        {
            InitializePostProcessing();

            InvokeRepeating(nameof(HandleInspectionTextShake), 0f, 1f / 15f);

            if (Instance == this)
            {
                Camera.SetupCurrent(thisCamera);
            }
        }

        private void FixedUpdate()
        {
            if (InputAllowed)
            {
                if (inputAllowed)
                {
                    // Update Inspection UI Text:
                    UpdateInspectionText();
                }
            }

            HandleDynamicResolution();
        }

        private void Update()
        {
            HandleCameraTurbulence();
        }

        private void DEBUG_RenderHitPoint(Vector3 _hitPoint)
        {
            hitPosition = _hitPoint;
        }

        private void OOnGUI()
        {
            string _label = $"<here>";
            GUI.Label(new Rect(Input_CursorPosition.x, Screen.height - Input_CursorPosition.y, 200, 200), _label);
        }

        private void Log(string _message)
        {
            if (!s_debugLog)
            {
                return;
            }
            DebugConsole.FoldedLog(GetType(), _message, gameObject);
        }

        private void LogWarning(string _message)
        {
            if (!s_debugLog)
            {
                return;
            }
            DebugConsole.LogWarning(GetType(), _message, gameObject);
        }
        private void LogError(string _message)
        {
            if (!s_debugLog)
            {
                return;
            }
            DebugConsole.LogError(GetType(), _message, gameObject);
        }

        #region COMMANDS

        #region Command Processes.

        [Command("CameraController", "CMD_HEADER")]
        private static void CmdHeader()
        {
            return;
        }

        [Command("mp_smoothcam", "(Test) Camera movement update ticks scale with framerate.")]
        public static void ProcessCommand_MpSmoothCam()
        {
            string CommandInfo()
            {
                string _commandString = "mp_smoothcam";
                CommandManager.TryGetCommandDesc(_commandString, out string _desc);

                return $"<color=#ff5a5a>\"{_commandString}\"</color>" +
                       $"\n - {_desc}" +
                       $"\n - Usage: <color=#FFFFFF>{_commandString} <true-false></color>\n";
            }

            if (!CommandManager.AnyArgumentProvided())
            {
                DebugConsole.Log(CommandInfo());
                return;
            }

            if (!CommandManager.TryParseNextArg_Bool(out bool _active))
            {
                DebugConsole.LogError("\nERROR: Invalid value!\n");
                DebugConsole.Log(CommandInfo());
                return;
            }

            Instance.SmoothCamera = _active;
            Instance.LerpSpeed = _active ? Instance.lerpSpeed60Hz : 0.2f;
            DebugConsole.Log($"SmoothCamera: {_active.Colored()}\n");
        }

        #endregion
        #endregion
    }
}
