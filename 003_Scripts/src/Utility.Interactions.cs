/*
 * Holdable utility item that the player aims at world objects through a camera-to-cursor raycast.
 * PrimaryFire takes the object under the cursor and hands it to UtilityFunction. That method sends
 * acre cards to a routine chosen by UtilityType, and tries anything else as a shelf slot, then a
 * generic interactable, then a discard bin, in that order. InspectRaycast follows a similar order
 * to build the hover text shown before firing. Per-item settings are read from string keys through
 * the TryGetMetaData family. The hatchet and bear-trap routines are coroutines that lock player
 * input and wait on cinematic or animation progress before discarding the held item.
 */
using System.Threading;
using ZaltaTix;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using XtraOps;
using BraleDor;
using MyBox;
using VInspector;

[Outdated("SYNCED")]
public partial class Utility : MonoBehaviour, BraleDor.IInteractable
{
    private CancellationToken ctod;
    public CancellationToken CTOD{ get { CancellationToken _ = ctod; return ctod; }}

    #region IINTERACTABLE
    
    [Header("IInteractable")]
    [SerializeField]
    private UseState _state;
    public UseState State { get => _state; set => _state = value; }

    [Tooltip("Utility will change description depending on the difficulty chosen.")]
    [SerializeField]
    private bool hasUniqueDifficultyDesc;
    
    /// <summary>
    /// Marker field paired with EndFoldout_Utility below; the serialized fields declared between
    /// the two are grouped under one inspector foldout.
    /// </summary>
    [Foldout(nameof(Utility))]
    private byte Foldout_Utility;
    
    [SerializeField]
    private UtilityType utilityType;
    
    public string Desc { get => _desc; set => _desc = value; }
    
    public bool ReportMissingTranslation => reportMissingTranslation;
    /// <summary>
    /// State moves to Hold only when TryHold succeeds; on failure the current state is left as it
    /// was.
    /// </summary>
    public void Use()
    {
        if (TryHold())
        {
            _state = UseState.Hold;
        }
    }
    public string Inspect()
    {
        return Desc;
    }
    
    /// <summary>
    /// Appends a newline plus the metadata text for the current difficulty (difficultyDescFair,
    /// difficultyDescNormal or difficultyDescPity). Each call appends another line. A missing key
    /// leaves Desc unchanged, and any difficulty value other than these three adds nothing.
    /// </summary>
    private void InitializeDifficultyDesc()
    {
        if (!hasUniqueDifficultyDesc) return;

        string _tmpTxt = "";
        
        switch (GameLogic.Instance.CurrentDifficulty)
        {
            case GameLogic.Difficulty.Fair:
                if (TryGetMetaData("difficultyDescFair",out _tmpTxt))
                {
                    Desc = Desc + "\n" + _tmpTxt; 
                }
                break;
            
            case GameLogic.Difficulty.Normal:
                if (TryGetMetaData("difficultyDescNormal",out _tmpTxt))
                {
                    Desc = Desc + "\n" + _tmpTxt; 
                }
                break;
            
            case GameLogic.Difficulty.Pity:
                if (TryGetMetaData("difficultyDescPity",out _tmpTxt))
                {
                    Desc = Desc + "\n" + _tmpTxt; 
                }
                break;
        }
    }
    #endregion
    
    /// <summary>
    /// Hover text returned by InspectRaycast when the cursor is over an acre card that passes
    /// Validate_AcreCardInspection.
    /// </summary>
    [SerializeField] [Multiline] private string desc_acreCard;
    [Tooltip("Utility will only react with GenericInteractables containing this string.")] [Multiline]
    [SerializeField]
    private string validDesc;

    [Tooltip("Text to display once a valid GenericInteractable has been found.")] [Multiline]
    [SerializeField]
    private string validDescInspectText;

    /// <summary>
    /// When set, InspectRaycast uses Validate_DescV2 and its validDesc_1/altDesc_1 and
    /// validDesc_2/altDesc_2 metadata pairs instead of the validDesc substring test.
    /// </summary>
    [Tooltip("Use Utility.MetaData instead to validate and trigger alternate interactions.")]
    [SerializeField]
    private bool metaDataInspectValidation;
    
