/*
 * Drives the scripted camera, lighting, audio and prop sequences around an online match. It covers
 * the opening intro that burns each avatar into view, then cuts, counts and deals the deck. It
 * also covers the retire and player-becomes-CPU interludes, and the victory or defeat endings that
 * compute and save the credits payout before returning to the room setup menu. Most steps are
 * coroutines chained with StartCoroutine and timed in FixedUpdate ticks or seconds; several run
 * side by side and coordinate through shared fields such as playerRevealQueues, cardCountYapped
 * and cardsDealt, which one coroutine sets and another polls. The ongoingSequence string acts as
 * the busy flag: a sequence sets it when it starts and clears it when it ends, and GameLogic reads
 * it through a callback installed in Start. A static deposit buffer collects credit entries during
 * play, and TryGetUCSPayout sums it for both the save and the end-of-match notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using Cysharp.Threading.Tasks;
using Unity.Netcode;

using DalmeTia;
using BraleDor;
using XtraOps;
using VInspector;
using MyBox;
using LocalizationManagerRuntime;

public class CinematicManager : MonoBehaviour
{
    /// <summary>
    /// Never assigned in the shown code, so it holds the default token; it is passed to
    /// UniTaskOps.Yield_WhileAlive in PlayerBecomeCPUSequence_Async.
    /// </summary>
    private CancellationToken ctod;

    // Properties
    [Obsolete("Try to limit direct calls to this cuz devils den.")]
    public static CinematicManager Instance { get; private set; }
    /// <summary>
    /// Keeps the first instance that runs Awake. A later instance leaves Instance pointing at the
    /// earlier one and is not destroyed here.
    /// </summary>
    void TrySetSingleton()
    {
        if (Instance == this) { return; }
        if (Instance == null) {
            Instance = this;
        }
    }
    public CancellationToken CTOD => ctod;

    // Properties
    [SerializeField, MyBox.ReadOnly()]
    private string ongoingSequence = string.Empty;
    /// <summary>
    /// An empty string means no sequence is running. Every Declare/Clear pair below toggles this by
    /// writing the name or resetting it to empty.
    /// </summary>
    public bool AnyOngoingSequence => ongoingSequence != string.Empty;

    /// <summary>
    /// Called at the end of each sequence coroutine; if a sequence exits early (a yield break or a
    /// thrown exception), the flag stays set.
    /// </summary>
    private void ClearOngoingSequence()
    {
        ongoingSequence = string.Empty;
    }
    /// <summary>
    /// Unlike TryDeclareOngoingSequence, this always takes over the flag and only warns when
    /// another sequence already holds it, so the later sequence's name wins.
    /// </summary>
    private void DeclareOngoingSequence(string _name)
    {
        if (AnyOngoingSequence)
        {
            DebugConsole.LogWarning<CinematicManager>(
                $"[WARNING] {nameof(DeclareOngoingSequence)}() was called in the middle on an ongoing sequence! Current sequence alias will be overwritten.\n" +
                $"    {nameof(ongoingSequence)}: {ongoingSequence}\n" +
                $"    {nameof(_name)}: {_name}"
            );
        }
        ongoingSequence = _name;
    }
    /// <summary>
    /// The refusing variant: returns false without touching the flag when a sequence is already
    /// running. GameSet_Victory_RT uses this to skip its whole body in that case.
    /// </summary>
    private bool TryDeclareOngoingSequence(string _name)
    {
        if (AnyOngoingSequence)
        {
            DebugConsole.LogError<CinematicManager>(
                $"[ERROR] {nameof(DeclareOngoingSequence)}() was called in the middle on an ongoing sequence! Current sequence alias will be overwritten.\n" +
                $"    {nameof(ongoingSequence)}: {ongoingSequence}\n" +
                $"    {nameof(_name)}: {_name}"
            );
            return false;
        }
        ongoingSequence = _name;
        return true;
    }

    // Editor Data
    [SerializeField]
    private UDictionary<string, string> metaData = new UDictionary<string, string>();
    /// <summary>
    /// Logs and returns false with an empty result when the key is absent; the separate ContainsKey
    /// check is what produces the error log before the lookup.
    /// </summary>
    public bool TryGetMetaData(string _key, out string _result)
    {
        _result = string.Empty;
        if (!metaData.ContainsKey(_key)) { Debug.LogError($"{nameof(TryGetMetaData)}({_key}): Not Found!", gameObject); return false; }
        metaData.TryGetValue(_key, out _result);
        return true;
    }
    /// <summary>
    /// On either failure (missing key or unparsable text) the out value is left at -1, so callers
    /// that ignore the bool see -1.
    /// </summary>
    public bool TryGetMetaData_Int(string _key, out int _result)
    {
        _result = -1;
        if (!TryGetMetaData(_key, out string valueAsString))
        {
            DebugConsole.LogError(
                $"{nameof(TryGetMetaData_Int)}(): Could not get {_key.QtClrd("#FF5A5A")}.", gameObject
            );
            return false;
        }
        if(!StrOps.TryParseInt(valueAsString, out _result))
        {
            Debug.LogError($"{nameof(TryGetMetaData)}(): Could not parse\"{_key}\": \"{valueAsString}\"", gameObject);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same pattern as the int version, with -1f as the fallback. GameSet_Message_RT ignores the
    /// bool, so a missing duration key makes its fade loops run zero times and snap straight to the
    /// end colour.
    /// </summary>
    public bool TryGetMetaData_Float(string _key, out float _result)
    {
        _result = -1f;
        if (!TryGetMetaData(_key, out string valueAsString))
        {
            Debug.LogError($"{nameof(TryGetMetaData_Float)}(): Could not get \"{_key}\".", gameObject);
            return false;
        }
        if(!StrOps.TryParseFloat(valueAsString, ref _result))
        {
            Debug.LogError($"{nameof(TryGetMetaData_Float)}(): Could not parse\"{_key}\": \"{valueAsString}\"", gameObject);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Parses the stored string with OpsVector3.TryParseVector3; on failure the out value stays
    /// Vector3.zero.
    /// </summary>
    public bool TryGetMetaData_Vector3(string _key, out Vector3 _result)
    {
        _result = Vector3.zero;
        if (!TryGetMetaData(_key, out string valueAsString))
        {
            Debug.LogError($"{nameof(TryGetMetaData_Vector3)}(): Could not get \"{_key}\".", gameObject);
            return false;
        }
        if(!OpsVector3.TryParseVector3(valueAsString, ref _result, false))
        {
            Debug.LogError($"{nameof(TryGetMetaData_Vector3)}(): Could not parse\"{_key}\": \"{valueAsString}\"", gameObject);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Exposes the serialized dictionary itself, so callers can modify the editor data in place.
    /// </summary>
    public UDictionary<string, string> MetaData => metaData;

    // Properties & General Data

    public bool IsIntroComplete => ongoingSequence != "INTRO";

    // Tables
    [SerializeField] GameTable gameTable_8P;
    /// <summary>
    /// Exactly one of these tables is shown per match, chosen by RelevantGameTable from GameLogic's
    /// player count.
    /// </summary>
    [MustBeAssigned, SerializeField] GameTable gameTable_6P;
    [MustBeAssigned, SerializeField] GameTable gameTable_4P;
    [MustBeAssigned, SerializeField] GameTable gameTable_2P;

    // Method Definitions
    private void InitializeRelevantTable()
    {
        // Hides the 2P, 4P and 6P tables first so that a table left on from an earlier match with
        // a different player count does not stay visible.
        gameTable_2P.Table.SetActive(false);
        gameTable_4P.Table.SetActive(false);
        gameTable_6P.Table.SetActive(false);

        // TABLE OBJ
        if(RelevantGameTable != null)
        {
            RelevantGameTable.Table.SetActive(true);
            return;
        }

        LogError($"ERROR: Failed to initialize RelevantTable for PlayerCount({GameLogic.Instance.PlayerCount})!")
        ;
    }
    /// <summary>
    /// Maps player counts 2, 4, 6 and 8 to their table; any other count gives null, which
    /// InitializeRelevantTable reports and YapCardCount_RT would then dereference.
    /// </summary>
    private GameTable RelevantGameTable
    {
        get
        {
            switch (GameLogic.Instance.PlayerCount)
            {
                case 2: return gameTable_2P;
                case 4: return gameTable_4P;
                case 6: return gameTable_6P;
                case 8: return gameTable_8P;

                default: return null;
            }
        }
    }

    // Method Definitions - Online Vs. Intro
    // Coroutines
    Coroutine onlineVsIntroCoroutine;
    [SerializeField, VInspector.Foldout("Online VS Intro")] int phase1Duration = 200;
    [SerializeField] Vector3 cameraStartPoint = new(0f, 3f, 0f);
    [SerializeField] Vector3 cameraSpinAxis = Vector3.up;
    [SerializeField] float fadeInDuration = 99f;
    [SerializeField] float lookFOV = 60f;

    /// <summary>
    /// Entry point for the match intro. It stops a previous intro coroutine so that two intros
    /// never drive the camera at once, then resets the scene and starts the variant for the player
    /// count.
    /// </summary>
    public void OnlineVs_Intro(int _playerCount)
    {
        if (onlineVsIntroCoroutine != null)
        {
            StopCoroutine(onlineVsIntroCoroutine);
        }

        // Runs before the switch, so for 8 or an unsupported count the INTRO flag and the
        // blacked-out scene are already in place when the exception is thrown.
        StandardSetup();

        switch (_playerCount) {
            case 2: onlineVsIntroCoroutine = StartCoroutine(OnlineVs_Intro_2P_RT()); break;

            case 4: onlineVsIntroCoroutine = StartCoroutine(OnlineVs_Intro_4P_RT()); break;

            case 6: onlineVsIntroCoroutine = StartCoroutine(OnlineVs_Intro_6P_RT()); break;
            
            case 8: throw new NotImplementedException("Intro for 8 Players is not yet implemented!");
            
            default: throw new InvalidOperationException("Invalid player count provided!");
        }
    }

    /// <summary>
    /// Invoked at the start of every StandardSetup, before any of the manager's own resets.
    /// </summary>
    [SerializeField]
    UnityEvent StandardSetupEvents;

    [MustBeAssigned, SerializeField, Tooltip("Need to reset the camera rotation before every round in case the player left the camera looking up while switching to a 2P/4P game.")]
    CameraRefReset LockerCameraRefReset;

    /// <summary>
    /// Pairs a camera with the rotation it is put back to at the start of each intro; Reset only
    /// writes eulerAngles, and DefaultHFov is not read by the shown code.
    /// </summary>
    [Serializable]
    struct CameraRefReset
    {
        [MustBeAssigned] public Camera CameraRef;
        public Vector3 DefaultRotation;
        public Vector3 DefaultHFov;

        public void Reset()
        {
            CameraRef.transform.eulerAngles = DefaultRotation;
        }
    }

    /// <summary>
    /// Puts the scene into the known starting state every intro variant expects. It sets the INTRO
    /// flag, shows a full black overlay, hides all field and graveyard cards (DealCards_RT later
    /// re-enables them), shows the right table, parks the camera overhead looking straight down,
    /// disables local input, and resets music, audio and name tags.
    /// </summary>
    void StandardSetup()
    {
        // Set Ongoing Sequence Flag
        DeclareOngoingSequence("INTRO");

        // Initialize Events
        StandardSetupEvents.Invoke();

        // Darkly and Distantly Stare at the Future
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // The overlay starts opaque; each intro variant lerps it to clear over its fan-out phase.
        CameraController.Instance.UIBlackout.color = Color.black;

        // Disable Cards and Graveyard Cards
        for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i).gameObject.SetActive(false);
        // Graveyard cards are hidden too, because DealGraveyard_RT re-enables them during the
        // deal.
        foreach (var gCard in GameLogic.Instance.GraveyardCards) gCard.gameObject.SetActive(false);

        // Clean-Up the Field
        InitializeRelevantTable();
        TurnIndicator.Instance.TurnOffAllNameTagDisplays();

        // Initiailize Camera
        CameraController.Instance.FadeAvatarsByProx = false;
        // Stops look tracking before the position and rotation are written directly, so the
        // controller does not pull the camera back toward an earlier target.
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.transform.position = cameraStartPoint;
		// A pitch of 90 degrees points the camera straight down at the table from
		// cameraStartPoint.
		CameraController.Instance.transform.eulerAngles = new Vector3(90f, 00, 00f);
        CameraController.Instance.SetTurbulence(0.1f, 0.05f);

        // Must run on every intro; see the tooltip on LockerCameraRefReset.
        LockerCameraRefReset.Reset();

        // The 6-player layout gets a 60 degree field camera; every other count gets 70.
        if (GameLogic.Instance.PlayerCount == 6)
            CameraController.Instance.FieldCamera.fieldOfView = 60;
        else
            CameraController.Instance.FieldCamera.fieldOfView = 70;

        // Disable Inputs
        GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);

        // Apply Default Audio Settings
        SFXSourcePool.Instance.LoadAudioSettings(null);

        // STOP THAT DAMN 3-A-M SONG!!!!!!!!!
        MusicManager.Instance.ActuallyStopHolyShit();
        // Music_Init resets the mix and preloads the intro tracks (plus the main or pity set), so
        // Music_Play later only needs the synchronous load for "intro".
        Music_Init();

        // Reset Name Tags
        TurnIndicator.Instance.TurnOffAllNameTagDisplays();
        TurnIndicator.Instance.ResetNameTagRotations();
        TurnIndicator.Instance.TurnOffAllLockerLabels();
        TurnIndicator.Instance.HideUITurnTimer();
    }


    /// <summary>
    /// Compared against the angle between Cam1's forward axis and the direction to each player, and
    /// used to split the six seats into two reveal groups.
    /// </summary>
    [Tooltip("Players sitting this closely to Cam1's FOV will be revealed first.")]
    [MustBeAssigned][SerializeField] float _6PIntro_groupRevealFrustumAngle = 90f;
    [MustBeAssigned, SerializeField] Camera _6PIntroCamRef1;
    [MustBeAssigned, SerializeField] Camera _6PIntroCamRef2;

    /// <summary>
    /// A 6P Test Intro
    /// </summary>
    IEnumerator OnlineVs_Intro_6P_RT()
    {
        //Retrieve each group of 3 players on either side of the table; as the visible vs unvisible groups ======
        List<int> revealGroup1 = new List<int>();
        List<int> revealGroup2 = new List<int>();

        // Each seat goes into exactly one group: group 1 if it lies within the angle threshold of
        // Cam1's view, group 2 otherwise.
        for (int i = 0; i < GameLogic.Instance.PlayerCount; i++)
        {
            if (OpsVector3.VectorAngle(_6PIntroCamRef1.transform.forward, GameLogic.Instance.AIPlayers[i].transform.position - _6PIntroCamRef1.transform.position) < _6PIntro_groupRevealFrustumAngle)
                revealGroup1.Add(i);
            else
                revealGroup2.Add(i);
        }

        // A fresh set clears indices left by an earlier intro. The burn coroutines started next
        // poll this set, so a stale entry would reveal a player before their camera shot.
        playerRevealQueues = new HashSet<int>();

        // Infiltrate the Darkness ======
        foreach (int index1 in revealGroup1)
            StartCoroutine(PlayerBurnReveal_RT(index1));

        // All burn coroutines start now but only hide their model and wait; the real reveal
        // happens when their index is added to playerRevealQueues.
        foreach (int index2 in revealGroup2)
            StartCoroutine(PlayerBurnReveal_RT(index2));

        // Be patient with your people...
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // 25 ticks of black. Input is disabled on every tick, not once, so nothing that re-enables
        // input during this window takes effect.
        for (int i = 0; i < 25; i++)
        {
            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
            yield return YieldOps.FixedUpdate;
        }

        // Music starts after the 25-tick pause and right before the fade-in, so the intro track
        // lines up with the overlay clearing.
        Music_Play();

        // Fans out
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // Runs phase1Duration ticks (200 by default) and moves the camera by cameraDescentSpeed
        // and spins it by cameraSpinSpeed on every tick.
        for (int i = 0; i < phase1Duration; i++)
        {
            // i is an int divided by a float, so the fraction is fractional. With fadeInDuration
            // 99 it reaches 1 at tick 99, and Color.Lerp clamps, so the overlay stays fully clear
            // for the remaining ticks up to 200.
            CameraController.Instance.UIBlackout.color = Color.Lerp(Color.black, Color.clear, i / fadeInDuration);

            // CAMERA MOTION ==
            CameraController.Instance.transform.position -= Vector3.down * cameraDescentSpeed;
            CameraController.Instance.transform.Rotate(cameraSpinAxis, cameraSpinSpeed);

            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
            yield return YieldOps.FixedUpdate;
        }

        // Look from Camera 1
        CameraController.Instance.LookStopTracking();
        // Light tracking is stopped too, and cursor bias is switched off, so mouse movement does
        // not skew the scripted camera shot.
        CameraController.Instance.LightStopTracking();
        CameraController.Instance.AllowCursorBias = false;
        CameraController.Instance.LookFromCamera(_6PIntroCamRef1);
        // Waits the standard number of ticks GameLogic allows for a camera move to settle before
        // group 1 starts burning in.
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        // Adding group 1 releases those players' waiting PlayerBurnReveal_RT coroutines on their
        // next tick.
        playerRevealQueues.UnionWith(revealGroup1);
        // 100 ticks is the on-screen time for group 1's burn; the default burnDuration is also 100
        // ticks.
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Look from Camera 2
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LightStopTracking();
        CameraController.Instance.AllowCursorBias = false;
        // Same shot sequence as camera 1, now framing the opposite side of the table for group 2.
        CameraController.Instance.LookFromCamera(_6PIntroCamRef2);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        // Releases the group-2 burns; after the following 100 ticks all six avatars are revealed.
        playerRevealQueues.UnionWith(revealGroup2);
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Hands off to the shared second half: field view, deck reveal, cut, count and deal.
        StartCoroutine(OnlineVs_Intro_Pt2_RT());
    }
    /// <summary>
    /// For 4P Match with Seat-Rotation & 2-Camera Presentation.
    /// </summary>
    [SerializeField] float cameraSpinSpeed, cameraDescentSpeed;
    /// <summary>
    /// First 4P camera shot; the look-at and look-from transforms supply world positions for
    /// CameraController.LookAtPoint.
    /// </summary>
    [SerializeField] Transform lookAtPoint1, lookFromPoint1;
    [SerializeField] Transform lookAtPoint2, lookFromPoint2;

    /// <summary>
    /// Same structure as the 6P intro, but the reveal groups are fixed seat pairs (West and North
    /// first, South and East second) framed by two authored camera points.
    /// </summary>
    IEnumerator OnlineVs_Intro_4P_RT()
    {
        // Default seat mapping for when seats do not rotate: player indices 0 to 3 sit South,
        // West, North and East.
        int SouthPIndex = 0;
        int WestPIndex = 1;
        int NorthPIndex = 2;
        int EastPIndex = 3;

        // With seat rotation on, the local player always sits South and the others follow in
        // order. For example, local player 3 of 4 gives South index 2 and raw West, North and East
        // values of 3, 4 and 5, which WrapIntValue_ folds into the 0 to 3 range.
        if (GameLogic.Instance.RotatePlayerSeating)
        {
            SouthPIndex = GameLogic.Instance.LocalClientPlayerNumber - 1;
            WestPIndex = (GameLogic.Instance.LocalClientPlayerNumber - 1 + WestPIndex).WrapIntValue_(0, GameLogic.Instance.PlayerCount - 1);
            NorthPIndex = (GameLogic.Instance.LocalClientPlayerNumber - 1 + NorthPIndex).WrapIntValue_(0, GameLogic.Instance.PlayerCount - 1);
            EastPIndex = (GameLogic.Instance.LocalClientPlayerNumber - 1 + EastPIndex).WrapIntValue_(0, GameLogic.Instance.PlayerCount - 1);
        }

        // Cleared before the four burn coroutines start, for the same reason as in the 6P intro.
        playerRevealQueues = new HashSet<int>();
        // Infiltrate the Darkness
        StartCoroutine(PlayerBurnReveal_RT(SouthPIndex)); StartCoroutine(PlayerBurnReveal_RT(WestPIndex)); StartCoroutine(PlayerBurnReveal_RT(NorthPIndex)); StartCoroutine(PlayerBurnReveal_RT(EastPIndex));


        // Be patient with your people...
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // Same 25-tick black hold as the 6P intro, with input disabled every tick.
        for (int i = 0; i < 25; i++)
        {
            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
            yield return YieldOps.FixedUpdate;
        }


        Music_Play();

        // Fans out
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // Same fan-out loop as the 6P intro: the overlay fades while the camera moves and spins
        // each tick.
        for (int i = 0; i < phase1Duration; i++)
        {
            CameraController.Instance.UIBlackout.color = Color.Lerp(Color.black, Color.clear, i / fadeInDuration);

            // CAMERA MOTION ==
            CameraController.Instance.transform.position -= Vector3.down * cameraDescentSpeed;
            CameraController.Instance.transform.Rotate(cameraSpinAxis, cameraSpinSpeed);

            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
            yield return YieldOps.FixedUpdate;
        }

        // PlayerNumbers [1-2]
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LightStopTracking();

        // uninterruptable: true keeps this authored shot from being cut short by the controller
        // while the pair reveals.
        CameraController.Instance.LookAtPoint(lookAtPoint1.position, lookFromPoint1.position, lookFOV, uninterruptable: true);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        // Both indices are added in the same tick, so West and North burn in together.
        playerRevealQueues.Add(WestPIndex);
        playerRevealQueues.Add(NorthPIndex);
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }


        //Player Numbers [3-4]
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LightStopTracking();

        CameraController.Instance.LookAtPoint(lookAtPoint2.position, lookFromPoint2.position, lookFOV, uninterruptable: true);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        // South, the local player after rotation, is revealed in the second shot together with
        // East.
        playerRevealQueues.Add(SouthPIndex);
        playerRevealQueues.Add(EastPIndex);
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }


        // Chains into the shared second half after the last 100-tick hold.
        StartCoroutine(OnlineVs_Intro_Pt2_RT());
    }
    /// <summary>
    /// For 2P Match with Seat-Rotation & 2-Camera Presentation.
    /// </summary>
    [SerializeField] Transform twoP_lookAtPoint1, twoP_lookFromPoint1;
    /// <summary>
    /// Second 2P camera shot; like the first, these are read only by OnlineVs_Intro_2P_RT.
    /// </summary>
    [SerializeField] Transform twoP_lookAtPoint2, twoP_lookFromPoint2;
    /// <summary>
    /// Two-seat version of the 4P intro: the opponent (North) is revealed in the first shot and the
    /// local player (South) in the second.
    /// </summary>
    IEnumerator OnlineVs_Intro_2P_RT()
    {
        int SouthPIndex = 0;
        int NorthPIndex = 1;

        // With rotation on, the local player is South and the other index is one seat further on.
        // With two players and local player 2, that gives South 1 and North 2, which wraps into 0
        // to 1.
        if (GameLogic.Instance.RotatePlayerSeating)
        {
            SouthPIndex = GameLogic.Instance.LocalClientPlayerNumber - 1;
            NorthPIndex = (GameLogic.Instance.LocalClientPlayerNumber - 1 + NorthPIndex).WrapIntValue_(0, GameLogic.Instance.PlayerCount - 1);
        }

        playerRevealQueues = new HashSet<int>();
        // Infiltrate the Darkness
        StartCoroutine(PlayerBurnReveal_RT(SouthPIndex)); StartCoroutine(PlayerBurnReveal_RT(NorthPIndex));

        // Only the 2P intro points the primary light at the camera controller here; the 4P and 6P
        // variants leave the light as it is.
        CameraController.Instance.LerpPrimaryLight(CameraController.Instance.transform);

        // Be patient with your people...
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        for (int i = 0; i < 25; i++)
        {
            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
            yield return YieldOps.FixedUpdate;
        }


        Music_Play();

        // Fans out
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // Same fan-out loop as the other variants.
        for (int i = 0; i < phase1Duration; i++)
        {
            CameraController.Instance.UIBlackout.color = Color.Lerp(Color.black, Color.clear, i / fadeInDuration);

            // CAMERA MOTION ==
            CameraController.Instance.transform.position -= Vector3.down * cameraDescentSpeed;
            CameraController.Instance.transform.Rotate(cameraSpinAxis, cameraSpinSpeed);

            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
            yield return YieldOps.FixedUpdate;
        }

        // PlayerNumbers [1-2]
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LightStopTracking();

        // First 2P shot, framed by twoP_lookAtPoint1 and twoP_lookFromPoint1.
        CameraController.Instance.LookAtPoint(twoP_lookAtPoint1.position, twoP_lookFromPoint1.position, lookFOV, uninterruptable: true);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        // Only North is released in the first shot.
        playerRevealQueues.Add(NorthPIndex);
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }


        //Player Numbers [3-4]
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LightStopTracking();

        CameraController.Instance.LookAtPoint(twoP_lookAtPoint2.position, twoP_lookFromPoint2.position, lookFOV, uninterruptable: true);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        // South is released in the second shot.
        playerRevealQueues.Add(SouthPIndex);
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Chains into the shared second half.
        StartCoroutine(OnlineVs_Intro_Pt2_RT());
    }

    // Helpers
    [SerializeField, Tooltip("0 = White \n1 = Red \n2 = Blue \n3 = Green \n4 = Yellow \n5 = Orange"), MustBeAssigned, Header("Burn Config")]
    Texture2D[] burnColorRamps;
    /// <summary>
    /// Indexed by the same colorIndex as burnColorRamps, so both arrays need an entry for every
    /// team number GameLogic can return.
    /// </summary>
    [Tooltip("0 = White \n1 = Red \n2 = Blue \n3 = Green \n4 = Yellow \n5 = Orange"), MustBeAssigned, SerializeField]
    ParticleSystem.MinMaxGradient[] emberColorPairs;
    /// <summary>
    /// Length of one avatar's burn-in, in FixedUpdate ticks.
    /// </summary>
    [SerializeField] int burnDuration = 100;
    /// <summary>
    /// Indices of players whose burn may start. Intro coroutines add to it and each
    /// PlayerBurnReveal_RT polls it every tick; it is replaced with a new set at the start of each
    /// intro.
    /// </summary>
    HashSet<int> playerRevealQueues = new HashSet<int>();
    /// <summary>
    /// Prepares one avatar for its reveal and plays it. It swaps the model's first material for the
    /// burn material from the child named BurnMatRef, tints the edge, embers and ID sprite by team
    /// colour, and hides the model at progress 0. It then waits for its index in
    /// playerRevealQueues, burns the model in, and restores the original materials.
    /// </summary>
    IEnumerator PlayerBurnReveal_RT(int _playerIndex)
    {
        // The modelFade's player identity
        AIPlayer aiPlayer = GameLogic.Instance.AIPlayers[_playerIndex];

        // Ref the touched up material
        Renderer modelFade_modelMR = aiPlayer.gameObject.GetComponentInChildren<Renderer>();
        // Copy of the renderer's materials taken before the swap; it is written back at the end so
        // the avatar returns to its normal look once the burn finishes.
        Material[] modelFade_modelMats_DEF = modelFade_modelMR.materials.ToArray();

        // Ref particle system
        ParticleSystem modelFade_modelPS = aiPlayer.gameObject.GetComponentInChildren<ParticleSystem>(true);

        // Texture the burn trimming
        GameObject burnMatRef = null;
        // Looks up the BurnMatRef child by name; its renderer's first material is the burn shader
        // that gets tinted and swapped in.
        aiPlayer.gameObject.TryFindObjectByNameRecursive("BurnMatRef", ref burnMatRef);
        Material modelFade_touchedUpMat = burnMatRef.GetComponentInChildren<Renderer>().materials[0];

        // In team battles the team number picks the colour; in free-for-all, index 0 (player 1)
        // gets colour 1 and every other player gets colour 0.
        int colorIndex;
        if (GameLogic.Instance.IsTeamBattle)
        {
            colorIndex = GameLogic.Instance.GetPlayerTeamNumber(_playerIndex + 1);
        }
        else
        {
            // FFA -- Dev Colors ONLY!!!
            colorIndex = _playerIndex == 0 ? 1 : 0; // Player 1 is red, rest are white.
        }

        // Indexing the ramp array with the team number throws if that number reaches past the
        // assigned ramps.
        Texture2D burnColorRamp = burnColorRamps[colorIndex];

        modelFade_touchedUpMat.SetTexture("_EdgeAroundRamp", burnColorRamp);
        modelFade_touchedUpMat.SetFloat("_EdgeAroundPower", 5);
        modelFade_touchedUpMat.SetFloat("_EdgeAroundHDR", 3);

        // Per-colour edge brightness; a colorIndex above 5 leaves _EdgeBoost at whatever the burn
        // material already held.
        if (colorIndex == 0)
        {
            modelFade_touchedUpMat.SetFloat("_EdgeBoost", 1);
        }
        else if (colorIndex == 1)
        {
            modelFade_touchedUpMat.SetFloat("_EdgeBoost", 2.5f);
        }
        else if (colorIndex == 2)
        {
            modelFade_touchedUpMat.SetFloat("_EdgeBoost", 5);
        }
        else if (colorIndex == 3)
        {
            modelFade_touchedUpMat.SetFloat("_EdgeBoost", 2.5f);
        }
        else if (colorIndex == 4)
        {
            modelFade_touchedUpMat.SetFloat("_EdgeBoost", 5);
        }
        else if (colorIndex == 5)
        {
            modelFade_touchedUpMat.SetFloat("_EdgeBoost", 5);
        }   

        // Extra Particle System Parameters
        var modelFade_psm = modelFade_modelPS.main;
        // The embers take the same colour index as the burn edge.
        modelFade_psm.startColor = emberColorPairs[colorIndex];

        // Finishing Textures ==
        Material[] modelFade_modelMats = modelFade_modelMR.materials.ToArray();
        // Only slot 0 is replaced; the other slots keep their own materials but still receive the
        // _Progress updates below.
        modelFade_modelMats[0] = modelFade_touchedUpMat;

        // Update Model ==
        modelFade_modelMR.materials = modelFade_modelMats;

        // Apply color to ID
        if (aiPlayer.CinematicRig.Props.Length != 0)
        {
            // Props[0] carries the player's ID sprite; rigs with no props skip the tint entirely.
            SpriteRenderer spriteRenderer = aiPlayer.CinematicRig.Props[0].GetComponent<SpriteRenderer>();
            // Sets the team colour first; the check below may then replace it with the per-player
            // team colour.
            spriteRenderer.color = TurnIndicator.Instance.TeamColors[colorIndex];

            if (TurnIndicator.Instance != null && TurnIndicator.Instance.UseTeamColors)
            {
                spriteRenderer.color = TurnIndicator.Instance.GetPlayerNumberTeamColor(_playerIndex + 1);
            }
        }
        // Set Model as Invisible ASAP
        foreach (Material mat in modelFade_modelMats)
        {
            // Progress 0 is the hidden start of the burn; the renderer is also disabled so nothing
            // shows before the reveal.
            mat.SetFloat("_Progress", 0);
        }
        modelFade_modelMR.enabled = false;

        // Wait until reveal block
        while (!playerRevealQueues.Contains(_playerIndex)) yield return YieldOps.FixedUpdate;

        // Burn Model Over X Seconds
        modelFade_modelPS.emission.SetBursts(new[]{new ParticleSystem.Burst() {time = 0f, count = new ParticleSystem.MinMaxCurve(100f), cycleCount = 1, probability = 1f }});
        // A single burst of 100 particles at time 0, fired once, replaces whatever bursts the
        // system had configured.
        modelFade_modelPS.gameObject.SetActive(true);
        modelFade_modelPS.Play();

        modelFade_modelMR.enabled = true;

        // With burnDuration 100, i / 99 runs from 0 to 1, so _Progress climbs from 0 to 0.80 and
        // reaches 0.80 on the last tick.
        for (int i = 0; i < burnDuration; i++)
        {
            foreach (Material mat in modelFade_modelMats)
            {
                mat.SetFloat("_Progress", Mathf.Lerp(0, 0.80f, i / (burnDuration - 1f)));
            }
            yield return YieldOps.FixedUpdate;
        }
        modelFade_modelPS.Stop();
        // Restoring the saved array puts the original first material back in place of the burn
        // material.
        modelFade_modelMR.materials = modelFade_modelMats_DEF;

    }

    /// <summary>
    /// Localised text shown as "-text-" in the turn indicator when the local client takes the first
    /// turn.
    /// </summary>
    [SerializeField] Lowk LK_RoomMenu_Start = new Lowk() { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Start" };
    /// <summary>
    /// Localised template whose "&lt;PlayerName&gt;" placeholder is replaced with the current
    /// player's name.
    /// </summary>
    [SerializeField] Lowk LK_NameTag_TurnPName = new Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.TurnPName" };

    /// <summary>
    /// Second half of every intro, shared by all variants. It frames the field, burns in the table
    /// deck, waits until the cut, count and deal finish, flips name tags from the local player
    /// round the table, shows the first-turn text, and finally lifts the overlay and clears the
    /// INTRO flag.
    /// </summary>
    IEnumerator OnlineVs_Intro_Pt2_RT()
    {
        // Re-enables the camera behaviours the first half switched off for the scripted shots.
        CameraController.Instance.FadeAvatarsByProx = true;
        CameraController.Instance.AllowCursorBias = true;
        CameraController.Instance.LookAtField(-1);
        // Each wait of CameraLookAwaitTicks lets the camera settle before the next reveal starts.
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Reveal the table deck
        StartCoroutine(TableDeckReveal_RT());
        // TableDeckReveal_RT runs alongside this wait; the cut starts once the wait ends, whether
        // or not the deck's burn-in has finished.
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Cut, count & deal
        cardsDealt = false;
        // cardsDealt is reset before the chain starts; PlayerDealsCards_RT, at the end of
        // DeckCutSequence_RT → CutShuffle_Sequence_RT → PlayerDealsCards_RT, sets it to true.
        StartCoroutine(DeckCutSequence_RT());
        // Polls the flag each tick; if any step of the cut and deal chain stops before the end,
        // this loop never exits.
        while (!cardsDealt)
        {
            yield return YieldOps.FixedUpdate;
        }

        // 50-tick pause after the deal before the name tags flip.
        for (int i = 0; i < 50; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Flip the name tags, starting from the local player
        for (int i = 0; i < GameLogic.Instance.PlayerCount; i++)
        {
            // Starts at the local player's number and walks round the table. For example, local
            // player 3 of 4 gives raw values 3, 4, 5 and 6, which wrap into the 1 to PlayerCount+1
            // range as player numbers 3, 4, 1 and 2.
            int playerNumber = (int)((float)(GameLogic.Instance.LocalClientPlayerNumber + i)).WrapFloatValue(1f, GameLogic.Instance.PlayerCount + 1);
            TurnIndicator.Instance.NameTagFlip(playerNumber);
            yield return new WaitForSeconds(0.25f);
        }
        yield return new WaitForSeconds(0.25f);

        // The wording depends on whose turn it is: the local client sees the start text, everyone
        // else sees the current player's name.
        if (GameLogic.Instance.IsLocalClientsTurn())
        {
            string startText = "-" + LK_RoomMenu_Start.GetLocalizedString() + "-";
            TurnIndicator.Instance.InitializeTurnIndicator(startText);
        }
        else
        {
            string turnText = LK_NameTag_TurnPName.GetLocalizedString();
            string playerName = NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(GameLogic.Instance.CurrentTurnPlayerNumber, 16);
            // A null name is replaced with an empty string, so the placeholder never stays in the
            // text.
            turnText = turnText.Replace("<PlayerName>", playerName ?? "");
            TurnIndicator.Instance.InitializeTurnIndicator(turnText);
        }

        // Lifting the overlay, clearing the INTRO flag and allowing the pause menu are the last
        // steps, so IsIntroComplete only becomes true here.
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(false);
        ClearOngoingSequence();
        CameraController.Instance.AllowPauseMenu = true;
    }

    /// <summary>
    /// Picks the avatar that cuts and deals. Below six players it is the seat opposite the local
    /// player; with six or more it is the player at the far side of the table along +z.
    /// </summary>
    AIPlayer GetDealer()
    {
        AIPlayer dealer;
        // The copy is trimmed to PlayerCount, so the search and indexing below only cover seated
        // players.
        AIPlayer[] players = GameLogic.Instance.AIPlayers.ToArray();
        Array.Resize(ref players, GameLogic.Instance.PlayerCount);

        int dealerIndex = 0;
        // Opposite seat = local index plus half the table. For example, local player 1 of 4 gives
        // 0 + 2 = index 2; local player 2 of 2 gives 1 + 1 = 2, which wraps to index 0.
        if (GameLogic.Instance.PlayerCount < 6)
        {
            // The player sitting across from the local player
            dealerIndex = (GameLogic.Instance.LocalClientPlayerNumber - 1 + GameLogic.Instance.PlayerCount / 2).WrapIntValue_(0, GameLogic.Instance.PlayerCount - 1);
            dealer = players[dealerIndex];
        }
        else
        {
            // Fallback: index PlayerCount / 2 (3 for six players) stays the dealer when no head
            // position passes the z test below.
            dealerIndex = GameLogic.Instance.PlayerCount / 2;
            dealer = players[dealerIndex];

            // Starts at 0, so only players at z >= 0 can take over; among those, later array
            // entries win ties.
            float farthestZ = 0f;
            foreach (AIPlayer player in players)
            {
                if (player.CinematicRig.Head.position.z >= farthestZ)
                {
                    farthestZ = player.transform.position.z;
                    dealer = player;
                }
            }
        }
        return dealer;
    }

    /// <summary>
    /// Runs during StandardSetup, before the first frame of the intro, so audio data is loading
    /// while the screen is black.
    /// </summary>
    void Music_Init()
    {
        // Reset OST audio mixing
        SFXSourcePool.Instance.SetAmgMusicVolume_Linear(1.000f);

        // Both intro tracks load for every difficulty, since Music_Play always queues them.
        MusicManager.Instance.LoadTrackAudioData("intro");
        MusicManager.Instance.LoadTrackAudioData("intro2");

        // Custom Music for Debug/Testing Pitty
        if (GameLogic.Instance.CPULevel == AIPlayer.AIDifficultyPreset.PITY)
        {
            // The PITY preset uses only its own track, so the main and turn tracks are not loaded.
            MusicManager.Instance.LoadTrackAudioData("pity");
            return;
        }

        MusicManager.Instance.LoadTrackAudioData("main");
        MusicManager.Instance.LoadTrackAudioData("yourTurn");
        MusicManager.Instance.LoadTrackAudioData("yourTurnToMain");
    }

    /// <summary>
    /// Starts the intro music and the coroutine chain that switches tracks as the match unfolds. It
    /// is called by each intro once the 25-tick black hold ends.
    /// </summary>
    void Music_Play()
    {
        // A linear factor of 1.25 raises the music above the 1.0 that Music_Init set.
        SFXSourcePool.Instance.SetAmgMusicVolume_Linear(1.25f);
        // A synchronous load guarantees "intro" is ready before EnqueueTrack asks for it.
        MusicManager.Instance.LoadTrackAudioData_Sync("intro");

        // "intro" plays once from the start, and "intro2" is queued to follow it.
        MusicManager.Instance.EnqueueTrack(name: "intro",
        nextTrackStartTimeSec: 0f,
        skipSameTrack: false, nudgeTimeOnSkip: 0f,
        clipDuration: -1f,
        loop: false,
        uninterruptable: false,
        priority: 140);

        // intro2 is scheduled one frame's deltaTime before intro ends, so it loops straight after
        // it without a gap.
        MusicManager.Instance.EnqueueTrack(name: "intro2",
        nextTrackStartTimeSec: MusicManager.Instance.GetTrackLength("intro") - Time.deltaTime,
        skipSameTrack: false, nudgeTimeOnSkip: 0.0f,
        clipDuration: 6.857143f,
        loop: true,
        uninterruptable: false,
        priority: 140);

        // Online VS Music State Controller
        if (GameLogic.Instance.CPULevel == AIPlayer.AIDifficultyPreset.PITY)
        {

            // Picks the track-switching chain by difficulty: PITY waits for a card flip and then
            // hands over to its own track, while the other presets alternate between main and
            // yourTurn.
            StartCoroutine(AwaitFirstCardFlip_Pity_RT());
        }
        else
        {
            // If the CPU is 3-A-M or any of the more "human-like" ones.
            StartCoroutine(AwaitFirstCardFlip_RT());
        }
    }

    /// <summary>
    /// Switches from the intro loop to "main" once any field card is on fire, then starts the
    /// turn-based alternation between "main" and "yourTurn".
    /// </summary>
    private IEnumerator AwaitFirstCardFlip_RT()
    {
        // Waiting for the first card to flip before the intro track starts switching to the main track.
        bool hasFirstCardFlipped = false;
        // Scans every field card each tick until one reports IsOnFire.
        while (!hasFirstCardFlipped)
        {
            // This is slow as heck, but performance isn't really an issue here. F it.
            foreach (AcreCard card in GameLogic.Instance.FieldCards)
            {
                if(card.IsOnFire)
                {
                    hasFirstCardFlipped = true;
                    break;
                }
            }
            yield return YieldOps.FixedUpdate;
        }

        // Clearing first drops the looping intro2 entry, so "main" is the only queued track.
        MusicManager.Instance.ClearQueue();
        // "main" starts at the next odd measure of the playing track and loops.
        MusicManager.Instance.EnqueueTrack(name: "main",
            // Play, starting from the next odd measure of the current track.
            nextTrackStartTimeSec: MusicManager.Instance.GetCurrentTrackNextOddMeasureTimeSec(4),
            skipSameTrack: false, nudgeTimeOnSkip: 0.033f,
            clipDuration: MusicManager.Instance.GetTrackLength("main") - 0.008f, // cut the twinkle at the end
            loop: true,
            uninterruptable: false,
            priority: 140);

        // From here the turn tracks take over, and the two Await coroutines hand off to each
        // other.
        StartCoroutine(AwaitLocalClientsTurn_RT());
    }

    /// <summary>
    /// Waits for the local client's turn, then queues "yourTurn" at a measure boundary. It exits
    /// quietly if the game is set while waiting.
    /// </summary>
    private IEnumerator AwaitLocalClientsTurn_RT()
    {
        // Polled every tick; GameSet ends the chain so no turn track is queued after the match
        // ends.
        while (!GameLogic.Instance.IsLocalClientsTurn())
        {
            if (GameLogic.Instance.GameSet)
            {
                yield break;
            }
            yield return YieldOps.FixedUpdate;
        }

        // 12/28 ≈ 0.4286 seconds is added to the measure time at which "yourTurn" starts.
        const float anticipation = 12f / 28f;
        float trackStartTime = 0f;
        // The boundary depends on what is playing: an intro track starts the turn track on its
        // next odd measure, anything else on its next even measure.
        if(MusicManager.Instance.CurrentTrackInfo.TrackName.Contains("intro"))
            trackStartTime = MusicManager.Instance.GetCurrentTrackNextOddMeasureTimeSec(4) + anticipation;
        else
            trackStartTime = MusicManager.Instance.GetCurrentTrackNextEvenMeasureTimeSec(4) + anticipation;

        // Clearing drops the looping "main" entry so it does not resume over the turn track.
        MusicManager.Instance.ClearQueue();
        MusicManager.Instance.EnqueueTrack(name: "yourTurn",
            // Play, starting from the next odd measure of the current track + anticipation.
            nextTrackStartTimeSec: trackStartTime,
            skipSameTrack: false, nudgeTimeOnSkip: 0.033f,
            clipDuration: MusicManager.Instance.GetTrackLength("yourTurn"),
            loop: true,
            uninterruptable: false,
            priority: 140);

        // Hands control to the turn-end watcher, which chains back here, so the two alternate
        // until GameSet.
        StartCoroutine(AwaitLocalClientsTurnEnd_RT());
    }

    /// <summary>
    /// Mirror of AwaitLocalClientsTurn_RT: waits for the local turn to end, then queues the
    /// transition clip and "main" again.
    /// </summary>
    private IEnumerator AwaitLocalClientsTurnEnd_RT()
    {
        // Loops while the turn lasts; GameSet ends the chain here as well.
        while (GameLogic.Instance.IsLocalClientsTurn())
        {
            if(GameLogic.Instance.GameSet)
            {
                yield break;
            }
            yield return YieldOps.FixedUpdate;
        }

        // The queue is cleared before the transition is queued, so the looping "yourTurn" entry
        // does not come back.
        MusicManager.Instance.ClearQueue();
        MusicManager.Instance.ClearQueue();

        // The transition clip starts at the next measure boundary and plays once.
        MusicManager.Instance.EnqueueTrack(name: "yourTurnToMain",
            nextTrackStartTimeSec: MusicManager.Instance.GetCurrentTrackNextMeasureTimeSec(4),
            skipSameTrack: false, nudgeTimeOnSkip: 0.033f,
            clipDuration: MusicManager.Instance.GetTrackLength("yourTurnToMain"),
            loop: false,
            uninterruptable: false,
            priority: 140);

        // "main" is scheduled 0.016 s before the transition clip's length, so the two overlap
        // slightly instead of leaving a gap.
        MusicManager.Instance.EnqueueTrack(name: "main",
            nextTrackStartTimeSec: MusicManager.Instance.GetTrackLength("yourTurnToMain") - 0.016f,
            skipSameTrack: false, nudgeTimeOnSkip: 0.033f,
            clipDuration: MusicManager.Instance.GetTrackLength("main"),
            loop: true,
            uninterruptable: false,
            priority: 140);

        // Restarts the wait for the next local turn.
        StartCoroutine(AwaitLocalClientsTurn_RT());
    }

    /// <summary>
    /// PITY-preset variant: it only counts a card flip while no double-down prompt is open, waits 3
    /// s and for any prompt to close, then hard-stops the intro and starts the pity track.
    /// </summary>
    private IEnumerator AwaitFirstCardFlip_Pity_RT()
    {
        // Waiting for the first card to flip before the intro track starts switching to the main track.
        bool hasFirstCardFlipped = false;
        // Cards are only scanned while no double-down prompt is open, so a flip during a prompt is
        // not counted until the prompt closes.
        while (!hasFirstCardFlipped)
        {
            if (!GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                // This is slow as heck, but performance isn't really an issue here. F it.
                foreach (AcreCard card in GameLogic.Instance.FieldCards)
                {
                    if (card.IsOnFire)
                    {
                        hasFirstCardFlipped = true;
                        break;
                    }
                }
            }
            yield return YieldOps.FixedUpdate;
        }

        // After the flip it waits 3 s, then for any prompt to close, before the music changes.
        yield return new WaitForSeconds(3f);

        while (GameLogic.Instance.OngoingDoubleDownPrompt) yield return YieldOps.FixedUpdate;

        // Stops all music and sets the volume in dB, unlike the linear setters used elsewhere.
        MusicManager.Instance.ActuallyStopHolyShit();
        SFXSourcePool.Instance.SetAmgMusicVolume_dB(1f);
        // Priority 150, above the 140 used by every other track here, and uninterruptable, so the
        // other track-switching chains do not replace it.
        MusicManager.Instance.EnqueueTrack(name: "pity",
            nextTrackStartTimeSec: 0f,
            skipSameTrack: false, nudgeTimeOnSkip: 0.0f,
            clipDuration: 166.4f,
            loop: true,
            uninterruptable: true,
            priority: 150);
    }

    // Card Count Sequence
    [VInspector.Foldout("Card Count Sequence")]
    // References
    [SerializeField, MustBeAssigned] private GameObject prop_tableDeck;
    [SerializeField, MustBeAssigned] private AudioSFX cardSlideSFX;
    [MustBeAssigned] [SerializeField] private AudioSFX cardCutSFX;
    [MustBeAssigned] [SerializeField] private AudioSFX cardRiffleSFX;
    [MustBeAssigned] [SerializeField] private Renderer tableDeckBurnerModel;
    [SerializeField, MustBeAssigned] ParticleSystem tableDeckEmbers;
    /// <summary>
    /// The card stacks fan out next to the deck during the count and are hidden whenever the single
    /// burner model of the deck is shown.
    /// </summary>
    [SerializeField] GameObject[] cardStacks;
    // Current Data
    [SerializeField] Vector3 tableDeck_LookFromPoint = new Vector3(-0.05f,0.15f, 0.2f);
    /// <summary>
    /// -Vector3.one marks "not yet captured". TableDeckReveal_RT records the real position, and
    /// CutShuffle_Sequence_RT falls back to the deck's current position if the marker is still
    /// there.
    /// </summary>
    [SerializeField, MyBox.ReadOnly()] Vector3 tableDeckOriginalPosition = -Vector3.one;
    /// <summary>
    /// Local offset in the dealer's space where the deck appears and where it returns when
    /// collected; it is transformed with TransformPoint each time.
    /// </summary>
    [SerializeField] private Vector3 tableDeckDealerOffset = new Vector3(0f, 0.7579f, 00.41641f);
    /// <summary>
    /// Number of ticks for the deck's burn-in.
    /// </summary>
    [SerializeField] int tableDeckBurnDuration = 50;
    // Cut-Params
    [SerializeField] float stackSpread = 0.125f;
    /// <summary>
    /// Animation frames of the dealer rig. HandleDeckCollection reads only index 1 (72 by default),
    /// the frame after which the deck is hidden.
    /// </summary>
    [SerializeField] int[] collectStackOnFrames = new int[] { 80, 72, 62 };
    /// <summary>
    /// Not read by the shown code; the stack lerp speeds are passed to HandleStackPosition
    /// directly.
    /// </summary>
    float stackPosLerpSpeed =0.25f;
    /// <summary>
    /// Filled by StoreStackPositions and read by RestoreStackPositions; the starting empty array
    /// makes a restore before any store throw unless cardStacks is also empty.
    /// </summary>
    Vector3[] initialStackPositions = new Vector3[]{};
    // YapCardCount_RT Config
    [Header("YapCardCount_RT Config")] bool cardCountYapped = false;
    /// <summary>
    /// Timing, motion and audio settings for YapCardCount_RT, grouped so they can be tuned in the
    /// inspector.
    /// </summary>
    [SerializeField, OverrideLabel("YapCardCount_RT Config")] YapCardCount_RT_Config yccRT_Cfg;
    /// <summary>
    /// Settings read only by YapCardCount_RT.
    /// </summary>
    [Serializable]
    class YapCardCount_RT_Config
    {
        /// <summary>
        /// Every clip here is loaded at the start of the count and unloaded at its end; a clip left
        /// unassigned is skipped where the code checks audioClip for null.
        /// </summary>
        public AudioSFX sfxFlip;
        public AudioSFX sfxTapeDeckStart, sfxTapeDeckOpen, sfxTapeDeckInsert, sfxTapeDeckWindStop, sfxTapeDeckFeed, sfxTapeDeckPowerOn, sfxTapeDeckWindStart, sfxTapeDeckWinding, sfxTypeWriterClicking, sfxTapeDeckStall, sfxTypeWriterStall, sfxTapeDeckEject, sfxTapeDeckClose;
        
        /// <summary>
        /// durations[0] is the trap-door travel time and durations[1] the card-counter flip time,
        /// both in seconds; both indices must exist.
        /// </summary>
        public float[] durations = new float[] { 0.25f, 0.25f };
        /// <summary>
        /// How far the trap door sinks, in world units, along -Y.
        /// </summary>
        public float trapDoorTravelDist = 0.1169207f;

        /// <summary>
        /// Steepness passed to Ops.ELerp for the counter flips.
        /// </summary>
        public float bounce_elerpSteepness = 0.25f;
        /// <summary>
        /// Parameters for Ops.BounceCurve in the counter's spring-open flip.
        /// </summary>
        public float bounce_power = 0.5f, bounce_freq = 6f, bounce_dampening = 4f;

        /// <summary>
        /// Closed (rot_0) and open (rot_1) local rotations of the card counter; the count shows
        /// while it rests at rot_1.
        /// </summary>
        public Vector3 cardCounterRot_0 = new Vector3(-90f, 0f, 0f), cardCounterRot_1 = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Seconds the finished count stays readable; the restart sound is scheduled 0.15 s before
        /// this ends.
        /// </summary>
        public float playerReadTimeSec = 4.00f;

        // Dev Parameters
        public float d_spatialBlend = 1f, d_volumeFactor = 0.75f;
        public float d_windStartDelay = 0.1f, d_windFadeTime = 0.1f;
        public float d_clickFreq = 12.5f;
    }

    /// <summary>
    /// Static, so deposits survive across instances and scene reloads until something clears them.
    /// Bonus and penalty helpers add to it, TryGetUCSPayout sums it, and
    /// CheckNotif_UtilityCreditsScore_RT clears it.
    /// </summary>
    static List<BraleDor.UIScoreCounter.DepositInfo> s_NotifUtilityCreditsScoreDepositBuffer = new List<BraleDor.UIScoreCounter.DepositInfo>();

    /// <summary>
    /// One table variant: the trap door and card counter animated by YapCardCount_RT, and the three
    /// counter texts it updates.
    /// </summary>
    [Serializable]
    class GameTable
    {
        [MustBeAssigned] public GameObject Table;
        [MustBeAssigned] public GameObject TrapDoor;
        [MustBeAssigned] public GameObject CardCounter;
        [MustBeAssigned] public TextMeshPro tmpCardCounterUtility;
        [MustBeAssigned] public TextMeshPro tmpCardCounterRedraw;
        [MustBeAssigned] public TextMeshPro tmpCardCounterBlank;
    }
    /// <summary>
    /// Stores the connected client ids seen at the last PlayerBecomesCPUSeq_Check, so the next
    /// check can spot a client that has disconnected.
    /// </summary>
    [Serializable]
    class CFG_PlayerBecomesCPUSeq
    {
        public List<ulong> connectedClientIds;
    }

    /// <summary>
    /// Plays the dealer's cut animations in order (3, 4, 5, then idle 0). It frames the deck after
    /// animation 4 and starts CutShuffle_Sequence_RT alongside animation 5.
    /// </summary>
    IEnumerator DeckCutSequence_RT()
    {
        // Chosen once here; CutShuffle_Sequence_RT chooses again with the same rule, so both refer
        // to the same player while seating does not change.
        AIPlayer dealer = GetDealer();
        CinematicRig dealerCrig = dealer.CinematicRig;

        // Start Deck-Cut Animations
        dealerCrig.PlayAnimation(3);
        // The one-tick wait lets the animator switch clips; otherwise the finished check could
        // read the previous clip's state.
        yield return YieldOps.FixedUpdate; // Wait a frame for animation change-over...
        while (!dealerCrig.IsCurrentClipFinished(0))
            yield return YieldOps.FixedUpdate;

        // Animation 4 plays for a fixed 25 ticks, during which camera input is forced to none on
        // each tick.
        dealerCrig.PlayAnimation(4);
        for (int i = 0; i < 25; i++)
        {
            CameraController.Instance.SetInputState_None();
            yield return YieldOps.FixedUpdate;
        }

        // Frames the deck from a fixed offset above and behind its resting position.
        CameraController.Instance.LookAtPoint(tableDeckOriginalPosition, tableDeckOriginalPosition + tableDeck_LookFromPoint, 70f);

        // Runs alongside animation 5; the shuffle coroutine drives the cards while this one only
        // sequences the dealer's animation.
        StartCoroutine(CutShuffle_Sequence_RT(dealerCrig));
        dealerCrig.PlayAnimation(5);
        yield return YieldOps.FixedUpdate; // Wait a frame for animation change-over...
        while (!dealerCrig.IsCurrentClipFinished(0))
            yield return YieldOps.FixedUpdate;
        // Clip 0 returns the dealer to idle once the cut clip finishes; CutShuffle_Sequence_RT
        // later plays 6 and then 0 on the same rig.
        dealerCrig.PlayAnimation(0);
        // End Deck-Cut Animations
    }

    /// <summary>
    /// Set true only by PlayerDealsCards_RT; OnlineVs_Intro_Pt2_RT polls it to know when the deal
    /// is finished.
    /// </summary>
    [VInspector.EndFoldout]
    bool cardsDealt = false;

    /// <summary>
    /// Records the deck's resting position, moves the deck into the dealer's hand, and burns its
    /// model in from progress 0 to 1 while hiding the card stacks.
    /// </summary>
    IEnumerator TableDeckReveal_RT()
    {
        // Captured before the move below, so later code knows where the deck rests on the table.
        tableDeckOriginalPosition = prop_tableDeck.transform.position;
        // TransformPoint puts the deck at the dealer's hand offset, following the dealer's
        // rotation.
        prop_tableDeck.transform.position = GetDealer().transform.TransformPoint(tableDeckDealerOffset);

        prop_tableDeck.SetActive(true);

        // The renderer is disabled while progress is forced to 0, so the model does not show at
        // its last progress before the burn starts.
        Material[] rendererMats = tableDeckBurnerModel.materials.ToArray();
        foreach (Material rendererMat in rendererMats)
        {
            rendererMat.SetFloat("_Progress", 0f);
        }
        // The renderer is switched back on a few lines below, after the embers start.
        tableDeckBurnerModel.enabled = false;

        // Embers play for the whole burn-in and stop once it completes.
        tableDeckEmbers.gameObject.SetActive(true);
        tableDeckEmbers.Play();

        // Reveal The Table-Deck & Hide the Card Stacks ==

        prop_tableDeck.SetActive(true);
        tableDeckBurnerModel.gameObject.SetActive(true);
        tableDeckBurnerModel.enabled = true;

        // Only the burner model shows during the reveal; CutShuffle_Sequence_RT switches to the
        // stacks after the cut.
        foreach (GameObject cardStack in cardStacks)
        {
            cardStack.SetActive(false);
        }

        // Burn in Table-Deck ==
        for (int i = 0; i < tableDeckBurnDuration; i++)
        {
            foreach (Material rendererMat in rendererMats)
            {
                // i / (duration - 1) reaches exactly 1 on the last tick; with 50 ticks, tick 49
                // gives progress 1.
                rendererMat.SetFloat("_Progress", Mathf.Lerp(0f, 1f, i / (tableDeckBurnDuration - 1f)));
            }
            yield return YieldOps.FixedUpdate;
        }
        // The model stays visible at progress 1 after the embers stop.
        tableDeckEmbers.Stop();
    }

    /// <summary>
    /// Cuts and counts the deck. The deck slides left, the view switches from the single model to
    /// the card stacks, and the stacks follow it until YapCardCount_RT finishes. Then the dealer
    /// collects the deck, everything goes back to its resting state, and the deal starts.
    /// </summary>
    IEnumerator CutShuffle_Sequence_RT(CinematicRig _dealerCrig)
    {
        // Try to always trust the component over the editor data, but still check!
        if (tableDeckOriginalPosition == -Vector3.one)
        {
            // Reached only if TableDeckReveal_RT never ran, so the deck's current position stands
            // in as its resting position.
            tableDeckOriginalPosition = prop_tableDeck.transform.position;
        }

        // Capture the Initial Positions of the Card Stacks
        StoreStackPositions();

        // The collider is off from here on; the cleanup below re-activates objects but does not
        // turn the collider back on.
        prop_tableDeck.GetComponent<Collider>().enabled = false;

        // Table Deck Slides Over
        SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position, cardSlideSFX);
        {
            // A lerp factor of 0.25 per tick covers 1 - 0.75^30 (about 99.98%) of the 0.125 slide
            // in 30 ticks, so the deck ends within a few hundred-thousandths of a unit of its
            // target.
            Vector3 initialPos = prop_tableDeck.transform.position;

            for (int i = 0; i < 30; i++)
            {
                // The target uses the deck's current right vector, so a rotated deck slides along
                // its own left side.
                prop_tableDeck.transform.position = Vector3.Lerp(prop_tableDeck.transform.position, initialPos + (-prop_tableDeck.transform.right * stackSpread), 0.25f);
                yield return YieldOps.FixedUpdate;
            }
        }
        // The cut sound plays once the slide finishes.
        SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position, cardCutSFX);


        // The single deck model is swapped for the separate card stacks, which GetStackPositions
        // lines up beside the deck.
        tableDeckBurnerModel.gameObject.SetActive(false); // switch over
        foreach (GameObject cardStack in cardStacks)
        {
            cardStack.SetActive(true);
        }

        // Reset before YapCardCount_RT starts; that coroutine sets it true when the counter has
        // closed.
        cardCountYapped = false;
        StartCoroutine(YapCardCount_RT());
        // Runs each tick while the count moves the deck, so the stacks trail behind it with a 0.25
        // lerp.
        while (!cardCountYapped)
        {
            HandleStackPosition(0.25f);

            yield return YieldOps.FixedUpdate;
        }
        // A factor of 1 snaps the stacks to their exact slots before collection starts.
        HandleStackPosition(1f);

        // LookAtField(-1) returns the camera to the field view during the collection.
        CameraController.Instance.LookAtField(-1);
        _dealerCrig.PlayAnimation(6);
        yield return YieldOps.FixedUpdate; // Wait a frame for animation change-over...

        // Same choice as in DeckCutSequence_RT, recomputed here because only the rig was passed
        // in.
        AIPlayer dealer = GetDealer();
        // This loop waits one frame per step (yield null), so the deck follows the dealer's hand
        // every frame.
        while (!_dealerCrig.IsCurrentClipFinished(0))
        {
            HandleDeckCollection(dealer);
            yield return null;
        }
        // Back to the idle clip once collection is done.
        _dealerCrig.PlayAnimation(0);


        // Done, cleanup
        prop_tableDeck.SetActive(false);
        {
            // Puts the visual state back as it was before the cut: the deck model is visible under
            // a hidden parent and the stacks are hidden.
            tableDeckBurnerModel.gameObject.SetActive(true);
            foreach (GameObject cardStack in cardStacks)
            {
                cardStack.SetActive(false);
            }
            // Returns the deck to its resting position, ready for the next intro.
            prop_tableDeck.transform.position = tableDeckOriginalPosition;
        }
        // Must run after StoreStackPositions from the start of this coroutine, or the length check
        // throws.
        RestoreStackPositions();

        // Continues the chain into the deal; cardsDealt is set at its end.
        StartCoroutine(PlayerDealsCards_RT(_dealerCrig));
    }

    /// <summary>
    /// Slot i sits stackSpread × i along the deck's right vector. With 0.125 and three stacks, the
    /// slots are 0, 0.125 and 0.25 units from the deck.
    /// </summary>
    Vector3[] GetStackPositions()
    {
        Vector3[] finalPositions = new Vector3[cardStacks.Length];
        for (int i = 0; i < cardStacks.Length; i++)
        {
            finalPositions[i] = prop_tableDeck.transform.position + prop_tableDeck.transform.right * stackSpread * (i);
        }
        return finalPositions;
    }

    /// <summary>
    /// Moves each stack toward its slot by the given fraction: 0.25 gives a trailing follow, and 1
    /// snaps.
    /// </summary>
    void HandleStackPosition(float _lerpSpeed)
    {
        var stackPositions = GetStackPositions();
        for (int i = 0; i < cardStacks.Length; i++)
        {
            var stack = cardStacks[i];
            stack.transform.position = Vector3.Lerp(stack.transform.position, stackPositions[i], _lerpSpeed);
        }
    }

    [Unused]
    void HandleStackCollection(CinematicRig _farSideCrig)
    {
        var af = _farSideCrig.Animator.GetCurrentFrame();
        for (int i = 0; i < cardStacks.Length; i++)
        {
            if (af >= collectStackOnFrames[i])
                cardStacks[i].SetActive(false);
        }
    }

    /// <summary>
    /// Called every frame during collection. Once the dealer's animation reaches
    /// collectStackOnFrames[1] the deck is hidden; until then it slides toward the dealer's hand
    /// offset.
    /// </summary>
    void HandleDeckCollection(AIPlayer _dealer)
    {
        if (_dealer.CinematicRig.Animator.GetCurrentFrame() >= collectStackOnFrames[1])
            prop_tableDeck.SetActive(false);

        prop_tableDeck.transform.position = Vector3.Lerp(prop_tableDeck.transform.position, _dealer.transform.TransformPoint(tableDeckDealerOffset), 0.25f);
    }


    /// <summary>
    /// Allocates a new array each time, so a change in the cardStacks count between store and
    /// restore is caught by the length check.
    /// </summary>
    void StoreStackPositions()
    {
        initialStackPositions = new Vector3[cardStacks.Length];
        for (int i = 0; i < cardStacks.Length; i++)
        {
            initialStackPositions[i] = cardStacks[i].transform.position;
        }
    }

    void RestoreStackPositions()
    {
        // Throws if the stored positions do not match the current stacks, for example when no
        // StoreStackPositions call preceded this one.
        if (initialStackPositions.Length != cardStacks.Length) throw (new Exception($"{nameof(RestoreStackPositions)}: Length mismatch between initialStackPositions and cardStacks!"));

        for (int i = 0; i < cardStacks.Length; i++)
        {
            cardStacks[i].transform.position = initialStackPositions[i];
        }
    }

    [Unused]
    IEnumerator YapCardCount_V1_RT()
    {
        // counters
        int utilityCardCount = GameLogic.Instance.CardDeck.CardSuitCount.Utilities;
        int redrawCardsCount = GameLogic.Instance.CardDeck.CardSuitCount.Redraws;
        int blankCardCount = GameLogic.Instance.CardDeck.CardSuitCount.Blanks;

        // ==
        for (int i = 0; i < 50; i++)
            yield return YieldOps.FixedUpdate;
        // ===


        // Show the Counts ==
        ShowCardCount(cardStacks[0], utilityCardCount);
        ShowCardCount(cardStacks[1], redrawCardsCount);
        ShowCardCount(cardStacks[2], blankCardCount);

        // Look From Player
        CameraController.Instance.LookAtPoint(CameraController.Instance.ThisCamera.transform.position + CameraController.Instance.ThisCamera.transform.forward, CameraController.Instance.ThisCamera.transform.position, 65f);
        for (int i = 0; i < 200; i++) // 3.6 seconds
            yield return YieldOps.FixedUpdate;


        HideCardCount(cardStacks[0], utilityCardCount);
        HideCardCount(cardStacks[1], redrawCardsCount);
        HideCardCount(cardStacks[2], blankCardCount);

        cardCountYapped = true;
    }
    [Unused]
    void ShowCardCount(GameObject _cardStack, int _amount)
    {
        // Get text component in child-gameObject.
        ComponentOps.TryGetComponentInChildren<TextMeshPro>(_cardStack, out TextMeshPro txtCardCount);

        if (txtCardCount == null) { DebugOps.LogError("FUCK: txtCardCount = null", gameObject); }
        txtCardCount.text = $"x {_amount}";
        txtCardCount.gameObject.transform.parent.gameObject.SetActive(true);
    }

    [Unused]
    void HideCardCount(GameObject _cardStack, int _amount)
    {
        // Get text component in child-gameObject.
        ComponentOps.TryGetComponentInChildren<TextMeshPro>(_cardStack, out TextMeshPro txtCardCount);

        txtCardCount.text = $"x {_amount}";
        txtCardCount.gameObject.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Animates the table's card counter, which runs while CutShuffle_Sequence_RT keeps the stacks
    /// beside the deck. The deck sinks on the trap door, the counter flips open and ticks up one
    /// randomly chosen card type every two fixed ticks, then everything reverses; cardCountYapped =
    /// true releases the shuffle coroutine. Before returning it waits for the last sounds, unloads
    /// the clips and restores their volumes.
    /// </summary>
    IEnumerator YapCardCount_RT()
    {
        // RelevantGameTable must be non-null here, so the player count has to be one of the four
        // supported values.
        GameTable gameTable = RelevantGameTable;
        GameObject trapDoor = RelevantGameTable.TrapDoor;
        GameObject cardCounter = RelevantGameTable.CardCounter;

        // Both parts start from a fixed state so a repeat match begins with the door shut and the
        // counter closed.
        trapDoor.transform.localPosition = new Vector3(0f, 0.351f, 0f);
        cardCounter.transform.localEulerAngles = yccRT_Cfg.cardCounterRot_0;

        // === Pre-Load SFX Early
        AudioSFX[] loadSFXs =
        {
            yccRT_Cfg.sfxTapeDeckStart, yccRT_Cfg.sfxTapeDeckOpen, yccRT_Cfg.sfxTapeDeckInsert,
            yccRT_Cfg.sfxTapeDeckWindStop, yccRT_Cfg.sfxTapeDeckFeed, yccRT_Cfg.sfxTapeDeckPowerOn,
            yccRT_Cfg.sfxTapeDeckWindStart, yccRT_Cfg.sfxTapeDeckWinding, yccRT_Cfg.sfxTypeWriterClicking,
            yccRT_Cfg.sfxTapeDeckStall, yccRT_Cfg.sfxTypeWriterStall, yccRT_Cfg.sfxTapeDeckEject, 
            yccRT_Cfg.sfxTapeDeckClose
        };
        // Loading starts now and is awaited later, after the 50-tick slide, so the slide hides the
        // load time.
        UniTask loadSFXsAsync = AudioSFX.LoadAudioClips_Async(loadSFXs);
        // The original volumes are saved before the scaling below, and loadSFXs[i] is restored
        // from volumeCache[i] at the end, so the two arrays must stay in the same order.
        float[] volumeCache = loadSFXs.Select(x => x.volume).ToArray();

        // These settings change the shared AudioSFX assets themselves; at the end only the volume
        // is put back from the cache.
        foreach (var sfx in loadSFXs)
        {
            sfx.spatialBlend = yccRT_Cfg.d_spatialBlend;
            sfx.volume *= yccRT_Cfg.d_volumeFactor;
        }
        // === ===

        // Slide Back ===
        for (int i = 0; i < 50; i++)
        {
            // Slides the deck toward tableDeckOriginalPosition offset one stackSpread to its left
            // over 50 ticks, then snaps it there.
            prop_tableDeck.transform.position = Vector3.Lerp(
                prop_tableDeck.transform.position, 
                tableDeckOriginalPosition + -prop_tableDeck.transform.right * stackSpread, 
                0.25f
            );
            yield return YieldOps.FixedUpdate;
        }
        // Snapping removes the remainder the lerp leaves, so the offset measured next is exact.
        prop_tableDeck.transform.position =
            tableDeckOriginalPosition + -prop_tableDeck.transform.right * stackSpread;
        // === ===

        // Calculate Table Deck's Position Relative to the Trap Door
        Vector3 tableDeckLocalPos = prop_tableDeck.transform.position - trapDoor.transform.position;
        // Waits for the clip load so the sounds below can actually play.
        while (!loadSFXsAsync.Status.IsCompleted())
        {
            yield return null;
        }

        // === AudioSource References
        AudioSource sfxTapeDeckOpen_as = null;

        // === Start Audio
        if (yccRT_Cfg.sfxTapeDeckStart.audioClip != null)
        {
            // Each spawn is guarded by a clip null check, so an unassigned sound is skipped.
            SFXSourcePool.Instance.SpawnSFX(trapDoor.transform.position, yccRT_Cfg.sfxTapeDeckStart);
        }
        
        // This source is kept so the sample step can stop it about 0.083 s later.
        if (yccRT_Cfg.sfxTapeDeckOpen.audioClip != null)
        {
            sfxTapeDeckOpen_as = SFXSourcePool.Instance.SpawnSFX(trapDoor.transform.position, yccRT_Cfg.sfxTapeDeckOpen);
        }
        
        if (yccRT_Cfg.sfxTapeDeckInsert.audioClip != null)
        {
            SFXSourcePool.Instance.SpawnSFX(trapDoor.transform.position, yccRT_Cfg.sfxTapeDeckInsert);
        }

        // Scheduled for the end of the door and flip motions: with the default 0.25 + 0.25 − 0.05,
        // it fires 0.45 s in.
        if (yccRT_Cfg.sfxTapeDeckWindStop.audioClip != null)
        {
            UniTask.Create(async () =>
            {
                await UniTask.WaitForSeconds(yccRT_Cfg.durations[0] + yccRT_Cfg.durations[1] - 0.05f, delayTiming: PlayerLoopTiming.FixedUpdate);
                SFXSourcePool.Instance.SpawnSFX(trapDoor.transform.position, yccRT_Cfg.sfxTapeDeckWindStop);
            }).Forget();
        }
        
        // === Swing Trap-Door Open
        Vector3 trapDoorPos_0 = trapDoor.transform.position;
        // The door's start and end points; they are swapped later to send the door back up.
        Vector3 trapDoorPos_1 = trapDoor.transform.position + Vector3.down * yccRT_Cfg.trapDoorTravelDist;

        // Time-based (deltaTime per frame), unlike the tick loops. The deck keeps its measured
        // offset from the door, so it sinks with it.
        for (float elapsed = 0; elapsed < yccRT_Cfg.durations[0]; elapsed += Time.deltaTime)
        {
            float lerp = Mathf.Lerp(0f, 1f, elapsed / yccRT_Cfg.durations[0]);
            trapDoor.transform.position = Vector3.Lerp(trapDoorPos_0, trapDoorPos_1, lerp);
            prop_tableDeck.transform.position = trapDoor.transform.position + tableDeckLocalPos;
            // Snaps the stacks to their slots each frame so they sink together with the deck.
            HandleStackPosition(1f);
            yield return null;
        }
        trapDoor.transform.position = trapDoorPos_1;

        // === Reset Card-Count
        
        int tmpCountBlanks = 0; int tmpCountRedraws = 0; int tmpCountUtilities = 0;
        // Counters start at zero and hidden; the blink loop below reveals them.
        gameTable.tmpCardCounterBlank.text    = $"{tmpCountBlanks   }";
        gameTable.tmpCardCounterRedraw.text   = $"{tmpCountRedraws  }";
        gameTable.tmpCardCounterUtility.text  = $"{tmpCountUtilities}";
        gameTable.tmpCardCounterBlank.gameObject.SetActive(false);
        gameTable.tmpCardCounterRedraw.gameObject.SetActive(false);
        gameTable.tmpCardCounterUtility.gameObject.SetActive(false);
        
        // Eases the counter from the closed to the open rotation over durations[1] seconds.
        for (float elapsed = 0; elapsed < yccRT_Cfg.durations[1]; elapsed += Time.deltaTime)
        {
            float lerp = Ops.ELerp(0f, 1f, elapsed / yccRT_Cfg.durations[1], yccRT_Cfg.bounce_elerpSteepness);
            cardCounter.transform.localEulerAngles = OpsVector3.LerpAngles(yccRT_Cfg.cardCounterRot_0, yccRT_Cfg.cardCounterRot_1, lerp);
            yield return null;
        }
        // Sets the exact end rotation after the loop's last partial step.
        cardCounter.transform.localEulerAngles = yccRT_Cfg.cardCounterRot_1;
        yield return null;
        
        // === Sample Audio
        CameraController.Instance.LookAtPoint(CameraController.Instance.ThisCamera.transform.position + CameraController.Instance.ThisCamera.transform.forward, CameraController.Instance.ThisCamera.transform.position, 65f, uninterruptable: false);
        AudioSource sfxTapeDeckFeed_as = null;
        // Fire-and-forget: after 2.5 × 0.0333 s it stops the open sound and starts the feed and
        // power-on sounds, while the coroutine goes on to the bounce below.
        UniTask.Create(async () =>
        {
            // Audio-Sample Wait Time: 2.5 Frames (0.03333333 * 2.5 = 0.08333333)
            await UniTask.WaitForSeconds(0.03333333f * 2.5f, delayTiming: PlayerLoopTiming.FixedUpdate);

            // The open source may be null when its clip was unassigned; the check avoids stopping
            // a missing source.
            if(sfxTapeDeckOpen_as != null) { sfxTapeDeckOpen_as.Stop(); }

            if (yccRT_Cfg.sfxTapeDeckFeed.audioClip != null)
            {
                sfxTapeDeckFeed_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckFeed);
            }
            if (yccRT_Cfg.sfxTapeDeckPowerOn.audioClip != null)
            {
                SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckPowerOn);
            }
        }).Forget();
        // === ===

        // === Flip Counter Casing Open
        for (float elapsed = 0; elapsed < yccRT_Cfg.durations[1]; elapsed += Time.deltaTime)
        {
            // BounceCurve drives a lerp back toward the closed rotation, giving a springy open
            // motion; the rotation is then set back to fully open.
            float elerp = Ops.BounceCurve(yccRT_Cfg.bounce_power, yccRT_Cfg.bounce_freq, yccRT_Cfg.bounce_dampening, elapsed / yccRT_Cfg.durations[1]);
            cardCounter.transform.localEulerAngles = OpsVector3.LerpAngles(yccRT_Cfg.cardCounterRot_1, yccRT_Cfg.cardCounterRot_0, elerp);
            yield return null;
        }
        cardCounter.transform.localEulerAngles = yccRT_Cfg.cardCounterRot_1;
        // === ===

        // Start The Counter
        AudioSource sfxTapeDeckWindStart_as = null;

        // The wind-start sound is scheduled 0.45 s ahead, and its source is later faded out by the
        // winding crossfade.
        if (yccRT_Cfg.sfxTapeDeckWindStart.audioClip != null)
        {
            UniTask.Create(async () =>
            {
                await UniTask.WaitForSeconds(0.45f, delayTiming: PlayerLoopTiming.FixedUpdate);
                 sfxTapeDeckWindStart_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckWindStart);
            }).Forget();
        }

        // Toggles all three counters each tick for 15 ticks; the explicit SetActive(true)
        // afterwards makes sure they end visible.
        for (int i = 0; i < 15; i++) // =0.5
        {
            gameTable.tmpCardCounterBlank.gameObject.SetActive(!gameTable.tmpCardCounterBlank.gameObject.activeInHierarchy);
            gameTable.tmpCardCounterRedraw.gameObject.SetActive(!gameTable.tmpCardCounterRedraw.gameObject.activeInHierarchy);
            gameTable.tmpCardCounterUtility.gameObject.SetActive(!gameTable.tmpCardCounterUtility.gameObject.activeInHierarchy);
            yield return YieldOps.FixedUpdate;
        }
        gameTable.tmpCardCounterBlank.gameObject.SetActive(true);
        gameTable.tmpCardCounterRedraw.gameObject.SetActive(true);
        gameTable.tmpCardCounterUtility.gameObject.SetActive(true);

        // Yellow Light
        for (int i = 0; i < 35; i++) yield return YieldOps.FixedUpdate;

        // Count the Cards ==
        AudioSource sfxTypeWriterClicking_as = null;
        AudioSource sfxTapeDeckWinding_as = null;

        // After d_windStartDelay, crossfades from the wind-start source to the winding source over
        // d_windFadeTime seconds.
        if (yccRT_Cfg.sfxTapeDeckWinding.audioClip != null)
        {
            // Audio-Sample Wait Time: 3 Frames (3 * 0.03333333 = 0.10 ~ 0.1)
            UniTask.Create(async () =>
            {
                await UniTask.WaitForSeconds(yccRT_Cfg.d_windStartDelay, delayTiming: PlayerLoopTiming.FixedUpdate);

                sfxTapeDeckWinding_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckWinding);

                for (float el = 0f, dur = yccRT_Cfg.d_windFadeTime; el < dur; el += Time.deltaTime)
                {
                    sfxTapeDeckWindStart_as.volume = Mathf.Lerp(yccRT_Cfg.sfxTapeDeckWindStart.volume, 0f, el / dur);
                    sfxTapeDeckWinding_as.volume = Mathf.Lerp(0f, yccRT_Cfg.sfxTapeDeckWinding.volume, el / dur);
                    await UniTask.Yield();
                }
                sfxTapeDeckWinding_as.volume = yccRT_Cfg.sfxTapeDeckWinding.volume;
            }).Forget();
        }

        // Shared with the click task below; setting it false ends that task's loop.
        bool isClicking = true;
        if (yccRT_Cfg.sfxTypeWriterClicking.audioClip != null)
        {
            sfxTypeWriterClicking_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTypeWriterClicking);

            UniTask.Create(async () => {
                // Loops the clicking clip by hand: it restarts playback when it stops and rewinds
                // once time passes 1/d_clickFreq. At 12.5 that is every 0.08 s.
                while (isClicking)
                {
                    // Loop if not playing.
                    if(!sfxTypeWriterClicking_as.isPlaying)
                        sfxTypeWriterClicking_as.Playback();
                    
                    if(sfxTypeWriterClicking_as.time >= 1f / yccRT_Cfg.d_clickFreq) // 80ms/tick
                        sfxTypeWriterClicking_as.time = 0f;

                    await UniTask.Yield();
                }
            }).Forget();
        }

        // Builds one entry per card in the deck, then shuffles them, so the three counters rise in
        // an interleaved order but end at the exact suit totals.
        List<AcreCard.AcreEvents> cardTypes = new List<AcreCard.AcreEvents>();

        for (int i = 0; i < GameLogic.Instance.CardDeck.CardSuitCount.Blanks; i++)
        {
            cardTypes.Add(AcreCard.AcreEvents.Nothing);
        }
        for (int i = 0; i < GameLogic.Instance.CardDeck.CardSuitCount.Redraws; i++)
        {
            cardTypes.Add(AcreCard.AcreEvents.Redraw);
        }
        for (int i = 0; i < GameLogic.Instance.CardDeck.CardSuitCount.Utilities; i++)
        {
            cardTypes.Add(AcreCard.AcreEvents.FoundUtility);
        }

        // Only the order changes; the number of each type stays fixed.
        cardTypes.Randomize();

        // Two fixed ticks per card: for example, 12 blanks, 6 redraws and 4 utilities make 22
        // cards, counted over 44 ticks.
        for (int i = 0; i < cardTypes.Count; i++)
        {
            switch (cardTypes[i])
            {
                case AcreCard.AcreEvents.Nothing:
                    gameTable.tmpCardCounterBlank.text = $"{++tmpCountBlanks}";
                    break;

                case AcreCard.AcreEvents.Redraw:
                    gameTable.tmpCardCounterRedraw.text = $"{++tmpCountRedraws}";
                    break;

                case AcreCard.AcreEvents.FoundUtility:
                    gameTable.tmpCardCounterUtility.text = $"{++tmpCountUtilities}";
                    break;
            }
            // Two ticks per card set the counting pace.
            yield return YieldOps.FixedUpdate;
            yield return YieldOps.FixedUpdate;
        }
        // === ===

        isClicking = false;
        // Ending the loop flag and turning looping off lets the clicking clip finish its current
        // pass and stop.
        if(sfxTypeWriterClicking_as != null)
        {
            sfxTypeWriterClicking_as.loop = false;
        }
        if(sfxTapeDeckWinding_as != null)
        {
            sfxTapeDeckWinding_as.Stop();
        }

        // Stall Sounds ==
        if (yccRT_Cfg.sfxTapeDeckStall.audioClip != null)
        {
            SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckStall);
        }
        if (yccRT_Cfg.sfxTypeWriterStall.audioClip != null)
        {
            SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTypeWriterStall);
        }
        // ===

        // Yellow light, & Spin-Start Counting SFX
        AudioSource sfxTapeDeckStart_as = null;

        // Scheduled to fire 0.15 s before the reading pause ends; with the default 4 s that is
        // 3.85 s.
        if (yccRT_Cfg.sfxTapeDeckStart.audioClip != null)
        {
            UniTask.Create(async () =>
            {
                await UniTask.WaitForSeconds(yccRT_Cfg.playerReadTimeSec - 0.15f, delayTiming: PlayerLoopTiming.FixedUpdate);

                sfxTapeDeckStart_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckStart);
            }).Forget();
        }

        // 8-tick blink to mark the end of the count, again forced to visible afterwards.
        for (int i = 0; i < 8; i++)
        {
            gameTable.tmpCardCounterBlank.gameObject.SetActive(!gameTable.tmpCardCounterBlank.gameObject.activeInHierarchy);
            gameTable.tmpCardCounterRedraw.gameObject.SetActive(!gameTable.tmpCardCounterRedraw.gameObject.activeInHierarchy);
            gameTable.tmpCardCounterUtility.gameObject.SetActive(!gameTable.tmpCardCounterUtility.gameObject.activeInHierarchy);
            yield return YieldOps.FixedUpdate;
        }
        gameTable.tmpCardCounterBlank.gameObject.SetActive(true);
        gameTable.tmpCardCounterRedraw.gameObject.SetActive(true);
        gameTable.tmpCardCounterUtility.gameObject.SetActive(true);

        // Player Reads Card Counter
        yield return new WaitForSeconds(yccRT_Cfg.playerReadTimeSec); // 4

        // Hide The Card-Props
        foreach (GameObject cardStack in cardStacks)
        {
            cardStack.SetActive(false);
        }

        // Prop Table Deck: Unhide!
        tableDeckBurnerModel.gameObject.SetActive(true);
        // Undoes the one-stackSpread left offset, so the deck model appears where the stacks were.
        prop_tableDeck.transform.position += prop_tableDeck.transform.right * stackSpread; // offset

        // Audio-Sample  ==
        AudioSource sfxTapeDeckInsert_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckInsert);
        AudioSource sfxTapeDeckEject_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckEject);
        AudioSource sfxTapeDeckClose_as = SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxTapeDeckClose);

        // Playback(1.3f) is the clip's start point for this source; see the existing note.
        sfxTapeDeckClose_as.Playback(1.3f); // Start near the end

        // Flip Card Counter Casing Closed
        for (float elapsed = 0; elapsed < yccRT_Cfg.durations[1]; elapsed += Time.deltaTime)
        {
            // Closes the counter with the same ease used to open it, ending exactly at the closed
            // rotation.
            float lerp = Ops.ELerp(0f, 1f, elapsed / yccRT_Cfg.durations[1], yccRT_Cfg.bounce_elerpSteepness);
            cardCounter.transform.localEulerAngles = OpsVector3.LerpAngles(yccRT_Cfg.cardCounterRot_1, yccRT_Cfg.cardCounterRot_0, lerp);
            yield return null;
        }
        cardCounter.transform.localEulerAngles = yccRT_Cfg.cardCounterRot_0;

        if (yccRT_Cfg.sfxFlip.audioClip != null)
        {
            SFXSourcePool.Instance.SpawnSFX(cardCounter.transform.position, yccRT_Cfg.sfxFlip);
        }

        yield return null;
        // ===

        // Swing the Trap-Door Closed
        trapDoorPos_1 = trapDoorPos_0;
        // Swaps the endpoints so the same lerp loop lifts the door back to its original height.
        trapDoorPos_0 = trapDoor.transform.position;

        for (float elapsed = 0; elapsed < yccRT_Cfg.durations[0]; elapsed += Time.deltaTime)
        {
            float lerp = Mathf.Lerp(0f, 1f, elapsed / yccRT_Cfg.durations[0]);
            trapDoor.transform.position = Vector3.Lerp(trapDoorPos_0, trapDoorPos_1, lerp);
            // The deck keeps the same offset from the door plus one stackSpread to the right while
            // it rises.
            prop_tableDeck.transform.position = trapDoor.transform.position + tableDeckLocalPos + prop_tableDeck.transform.right * stackSpread;
            yield return null;
        }
        // Final snap to the door's original height, with the deck placed at the same offset from
        // it.
        trapDoor.transform.position = trapDoorPos_1;
        prop_tableDeck.transform.position = trapDoor.transform.position + tableDeckLocalPos + prop_tableDeck.transform.right * stackSpread;

        // Stop Audio-Sample
        if(sfxTapeDeckFeed_as != null)
        {
            sfxTapeDeckFeed_as.Stop();
        }

        // Done with this segment!
        cardCountYapped = true;

        // Runs after cardCountYapped is set, so the shuffle coroutine has already moved on while
        // this one waits for the four tracked sources to finish.
        do
        {
            yield return YieldOps.FixedUpdate;
        }
        while (sfxTapeDeckStart_as.isPlaying || sfxTapeDeckInsert_as.isPlaying || sfxTapeDeckEject_as.isPlaying || sfxTapeDeckClose_as.isPlaying);

        // Release SFX from memory
        AudioSFX.UnloadClips(loadSFXs);
        // Restores the volumes scaled by d_volumeFactor at the start, in the same order as
        // loadSFXs.
        for (int i = 0; i < volumeCache.Length; i++)
        {
            loadSFXs[i].volume = volumeCache[i];
        }
    }

    [Unused]
    IEnumerator OpenTheGame_Sequence_RT()
    {
        // Flip 2 cards
        for (int i = 0; i < 50; i++) yield return YieldOps.FixedUpdate;

        for (int i = 0; i < 50; i++) yield return YieldOps.FixedUpdate;

        AcreCard centerAcreCard = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(GameLogic.Instance.FieldCards.Length / 2);

        while (!centerAcreCard.IsOnFire)
        {
            yield return YieldOps.FixedUpdate;
        }
    }

    /// <summary>
    /// Plays the dealer's deal clip (7), starts the deal at animation frame 75, plays the riffle
    /// sound, queues idle and sets cardsDealt to release OnlineVs_Intro_Pt2_RT.
    /// </summary>
    IEnumerator PlayerDealsCards_RT(CinematicRig _dealerCrig)
    {

        // The one-tick wait lets the animator switch to clip 7 before its frame is read.
        _dealerCrig.PlayAnimation(7);
        yield return YieldOps.FixedUpdate; // Wait a frame for animation change-over...

        // Polls each frame until clip 7 reaches frame 75, the point where the cards start leaving
        // the deck.
        while (_dealerCrig.Animator.GetCurrentFrame() < 75)
            yield return null;

        // DealCards_RT returns once every column has been started, one per tick, not when the
        // cards land, so the riffle sound plays while cards are still sliding.
        yield return StartCoroutine(DealCards_RT(_dealerCrig));


        // Riffle Shuffle
        SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position, cardRiffleSFX);

        while (_dealerCrig.IsCurrentClipFinished(0))
            yield return YieldOps.FixedUpdate;

        // QueueAnimation, not PlayAnimation, so idle follows the current clip instead of cutting
        // it off.
        _dealerCrig.QueueAnimation(0);
        // Setting this releases the polling loop in OnlineVs_Intro_Pt2_RT.
        cardsDealt = true;
    }

    /// <summary>
    /// Hides every field and graveyard card, then starts one column slide per tick in the order
    /// from GetFieldCardsSections, starting the graveyard slide together with the first column.
    /// </summary>
    IEnumerator DealCards_RT(CinematicRig _dealerCrig)
    {
        // Disable Cards
        for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i).gameObject.SetActive(false);

        // Hidden first; DealColumn_RT and DealGraveyard_RT re-enable each card when its slide
        // starts.
        foreach (AcreCard gCard in GameLogic.Instance.GraveyardCards)
            gCard.gameObject.SetActive(false);


        // Each inner array is one column (or row, when rotated) that slides in as a group.
        AcreCard[][] acreCardColumns = GetFieldCardsSections();
        int currentFrameQueue = 0;

        // One iteration per column with a tick between, so the columns land one after another.
        while (currentFrameQueue < acreCardColumns.Length)
        {
            XtraOps.AnimatorOps.GetCurrentFrame(_dealerCrig.Animator);

            AcreCard[] thisAcreCardColumn = acreCardColumns[currentFrameQueue];
            StartCoroutine(DealColumn_RT(thisAcreCardColumn));
            // Deal the graveyard fast
            if (currentFrameQueue < 1)
            {
                // Only on the first iteration; the graveyard cards fly out from the first column's
                // last card.
                StartCoroutine(DealGraveyard_RT(GameLogic.Instance.GraveyardCards, acreCardColumns[currentFrameQueue].Last().transform.position));
            }
            currentFrameQueue++;

            yield return YieldOps.FixedUpdate;
        }
    }

    /// <summary>
    /// Reads each card's resting position, stacks the whole column at the last card's position,
    /// then spreads the cards back out over 30 ticks and snaps them.
    /// </summary>
    IEnumerator DealColumn_RT(AcreCard[] _acreCardColumn)
    {
        // The last card's position is the deal origin; that card has no distance to travel.
        var dealPos = _acreCardColumn.Last().transform.position;
        // Captured before anything moves; these are the targets, so cards must already sit in
        // their resting positions when this starts.
        var cardPositions = _acreCardColumn.Select(card => card.transform.position).ToArray();

        // Reset positions and enable
        foreach (var card in _acreCardColumn)
        {
            // Cast to Component to reach transform and gameObject.
            var tr = (Component)card;
            tr.transform.position = dealPos;
            tr.gameObject.SetActive(true);
        }

        // Deal
        for (int i = 0; i < 30; i++)
        {
            for (int j = 0; j < _acreCardColumn.Length; j++)
            {
                var card = _acreCardColumn[j];
                // 30 steps at 0.25 per tick leave about 0.75^30 (under 0.02%) of each card's
                // distance, which the snap afterwards removes.
                card.transform.position = Vector3.Lerp(card.transform.position, cardPositions[j], 0.25f);
            }
            yield return YieldOps.FixedUpdate;
        }

        // Correct positions after delay
        for (int i = 0; i < _acreCardColumn.Length; i++)
        {
            var card = _acreCardColumn[i];
            // Sets the exact resting positions after the lerp.
            card.transform.position = cardPositions[i];
        }
    }

    /// <summary>
    /// Same slide as DealColumn_RT, but the graveyard cards start from the given point instead of
    /// from their own last card.
    /// </summary>
    IEnumerator DealGraveyard_RT(AcreCard[] _graveyard, Vector3 _startPosition)
    {
        // Resting positions are read before the cards are moved to the start point.
        var cardPositions = _graveyard.Select(card => card.transform.position).ToArray();

        // Reset positions and enable
        foreach (var card in _graveyard)
        {
            var tr = (Component)card;
            // Every graveyard card starts stacked at the same point.
            tr.transform.position = _startPosition;
            tr.gameObject.SetActive(true);
        }

        // Deal
        for (int i = 0; i < 30; i++)
        {
            for (int j = 0; j < _graveyard.Length; j++)
            {
                var card = _graveyard[j];
                card.transform.position = Vector3.Lerp(card.transform.position, cardPositions[j], 0.25f);
            }
            yield return YieldOps.FixedUpdate;
        }

        // Correct positions after delay
        for (int i = 0; i < _graveyard.Length; i++)
        {
            var card = _graveyard[i];
            card.transform.position = cardPositions[i];
        }
    }

    /// <summary>
    /// Returns the field's cards grouped into the sections dealt one after another. By default it
    /// uses the field's columns in reverse order; with seat rotation, the field's Y rotation picks
    /// a row or column ordering.
    /// </summary>
    AcreCard[][] GetFieldCardsSections()
    {
        // Initial get (cards need to face outward)
        var lCols = GameLogic.Instance.FieldCards.GetColumns().Reverse().ToArray();

        // Without seat rotation the default reversed column order is final.
        if (!GameLogic.Instance.RotatePlayerSeating) return lCols;

        // Re-order the sections by the field's rotation
        float fieldRotationY = GameLogic.Instance.FieldRotation.y.WrapFloatValue(0f, 360f);
        // The Y rotation is wrapped into 0 to 360 and compared exactly against 90, 180 and 270;
        // any other angle, 0 included, keeps the default order.
        if (fieldRotationY == 90f)
        {
            // At 90°, rows with their cards reversed, in reverse row order.
            lCols = GameLogic.Instance.FieldCards.GetRows().Select(row => row.Reverse().ToArray()).Reverse().ToArray();
        }
        else if (fieldRotationY == 180f)
        {
            // At 180°, columns in their natural order, each with its cards reversed.
            lCols = GameLogic.Instance.FieldCards.GetColumns().Select(row => row.Reverse().ToArray()).ToArray();
        }
        else if (fieldRotationY == 270f)
        {
            // At 270°, rows in their natural order.
            lCols = GameLogic.Instance.FieldCards.GetRows().ToArray();
        }

        return lCols;
    }

    [VInspector.EndFoldout]
    Coroutine playerDefeatCoroutine;
    /// <summary>
    /// Restarts the retire sequence and returns the new Coroutine so a caller can yield on it; an
    /// earlier run is stopped before its last steps, so its ClearOngoingSequence is skipped.
    /// </summary>
    public Coroutine PlayerDefeatSequence()
    {
        if(playerDefeatCoroutine != null)
        {
            StopCoroutine(playerDefeatCoroutine);
        }
        playerDefeatCoroutine = StartCoroutine(PlayerDefeatSequence_RT());
        return playerDefeatCoroutine;
    }

    /// <summary>
    /// Sound for the retire moment; it is loaded at the start of PlayerDefeatSequence_RT.
    /// </summary>
    [SerializeField] private AudioSFX sfxRetiredEas;
    /// <summary>
    /// Camera position relative to the name tag's parent, used for the name-tag shot.
    /// </summary>
    [SerializeField] Vector3 lookFromPointLocal_0 = new Vector3(0.196f, 0.20483404f, -0.46558464f);
    /// <summary>
    /// Camera position relative to the retiring player's transform, for the wide shot of the
    /// avatar.
    /// </summary>
    [SerializeField] Vector3 lookFromPointLocal_1 = new Vector3(-0.446f, 0.9568339f, 0.5019944f);
    [SerializeField] Vector3 lookAtPointLocal_1 = new Vector3(0f, 1f, -0.30817142f);
    /// <summary>
    /// Plays the retire moment for the current-turn player. The camera frames the avatar and then
    /// the name tag, the retire sound plays and fades out, and the tag shows the retired text. The
    /// camera then returns to the avatar, which burns away, and finally goes back to the field.
    /// </summary>
    private IEnumerator PlayerDefeatSequence_RT()
    {
        // Uses the overwriting declare, so this sequence runs even if another one is active.
        DeclareOngoingSequence("PlayerDefeatSequence_RT");

        // Pre-Load Sound
        UniTask<bool> asyncTaskLoadSFX = sfxRetiredEas.LoadAudioClip_Async();

        // See the existing note on why this waits one tick.
        yield return YieldOps.FixedUpdate; // FYI: LoadAudioClip_Async waits a frame...

        // Clean up UI ==
        TurnIndicator.Instance.HideUITurnTimer();

        // Setup Dolly Cam
        Vector3 lookFromPoint = GameLogic.Instance.GetCurrentAIPlayer().transform.TransformPoint(lookFromPointLocal_1);
        // Both points come from the current player's transform, so the shot follows their seat.
        Vector3 lookAtPoint = GameLogic.Instance.GetCurrentAIPlayer().transform.TransformPoint(lookAtPointLocal_1);
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LookAtPoint(lookAtPoint, lookFromPoint, 60f);
        // On the retiring player's own client the light tracking stops and the same shot is
        // reissued as uninterruptable; other clients get the interruptible shot.
        if(GameLogic.Instance.IsLocalClientsTurn())
        {
            CameraController.Instance.LightStopTracking();
            CameraController.Instance.LookAtPoint(lookAtPoint, lookFromPoint, 60f, uninterruptable: true);
        }

        // Fades every avatar between 0.2 and 0.5 alpha by distance over CameraLookAwaitSecs, so
        // nearby models do not block the camera.
        foreach (var aiPlayer in GameLogic.Instance.AIPlayers)
        {
            aiPlayer.CinematicRig.FadeAvatarByProximity(
                dur: GameLogic.Instance.CameraLookAwaitSecs,
                maxAlpha: 0.5f,
                minAlpha: 0.2f
            );
        }

        // Get name-tag
        GameObject playerNameTag = TurnIndicator.Instance.GetPlayerNumberNameTag(GameLogic.Instance.CurrentTurnPlayerNumber);
        // Position relative to the name tag's parent, so the shot matches the tag's placement at
        // the table.
        Vector3 camPos = playerNameTag.transform.parent.TransformPoint(lookFromPointLocal_0);

        // ==
        CameraController.Instance.LookAtPoint(playerNameTag.transform.position, camPos, 45f);
        // Same local-client handling as the avatar shot.
        if(GameLogic.Instance.IsLocalClientsTurn())
        {
            CameraController.Instance.LightStopTracking();
            CameraController.Instance.LookAtPoint(playerNameTag.transform.position, camPos, 45f, uninterruptable: true);
        }

        // 25-tick pause before the sound and text.
        for (int i = 0; i < 25; i++) yield return YieldOps.FixedUpdate;

        // The sound is played only after its load completes; the wait happens here, after the
        // first camera moves.
        while (!asyncTaskLoadSFX.Status.IsCompleted())
        {
            yield return YieldOps.FixedUpdate;
        }

        // Fire-and-forget: plays the retire sound 0.5 s later, holds it for 2 s, then fades it
        // linearly to 0 over 8 s and stops it.
        UniTask.Create(async () => {
            await UniTask.WaitForSeconds(0.5f, delayTiming: PlayerLoopTiming.FixedUpdate);
            AudioSource sfxRetiredEas_as = SFXSourcePool.Instance.SpawnSFX(playerNameTag.transform.position, sfxRetiredEas);

            await UniTask.WaitForSeconds(2f, delayTiming: PlayerLoopTiming.FixedUpdate);
            // The fade runs one step per frame on deltaTime, so 8 seconds of game time.
            for (float el = 0f, dur = 8f; el < dur; el += Time.deltaTime)
            {
                // Interpolates from the asset's volume, not the source's current volume.
                sfxRetiredEas_as.volume = Mathf.Lerp(sfxRetiredEas.volume, 0f, el / dur);
                await UniTask.Yield();
            }
            sfxRetiredEas_as.Stop();
        }).Forget();
        
        // Update Name Tag
        string statusText = LK_NameTag_Retired.GetLocalizedString("-RETIRED-");
        // "-RETIRED-" is the fallback passed to GetLocalizedString.
        TurnIndicator.Instance.UpdateNameTag(GameLogic.Instance.CurrentTurnPlayerNumber, statusText, true, true);

        // Wait / For SFX / For Viewership / or whatever....
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Burn-In-DEATH!!!
        CameraController.Instance.LookStopTracking();
        // Returns to the wide avatar shot before the burn.
        CameraController.Instance.LookAtPoint(lookAtPoint, lookFromPoint, 60f);
        if (GameLogic.Instance.IsLocalClientsTurn())
        {
            CameraController.Instance.LightStopTracking();
            CameraController.Instance.LookAtPoint(lookAtPoint, lookFromPoint, 60f, uninterruptable: true);
        }

        // Fade the remaining non-burn till after
        foreach (var aiPlayer in GameLogic.Instance.AIPlayers)
        {
            aiPlayer.CinematicRig.FadeAvatarByProximity(
                dur: GameLogic.Instance.CameraLookAwaitSecs,
                maxAlpha: 0.5f,
                minAlpha: 0.2f
            );
        }

        // One tick longer than the standard camera wait before the avatar is de-textured.
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks + 1; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // De-Texture
        GameLogic.Instance.GetCurrentAIPlayer().CinematicRig.HandleModelFading(1f);
        // The frame between de-texturing and the burn lets HandleModelFading(1f) take effect
        // first.
        yield return YieldOps.FixedUpdate;

        // Burn the Player.
        yield return StartCoroutine(ModelBurnSequence_RT(GameLogic.Instance.GetCurrentAIPlayer()));



        // Reset Camera
        CameraController.Instance.LookAtField();

        ClearOngoingSequence();
    }

    /// <summary>
    /// The snapshot kept by PlayerBecomesCPUSeq_Check between calls.
    /// </summary>
    [SerializeField, OverrideLabel("CFG Player Becomes CPU Sequence")] private CFG_PlayerBecomesCPUSeq cfgPBCS;
    /// <summary>
    /// Burns an avatar away: the first material is swapped for BurnMatRef's, progress goes from
    /// pds_startingBurnProgress down to 0 over the burn sound's length, and then the model is
    /// hidden and its materials are restored.
    /// </summary>
    IEnumerator ModelBurnSequence_RT(AIPlayer _aiplayer)
    {
        AIPlayer aiPlayer = _aiplayer;

        Renderer modelFade_modelMR = aiPlayer.gameObject.GetComponentInChildren<Renderer>();
        // The original materials, written back at the end so a hidden avatar keeps its normal look
        // if it is shown again.
        Material[] modelFade_modelMats_DEF = modelFade_modelMR.materials.ToArray();

        ParticleSystem modelFade_modelPS = aiPlayer.gameObject.GetComponentInChildren<ParticleSystem>(true);

        GameObject burnMatRef = null;
        aiPlayer.gameObject.TryFindObjectByNameRecursive("BurnMatRef", ref burnMatRef);
        // Same BurnMatRef lookup as the reveal; the child must exist, or burnMatRef stays null and
        // the next line throws.
        Material modelFade_touchedUpMat = burnMatRef.GetComponentInChildren<Renderer>().materials[0];
        Material[] modelFade_modelMats = modelFade_modelMR.materials.ToArray();
        // Only slot 0 is replaced, as in the reveal.
        modelFade_modelMats[0] = modelFade_touchedUpMat;
        modelFade_modelMR.materials = modelFade_modelMats;

        foreach (var mat in modelFade_modelMats)
        {
            // Progress 1 shows the model fully before the burn starts reducing it.
            mat.SetFloat("_Progress", 1f);
        }
        modelFade_modelMR.enabled = true;
        yield return YieldOps.FixedUpdate;

        // One burst with probability 0, which replaces the reveal's 100-particle burst so this
        // play emits no burst.
        modelFade_modelPS.emission.SetBursts(new[]{new ParticleSystem.Burst() {probability = 0f}});
        modelFade_modelPS.gameObject.SetActive(true);
        modelFade_modelPS.Play();

        // == END LESS SILENCES
        UniTask<bool> asyncTaskLoadSFX = sfxPlayerBurnaway.LoadAudioClip_Async();
        // Waits for the burn sound to load, since its clip length sets the burn duration.
        while (!asyncTaskLoadSFX.Status.IsCompleted())
        {
            yield return YieldOps.FixedUpdate;
        }
        // Spawned at this manager's position, not at the avatar's.
        SFXSourcePool.Instance.SpawnSFX(transform.position, sfxPlayerBurnaway);

        // el grows by deltaTime × timeScale up to the clip length × timeScale, so el / timeScale
        // is the same time measured independent of timeScale.
        for (float el = 0f; el < sfxPlayerBurnaway.audioClip.length * Time.timeScale; el += Time.deltaTime * Time.timeScale)
        {
            // With start 0 and duration 5, t = 2.5 s gives lerp 0.5. With start 1 and duration 5
            // the value runs 0.2 to 1.2, and Mathf.Lerp clamps anything at or above 1.
            float lerp = Mathf.Clamp(el / Time.timeScale, pds_burnProgressStart, pds_burnProgressStart + pds_burnProgressDuration) / pds_burnProgressDuration;
            foreach (var mat in modelFade_modelMats)
            {
                // Goes from pds_startingBurnProgress down to 0; at lerp 1 the model is fully
                // burned away.
                mat.SetFloat("_Progress", Mathf.Lerp(pds_startingBurnProgress, 0, lerp));
            }
            if(lerp >= 1) modelFade_modelPS.Stop();
            yield return null;
        }
        // Stopped again here in case lerp never reached 1 before the sound ended.
        modelFade_modelPS.Stop();
        modelFade_modelMR.enabled = false;

        // Restores the original materials while the renderer is off.
        modelFade_modelMR.materials = modelFade_modelMats_DEF;
    }

    // Retired-Life Seq
    [SerializeField] private AudioSFX sfxPlayerBurnaway;
    /// <summary>
    /// Seconds into the burn at which the progress clamp starts; see the worked example in
    /// ModelBurnSequence_RT.
    /// </summary>
    [SerializeField] private float pds_burnProgressStart;
    [SerializeField] private float pds_burnProgressDuration = 5f;
    /// <summary>
    /// Progress at which the burn-away starts; it is lerped down to 0.
    /// </summary>
    [SerializeField] private float pds_startingBurnProgress = 1f;
    [SerializeField] Lowk LK_NameTag_Retired = new Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.Retired" };
    // Seq-402
    [SerializeField] Lowk LK_NameTag_GameSet = new Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.GameSet" };
    [SerializeField] private Lowk[] gameSetVictoryMsgs_Host_LK = { };
    [SerializeField] private Lowk[] gameSetVictoryMsgs_Guest_LK = { };
    [MustBeAssigned] [SerializeField] private AudioSFX pds_sfxOwnTowerFall;
    /// <summary>
    /// Added to the tower's velocity every 16 ms while its fall sound plays; the Rigidbody's own
    /// gravity is off.
    /// </summary>
    [SerializeField] Vector3 pds_oppTower_gravity;
    /// <summary>
    /// The tower fall sound; its playback time sets when the physics fall begins.
    /// </summary>
    [MustBeAssigned] [SerializeField] AudioSFXSource pvs_sfxTowerFall;
    [SerializeField] private float pds_oppTowerFallStartTime = 5f; // with gravity, t ~ 4.885s at y=5.5f, t ~ 5.7005s at y=7.5f
    /// <summary>
    /// Saved when OpponentTowerFall starts and written back when the fall ends, so the tower is
    /// ready for reuse.
    /// </summary>
    Vector3 pds_oppTowerInitialPosition;
    [SerializeField] Lowk[] gameSetDefeatMsgs_Host_LK = { };
    [SerializeField] Lowk[] gameSetDefeatMsgs_Guest_LK = { };

    /// <summary>
    /// Shows the tower and plays its fall sound. It waits until the sound reaches
    /// pds_oppTowerFallStartTime, then adds a Rigidbody and pushes it with the custom gravity until
    /// the sound ends, and finally hides the tower, puts it back and removes the Rigidbody.
    /// </summary>
    async UniTask OpponentTowerFall(GameObject _opponentTower)
    {
        _opponentTower.SetActive(true);
        // Stored in a field, so overlapping calls would overwrite each other's starting position.
        pds_oppTowerInitialPosition = _opponentTower.transform.position;

        UnityEngine.Debug.Log("//Opponents tower falls over.");

        pvs_sfxTowerFall.Playback();
        pvs_sfxTowerFall.TryGetAudioSource(out var asTowerFall);
        // Checks the sound's play time every 33 ms real time; UniTask.Delay is in milliseconds.
        while (asTowerFall.time < pds_oppTowerFallStartTime)
        {
            await UniTask.Delay(33);
        }
        UnityEngine.Debug.Log("//Tower starts falling");

        // Added only at the start time, so before then the tower stays where it is.
        Rigidbody rb = _opponentTower.AddComponent<Rigidbody>();
        rb.useGravity = false;

        UnityEngine.Debug.Log("//Wait for sfx to stop.");
        while (asTowerFall.isPlaying)
        {
            // Velocity grows by the gravity vector every 16 ms, so the fall speeds up at a rate
            // tied to real time, not to physics steps.
            rb.velocity += pds_oppTower_gravity;
            await UniTask.Delay(16);
        }
        // Hidden and moved back before the Rigidbody is removed.
        _opponentTower.SetActive(false);
        _opponentTower.transform.position = pds_oppTowerInitialPosition;

        Destroy(rb);
    }
    [MustBeAssigned] [SerializeField] private Canvas uiRoomSetupMenu;
    [MustBeAssigned] [SerializeField] private UINotification uiNotification;


    /// <summary>
    /// Victory ending. It records games taken and the credits payout, fades out the music, unflips
    /// fallen players' tags and shows the game-set text, then plays the victory message, shows the
    /// notifications and returns to the room setup menu.
    /// </summary>
    IEnumerator GameSet_Victory_RT()
    {
        // Refuses to start while another sequence holds the flag.
        if (!TryDeclareOngoingSequence("GameSet_Victory_RT"))
        {
            yield break;
        }

        // Gamers gamed ==
        if (s_halfTime_ConnectedPlayersCount > 1)
        {
            // Games taken = players connected at half-time minus the local player's allies, never
            // below 0. For example, 4 connected with 1 ally adds 3.
            int allyCount = GameLogic.Instance.LocalClientAIPlayer.GetAllyAIPlayers().Length;
            // Only counted when more than one player was connected at half-time; the -1 sentinel
            // and solo games are skipped.
            ushort gamesTaken = (ushort)System.Math.Max(0, s_halfTime_ConnectedPlayersCount - allyCount);
            SaveData.Instance.OnlineVS_GamesTaken += gamesTaken;
            SaveData.Save();
        }

        // Loot if everyone already burnt
        if (TryGetUCSPayout(out int ucsWon, true))
        {
            // true adds the bonus or penalty deposits into the static buffer before summing;
            // CheckNotif_UtilityCreditsScore_RT later calls with false, so it reads the same total
            // without adding them again.
            SaveData.Instance.UtilityCreditsGain(ucsWon);
            SaveData.Save_Async().Forget();
        }
        yield return YieldOps.FixedUpdate;

        // The overlay is hidden so the table is visible during the ending.
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(false);
        CameraController.Instance.SetTurbulence(0.1f, 0.05f);

        // The starting volume is saved so the 60-tick fade can start from it.
        float initialMusicVol = MusicManager.Instance.MusicAudioSource.volume;

        // Close Ears for SFX
        {
            for (int i = 0; i < 60; i++)
            {
                // i / 59 reaches exactly 0 volume on the last of the 60 ticks; input is disabled
                // on every tick.
                MusicManager.Instance.MusicAudioSource.volume = Mathf.Lerp(initialMusicVol, 0f, i / 59f);
                GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
                yield return YieldOps.FixedUpdate;
            }
        }
        MusicManager.Instance.ActuallyStopHolyShit();

        // Walks from the local player round the table with the same wrap as the intro's name-tag
        // flips, and unflips only players who are out, 0.25 s apart.
        for (int i = 0; i < GameLogic.Instance.PlayerCount; i++)
        {
            int index = (int)((float)(GameLogic.Instance.LocalClientPlayerNumber + i)).WrapFloatValue(1f, GameLogic.Instance.PlayerCount + 1);
            // IsPlayerIndexAlive takes a 0-based index, hence the - 1 on the 1-based player
            // number.
            if (!GameLogic.Instance.IsPlayerIndexAlive(index-1))
            {
                TurnIndicator.Instance.NameTagUnflip(index);
                yield return new WaitForSeconds(0.25f);
            }
        }
        // A 1-second pause between the unflips and the game-set text.
        yield return new WaitForSeconds(1f);

        // Swats you with yourself
        string NTSTR_GameSet = LK_NameTag_GameSet.GetLocalizedString();
        // The same localised game-set text goes to the turn indicator and to every player's name
        // tag.
        TurnIndicator.Instance.UpdateTurnIndicator(NTSTR_GameSet, TurnIndicator.TurnIndicatorSfx.Victory);
        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            TurnIndicator.Instance.UpdateNameTag(i, NTSTR_GameSet, true, true);
        }

        // Nobody gets to see the spectacle besides Li'l Bro
        for (int i = 0; i < 175; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // The Sick ==~
        string victoryMessage = gameSetVictoryMsgs_Guest_LK.X_GetRandom().GetLocalizedString();
        // The senior client draws from the host message list; others keep the guest message picked
        // above.
        if (NetworkCustomUtilities.Instance.IsSeniorClient)
        {
            victoryMessage = gameSetVictoryMsgs_Host_LK.X_GetRandom().GetLocalizedString();
        }
        

        Vector3 fadeWhiteColor;
        // The background colour comes from editor metadata; if the key is missing or cannot be
        // parsed, the vector stays zero.
        TryGetMetaData_Vector3("gsv_fadeWhiteColor", out fadeWhiteColor);
        yield return StartCoroutine(GameSet_Message_RT(victoryMessage, fadeWhiteColor.ToColor(), Color.black, true));

        // Cleared before the notifications, so other code sees no active sequence while the payout
        // panel shows.
        ClearOngoingSequence();

        // Display Post-Mortem UI Notifications
        yield return CheckNotifications();

        // Return
        StartCoroutine(GameSet_ReturnToRoomSetupMenu_RT());
    }
    /// <summary>
    /// Full-screen message step shared by both endings. It fades the overlay to the given colour
    /// (victory only), fades out the diegetic sound, fades the text in, holds it and fades it out,
    /// then returns the overlay to black. Durations come from editor metadata keys.
    /// </summary>
    IEnumerator GameSet_Message_RT(string _message, Color _bgColor, Color _textColor, bool _victory)
    {
        TextMeshProUGUI obsMessage;
        // Get the text component and fields that go with them
        CameraController.Instance.UIBlackout.transform.parent.gameObject.TryGetComponentInChildren<TextMeshProUGUI>(out obsMessage);
        // The message is hidden until the background and sound fades are done.
        obsMessage.gameObject.SetActive(false);

        // Fade empty BG IN
        {
            float elapsed = 0;
            // A missing key leaves the value at -1, so the loop runs zero times and the colour
            // snaps to its end value.
            TryGetMetaData_Float("gs_fadeBGSec", out var gs_fadeBGSec);

            // Only the victory ending fades the background in; the defeat ending has already faded
            // to black by the time it gets here.
            if (_victory)
            {
                CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
                for (; elapsed < gs_fadeBGSec; elapsed += Time.deltaTime)
                {
                    CameraController.Instance.UIBlackout.color = Color.Lerp(Color.clear, _bgColor, elapsed / gs_fadeBGSec);
                    yield return null;
                }
                // Sets the exact target colour after the time-based loop.
                CameraController.Instance.UIBlackout.color = _bgColor;
            }
        }

        // Fade out SFX, then print text
        {
            float elapsed = 0;

            const float dur = 1f;
            // Starting levels for the fade; if a getter fails, its value stays 0 and the fade
            // starts from silence.
            float sfxDiegeticLinear = 0f;
            float sfxNondiegeticLinear = 0f;
            SFXSourcePool.Instance.TryGetAmgSfxDiegeticVolume_Linear(out sfxDiegeticLinear);
            SFXSourcePool.Instance.TryGetAmgSfxNondiegeticVolume_Linear(out sfxNondiegeticLinear);
            for (; elapsed < dur; elapsed += Time.deltaTime)
            {
                // Both channels are lowered together over one second, one step per frame.
                SFXSourcePool.Instance.SetAmgSfxDiegeticVolume_Linear(Mathf.Lerp(sfxDiegeticLinear, 0f, (elapsed / dur)));
                SFXSourcePool.Instance.SetAmgSfxDiegeticBoostedVolume_Linear(Mathf.Lerp(sfxNondiegeticLinear, 0f, (elapsed / dur)));
                yield return null;
            }
        }
        // Both channels are set to -1000 after the fade, and stay there until
        // LoadAudioSettings(null) in CheckNotifications_RT and GameSet_ReturnToRoomSetupMenu_RT
        // resets the mix.
        SFXSourcePool.Instance.SetAmgSfxDiegeticVolume_Linear(-1000f);
        SFXSourcePool.Instance.SetAmgSfxDiegeticBoostedVolume_Linear(-1000f);

        // Set Text
        obsMessage.text = Regex.Unescape(_message);
        obsMessage.gameObject.SetActive(true);

        // Fade in obs-message
        {
            float elapsed = 0;
            TryGetMetaData_Float("gs_fadeTextSec", out var gs_fadeTextSec);
            for (; elapsed < gs_fadeTextSec; elapsed += Time.deltaTime)
            {
                obsMessage.color = Color.Lerp(Color.clear, _textColor, elapsed / gs_fadeTextSec);
                yield return null;
            }
            obsMessage.color = _textColor;
        }

        // Let um read it
        {
            // Counts 50 fixed ticks per second of the metadata value; for example, 2.5 gives 125
            // ticks.
            TryGetMetaData_Float("gs_textPauseSec", out var gs_textPauseSec);
            for (int i = 0; i < (50f * gs_textPauseSec); i++)
            {
                yield return YieldOps.FixedUpdate;
            }
        }

        // Fade out obs-message
        {
            TryGetMetaData_Float("gs_fadeTextSec", out var gs_fadeTextSec);
            for (float elapsed = 0; elapsed < gs_fadeTextSec; elapsed += Time.deltaTime)
            {
                obsMessage.color = Color.Lerp(_textColor, Color.clear, elapsed / gs_fadeTextSec);
                yield return null;
            }
            // The message ends fully transparent and hidden, ready for the next ending.
            obsMessage.color = Color.clear;
            obsMessage.gameObject.SetActive(false);
        }

        // Fade out empty BG OUT
        {
            float elapsed = 0;
            TryGetMetaData_Float("gs_fadeBGSec", out var gs_fadeBGSec);
            for (; elapsed < gs_fadeBGSec; elapsed += Time.deltaTime)
            {
                CameraController.Instance.UIBlackout.color = Color.Lerp(_bgColor, Color.black, elapsed / gs_fadeBGSec);
                yield return null;
            }
            // Ends on opaque black, the state GameSet_ReturnToRoomSetupMenu_RT and
            // CheckNotifications_RT expect.
            CameraController.Instance.UIBlackout.color = Color.black;
        }
    }
    /// <summary>
    /// Under a black overlay: snaps the camera to a top view, resets the game state and audio,
    /// syncs readiness with the server, then shows the room setup menu and clears the flag.
    /// </summary>
    IEnumerator GameSet_ReturnToRoomSetupMenu_RT()
    {
        // Uses the overwriting declare, since it always follows a sequence that has just cleared
        // its own flag.
        DeclareOngoingSequence(nameof(GameSet_ReturnToRoomSetupMenu_RT));
        
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        CameraController.Instance.UIBlackout.color = Color.black;

        // A lerp speed of 1 for one tick snaps the camera to the top view; the speed is then reset
        // to its default.
        CameraController.Instance.LerpSpeed = 1f;
        CameraController.Instance.LookStopTracking();
        CameraController.Instance.LookAtPoint(Vector3.zero, Vector3.up * 4f, 70f);
        yield return YieldOps.FixedUpdate;
        CameraController.Instance.ResetLerpSpeed();

        // Input Block
        GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);

        // CleanupReset also fires OnCleanupReset, which resets the half-time counters through the
        // listener added in Start.
        GameLogic.Instance.CleanupReset();
        MusicManager.Instance.ActuallyStopHolyShit();

        // Gotta Love Synchronized states...
        // Entering...
        // Entered...
        NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();

        // Handshake: every client reports ready; the server waits up to the given timeouts for all
        // clients, then sends the go-ahead, while clients wait for that go-ahead.
        if(NetworkCustomUtilities.NetworkManagerSingleton.IsServer)
        {
            // timeoutDelay 5 s and timeout 15 s bound the wait, so one stuck client does not hold
            // the server forever.
            var asyncTask = NetworkCustomUtilities.AwaitClientsReady_Async(timeoutDelay: 5f, timeout: 15f);
            while (!asyncTask.Status.IsCompleted())
            {
                yield return YieldOps.FixedUpdate;
            }
            NetworkCustomUtilities.Instance.GoAhead_ClientRpc();
        }
        else
        {
            // Clients wait for the server's go-ahead before showing the menu.
            var asyncTask = NetworkCustomUtilities.Instance.AwaitServerGoAhead_Async();
            while (!asyncTask.Status.IsCompleted())
            {
                yield return YieldOps.FixedUpdate;
            }
        }


        // 25 more ticks before the mix reset and the menu appear.
        for (int i = 0; i < 25; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Apply Default Audio Settings
        SFXSourcePool.Instance.LoadAudioSettings(null);


        // The menu is shown before the overlay is lifted, so nothing else appears in between.
        uiRoomSetupMenu.gameObject.SetActive(true);
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(false);

        // Cleared last, once the menu is visible.
        ClearOngoingSequence();
    }

    // Notif Sequence
    public Coroutine CheckNotifications() { return StartCoroutine(CheckNotifications_RT()); }
    /// <summary>
    /// Shows the notification panel with the overlay hidden, runs the credits-score notification,
    /// then restores black and the default audio settings muted by GameSet_Message_RT.
    /// </summary>
    IEnumerator CheckNotifications_RT()
    {
        // The overlay is hidden so the notification panel shows on its own.
        uiNotification.gameObject.SetActive(true);
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(false);
        yield return null;

        // Waits for the whole credits-score notification.
        yield return StartCoroutine(CheckNotif_UtilityCreditsScore_RT());

        // The overlay goes back to black before the panel is hidden, so the table does not show
        // through.
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        CameraController.Instance.UIBlackout.color = Color.black;
        yield return null;

        uiNotification.gameObject.SetActive(false);
        yield return null;

        // Re-Apply Default Audio Settings
        SFXSourcePool.Instance.LoadAudioSettings(null);
    }
    /// <summary>
    /// Appends one entry to the static buffer; the prefix and postfix frame its amount in the score
    /// counter's display.
    /// </summary>
    static void Notif_UCS_BufferDepositInfo(int _amount, string _prefix, string _postfix)
    {
        s_NotifUtilityCreditsScoreDepositBuffer.Add(new(_amount, _prefix, _postfix));
    }
    /// <summary>
    /// Adds a deposit only when the local client is on the current team. If the current player is
    /// AFK, it also adds a matching negative entry, so the net change is 0 (for example, +3 and -3)
    /// while both entries still show.
    /// </summary>
    public static void Try_Notif_UCS_BufferDepositInfo_TEAM(int _amount, string _prefix, string _postfix)
    {
        // Deposits for other teams are ignored entirely.
        if (!GameLogic.Instance.IsLocalClientOnCurrentTeam)
        {
            return;
        }

        Notif_UCS_BufferDepositInfo(_amount, _prefix, _postfix);
        // Both entries are added, so the score counter shows the gain and its reversal instead of
        // nothing.
        if (GameLogic.Instance.IsCurrentPlayerAFK)
        {
            DebugConsole.LogWarning<CinematicManager>(
                $"{nameof(Try_Notif_UCS_BufferDepositInfo_TEAM)}(): Current player is AFK! Payout deducted: {StrOps.Colored(_amount)}"
            );
            Notif_UCS_BufferDepositInfo(-_amount,
                StrOps.RttSprite("alpha_watch", Color.red, 150, "LiberationSans SDF")
                + $"  (",
                ")"
            );
        }
    }
    /// <summary>
    /// Computes the local player's credits from the static buffer. It returns false with 0 when the
    /// player died first, fewer than two players were connected at half-time, or the match settings
    /// exceed the defaults. When _additionalDeposits is true it first adds the rank bonus or
    /// penalty entries. Any exception also returns false.
    /// </summary>
    public static bool TryGetUCSPayout(out int _payout, bool _additionalDeposits)
    {
        // Set to 0 first, so every false return leaves the payout at 0.
        _payout = 0;
        try
        {
            GameLogic.MatchSettings matchSettings = GameLogic.Instance.GetSetupValues;

            // A player who died first gets no payout.
            if (GameLogic.Instance.DidPlayerNumberDieFirst(NetworkCustomUtilities.Instance.LocalClientPlayerNumber))
            {
                int rank = GameLogic.Instance.GetPlayerNumberRank(NetworkCustomUtilities.Instance.LocalClientPlayerNumber);
                DebugConsole.LogWarning<CinematicManager>(
                    $"{nameof(TryGetUCSPayout)}(): UCS Payout denied! (Player came in last place: [P{NetworkCustomUtilities.Instance.LocalClientPlayerNumber}] {NetworkCustomUtilities.Instance.GetLocalClientPlayerName()}: RANK_{rank})"
                );
                return false;
            }

            const int minPlayerCountRequiredForBonus = 2;
            // Also blocks the -1 sentinel, so a match that never reached half-time pays nothing.
            if (s_halfTime_ConnectedPlayersCount < minPlayerCountRequiredForBonus)
            {
                DebugConsole.LogWarning<CinematicManager>(
                    $"{nameof(TryGetUCSPayout)}(): UCS Payout denied! (Not enough connected players at half-time. ({StrOps.Colored(s_halfTime_ConnectedPlayersCount)} < {StrOps.Colored(minPlayerCountRequiredForBonus)})"
                );
                return false;
            }

            // Default card-suit counts for this field size and player count are the baseline the
            // settings are checked against.
            CardSuitCount cscDEF = CardSuitCount.GetDefaults(matchSettings.fieldSize.Length, matchSettings.PlayerCount, 5);

            // Any true flag means a setting was raised above the defaults; the reason is logged in
            // CheckUCS_MatchSettings.
            bool[] csc = CheckUCS_MatchSettings(matchSettings.cardSuitCount, cscDEF, matchSettings.utilityPoolConfig, true);
            if (csc.Contains(true))
            {
                // CheckUCS_MatchSettings will debug which match settings disqualified the player
                return false;
            }

            // Sum the buffered deposits
            int ucsPayout = s_NotifUtilityCreditsScoreDepositBuffer.Sum(dih => dih.amount);
            // Rank 1 earns the bonus entries; lower ranks get a penalty entry.
            int rankLocal = GameLogic.Instance.GetPlayerNumberRank(GameLogic.Instance.LocalClientPlayerNumber);
            if (rankLocal == 1)
            {
                if (_additionalDeposits)
                {
                    // Goes through Instance because this method is static and the bonus helpers
                    // are instance methods.
                    Instance.DepositBonusUTCredits();
                    Instance.DepositBonus_UnburnedCards();
                }
            }
            else
            {
                // Penalty = buffer sum / rank, rounded. For example, a sum of 10 at rank 3 gives
                // 3.33, rounded to 3, and the final payout is 10 - 3 = 7; rank 2 loses half.
                int rankPenaltyValue = ((float)ucsPayout / rankLocal).RoundToInt();
                if (_additionalDeposits)
                {
                    Notif_UCS_BufferDepositInfo(
                        -rankPenaltyValue,
                        $"{StrOps.RttSprite("CardSkull", 150, "LiberationSans SDF")}  (",
                        $")"
                    );
                }
            }

            // Recount The Final Payout
            int ucsPayoutFinal = s_NotifUtilityCreditsScoreDepositBuffer.Sum(dih => dih.amount);
            // The final payout is the buffer sum after the bonus or penalty entries have been
            // added.
            _payout = ucsPayoutFinal;
            return true;
        } catch (Exception ex)
        {
            // Exceptions are logged and counted as no payout.
            DebugConsole.LogError<CinematicManager>($"{ex}", null, true, false, true);
            return false;
        }
    }
    /// <summary>
    /// Shows the credits-score notification once. It rebuilds the pre-match score as current
    /// credits minus payout, hands the buffered entries to the score counter, animates from that
    /// score, then marks the notification as shown and saves.
    /// </summary>
    IEnumerator CheckNotif_UtilityCreditsScore_RT()
    {
        // When the notification has already been shown the buffer is cleared and nothing else
        // happens, so entries never carry into a later match.
        if (SaveData.Instance.NotifShown_UtilityCreditsScore)
        {
            s_NotifUtilityCreditsScoreDepositBuffer.Clear();
            yield break;
        }

        // false: the bonus and penalty entries were already added during the ending.
        if (!TryGetUCSPayout(out int ucsPayout, false))
        {
            // TryGetUCSPayout() will log what denied the payout
            s_NotifUtilityCreditsScoreDepositBuffer.Clear();
            yield break;
        }

        // The ending has already credited the payout, so subtracting it gives the starting value.
        // For example, 50 credits with a payout of 7 starts the counter at 43.
        int ucsScoreDEF = SaveData.Instance.UtilityCredits - ucsPayout;

        // Compile Notif ==
        uiNotification.UIScoreCounter.DepositInfoBuffer = s_NotifUtilityCreditsScoreDepositBuffer.ToList();
        // The score counter gets its own copy of the entries before the static buffer is cleared.
        s_NotifUtilityCreditsScoreDepositBuffer.Clear();

        uiNotification.UIScoreCounter.SetPrefix(string.Empty);
        uiNotification.UIScoreCounter.SetPostfix($"{StrOps.RttSprite("CardUtility2", 150, "LiberationSans SDF")}");
        // The counter is reset to 0 before the notification sets the real starting score.
        uiNotification.UIScoreCounter.SetScoreForceUpdate(0);
        uiNotification.SetBackground(0);
        // Waits for the whole animated counter notification before saving.
        yield return StartCoroutine(uiNotification.ShowNotif_ScoreCounter2_RT(ucsScoreDEF));

        // Set to Shown!
        s_NotifUtilityCreditsScoreDepositBuffer.Clear();
        // Persisted so the next match's ending skips this notification.
        SaveData.Instance.NotifShown_UtilityCreditsScore = true;
        SaveData.Save();
    }
    /// <summary>
    /// Adds one credit per utility still on the local player's shelf, labelled with their sprites
    /// joined by "+".
    /// </summary>
    private void DepositBonusUTCredits()
    {
        // Award Unburnt Utility Bonus
        Utility[] unburntUTs = GameLogic.Instance.GetPlayerNumberUtilityShelf(GameLogic.Instance.LocalClientPlayerNumber).GetUtilities();

        // An empty shelf adds nothing.
        bool noBonus = unburntUTs.Length < 1; // nothing to give!
        if (noBonus)
        {
            return;
        }

        // "BONUS!" is the fallback passed to GetLocalizedString.
        string localizedBonusText = LK_ScoreCounter_Bonus.GetLocalizedString("BONUS!");
        // One sprite per unburnt utility, joined with "+" to form the entry's label.
        string stringOfUnburntUTSumSprites = string.Join("+", unburntUTs.Select(ut =>
                SharedUtility.UtilityCardSprite(ut.UtilityTypeSwitch,
                    150
                )));

        // The amount equals the number of unburnt utilities.
        Notif_UCS_BufferDepositInfo(
            unburntUTs.Length,
            stringOfUnburntUTSumSprites + $"  <i>{localizedBonusText}</i>" + $" ("
        , ")");
    }
    /// <summary>
    /// Adds one credit per field card in the local player's area that is not on fire.
    /// </summary>
    void DepositBonus_UnburnedCards()
    {
        // Count Safe Pickable Cards + These Awarded Points (+1)
        int safeCardsCount = GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(GameLogic.Instance.LocalClientPlayerNumber)
            .Where(x => !x.IsOnFire).Count();

        // No Bonus!
        bool noBonus = safeCardsCount < 1;
        // With no such cards nothing is added.
        if (noBonus)
        {
            return;
        }

        string spriteCardTree = StrOps.RttSprite("CardTree", 150, "LiberationSans SDF");
        string localizedBonusText = LK_ScoreCounter_Bonus.GetLocalizedString("BONUS!");
        // The label shows the card sprite with a count, then the bonus text.
        Notif_UCS_BufferDepositInfo(safeCardsCount,
            $"{spriteCardTree}x{safeCardsCount}  <i>{localizedBonusText}</i>" + $" (", ")");
    }
    /// <summary>
    /// -1 means not yet measured this match. The count is recorded once by
    /// HalfTimeRealPlayerCount_Check and reset on cleanup; TryGetUCSPayout and GameSet_Victory_RT
    /// read it.
    /// </summary>
    [SerializeField] static short s_halfTime_ConnectedPlayersCount = -1;
    // For precisely amortizing the tolerance (CardSuitCount.Utility) we allow per player
    [SerializeField] static short s_halfTime_ConnectedEnemiesCount = -1;
    /// <summary>
    /// Bound to OnNextTurn. Once remaining field cards drop to half or fewer, it records how many
    /// clients and how many connected enemies there are, and keeps those values for the rest of the
    /// match.
    /// </summary>
    public void HalfTimeRealPlayerCount_Check()
    {
        // Already recorded this match; later turns are ignored.
        if (s_halfTime_ConnectedPlayersCount >= 0) return;

        int halfFieldCount = GameLogic.Instance.FieldCards.Length;
        // With 40 field cards the check waits while more than 20 remain and records on the first
        // turn with 20 or fewer.
        if (GameLogic.Instance.GetCountOfRemainingFieldCards() > halfFieldCount / 2f) return;

        // Counts every connected client, the local one included.
        s_halfTime_ConnectedPlayersCount = (short)NetworkCustomUtilities.Instance.ConnectedClientIds.Count;
        // Counts only the enemies whose players are still connected.
        s_halfTime_ConnectedEnemiesCount = (short)GameLogic.Instance.LocalClientAIPlayer.GetEnemyAIPlayers().Where(aip => NetworkCustomUtilities.Instance.IsPlayerConnected(aip.PlayerNumber)).Count();

        DebugConsole.Log<CinematicManager>($"{nameof(HalfTimeRealPlayerCount_Check)}(): {StrOps.Colored(s_halfTime_ConnectedPlayersCount)}");
        DebugConsole.Log<CinematicManager>($"HalfTime_ConnectedEnemiesCount(): {StrOps.Colored(s_halfTime_ConnectedEnemiesCount)}");
    }
    /// <summary>
    /// Bound to OnCleanupReset, so the next match measures half-time again.
    /// </summary>
    public void HalfTimeRealPlayerCount_Reset()
    {
        s_halfTime_ConnectedPlayersCount = -1;
        s_halfTime_ConnectedEnemiesCount = -1;
    }
    /// <summary>
    /// Compares the match settings with the defaults and returns two flags: [0] for the card-suit
    /// counts and [1] for the utility pool. Any setting above its default, or any legal utility
    /// with under 1% odds, sets the matching flag. Every failing rule is logged when _logReason is
    /// true.
    /// </summary>
    public static bool[] CheckUCS_MatchSettings(
        CardSuitCount _csc, CardSuitCount _cscDEF,
        UtilityPoolConfig _utilityPoolConfig, bool _logReason = false
    )
    {
        // Index
        // [0] - Ineligible CSC
        // [1] - Ineligible UPC
        bool[] result = new bool[2];

        // If an exception is thrown, the flags found so far are returned as they are.
        try {
            // CardSuitCount: CardUtility
            if (_csc.Utilities > _cscDEF.Utilities)
            {
                if (_logReason)
                {
                    DebugConsole.LogWarning<CinematicManager>(
                        $"UCS Payout denied! (CardSuitCount.Utilities was increased: {StrOps.Colored(_csc.Utilities)} > {StrOps.Colored(_cscDEF.Utilities)})"
                    );
                }
                // Raising the utility card count above its default makes the match ineligible.
                result[0] = true;
            }

            // UPC: Hatchets 
            UtilityPoolConfig upcDefVal = UtilityPoolConfig.GetDefaults(8);

            // The utility pool defaults come from UtilityPoolConfig.GetDefaults(8) whatever the
            // match's player count.
            int oddDEF_Hatchet = upcDefVal.GetOdds(UtilityType.Hatchet);
            int odd_Hatchet = _utilityPoolConfig.GetOdds(UtilityType.Hatchet);

            // Can't Increase the % chance
            if (odd_Hatchet > oddDEF_Hatchet)
            {
                if (_logReason)
                {
                    DebugConsole.LogWarning<CinematicManager>(
                        $"UCS Payout denied! (HatchetOdds was increased: {StrOps.Colored(odd_Hatchet)} > {StrOps.Colored(oddDEF_Hatchet)})"
                    );
                }
                // Raising the hatchet odds above the default sets the pool flag.
                result[1] = true;
            }

            // Can't Increase the Limit
            int limitDEF_Hatchet = upcDefVal.GetLimit(UtilityType.Hatchet);
            int limit_Hatchet = _utilityPoolConfig.GetLimit(UtilityType.Hatchet);
            // Raising the hatchet limit above the default also sets the pool flag.
            if (limit_Hatchet > limitDEF_Hatchet)
            {
                if (_logReason)
                {
                    DebugConsole.LogWarning<CinematicManager>(
                        $"UCS Payout denied! (HatchetLimit was increased: {StrOps.Colored(limit_Hatchet)} > {StrOps.Colored(limitDEF_Hatchet)})"
                    );
                }
                result[1] = true;
            }

            // UPC: Spyglass
            int oddDEF_Spyglass = upcDefVal.GetOdds(UtilityType.Spyglass);
            int odd_Spyglass = _utilityPoolConfig.GetOdds(UtilityType.Spyglass);
            if (odd_Spyglass > oddDEF_Spyglass)
            {
                if (_logReason)
                {
                    DebugConsole.LogWarning<CinematicManager>(
                        $"UCS Payout denied! (SpyglassOdds was increased: {StrOps.Colored(odd_Spyglass)} > {StrOps.Colored(oddDEF_Spyglass)})"
                    );
                }
                result[1] = true;
            }

            // Can't Increase the Limit
            int limitDEF_Spyglass = upcDefVal.GetLimit(UtilityType.Spyglass);
            int limit_Spyglass = _utilityPoolConfig.GetLimit(UtilityType.Spyglass);
            if (limit_Spyglass > limitDEF_Spyglass)
            {
                if (_logReason)
                {
                    DebugConsole.LogWarning<CinematicManager>(
                        $"UCS Payout denied! (SpyglassLimit was increased: {StrOps.Colored(limit_Spyglass)} > {StrOps.Colored(limitDEF_Spyglass)})"
                    );
                }
                result[1] = true;
            }

            // Can't drop a tool suit %% all-together.
            int any = 0;
            // Every legal utility type needs odds of at least 1; lowering one to 0 sets the pool
            // flag too.
            foreach (var ut in SharedUtility.LegalUtilityTypes)
            {
                // Each type is checked on its own, so more than one failure can be logged.
                any = _utilityPoolConfig.GetOdds(ut);
                if (any < 1)
                {
                    if (_logReason)
                    {
                        DebugConsole.LogWarning<CinematicManager>(
                            $"UCS Payout denied! (All utilities must have at least 1%: {StrOps.Colored(any)} < {StrOps.Colored(1)})"
                        );
                    }
                    result[1] = true;
                }
            }

            // Returned even when no rule failed, with both flags false.
            return result;
        } catch (Exception ex)
        {
            DebugConsole.LogError<CinematicManager>($"{ex}", null, true, false, true);
            return result;
        }
    }

    [Unused]
    void ResetGame()
    {
    }
    

    /// <summary>
    /// When false, the Log helpers below stay silent even with the dev console on.
    /// </summary>
    [SerializeField, ShowInInspector]
    public static bool s_debugLog = true;

    #region DEBUG - Methods
    /// <summary>
    /// Logging only happens when both the dev console and s_debugLog are on.
    /// </summary>
    void Log(string _message) { if (!GameConfig.IsDevConsoleEnabled()) return; if (!s_debugLog) return; DebugConsole.Log(GetType(), _message, gameObject); }
    void LogWarning(string _message) { if (!GameConfig.IsDevConsoleEnabled()) return; if (!s_debugLog) return; DebugConsole.LogWarning(GetType(), _message, gameObject); }
    void LogError(string _message) { if (!GameConfig.IsDevConsoleEnabled()) return; if (!s_debugLog) return; DebugConsole.LogError(GetType(), _message, gameObject); }
    #endregion
    #region UnityEditor - Paket
    #region UnityEditor - General Properties
    [VInspector.Foldout("DEBUG:")] private byte Foldout_UnityEditor;
    
    [VInspector.EndFoldout]
    private byte EndFoldout_UnityEditor;
    #endregion
    #endregion

    /// <summary>
    /// The singleton is set in Awake so other objects can reach Instance from their own Start.
    /// </summary>
    void Awake()
    {
        TrySetSingleton();
    }

    /// <summary>
    /// Wires this manager into GameLogic. It handles game-set and half-time events, and installs
    /// the callbacks GameLogic uses to read the active sequence and run the player-becomes-CPU
    /// steps.
    /// </summary>
    void Start()
    {
        CameraController.Instance.FadeAvatarsByProx = false;

		// Removing before adding keeps GameSet_Sequence from being registered twice if Start runs
		// again on the same GameLogic.
		GameLogic.Instance.OnGameSet.RemoveListener(GameSet_Sequence);
		GameLogic.Instance.OnGameSet.AddListener(GameSet_Sequence);
        // Half-time is checked after every turn; the check returns early once it has recorded.
        GameLogic.Instance.OnNextTurn.AddListener(HalfTimeRealPlayerCount_Check);
        // Cleanup resets the half-time counters for the next match.
        GameLogic.Instance.OnCleanupReset.AddListener(HalfTimeRealPlayerCount_Reset);

        // External Scripts Binding-Overdrives
        GameLogic.Instance.OngoingSequence_Callback = () =>
        {
            // Reads through Instance, so the callback reports the live manager's flag, or empty
            // when there is none.
            if (CinematicManager.Instance != null) { return CinematicManager.Instance.ongoingSequence; }
            return string.Empty;
        };
        // GameLogic uses this callback to ask whether the current-turn player has just
        // disconnected.
        GameLogic.Instance.SeqCheck_PlayerBecomesCPU_Callback_Set(() => {
            if (CinematicManager.Instance != null) { return CinematicManager.Instance.PlayerBecomesCPUSeq_Check(); }
            return false;
        });
        // GameLogic uses this to start the AFK sequence; it is fire-and-forget, so exceptions are
        // handled inside the sequence.
        GameLogic.Instance.Seq_PlayerBecomesCPU_Callback_Set(() => {
            PlayerBecomeCPUSequence_Async().Forget();
        });
    }
    /// <summary>
    /// Replaces the callbacks with stubs that report no sequence and do nothing, so GameLogic does
    /// not call into a destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        if(GameLogic.Instance != null) {
            // The checks for a live GameLogic allow for destroy order at scene unload.
            GameLogic.Instance.OngoingSequence_Callback = () => { return string.Empty; };
            GameLogic.Instance.SeqCheck_PlayerBecomesCPU_Callback_Set(() => { return false; });
            GameLogic.Instance.Seq_PlayerBecomesCPU_Callback_Set(() => { });
        }
    }

    #region Callbacks
    /// <summary>
    /// Server-only: returns true when the current-turn client was connected at the last check and
    /// is not connected now. Every call then replaces the snapshot with the current client list.
    /// </summary>
    [Callback]
    [ServerOnly]
    public bool PlayerBecomesCPUSeq_Check()
    {
        // Throws on clients; see NetworkOps.ThrowIfNotServer.
        NetworkOps.ThrowIfNotServer(nameof(PlayerBecomesCPUSeq_Check));
        bool result = false;
        // Only the current-turn client is checked; other disconnects are picked up on their own
        // turns.
        ulong thisClientId = GameLogic.Instance.CurrentTurnClientId;
        // For example, a previous snapshot of {1, 2, 3}, a current list of {1, 3} and current-turn
        // client 2 gives true.
        bool AFK_WasConnected = cfgPBCS.connectedClientIds.Contains(thisClientId);
        bool AFK_IsConnected = NetworkCustomUtilities.Instance.ConnectedClientIds.Contains(thisClientId);
        // A client that was never in the snapshot gives false, even if it is absent now.
        if (AFK_WasConnected && !AFK_IsConnected)
        {
            result = true;
        }

        // The snapshot is a new list copied from the current ids, so later changes to the
        // network's list do not affect it.
        cfgPBCS.connectedClientIds = new(NetworkCustomUtilities.Instance.ConnectedClientIds);
        return result;
    }

    /// <summary>
    /// Runs on every client. It frames the current-turn player and their name tag, shows the
    /// player's name on the tag, returns the camera to the field, clears the flag, and reports
    /// ready to the server.
    /// </summary>
    [Callback]
    [ExecAllClients]
    async UniTaskVoid PlayerBecomeCPUSequence_Async()
    {
        try
        {
            // Uses the overwriting declare, so this can interrupt another sequence's flag.
            DeclareOngoingSequence(nameof(PlayerBecomeCPUSequence_Async));

            // Setup Dolly Cam
            int playerNumber = GameLogic.Instance.CurrentTurnPlayerNumber;
            AIPlayer aiPlayer = GameLogic.Instance.GetPlayerNumberAIPlayer(playerNumber);

            // Each Yield_WhileAlive wait returns true to end the sequence early. In that case the
            // flag stays set and no ready report is sent.
            if(await UniTaskOps.Yield_WhileAlive(CTOD, this)) return;

            #region Look at Player
            Vector3 lookFromPoint = aiPlayer.transform.TransformPoint(lookFromPointLocal_1);
            Vector3 lookAtPoint = aiPlayer.transform.TransformPoint(lookAtPointLocal_1);
            CameraController.Instance.LookStopTracking();
            CameraController.Instance.LookAtPoint(lookAtPoint, lookFromPoint, 60f);
            // Same local-client handling as the retire sequence: the player whose turn it is gets
            // an uninterruptable shot with light tracking stopped.
            if (GameLogic.Instance.IsLocalClientsTurn())
            {
                CameraController.Instance.LightStopTracking();
                CameraController.Instance.LookAtPoint(lookAtPoint, lookFromPoint, 60f, uninterruptable: true);
            }
            #endregion

            #region Look at name-Tag
            // The same proximity fade as the retire sequence, so avatars do not block the shot.
            foreach (var _aiPlayer in GameLogic.Instance.AIPlayers)
            {
                _aiPlayer.CinematicRig.FadeAvatarByProximity(
                    dur: GameLogic.Instance.CameraLookAwaitSecs,
                    maxAlpha: 0.5f,
                    minAlpha: 0.2f
                );
            }

            // Get name-tag
            GameObject playerNameTag = TurnIndicator.Instance.GetPlayerNumberNameTag(playerNumber);
            Vector3 camPos = playerNameTag.transform.parent.TransformPoint(lookFromPointLocal_0);
            CameraController.Instance.LookAtPoint(playerNameTag.transform.position, camPos, 45f);
            if (GameLogic.Instance.IsLocalClientsTurn())
            {
                CameraController.Instance.LightStopTracking();
                CameraController.Instance.LookAtPoint(playerNameTag.transform.position, camPos, 45f, uninterruptable: true);
            }
            #endregion

            // Set AFK Text ==
            if(await UniTaskOps.Yield_WhileAlive(CTOD, this, 25)) return;
            // The name tag is rewritten with the player's name.
            string playerName = NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(playerNumber, printIfNull: -1);
            TurnIndicator.Instance.UpdateNameTag(GameLogic.Instance.CurrentTurnPlayerNumber, playerName, true, true);

            // Waits the standard camera time so the tag can be read before the camera moves.
            if(await UniTaskOps.Yield_WhileAlive(CTOD, this, GameLogic.Instance.CameraLookAwaitTicks)) return;
            #region default camera
            // Reset Camera
            CameraController.Instance.LookAtField();
            #endregion

            // Cleared before the ready report, so the server sees a client that is no longer busy.
            ClearOngoingSequence();
            // The ready report pairs with the server's wait in the same handshake used on return
            // to the menu.
            NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
        }catch(Exception ex)
        {
            // Exceptions are logged instead of escaping, because the method is fire-and-forget.
            DebugConsole.LogError(GetType(), $"{ex}", gameObject, true, false, true);
        }
    }
    /// <summary>
    /// Listener for GameLogic.OnGameSet: disables the pause menu, hides the turn timer, then starts
    /// the victory or defeat ending depending on whether the local client's team survives.
    /// </summary>
    [Callback]
	public void GameSet_Sequence()
	{
		// Disable Pause Menu
		CameraController.Instance.AllowPauseMenu = false;

		// Clean up UI ==
		TurnIndicator.Instance.HideUITurnTimer();

		// Determine if victory or defeat
		if (GameLogic.Instance.IsLocalClientTeamAlive)
        {
            // Victory
            StartCoroutine(GameSet_Victory_RT());
        }
        else
        {
            // Defeat
            StartCoroutine(GameSet_Defeat_RT());
        }
	}

    /// <summary>
    /// Defeat ending. It credits any payout, fades the music, unflips fallen tags and shows the
    /// game-set text, then rumbles the screen while the tower-fall sound plays and fades to black.
    /// The defeat message and notifications follow, and the sequence returns to the room setup
    /// menu.
    /// </summary>
    IEnumerator GameSet_Defeat_RT()
	{
        // Uses the overwriting declare, unlike the victory ending, so it always runs.
        DeclareOngoingSequence(nameof(GameSet_Defeat_RT));

        // Pay only if eligibale
        if (TryGetUCSPayout(out int ucsWon, true))
        {
            SaveData.Instance.UtilityCreditsGain(ucsWon);
            SaveData.Save_Async().Forget();
        }
        yield return YieldOps.FixedUpdate;
        
        // The overlay is hidden so the table is visible before the final fade to black.
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(false);
        CameraController.Instance.SetTurbulence(0.1f, 0.05f);

        float initialMusicVol = MusicManager.Instance.MusicAudioSource.volume;

        // Close Ears for SFX
        {
            // Same 60-tick music fade as the victory ending, with input disabled on every tick.
            for (int i = 0; i < 60; i++)
            {
                MusicManager.Instance.MusicAudioSource.volume = Mathf.Lerp(initialMusicVol, 0f, i / 59f); 
                GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, false);
                yield return YieldOps.FixedUpdate;
            }
        }
        // A hard stop once the fade reaches 0 makes sure no track resumes.
        MusicManager.Instance.ActuallyStopHolyShit();

        // Mark Defeated Players
        for (int i = 0; i < GameLogic.Instance.PlayerCount; i++)
        {
            // Same wrap as in the victory ending; only fallen players are unflipped, 0.25 s apart.
            int index = (int)((float)(GameLogic.Instance.LocalClientPlayerNumber + i)).WrapFloatValue(1f, GameLogic.Instance.PlayerCount + 1);
            if (!GameLogic.Instance.IsPlayerIndexAlive(index - 1))
            {
                TurnIndicator.Instance.NameTagUnflip(index);
                yield return new WaitForSeconds(0.25f);
            }
        }
        yield return new WaitForSeconds(1f);

        string NTSTR_GameSet = LK_NameTag_GameSet.GetLocalizedString();
        // The same game-set text as in victory, announced with the Redraw sound instead of
        // Victory.
        TurnIndicator.Instance.UpdateTurnIndicator(NTSTR_GameSet, TurnIndicator.TurnIndicatorSfx.Redraw);
        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            TurnIndicator.Instance.UpdateNameTag(i, NTSTR_GameSet, true, true);
        }

        // Cooking
        for (int i = 0; i < 50; i++)
            yield return YieldOps.FixedUpdate;

        // The camera goes back to the field between two 50-tick holds before the tower sound.
        CameraController.Instance.LookAtField();

        for (int i = 0; i < 50; i++)
            yield return YieldOps.FixedUpdate;

        // The tower sound must be loaded before it is spawned; its length decides how long the
        // screen stays black.
        UniTask<bool> asyncTaskLoadSFX = pds_sfxOwnTowerFall.LoadAudioClip_Async();
        while (!asyncTaskLoadSFX.Status.IsCompleted())
            yield return YieldOps.FixedUpdate;

        // SFX1 ==
        AudioSource sfxThing = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, pds_sfxOwnTowerFall);

        // Rumble the Screen
        for (int i = 0; i < 120; i++)
        {
            // Turbulence rises linearly from 0 to (1026, 1) over 120 steps of 1/60 s, about 2
            // seconds.
            CameraController.Instance.SetTurbulence(
                1026f * (i / 119f),
                1f * (i / 119f)
            );
            // Waits in seconds instead of fixed ticks, so the rumble runs on scaled game time.
            yield return new WaitForSeconds(0.0166666666666667f);
        }

        // Fade to Black
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        // Holds full turbulence while the overlay fades to black over 60 steps of 1/60 s, about 1
        // second.
        for (int i = 0; i < 60; i++)
        {
            CameraController.Instance.SetTurbulence(1026f, 1f);
            CameraController.Instance.UIBlackout.color = Color.Lerp(Color.clear, Color.black, i / 59f);
            yield return new WaitForSeconds(0.0166666666666667f);
        }

        // The message does not start until the tower sound has finished.
        while (sfxThing.isPlaying)
            yield return YieldOps.FixedUpdate;

        // Turbulence returns to the calm values set at the start of the ending.
        CameraController.Instance.SetTurbulence(0.1f, 0.05f);
        
        // As in victory, the senior client draws from the host list and everyone else from the
        // guest list.
        string defeatMessage = gameSetDefeatMsgs_Guest_LK.X_GetRandom().GetLocalizedString();
        if (NetworkCustomUtilities.Instance.IsSeniorClient)
        {
            defeatMessage = gameSetDefeatMsgs_Host_LK.X_GetRandom().GetLocalizedString();
        }

        // false skips the background fade-in, because the overlay is already black; the text shows
        // in red.
        yield return StartCoroutine(GameSet_Message_RT(defeatMessage, Color.black, Color.red, false));

        // Close transition
        ClearOngoingSequence();

        // Display Post-Mortem UI Notifications
        yield return CheckNotifications();

        // Return
        StartCoroutine(GameSet_ReturnToRoomSetupMenu_RT());
    }
    /// <summary>
    /// Localised bonus label read by both bonus deposit helpers, with "BONUS!" as the fallback.
    /// </summary>
    [SerializeField] Lowk LK_ScoreCounter_Bonus = new Lowk() { TableName = "UI Text", EntryKeyName = "ScoreCounter.Bonus" };
    #endregion
}
