/*
 * Types dialogue into a TextMeshPro box one character at a time on fixed-update ticks, with a
 * randomly pitched blip per visible character, color tags carried over from the source text, and a
 * jittering anchor while a line plays. Each public Say or Append entry point activates the object,
 * refuses the call if a line is already playing, and starts one coroutine; the hashed variants
 * first turn a DialogueHash into a localization key and look it up in the "Dialogue Text" table.
 * The coroutines share isSpeaking, the text field and currentTextColor. They disable player input
 * and run SupressInput_RT until isSpeaking drops, then end by waiting for a click, a length-based
 * pause or a fixed timeout. Say variants clear the text first and deactivate the object at the
 * end, while Append variants keep what is on screen and leave it active.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XtraOps;
using System.Linq;

using BraleDor;
using ZaltaTix;
using MyBox;
using LocalizationManagerRuntime;

/// <summary>
/// Implements IForceInitialize so an outside initializer can activate the object through Init; the
/// serialized forceInitialize flag is what the interface reports.
/// </summary>
public class Dialogue : MonoBehaviour, IForceInitialize
{
    #region Fields and Properties
    [SerializeField] private TextMeshProUGUI textMeshUI;
    [SerializeField] private Image textBoxUI;
    [SerializeField] private AudioSource scrollSFX;
    /// <summary>
    /// Total width of the pitch spread, centered on the pitch the source had when the line started:
    /// with pitch 1 and 0.2, each blip is picked from 0.9 to 1.1.
    /// </summary>
    [SerializeField, Tooltip("Range of the random pitch each text character makes.")]
    private float scrollSFXPitchRange = 0.2f;
    [SerializeField, Tooltip("Number of logic ticks between each text character. (1 = 50Hz, 2 = 25Hz, 3 = 12.5Hz)")]
    private int delayFrames = 3;
    /// <summary>
    /// Only applies when a line does not await input; the pause is the processed text length times
    /// this, so 40 characters at 3 give 120 ticks.
    /// </summary>
    [SerializeField, Tooltip("Determines how long (in ticks) the text stays on screen; Multiplied by text length.")]
    private int waitFactor = 3;
    [SerializeField] private RectTransform uiAnchor;
    /// <summary>
    /// Set true when a speech coroutine starts and false when it ends or ForceClose runs; it gates
    /// new lines, input suppression and turbulence.
    /// </summary>
    [SerializeField] bool isSpeaking;
    /// <summary>
    /// Raw text of the last Say or Append line, before color processing; only IsFinishedSpeaking
    /// reads it.
    /// </summary>
    [SerializeField] string currentContent;
    /// <summary>
    /// Mirrors the color of the last color tag appended by SetCurrentTextColor; it is reported only
    /// once the text holds a color tag.
    /// </summary>
    private Color currentTextColor = Color.white;

    [Header("Turbulence")]
    [SerializeField] float scale = 0.1f;
    /// <summary>
    /// Per-axis noise amplitude for the shake; half of its length is subtracted from every axis.
    /// </summary>
    [SerializeField] Vector3 amplitude;
    /// <summary>
    /// Offset and phase are seeded with random values by HandleTurbulence while they are zero,
    /// after which they stay fixed.
    /// </summary>
    Vector3 offset = Vector3.zero;
    Vector3 phase = Vector3.zero;
    [SerializeField] bool forceInitialize = true;
    public static Dialogue Instance { get; private set; }
    Vector3 shakeOffset = Vector3.zero;

    /// <summary>
    /// debugLog gates Log, debugLogErrors gates LogError, and breakOnErrorLog makes LogError pause
    /// the editor.
    /// </summary>
    [SerializeField] bool debugLog = true;
    public bool debugLogErrors = true;
    public bool breakOnErrorLog = true;
    #endregion



    #region Hashed Dialogues
    /// <summary>
    /// Each member's ordinal and name together form a localization key through
    /// DialogueHashEnumToEntry, so reordering or inserting members changes the key of every member
    /// after them.
    /// </summary>
    public enum DialogueHash
    {
        _A1D67791,
        _D34FD3A3,
        _D710216E,
        _37FEB0B2,
        _57A5B776,
        _F86B7171,
        _6E75185A,
        _2C696F55,
        _476FD82B,
        _C62591B3,
        _18D56268,
        _3E6547F3,
        _F59C6C77,
        _085FBE53,
        _208F45AD,
        _14B5C053,
        _DCE9C259,
        _29E388F0,
        _1EB99AA0,
        _B513A1E8,
        _26551333,
        _EDEB5D35,
        _880779BF,
        _64A2582B,
        _60856219,
        _CF8C5555,
        _17B76DD2,
        _77798AA0,
        _5B08916A,
        _82840E72,
        _838D88EB,
        _AFAD6289,
        _C43742DF,
        _D4EE9E6B,
        _2CAFA1DB,
        _283730BF,
        _D21EF7D2,
        _6BE5889D,
        _5506435A,
        _A2E2B0A1,
        _CBD2062B,
        _016E3746,
        _8CE0EF35,
        _827F5E51,
        _1B052028,
        _E0893B29,
        _279CD097,
        _2015D026,
        _9BF81D27,
        _4DDD883A,
        _02DDCCE5
    }
    #endregion // Hashed Dialogues



    #region Interface
    /// <summary>
    /// The first instance registers itself; any later one destroys the root of its own hierarchy,
    /// not just this component, and an exception from that is logged instead of thrown.
    /// </summary>
    public void TrySetSingleton()
    {
        if (Instance == null)
            Instance = this;
        else
        try { Destroy(gameObject.transform.root.gameObject); }
        catch (System.Exception _exception) { Debug.LogException(_exception); }
    }

    bool IForceInitialize.ForceInitialize => forceInitialize;
    bool IForceInitialize.Initialized {get; set;}

    /// <summary>
    /// Only acts while no instance is registered. Activating an object that has never been active
    /// runs Awake, which registers the singleton and deactivates it again.
    /// </summary>
    void IForceInitialize.Init()
    {
        if (Instance != null)
            return;
        
        Log("Init()");
        gameObject.SetActive(true);
    }
    #endregion // Interface



    #region Statics
    /// <summary>
    /// Builds "I" plus the ordinal as four uppercase hex digits plus the member name: the first
    /// member, ordinal 0, gives "I0000" followed by its name, and the last, ordinal 50, gives
    /// "I0032" followed by its name.
    /// </summary>
    public static string DialogueHashEnumToEntry(DialogueHash _dialogueHash)
    {
        return "I" + ((int)_dialogueHash).ToString("X4") + _dialogueHash.ToString();
    }
    #endregion // Statics



    #region Accessors
    public AudioSource SpeechSFX => scrollSFX;
    /// <summary>
    /// Sets the pitch of each newly displayed dialogue character.
    /// </summary>
    public void SetSpeechPitch(float _pitch) => scrollSFX.pitch = _pitch;
    public bool IsSpeaking { get => isSpeaking; }
    /// <summary>
    /// Compares the full text field, including any color tags inserted during typing, against the
    /// raw length of currentContent.
    /// </summary>
    public bool IsFinishedSpeaking { get => textMeshUI.text.Length >= currentContent.Length; }
    #endregion // Accessors



    #region Speech Methods
    /// <summary>
    /// Activation comes first because Unity cannot start a coroutine on an inactive object.
    /// </summary>
    public void _Say(string _content, bool _awaitInput = true, bool _restoreInput = false, bool _reportMissing = true)
    {
        gameObject.SetActive(true);

        // A second line is refused rather than queued, and the running coroutine is left
        // untouched.
        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        StartCoroutine(Say_RT(_content, _awaitInput, _restoreInput));
    }

    public void SayHashed(DialogueHash _dialogueHash, bool _awaitInput = true, bool _restoreInput = false)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        // A missing entry or an empty result stops the call after logging and pausing the editor,
        // with the object already active but nothing typed.
        string localizationEntry = DialogueHashEnumToEntry(_dialogueHash);
        string localizedContent = "";
        if (!LocalizationManager.TryGetLocalizedString("Dialogue Text", localizationEntry, ref localizedContent))
        {
            LogError("ERROR: Could not find localization table entry for the following dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }
        if (localizedContent == "")
        {
            LogError("ERROR: Localized result was BLANK for the dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }

        StartCoroutine(Say_RT(localizedContent, _awaitInput, _restoreInput));
    }

    /// <summary>
    /// Drives a line from a cleared box to the end: typing, then a click or a timed pause, then
    /// clearing and deactivating. isSpeaking must be set before SupressInput, because
    /// SupressInput_RT runs its first check at once and would exit immediately while isSpeaking is
    /// false.
    /// </summary>
    private IEnumerator Say_RT(string _content, bool _awaitInput, bool _restoreInput)
    {
        SetInputState(false);
        isSpeaking = true;
        SupressInput();

        // Clear existing text and set defaults
        textMeshUI.text = "";
        textBoxUI.color = Color.white;
        currentContent = _content;

        // Prepare the text and extract the color ahead of time
        float scrollSFXDefaultPitch = scrollSFX.pitch;
        string[] stringPool = null;
        int[] indexMap = null;
        // StringCharColors returns the text to type and fills stringPool and indexMap; the loop
        // treats stringPool[indexMap[i]] as the HTML color of character i, with the current color
        // passed in as the default.
        _content = _content.StringCharColors(ref stringPool, ref indexMap, GetCurrentTextColorHtml());
       
        // Begin reading the text char-by-char
        for (int i = 0; i < _content.Length; i++)
        {
            // Evaluate the correct color for this character
            if (!AreHtmlColorsEqual(GetCurrentTextColorHtml(), stringPool[indexMap[i]]))
            {
                // Runs only when character i needs a different color; SetCurrentTextColor appends
                // an empty color tag pair so the following characters land inside it.
                Log(GetCurrentTextColorHtml() + " != " + stringPool[indexMap[i]]);
                SetCurrentTextColor(stringPool[indexMap[i]]);
            }

            // Add this new character to the screen
            DialogueAppendChar(_content[i]);

            // Only play SFX and delay if the newest char isn't blankspace
            if (_content[i] == ' ') continue;
            
            // The center is the pitch captured when the line began, so SetSpeechPitch before a
            // call shifts every blip. Only a plain space skips the blip and the delay; other
            // whitespace such as a newline still waits.
            scrollSFX.pitch = UnityEngine.Random.Range(scrollSFXDefaultPitch - scrollSFXPitchRange / 2, scrollSFXDefaultPitch + scrollSFXPitchRange / 2);
            scrollSFX.Replay();
            
            // Each visible character costs delayFrames fixed ticks, so a 20-character line with no
            // spaces at 3 takes 60 ticks.
            for (int j = 0; j < delayFrames; ++j)
                yield return YieldOps.FixedUpdate;
        }
        // Reset SFX
        scrollSFX.Stop();
        // Restores the pitch captured at the start so the random per-character values do not carry
        // into the next line.
        scrollSFX.pitch = scrollSFXDefaultPitch;

        // Wait for input, or reading to finish
        if (!_awaitInput)
            for (int i = 0; i < _content.Length * waitFactor; i++)
                yield return YieldOps.FixedUpdate;
        else
        {
            // Clicks are not polled for the first 30 ticks after typing ends, so a click in that
            // window cannot end the line; afterwards the check runs once per rendered frame.
            for(int i = 0; i < 30; i++)
                yield return YieldOps.FixedUpdate;
            while(!IsPlayerInputtingClick())
                yield return new WaitForEndOfFrame();
        }

        // Clear text, end coroutine
        textMeshUI.text = "";
        // isSpeaking drops here, so SupressInput_RT stops on its next check and FixedUpdate stops
        // the turbulence.
        isSpeaking = false;
        yield return YieldOps.FixedUpdate;
        if (_restoreInput)
            SetInputState(true);
        // Deactivating also stops any coroutine still running on this component.
        gameObject.SetActive(false);
    }
    #endregion // Speech Methods



    #region Speech Timeout Methods
    /// <summary>
    /// This speech method forces a timeout on how long it lasts, regardless of how fast the player mashes to finish it.
    /// </summary>
    public void _SayTimeout(string _content, int _timeoutf, bool _restoreInput = false, bool _reportMissing = true)
    {
        // _timeoutf is a count of fixed ticks spent after typing finishes, not seconds.
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        StartCoroutine(Say_Timeout_RT(_content, _timeoutf, _restoreInput));
    }

    public void SayTimeoutHashed(DialogueHash _dialogueHash, int _timeoutf, bool _restoreInput = false)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        string localizationEntry = DialogueHashEnumToEntry(_dialogueHash);
        string localizedContent = "";
        if (!LocalizationManager.TryGetLocalizedString("Dialogue Text", localizationEntry, ref localizedContent))
        {
            LogError("ERROR: Could not find localization table entry for the following dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }
        if (localizedContent == "")
        {
            LogError("ERROR: Localized result was BLANK for the dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }

        StartCoroutine(Say_Timeout_RT(localizedContent, _timeoutf, _restoreInput));
    }

    /// <summary>
    /// Same typing loop as Say_RT, but it ends after exactly _timeoutf ticks whatever the player
    /// does and restores input without the extra tick Say_RT waits. currentContent is not updated
    /// here.
    /// </summary>
    private IEnumerator Say_Timeout_RT(string _content, int _timeoutf, bool _restoreInput)
    {
        SetInputState(false);
        isSpeaking = true;
        SupressInput();

        // Clear existing text and set defaults
        textMeshUI.text = "";
        textBoxUI.color = Color.white;
        
        // Prepare the text and extract the color ahead of time
        float scrollSFXDefaultPitch = scrollSFX.pitch;
        string[] stringPool = null;
        int[] indexMap = null;
        _content = _content.StringCharColors(ref stringPool, ref indexMap, GetCurrentTextColorHtml());
       
        // Begin reading the text char-by-char
        for (int i = 0; i < _content.Length; i++)
        {
            // Evaluate the correct color for this character
            if (!AreHtmlColorsEqual(GetCurrentTextColorHtml(), stringPool[indexMap[i]]))
                SetCurrentTextColor(stringPool[indexMap[i]]);
            
            // Add this new character to the screen
            DialogueAppendChar(_content[i]);

            // Only play SFX and delay if the newest char isn't blankspace
            if (_content[i] == ' ') continue;
            
            scrollSFX.pitch = UnityEngine.Random.Range(scrollSFXDefaultPitch - scrollSFXPitchRange / 2, scrollSFXDefaultPitch + scrollSFXPitchRange / 2);
            scrollSFX.Replay();

            for (int j = 0; j < delayFrames; ++j)
                yield return YieldOps.FixedUpdate;
        }
        // Reset SFX
        scrollSFX.Stop();
        scrollSFX.pitch = scrollSFXDefaultPitch;

        // Begin timeout
        for (int i = 0; i < _timeoutf; i++)
            yield return YieldOps.FixedUpdate;

        // Clear text, end coroutine
        textMeshUI.text = "";
        isSpeaking = false;
        if (_restoreInput)
            SetInputState(true);
        gameObject.SetActive(false);
    }
    #endregion // Speech Timeout Methods



    #region Speech Append Timeout Methods
    /// <summary>
    /// This speech method forces a timeout on how long it lasts, regardless of how fast the player mashes to finish it.
    /// </summary>
    public void _AppendTimeout(string _content, int _timeoutf, bool _restoreInput = false, bool _reportMissing = true)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        StartCoroutine(AppendTimeout_RT(_content, _timeoutf, _restoreInput));
    }

    public void AppendTimeoutHashed(DialogueHash _dialogueHash, int _timeoutf, bool _restoreInput = false)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        string localizationEntry = DialogueHashEnumToEntry(_dialogueHash);
        string localizedContent = "";
        if (!LocalizationManager.TryGetLocalizedString("Dialogue Text", localizationEntry, ref localizedContent))
        {
            LogError("ERROR: Could not find localization table entry for the following dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }
        if (localizedContent == "")
        {
            LogError("ERROR: Localized result was BLANK for the dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }

        StartCoroutine(AppendTimeout_RT(localizedContent, _timeoutf, _restoreInput));
    }

    /// <summary>
    /// Types onto whatever text is already shown, then waits _timeoutf ticks; it neither clears the
    /// text nor deactivates the object, so the box stays visible after it ends.
    /// </summary>
    private IEnumerator AppendTimeout_RT(string _content, int _timeoutf, bool _restoreInput)
    {
        SetInputState(false);
        isSpeaking = true;
        SupressInput();

        // Prepare the text and extract the color ahead of time
        float scrollSFXDefaultPitch = scrollSFX.pitch;
        string[] stringPool = null;
        int[] indexMap = null;
        // Because the box is not cleared, GetCurrentTextColorHtml can return the color of a tag
        // left by an earlier line, and that becomes the default color here.
        _content = _content.StringCharColors(ref stringPool, ref indexMap, GetCurrentTextColorHtml());
       
        // Begin reading the text char-by-char
        for (int i = 0; i < _content.Length; i++)
        {
            // Evaluate the correct color for this character
            if (!AreHtmlColorsEqual(GetCurrentTextColorHtml(), stringPool[indexMap[i]]))
                SetCurrentTextColor(stringPool[indexMap[i]]);
            
            // Add this new character to the screen
            DialogueAppendChar(_content[i]);

            // Only play SFX and delay if the newest char isn't blankspace
            if (_content[i] == ' ') continue;
            
            scrollSFX.pitch = UnityEngine.Random.Range(scrollSFXDefaultPitch - scrollSFXPitchRange / 2, scrollSFXDefaultPitch + scrollSFXPitchRange / 2);
            scrollSFX.Replay();

            for (int j = 0; j < delayFrames; ++j)
                yield return YieldOps.FixedUpdate;
        }
        // Reset SFX
        scrollSFX.Stop();
        scrollSFX.pitch = scrollSFXDefaultPitch;

        // Begin timeout
        for (int i = 0; i < _timeoutf; i++)
            yield return YieldOps.FixedUpdate;

        // End Coroutine
        isSpeaking = false;
        if (_restoreInput)
            SetInputState(true);
    }
    #endregion // Speech Append Timeout Methods



    #region Speech Append Methods
    public void Append_(string _content, bool _awaitInput = true, bool _restoreInput = false, bool _reportMissing = true)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        StartCoroutine(Append_RT(_content, _awaitInput, _restoreInput));
    }

    public void AppendHashed(DialogueHash _dialogueHash, bool _awaitInput = true, bool _restoreInput = false, bool printSlowly = false)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }

        string localizationEntry = DialogueHashEnumToEntry(_dialogueHash);
        string localizedContent = "";
        if (!LocalizationManager.TryGetLocalizedString("Dialogue Text", localizationEntry, ref localizedContent))
        {
            LogError("ERROR: Could not find localization table entry for the following dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }
        if (localizedContent == "")
        {
            LogError("ERROR: Localized result was BLANK for the dialogue hash:    \n\"" + localizationEntry + "\"");
            Debug.Break();
            return;
        }

        // printSlowly doubles the per-character delay, so the default 3 ticks become 6.
        StartCoroutine(Append_RT(localizedContent, _awaitInput, _restoreInput, printSlowly ? delayFrames * 2 : delayFrames));
    }

    // Appends to the existing text without clearing it first.
    private IEnumerator Append_RT(string _content, bool _awaitInput, bool _restoreInput, int _delayFrames = -1)
    {
        SetInputState(false);
        isSpeaking = true;
        SupressInput();
        currentContent = _content;

        // Prepare the text and extract the color ahead of time
        float scrollSFXDefaultPitch = scrollSFX.pitch;
        string[] stringPool = null;
        int[] indexMap = null;
        _content = _content.StringCharColors(ref stringPool, ref indexMap, GetCurrentTextColorHtml());

        // Begin reading the text char-by-char
        for (int i = 0; i < _content.Length; i++)
        {
            // Evaluate the correct color for this character
            if (!AreHtmlColorsEqual(GetCurrentTextColorHtml(), stringPool[indexMap[i]]))
            {
                SetCurrentTextColor(stringPool[indexMap[i]]);
            }
            
            // Add this new character to the screen
            DialogueAppendChar(_content[i]);

            // Only play SFX and delay if the newest char isn't blankspace
            if (_content[i] == ' ') continue;
            
            scrollSFX.pitch = UnityEngine.Random.Range(scrollSFXDefaultPitch - scrollSFXPitchRange / 2, scrollSFXDefaultPitch + scrollSFXPitchRange / 2);
            scrollSFX.Replay();

            // A negative _delayFrames, the default, falls back to the delayFrames field; Append_
            // passes none, so it always uses the field.
            for (int j = 0; j < (_delayFrames < 0 ? delayFrames : _delayFrames); ++j)
                yield return YieldOps.FixedUpdate;
        }
        // Reset SFX
        scrollSFX.Stop();
        scrollSFX.pitch = scrollSFXDefaultPitch;

        // Wait for input, or reading to finish
        if (!_awaitInput)
            for (int i = 0; i < _content.Length * waitFactor; i++)
                yield return YieldOps.FixedUpdate;
        else
        {
            for(int i = 0; i < 30; i++)
                yield return YieldOps.FixedUpdate;
            while(!IsPlayerInputtingClick())
                yield return new WaitForEndOfFrame();
        }

        // End coroutine
        isSpeaking = false;
        // One tick passes between clearing isSpeaking and restoring input.
        yield return YieldOps.FixedUpdate;
        if (_restoreInput)
            SetInputState(true);
    }
    #endregion // Speech Append Methods



    #region Speech Append Perminant Methods
    // Perminantly Appends dialogue to the screen. A seperate 'clear' or 'new' method must be called
    // to clear to text off the screen perminantly.
    public void Append_ph(string _content, bool _awaitInput, bool _restoreInput, bool _reportMissing = true)
        => Append_(_content, _awaitInput, _restoreInput, _reportMissing);
    #endregion // Speech Append Perminant Methods



    #region Text Utility / Editing Methods
    /// <summary>
    /// Clears only the text; isSpeaking, currentTextColor and the active state are left as they
    /// are.
    /// </summary>
    public void Clear() => textMeshUI.text = "";

    /// <summary>
    /// Text without any "&lt;color=#" tag reports white whatever currentTextColor holds, so a
    /// freshly cleared box starts comparisons from "#FFFFFFFF"; otherwise red would report as
    /// "#FF0000FF".
    /// </summary>
    public string GetCurrentTextColorHtml()
    {
        if (!textMeshUI.text.Contains("<color=#"))
            return "#FFFFFFFF";
        else
            return "#" + ColorUtility.ToHtmlStringRGBA(currentTextColor);
    }
    public void SetCurrentTextColor(Color _color)
    {
        // Piece-wise convert (since it's floats) to HTML, then set the textMesh to show that color
        currentTextColor = _color;
        string colorHTML = ColorUtility.ToHtmlStringRGBA(_color);
        // Appends an empty tag pair such as "<color=#FF0000FF></color>"; DialogueAppendChar then
        // places each new character before the closing tag.
        textMeshUI.text += "<color=#" + colorHTML + "></color>";
    }
    public void SetCurrentTextColor(string _colorHTML)
    {
        // Try to parse the color (html from preview renderer on TMP mesh)
        Color color;
        // On a string Unity cannot parse, it logs and returns, leaving the color and text
        // unchanged, so the next character keeps the previous color.
        if (!ColorUtility.TryParseHtmlString(_colorHTML, out color))
        {
            Debug.LogError("SetCurrentTextColor(): Invalid _colorHTML provided! (" + _colorHTML + ")", gameObject);
            return;
        }

        // Do the actual setting part of the method
        SetCurrentTextColor(color);
    }

    /// <summary>
    /// Determines whether the color are the same by parsing the provided HTML strings.
    /// </summary>
    public bool AreHtmlColorsEqual(string _colorHTML1, string _colorHTML2)
    {
        // Try to parse the first color (html from preview renderer on TMP mesh)
        Color color1;
        // Any unparsable input counts as a mismatch; in the typing loops that leads to
        // SetCurrentTextColor with the same string, which then logs again and changes nothing.
        if (!ColorUtility.TryParseHtmlString(_colorHTML1, out color1))
        {
            Debug.LogError("AreHtmlColorsEqual(): Invalid _colorHTML provided! (" + _colorHTML1 + ")", gameObject);
            return false;
        }

        // Try to parse the second color (html from preview renderer on TMP mesh)
        Color color2;
        if (!ColorUtility.TryParseHtmlString(_colorHTML2, out color2))
        {
            Debug.LogError("AreHtmlColorsEqual(): Invalid _colorHTML provided! (" + _colorHTML2 + ")", gameObject);
            return false;
        }

        // Return whether these 2 colors match
        return (color1 == color2);
    }

    public void SetBoxColor(Color _color) => textBoxUI.color = _color;

    /// <summary>
    /// Text "Hi&lt;color=#FF0000FF&gt;&lt;/color&gt;" plus 'x' becomes
    /// "Hi&lt;color=#FF0000FF&gt;x&lt;/color&gt;", and a following 'y' gives "...xy&lt;/color&gt;".
    /// Text not ending in "&lt;/color&gt;" simply gets the character appended.
    /// </summary>
    private void DialogueAppendChar(char _char)
    {
        // If the last character was a color, then put the char before that
        if (textMeshUI.text.GetSubstringFromEnd(8) == "</color>")
        {
            // Drops the eight characters of the closing tag before re-adding it after the new
            // character.
            textMeshUI.text = textMeshUI.text.Substring(0, (textMeshUI.text.Length - 8));
            textMeshUI.text += string.Format("{0}</color>", _char);
        }
        // Place char as normal, since the last character wasn't a color tag
        else
            textMeshUI.text += string.Format("{0}", _char);
    }

    [System.Obsolete("Holy shih just use TMP.AutoSize"), Unused]
    private void DecreaseTextSize()
    {
        if (textMeshUI.text.GetTextTagValue("size") == "")
            textMeshUI.text = textMeshUI.text.SetTextTagValue("size", "100%");

        int size = 100;
        StrOps.TryParseInt(textMeshUI.text.GetTextTagValue("size").OnlyCharacters("1234567890"), out size);
        size -= 5;

        textMeshUI.text = textMeshUI.text.SetTextTagValue("size", $"{size}%");
        textMeshUI.text = textMeshUI.text.Removed("</size>");
    }

    /// <summary>
    /// Ends a line from outside: clears the text and isSpeaking, restores input by default, and
    /// deactivates the object, which also halts any running speech and suppression coroutines.
    /// </summary>
    public void ForceClose(bool _restoreInput = true)
    {
        textMeshUI.text = ""; isSpeaking = false;
        if (_restoreInput)
            SetInputState(true);
        gameObject.SetActive(false);
    }

    public void TryForceTimeout(bool _restoreInput)
    {
        gameObject.SetActive(true);

        if (isSpeaking)
        {
            Debug.LogError("Already speaking!");
            return;
        }
    }
    #endregion // Text Utility / Editing Methods



    #region Player Input and Control
    /// <summary>
    /// Each fixed tick it re-applies SetInputState(false) until IsSpeaking is false, so input
    /// enabled elsewhere during a line is turned off again within a tick.
    /// </summary>
    public void SupressInput() => StartCoroutine(SupressInput_RT());
    private IEnumerator SupressInput_RT()
    {
        while (IsSpeaking)
        {
            SetInputState(false);
            yield return YieldOps.FixedUpdate;
        }
    }

    /// <summary>
    /// Does nothing when no NewPlayerController instance exists, so speech still plays in scenes
    /// without a player.
    /// </summary>
    private void SetInputState(bool _active)
    {
        if (NewPlayerController.Instance == null)
            return;

        if (_active)
            NewPlayerController.Instance.SetInputState_All();
        else
            NewPlayerController.Instance.SetInputState_None();
    }

    /// <summary>
    /// Without a player controller this returns false, so a line that awaits input keeps waiting
    /// until ForceClose or deactivation.
    /// </summary>
    private bool IsPlayerInputtingClick()
    {
        if (NewPlayerController.Instance == null)
            return false;

        return NewPlayerController.Instance.IsInputtingClick();
    }
    #endregion // Player Input and Control

    /// <summary>
    /// Expects a Canvas on this same GameObject; 0.05 is the default distance.
    /// </summary>
    public void SetPlaneDistance(float _planeDistance = 0.05f)
    => gameObject.GetComponent<Canvas>().planeDistance = _planeDistance;

    /// <summary>
    /// Phase and offset are seeded once with integers from 1 to 32766, since the integer
    /// Random.Range excludes its maximum; this makes them non-zero and stops reseeding.
    /// </summary>
    private void HandleTurbulence()
    {
        if (phase == Vector3.zero)
        {
            phase = new Vector3(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767));
        }

        if (offset == Vector3.zero)
        {
            offset = new Vector3(UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767), UnityEngine.Random.Range(1, 32767));
        }

        float x = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale, amplitude.x, offset.x, phase.x);
        float y = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale, amplitude.y, offset.y, phase.y);
        float z = Ops.GetNoiseWaveY(Time.timeSinceLevelLoad, scale, amplitude.z, offset.z, phase.z);

        // Every axis is shifted down by half the amplitude's length; with amplitude (2, 2, 0) that
        // is about 1.41 on each axis. anchoredPosition is a Vector2, so the z component is dropped
        // there and kept only in shakeOffset.
        Vector3 shake = new Vector3(x, y, z) - Vector3.one * amplitude.magnitude / 2;
        shakeOffset = shake;
        uiAnchor.anchoredPosition = shake;
    }

    /// <summary>
    /// Takes effect on the next fixed tick while a line is playing; the seeded phase and offset are
    /// kept.
    /// </summary>
    public void SetTurbulence(float _scale, Vector3 _amplitude)
    {
        scale = _scale;
        amplitude = _amplitude;
    }



    #region MonoBehaviour
    /// <summary>
    /// Deactivates right after registering, so the box is hidden until a speech method or Init
    /// activates it.
    /// </summary>
    void Awake()
    {
        TrySetSingleton();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The shake runs only while isSpeaking; afterwards the anchor stays at its last offset.
    /// </summary>
    private void FixedUpdate()
    {
        if (isSpeaking)
            HandleTurbulence();
    }
    #endregion // MonoBehaviour



    #region Debug
    /// <summary>
    /// The context falls back to this GameObject when none is given.
    /// </summary>
    private void Log(string _message, GameObject _context = null)
    {
        if (!debugLog)
            return;

        DebugConsole.Log(GetType(), _message, _context ?? gameObject);
    }
    /// <summary>
    /// When breakOnErrorLog is set, this pauses the editor; the hashed speech methods call
    /// Debug.Break again after it whatever these flags hold.
    /// </summary>
    private void LogError(string _message, GameObject _context = null)
    {
        if (!debugLogErrors)
            return;

        DebugConsole.LogError(GetType(), _message, _context ?? gameObject);
        if (breakOnErrorLog)
            Debug.Break();
    }
    #endregion Debug
}