    [SerializeField] private bool allowUseDuringDeliveries;
    
    [EndFoldout]
    private byte EndFoldout_Utility;
    
    public UtilityType UtilityType => utilityType;
    
    public UtilityType UtilityTypeSwitch => utilityType;
    
    public bool AllowStorage => allowStorage;
    
    [SerializeField]
    [Header("Holding")]
    private Vector3 PovLocalPosition;
    [SerializeField] private Vector3 PovRotation;
    private Coroutine holdingCoroutine;

    [Header("Burnaway Cinematic")]
    [SerializeField] private bool burnDiscard;
    [SerializeField] private GameObject mainModel;
    [SerializeField] private GameObject burnawayModel;
    [SerializeField] private float startingBurnProgress;
    [SerializeField] private AudioSFX sfxBurnaway;
    [SerializeField] private bool useNewBurnFunc;
    [SerializeField] private Material burnMatRef;
    /// <summary>
    /// The hatchet routine waits until this system has no live particles before it discards the
    /// utility.
    /// </summary>
    [SerializeField] private ParticleSystem embersVFX;
    
    [Header("Use Cinematic")]
    [SerializeField] private Vector3 PovUsePositionOffset;
    [SerializeField] private Vector3 PovUseRotationOffset;
    /// <summary>
    /// Added to the target card's world position to give where the hatchet comes to rest;
    /// BuriedRotation is applied as absolute Euler angles, not an offset.
    /// </summary>
    [SerializeField] private Vector3 BuriedPositionOffset;
    [SerializeField] private Vector3 BuriedRotation;
    
    [Header("AI Use Cinematic")]
    [SerializeField] private Vector3 AIUsePositionOffset;
    [SerializeField] private Vector3 AIUseRotationOffset;
    [SerializeField] private Vector3 AIBuriedPositionOffset;
    [SerializeField] private Vector3 AIBuriedRotation;
    
    [SerializeField][Separator("Materialization Cinematic")]
    private bool seperator_MaterializationCinematic;
    [Header("Materialization Cinematic")]
    [SerializeField]
    private AudioSFX materializeSFX;
    [SerializeField]
    private Renderer renderer;
    
    [Header("AI Use Cinematic Params")]
    [SerializeField] private Vector3 _lookFromLocalPoint;
    
    [Header("VFX")]
    [SerializeField] private ParticleSystem[] _particleSystems;
    [SerializeField] private GameObject[] additionalObjects;
    /// <summary>
    /// The hatchet routine plays entries 1 and 2, so this array needs at least three elements for
    /// hatchets.
    /// </summary>
    [SerializeField] private AudioSFX[] audioSFXes;
    
    public BooleanEvent OnUtilityFunctionComplete;

    public void PrimaryFire()
    {
        if (RaycastHitGameObject(out GameObject _go))
        {
            UtilityFunction(_go);
        }
    }
    
    /// <summary>
    /// Returns false with a null out value when nothing is hit. The hit is read from the collider's
    /// GameObject, not the rigidbody's.
    /// </summary>
    private bool RaycastHitGameObject(out GameObject _gameObject)
    {
        _gameObject = null;
        
        // The ray has unlimited length and ignores trigger colliders. The mask ~(1<<2) includes
        // every layer except layer 2, Unity's built-in Ignore Raycast layer.
        if(!Physics.Raycast(NewPlayerController.Instance.GetCameraRayToCursorPosition(), out RaycastHit hit,
            Mathf.Infinity, ~(1<<2), QueryTriggerInteraction.Ignore)) return false;
        
        if (hit.collider == null) return false;
            
        if(hit.collider.gameObject == null) return false;
            
        _gameObject = hit.collider.gameObject;
        
        return true;
    }
    
