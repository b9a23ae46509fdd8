/*
 * Keeps the EventSystem from ever being left with nothing selected. Each frame, Update re-selects
 * a fallback GameObject when the selection is empty, has gone inactive, or is the EventSystem's
 * own GameObject. Each fixed step, FixedUpdate turns UI navigation events off while the
 * application is unfocused. When auto instance handling is on, enabling a forcer takes the static
 * Instance slot and deactivates the previous holder. Disabling it hands the slot back and
 * reactivates that holder, so the forcers form a stack through previousInstance. Two static
 * helpers let other code cache the current Selectable and re-select it later.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Cysharp.Threading.Tasks;
using TMPro;
using VInspector;
using MyBox;
using XtraOps;

/// <summary>
/// The UISelectionForcer maintains an active selection so that the currently selected GameObject is never null. This is important when using a controller(Xbox/Playstation).
/// </summary>
[OutdatedAttribute("SYNCED!")]
public class UISelectionForcer : MonoBehaviour
{
    #region [[ UNITY EVENT DELEGATES ]]

    #endregion
    #region [[ STATIC MEMBERS ]]
    /// <summary>
    /// Written only by TakeControl and ReturnControl, and those run only while
    /// useAutoInstanceHandling is true on the instance being enabled or disabled.
    /// </summary>
    [ShowInInspector, VInspector.ReadOnly] public static UISelectionForcer Instance { get; private set; }
    #endregion
    #region ====[[ PUBLIC MEMBERS ]]====
    [SerializeField, Tooltip("New instances will automatically take control from the current instance, keeping only one active at a time. Useful for automatically letting a new SelectionForcer take over when its canvas is activated.")]
    private bool useAutoInstanceHandling = false;
    /// <summary>
    /// Link to the forcer to restore on disable. Nested takeovers chain through this field: each
    /// forcer points to the one it replaced.
    /// </summary>
    [SerializeField, MyBox.ReadOnly, Tooltip("The Instance that this instance took control from. This instance will return control OnDisable")] private UISelectionForcer previousInstance = null;
    [SerializeField, MustBeAssigned, Tooltip("Acts as a fallback selectable when nothing is selected, prevents player navigation from being stranded if they don't have a pointer.")]
    private GameObject defaultSelection;
    /// <summary>
    /// Last non-null selection seen by ForceSelection. It can go stale, so it is checked for
    /// activeInHierarchy each frame.
    /// </summary>
    [SerializeField] private GameObject _previousSelection = null;
    [SerializeField, Tooltip("Selectable to navigate to in any direction.")]
    private Selectable navigationTarget = null;
    [SerializeField]
    private bool selectNavTargetOnEnable = false;
    [SerializeField]
    private bool selectNavTargetOnEnable_GamepadOnly = false;
    [ShowInInspector, VInspector.ReadOnly]
    private static Selectable selected = null;

    [VInspector.Foldout("DEBUG OPTIONS")]
    private byte f_do;
    [VInspector.EndFoldout]
    private byte ef_do;

    #endregion
    #region ====[[ PRIVATE MEMBERS ]]====
    [Tooltip(
"For some reason, whenever the application is no longer focused, but a Gamepad is connected," +
"the EventSystem will constantly send \"Up\" navigation events in the UI entirely on its own.\n"+
"This fix should disable the Current EventSystem whenever the application is unfocused.")]
    [SerializeField] private bool disableEventSystemUINavEventsOnAppUnfocus = true;
    #endregion

    #region ====[[ UNTIY METHODS ]]====
    private void Update() => ForceSelection();
    private void FixedUpdate() => GamepadUINav_Hotfix();
    /// <summary>
    /// TakeControl runs before the navigation target is selected, so Instance already points here
    /// when the selection changes. navigationTarget must be assigned whenever
    /// selectNavTargetOnEnable is on.
    /// </summary>
    private void OnEnable()
    {
        if (useAutoInstanceHandling)
            TakeControl();

        if (selectNavTargetOnEnable)
        {
            if (selectNavTargetOnEnable_GamepadOnly)
            {
                if (InputOps.IsCurrentInputDeviceGamepad())
                    navigationTarget.Select();
            }
            else
            {
                navigationTarget.Select();
            }
        }
    }
    private void OnDisable()
    {
        if (useAutoInstanceHandling)
            ReturnControl();
    }
    #endregion


    #region ====[[ CONTROL ]]====
    /// <summary>
    /// The flag is cleared before SetActive(false), so OnDisable skips ReturnControl. The previous
    /// instance then stays inactive and keeps the Instance slot pointing here.
    /// </summary>
    public void DeactivateWithoutFallback()
    {
        useAutoInstanceHandling = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The flag is set before SetActive(true), so OnEnable calls TakeControl. This forcer then
    /// displaces the current Instance and can hand control back when it is disabled.
    /// </summary>
    public void ActivateWithFallback()
    {
        useAutoInstanceHandling = true;
        gameObject.SetActive(true);
    }
    #endregion
    #region ====[[ HANDLERS ]]====
    /// <summary>
    /// The order of checks matters. A null selection falls back at once, but _previousSelection
    /// keeps the old object. The inactive check then covers a remembered object that has since been
    /// hidden.
    /// </summary>
    private void ForceSelection()
    {
        var newSelection = EventSystem.current.currentSelectedGameObject;

        if (newSelection != null)
            _previousSelection = newSelection;

        if (newSelection == null)
            EventSystem.current.SetSelectedGameObject(defaultSelection);

        if (_previousSelection == null)
        {
            DebugOps.Warning("[WARNING] '_previousSelection' is null!", null);
            return;
        }

        if (!_previousSelection.activeInHierarchy)
        {
            EventSystem.current.SetSelectedGameObject(defaultSelection);
            _previousSelection = defaultSelection;
        }

        // Covers the case where the EventSystem's own GameObject ended up selected, which gives no
        // navigable target.
        if (_previousSelection == EventSystem.current.gameObject)
            EventSystem.current.SetSelectedGameObject(defaultSelection);
    }
    /// <summary>
    /// Instance is set to this before the old holder is deactivated. The old holder's OnDisable
    /// then finds Instance is not itself, so its ReturnControl returns early and cannot take the
    /// slot back.
    /// </summary>
    private void TakeControl()
    {
        if (Instance == this)
            return;

        if (Instance != null)
        {
            previousInstance = Instance;
            Instance = this;
            previousInstance.gameObject.SetActive(false);
        }
        Instance = this;
    }
    /// <summary>
    /// Returns only when this forcer still holds Instance. Instance is reassigned before
    /// SetActive(true), so the reactivated forcer's TakeControl sees itself as Instance and keeps
    /// its own previousInstance link.
    /// </summary>
    private void ReturnControl()
    {
        if (previousInstance == null)
            return;

        if (previousInstance == this)
            return;

        if (Instance != this)
            return;

        Instance = previousInstance;

        Instance.gameObject.SetActive(true);
    }
    private void GamepadUINav_Hotfix()
    {
        if (!disableEventSystemUINavEventsOnAppUnfocus)
            return;

        if (EventSystem.current == null)
            return;

        // Called every fixed step, so navigation events turn back on as soon as focus returns.
        EventSystem.current.sendNavigationEvents = Application.isFocused;
    }


    public void OnClick() => EventSystem.current.SetSelectedGameObject(defaultSelection);
    #endregion

    #region ====[[ ACCESSORS ]]====
    /// <summary>
    /// Returns true whenever something is selected, even if that object has no Selectable. In that
    /// case both the out value and the cache are null.
    /// </summary>
    public static bool TryCacheCurrentSelectable(out Selectable _selectable)
    {
        _selectable = null;

        if (EventSystem.current == null)
            return false;

        if (EventSystem.current.currentSelectedGameObject == null)
        {
            selected = null;
            return false;
        }

        selected = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
        _selectable = selected;
        return true;
    }
    /// <summary>
    /// Fails when there is no EventSystem or nothing was cached. Caching an empty selection clears
    /// the cache, so a later restore returns false.
    /// </summary>
    public static bool TryRestoreCachedSelectable()
    {
        if (EventSystem.current == null)
            return false;

        if (selected == null)
            return false;

        selected.Select();

        return true;
    }
    #endregion
}
