/*
 * Keeps one persistent singleton holding string key/value metadata with typed lookups, alongside
 * static flags describing the platform and developer options. Awake claims the singleton (later
 * duplicates destroy themselves), records SteamOS detection, starts a coroutine that waits for a
 * valid Steam client before querying Steam Deck state, and reads the dev-console launch argument.
 * Because Flags is static, the StartFirstTime check lets only the first Start load the saved
 * window mode. BuildVersion honours the console override only when the dev console is on, and
 * GameConfigUtils handles window mode and display selection through PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using Steamworks;
using UnityEngine;
using UnityEngine.Localization.Settings;
using XtraOps;
using static XtraOps.StrOps;

public class GameConfig : MonoBehaviour, IForceInitialize
{
    #region Singleton
    /// <summary>
    /// Null until some instance runs TrySetSingleton from Awake or Init; static helpers such as
    /// GetInt dereference it directly.
    /// </summary>
    public static GameConfig Instance;
    #endregion

    #region IForceInitialize
    [SerializeField, Header("IForceInitialize")]
    private bool forceInitialize = true;
    bool IForceInitialize.ForceInitialize => forceInitialize;

    bool IForceInitialize.Initialized { get; set; }
    void IForceInitialize.Init()
    {
        // Both Init and Awake call this; the Instance == this check turns the second call into a
        // no-op instead of destroying the owner.
        TrySetSingleton();
    }
    #endregion

    [Tooltip("Just additional random values.")]
    [SerializeField]
    private UDictionary<string, string> metaData = new UDictionary<string, string>();

    public void TrySetSingleton()
    {
        if (Instance == this)
            return;

        if (Instance == null)
        {
            Instance = this;
            // Kept across scene loads, so a copy that arrives with a reloaded scene takes the else
            // branch and destroys its whole GameObject.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Requires Instance to be set; a missing or unparsable key returns the caller's default after
    /// the helper logs the failure.
    /// </summary>
    public static int GetInt(string _name, int _defaultValue)
    {
        if (!Instance.TryGetMetaData_Int(_name, out int _intValue))
        {
            return _defaultValue;
        }

        return _intValue;
    }

    /// <summary>
    /// A missing key returns false with _result set to an empty string; a present key returns its
    /// stored text unchanged.
    /// </summary>
    public bool TryGetMetaData(string _key, out string _result)
    {
        _result = string.Empty;
        if (!metaData.ContainsKey(_key))
        {
            LogError("TryGetMetaData(" + _key + "): Not Found!", gameObject);
            
            return false;
        }

        _result = metaData[_key];
        return true;
    }

    public bool TryGetMetaData_Int(string _key, out int _result)
    {
        // Each typed getter fetches the raw string and then parses it; either failure logs an
        // error and returns false, leaving -1 (or Vector3.zero below) in the out value.
        _result = -1;

        if (!TryGetMetaData(_key, out string _resultStr))
        {
            Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
            return false;
        }

        if (!StrOps.TryParseInt(_resultStr, ref _result))
        {
            Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{_resultStr}\"", gameObject);
            return false;
        }

        return true;
    }
    public bool TryGetMetaData_Float(string _key, out float _result)
    {
        _result = -1;

        if (!TryGetMetaData(_key, out string _resultStr))
        {
            Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
            return false;
        }

        if (!StrOps.TryParseFloat(_resultStr, ref _result))
        {
            Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{_resultStr}\"", gameObject);
            return false;
        }

        return true;
    }
    public bool TryGetMetaData_Vector3(string _key, out Vector3 _result)
    {
        _result = Vector3.zero;

        if (!TryGetMetaData(_key, out string _resultStr))
        {
            Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
            return false;
        }

        if (!XtraOps.OpsVector3.TryParseVector3(_resultStr, ref _result, false))
        {
            Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{_resultStr}\"", gameObject);
            return false;
        }

        return true;
    }

    public void SetMetaData(string _key, string _value)
    {
        // Adds the key or replaces its existing value, then calls RebuildCache_EDITOR on every
        // write.
        metaData[_key] = _value;
        metaData.RebuildCache_EDITOR();
    }

    [Header("DEBUG OPTIONS:")]

    [SerializeField]
    private bool debugLog = true;

    private void Log(string _message, GameObject _context = null)
    {
    }
    private void LogError(string _message, GameObject _context = null)
    {
    }
    /// <summary>
    /// Static bit set shared by every instance and by the static helpers; flags are set here as
    /// detection runs, and only the Steam Deck flag is ever cleared.
    /// </summary>
    public static GameConfigFlags Flags = GameConfigFlags.None;

    public static string BuildVersion
    {
        get
        {
            // The override is ignored while the dev console is off, so release builds report
            // Application.version, or an empty string if that is null.
            if (IsDevConsoleEnabled())
            {
                if (!string.IsNullOrEmpty(buildVersionOverride))
                {
                    return buildVersionOverride;
                }
            }

            return Application.version ?? "";
        }
    }

    #region Commands
    private static string buildVersionOverride = string.Empty;

    /// <summary>
    /// Temporarily? change the version of the game for testing.
    /// </summary>
    [Command("gameversion", "Override game version for testing.")]
    public static void ProcCmd_GameVersion()
    {
        string alias = "gameversion";

        string CommandInfo()
        {
            string _curTempBuildVersion = GameConfig.BuildVersion ?? "";
            string _curMainBuildVersion = Application.version ?? "";
            CommandManager.TryGetCommandDesc(alias, out string _desc);
            string _result;
            _result = Clrd(Qt(alias), "#FF5A5A") + " = " + Clrd(Qt(_curTempBuildVersion), "#FF5A5A") + " ( def. " + Clrd(Qt(_curMainBuildVersion), "#FF5A5A") + " )" + "\n";
            _result += " - " + _desc + "\n";
            _result += " - " + $"Usage: <color=#FFFFFF>{alias} <int:chars></color>" + "\n";
            return _result;
        }

        // With no argument the command prints the effective version, the default and usage;
        // "gameversion 1.2.3-test" stores the override, which BuildVersion returns only while the
        // dev console is enabled.
        if (!CommandManager.TryParseNextArg_String(out string _arg))
        {
            DebugConsole.Log(CommandInfo());
            return;
        }

        buildVersionOverride = _arg;

        DebugConsole.Log(QtClrd(alias, "#FF5A5A") + $" set to: " + QtClrd(buildVersionOverride, "#FF5A5A") + "\n");
    }
    #endregion

    #region Window Mode Settings

    public static void SetWindowMode(int _windowMode)
    {
        // These three wrappers forward to GameConfigUtils; here SetWindowMode uses its default, so
        // the new mode is also saved.
        GameConfigUtils.SetWindowMode(_windowMode);
    }

    public static void SaveWindowModePref()
    {
        GameConfigUtils.SaveWindowModePref();
    }

    public static void LoadWindowModePref()
    {
        GameConfigUtils.LoadWindowModePref();
    }

    #endregion

    #region SteamOS
    public static bool IsRunningOnSteamOS()
    {
        // Any one of three tests marks SteamOS: the OS string contains "SteamOS", a Linux OS
        // string contains "Steam", or the graphics device ID, vendor, vendor ID and processor
        // string all match fixed values.
        bool _opFamilyLinux = SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux;
        bool _system_OsHasSteamOS = SystemInfo.operatingSystem.Contains("SteamOS");
        bool _system_OsHasSteam = SystemInfo.operatingSystem.Contains("Steam") && _opFamilyLinux;
        bool _system_IsSteamDeck = SystemInfo.graphicsDeviceID == 0x163F && SystemInfo.graphicsDeviceVendor == "AMD" && SystemInfo.graphicsDeviceVendorID == 0x1002 && SystemInfo.processorType == "AMD Custom APU 0405";

        if (_system_OsHasSteamOS || _system_OsHasSteam || _system_IsSteamDeck)
        {
            // The flag is set as a side effect, so any caller records it; a false result never
            // clears a flag set earlier.
            EnumOps.SetFlag(ref Flags, GameConfigFlags.IsUsingSteamOS);
            return true;
        }
        return false;
    }
    #endregion

    #region SteamDeck
    /// <summary>
    /// Check if we're actively running on a Steam Deck
    /// </summary>
    public static bool IsRunningOnSteamDeck
    {
        get
        {
            // Every read refreshes the flag from Steam, setting or clearing it, so the value
            // depends on the Steam client being valid; InitSteamworks waits for that first.
            EnumOps.SetFlagState(ref Flags, GameConfigFlags.IsRunningOnSteamDeck, SteamUtils.IsRunningOnSteamDeck);
            return EnumOps.IsFlagSet(Flags, GameConfigFlags.IsRunningOnSteamDeck);
        }
    }

    IEnumerator InitSteamworks()
    {
        // Polls every frame; if the client never becomes valid the coroutine keeps waiting until
        // the object is destroyed.
        yield return new WaitUntil(() => { return SteamClient.IsValid; });

        // Read only for its side effect of recording the Steam Deck flag.
        bool _localVar = IsRunningOnSteamDeck;
    }
    #endregion

    #region Developer Options

    public static bool IsDevConsoleEnabled()
    {
        // Once the flag is set, it is never cleared and the launch argument is not read again.
        if (!EnumOps.IsFlagSet(Flags, GameConfigFlags.DevConsole))
        {
            if (!WasDevConsoleArgChecked)
            {
                if (XtraOps.Ops.TryGetLaunchArg("-devconsole", out string _result))
                {
                    if (_result == "1")
                    {
                        EnumOps.SetFlag(ref Flags, GameConfigFlags.DevConsole);
                    }

                    // Marked checked only when the argument is present, so "-devconsole 0" stops
                    // further checks while a missing argument is looked up again on every call.
                    WasDevConsoleArgChecked = true;
                }
            }
        }

        return EnumOps.IsFlagSet(Flags, GameConfigFlags.DevConsole);
    }
    private static bool WasDevConsoleArgChecked = false;

    #endregion

    #region Unity Functions

    void Awake()
    {
        TrySetSingleton();

        if (IsRunningOnSteamOS())
        {
            EnumOps.SetFlag(ref Flags, GameConfigFlags.IsUsingSteamOS);
        }

        StartCoroutine(InitSteamworks());
        // Called for its side effect, so the launch argument is read at startup before
        // BuildVersion or commands query it.
        IsDevConsoleEnabled();
    }

    void Start()
    {
        // The flag is static, so only the first Start in the session applies the saved window
        // mode.
        if (!EnumOps.IsFlagSet(Flags, GameConfigFlags.StartFirstTime))
        {
            LoadWindowModePref();
        }

        EnumOps.SetFlag(ref Flags, GameConfigFlags.StartFirstTime);
    }
    #endregion
}

public static partial class GameConfigUtils
{
    [Command("GameConfigUtils", "CMD_HEADER")]
    static void CmdHeader() { }

    public static void SetWindowMode(int _windowMode, bool _saveActiveDisplay = true)
    {
        // The int is cast straight to FullScreenMode; any non-windowed mode uses the main
        // display's native resolution.
        Screen.fullScreenMode = (FullScreenMode)_windowMode;

        if (_windowMode != (int)FullScreenMode.Windowed)
        {
            Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, true);
        }
        else
        {
            Display _curDisplay = Display.displays[GetActiveDisplayIndex()];

            // Windowed size is two thirds of the active display: 1920x1080 becomes 1280x720 after
            // truncation.
            float _newWidth = _curDisplay.systemWidth * 0.6666667f;
            float _newHeight = _curDisplay.systemHeight * 0.6666667f;

            Screen.SetResolution((int)_newWidth, (int)_newHeight, false);
        }

        // LoadWindowModePref passes false, so applying a loaded mode does not immediately write it
        // back.
        if (_saveActiveDisplay)
        {
            SaveWindowModePref();
        }
    }

    public static void SaveWindowModePref()
    {
        PlayerPrefs.SetInt("Screen.fullScreenMode", (int)Screen.fullScreenMode);
        PlayerPrefs.SetInt("UnitySelectMonitor", GetActiveDisplayIndex());
    }

    public static void LoadWindowModePref()
    {
        // Defaults to FullScreenWindow when nothing is saved and clamps the stored value to 0..4
        // before applying it.
        SetWindowMode(Mathf.Clamp(PlayerPrefs.GetInt("Screen.fullScreenMode", (int)FullScreenMode.FullScreenWindow), (int)FullScreenMode.ExclusiveFullScreen, 4), false);
    }

    public static void SwitchDisplay()
    {
        int _activeDisplayIndex = GetActiveDisplayIndex();
        _activeDisplayIndex++;

        // Cycles through displays, wrapping after the last: with two displays, index 1 moves to 0.
        if (_activeDisplayIndex > (Display.displays.Length - 1))
        {
            _activeDisplayIndex = 0;
        }

        Display.displays[_activeDisplayIndex].Activate();
        Camera.main.targetDisplay = _activeDisplayIndex;
    }

    public static int GetActiveDisplayIndex()
    {
        Camera _mainCamera = Camera.main;
        // Prefers the main camera's target display when it is a valid index, then the first active
        // display, and falls back to 0.
        if (_mainCamera != null && _mainCamera.targetDisplay >= 0 && _mainCamera.targetDisplay < Display.displays.Length)
        {
            return _mainCamera.targetDisplay;
        }

        for (int i = 0; i < Display.displays.Length; i++)
        {
            if (Display.displays[i].active)
            {
                return i;
            }
        }
        return 0;
    }
}