    /// <summary>
    /// An empty string means there is no prompt. Checks run in this order: input allowed, raycast
    /// hit, AcreCard, ShelfSlot, then GenericInteractable. The first component found decides the
    /// result, so a shelf slot never falls through to the generic checks.
    /// </summary>
    public string InspectRaycast()
    {
        if (!NewPlayerController.Instance.InputAllowed) return ""; 
        
        if (!RaycastHitGameObject(out GameObject _go)) return "";
        
        AcreCard _acreCard = _go.GetComponent<AcreCard>();
        
        if (_acreCard != null)
        {
            // The card only gets focus and the prompt when this utility type can act on it; for a
            // crowbar, validation always fails here.
            if (!Validate_AcreCardInspection(_acreCard)) return "";
            _acreCard.ForceFocusState();
            return desc_acreCard;
        }

        ShelfSlot _shelfSlot = _go.GetComponent<ShelfSlot>();
        if (_shelfSlot != null)
        {
            _shelfSlot.Inspect();
            if (_shelfSlot.IsLocked)
            {
                // The glyph name sits inside a color tag whose alpha byte is zero, so it renders
                // invisible while still taking up its space before "Break open".
                string desc = "LOCKER" + "\n" + "<color=#00000000>" + "InputGlyph.Use" + "</color> " + "Break open";

                if (utilityType == UtilityType.Crowbar)
                {
                    // desc is passed by ref, so the crowbar check can replace the default locker
                    // prompt.
                    Validate_Crowbar(_shelfSlot, ref desc);
                }
                
                else
                {
                    desc = "-LOCKED-" + "\n\n" + "Cannot store utility!";
                }
                
                return desc;
            }
            
            if (!allowStorage) return "Cannot store!";
            
            // An occupied, unlocked slot gives no prompt.
            if (_shelfSlot.StoredUtility != null) return "";
            
            return desc_locker;
        }
        
        GenericInteractable _hoverGo = _go.GetComponent<GenericInteractable>();

        // Inspect is called on the hovered object only while it is Ready, and it runs whether or
        // not a prompt is returned.
        if (_hoverGo != null && _hoverGo.State == UseState.Ready)
        {
            _hoverGo.Inspect();
        }

        if (metaDataInspectValidation)
        {
            // On a match, the alternate text from metadata is returned instead of
            // validDescInspectText.
            if (_hoverGo != null && Validate_DescV2(_hoverGo, out string _altDesc)) return _altDesc;
        }
        
        else
        {
            if (_hoverGo != null && Validate_Desc(_hoverGo)) return validDescInspectText;
        }

        if (_hoverGo != null && _hoverGo.AllowUseWhileHoldingUtility)
            return _hoverGo.Desc;

        GenericInteractable _go_GI = _go.GetComponent<GenericInteractable>();
        // Discard bins are recognized by "DISCARD UTILITY" in their description, the same test
        // WasItATrashBin uses when firing.
        if (_go_GI != null && _go_GI.Desc.Contains("DISCARD UTILITY"))
        {
            if (!allowDiscard) return "Cannot discard!";
            return _go_GI.Desc;
        }

        return "";
    }

    /// <summary>
    /// Chooses the per-type card check. Crowbar, and any type without a case here, cannot target
    /// acre cards. For example, a Hatchet goes to Validate_Hatchet, while X_Key falls through to
    /// false.
    /// </summary>
    private bool Validate_AcreCardInspection(AcreCard _acreCard)
    {
        if(_acreCard == null) return false;
        
        switch (UtilityTypeSwitch)
        {
            case UtilityType.X_BearTrap:
                return Validate_BearTrap(_acreCard);
            
            case UtilityType.Hatchet:
                return Validate_Hatchet(_acreCard);
            
            
            case UtilityType.Spyglass:
                return Validate_Spyglass(_acreCard);
            
            
            case UtilityType.Water:
                return Validate_Water(_acreCard, false);
            
            case UtilityType.Crowbar:
                return false;
            
            case UtilityType.Arson:
                return Validate_Arson(_acreCard);
        }

        return false;
    }
    
