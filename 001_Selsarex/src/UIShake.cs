/*
 * Moves a RectTransform's anchored position each fixed step while shaking, adding a noise-driven
 * offset to a stored base position. StartShake and StopShake toggle the shake, recolor the
 * element, and forward the same call to linked UIShakes. StopShake always snaps the target back to
 * the stored base. Tremor is a timed shake whose amplitude is lerped from a given value to zero
 * over a number of fixed steps, after which the previous amplitude is restored. Colors are applied
 * to whichever Image, TextMeshPro or TextMeshProUGUI component sits on this GameObject. Each
 * setter first pushes the color to linked targets that have the same component type.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using XtraOps;
using MyBox;

/*
* UIShake handles a translational UI element-shaking feature.
* Applies transformations in local "coordinate space" to "target" rect-transform
*/
public class UIShake : MonoBehaviour
{
    #region [[ UNITY EVENT DELEGATES ]]

    #endregion
    #region [[ STATIC MEMBERS ]]
    #endregion

    #region ====[[ PUBLIC MEMBERS ]]====
    public Vector3 Amplitude { get => amplitude; set => amplitude = value; }
    #endregion
    #region ====[[ PRIVATE MEMBERS ]]====
    [SerializeField, Header("Turbulence")] private RectTransform ui_target;

    [SerializeField, Tooltip("Disable to prevent the UI element from drifting away.")]
    private bool storePositionOnShake = false;
    /// <summary>
    /// Passed to Ops.GetNoiseWaveY together with time, amplitude, offset and phase for each axis.
    /// </summary>
    [SerializeField] private float scale = 1026f;
    [SerializeField] private Vector3 amplitude = new Vector3(3, 3, 3);
    /// <summary>
    /// offset and phase use Vector3.zero to mean not yet seeded. HandleTurbulence fills them with
    /// random values on first use.
    /// </summary>
    private Vector3 offset = Vector3.zero;
    private Vector3 phase = Vector3.zero;
    private Vector3 shakeOffset = Vector3.zero;
    /// <summary>
    /// Base position that the turbulence offset is added to. It is captured in Awake, and again on
    /// each StartShake when storePositionOnShake is on.
    /// </summary>
    [SerializeField] private Vector3 storedPosition = Vector3.zero;

    [SerializeField] private Vector3 tremorAmplitude = Vector3.zero;
    [SerializeField] private int tremorTicks = 13;

    [SerializeField] private bool isShaking = false;

    [SerializeField, Tooltip("Useful to prevent shaking when button isn't interactable.")]
    private bool onlyShakeWhenSelectableIsInteractable = false;
    [SerializeField, ConditionalField(nameof(onlyShakeWhenSelectableIsInteractable))] private Selectable interactableRef;

    [SerializeField, Tooltip("Useful for preventing continued shaking when navigating back to a previous menu.")]
    private bool stopShakingOnEnable = false;

    [SerializeField] private bool tremorOnEnable = false;

    [SerializeField] private bool setColorOnEnable = false;
    [SerializeField, ConditionalField(nameof(setColorOnEnable), nameof(interactableRef)), Tooltip("Useful for making the Start Color match a Button's color in case said Button changes color when not Interactable.")]
    private bool inheritStartColorFromRef = false;
    [SerializeField, ConditionalField(new[] { nameof(setColorOnEnable), nameof(inheritStartColorFromRef) }, new[] { false, true })] private Color startColor = Color.white;
    [SerializeField] private bool setColorOnStartShake = false;
    [SerializeField, ConditionalField(nameof(setColorOnStartShake), nameof(interactableRef)), Tooltip("When enabled, this will inherit the \"highlighted\" color from the InteractableRef.")]
    private bool inheritShakeColorFromRef = false;
    [SerializeField, ConditionalField(new[] { nameof(setColorOnStartShake), nameof(inheritShakeColorFromRef) }, new[] { false, true })] private Color startShakeColor = Color.white;
    [SerializeField] private bool setColorOnStopShake = false;
    [SerializeField, ConditionalField(nameof(setColorOnStopShake), nameof(interactableRef)), Tooltip("When enabled, this will inherit the \"normal\" color from the InteractableRef.")]
    private bool inheritStopColorFromRef = false;
    [SerializeField, ConditionalField(new[] { nameof(setColorOnStopShake), nameof(inheritStopColorFromRef) }, new[] { false, true })] private Color stopShakeColor = Color.white;

