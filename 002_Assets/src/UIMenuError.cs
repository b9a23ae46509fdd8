/*
 * Shows a disconnect or error screen and then leaves it: Start launches one coroutine that reads
 * the static disconnect reason and styles the panel from it. The coroutine fills in a localized
 * message, fades in the sounds and the picture, waits a minimum time and then for any input or a
 * timeout, fades out and loads build index 0. The reason is a static field that other code sets
 * before this object starts, and the coroutine resets it once read. All timing counts FixedUpdate
 * steps with 50 steps treated as one second, so the seconds fields are exact only at that fixed
 * rate.
 */
#pragma warning disable 0162

using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MyBox;
using XtraOps;


public class UIMenuError : MonoBehaviour
{
    #region ENUM
    
    
    /// <summary>
    /// Backed by a byte. Error_RT picks its styling from each member's name, so ErrorGeneral,
    /// ErrorDesync and ErrorFatal get the red error box because their names contain "error", and
    /// renaming a member changes its styling.
    /// </summary>
    [System.Serializable]
    public enum DCReasons : byte
    {
        None,
        Disbanded,
        Kicked,
        ClientLeftRoom,
        ClientQuit_FFA_Alive,
        ClientQuit_FFA_Dead,
        ClientQuit_Team_Alive,
        ClientQuit_Team_Dead,
        ErrorGeneral,
        ErrorDesync,
        ErrorFatal,
    }
    
    #endregion


    
    #region INSPECTOR
    
    
    /// <summary>
    /// Minimum time the message stays up before input can skip it, as 50f*timeSec1 fixed steps: 2
    /// gives 100 steps. Input listening starts before this wait, but the skip check only runs in
    /// the later loop.
    /// </summary>
    [SerializeField] private float timeSec1     = 2f;
    /// <summary>
    /// Upper bound of the skippable wait: 15 gives 750 fixed steps, after which the fade-out starts
    /// anyway.
    /// </summary>
    [SerializeField] private float inputListenSec = 15f;
    /// <summary>
    /// When false, input is never checked and the whole inputListenSec wait always runs.
    /// </summary>
    [SerializeField] private bool allowSkip     = true;

    [SerializeField, MustBeAssigned]
    private Image bgNotice;
    
    [MustBeAssigned]
    [SerializeField]
    private Image bgError;

    [SerializeField, MustBeAssigned]
    private Image blackOut;

    [SerializeField, MustBeAssigned]
    private Image messageBox;

    [SerializeField, MustBeAssigned]
    private TextMeshProUGUI messageText;


    /// <summary>
    /// Both sounds start after the first 50-step black hold, fade in, are held at the clip volume
    /// and fade out with the picture.
    /// </summary>
    [SerializeField, MustBeAssigned]
    private AudioSFXSource sfxCrtNoise;
    
    [MustBeAssigned]
    [SerializeField]
    private AudioSFXSource sfxTapeDeckFeed;