    /// <summary>
    /// A hit on an acre card always returns after the type switch, even for types with no action
    /// there, so the fallbacks and the final deny sound apply only to non-card objects.
    /// </summary>
    private void UtilityFunction(GameObject _go)
    {
        AcreCard _acreCard = _go.GetComponent<AcreCard>();
        if (_acreCard != null)
        {
            switch (UtilityTypeSwitch)
            {
                case UtilityType.X_BearTrap:
                    UtilityFunction_BearTrap(_acreCard);
                    break;

                case UtilityType.Hatchet:
                    UtilityFunction_Hatchet(_acreCard);
                    break;

                case UtilityType.Spyglass:
                    UtilityFunction_Spyglass(_acreCard);
                    break;

                case UtilityType.Water:
                    UtilityFunction_Water(_acreCard);
                    break;

                case UtilityType.Arson:
                    // Arson is the only card action started directly as a coroutine here; the
                    // other types wrap their own coroutine start.
                    StartCoroutine(UtilityFunction_Arson(_acreCard));
                    break;
                
                case UtilityType.X_Key:
                    break;
            }
            return;
        }
        
        if(WasItAShelfSlot(_go)) return;
        
        if(WasItAGenericInteractable(_go)) return;
        // Reached only when WasItAGenericInteractable returns false, so an interactable handled
        // earlier never gets the discard-bin treatment.
        if(WasItATrashBin(_go)) return;

        NewPlayerController.Instance.SFX_Deny();
    }

    /// <summary>
    /// Returns true for every ShelfSlot hit, so UtilityFunction stops there even when the result is
    /// a deny. A crowbar goes to its own function before the storage and lock checks, so it can act
    /// on locked slots.
    /// </summary>
    private bool WasItAShelfSlot(GameObject _go)
    {
        ShelfSlot _ss = _go.GetComponent<ShelfSlot>();

        if (_ss == null) return false;

        if (utilityType == UtilityType.Crowbar)
        {
            UtilityFunction_Crowbar(_ss);
            return true;
        }
        
        if (!allowStorage)
        {
            NewPlayerController.Instance.SFX_Deny();
            return true;
        }
        
        if (_ss.IsLocked)
        {
            NewPlayerController.Instance.SFX_Deny();
            return true;
        }
        
        // Storing happens only when storage is allowed and the slot is unlocked.
        _ss.Cinematic_Store(this);
        
        return true;
    }
    
    /// <summary>
    /// Requires both the "DISCARD UTILITY" description and allowDiscard. Deck and fireman-mask side
    /// effects run before the item is burned away or discarded. The fireman mask sets the
    /// Defeat_Refuse ending only when GameLogic reports GameSet.
    /// </summary>
    private bool WasItATrashBin(GameObject _go)
    {
        GenericInteractable _genericInteractable = _go.GetComponent<GenericInteractable>();
        
        if (_genericInteractable == null) return false;
        
        if (!_genericInteractable.Desc.Contains("DISCARD UTILITY")) return false;

        if (!allowDiscard) return false;

        if (UtilityType == UtilityType.X_Deck)
        {
            Discarded_Deck();
        }

        if (UtilityType == UtilityType.X_FiremanMask)
        {
            if (GameLogic.Instance.GameSet)
            {
                GameLogic.Ending = GameLogic.Endings.Defeat_Refuse;
            }
        }

        if (burnDiscard)
        {
            BurnawayHeldUtility();
        }
            
        else
        {
            DiscardHeldUtility();
        }
        
        return true;
    }

