/*
 * Makes an object that the player can inspect and use. Inspect and ForceFocusState set focusState
 * to 2, and each FixedUpdate lowers it by one. On the step from 2 to 1, the prompts and outlines
 * turn on and OnFocus fires. If the object is not inspected again, the next step from 1 to 0 turns
 * them off and fires OnUnfocus. focusState_changeCopy keeps the value at which events last fired,
 * so repeated inspection does not fire them again. Use can mark the object Inactive, plays the
 * assigned sound and raises OnUse.
 */
using UnityEngine;
using UnityEngine.Events;
using XtraOps;
using BraleDor;


public class GenericInteractable : MonoBehaviour, IInteractable, IForceInitialize
{
    //========================================================
    [Header("IForceInitialize")]
    [SerializeField] private bool forceInitialize = true;


    //========================================================
    [Header("AudioSFX")]
    [SerializeField] private AudioSFX use_sfxpath;


    //========================================================
    [Header("IInteractable")]
    [SerializeField] private UseState _state;
    [MultilineAttribute]
    [SerializeField] private string _desc = "";
    [SerializeField] private bool allowUseWhileHoldingUtility;
    [SerializeField] private bool reportMissingTranslation = true;
    [SerializeField] private bool disableOnUse;
    public UnityEvent OnUse;
    public UnityEvent OnFocus;
    public UnityEvent OnUnfocus;
    


    [SerializeField, Tooltip("Time spent being inspected.\n2 = Focus start.\n1 = Focus continue.\n")] 
    private byte focusState;
    [SerializeField] private byte focusState_changeCopy;
    [SerializeField] private GameObject[] promptObjects;
    [SerializeField] private Outline[] outlines;

    bool IForceInitialize.ForceInitialize => forceInitialize;
    bool IForceInitialize.Initialized { get; set; }
    void IForceInitialize.Init()
    {
        // The use sound is preloaded at initialization, ahead of the first Use call.
        use_sfxpath.TryPreload();
    }

    public UseState State { get => _state; set => _state = value; }
    public string Desc { get => _desc; set => _desc = value; }
    public bool ReportMissingTranslation => reportMissingTranslation;

    public void Use()
    {
        // Use never reads State itself. With disableOnUse set, it only writes Inactive for
        // whatever code checks State later.
        if (disableOnUse)
            _state = UseState.Inactive;

        // The sound is spawned only when a clip is assigned, so objects without a sound just raise
        // OnUse.
        if (use_sfxpath.audioClip != null)
            SFXSourcePool.Instance.SpawnSFX(transform.position, use_sfxpath);

        OnUse?.Invoke();
    }

    public string Inspect()
    {
        // The value 2 keeps focus only until two fixed steps pass without another Inspect or
        // ForceFocusState call.
        focusState = 2;
        return Desc;
    }

    public bool AllowUseWhileHoldingUtility => allowUseWhileHoldingUtility;

    public byte FocusState => focusState;

    public bool IsFocused => focusState > 0;

    /// <summary>
    /// Preferred if the Interactable never stops being inspected.
    /// </summary>
    public void ForceFocusState()
    {
        focusState = 2;
    }

    /// <summary>
    /// With bypass set, the change-copy is matched to the new value. Setting 0 this way leaves both
    /// at 0, so no OnUnfocus fires and the prompts keep their current state.
    /// </summary>
    public void SetFocusState(byte _value, bool _bypassEvents)
    {
        focusState = _value;
        if (_bypassEvents)
        {
            focusState_changeCopy = focusState;
        }
    }

    [Unused]
    void HandlePrompts()
    {
        // this is probably not needed anymore because outlines

        if (focusState > 1)
        {
            focusState--;
            for (int i = 0; i < promptObjects.Length; i++)
            {
                promptObjects[i].SetActive(true);
            }
            foreach (Outline outline in outlines)
            {
                outline.enabled = true;
            }
        }
        else if (focusState > 0)
        {
            focusState--;
            for (int i = 0; i < promptObjects.Length; i++)
            {
                promptObjects[i].SetActive(false);
            }
            foreach (Outline outline in outlines)
            {
                outline.enabled = false;
            }
        }
    }

    void HandleFocusingEvents()
    {
        if (focusState > 1)
        {
            focusState--;

            // Example: after Inspect, the state is 2 and the copy is 0. The step lowers the state
            // to 1, which differs from the copy, so focus turns on once and the copy becomes 1.
            // Inspecting again returns to 2, then 1, which equals the copy, so nothing fires.
            if (focusState_changeCopy != focusState)
            {
                for (int i = 0; i < promptObjects.Length; i++)
                {
                    promptObjects[i].SetActive(true);
                }
                for (int i = 0; i < outlines.Length; i++)
                {
                    outlines[i].enabled = true;
                }

                OnFocus?.Invoke();

                focusState_changeCopy = focusState;
            }
        }
        else if (focusState > 0)
        {
            focusState--;

            if (focusState_changeCopy != focusState)
            {
                for (int i = 0; i < promptObjects.Length; i++)
                {
                    promptObjects[i].SetActive(false);
                }
                for (int i = 0; i < outlines.Length; i++)
                {
                    outlines[i].enabled = false;
                }

                OnUnfocus?.Invoke();

                focusState_changeCopy = focusState;
            }
        }
    }

    /// <summary>
    /// Focus decays per physics step, not per rendered frame, so inspection has to be repeated at
    /// least as often as FixedUpdate runs.
    /// </summary>
    void FixedUpdate()
    {
        HandleFocusingEvents();
    }


}