    [SerializeField, Tooltip("List of UIShakes that activate along with this instance. \n*LinkedTargets with any 'SetColors' disabled will inherit this UIShake's color.")]
    private UIShake[] linkedTargets = new UIShake[0];
    #endregion
    #region ====[[ QOL ]]====
    /// <summary>
    /// Uses Unity's object-to-bool conversion, so a missing or destroyed target also skips the
    /// update.
    /// </summary>
    public void HandleTurbulence()
    {
        if (ui_target == false)
            return;

        // The integer Random.Range excludes its upper bound, so each component is in 1..32766. It
        // is therefore never zero and never reseeded.
        if (phase == Vector3.zero)
            phase = new Vector3(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767));

        if (offset == Vector3.zero)
            offset = new Vector3(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767));

        var x = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale, amplitude.x, offset.x, phase.x);
        var y = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale, amplitude.y, offset.y, phase.y);
        var z = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale, amplitude.z, offset.z, phase.z);

        // Half of each amplitude is subtracted from the sampled value. If a sample runs from 0 to
        // amplitude, for example 0..3 with the default amplitude of 3, the offset runs from -1.5
        // to 1.5 around the stored position.
        var turb_offset = new Vector3(x - (amplitude.x / 2f), y - (amplitude.y / 2f), z - (amplitude.z / 2f));
        shakeOffset = turb_offset;

        // The target is set from storedPosition, not from its current position, so offsets do not
        // accumulate from one step to the next.
        ui_target.anchoredPosition3D = storedPosition + turb_offset;
    }
    public void SetTurbulence(float _scale, Vector3 _amplitude)
    {
        scale = _scale;
        amplitude = _amplitude;
    }

    public void StorePosition() => storedPosition = ui_target.anchoredPosition3D;
    public void RestorePosition() => ui_target.anchoredPosition3D = storedPosition;
    #endregion

    #region ====[[ IO ]]====
    public bool IsShaking => isShaking;
    /// <summary>
    /// Position is stored before isShaking is set. With storePositionOnShake on, calling this while
    /// already shaking captures the displaced position as the new base.
    /// </summary>
    public void StartShake()
    {
        if (!IsInteractable())
            return;

        if (storePositionOnShake)
            StorePosition();

        isShaking = true;

        if (setColorOnStartShake)
        {
            // The inherit branches read interactableRef.colors directly, so interactableRef must
            // be assigned when these flags are on.
            if (inheritShakeColorFromRef)
                ApplyColor(interactableRef.colors.highlightedColor);
            else ApplyColor(startShakeColor);
        }

        Linked_StartShake();
    }
    /// <summary>
    /// Position is restored even when not shaking. The stop color is applied only on a real
    /// shaking-to-stopped transition.
    /// </summary>
    public void StopShake()
    {
        RestorePosition();

        if (isShaking)
        {
            if (setColorOnStopShake)
            {
                if (inheritStopColorFromRef)
                    ApplyColor(interactableRef.colors.normalColor);
                else ApplyColor(stopShakeColor);
            }
        }

        isShaking = false;

        Linked_StopShake();
    }
    /// <summary>
    /// Interactability is enforced only when both the option is on and a reference exists. A
    /// missing reference lets the shake run.
    /// </summary>
    private bool IsInteractable()
    {
        if (!onlyShakeWhenSelectableIsInteractable)
            return true;

        if (interactableRef == null)
            return true;

        return interactableRef.IsInteractable();
    }

    public Vector3 TremorAmplitude => tremorAmplitude;
    public int TremorTicks => tremorTicks;
    /// <summary>
    /// Checked because StartCoroutine fails on a disabled behaviour.
    /// </summary>
    public void Tremor(Vector3 _amplitude, int _ticks)
    {
        if (!enabled)
        {
            DebugOps.LogError($"[{StrOps.Colored(GetType())}] This {nameof(UIShake)} is not enabled!", gameObject);
            return;
        }

        StartCoroutine(Tremor_RT(_amplitude, _ticks));
    }
    /// <summary>
    /// The amplitude in effect before the tremor is saved here and restored after StopShake. A
    /// tremor therefore leaves the configured amplitude unchanged.
    /// </summary>
    private IEnumerator Tremor_RT(Vector3 _amplitude, int _ticks)
    {
        var restoreShakeAmplitude = Amplitude;

        StartShake();

        var iAmplitude = _amplitude;
        var fAmplitude = Vector3.zero;

        for (float i = 0; i < _ticks; i++)
        {
            // Divides by _ticks-1 so the last tick reaches zero. With 13 ticks, t goes 0, 1/12, …
            // 12/12, so the amplitude steps from _amplitude down to zero over 13 fixed steps.
            Amplitude = Vector3.Lerp(iAmplitude, fAmplitude, i / (_ticks-1));
            yield return new WaitForFixedUpdate();
        }

        StopShake();
        Amplitude = restoreShakeAmplitude;
    }
    #endregion
    #region ====[[ SETTERS ]]====
    /// <summary>
    /// Uses the reference's disabled color when the button is not interactable, so the start color
    /// matches the button's current state.
    /// </summary>
    private void ApplyStartColor()
    {
        if (inheritStartColorFromRef && interactableRef != null)
        {        
            if (interactableRef.IsInteractable())
                ApplyColor(interactableRef.colors.normalColor);
            else ApplyColor(interactableRef.colors.disabledColor);
        }
        else ApplyColor(startColor);
    }
    /// <summary>
    /// The color is converted to an HTML RGBA string and parsed back by the public setters. Every
    /// component type present on this GameObject is set.
    /// </summary>
    private void ApplyColor(Color _color)
    {
        if (gameObject.GetComponent<Image>() != null)
            SetImageColor("#" + ColorUtility.ToHtmlStringRGBA(_color));
        if (gameObject.GetComponent<TextMeshPro>() != null)
            SetTextColor("#" + ColorUtility.ToHtmlStringRGBA(_color));
        if (gameObject.GetComponent<TextMeshProUGUI>() != null)
            SetTMProUGUIColor("#" + ColorUtility.ToHtmlStringRGBA(_color));
    }
    /// <summary>
    /// Linked targets are updated before this object's own checks, so they still change color even
    /// if this GameObject has no Image or the string fails to parse.
    /// </summary>
    public void SetImageColor(string _hexColor)
    {
        Linked_SetImageColor(_hexColor);

        var image = gameObject.GetComponent<Image>();

        if (image == null)
        {
            Debug.LogError("SetImageColor(): GameObject has no Image component!", gameObject);
            return;
        }

        Color color;

        if(!ColorUtility.TryParseHtmlString(_hexColor, out color))
        {
            Debug.LogError("SetImageColor(): \"_hexColor\" is invalid!", gameObject);
            return;
        }

        image.color = color;
    }
    /// <summary>
    /// Same flow as SetImageColor, for a world-space TextMeshPro component.
    /// </summary>
    public void SetTextColor(string _hexColor)
    {
        Linked_SetTextColor(_hexColor);

        var image = gameObject.GetComponent<TextMeshPro>();

        if (image == null)
        {
            Debug.LogError("SetTextColor(): GameObject has no TMPro.TextMeshPro component!", gameObject);
            return;
        }

        Color color;

        if (!ColorUtility.TryParseHtmlString(_hexColor, out color))
        {
            Debug.LogError("SetImageColor(): \"_hexColor\" is invalid!", gameObject);
            return;
        }

        image.color = color;
    }
    /// <summary>
    /// Same flow as SetImageColor, for a UI TextMeshProUGUI component.
    /// </summary>
    public void SetTMProUGUIColor(string _hexColor)
    {
        Linked_SetTMProUGUIColor(_hexColor);

        var image = gameObject.GetComponent<TextMeshProUGUI>();

        if (image == null)
        {
            Debug.LogError("SetTextColor(): GameObject has no TMPro.TextMeshProUGUI component!", gameObject);
            return;
        }

        Color color;

        if (!ColorUtility.TryParseHtmlString(_hexColor, out color))
        {
            Debug.LogError("SetImageColor(): \"_hexColor\" is invalid!", gameObject);
            return;
        }

        image.color = color;
    }
    #endregion
    #region ====[[ NETWORKING ]]====
    /// <summary>
    /// Each linked target runs its own StartShake, including its interactable check and its own
    /// linked targets, so chains of links shake together.
    /// </summary>
    private void Linked_StartShake()
    {
        foreach (var target in linkedTargets)
            target.StartShake();
    }
    private void Linked_StopShake()
    {
        foreach (var target in linkedTargets)
            target.StopShake();
    }
    /// <summary>
    /// Only targets carrying the matching component are called, which avoids a missing-component
    /// error on each of them.
    /// </summary>
    private void Linked_SetImageColor(string _hexColor)
    {
        foreach (var target in linkedTargets)
            if(target.gameObject.GetComponent<Image>() != null)
                target.SetImageColor(_hexColor);
    }
    private void Linked_SetTextColor(string _hexColor)
    {
        foreach (var target in linkedTargets)
            if (target.gameObject.GetComponent<TextMeshPro>() != null)
                target.SetTextColor(_hexColor);
    }
    private void Linked_SetTMProUGUIColor(string _hexColor)
    {
        foreach (var target in linkedTargets)
            if (target.gameObject.GetComponent<TextMeshProUGUI>() != null)
                target.SetTMProUGUIColor(_hexColor);
    }
    #endregion

    #region ====[[ UNTIY METHODS ]]====
    /// <summary>
    /// Takes the layout position as the shake base before any shake runs. Null links are removed so
    /// the forwarding loops need no null checks.
    /// </summary>
    private void Awake()
    {
        StorePosition();

        linkedTargets = linkedTargets.Where(x => x != null).ToArray();
    }
    /// <summary>
    /// Applies the side effects of a shake that was serialized as already running: stored position,
    /// color and linked targets.
    /// </summary>
    private void Start()
    {
        if (isShaking)
            StartShake();
    }
    private void FixedUpdate()
    {
        if (isShaking)
            HandleTurbulence();
    }
    /// <summary>
    /// The order is stop, then recolor, then tremor. A stop color is overwritten by the start
    /// color, and a tremor starts from the stored position.
    /// </summary>
    private void OnEnable()
    {
        if (stopShakingOnEnable)
            StopShake();

        if (setColorOnEnable)
            ApplyStartColor();

        if (tremorOnEnable)
            Tremor(tremorAmplitude, tremorTicks);
    }
    /// <summary>
    /// Runs in the editor. It removes a self-link and null entries, fills ui_target from this
    /// GameObject's own RectTransform when empty, and warns when the target lives on another
    /// object.
    /// </summary>
    private void OnValidate()
    {
        if (linkedTargets.Contains(this))
            linkedTargets = linkedTargets.Removed(this);

        linkedTargets = linkedTargets.Where(x => x != null).ToArray();

        if (ui_target == null)
        {
            TryGetComponent(out ui_target);
            return;
        }

        if (ui_target.gameObject != gameObject)
            DebugOps.Warning($"[WARNING] {StrOps.Colored(typeof(UIShake))}.ui_target.gameObject is targeted to another GameObject!", gameObject);
    }
    #endregion
}