    /// <summary>
    /// Priority is: hatchet alternate interactions, then objects that accept use while a utility is
    /// held, then crowbar alternates, then key, deck or mask actions gated by Validate_Desc.
    /// Anything unmatched plays the deny sound and returns false.
    /// </summary>
    private bool WasItAGenericInteractable(GameObject _go)
    {
        GenericInteractable _genericInteractable = _go.GetComponent<GenericInteractable>();
        
        if (_genericInteractable == null)
        {
            NewPlayerController.Instance.SFX_Deny();
            return false;
        }

        if (utilityType == UtilityType.Hatchet)
        {
            if(CheckAltInteractions_Hatchet(_genericInteractable)) return true;
        }
        
        if (_genericInteractable.AllowUseWhileHoldingUtility)
        {
            _genericInteractable.Use();
            return true;
        }
        
        if (utilityType == UtilityType.Crowbar)
        {
            if(CheckAltInteractions_Crowbar(_genericInteractable)) return true;
        }
        
        if (utilityType == UtilityType.X_Key)
        {
            if(Validate_Desc(_genericInteractable))
            {
                UtilityFunction_Key(_genericInteractable);
                return true;
            }
        }

        if (utilityType == UtilityType.X_Deck)
        {
            if(Validate_Desc(_genericInteractable))
            {
                UtilityFunction_Deck(_genericInteractable);
                return true;
            }
        }
        
        if (utilityType == UtilityType.X_FiremanMask)
        {
            if(Validate_Desc(_genericInteractable))
            {
                UtilityFunction_FiremanMask(_genericInteractable);
                return true;
            }
        }
        
        NewPlayerController.Instance.SFX_Deny();
        return false;
    }
    
    /// <summary>
    /// Passes only for a Ready target whose description contains validDesc. For example, validDesc
    /// "CHEST" matches a target described as "OLD CHEST".
    /// </summary>
    private bool Validate_Desc(GenericInteractable _genericInteractable)
    {
        if (_genericInteractable.State != UseState.Ready) return false;
        // A blank validDesc is rejected here because string.Contains with an empty argument
        // returns true, so any description would otherwise pass.
        if (validDesc == string.Empty) return false;
        if (!_genericInteractable.Desc.Contains(validDesc)) return false;
        
        return true;
    }

