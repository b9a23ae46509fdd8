using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using MyBox;
using Unity.Netcode;
using UnityEngine;
using BraleDor;
using XtraOps;
using XtraOps.Types;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static XtraOps.AsyncOps;
#endif

namespace DalmeTia
{
public partial class Utility : NetworkBehaviour, IInteractable
{
    [Header("IInteractable")]
    [SerializeField] private UseState _state;
    private bool goAhead; //Used for interaction blocking while locker cinematic is happening.

    [Header("Utility")]
    [SerializeField] private UtilityType utilityType;

    [CachedResult] private static UtilityType[] legalUtilityTypes_c;

    [Tooltip("Set to prevent this Utility from being used again until reclaimed.")]
    [SerializeField, ReadOnly] private bool used;


    private CancellationToken ctod;

    public CancellationToken CTOD
    {
        get
        {
            return ctod;
        }
    }

    //If using a modulated version, use your original description + _variant + a number to signify the exact variant. Ideally, these strings shouldn't need a comment.

    [SerializeField, Multiline] private string desc_acreCard;

    public UseState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
        }
    }

    public string Desc
    {
        get
        {
            return _desc;
        }
        set
        {
            _desc = value;
        }
    }

    public bool ReportMissingTranslation
    {
        get
        {
            return reportMissingTranslation;
        }
    }


    #region === Initialization ==================================================================== 

    [OverrideLabel("AudioSFXs")]
    [SerializeField] private AudioSFX[] audioSFXes;

    [Header("VFX")]
    [SerializeField] private ParticleSystem[] _particleSystems;
    [SerializeField] private GameObject[] additionalObjects;

    [Header("CROWBAR CONFIG")]
    private bool ignoreStorageState;
    #endregion

    #region === Holding Logic & HeldPOV ================================================================ 

    #region === Configs =======

    [Header("HOLDING LOGIC")]
    [SerializeField] private Vector3 PovLocalPosition;
    [SerializeField] private Vector3 PovRotation;

    #endregion

    #region === Logic =======

    private Coroutine holdingCoroutine;

    [ReadOnly, Separator("¯\\_(ツ)_/¯", false), OverrideLabel(".")]
    [SerializeField] private bool h_holdingLogic;

    [SerializeField] private byte lastKnownOwnerPlayerNumber;

    #endregion
    #endregion

    #region === Burnaway Cinematic ========================================================================

    #region === Configs ========

    [Header("Burnaway Cinematic")]
    [SerializeField] private bool burnDiscard;

    [SerializeField, MustBeAssigned] private GameObject mainModel;
    [SerializeField, MustBeAssigned] private GameObject burnawayModel;
    [SerializeField, MustBeAssigned] private ParticleSystem embersVFX;

    [SerializeField] private float startingBurnProgress;

    [MustBeAssigned, SerializeField] private AudioSFX sfxBurnaway;

    [SerializeField, MustBeAssigned, Tooltip("0 = White \n1 = Red \n2 = Blue \n3 = Green \n4 = Yellow \n5 = Purple")] 
    private Texture2D[] burnColorRamps = new Texture2D[0];

    [SerializeField, MustBeAssigned, Tooltip("0 = White \n1 = Red \n2 = Blue \n3 = Green \n4 = Yellow \n5 = Purple")] 
    private ParticleSystem.MinMaxGradient[] emberColorPairs;

    #endregion
    #endregion

    #region === AI Use Cinematic ==========================================================        

    [Header("AI Use Cinematic")]
    //Cutscene configs- Cannot be IC'd while in use since the running coroutine is seperate from IC's.
    [SerializeField] private Vector3 AIUsePositionOffset;
    [SerializeField] private Vector3 AIUseRotationOffset;
    [SerializeField] private Vector3 AIBuriedPositionOffset;
    [SerializeField] private Vector3 AIBuriedRotation;
    #endregion

    #region === Materialization Cinematic ========================================================

    [Separator("¯\\_(ツ)_/¯", false), ReadOnly, OverrideLabel(".")]
    [SerializeField] private bool h_MatCine;

    [Header("Materialization Cinematic")]
    //For if/when the utility goes unused after spawning for some reason.
    [MustBeAssigned, SerializeField] private AudioSFX materializeSFX;

    [SerializeField] private Renderer renderer;

    [SeparatorAttribute, OverrideLabel("DEBUG PROPERTIES:")]
    [SerializeField] private Config_DebugProperties cfgDBP;
    #endregion


    /// <summary>   Holdover method from Sloppy Acreages. </summary>
    public void Use()
    {
        LocalActionRequest_TryPickup(GameLogic.Instance.LocalClientPlayerNumber);
    }

    public string Inspect()
    {
        //Configurable- return a string for the appropriate card, since the cards and utilities use the same system for their descriptions.
        return Desc;
    }

    #region === UTILITY FUNCTIONS ==================================================================


    /// <summary>   Holdover from SelsarexCmd. </summary>
    [System.Obsolete("Holdover from SelsarexCmd.")]
    public bool InputCommand_TryUtilityFunction(int _value1, int _value2)
    {
        return ValidateRequest_Execute(new MatrixCoordinates(_value1, _value2), 1, true);
    }

    /// <summary>   Tries to interpret the provided config variables as an AcreCard. </summary>
    /// <param name="_acreCard">    [out] Card at the provided position (If valid). </param>
    /// <returns>   True if it succeeds, false otherwise. </returns>
    private bool TryInterpretInputValuesAsAcreCard(int _column, int _row, out AcreCard _acreCard)
    {
        _acreCard = null;

        if (_row < 0)
        {
            //If Row is negative, it means that we are targeting the Graveyard. In that case, Column should be the GRAVEYARD index.
            if (CollectionOps.IsIndexValid(GameLogic.Instance.GraveyardCards, _column))
            {
                _acreCard = GameLogic.Instance.GraveyardCards[_column];
                return true;
            }
            else
            {
                LogError("\nERROR: If _row is less than 0, _column must point to a valid index in the graveyard!");
                return false;
            }
        }
        else
        {
            //If Row is a valid zone, then we are targeting a Field position, and so both _column and _row should be valid zones in the FIELD MATRIX.
            //NOTE: In this context, this should probably always be the case, as long as the format matches the valid input state values in InputDispatcher.

            //Check the coordinates first to see if they are valid, since otherwise this should allow us to return false without needing to access an array at all.
            if (!CollectionOps.AreCoordinatesValid(GameLogic.Instance.FieldCards, _row, _column))
            {
                Log("\nDENIED: Coordinates must point to a position in bounds!");
                return false;
            }
            else
            {
                _acreCard = GameLogic.Instance.FieldCards[_row, _column];
                return true;
            }
        }

    }


    /// <summary>   Tries to interpret the provided config variables as a Locker instance.. </summary>
    /// <param name="_shelfSlot">   [out] The shelf slot (Locker) at the provided position (If valid).
    /// </param>
    /// <returns>   True if it succeeds, false otherwise. </returns>
    private bool TryInterpretInputValuesAsShelfSlot(int _playerNumber, int _lockerIndex, out Locker _shelfSlot)
    {
        _shelfSlot = null;

        int _lockerInstanceIndex = _playerNumber - 1;

        //Check the coordinates first to see if they are valid, since otherwise this should allow us to return false without needing to access an array at all.
        if (_lockerInstanceIndex < 0 || _lockerInstanceIndex >= GameLogic.Instance.PlayerCount)
        {
            LogError($"{nameof(TryInterpretInputValuesAsShelfSlot)}({_playerNumber},{_lockerIndex})| ERROR: First arguement must be a valid player number!");
            return false;
        }

        //Cache the locker array
        Locker[,] _lockers = GameLogic.Instance.GetPlayerIndexUtilityShelf(_lockerInstanceIndex).Lockers;

        if (!CollectionOps.IsFlatIndexValid(_lockers, _lockerIndex))
        {
            LogError($"{nameof(TryInterpretInputValuesAsShelfSlot)}({_playerNumber},{_lockerIndex})| ERROR: Second arguement must be a valid locker index!");
            return false;
        }
        else
        {
            _shelfSlot = CollectionOps.GetElementAtFlatIndex(_lockers, _lockerIndex);
            return true;
        }
    }

    #endregion

    
    #region === Utility Function Methods ====================================================================

    #region === CLIENT METHODS ========================================================================

    #region === DISCARD ACTIONS ====================================================================

    /// <summary> Tries to Discard the held Utility. Includes a check to Validate Turn before execution. 
    /// </summary>
    /// <remarks>   Returns FALSE if Validation fails or if any exceptions are thrown. </remarks>
    /// <returns>   True if it succeeds, false otherwise. </returns>
    public bool InputCommand_TryDiscard()
    {
        // Check if there is a currently active Game Session before going any further.
        if (GameLogic.Instance == null)
        {
            Log($"DENIED: There must be a currently running Game Session!");
            return false;
        }

        // If Validation is disabled, then simply allow the method execution and exit early.
        if (!GameLogic.Instance.D_CL_RequireValidation)
        {
            DiscardUtility();
            return true;
        }

        // Check to ensure that it is currently the player's turn.
        if (!GameLogic.Instance.IsLocalClientsTurn())
        {
            Log($"DENIED: Must be player's turn!");
            return false;
        }

        // Check to ensure we aren't executing an Ongoing Double Down Prompt, in which case USE is
        // not allowed and KEEP / LOSE / BET is supposed to be used instead to bypass the break-even
        // ("Lose 0 Bet") scenario.
        if (GameLogic.Instance.OngoingDoubleDownPrompt)
        {
            Log($"\nDENIED: Cannot discard utility during an ongoing DoubleDownPrompt!");
            return false;
        }

        DiscardUtility();
        return true;
    }


    #endregion

    #region === USE/PICKUP ACTIONS  ====================================================================

    private void LocalActionRequest_TryPickup(int _authorPlayerNumber)
    {
        if (!ValidateRequest_PickupUtility(_authorPlayerNumber)) return;

        RequestGranted_Pickup();
    }

    /// <summary> Validates use/pickup action request for a single client. Intended to be reused elsewhere for serverside validation. <para/>
    /// If validation passes, it is suggested to request the server to update all clients. </summary>
    /// <param name="_authorPlayerNumber">    The author player number. </param>
    /// <returns>   True if it succeeds, false otherwise. </returns>
    public bool ValidateRequest_PickupUtility(int _authorPlayerNumber)
    {
        string funcName = $"P{_authorPlayerNumber}.Utility.{utilityType}.{nameof(ValidateRequest_PickupUtility)}(): ";

        // Check if there is a currently active Game Session before going any further.
        if (GameLogic.Instance == null)
        {
            Log($"{funcName}DENIED: There must be a currently running Game Session!");
            return false;
        }

        // If Validation is disabled, then simply allow the method execution and exit early.
        if (!GameLogic.Instance.D_CL_RequireValidation)
        {
            Log($"{funcName}WARNING: Validation check was bypassed!");
            return true;
        }

        // Check to ensure that it is currently the player's turn.
        if (!GameLogic.Instance.IsPlayersTurn(_authorPlayerNumber))
        {
            Log($"{funcName}DENIED: Must be the player's turn!\n" +
                $"   *CurrentTurnPlayerNumber: {GameLogic.Instance.CurrentTurnPlayerNumber}");
            return false;
        }

        // Check to ensure we aren't executing an Ongoing Double Down Prompt, in which case 
        // all standard actions (Such as Pickup/Use) are not allowed and KEEP / LOSE / BET is 
        // supposed to be used instead to bypass the break-even("Lose 0 Bet") scenario.
        if (GameLogic.Instance.OngoingDoubleDownPrompt)
        {
            Log($"{funcName}DENIED: Cannot use locker during an ongoing DoubleDownPrompt!");
            return false;
        }

        // Check to see if we are already holding an utility.
        if (HeldUtility != null)
        {
            Log($"{funcName}DENIED: Already holding a {HeldUtility.UtilityType}!");
            return false;
        }

        // Validate ownership of this utility. If server, then we will also assert client states.
        int __ownerPlayerNumber = GetOwnerPlayerNumber();

        if (__ownerPlayerNumber != -1 && __ownerPlayerNumber != _authorPlayerNumber)
        {
            if (GameLogic.Instance.Rule_AllowTeamUtilityShare)
            {
                AIPlayer _authorPlyrInstance = GameLogic.Instance.GetPlayerNumberAIPlayer(_authorPlayerNumber);
                AIPlayer _ownerPlyrInstance = GameLogic.Instance.GetPlayerNumberAIPlayer(__ownerPlayerNumber);

                if (_authorPlyrInstance.TeamNumber != _ownerPlyrInstance.TeamNumber)
                {
                    Log($"{funcName}DENIED: This {utilityType.ToString()} " +
                     $"belongs to P{__ownerPlayerNumber}_T{_ownerPlyrInstance.TeamNumber}! " +
                         $"*(P{_authorPlayerNumber}_T{_authorPlyrInstance.TeamNumber})");

                    if (IsServer) SyncUtilityLocation_ServerToClientsRpc(new ulong[] { GameLogic.Instance.CurrentTurnClientId });
                    return false;
                }
            }
            else
            {
                Log($"{funcName}DENIED: This {utilityType.ToString()} belongs to Player {__ownerPlayerNumber}!");
                if (IsServer) SyncUtilityLocation_ServerToClientsRpc(new ulong[] { GameLogic.Instance.CurrentTurnClientId });
                return false;
            }
        }

        // If utility "used" var is True, then that the utility has already been used this round and cannot be used again until reclaimed.
        if (used)
        {
            //Sanity check- this shouldn't happen since the GUI should render closed Lockers unactionable.
            Log($"{funcName}DENIED: This Utility has already been used!");
            return false;
        }
         
        return true;
    }

    /// <summary>   Call only while in effective Authority State! Handles granting the client's Request. </summary>
    /// <remarks> Local method scope for only the player that made the use request earlier. </remarks>
    private void RequestGranted_Pickup()
    {
        _state = UseState.TransitMain;

        TryPickup();
    }

    #endregion

    #region === USE/EXECUTE ACTIONS =========================================================================

    /// <summary>   Action Request for Use. If successful this will result in effects carrying out 
    /// server-side and then RPC'd back to clients.  </summary>
    /// <param name="_matrixCoords">  Coordinates on the field at which the action is requested. </param>
    public void ActionRequest_TryExecute(MatrixCoordinates _matrixCoords, int _authorPlayerNumber)
    {
        //This will always validate/send to the server first. The server will then RPC back to the clients if the request passes.
        if (!ValidateRequest_Execute(_matrixCoords, _authorPlayerNumber, true))
        {
            CameraController.Instance.SFX_Deny();
            return;
        }

        UtilityExecute_ActionRequest_NTCRpc(_matrixCoords);
    }

    /// <summary>   Serverside method to execute the effect after the client's server request for
    ///             AI Players. </summary>
    /// <param name="_matrixCoords">    The coordinates. </param>
    [ServerOnly]
    public void AI_ActionRequest_TryExecute(MatrixCoordinates _matrixCoords, int _authorPlayerNumber)
    {
        NetworkOps.ThrowIfNotServer($"{nameof(AI_ActionRequest_TryExecute)}");

        //This will always validate/send to the server first. The server will then RPC back to the clients if the request passes.
        if (!ValidateRequest_Execute(_matrixCoords, _authorPlayerNumber, true))
        {
            GameLogic.Instance.SFX_Error(); //This is the certified bug sound ;)
            LogError($"CPU_{_authorPlayerNumber} attempted to execute an illegal move! This will likely softlock the game. See logs for more details.");
            return;
        }

        AI_UtilityExecute_ActionRequest_Server(_matrixCoords, _authorPlayerNumber);
    }

    /// <summary>   Validates a CLIENT REQUEST. Only allowed remotely (such as via NTCRPG/ServerRpc) or manually overriden with try-catch blocks.
    /// <para/> Initializes the attempt for the player to determine whether or not they can execute delayed commands.        </summary>
    private bool ValidateRequest_Execute(MatrixCoordinates _matrixCoords, int _authorPlayerNumber, bool _log = false)
    {
        string funcName = $"P{_authorPlayerNumber}.Utility.{utilityType}.{nameof(ValidateRequest_Execute)}({_matrixCoords}): ";

        // Check if there is a currently active Game Session before going any further.
        if (GameLogic.Instance == null)
        {
            if (_log) Log($"{funcName}DENIED: There must be a currently running Game Session!");

            return false;
        }

        // If Validation is disabled, then simply allow the method execution and exit early.
        if (!GameLogic.Instance.D_CL_RequireValidation)
        {
            if (_log) Log($"{funcName}WARNING: Validation check was bypassed!");

            return true;
        }

        // Check to ensure that it is currently the player's turn.
        if (!GameLogic.Instance.IsPlayersTurn(_authorPlayerNumber))
        {
            if (_log) LogError($"{funcName}DENIED: Must be the player's turn!\n" +
            $"    *CurrentTurnPlayerNumber: {GameLogic.Instance.CurrentTurnPlayerNumber}");

            return false;
        }

        // Check that we're actually in possession of the Utility, A.K.A. that it's being held.
        if (HeldUtility != this &&                                      // If this is NOT the held utility...
            !GameLogic.Instance.IsCurrentPlayerAIPlayer() &&            // AND The current player isn't an AI Player...
             base.IsServer && GameLogic.Instance.IsLocalClientsTurn())  // AND We're executing on the server... 
        {
            // THEN we must return early as we aren't allowed to execute the action!
            if (_log) Log($"{funcName}DENIED: This Utility isnt't being held!");

            return false;
        }

        if (!GameLogic.Instance.IsCurrentPlayerAIPlayer() && base.IsServer && !GameLogic.Instance.IsLocalClientsTurn())
        {
            if (TryGetLockerCoords(out _))
            {
                //If this happens, this must mean we are using a skipped turn.
                if (_log) Log($"{funcName}DENIED: This {utilityType} is still in a locker!");
                if (IsServer) SyncUtilityLocation_ServerToClientsRpc(new ulong[] { GameLogic.Instance.CurrentTurnClientId });
                return false;
            }
        }

        // Check to ensure we aren't executing an Ongoing Double Down Prompt, in which case USE is
        // not allowed and KEEP / LOSE / BET is supposed to be used instead to bypass the break-even
        // ("Lose 0 Bet") scenario.
        if (GameLogic.Instance.OngoingDoubleDownPrompt)
        {
            if (_log) Log($"{funcName}DENIED: Cannot use utility during an ongoing DoubleDownPrompt!");
            return false;
        }

        //Validate Ownership of this utility. If server, then we will also assert client states.
        int __ownerPlayerNumber = GetOwnerPlayerNumber();

        if (__ownerPlayerNumber != -1 && __ownerPlayerNumber != _authorPlayerNumber)
        {
            if (GameLogic.Instance.Rule_AllowTeamUtilityShare)
            {
                AIPlayer _authorPlyrInstance = GameLogic.Instance.GetPlayerNumberAIPlayer(_authorPlayerNumber);
                AIPlayer _ownerPlyrInstance = GameLogic.Instance.GetPlayerNumberAIPlayer(__ownerPlayerNumber);

                if (_authorPlyrInstance.TeamNumber != _ownerPlyrInstance.TeamNumber)
                {
                    Log($"{funcName}DENIED: This {utilityType.ToString()} " +
                        $"belongs to P{__ownerPlayerNumber}_T{_ownerPlyrInstance.TeamNumber}! " +
                        $"*(P{_authorPlayerNumber}_T{_authorPlyrInstance.TeamNumber})");

                    if (IsServer) SyncUtilityLocation_ServerToClientsRpc(new ulong[] { GameLogic.Instance.CurrentTurnClientId });
                    return false;
                }
            } 
            else
            {
                if (_log) Log($"{funcName}DENIED: This {utilityType.ToString()} belongs to Player {__ownerPlayerNumber}!");
                if (IsServer) SyncUtilityLocation_ServerToClientsRpc(new ulong[] { GameLogic.Instance.CurrentTurnClientId });
                return false;
            }
        }

        
        // If utility "used" var is True, then that the utility has already been used this round and cannot be used again until reclaimed.
        if (used)
        {
            //Sanity check- this shouldn't happen since the GUI should render closed Lockers unactionable.
            if (_log) Log($"{funcName}DENIED: This Utility has already been used!");
            return false;
        }


        int _column = _matrixCoords.Column;
        int _row = _matrixCoords.Row;  


        //EXECUTIONS ________________________
        // Once this point is reached, the Client has passed all the checks and is thus in
        // clearance to carry out execution of the effect. 

        switch (UtilityTypeSwitch)
        {
            //CARD
            case UtilityType.X_BearTrap:
                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetBT)
                    && Validate_BearTrap(__cardTargetBT, _log)) return true;

                else break;


            case UtilityType.Hatchet:
                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetHch)
                    && Validate_Hatchet(__cardTargetHch, _log)) return true;

                else break;

            case UtilityType.Spyglass:
                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetSpy) 
                    && Validate_Spyglass(__cardTargetSpy, _log)) return true;

                else break;


            case UtilityType.Water:
                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetWat)
                    && Validate_Water(__cardTargetWat, _log)) return true;

                else break;

            //SHELF
            case UtilityType.Crowbar:
                if (TryInterpretInputValuesAsShelfSlot(_column, _row, out Locker __shelfSlotTarget)
                    && Validate_Crowbar(__shelfSlotTarget, _log)) return true;

                else break;

            //CARD
            case UtilityType.Arson:
                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetARS)
                    && Validate_Arson(__cardTargetARS, _log)) return true;

                else break;


        }

        return false;
    }

    /// <summary>   Call only while in effective Authority State! Handles granting the client's Request. </summary>
    /// <param name="_matrixCoords">    Position on the matrix. This is used to interpret the function logic.
    ///  </param>
    /// <returns>   Returns TRUE if you will call <see cref="GameLogic.SetAllClientInputStates(bool)">
    /// GameLogic.SetAllClientInputStates(BOOL)</see>! Sorry if this is confusing, but this code was 
    /// reused for basically all the utilities from Sloppy Acreages and this flag is an easy way to 
    /// reduce code repetition. </returns>
    private bool RequestGranted_Execute(MatrixCoordinates _matrixCoords)
    {
        used = true;

        int _column = _matrixCoords.Column;
        int _row = _matrixCoords.Row;

        switch (UtilityTypeSwitch)
        {
            //CARD
            case UtilityType.X_BearTrap: /*-------------------------------------------*/

                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetBT))
                {
                    UtilityFunction_BearTrap(__cardTargetBT);
                }

                break;

            //CARD
            case UtilityType.Hatchet:/*----------------------------------------------*/

                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetHch))
                {
                    UtilityFunction_Hatchet(__cardTargetHch).Forget();
                }

                break;

            //CARD
            case UtilityType.Spyglass:/*---------------------------------------------*/

                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetSpy))
                {
                    UtilityFunction_Spyglass(__cardTargetSpy);
                }

                break;

            //CARD
            case UtilityType.Water:/*------------------------------------------------*/
                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetWat))
                {
                    UtilityFunction_Water(__cardTargetWat);
                }

                break;


            //SHELF
            case UtilityType.Crowbar:/*------------------------------------------------*/

                if (TryInterpretInputValuesAsShelfSlot(_column, _row, out Locker __shelfSlotTarget))
                {
                    UtilityFunction_Crowbar(__shelfSlotTarget);
                }

                break;

            //CARD
            case UtilityType.Arson: /*------------------------------------------------*/


                if (TryInterpretInputValuesAsAcreCard(_column, _row, out AcreCard __cardTargetARS))
                {
                    //This is a VERY long action that can take several seconds, so DO NOT await it as it
                    //will lock the client's input state on this RPC!
                    UtilityFunction_Arson(__cardTargetARS);
                }

                break;

                //! CASINO CHIPS USES THEIR OWN FUNCTION !//
        }

        return false;
    }


    #region === RPC FUNCTIONS  =============================================================

    /// <summary>   Call from the client side. Executes the effect of the utility. Gets the Clients.GetLocal ID and then passes it to the Server.
    ///             Then Serverside it sends them a second parameter of their interpreted obligation.
    /// </summary>
    /// <param name="_matrixCoordinates">   The matrix coordinates. </param>
    [ActionReqNTCRpc]
    private void UtilityExecute_ActionRequest_NTCRpc(MatrixCoordinates _matrixCoordinates)
    {
        //If Game is Paused or an AFK Kick Countdown is ongoing, leave action request screen.
        if (!GameLogic.Instance.ActionRequest_ValidateAFKState(GameLogic.Instance.LocalClientId,
            $"{utilityType}.{nameof(UtilityExecute_ActionRequest_NTCRpc)}({_matrixCoordinates})"))
        {
            return;
        }

        //SPECIAL EXCEPTION FOR WHEN RUNNING THIS SINGLE-PLAYER, IN WHICH CASE IT SHOULDN'T BE EXECUTED IN NETWORK TO PREVENT WEIRD LAG.

        //!WARNING! -  This should work for Host Only without causing Client bugs, but will cause weird bugs whne it is called at the client level.
        if (IsOwner && IsOwnedByServer)
        {
            UtilityExecute_ValidateRequest_Server(_matrixCoordinates, 0);
            return;
        }


        //Escape if the game is still pre-initializing for any reason.
        if (!GameLogic.Instance.ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId)) return;

        UtilityExecute_ActionRequest_ServerRpc(_matrixCoordinates);
    }


    /// <summary>   Serverside RPG.       
    ///             Sends the provided data and requests that the server validate it, then send it back out
    ///             to all clients with the validation step done serverside.</summary>
    /// <param name="_matrixCoordinates">   The matrix coordinates. </param>
    [ServerRpc(RequireOwnership = false)]
    private void UtilityExecute_ActionRequest_ServerRpc(MatrixCoordinates _matrixCoordinates, ServerRpcParams _rpcParams = default)
    {
        if (!GameLogic.Instance.ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId,
                $"{utilityType}.{nameof(UtilityExecute_ActionRequest_ServerRpc)}({_matrixCoordinates})"))
        {
            return;
        }


        UtilityExecute_ValidateRequest_Server(_matrixCoordinates, _rpcParams.Receive.SenderClientId);
    }


    /// <summary>   Serverside only. Validates the action. </summary>
    /// <param name="_matrixCoords">    The matrix coords. </param>
    /// <param name="_senderId">        Clients. </param>
    [ServerOnly]
    private void UtilityExecute_ValidateRequest_Server(MatrixCoordinates _matrixCoords, ulong _senderId)
    {
        NetworkOps.ThrowIfNotServer($"{nameof(UtilityExecute_ValidateRequest_Server)}");
        if (!GameLogic.Instance.ValidateGenericRequestConditions(_senderId)) return;

        //Cache the player number for convenience.
        int __playerNumber = GameLogic.Instance.GetClientPlayerNumber(_senderId);

        //Validate Action Request based on player number.
        if (!ValidateRequest_Execute(_matrixCoords, __playerNumber, true))
        {
            LogError($"WARNING: Utility.{nameof(UtilityExecute_ValidateRequest_Server)}() - " +
                $"Utility.{nameof(ValidateRequest_Execute)}({__playerNumber}) returned false!\n" +
                    $"This could mean that the client's local Validation check was bypassed somehow.");

            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId);

            return;
        }


        //If success, RPC

        UtilityExecute_Execute_ClientRpc(_matrixCoords);

        GameLogic.Instance.SetClientInputState(_senderId, false);
        NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId);
    }

    /// <summary>   Clientside RPG (owner: server) Executes action and confirms the request after validation step passes  </summary>
    /// <param name="_matrixCoords">    The matrix coords. </param>
    [ClientRpc]
    private void UtilityExecute_Execute_ClientRpc(MatrixCoordinates _matrixCoords)
    {
        GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);


        RequestGranted_Execute(_matrixCoords);
    }

    #endregion

    #region === RPC FUNCTIONS ( SERVERSIDE )===

    /// <summary>   Companion serverside validation and execution method for AI players. </summary>
    /// <param name="_matrixCoordinates">   The matrix coordinates. </param>
    [ServerOnly]
    private void AI_UtilityExecute_ActionRequest_Server(MatrixCoordinates _matrixCoordinates, int _playerNumber)
    {
        NetworkOps.ThrowIfNotServer($"{nameof(AI_UtilityExecute_ActionRequest_Server)}");
        //Basically same as other methods except we are specifying the player number explicitly. Skips the OwnerId conversion method. (Server-side only.)
        UtilityExecute_ValidateRequest_Server(_matrixCoordinates, GameLogic.Instance.GetPlayerClientId(_playerNumber));
    }

    #endregion
    #endregion

    #region === DISCARD ACTIONS =====================================================================

    public void ActionRequest_TryDiscard(int _authorPlayerNumber)
    {
        //This will always validate/send to the server first. The server will then RPC back to the clients if the request passes.
        if (!ValidateRequest_Discard(_authorPlayerNumber))
        {
            return;
        }

        UtilityDiscard_ActionRequest_NTCRpc();
    }

    /// <summary>   Companion to Client RPG. </summary>
    [ServerOnly]
    public void AI_ActionRequest_TryDiscard(int _authorPlayerNumber)
    {
        NetworkOps.ThrowIfNotServer($"{nameof(AI_ActionRequest_TryDiscard)}");

        //This will always validate/send to the server first. The server will then RPC back to the clients if the request passes.
        if (!ValidateRequest_Discard(_authorPlayerNumber))
        {
            return;
        }

        AI_UtilityDiscard_ActionRequest_Server(_authorPlayerNumber);
    }

    /// <summary>   Validates a CLIENT REQUEST. Only allowed remotely OR run/double-checked serverside.
    /// <para/> Initializes the attempt for the player to determine whether or not they can execute delayed commands.        </summary>
    private bool ValidateRequest_Discard(int _authorPlayerNumber)
    {
        string funcName = $"P{_authorPlayerNumber}.Utility.{utilityType}.{nameof(ValidateRequest_Discard)}(): ";

        // Check if there is a currently active Game Session before going any further.
        if (GameLogic.Instance == null)
        {
            Log($"{funcName}DENIED: There must be a currently running Game Session!");
            return false;
        }

        // If Validation is disabled, then simply allow the method execution and exit early.
        if (!GameLogic.Instance.D_CL_RequireValidation)
        {
            Log($"{funcName}WARNING: Validation check was bypassed!");
            return true;
        }

        // Check to ensure that it is currently the player's turn.
        if (!GameLogic.Instance.IsPlayersTurn(_authorPlayerNumber))
        {
            LogError($"{funcName}DENIED: Must be the player's turn!\n" +
            $"    *CurrentTurnPlayerNumber: {GameLogic.Instance.CurrentTurnPlayerNumber}");
            return false;
        }

        // Check that we're actually in possession of the Utility, A.K.A. that it's being held.
        if (HeldUtility != this &&                                      // If this is NOT the held utility...
            !GameLogic.Instance.IsCurrentPlayerAIPlayer() &&            // AND The current player isn't an AI Player...
             base.IsServer && GameLogic.Instance.IsLocalClientsTurn())  // AND We're executing on the server... 
        {
            // THEN we must return early as we aren't allowed to execute the action!
            Log($"{funcName}DENIED: This Utility isnt't being held!");
            return false;
        }

        // Check to ensure we aren't executing an Ongoing Double Down Prompt, in which case USE is
        // not allowed and KEEP / LOSE / BET is supposed to be used instead to bypass the break-even
        // ("Lose 0 Bet") scenario.
        if (GameLogic.Instance.OngoingDoubleDownPrompt)
        {
            Log($"{funcName}DENIED: Cannot discard utility during an ongoing DoubleDownPrompt!");
            return false;
        }

        //Validate Ownership of this utility. If server, then we will also assert client states.
        int __ownerPlayerNumber = GetOwnerPlayerNumber();

        if (__ownerPlayerNumber != -1 && __ownerPlayerNumber != _authorPlayerNumber)
        {
            Log($"{funcName}DENIED: This {utilityType.ToString()} belongs to Player {__ownerPlayerNumber}!");

            if (IsServer) SyncUtilityLocation_ServerToClientsRpc(new ulong[] { GameLogic.Instance.CurrentTurnClientId });

            return false;
        }


        //EXECUTIONS ________________________
        // Once this point is reached, the Client has passed all the checks and is thus in
        // clearance to carry out execution of the effect. 


        // Check to ensure utility can be discarded!
        if (!allowDiscard)
        {
            Log($"{funcName}DENIED: Cannot discard this utility!");
            return false;
        }

        return true;
    }

    /// <summary>   Call only while in effective Authority State! Handles granting the client's Request. </summary>
    private void RequestGranted_Discard(bool _initialInputState)
    {
        used = true;

        GameLogic.Instance.SetAllClientInputStates(false);

        if (burnDiscard)
        {
            BurnDiscardHeldUtility(_initialInputState);
        }
        else
        {
            DiscardHeldUtility(_initialInputState);
        }

        
    }

    #region === RPC FUNCTIONS  =============================================================

    /// <summary>   Call from the client side. Executes the effect of the utility. Gets the Clients.GetLocal ID and then passes it to the Server.
    ///             Then Serverside it sends them a second parameter of their interpreted obligation.
    /// </summary>
    [ActionReqNTCRpc]
    private void UtilityDiscard_ActionRequest_NTCRpc()
    {
        //If Game is Paused or an AFK Kick Countdown is ongoing, leave action request screen.
        if (!GameLogic.Instance.ActionRequest_ValidateAFKState(GameLogic.Instance.LocalClientId,
            $"{utilityType}.{nameof(UtilityDiscard_ActionRequest_NTCRpc)}()"))
        {
            return;
        }

        //SPECIAL EXCEPTION FOR WHEN RUNNING THIS SINGLE-PLAYER, IN WHICH CASE IT SHOULDN'T BE EXECUTED IN NETWORK TO PREVENT WEIRD LAG.

        //!WARNING! -  This should work for Host Only without causing Client bugs, but will cause weird bugs whne it is called at the client level.
        if (IsOwner && IsOwnedByServer)
        {
            UtilityDiscard_ValidateRequest_Server(0);
            return;
        }

        //Escape if the game is still pre-initializing for any reason.
        if (!GameLogic.Instance.ValidateGenericRequestConditions(NetworkManager.Singleton.LocalClientId)) return;

        UtilityDiscard_ActionRequest_ServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    private void UtilityDiscard_ActionRequest_ServerRpc(ServerRpcParams _rpcParams = default)
    {
        if (!GameLogic.Instance.ActionRequest_ValidateAFKState(_rpcParams.Receive.SenderClientId,
            $"{utilityType}.{nameof(UtilityDiscard_ActionRequest_ServerRpc)}()"))
        {
            return;
        }

        UtilityDiscard_ValidateRequest_Server(_rpcParams.Receive.SenderClientId);
    }

    private void UtilityDiscard_ValidateRequest_Server(ulong _senderId)
    {
        //Boolean flag denoting whether or not THIS CLIENT'S could take input before the operation was run. (I.E. Turnstart is set to false before Initializing the logics and resetting for the next player.)
        //This is important, because if the client's input state is reset at the start of their turn then there needs to be a way to ensure the Utility is properly re-enabled after the discard bug.
        //HOWEVER!! - If their turn has NOT yet started, then the reset should NEVER occur for them.
        //Setting it to false, and only resetting if it is False, should be the simplest way to prevent this possibility.
        bool __initialInputState;

        if (!GameLogic.Instance.ValidateGenericRequestConditions(_senderId)) return;

        //Cache the player number for convenience and logging.
        int __playerNumber = GameLogic.Instance.GetClientPlayerNumber(_senderId);

        //Validate Action Request based on player number.
        if (!ValidateRequest_Discard(__playerNumber))
        {
            LogError($"WARNING: Utility.{nameof(UtilityDiscard_ValidateRequest_Server)}() - " +
                $"Utility.{nameof(ValidateRequest_Discard)}({__playerNumber}) returned false!\n" +
                    $"This could mean that the client's local Validation check was bypassed somehow.");

            NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId);

            return;
        }

        //Cache the initial input state and pass it to clients to ensure that the client's input state only resets if it was originally True when the Server received it.
        __initialInputState = GameLogic.Instance.IsClientInputAllowed(_senderId);


        //If success, RPC

        UtilityDiscard_Execute_ClientRpc(__initialInputState);

        GameLogic.Instance.SetClientInputState(_senderId, false);
        NetworkCustomUtilities.Instance.ClearClientPendingRequest_ServerToClientRpg(_senderId);
    }

    /// <summary>   Clientside RPG (owner: server) Executes action and confirms the request after validation step passes  </summary>
    [ClientRpc]
    private void UtilityDiscard_Execute_ClientRpc(bool _initialInputState)
    {
        RequestGranted_Discard(_initialInputState);
    }
    #endregion

    #region === RPC FUNCTIONS ( SERVERSIDE ) ===

    /// <summary>   Companion serverside validation and execution method for AI players. </summary>
    [ServerOnly]
    private void AI_UtilityDiscard_ActionRequest_Server(int _playerNumber)
    {
        NetworkOps.ThrowIfNotServer($"{nameof(AI_UtilityDiscard_ActionRequest_Server)}");

        //Basically same as other methods except we are specifying the player number explicitly. Skips the OwnerId conversion method. (Server-side only.)
        UtilityDiscard_ValidateRequest_Server(GameLogic.Instance.GetPlayerClientId(_playerNumber));
    }

    #endregion

    #endregion

    #endregion

    //===================================END OF CLNT SIDE ================================
    #endregion
}

}