    // Disconnect messages.
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_Disbanded = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.Disbanded"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_ClientQuit_FFA_Alive = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.ClientQuit.FFA.Alive"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_Kicked = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.Kicked"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_ClientQuit_FFA_Dead = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.ClientQuit.FFA.Dead"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_ClientQuit_Team_Alive = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.ClientQuit.Team.Alive"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_ClientQuit_Team_Dead = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.ClientQuit.Team.Dead"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_ErrorGeneral = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.ErrorGeneral"
    };
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_ErrorDesync = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.ErrorDesync"
    };
    /// <summary>
    /// ErrorFatal is resolved through this field, whose key reads FatalError rather than
    /// ErrorFatal.
    /// </summary>
    [SerializeField]
    private LocalizationManagerRuntime.Lowk LK_OnlineVS_DCMessage_FatalError = new()
    {
        TableName = "OnlineVs", EntryKeyName = "OnlineVS.DCMessage.FatalError"
    };
    #endregion
    

    
    #region UTIL

    

    /// <summary>
    /// Readable from anywhere, but only this class writes it, and outside code goes through
    /// SetDisconnectReason. The static backing field makes the value shared by every instance and
    /// independent of any one scene object.
    /// </summary>
    public static DCReasons DisconnectReason
    {
        get => s_disconnectReason;
        private set => s_disconnectReason = value;
    }

    public static void SetDisconnectReason(DCReasons _reason)
    {
        DisconnectReason = _reason;
    }

    /// <summary>
    /// Starts from a hardcoded general error text, which None and any value without a case keep.
    /// ClientLeftRoom gets a fixed literal with no lookup, and each other case asks its own
    /// localization field with a literal text as the first argument.
    /// </summary>
    private string GetLocalizedDCReason(DCReasons _reason)
    {
        string msg = "A communication error has occurred.\n\nReturning to the title screen...";

        switch (_reason)
        {
            case DCReasons.Disbanded:
                msg = LK_OnlineVS_DCMessage_Disbanded.GetLocalizedString("The room has been disbanded.\nReturning to the title screen...", true, true);
                break;

            case DCReasons.Kicked:
                msg = LK_OnlineVS_DCMessage_Kicked.GetLocalizedString("Disconnected:\nThe Host has kicked you from the room.", true, true);
                break;

            case DCReasons.ClientLeftRoom:
                msg = "This message should not appear.";
                break;

            case DCReasons.ClientQuit_FFA_Alive:
                msg = LK_OnlineVS_DCMessage_ClientQuit_FFA_Alive.GetLocalizedString("You fear death.\nThat will be your undoing.", true, true);
                break;

            case DCReasons.ClientQuit_FFA_Dead:
                msg = LK_OnlineVS_DCMessage_ClientQuit_FFA_Dead.GetLocalizedString("How tragic.\nHow ordinary.", true, true);
                break;

            case DCReasons.ClientQuit_Team_Alive:
                msg = LK_OnlineVS_DCMessage_ClientQuit_Team_Alive.GetLocalizedString("You left them for dead.\nPity.", true, true);
                break;

            case DCReasons.ClientQuit_Team_Dead:
                msg = LK_OnlineVS_DCMessage_ClientQuit_Team_Dead.GetLocalizedString("How tragic.\nHow ordinary.", true, true);
                break;

            case DCReasons.ErrorGeneral:
                msg = LK_OnlineVS_DCMessage_ErrorGeneral.GetLocalizedString("A communication error has occurred.\n\nReturning to the title screen...", true, true);
                break;

            case DCReasons.ErrorDesync:
                msg = LK_OnlineVS_DCMessage_ErrorDesync.GetLocalizedString("A communication error has occurred.\nConnection timed out due to game desynchronization.", true, true);
                break;

            case DCReasons.ErrorFatal:
                msg = LK_OnlineVS_DCMessage_FatalError.GetLocalizedString("A fatal error occurred when attempting to host a room.\nPlease restart your game.", true, true);
                break;
        }
        
        return msg;
    }
    
    
    /// <summary>
    /// Shows the disconnect message, waits for input or timeout, then returns to the title scene.
    /// </summary>
    private IEnumerator Error_RT()
    {
        blackOut.gameObject.SetActive(true);
        blackOut.color = Color.black;

        bgNotice.gameObject.SetActive(true);
        bgError.gameObject.SetActive(false);
        messageBox.color = Color.white;

        // Compares the lowercased enum name: ErrorDesync becomes "errordesync", which contains
        // "error", so it gets the error background and a red box, while Kicked keeps the notice
        // background and a white box.
        if (DisconnectReason.ToString().ToLowerInvariant().Contains("error"))
        {
            bgNotice.gameObject.SetActive(false);
            bgError.gameObject.SetActive(true);
            messageBox.color = Color.red;
        }

        string dcReason = GetLocalizedDCReason(s_disconnectReason);
        // Falls back to an empty string so a null result never reaches the text component.
        messageText.text = dcReason ?? "";

        // Consumes the reason, so a later visit with no new SetDisconnectReason call shows the
        // general error.
        DisconnectReason = DCReasons.ErrorGeneral;

        for (int i = 0; i < 50; i++)
            yield return YieldOps.FixedUpdate;
        
        sfxCrtNoise.Playback();
        sfxTapeDeckFeed.Playback();
        
        // A volume is only driven when its source was found, and each later loop checks the same
        // flags.
        bool gotAudioSource1 = sfxCrtNoise.TryGetAudioSource(out var as_sfxCrtNoise);
        bool gotAudioSource2 = sfxTapeDeckFeed.TryGetAudioSource(out var as_sfxTapeDeckFeed);
        
        for (int i = 0; i < 100; i++)
        {
            if (gotAudioSource1)
            {
                // Dividing by 99 makes the last step reach the full clip volume: i = 0 gives 0 and
                // i = 99 gives 1.
                as_sfxCrtNoise.volume = Mathf.Lerp(0f, sfxCrtNoise.AudioSFX.volume, i / 99f);
            }
            
            if (gotAudioSource2)
            {
                as_sfxTapeDeckFeed.volume = Mathf.Lerp(0f, sfxTapeDeckFeed.AudioSFX.volume, i / 99f);
            }
            
            yield return YieldOps.FixedUpdate;
        }

        // Fades the cover from black to clear over 25 steps, with i / 24 reaching fully clear on
        // the last one, then hides it.
        for (int i = 0; i < 25; i++)
        {
            blackOut.color = Color.Lerp(Color.black, Color.clear, i / 24f);
            yield return YieldOps.FixedUpdate;
        }

        blackOut.gameObject.SetActive(false);

        var inputAwaiter = new InputOps.AnyInputAwait();
        inputAwaiter.CheckAnyInput_KBM_Start();
        
        // With a fractional product such as 2.01 seconds, the bound is 100.5 and the loop runs 101
        // times.
        for (int i = 0; i < 50f*timeSec1; i++)
        {
            yield return YieldOps.FixedUpdate;
        }


        // Reassigns the clip volume every step so both sounds hold at full after the fade-in. When
        // skipping is allowed, detected input breaks out early.
        for (int i = 0; i < 50f*inputListenSec; i++)
        {
            if (gotAudioSource1)
            {
                as_sfxCrtNoise.volume = sfxCrtNoise.AudioSFX.volume;
            }
            
            if (gotAudioSource2)
            {
                as_sfxTapeDeckFeed.volume = sfxTapeDeckFeed.AudioSFX.volume;
            }
            
            if (allowSkip && inputAwaiter.AnyInputDetected)
                break;
            
            yield return YieldOps.FixedUpdate;
        }

        // Runs after either a skip or the timeout, so listening is always stopped before the
        // fade-out.
        inputAwaiter.CheckAnyInput_KBM_Cleanup();
        
        // Shows the cover again and fades it to black while both volumes fall to zero over 50
        // steps, with i / 49 hitting the end values exactly.
        blackOut.gameObject.SetActive(true);
        for (int i = 0; i < 50; i++)
        {
            blackOut.color = Color.Lerp(Color.clear, Color.black, i / 49f);
            if (gotAudioSource1)
                as_sfxCrtNoise.volume = Mathf.Lerp(sfxCrtNoise.AudioSFX.volume, 0f, i / 49f);
            if (gotAudioSource2)
                as_sfxTapeDeckFeed.volume = Mathf.Lerp(sfxTapeDeckFeed.AudioSFX.volume, 0f, i / 49f);
            yield return YieldOps.FixedUpdate;
        }
        
        // Holds full black for 100 steps before passing build index 0 to Ops.SceneLoadClean.
        for (int i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        Ops.SceneLoadClean(0);
    }

    
    #endregion
    
    
    
    #region CB
    
    
    /// <summary>
    /// Starts the screen's single coroutine, which runs the whole sequence from the reason check to
    /// the scene load.
    /// </summary>
    private void Start()
    {
        StartCoroutine(Error_RT());
    }
    
    
    #endregion


    
    #region STATIC & GLOBALS
    
    
    /// <summary>
    /// Defaults to ErrorGeneral so that opening this screen without a set reason shows the general
    /// error in the red style.
    /// </summary>
    private static DCReasons s_disconnectReason = DCReasons.ErrorGeneral;

    
    #endregion
}