    /// <summary>
    /// The out text defaults to the target's own Desc. Pair 1 is tested before pair 2 and the first
    /// match wins. Both keys of a pair must exist, and lookups use the reporting default, so any
    /// missing key is logged.
    /// </summary>
    private bool Validate_DescV2(GenericInteractable _genericInteractable, out string _altDescText)
    {
        _altDescText = _genericInteractable.Desc;
        
        if (_genericInteractable.State != UseState.Ready) return false;

        // Check valid_1
        if (TryGetMetaData("validDesc_1", out string valid_1) &&
            TryGetMetaData("altDesc_1", out string alt_1))
        {
            if (_genericInteractable.Desc.Contains(valid_1))
            {
                _altDescText = alt_1;
                return true;
            }
            
        }
        
        // Check valid_2
        if (TryGetMetaData("validDesc_2", out string valid_2) &&
            TryGetMetaData("altDesc_2", out string alt_2))
        {
            if (_genericInteractable.Desc.Contains(valid_2))
            {
                _altDescText = alt_2;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks up metaData by exact key. On a miss, _result stays string.Empty and an error is logged
    /// unless _reportMissingData is false.
    /// </summary>
    public bool TryGetMetaData(string _key, out string _result, bool _reportMissingData = true)
    {
        _result = string.Empty;
        
        if (!metaData.ContainsKey(_key))
        {
            if (_reportMissingData)
                LogError("TryGetMetaData(" + _key + "): Not Found!", gameObject);
            return false;
        }

        _result = metaData[_key];
        return true;
    }

    public bool TryGetMetaData_Int(string _key, out int _result)
    {
        // A missing key returns with -1. The lookup reports the miss itself and this method logs a
        // second message.
        _result = -1; 
        bool _successful = TryGetMetaData(_key,out string _metaData, true);

        if (!_successful)
        {
            Debug.LogError("TryGetMetaData_Int(): Could not get \"" + _key + "\".", gameObject);
            return false;
        }

        if (!StrOps.TryParseInt(_metaData, out _result))
        {
            Debug.LogError("TryGetMetaData_Int(): Could not parse\"" + _key + "\": \"" + _metaData + "\"", gameObject);
            return false;
        }
        
        
        return true;
    }
    
    public bool TryGetMetaData_Float(string _key, out float _result)
    {
        // _result is passed by ref to the parser, so -1 is the value it starts from.
        _result = -1; 
        bool _successful = TryGetMetaData(_key,out string _metaData, true);

        if (!_successful)
        {
            Debug.LogError("TryGetMetaData_Float(): Could not get \"" + _key + "\".", gameObject);
            return false;
        }

        if (!StrOps.TryParseFloat(_metaData, ref _result))
        {
            Debug.LogError("TryGetMetaData_Float(): Could not parse\"" + _key + "\": \"" + _metaData + "\"", gameObject);
            return false;
        }
        
        
        return true;
    }
    
    public bool TryGetMetaData_Vector3(string _key, out Vector3 _result)
    {
        // Zero vector when the key is missing; otherwise the parser fills it in by ref.
        _result = Vector3.zero; 
        bool _successful = TryGetMetaData(_key,out string _metaData, true);

        if (!_successful)
        {
            Debug.LogError("TryGetMetaData_Vector3(): Could not get \"" + _key + "\".", gameObject);
            return false;
        }

        if (!OpsVector3.TryParseVector3(_metaData, ref _result))
        {
            Debug.LogError("TryGetMetaData_Vector3(): Could not parse\"" + _key + "\": \"" + _metaData + "\"", gameObject);
            return false;
        }
        
        
        return true;
    }

    /// <summary>
    /// Takes a level in decibels. The change is skipped when there is no tutorial instance or a
    /// tutorial sequence is running.
    /// </summary>
    private void MusicVolumeShih(float _db)
    {
        if (!TutorialSequence.Instance) return;
        
        if (TutorialSequence.Instance.AnyOngoingSequence) return; 

        SFXSourcePool.Instance.SetAmgMusicVolume_dB(_db);
    }
    
    private void UtilityFunction_BearTrap(AcreCard _acreCard)
    {
        StartCoroutine(UtilityFunction_BearTrap_RT(_acreCard));
    }
    /// <summary>
    /// Fails while a delivery lift is present, or when the card is burning or is a tower card.
    /// Unlike the hatchet check, it does not look at the card's UseState.
    /// </summary>
    private bool Validate_BearTrap(AcreCard _acreCard)
    {
        if (GameLogic.Instance.IsUtilityLiftPresent)
        {
            Debug.LogError("Items cannot be used during delivery!");
            return false;
        }
        
        if (_acreCard.IsOnFire) return false;
        if (_acreCard.IsTowerCard) return false;
        
        return true;
    }
    private IEnumerator UtilityFunction_BearTrap_RT(AcreCard _acreCard)
    {
        Debug.LogError("UtilityFunction_BearTrap()");

        // Validation runs again at use time because the card or delivery state may have changed
        // since the hover check.
        if (!Validate_BearTrap(_acreCard))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        NewPlayerController.Instance.SetInputState_None();
        _acreCard.CinematicPeer();

        // Polls once per fixed update until the card's peer cinematic ends. Input is restored
        // before the trap is discarded.
        while (_acreCard.IsPeering)
        {
            yield return YieldOps.FixedUpdate;
        }

        NewPlayerController.Instance.SetInputState_All();

        DiscardHeldUtility();
    }
    /// <summary>
    /// AI path skips the cinematic: it discards immediately and reports completion with false.
    /// </summary>
    private IEnumerator AI_UtilityFunction_BearTrap_RT(AcreCard _acreCard)
    {
        Log("AI_UtilityFunction_BearTrap_RT()");
        DiscardHeldUtility();
        AI_UtilityFunctionRoutineComplete(false);
        yield break;
    }

    private void UtilityFunction_Hatchet(AcreCard _acreCard)
    {
        StartCoroutine(UtilityFunction_Hatchet_RT(_acreCard));
    }

    private bool Validate_Hatchet(AcreCard _acreCard)
    {
        if(utilityType != UtilityType.Hatchet) return false;
        if (GameLogic.Instance.IsUtilityLiftPresent) return false;
        if (_acreCard.IsOnFire) return false;
        if (_acreCard.State != UseState.Ready) return false;
        if (_acreCard.IsTowerCard) return false;
        
        return true;
    }
    
    private IEnumerator UtilityFunction_Hatchet_RT(AcreCard _acreCard)
    {
        Log("UtilityFunction_Hatchet()");
        // A failed check plays the deny sound and ends before input is locked.
        if (!Validate_Hatchet(_acreCard))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }
        
            
        CinematicRig _rig = NewPlayerController.Instance.CinematicRig;

        // If either rig metadata key is missing, the routine ends here, before input is disabled
        // or the rig is moved.
        if (!_rig.TryGetMetaData("useHatchet_rootPosition", out Vector3 _useHatchet_PositionOffset)) yield break;
        if (!_rig.TryGetMetaData("useHatchet_rootRotation", out Vector3 _useHatchet_RotationOffset)) yield break;
        
        NewPlayerController.Instance.SetInputState_None();
        
        _rig.transform.position = _useHatchet_PositionOffset;
        _rig.transform.eulerAngles = _useHatchet_RotationOffset;
        
        _rig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero,new Vector3(0,180,0));
        
        _rig.SmoothConstrainToHand(gameObject,PovUsePositionOffset,PovUseRotationOffset);
        // The utility is dropped only after it has been constrained to the rig's hand, so it
        // follows the animation rather than falling.
        DropThisUtility(true);

        _rig.PlayAnimation(1);

        // First waits until the animator has left the state named by AnimationNames[0], so the
        // frame counts below belong to the newly started animation 1.
        while (_rig.Animator.GetCurrentAnimatorStateInfo(0).IsName(_rig.AnimationNames[0]))
        {
            yield return null;
        }
        
        while (_rig.Animator.GetCurrentFrame(0) < 60)
        {
            yield return null;
        }

        // At frame 60 the hatchet is released from the hand constraint so the interpolation below
        // can move it freely.
        _rig.ClearParentConstraintSources(gameObject,true);
        SFXSourcePool.Instance.SpawnSFX(transform.position,audioSFXes[1]);
        
        Vector3 _iPos = transform.position;
        Vector3 _fPos = _acreCard.transform.position + BuriedPositionOffset;

        Vector3 _iRot = transform.eulerAngles;
        Vector3 _fRot = BuriedRotation;
        
        // Interpolation runs over frames 59 to 69 with t = (frame - 59) / 10. For example, frame
        // 64 gives t = 0.5, and the first pass, at frame 60 or later, starts at t of at least 0.1.
        for (int i = 0; (_rig.Animator.GetCurrentFrame(0)-59) < 10; i++)
        {
            Log("cinematicRig.Animator.GetCurrentFrame(0)-60: " + (_rig.Animator.GetCurrentFrame(0)-59));
            float _moveOnMainTrack = (_rig.Animator.GetCurrentFrame(0) - 59f) / 10f;
            transform.position = Ops.ELerpVector3(_iPos, _fPos, _moveOnMainTrack);
            transform.eulerAngles = OpsVector3.LerpAngles(_iRot,_fRot,Ops.ELerp(0,1, _moveOnMainTrack));
            yield return null;
        }

        // Snaps to the exact end pose, since the loop exits before t reaches 1.
        transform.position = _fPos;
        transform.eulerAngles = _fRot;
        SFXSourcePool.Instance.SpawnSFX(transform.position,audioSFXes[2]);
        
        while (_rig.Animator.GetCurrentFrame(0) < 120) 
            yield return null;
        
        // After frame 120 the rig returns to animation 0 and the player's head is released before
        // the camera is aimed at the card.
        _rig.PlayAnimation(0);
        _rig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject, true);
        
        NewPlayerController.Instance.LookAtPoint(_acreCard.transform.position, _acreCard.transform.position + _acreCard.LookFromLocalPoint, 70);
        BurnDiscardUtility(false);

        // Waits burnSpeed fixed updates before the card reacts.
        for (int i = 0; i < burnSpeed; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        
        // StruckByHatchet is set before Use so the card's use logic can see that a hatchet caused
        // it.
        _acreCard.StruckByHatchet = true;
        _acreCard.Use();
        
        while (embersVFX.particleCount > 0)
        {
            yield return null;
        }
        
        DiscardHeldUtility();
    }
}
