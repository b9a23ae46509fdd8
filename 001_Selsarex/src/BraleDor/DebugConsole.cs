using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Diagnostics;
using System.Threading;

#if UNITY_EDITOR
using UnityEditor;
#endif
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;

using TMPro;
using MyBox;
using XtraOps;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;
using LocalizationManagerRuntime;
using VinspectorAttribute  = VInspector.ShowInInspectorAttribute;
using Debug = UnityEngine.Debug;

namespace BraleDor
{
[Outdated("SYNCED!")]
public class DebugConsole : MonoBehaviour, IForceInitialize
{
    #region Instance
    //--------------------------------------------------------------------------------------------------
    // Instance

    public static DebugConsole Instance { get; private set; }
    private void TrySetSingleton()
    {
        if (Instance == this)
            return;

        if (Instance == null)
        {
            Instance = this;
            CTOD     = this.GetCancellationTokenOnDestroy();
        }
        else
        {
            try  { Destroy(gameObject); }
            catch (Exception _ex) { Debug.LogException(_ex); }
        }
    }

    public static CancellationToken CTOD { get; private set; }
    //--------------------------------------------------------------------------------------------------
    #endregion // Instance


    #region Static Log
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    static StringBuilder s_DebugLog_sb = null;

    public static void ClearLog() => s_DebugLog_sb.Clear();

    public static bool IsOpen => Instance != null && Instance.gameObject.activeInHierarchy;

    private static HashSet<string> s_ignoredTypes = new HashSet<string>();
    public static HashSet<string> IgnoredTypes
    {
        get => s_ignoredTypes;
        set => s_ignoredTypes = value;
    }

    static int lastLogLength = 0;
    public static void Log(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false, bool showStackTrace = true)
    {
        try
        {
            if (!Application.isPlaying)
            {
                DebugOps.SlicedLog(_log, _context);
                return;
            }

            if (!GameConfig.IsDevConsoleEnabled()) { if (logInBuild) Debug.LogFormat(LogType.Log, showStackTrace ? LogOption.None : LogOption.NoStacktrace, _context, "{0}", _log); return; }

            FoldedLog(_log, _context, _updateUI, _openLogWindow, _unityLog);
        }
        catch (Exception _ex) { Debug.LogError($"{_ex}"); }
    }

    public static void Log(Type _type, string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        var typeStr     = _type.ToString();
        var ignoreTypes = s_ignoredTypes.Contains(typeStr);
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled() && ignoreTypes)
            return;

        Log($"[{_type.Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog, logInBuild);
    }

    public static void Log<T>(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled())
        {
            var typeStr     = typeof(T).ToString();
            var ignoreTypes = s_ignoredTypes.Contains(typeStr);
            if (ignoreTypes) return;

        }

        Log($"[{typeof(T).Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog, logInBuild);
    }

    public static void Log(UnityEngine.Object _context, string _log) => Log(_context.GetType(), _log, (_context as Component)?.gameObject ?? _context as GameObject);

    [Callback]
    public static void Log(string _log)
    {
        Log(_log, null, true, false);
    }
    //----------------------------------------------------------------------------------------------------------------------------------------------------

    public static void LogWarning(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        if (!Application.isPlaying)
        {
            DebugOps.Warning(_log, _context);
            return;
        }

        if (_unityLog || _context != null)
            DebugOps.Warning(_log, _context);

        if (GameConfig.IsDevConsoleEnabled())
            Log(_log.Clrd(Color.yellow), null, _updateUI, _openLogWindow, false);
    }

    public static void LogWarning(Type _type, string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        var typeStr     = _type.ToString();
        var ignoreTypes = s_ignoredTypes.Contains(typeStr);
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled() && ignoreTypes)
            return;

        LogWarning($"[{_type.Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog);
    }

    public static void LogWarning<T>(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled())
        {
            var typeStr     = typeof(T).ToString();
            var ignoreTypes = s_ignoredTypes.Contains(typeStr);
            if (ignoreTypes) return;

        }

        LogWarning($"[{typeof(T).Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog || logInBuild);
    }

    public static void LogWarning(UnityEngine.Object _context, string _log) => LogWarning(_context.GetType(), _log, (_context as Component)?.gameObject ?? _context as GameObject);
    //----------------------------------------------------------------------------------------------------------------------------------------------------

    public static void LogError(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false, bool showStackTrace = true)
    {
        if (!Application.isPlaying)
        {
            DebugOps.LogError(_log, _context);
            return;
        }

        if (!showStackTrace)
            Debug.LogFormat(LogType.Error, LogOption.NoStacktrace, _context, "{0}", StrOps.ColorizeLines(_log, Color.red));
        else if (_unityLog || _context != null || logInBuild)
            DebugOps.LogError(_log, _context);

        if (GameConfig.IsDevConsoleEnabled())
            Log(_log.Clrd(Color.red), null, _updateUI, _openLogWindow, false);
    }

    public static void LogError(Type _type, string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        var typeStr     = _type.ToString();
        var ignoreTypes = s_ignoredTypes.Contains(typeStr);
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled() && ignoreTypes) 
            return;

        LogError($"[{_type.Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog, logInBuild);
    }

    public static void LogError<T>(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled())
        {
            var typeStr     = typeof(T).ToString();
            var ignoreTypes = s_ignoredTypes.Contains(typeStr);
            if (ignoreTypes) return;

        }

        LogError($"[{typeof(T).Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog, logInBuild);
    }
    //----------------------------------------------------------------------------------------------------------------------------------------------------

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")] public static void Snitch(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        if (!Application.isPlaying) return;

        if (GameConfig.IsDevConsoleEnabled())
            Log(_log.Clrd(Color.magenta), null, _updateUI, _openLogWindow, false);
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")] public static void Snitch(Type _type, string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")] public static void Snitch<T>(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled())
        {
            var typeStr     = typeof(T).ToString();
            var ignoreTypes = s_ignoredTypes.Contains(typeStr);
            if (ignoreTypes) return;
        }
    }
    //----------------------------------------------------------------------------------------------------------------------------------------------------

    public static void Yippee(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        if (!Application.isPlaying)
        {
            DebugOps.Yippee(_log, _context);
            return;
        }

        if (_unityLog || _context != null || logInBuild)
            DebugOps.Yippee(_log, _context);

        if (GameConfig.IsDevConsoleEnabled())
            Log(_log.Clrd(Color.green), null, _updateUI, _openLogWindow, false);
    }

    public static void Yippee(Type _type, string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        var typeStr     = _type.ToString();
        var ignoreTypes = s_ignoredTypes.Contains(typeStr);
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled() && ignoreTypes)
            return;

        Yippee($"[{_type.Colored()}] {_log.Clrd(Color.green)}", _context, _updateUI, _openLogWindow, _unityLog);
    }

    public static void Yippee<T>(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true, bool logInBuild = false)
    {
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled())
        {
            var typeStr     = typeof(T).ToString();
            var ignoreTypes = s_ignoredTypes.Contains(typeStr);
            if (ignoreTypes) return;
        }

        Yippee($"[{typeof(T).Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog, logInBuild);
    }

    public static void Yippee(UnityEngine.Object _context, string _log) => Yippee(_context.GetType(), _log, (_context as Component)?.gameObject ?? _context as GameObject);
    //----------------------------------------------------------------------------------------------------------------------------------------------------


    public static void Rewrite(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        if (!Application.isPlaying)
        {
            DebugOps.SlicedLog(_log, _context);
            return;
        }

        if (!GameConfig.IsDevConsoleEnabled()) return;


        s_DebugLog_sb ??= new StringBuilder();


        StrOps.SafeRemove(s_DebugLog_sb, s_DebugLog_sb.Length - lastLogLength);


        s_DebugLog_sb.AppendLine(_log);
        lastLogLength = _log.Length + Environment.NewLine.Length;


        if (_unityLog || _context != null)
            DebugOps.SlicedLog(_log, _context);

        if (Instance != null)
        {
            if (_updateUI)
                Instance.RenderLogToTextGUI();

            if (_openLogWindow)
                Instance.DebugConsoleLogUI.gameObject.SetActive(true);
        }
    }

    static string prevFoldedLog = string.Empty;
    static int prevFoldedLogCount = 0;
    static bool wasLastLogFoldable = false;

    public static void FoldedLog(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        //----------------------------------------------------------------------------------------------------------------------------------------------------
        void WriteFoldedLog(string _prefix, string __log, GameObject __context, bool __updateUI, bool __openLogWindow, bool __unityLog)
        {
            var rgx_log = $"{_prefix}{__log}";

            s_DebugLog_sb ??= new StringBuilder();

            StrOps.SafeRemove(s_DebugLog_sb, s_DebugLog_sb.Length - lastLogLength);

            s_DebugLog_sb.AppendLine(rgx_log);
            lastLogLength = rgx_log.Length;
            lastLogLength += Environment.NewLine.Length;


            if (__unityLog || __context != null)
                DebugOps.SlicedLog(__log, __context);

            if (Instance != null)
            {
                if (__updateUI)
                    Instance.RenderLogToTextGUI();

                if (__openLogWindow)
                    Instance.DebugConsoleLogUI.gameObject.SetActive(true);
            }

        }
        //----------------------------------------------------------------------------------------------------------------------------------------------------

        if (!Application.isPlaying)
        {
            DebugOps.SlicedLog(_log, _context);
            return;
        }

        if (!GameConfig.IsDevConsoleEnabled()) return;

        //----------------------------------------------------------------------------------------------------------------------------------------------------
        if (Instance == null)
        {
            DebugOps.SlicedLog(_log, _context);
            return;
        }

        if (_log == prevFoldedLog)
        {
            prevFoldedLogCount++;
            WriteFoldedLog($"[{prevFoldedLogCount.Colored()}] ", _log, null, true, false, true);
        }
        else
        {
            lastLogLength = 0;
            WriteFoldedLog(string.Empty, _log, _context, _updateUI, _openLogWindow, _unityLog);
            
            prevFoldedLog = _log;
            prevFoldedLogCount = 1;
        }

        wasLastLogFoldable = true;
    }

    public static void FoldedLog(Type _type, string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        var typeStr     = _type.ToString();
        var ignoreTypes = s_ignoredTypes.Contains(typeStr);
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled() && ignoreTypes)
        {
            return;
        }

        FoldedLog($"[{_type.Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog);
    }

    public static void FoldedLog<T>(string _log, GameObject _context = null, bool _updateUI = true, bool _openLogWindow = false, bool _unityLog = true)
    {
        if (Application.isPlaying && GameConfig.IsDevConsoleEnabled())
        {
            var typeStr     = typeof(T).ToString();
            var ignoreTypes = s_ignoredTypes.Contains(typeStr);
            if (ignoreTypes) return;
        }
        
        FoldedLog($"[{typeof(T).Colored()}] {_log}", _context, _updateUI, _openLogWindow, _unityLog);
    }
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    #endregion // Static Log


    #region Dev Console
    //--------------------------------------------------------------------------------------------------
    // Dev Console

    [SerializeField][Header(nameof(IForceInitialize))] bool forceInitialize = true;
    bool IForceInitialize.ForceInitialize   => forceInitialize;
    bool IForceInitialize.Initialized { get; set; }
    public void Init()
    {
        TrySetSingleton();
        if (Instance != this || !GameConfig.IsDevConsoleEnabled()) return;
        UniTaskUpdate_Start();
    }

    [VinspectorAttribute]
    [SerializeField] static bool dc_supressLogs = false;
    [VinspectorAttribute]
    [SerializeField] static bool dc_logGamepadButtons = false;

    public static bool DC_supressLogs
    {
        get => dc_supressLogs;
        set => dc_supressLogs = value;
    }
    public static bool DC_logGamepadButtons
    {
        get => dc_logGamepadButtons;
        set => dc_logGamepadButtons = value;
    }

    static HashSet<InputControl> pressedButtonsSet = new HashSet<InputControl>();
    public static void Input_LogGamepadButtons()
    {
        if (!dc_logGamepadButtons) return;
        if (Gamepad.current == null) return;
        if (!Gamepad.current.wasUpdatedThisFrame) return;

        for (var i = 0; i < Gamepad.current.allControls.Count; ++i)
        {
            var control = Gamepad.current.allControls[i];

            if (control.IsPressed())
            {
                if (!pressedButtonsSet.Contains(control))
                {
                    Log($"<color=#00FF00>Pressed</color>: <color=#b8d7a2>{control.path}</color>");
                    pressedButtonsSet.Add(control);
                }
            }
            else if (pressedButtonsSet.Contains(control) && !control.IsPressed())
            {
                Log($"<color=#ff5a5a>Unpressed</color>: <color=#b8d7a2>{control.path}</color>");
                pressedButtonsSet.Remove(control);
            }
        }
    }

    internal static string GetControlValueString(InputControl _ctrl) => _ctrl == null ? "NO ACTIVE CONTROL" : _ctrl.ReadValueAsObject()?.ToString();
    //--------------------------------------------------------------------------------------------------
    #endregion // Dev Console


    #region Parameters
    //--------------------------------------------------------------------------------------------------
    // Parameters

    [Serializable]
    public class LogInputActionsCFG
    {
        public bool dc_logInputActions              = false;
        public InputActionAsset inputActionsAsset   = null;

        public (DateTime, int) RateLimit            = (new DateTime(), 4);
        public float floatThreshold                 = 0.1f;
        public HashSet<string> IgnoreActionNames    = new HashSet<string>();
        public void Clear()
        {
            this.dc_logInputActions        = false;
            this.RateLimit                 = (new DateTime(), 4);
            this.floatThreshold            = 0.1f;
            this.IgnoreActionNames.Clear();
        }
    }

    [SerializeField] UDictionary<Key, string> keybinds = new UDictionary<Key, string>();

    [SerializeField][OverrideLabel("Log Input Actions CFG")] LogInputActionsCFG liaCFG = new LogInputActionsCFG();
    Dictionary<string, string> inputActionsPrevValues = new Dictionary<string, string>();

    [SerializeField] int maxRenderTextLength = 65525;
    [SerializeField] int maxLineLimit        = 256;
    [SerializeField] int drawRateHz          = 8;
    [ReadOnly]
    [SerializeField] DateTime timeLastdrawn  = DateTime.MinValue;

    [SerializeField] float pgAmount = 0.01f;

    [SerializeField] static string[] inputHistory = new string[0];
    [SerializeField] static int inputHistoryIndex = 0;
    string[] AutoCompletePredictions = new string[0];
    //--------------------------------------------------------------------------------------------------
    #endregion // Parameters

    #region General
    //--------------------------------------------------------------------------------------------------
    // General

    public Canvas DebugConsoleLogUI => debugConsoleLogUI;
    public DebugCommandEvent[] DebugCommandEvents => debugCommandEvents;

    [SerializeField] Canvas debugConsoleLogUI;
    [SerializeField] TMP_InputField tmp_InputField;
    [SerializeField] TMP_InputField tmp_LogTextGUI;
    [SerializeField] DebugCommandEvent[] debugCommandEvents;

    public static void InputHistory_Add(string _input)
    {
        if (_input == string.Empty) return;
        if (inputHistory.Contains(_input))
            inputHistory.MoveElementToIndex(_input, inputHistory.Length - 1);
        else
            inputHistory = inputHistory.Append(_input).ToArray();
    }
    //--------------------------------------------------------------------------------------------------
    #endregion // General

    #region Input
    //--------------------------------------------------------------------------------------------------
    // Input

    public UDictionary<Key, string> Keybinds => keybinds;

    public bool DC_logInputActions
    {
        get => liaCFG.dc_logInputActions;
        set => liaCFG.dc_logInputActions = value;
    }

    public LogInputActionsCFG LiaCfg => liaCFG;
    void Input_LogInputActions()
    {
        if (!liaCFG.dc_logInputActions) return;
        if (liaCFG.inputActionsAsset == null)
        {
            LogError($"[ERROR] DebugConsole.inputActionsAsset is unassigned!", gameObject);
            liaCFG.dc_logInputActions = false;
            return;
        }

        if (DateTime.Now < liaCFG.RateLimit.Item1.AddMilliseconds(1000 / liaCFG.RateLimit.Item2)) return;
        liaCFG.RateLimit.Item1 = DateTime.Now;

        var outputStr = Input_LogDeltaInputActions(liaCFG.inputActionsAsset);
        if (outputStr.Length > 1) Log(outputStr);
    }

    [UnusedAttribute, ExpensiveAttribute]
    static string Input_LogInputActions_Static(InputActionAsset _inputActionAsset)
    {
        var sb = new StringBuilder();
        foreach (var action in _inputActionAsset)
        {
            var ctrl = action.activeControl;
            var strm = ctrl == null ? "NO ACTIVE CONTROL" : $"{ctrl.ReadValueAsObject()}";
            sb.Append($"{action.actionMap.name}/{action.name}: {strm}\n");
        }
        return sb.ToString();
    }

    public void InputActionsPrevValues_Clear() => inputActionsPrevValues.Clear();
    [ExpensiveAttribute]
    string Input_LogDeltaInputActions(InputActionAsset _inputActionAsset)
    {
        var sb = new StringBuilder();
        foreach (var action in _inputActionAsset)
        {
            var ctrl = action.activeControl;
            if (ctrl == null) continue;
            if (liaCFG.IgnoreActionNames.Contains(action.name)) continue;

            var strm       = $"{action.actionMap.name}/{action.name}";
            var strm_value = default(string);

            if (ctrl.ReadValueAsObject() is float _value)
            {
                if (liaCFG.floatThreshold == 0f || 0f < _value && _value < liaCFG.floatThreshold) continue;
                strm_value = $"{_value}";
            }
            else
                strm_value = $"{ctrl.ReadValueAsObject()}";

            if (!inputActionsPrevValues.TryGetValue(strm, out var prevValue) || strm_value != prevValue)
            {
                inputActionsPrevValues[strm] = strm_value;
                sb.Append($"{strm}: {strm_value.Clrd(ColorOps.Numeric)}\n");
                sb.Append($"    *{ctrl.path.Qt().Clrd("#FF5A5A")}\n");
            }
        }
        return sb.ToString();
    }

    //--------------------------------------------------------------------------------------------------

    #region Events
    [SerializeField] UnityEvent<string> InputOut_UnityEvent;

    public void InputOut_Invoke(string _message)
    {
        InputOut_UnityEvent?.Invoke(_message);
    }
    #endregion // Events

    #endregion // Input
    #region TMP
    //--------------------------------------------------------------------------------------------------
    // TMP

    [UnityEventCallback]
    public static void tmpInputField_OnEndEdit(TMP_InputField _tmpInputField)
    {
        if (!Keyboard.current.enterKey.isPressed)
            return;

        var input             = _tmpInputField.text;
        _tmpInputField.text   = string.Empty;
        var cleanInput        = input.Replace("\r", "").Replace("\n", "");

        ProcessCommandInput(cleanInput);
        
        // UI
        Instance?.ResetScrollView();
    }
    //--------------------------------------------------------------------------------------------------
    #endregion // TMP

    #region Commands
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    // Commands

    // => Process input into commands -> process registered command handle
    public static void ProcessCommandInput(string _commandInput)
    {
        if (!GameConfig.IsDevConsoleEnabled()) return;


        Log($"<color=#FFFFFF>> {_commandInput}</color>");

        // Process Command Events
        Instance.ProcessCommandEvents(CommandManager.ParseArgs(_commandInput.ToLower()));

        // Handle Internal Commands
        CommandManager.ProcessCommand(_commandInput);

        // Handle External Commands
        var args = CommandManager.ParseArgs(_commandInput);
        if (args.Length > 0 && !CommandManager.Commands.ContainsKey(args[0]))
            Instance?.InputOut_Invoke(_commandInput);


        InputHistory_Add(_commandInput);
        Instance.InputField_SetFocus();
    }
    
    public void ProcessCommandEvents(string[] _args)
    {
        if (_args.Length < 1) return;

        foreach (var commandEvent in DebugCommandEvents)
        {
            var isMatch = _args[0] == commandEvent.Command.ToLower();
            if (!isMatch) continue;
            
            try
            {
                commandEvent.UnityEvent?.Invoke();
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError($"{_ex}");
            }

            break;
        }

        // => Shabby but works
        _args = _args.RemoveElementAtIndex(0);
        if (_args.Length > 0)
            ProcessCommandEvents(_args);
    }
    
    
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    #endregion // Commands

    #region Render
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    // RENDER

    [Unused] public void RenderLogToTextGUI_()
    {
        if (!tmp_LogTextGUI.gameObject.activeInHierarchy) return;


        var nonRichTextStr      = s_DebugLog_sb.ToString().StripRichTextTags();
        var rgx_nonRichTextLen  = s_DebugLog_sb.Length - nonRichTextStr.Length;
        var visCharsCnt         = 0;
        var start               = rgx_nonRichTextLen;
        for (int i = 0; i < nonRichTextStr.Length; i++)
        {
            start++;
            if (visCharsCnt >= maxRenderTextLength) break;
            else if (!IsVisibleChar(nonRichTextStr[i]))
                visCharsCnt++;
        }

        var croppedText                     = s_DebugLog_sb.GetSubstringFromEnd(start);
        tmp_LogTextGUI.text                 = croppedText;
        tmp_LogTextGUI.textComponent.enableWordWrapping = true;
        //----------------------------------------------------------------------------------------------------
        FitScrollViewContent();
    }

    public static bool IsVisibleChar(char _ch)
    {
        if (_ch == ' ' ||
            _ch == '\n' ||
            _ch == '\r' ||
            _ch == '\t')
            return false;

        return true;
    }

    // RENDER
    [ReadOnly]
    [SerializeField] bool drawRequested = false;
    public void RenderLogToTextGUI() => drawRequested = true;
    public void RenderLogToTextGUI_TryUpdate()
    {
        if (!drawRequested) return;
        if ((DateTime.Now - timeLastdrawn).TotalMilliseconds < (1000f / drawRateHz)) return;
        if (this.HasSelection(tmp_LogTextGUI)) return;

        RenderLogToTextGUI_Draw();
        timeLastdrawn = DateTime.Now;
        drawRequested = false;
    }
    public void RenderLogToTextGUI_Draw()
    {
        if (!tmp_LogTextGUI.gameObject.activeInHierarchy) return;

        int start = s_DebugLog_sb.IndexOfCharInstance('\n', maxLineLimit, s_DebugLog_sb.Length - 1, -s_DebugLog_sb.Length);
        var croppedText = s_DebugLog_sb.SafeSubstring(start);

        tmp_LogTextGUI.text = croppedText;
        tmp_LogTextGUI.textComponent.enableWordWrapping = true;

        //----------------------------------------------------------------------------------------------------
        FitScrollViewContent();
    }

    bool HasSelection(TMP_InputField input) =>
        input.selectionStringAnchorPosition != input.selectionStringFocusPosition;

    void FitScrollViewContent()
    {
        // Get the TMP_Text component of the content
        var tmpText = Instance.tmp_LogTextGUI.textComponent;

        // Calculate the preferred size of the text
        tmpText.ForceMeshUpdate();

        // Get the Rect Transform of the content
        var uiRectTransform = Instance.UiScrollRect.content;

        var contentHeight = tmpText.textBounds.size.y;
        contentHeight += (tmpText.fontSize + tmpText.lineSpacing) * 3f;
 
        var sizeDelta = uiRectTransform.sizeDelta;
        sizeDelta.y = contentHeight;
        uiRectTransform.sizeDelta = sizeDelta;
    }

    public static void ToggleConsoleUI()
    {
        var canvas = Instance.DebugConsoleLogUI;
        canvas.gameObject.SetActive(!canvas.gameObject.activeInHierarchy);
        Instance.RenderLogToTextGUI();

        canvas.gameObject.TryFindObjectByNameRecursive("(TMP) Debug Console Log Text", out var tmpTextGameObject);
        tmpTextGameObject.GetComponentInChildren<TextMeshProUGUI>().enableWordWrapping = true;

        Instance.InputField_SetFocus();

        if (canvas.gameObject.activeInHierarchy)
        {
            Instance.ListenForInputLoop_Start();
            Instance.OnConsoleOpen?.Invoke();
            Instance.tmp_LogTextGUI.ReleaseSelection();
            Instance.tmp_LogTextGUI.selectionStringAnchorPosition = 0;
            Instance.tmp_LogTextGUI.selectionStringFocusPosition  = 0;
        }
        else Instance.OnConsoleClose?.Invoke();
    }
    
    public static bool IsActive
    {
        get
        {
            if (Instance == null) return false;
            return Instance.DebugConsoleLogUI.gameObject.activeInHierarchy;
        }
    }

    public UnityEvent OnConsoleOpen;
    public UnityEvent OnConsoleClose;
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    #endregion // Render

    #region Input Field
    //--------------------------------------------------------------------------------------------------
    // Input Field

    public void InputField_SetFocus()
    {
        var es = EventSystem.current;
        es.SetSelectedGameObject(tmp_InputField.gameObject);
        tmp_InputField.ActivateInputField();
    }

    public void EventSystem_ConstrainFocus()
    {
        if (EventSystem.current == null) return;
        var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        if (currentSelectedGameObject == tmp_InputField.gameObject)  return;
        if (currentSelectedGameObject == tmp_LogTextGUI.gameObject)  return;

        var es = EventSystem.current;
        es.SetSelectedGameObject(debugConsoleLogUI.gameObject);
    }

    [SerializeField] ScrollRect uiScrollRect;
    ScrollRect UiScrollRect
    {
        get
        {
            if (uiScrollRect == null)
                gameObject.TryGetComponentInChildren(ref uiScrollRect);

            return uiScrollRect;
        }
    }



    void ResetScrollView()
    {
        var scrollRectIsNull = uiScrollRect == null;
        if (scrollRectIsNull)
        {
            var getComponentOutput = gameObject.TryGetComponentInChildren(ref uiScrollRect);
            if (!getComponentOutput) return;
        }

        uiScrollRect.verticalScrollbar.value = 0f;
    }
    //--------------------------------------------------------------------------------------------------
    #endregion // Input Field

    #region Input Loop
    //--------------------------------------------------------------------------------------------------
    // Input Loop

    static CancellationTokenSource listenForInputLoop_cts = null;
    public void ListenForInputLoop_Start()
    {
        UniTaskOps.ReplaceCTS(ref listenForInputLoop_cts);
        ListenForInputLoop_Async(listenForInputLoop_cts.Token).Forget();
    }
    async UniTaskVoid ListenForInputLoop_Async(CancellationToken _token)
    {
        while (true)
        {
            try
            {
                Navigate_InputHistory_Up();
                Navigate_InputHistory_Down();
                InputNav_LogEnd();
                InputNav_LogPgUp(_token);
                InputNav_LogPgDown(_token);
                Input_AutoCompleteNextPrediction();
                Input_CopyLogSelectedParsedText();
                if (!IsActive)
                {
                    listenForInputLoop_cts?.Cancel();
                    break;
                }
            }
            catch (Exception _ex) { Debug.LogError($"{_ex}"); }

            var yield = await UniTaskOps.Yield_SCT(_token, PlayerLoopTiming.PostLateUpdate, false);
            if (yield) break;
        }
    }

    void Navigate_InputHistory_Up()
    {
        if (!Keyboard.current.upArrowKey.wasPressedThisFrame) return;
        if (EventSystem.current.currentSelectedGameObject != tmp_InputField.gameObject) return;
        if (!tmp_InputField.IsActive()) return;
        if (inputHistory.Length < 1) return;


        inputHistoryIndex = inputHistoryIndex.Clamp(0, inputHistory.Length - 1);
        if (tmp_InputField.text != inputHistory[inputHistoryIndex])
            inputHistoryIndex = inputHistory.Length;


        inputHistoryIndex    = (inputHistoryIndex - 1).Clamp(0, inputHistory.Length - 1);
        tmp_InputField.text  = inputHistory[inputHistoryIndex];

        InputField_ForceCursorToEnd();
    }

    void Navigate_InputHistory_Down()
    {
        if (!Keyboard.current.downArrowKey.wasPressedThisFrame) return;
        if (EventSystem.current.currentSelectedGameObject != tmp_InputField.gameObject) return;
        if (inputHistory.Length < 1) return;


        inputHistoryIndex = inputHistoryIndex.Clamp(0, inputHistory.Length - 1);
        if (tmp_InputField.text != inputHistory[inputHistoryIndex])
            inputHistoryIndex = inputHistory.Length - 1;


        inputHistoryIndex    = (inputHistoryIndex + 1).Clamp(0, inputHistory.Length - 1);
        tmp_InputField.text  = inputHistory[inputHistoryIndex];
        tmp_InputField.caretPosition = tmp_InputField.text.Length;
    }
    async UniTaskVoid InputField_ForceCaretToEnd_Async(PlayerLoopTiming _playerLoopTiming)
    {
        var duration = 0.125f;
        while (duration > 0f)
        {
            if (Keyboard.current.anyKey.isPressed && !Keyboard.current.upArrowKey.isPressed && !Keyboard.current.tabKey.isPressed)
                return;

            if (tmp_InputField.caretPosition < tmp_InputField.text.Length - 1)
            {
                tmp_InputField.caretPosition = tmp_InputField.text.Length;
                tmp_InputField.MoveToEndOfLine(false, false);
                tmp_InputField.ForceLabelUpdate();
            }

            tmp_InputField.caretPosition = tmp_InputField.caretPosition + 1;
            await UniTask.Yield(_playerLoopTiming);
            duration -= Time.deltaTime;
        }
    }

    bool ignoreValueChanged = false;
    void Input_AutoCompleteNextPrediction()
    {
        if (!Keyboard.current.tabKey.wasPressedThisFrame) return;
        if (Keyboard.current.upArrowKey.wasPressedThisFrame || Keyboard.current.downArrowKey.wasPressedThisFrame) return;
        if (EventSystem.current.currentSelectedGameObject != tmp_InputField.gameObject) return;
        if (AutoCompletePredictions.Length < 1) return;

        var input = tmp_InputField.text;
        if (input.Length < 1) return;

        ignoreValueChanged = true;
        currentPredictionIndex = currentPredictionIndex.Clamp(0, AutoCompletePredictions.Length - 1);
        currentPredictionIndex = (currentPredictionIndex + 1).WrapIntValue_(0, AutoCompletePredictions.Length - 1);

        var newPrefix = AutoCompletePredictions[currentPredictionIndex];
        var lastParameterIndex = input.LastIndexOfAny(new[] { ' ', ';' });
        if (lastParameterIndex != -1)
            input = input.Substring(0, lastParameterIndex + 1) + newPrefix;
        else
            input = newPrefix;

        tmp_InputField.text = input;
        InputField_ForceCursorToEnd();
        ignoreValueChanged = false;
    }
    int currentPredictionIndex = 0;

    void InputField_ForceCursorToEnd()
    {
        tmp_InputField.caretPosition = tmp_InputField.text.Length;
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.EarlyUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.LastEarlyUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.FixedUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.LastFixedUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.PreUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.LastPreLateUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.LastPreLateUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.PostLateUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.LastPostLateUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.TimeUpdate).Forget();
        InputField_ForceCaretToEnd_Async(PlayerLoopTiming.LastTimeUpdate).Forget();
    }

    void InputNav_LogEnd()
    {
        if (!Keyboard.current.endKey.wasPressedThisFrame) return;
        if (EventSystem.current.currentSelectedGameObject != tmp_LogTextGUI.gameObject) return;
        if (!tmp_LogTextGUI.isFocused) return;

        ResetScrollView();
    }

    void InputNav_LogPgUp(CancellationToken _token)
    {
        if (!Keyboard.current.pageUpKey.wasPressedThisFrame) return;
        if (!IsPageUpHeld()) return;

        UiScrollRect.verticalScrollbar.value += pgAmount;

        UniTask.Create(async () =>
        {
            try
            {
                int holdPeriod = 10;
                while (IsPageUpHeld())
                {
                    if (holdPeriod > 0) holdPeriod--;
                    else UiScrollRect.verticalScrollbar.value += pgAmount;
                    
                    var yield = await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.FixedUpdate, false);
                    if (yield) break;
                }
            }
            catch (Exception _ex) { Debug.LogError($"{_ex}"); }
        });
    }

    void InputNav_LogPgDown(CancellationToken _token)
    {
        if (!Keyboard.current.pageDownKey.wasPressedThisFrame) return;
        if (!IsPageDownHeld()) return;

        UiScrollRect.verticalScrollbar.value -= pgAmount;

        UniTask.Create(async () =>
        {
            try
            {
                int holdPeriod = 10;
                while (IsPageDownHeld())
                {
                    if (holdPeriod > 0) holdPeriod--;
                    else UiScrollRect.verticalScrollbar.value -= pgAmount;

                    var yield = await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.FixedUpdate, false);
                    if (yield) break;
                }
            }
            catch (Exception _ex) { Debug.LogError($"{_ex}"); }
        });
    }

    internal static bool IsPageUpHeld()
    {
        if (!Keyboard.current.pageUpKey.isPressed) return false;    // Input
        if (!IsActive) return false;                                // State
        return true;
    }
    internal static bool IsPageDownHeld()
    {
        if (!Keyboard.current.pageDownKey.isPressed) return false;    // Input
        if (!IsActive) return false;                                // State
        return true;
    }

    void Input_CopyLogSelectedParsedText()
    {
        if (Keyboard.current.numpad0Key.isPressed)
        {
            Log<DebugConsole>($"CTRL_KEY: {Keyboard.current.ctrlKey.isPressed}");
            Log<DebugConsole>($"SHIFT_KEY: {Keyboard.current.shiftKey.isPressed}");
        }

        if (!Keyboard.current.ctrlKey.isPressed) return;
        if (!Keyboard.current.shiftKey.isPressed) return;
        if (!Keyboard.current.xKey.wasPressedThisFrame && !Keyboard.current.tKey.wasPressedThisFrame && !Keyboard.current.cKey.wasPressedThisFrame) return;


        var _start = Mathf.Min(tmp_LogTextGUI.selectionAnchorPosition, tmp_LogTextGUI.selectionFocusPosition);
        var _end   = Mathf.Max(tmp_LogTextGUI.selectionAnchorPosition, tmp_LogTextGUI.selectionFocusPosition);
        GUIUtility.systemCopyBuffer = tmp_LogTextGUI.textComponent.GetParsedText().SafeSubstring(_start, _end - _start);
        Yippee<DebugConsole>($"Visible selection copied to clipboard!");
    }

    void Input_ToggleDebugConsole()
    {
        if (!Keyboard.current.backquoteKey.wasPressedThisFrame) return;

        ToggleConsoleUI();
    }

    void CheckKeybinds()
    {
        if (EventSystem.current != null &&
            EventSystem.current.currentSelectedGameObject != null &&
            EventSystem.current.currentSelectedGameObject.TryGetComponent<ISelectHandler>(out var selected) &&
            (selected as InputField != null || selected as TMP_InputField != null))
        {
            return;
        }

        foreach (var kv in Instance.keybinds)
        {
            if (Keyboard.current[kv.Key].wasPressedThisFrame)
            {
                if (kv.Value.StartsWith('^') && !Keyboard.current.ctrlKey.isPressed) continue;
                ProcessCommandInput(kv.Value);
            }
        }
    }
    //----------------------------------------------------------------------------------------------------------------------------------------------------
    #endregion // Input Loop

    #region Auto-Complete
    //--------------------------------------------------------------------------------------------------
    // Auto-Complete

    [UnityEventCallback]
    public void TMPInputField_OnValueChanged(TMP_InputField _tmpInputField)
    {
        if (ignoreValueChanged) return;

        AutoComplete_UpdatePredictions(_tmpInputField);
    }
    
    public void AutoComplete_UpdatePredictions(TMP_InputField _tmpInputField)
    {
        var text = _tmpInputField.text;
        if (text.Length < 1) return;

        char lastChar     = text[text.Length - 1];
        if (lastChar == ' ' || lastChar ==  ';')
        {
            AutoCompletePredictions = new string[] { };
            currentPredictionIndex  = -1;
            return;
        }

        var lastArg             = GetLastArg(text);
        
        AutoCompletePredictions = CommandManager.GetCommandMatches(lastArg);
        currentPredictionIndex  = -1;
    }

    static string GetLastArg(string _input)
    {
        var lastParameterIndex = _input.LastIndexOfAny(new[] { ' ', ';' });
        return lastParameterIndex == -1 ? _input : _input.SafeSubstring(lastParameterIndex + 1);
    }
    //--------------------------------------------------------------------------------------------------
    #endregion // Auto-Complete

    #region Compute
    //--------------------------------------------------------------------------------------------------
    // Compute

    void Awake()
    {
        TrySetSingleton();
    }

    void Start()
    {
        tmp_InputField.onValueChanged.RemoveAllListeners();
        tmp_InputField.onValueChanged.AddListener(delegate { TMPInputField_OnValueChanged(tmp_InputField); });
    }
    
    void Update()
    {
        EventSystem_ConstrainFocus();
        RenderLogToTextGUI_TryUpdate();
    }
    //--------------------------------------------------------------------------------------------------
    #endregion // Compute

    #region UniTask
    //--------------------------------------------------------------------------------------------------
    // UniTask

    static CancellationTokenSource uniTaskUpdate_cts = null;
    public void UniTaskUpdate_Start()
    {
        UniTaskOps.ReplaceCTS(ref uniTaskUpdate_cts, this.GetCancellationTokenOnDestroy());
        UniTaskUpdate_Async(uniTaskUpdate_cts.Token).Forget();
    }

    async UniTask UniTaskUpdate_Async(CancellationToken _token)
    {
        while (true)
        {
            try
            {
                Input_ToggleDebugConsole();
                Input_LogGamepadButtons();
                Input_LogInputActions();
                CheckKeybinds();


#if UNITY_EDITOR
                if (DC_supressLogs)
                    UnityEditor.EditorUtility.ClearDeveloperConsole();
#endif


                OnGeeUI();
            }
            catch (Exception _ex) { Debug.LogError($"{_ex}"); }

            var yield = await UniTaskOps.Yield_SCT(_token, PlayerLoopTiming.PostLateUpdate, false);
            if (yield) break;
        }
    }

    void OnGeeUI()
    {
        var devConsoleEnabled = GameConfig.IsDevConsoleEnabled();
    }
    //--------------------------------------------------------------------------------------------------
    #endregion // UniTask



    #region Commands
    //--------------------------------------------------------------------------------------------------
    // Commands

    [Command("DebugConsole", "CMD_HEADER")]
    static void CmdHeader() { }


    public static void PrintStringList(string[] _array, string _title)
    {
        var sb = new StringBuilder();
        sb.Append($"{_title}: ({_array.Length.Colored()})");
        for (int i = 0; i < _array.Length; i++)
        {
            sb.Append($"\n    [{i.Colored()}] {_array[i].Clrd(Color.white)}");
        }
        sb.Append("\n");

        Log(sb.ToString());
    }





    [Command("help", "Show list of commands.")]
    public static void PrintCommands()
    {
        Log(@"
Commands:

  <color=#FFFFFF><i>*Press TAB to auto-complete a command.</i></color>
  <color=#FFFFFF><i>*Press CTRL+SHIFT+C or CTRL+SHIFT+X to only copy visible selection to clipboard.</i></color>

  <color=#FFFFFF>-help:     </color>Show list of commands.

");

        // Collect the names and descriptions of all registered commands:
        List<string> names = new List<string>();
        List<string> descriptions = new List<string>();
        foreach (var kv in CommandManager.Commands)
        {
            var attribute   = kv.Value.GetCustomAttribute<CommandAttribute>();
            names           .Add(attribute.Name);
            descriptions    .Add(attribute.Description);
        }
        var array           = StrOps.AlignedLengths(names.ToArray());
        var output_sb       = new StringBuilder();
        for (int i = 0; i < names.Count; i++)
        {
            if (descriptions[i].Contains("CMD_HEADER"))
                output_sb.Append($" [<color=#4ec9b0>{names[i]}</color>]\n");
            else
                output_sb.Append($"  -<color=#FFFFFF>{array[i]}</color>: {descriptions[i]}\n");
        }
        Log(output_sb.ToString());
    }
    



    [Command("echo", "Print something in the console.")]
    public static void ProcessCommand_Echo()
    {
        var text = string.Empty;
        if (!CommandManager.TryParseNextArg_String(out text))
        {
            LogError($"\nERROR: Please provide a valid string!\n*Correct usage: \"-echo <string>\"");
            return;
        }

        Log(text);
    }





    [Command("t", "Run test function.")]
    public static void ProcessCommand_Test()
    {
        Log($"Assembly.GetExecutingAssembly(): {Assembly.GetExecutingAssembly()}");
        var assemblies = Ops.GetAssemblies();
        foreach (var assembly in assemblies)
            Log(assembly.FullName);
    }


    [Command("q", "Quit.")]
    public static void ProcCmd_Quit()
    {
        Ops.ExitGame();
    }
    

    [Command("bind", "Bind a key.")]
    public static void ProcessCommand_Bind()
    {
        //----------------------------------------------------------------------------------------------------------------------------------
        string CommandInfo()
        {
            var name    = "bind";
            CommandManager.TryGetCommandDesc(name, out var cmdDesc);
            return
            $"<color=#ff5a5a>\"{name}\"</color>\n"                                                                              +
            $" - {cmdDesc}\n"                                                                                                   +
            $" - Usage: <color=#FFFFFF>{name} <key> \"<command>\"</color>\n" +
            $" - Keys: [ <color=#b8d7a2>{string.Join("</color>, <color=#b8d7a2>", EnumOps.GetAllValues<Key>())}</color>]\n"     +
            $" - Current Binds:\n"    +
            $"    {string.Join("\n    ", Instance.Keybinds.Select(_ => $"{_.Key.Colored()}: <color=#ff5a5a>\"{_.Value}\"</color>"))}</color>\n";
        }
        //----------------------------------------------------------------------------------------------------------------------------------


        string key = "";
        if (!CommandManager.TryParseNextArg_String(out key))
        {
            Log(CommandInfo());
            return;
        }

        if (!Enum.TryParse(key, true, out Key code))
        {
            LogError("\nERROR: Invalid keycode!\n");
            Log(CommandInfo());
            CommandManager.Args = new string[] { };
            return;
        }

        var command     = string.Join(" ", CommandManager.Args.Skip(1));
        CommandManager.Args = new[] { CommandManager.Args[0] };
        Instance.Keybinds[code]  = command;
        Log($"Key \"<color=#b8d7a2>{code}</color>\" bound to <color=#ff5a5a>{command}</color>");
    }





    
    [Command("clear", "Clear console log.")]
    static void ProcessCommand_Clear()
    {
        ClearLog();
        Log("Cleared!");
    }
    
    
    
    
    
    [Command("dc_muteType", "Supress logs from a class type.")]
    static void ProcCmd_Logging()
    {
        //----------------------------------------------------------------------------------------------------------------------------------
        string CommandInfo()
        {
            var name    = "dc_muteType";
            CommandManager.TryGetCommandDesc(name, out var cmdDesc);
            
            return
            $"<color=#ff5a5a>\"{name}\"</color>\n"                                                                          +
            $" - {cmdDesc}\n"                                                                                               +
            $" - Usage: <color=#FFFFFF>{name} <type> <enabled> </color>\n"                                                  +
            $" - Ignored Types ({IgnoredTypes.Count.Colored()}):\n" +
            $"    {string.Join("\n    ", IgnoredTypes.Select(t => $"{t.Clrd(ColorOps.Type)}"))}\n";
        }
        //----------------------------------------------------------------------------------------------------------------------------------


        if (!CommandManager.AnyArgumentProvided())
        {
            Log(CommandInfo(), null, true, false, false);
            return;
        }

        Type type;
        var getType     = CommandManager.TryParseNextArg_Type(out type);
        var getBool     = CommandManager.TryParseNextArg_Bool(out var exclude);
        //====================================================================================================
        if (!getType)
        {
            LogError("\n[ERROR] Invalid type provided!", null, true, false, false);
            Log(CommandInfo(), null, true, false, false);
        }
        else if (!getBool)
        {
            LogError("\n[ERROR] Invalid value!", null, true, false, false);
            Log(CommandInfo(), null, true, false, false);
        }
        else
        {
            if (!exclude)
            {
                IgnoredTypes.Add(type.ToString());
                Log($"Type excluded from logging: {type.Colored()}");
            }
            else
            {
                IgnoredTypes.Remove(type.ToString());
                Log($"Type included in logging: {type.Colored()}");
            }
        }
    }





    [Command("dc_charLimit", "(Unused) Set character limit for debug console text rendering.")]
    static void ProcCmd_DcRenderSize()
    {
        var alias = "dc_charLimit";
        string CommandInfo()
        {
            var defVal = $"{Instance.maxRenderTextLength}";
            var maxVal = $"{65525}";
            CommandManager.TryGetCommandDesc(alias, out var cmdDesc);

            var stripChars = Instance.tmp_LogTextGUI.textComponent.GetParsedText()
                .Where(ch => IsVisibleChar(ch)).Count();

            return
            $"{alias.Qt().Clrd("#FF5A5A")}" +
            $" = {defVal.Clrd("#FF5A5A").Qt()}" +
            $" ( def. {maxVal.Clrd("#FF5A5A").Qt()} )\n" +
            $" - {cmdDesc}\n" +
            $" - Usage: <color=#FFFFFF>{alias} <int:chars></color>\n" +
            $" - Log length: {s_DebugLog_sb.Length.Colored()}\n" +
            $" - Text mesh length: {Instance.tmp_LogTextGUI.text.Length.Colored()}\n" +
            $" - Visible chars: {stripChars.Colored()}\n";
        }


        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo()); return; }

        int charCount = 0;
        if (!CommandManager.TryParseNextArg_Int(out charCount))
        {
            LogError($"ERROR: Invalid integer!\n", null, true, false, false);
            Log(CommandInfo(), null, true, false, false);
            return;
        }
        Instance.maxRenderTextLength = charCount;
        Log<DebugConsole>($"{alias.Qt().Clrd("#FF5A5A")} set to {Instance.maxRenderTextLength.Colored()}");
    }
    
    [Command("dc_lineLimit", "Set line limit for debug console text rendering.")]
    static void ProcCmd_DcLineLimit()
    {
        var alias = "dc_lineLimit";
        string CommandInfo()
        {
            var defVal = $"{Instance.maxLineLimit}";
            var maxVal = $"{1160}";
            CommandManager.TryGetCommandDesc(alias, out var cmdDesc);

            var stripChars = Instance.tmp_LogTextGUI.textComponent.GetParsedText()
                .Where(ch => IsVisibleChar(ch)).Count();

            return
            $"{alias.Qt().Clrd("#FF5A5A")}" +
            $" = {defVal.Clrd("#FF5A5A").Qt()}" +
            $" ( def. {maxVal.Clrd("#FF5A5A").Qt()} )\n" +
            $" - {cmdDesc}\n" +
            $" - Usage: <color=#FFFFFF>{alias} <int:lines></color>\n" +
            $" - Log length: {s_DebugLog_sb.Length.Colored()}\n" +
            $" - Text mesh length: {Instance.tmp_LogTextGUI.text.Length.Colored()}\n" +
            $" - Visible chars: {stripChars.Colored()}\n";
        }

        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo()); return; }

        int charCount = 0;
        if (!CommandManager.TryParseNextArg_Int(out charCount))
        {
            LogError($"ERROR: Invalid integer!\n", null, true, false, false);
            Log(CommandInfo(), null, true, false, false);
            return;
        }
        Instance.maxLineLimit = charCount;
        Log<DebugConsole>($"{alias.Qt().Clrd("#FF5A5A")} set to {Instance.maxLineLimit.Colored()}");
    }





    [Command("dc_drawRate", "Set frequency (Hz) at which the DebugConsole can redraw its text.")]
    static void ProcCmd_DcDrawRate()
    {
        var alias = "dc_drawRate";
        string CommandInfo()
        {
            var defVal = $"{Instance.drawRateHz}";
            var maxVal = $"{15}";
            CommandManager.TryGetCommandDesc(alias, out var cmdDesc);

            return
            $"{alias.Qt().Clrd("#FF5A5A")}" +
            $" = {defVal.Clrd("#FF5A5A").Qt()}" +
            $" ( def. {maxVal.Clrd("#FF5A5A").Qt()} )\n" +
            $" - {cmdDesc}\n" +
            $" - Usage: <color=#FFFFFF>{alias} <int:rate-hz></color>\n";
        }

        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo(), null, true, false, false); return; }

        int drawRateHz = 0;
        if (!CommandManager.TryParseNextArg_Int(out drawRateHz))
        {
            LogError($"ERROR: Invalid integer!\n", null, true, false, false);
            Log(CommandInfo(), null, true, false, false);
            return;
        }
        Instance.drawRateHz = drawRateHz;
        Log<DebugConsole>($"{alias.Qt().Clrd("#FF5A5A")} set to {Instance.drawRateHz.Colored()}");
    }
    




        
    [Command("dc_supressLogs", "Supress Unity debug logs in standalone development builds.")]
    public static void ProcessCommand_DCSupressLogs()
    {
        // Inner method to format output for this command.
        string CommandInfo()
        {
            var name    = "dc_supressLogs";
            var currVal = $"<color=#569cd6>{DC_supressLogs}</color>";
            var defVal  = $"{false}";
            CommandManager.TryGetCommandDesc(name, out var cmdDesc);

            return
            $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
            $" - {cmdDesc}\n"                                                                                                   +
            $" - Usage: <color=#FFFFFF>{name} <true-false></color>";
        }

        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo()); return; }

        var state = CommandManager.Args[1][0] == 't' || CommandManager.Args[1][0] == '1';
        DC_supressLogs = state;
        Log($"dc_supressLogs set to <color=#569cd6>{state}</color>");
    }





    [Command("dc_logButtons", "Print every gamepad button press in the debug console log.")]
    public static void ProcessCommand_LogGamepadButtons()
    {
        if (!CommandManager.AnyArgumentProvided())
        {
            Log(CommandInfo_LogGamepadButtons());
            return;
        }

        var state = CommandManager.Args[1][0] == 't' || CommandManager.Args[1][0] == '1';
        DC_logGamepadButtons = state;
        Log($"dc_logGamepadButtons set to <color=#569cd6>{state}</color>");
    }

    static string CommandInfo_LogGamepadButtons()
    {
        var name    = "dc_logButtons";
        var currVal = $"<color=#569cd6>{DC_logGamepadButtons}</color>";
        var defVal  = $"{false}";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;

        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <true-false></color>";
    }
    
    
    
    
    
    
    

    [Command("dc_logInputActions", "test.")]
    public static void ProcessCommand_LogInputActions()
    {
        //----------------------------------------------------------------------------------------------------------------------------------
        string CommandInfo()
        {
            var name    = "dc_logInputActions";
            var currVal = $"<color=#569cd6>{Instance.DC_logInputActions}</color>";
            var defVal  = $"{false}";
            CommandManager.TryGetCommandDesc(name, out var cmdDesc);

            return
            $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
            $" - {cmdDesc}\n"                                                                                                   +
            $" - Usage: " + $"{name} <true-false> (+threshold <float>) (+freq <int>) (+ignoreaction <name>)".Clrd(Color.white);
        }
        //----------------------------------------------------------------------------------------------------------------------------------
        void SearchOptionalArgs(byte _argLimit = 16)
        {
            while (true)
            {
                if (_argLimit < 1) break;
                if (!CommandManager.TryGetNextArg(out var nextArg)) break;
                if (nextArg[0] != '+') break;

                nextArg = CommandManager.TakeNextArg().ToLowerInvariant();
                if (nextArg == "+threshold")
                {
                    if (CommandManager.TryParseNextArg_Float(out var threshold))
                    {
                        Instance.LiaCfg.floatThreshold = threshold;
                        Log($"dc_logInputActions.threshold set to {threshold.Colored()}");
                    }
                    else
                    {
                        LogError($"\n[ERROR] Invalid threshold!\n");
                        Log(CommandInfo());
                    }
                }
                else if (nextArg == "+freq")
                {
                    if (CommandManager.TryParseNextArg_Int(out var freq))
                    {
                        Instance.LiaCfg.RateLimit.Item2 = freq;
                        Log($"dc_logInputActions.freq set to {freq.Colored()}");
                    }
                    else
                    {
                        LogError($"\n[ERROR] Invalid freq!\n");
                        Log(CommandInfo());
                    }
                }
                else if (nextArg == "+ignoreaction")
                {
                    if (CommandManager.TryParseNextArg_String(out var ignoreaction))
                    {
                        Instance.LiaCfg.IgnoreActionNames.Add(ignoreaction);
                        Log($"dc_logInputActions.ignoreaction added: {ignoreaction.Clrd("#FF5A5A")}");
                    }
                    else
                    {
                        LogError($"\n[ERROR] Invalid Action Name!\n");
                        Log(CommandInfo());
                    }
                }

                _argLimit--;
            }
        }
        //----------------------------------------------------------------------------------------------------------------------------------

        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo()); return; }
        CommandManager.TryParseNextArg_String(out var firstArg);
        var state = firstArg[0] == '1' || firstArg[0] == 't';
        Instance.DC_logInputActions = state;
        Log($"dc_logInputActions set to {state.Colored()}");

        if (!state)
        {
            Instance.LiaCfg.Clear();
            Instance.InputActionsPrevValues_Clear();
        }
        
        SearchOptionalArgs();
    }





    [Command("systeminfo", "Print system information.")]
    public static void ProcessCommand_GetSystemInfo()
    {
        Log("Platform Execution: UNITY_STANDALONE_WIN");
        Log
        (
@$"
System Info:
    <color=#b8d7a2>batteryLevel                                   </color>:    <color=#b8d7a2>{SystemInfo.batteryLevel}</color>
    <color=#b8d7a2>batteryStatus                                  </color>:    <color=#b8d7a2>{SystemInfo.batteryStatus}</color>
    <color=#b8d7a2>computeSubGroupSize                            </color>:    <color=#b8d7a2>{SystemInfo.computeSubGroupSize}</color>
    <color=#b8d7a2>constantBufferOffsetAlignment                  </color>:    <color=#b8d7a2>{SystemInfo.constantBufferOffsetAlignment}</color>
    <color=#b8d7a2>copyTextureSupport                             </color>:    <color=#b8d7a2>{SystemInfo.copyTextureSupport}</color>
    <color=#b8d7a2>deviceModel                                    </color>:    <color=#ff5a5a>{SystemInfo.deviceModel}</color>
    <color=#b8d7a2>deviceName                                     </color>:    <color=#ff5a5a>{SystemInfo.deviceName}</color>
    <color=#b8d7a2>deviceType                                     </color>:    <color=#b8d7a2>{SystemInfo.deviceType}</color>
    <color=#b8d7a2>deviceUniqueIdentifier                         </color>:    <color=#ff5a5a>{SystemInfo.deviceUniqueIdentifier}</color>
    <color=#b8d7a2>graphicsDeviceID                               </color>:    <color=#b8d7a2>{SystemInfo.graphicsDeviceID}</color>
    <color=#b8d7a2>graphicsDeviceName                             </color>:    <color=#ff5a5a>{SystemInfo.graphicsDeviceName}</color>
    <color=#b8d7a2>graphicsDeviceType                             </color>:    <color=#b8d7a2>{SystemInfo.graphicsDeviceType}</color>
    <color=#b8d7a2>graphicsDeviceVendor                           </color>:    <color=#ff5a5a>{SystemInfo.graphicsDeviceVendor}</color>
    <color=#b8d7a2>graphicsDeviceVendorID                         </color>:    <color=#b8d7a2>{SystemInfo.graphicsDeviceVendorID}</color>
    <color=#b8d7a2>graphicsDeviceVersion                          </color>:    <color=#ff5a5a>{SystemInfo.graphicsDeviceVersion}</color>
    <color=#b8d7a2>graphicsMemorySize                             </color>:    <color=#b8d7a2>{SystemInfo.graphicsMemorySize}</color>
    <color=#b8d7a2>graphicsMultiThreaded                          </color>:    <color=#569cd6>{SystemInfo.graphicsMultiThreaded}</color>
    <color=#b8d7a2>graphicsPixelFillrate                          </color>:    <color=#b8d7a2>{SystemInfo.graphicsPixelFillrate}</color>
    <color=#b8d7a2>graphicsShaderLevel                            </color>:    <color=#b8d7a2>{SystemInfo.graphicsShaderLevel}</color>
    <color=#b8d7a2>graphicsUVStartsAtTop                          </color>:    <color=#569cd6>{SystemInfo.graphicsUVStartsAtTop}</color>
    <color=#b8d7a2>hasDynamicUniformArrayIndexingInFragmentShaders</color>:    <color=#569cd6>{SystemInfo.hasDynamicUniformArrayIndexingInFragmentShaders}</color>
    <color=#b8d7a2>hasHiddenSurfaceRemovalOnGPU                   </color>:    <color=#569cd6>{SystemInfo.hasHiddenSurfaceRemovalOnGPU}</color>
    <color=#b8d7a2>hasMipMaxLevel                                 </color>:    <color=#569cd6>{SystemInfo.hasMipMaxLevel}</color>
    <color=#b8d7a2>hdrDisplaySupportFlags                         </color>:    <color=#b8d7a2>{SystemInfo.hdrDisplaySupportFlags}</color>
    <color=#b8d7a2>maxAnisotropyLevel                             </color>:    <color=#b8d7a2>{SystemInfo.maxAnisotropyLevel}</color>
    <color=#b8d7a2>maxComputeBufferInputsCompute                  </color>:    <color=#b8d7a2>{SystemInfo.maxComputeBufferInputsCompute}</color>
    <color=#b8d7a2>maxComputeBufferInputsDomain                   </color>:    <color=#b8d7a2>{SystemInfo.maxComputeBufferInputsDomain}</color>
    <color=#b8d7a2>maxComputeBufferInputsFragment                 </color>:    <color=#b8d7a2>{SystemInfo.maxComputeBufferInputsFragment}</color>
    <color=#b8d7a2>maxComputeBufferInputsGeometry                 </color>:    <color=#b8d7a2>{SystemInfo.maxComputeBufferInputsGeometry}</color>
    <color=#b8d7a2>maxComputeBufferInputsHull                     </color>:    <color=#b8d7a2>{SystemInfo.maxComputeBufferInputsHull}</color>
    <color=#b8d7a2>maxComputeBufferInputsVertex                   </color>:    <color=#b8d7a2>{SystemInfo.maxComputeBufferInputsVertex}</color>
    <color=#b8d7a2>maxComputeWorkGroupSize                        </color>:    <color=#b8d7a2>{SystemInfo.maxComputeWorkGroupSize}</color>
    <color=#b8d7a2>maxComputeWorkGroupSizeX                       </color>:    <color=#b8d7a2>{SystemInfo.maxComputeWorkGroupSizeX}</color>
    <color=#b8d7a2>maxComputeWorkGroupSizeY                       </color>:    <color=#b8d7a2>{SystemInfo.maxComputeWorkGroupSizeY}</color>
    <color=#b8d7a2>maxComputeWorkGroupSizeZ                       </color>:    <color=#b8d7a2>{SystemInfo.maxComputeWorkGroupSizeZ}</color>
    <color=#b8d7a2>maxCubemapSize                                 </color>:    <color=#b8d7a2>{SystemInfo.maxCubemapSize}</color>
    <color=#b8d7a2>maxGraphicsBufferSize                          </color>:    <color=#b8d7a2>{SystemInfo.maxGraphicsBufferSize}</color>
    <color=#b8d7a2>maxTexture3DSize                               </color>:    <color=#b8d7a2>{SystemInfo.maxTexture3DSize}</color>
    <color=#b8d7a2>maxTextureArraySlices                          </color>:    <color=#b8d7a2>{SystemInfo.maxTextureArraySlices}</color>
    <color=#b8d7a2>maxTextureSize                                 </color>:    <color=#b8d7a2>{SystemInfo.maxTextureSize}</color>
    <color=#b8d7a2>minConstantBufferOffsetAlignment               </color>:    <color=#569cd6>{SystemInfo.minConstantBufferOffsetAlignment}</color>
    <color=#b8d7a2>npotSupport                                    </color>:    <color=#b8d7a2>{SystemInfo.npotSupport}</color>
    <color=#b8d7a2>operatingSystem                                </color>:    <color=#ff5a5a>{SystemInfo.operatingSystem}</color>
    <color=#b8d7a2>operatingSystemFamily                          </color>:    <color=#b8d7a2>{SystemInfo.operatingSystemFamily}</color>
    <color=#b8d7a2>processorCount                                 </color>:    <color=#b8d7a2>{SystemInfo.processorCount}</color>
    <color=#b8d7a2>processorFrequency                             </color>:    <color=#b8d7a2>{SystemInfo.processorFrequency}</color>
    <color=#b8d7a2>processorType                                  </color>:    <color=#ff5a5a>{SystemInfo.processorType}</color>
    <color=#b8d7a2>renderingThreadingMode                         </color>:    <color=#b8d7a2>{SystemInfo.renderingThreadingMode}</color>
    <color=#b8d7a2>supportedRandomWriteTargetCount                </color>:    <color=#b8d7a2>{SystemInfo.supportedRandomWriteTargetCount}</color>
    <color=#b8d7a2>supportedRenderTargetCount                     </color>:    <color=#b8d7a2>{SystemInfo.supportedRenderTargetCount}</color>
    <color=#b8d7a2>supports2DArrayTextures                        </color>:    <color=#569cd6>{SystemInfo.supports2DArrayTextures}</color>
    <color=#b8d7a2>supports32bitsIndexBuffer                      </color>:    <color=#569cd6>{SystemInfo.supports32bitsIndexBuffer}</color>
    <color=#b8d7a2>supports3DRenderTextures                       </color>:    <color=#569cd6>{SystemInfo.supports3DRenderTextures}</color>
    <color=#b8d7a2>supports3DTextures                             </color>:    <color=#569cd6>{SystemInfo.supports3DTextures}</color>
    <color=#b8d7a2>supportsAccelerometer                          </color>:    <color=#569cd6>{SystemInfo.supportsAccelerometer}</color>
    <color=#b8d7a2>supportsAnisotropicFilter                      </color>:    <color=#569cd6>{SystemInfo.supportsAnisotropicFilter}</color>
    <color=#b8d7a2>supportsAsyncCompute                           </color>:    <color=#569cd6>{SystemInfo.supportsAsyncCompute}</color>
    <color=#b8d7a2>supportsAsyncGPUReadback                       </color>:    <color=#569cd6>{SystemInfo.supportsAsyncGPUReadback}</color>
    <color=#b8d7a2>supportsAudio                                  </color>:    <color=#569cd6>{SystemInfo.supportsAudio}</color>
    <color=#b8d7a2>supportsCompressed3DTextures                   </color>:    <color=#569cd6>{SystemInfo.supportsCompressed3DTextures}</color>
    <color=#b8d7a2>supportsComputeShaders                         </color>:    <color=#569cd6>{SystemInfo.supportsComputeShaders}</color>
    <color=#b8d7a2>supportsConservativeRaster                     </color>:    <color=#569cd6>{SystemInfo.supportsConservativeRaster}</color>
    <color=#b8d7a2>supportsCubemapArrayTextures                   </color>:    <color=#569cd6>{SystemInfo.supportsCubemapArrayTextures}</color>
    <color=#b8d7a2>supportsGeometryShaders                        </color>:    <color=#569cd6>{SystemInfo.supportsGeometryShaders}</color>
    <color=#b8d7a2>supportsGpuRecorder                            </color>:    <color=#569cd6>{SystemInfo.supportsGpuRecorder}</color>
    <color=#b8d7a2>supportsGraphicsFence                          </color>:    <color=#569cd6>{SystemInfo.supportsGraphicsFence}</color>
    <color=#b8d7a2>supportsGyroscope                              </color>:    <color=#569cd6>{SystemInfo.supportsGyroscope}</color>
    <color=#b8d7a2>supportsHardwareQuadTopology                   </color>:    <color=#569cd6>{SystemInfo.supportsHardwareQuadTopology}</color>
    <color=#b8d7a2>supportsImageEffects                           </color>:    <color=#569cd6>{SystemInfo.supportsImageEffects}</color>
    <color=#b8d7a2>supportsInstancing                             </color>:    <color=#569cd6>{SystemInfo.supportsInstancing}</color>
    <color=#b8d7a2>supportsLocationService                        </color>:    <color=#569cd6>{SystemInfo.supportsLocationService}</color>
    <color=#b8d7a2>supportsMipStreaming                           </color>:    <color=#569cd6>{SystemInfo.supportsMipStreaming}</color>
    <color=#b8d7a2>supportsMotionVectors                          </color>:    <color=#569cd6>{SystemInfo.supportsMotionVectors}</color>
    <color=#b8d7a2>supportsMultisampleAutoResolve                 </color>:    <color=#569cd6>{SystemInfo.supportsMultisampleAutoResolve}</color>
    <color=#b8d7a2>supportsMultisampled2DArrayTextures            </color>:    <color=#569cd6>{SystemInfo.supportsMultisampled2DArrayTextures}</color>
    <color=#b8d7a2>supportsMultisampledTextures                   </color>:    <color=#b8d7a2>{SystemInfo.supportsMultisampledTextures}</color>
    <color=#b8d7a2>supportsMultisampleResolveDepth                </color>:    <color=#569cd6>{SystemInfo.supportsMultisampleResolveDepth}</color>
    <color=#b8d7a2>supportsMultiview                              </color>:    <color=#569cd6>{SystemInfo.supportsMultiview}</color>
    <color=#b8d7a2>supportsRawShadowDepthSampling                 </color>:    <color=#569cd6>{SystemInfo.supportsRawShadowDepthSampling}</color>
    <color=#b8d7a2>supportsRayTracing                             </color>:    <color=#569cd6>{SystemInfo.supportsRayTracing}</color>
    <color=#b8d7a2>supportsRenderTargetArrayIndexFromVertexShader </color>:    <color=#569cd6>{SystemInfo.supportsRenderTargetArrayIndexFromVertexShader}</color>
    <color=#b8d7a2>supportsRenderTextures                         </color>:    <color=#569cd6>{SystemInfo.supportsRenderTextures}</color>
    <color=#b8d7a2>supportsRenderToCubemap                        </color>:    <color=#569cd6>{SystemInfo.supportsRenderToCubemap}</color>
    <color=#b8d7a2>supportsSeparatedRenderTargetsBlend            </color>:    <color=#569cd6>{SystemInfo.supportsSeparatedRenderTargetsBlend}</color>
    <color=#b8d7a2>supportsSetConstantBuffer                      </color>:    <color=#569cd6>{SystemInfo.supportsSetConstantBuffer}</color>
    <color=#b8d7a2>supportsShadows                                </color>:    <color=#569cd6>{SystemInfo.supportsShadows}</color>
    <color=#b8d7a2>supportsSparseTextures                         </color>:    <color=#569cd6>{SystemInfo.supportsSparseTextures}</color>
    <color=#b8d7a2>supportsStencil                                </color>:    <color=#b8d7a2>{SystemInfo.supportsStencil}</color>
    <color=#b8d7a2>supportsStoreAndResolveAction                  </color>:    <color=#569cd6>{SystemInfo.supportsStoreAndResolveAction}</color>
    <color=#b8d7a2>supportsTessellationShaders                    </color>:    <color=#569cd6>{SystemInfo.supportsTessellationShaders}</color>
    <color=#b8d7a2>supportsTextureWrapMirrorOnce                  </color>:    <color=#b8d7a2>{SystemInfo.supportsTextureWrapMirrorOnce}</color>
    <color=#b8d7a2>supportsVertexPrograms                         </color>:    <color=#569cd6>{SystemInfo.supportsVertexPrograms}</color>
    <color=#b8d7a2>supportsVibration                              </color>:    <color=#569cd6>{SystemInfo.supportsVibration}</color>
    <color=#b8d7a2>systemMemorySize                               </color>:    <color=#b8d7a2>{SystemInfo.systemMemorySize}</color>
    <color=#b8d7a2>usesLoadStoreActions                           </color>:    <color=#569cd6>{SystemInfo.usesLoadStoreActions}</color>
    <color=#b8d7a2>usesReversedZBuffer                            </color>:    <color=#569cd6>{SystemInfo.usesReversedZBuffer}</color>"
        );
    }
    
    
    
    
    
    [Command("appinfo", "Print application information.")]
    public static void ProcessCommand_GetAppInfo()
    {
        Log
        (
@$"
Application:
    <color=#b8d7a2>absoluteURL              </color>:    <color=#ff5a5a>{Application.absoluteURL}</color>
    <color=#b8d7a2>backgroundLoadingPriority</color>:    <color=#b8d7a2>{Application.backgroundLoadingPriority}</color>
    <color=#b8d7a2>buildGUID                </color>:    <color=#ff5a5a>{Application.buildGUID}</color>
    <color=#b8d7a2>cloudProjectId           </color>:    <color=#ff5a5a>{Application.cloudProjectId}</color>
    <color=#b8d7a2>companyName              </color>:    <color=#ff5a5a>{Application.companyName}</color>
    <color=#b8d7a2>consoleLogPath           </color>:    <color=#ff5a5a>{Application.consoleLogPath}</color>
    <color=#b8d7a2>dataPath                 </color>:    <color=#ff5a5a>{Application.dataPath}</color>
    <color=#b8d7a2>genuine                  </color>:    <color=#569cd6>{Application.genuine}</color>
    <color=#b8d7a2>genuineCheckAvailable    </color>:    <color=#569cd6>{Application.genuineCheckAvailable}</color>
    <color=#b8d7a2>identifier               </color>:    <color=#ff5a5a>{Application.identifier}</color>
    <color=#b8d7a2>installerName            </color>:    <color=#ff5a5a>{Application.installerName}</color>
    <color=#b8d7a2>installMode              </color>:    <color=#b8d7a2>{Application.installMode}</color>
    <color=#b8d7a2>internetReachability     </color>:    <color=#b8d7a2>{Application.internetReachability}</color>
    <color=#b8d7a2>isBatchMode              </color>:    <color=#569cd6>{Application.isBatchMode}</color>
    <color=#b8d7a2>isConsolePlatform        </color>:    <color=#569cd6>{Application.isConsolePlatform}</color>
    <color=#b8d7a2>isEditor                 </color>:    <color=#569cd6>{Application.isEditor}</color>
    <color=#b8d7a2>isFocused                </color>:    <color=#569cd6>{Application.isFocused}</color>
    <color=#b8d7a2>isLoadingLevel           </color>:    <color=#569cd6>{Application.isLoadingLevel}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>isMobilePlatform         </color>:    <color=#569cd6>{Application.isMobilePlatform}</color>
    <color=#b8d7a2>isPlayer                 </color>:    <color=#569cd6>{Application.isPlayer}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>isPlaying                </color>:    <color=#569cd6>{Application.isPlaying}</color>
    <color=#b8d7a2>isShowingSplashScreen    </color>:    <color=#569cd6>{Application.isShowingSplashScreen}    [<color=#ff5a5a>DEPRICATED</color>]</color>
    <color=#b8d7a2>levelCount               </color>:    <color=#b8d7a2>{Application.levelCount}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>loadedLevel              </color>:    <color=#b8d7a2>{Application.loadedLevel}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>loadedLevelName          </color>:    <color=#ff5a5a>{Application.loadedLevelName}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>persistentDataPath       </color>:    <color=#ff5a5a>{Application.persistentDataPath}</color>
    <color=#b8d7a2>platform                 </color>:    <color=#b8d7a2>{Application.platform}</color>
    <color=#b8d7a2>productName              </color>:    <color=#ff5a5a>{Application.productName}</color>
    <color=#b8d7a2>runInBackground          </color>:    <color=#569cd6>{Application.runInBackground}</color>
    <color=#b8d7a2>sandboxType              </color>:    <color=#b8d7a2>{Application.sandboxType}</color>
    <color=#b8d7a2>stackTraceLogType        </color>:    <color=#b8d7a2>{Application.stackTraceLogType}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>streamedBytes            </color>:    <color=#b8d7a2>{Application.streamedBytes}</color>    [<color=#ff5a5a>DEPRICATED</color>]
    <color=#b8d7a2>streamingAssetsPath      </color>:    <color=#ff5a5a>{Application.streamingAssetsPath}</color>
    <color=#b8d7a2>systemLanguage           </color>:    <color=#b8d7a2>{Application.systemLanguage}</color>
    <color=#b8d7a2>targetFrameRate          </color>:    <color=#b8d7a2>{Application.targetFrameRate}</color>
    <color=#b8d7a2>temporaryCachePath       </color>:    <color=#ff5a5a>{Application.temporaryCachePath}</color>
    <color=#b8d7a2>unityVersion             </color>:    <color=#ff5a5a>{Application.unityVersion}</color>
    <color=#b8d7a2>version                  </color>:    <color=#ff5a5a>{Application.version}</color>
    <color=#b8d7a2>webSecurityEnabled       </color>:    <color=#ff5a5a>ERROR</color>    [<color=#ff5a5a>DEPRICATED</color>]
");
    }
    
    
    
    
    
    [Command ("cmdlineArgs", "Output all command line args.")]
    public static void ProcessCommand_GetCommandLineArgs()
    {
        var cmdlineArgs = Ops.GetCommandLineArgs();
        Log
        (
             "\nCommand Line Args: <color=#ff5a5a>\"" + string.Join(" ", cmdlineArgs) + "\"</color>\n"
            + "\nCommand Line Args (Indented):\n    <color=#ff5a5a>" + string.Join(" ", cmdlineArgs).Replace(" -", "\n    -") + "</color>\n"
        );
    }
    
    
    
    
    
    [Command ("timescale", "Sets the timescale of the game.")]
    public static void ProcessCommand_Timescale()
    {
        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo_Timescale()); return; }
        if (!CommandManager.TryParseNextArg_Float(out var timeScaleValue))
        {
            LogError($"\nERROR: Invalid timescale!\n");
            Log(CommandInfo_Timescale());
            return;
        }

        Time.timeScale = Mathf.Clamp(timeScaleValue, 1f / 60f, 100f);
        Log($"Time.timeScale set to {Time.timeScale.Colored()}");
    }
    static string CommandInfo_Timescale()
    {
        var name    = "timescale";
        var currVal = $"<color=#b8d7a2>{Time.timeScale}</color>";
        var defVal  = $"<color=#b8d7a2>{1}</color>";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;

        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <float-value></color>";
    }
    
    
    
    
    
    
    [Command("doubletime_swing", "Double the current timescale.")]
    public static void ProcessCommand_DoubleTimeSwing()
    {
        Time.timeScale = Mathf.Clamp(Time.timeScale * 2f, 1f, 100f);
    }
    
    
    
    
    
    
    [Command("lowres_toggle", "Toggle Low Resolution Mode. (540px)")]
    public static void ProcessCommand_LowResToggle()
    {
        PerformanceManager.Instance.ToggleLowResMode();
        Log($"lowresmode set to: <color=#569cd6>{PerformanceManager.Instance.LowResMode}</color>\n");
    }
    
    
    
    
    
    [Command("ssao_toggle", "Toggle Screen Space Ambient Occlusion.")]
    public static void ProcessCommand_SSAOToggle()
    {
        QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() == 1 ? 0 : 1);
        Log($"ssao set to: <color=#569cd6>{QualitySettings.GetQualityLevel() == 1}</color>\n");
    }
        




    [Command("quality_lv", "Set quality level")]
    static void ProcCmd_TemplateSetInteger()
    {
        var alias = "quality_lv";
        string CommandInfo()
        {
            var defVal  = $"{QualitySettings.GetQualityLevel()}";
            var maxVal  = $"{0}";
            CommandManager.TryGetCommandDesc(alias, out var cmdDesc);

            return
            $"{alias.Qt().Clrd("#FF5A5A")}" +
            $" = {defVal.Clrd("#FF5A5A").Qt()}" +
            $" ( def. {maxVal.Clrd("#FF5A5A").Qt()} )\n" +
            $" - {cmdDesc}\n" +
            $" - Usage: <color=#FFFFFF>{alias} <level></color>\n";
        }


        if (!CommandManager.AnyArgumentProvided()) { Log(CommandInfo(), null, true, false, false); return; }

        int value = 0;
        if (!CommandManager.TryParseNextArg_Int(out value))
        {
            LogError($"ERROR: Invalid integer!\n", null, true, false, false);
            Log(CommandInfo(), null, true, false, false);
            return;
        }

        QualitySettings.SetQualityLevel(value);
        Log<DebugConsole>($"{alias.Qt().Clrd("#FF5A5A")} set to {QualitySettings.GetQualityLevel().Colored()}");
    }






    [Command("camera", "AAAAAAAAAAAAAAAA.")]
    public static void ProcessCommand_Camera()
    {
        if (!CommandManager.AnyArgumentProvided())
        {
            Log(CommandInfo_Camera());
            PrintStringList(SwitchableCameras().Select(cam => cam.gameObject.name).ToArray(), "Available Cameras");
            return;
        }

        var cameras = SwitchableCameras();
        if (!(CommandManager.TryParseNextArg_Int(out var camIndex) && camIndex != -1 && cameras.IsIndexValid(camIndex))) 
        { 
            LogError($"\nERROR: Invalid camera index!\n");
            Log(CommandInfo_Camera());
            PrintStringList(SwitchableCameras().Select(cam => cam.gameObject.name).ToArray(), "Available Cameras");
            return;
        }

        SetCamera(camIndex).Forget();
    }

    static readonly HashSet<Camera> switchedOffCameras = new HashSet<Camera>();
    static Camera[] SwitchableCameras() => FindObjectsOfType<Camera>().Where(cam => cam.enabled || switchedOffCameras.Contains(cam)).ToArray();

    static async UniTaskVoid SetCamera(int _index)
    {
        try
        {
            var cameras     = SwitchableCameras();
            foreach (var otherCam in cameras)
            { if (otherCam.enabled) switchedOffCameras.Add(otherCam); otherCam.enabled = false; }

            var cam         = cameras[_index];
            cam.enabled     = true;
            cam.tag         = "MainCamera";
        }
        catch (Exception _ex) { LogError($"{_ex}"); }
    }

    static string CommandInfo_Camera()
    {
        var name    = "camera";
        var currVal = $"{Camera.main.gameObject.name}";
        var defVal  = "DEFAULT";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;

        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <index></color>\n";
    }






    [Command("reset", "Reset the game.")]
    public static void ProcessCommand_Restart()
    {
        Ops.SceneLoadClean(0);
    }

    [Command("sceneload_clean", "Load scene by index while destroying all persistent objects.")]
    public static void ProcessCommand_SceneLoadClean()
    {
        if (!CommandManager.AnyArgumentProvided())
        {
            Log(CommandInfo_SceneLoadClean());
            PrintStringList(Ops.GetAllSceneNames(), " - Available Scenes");
            return;
        }

        if (!CommandManager.TryParseNextArg_Int(out var index))
        {
            LogError($"\nERROR: Invalid scene index!\n");
            Log(CommandInfo_SceneLoadClean());
            PrintStringList(Ops.GetAllSceneNames(), " - Available Scenes");
            return;
        }

        var indexInRange = index > -1 && index < SceneManager.sceneCountInBuildSettings;
        if (!indexInRange)
        {
            LogError($"\nERROR: Scene index is out of bounds!\n");
            Log(CommandInfo_SceneLoadClean());
            PrintStringList(Ops.GetAllSceneNames(), " - Available Scenes");
            return;
        }

        SceneLoadClean(index).Forget();
    }

    static async UniTask SceneLoadClean(int _index)
    {
        try
        {
            Ops.SceneLoadClean(_index);
        }
        catch (Exception _ex) { LogError($"{_ex}"); }
    }

    static string CommandInfo_SceneLoadClean()
    {
        var name    = "sceneload_clean";
        var currVal = $"{SceneManager.GetActiveScene().buildIndex}";
        var defVal  = $"{0}";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;

        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <index></color>\n";
    }






    [Command("map", "Load scene by index while preserving persistent objects.")]
    public static void ProcessCommand_LoadMap()
    {
        if (!CommandManager.AnyArgumentProvided())
        {
            Log(CommandInfo_LoadMap());
            PrintStringList(Ops.GetAllSceneNames(), "Available Scenes");
            return;
        }

        if (!CommandManager.TryParseNextArg_Int(out var index))
        {
            LogError($"\nERROR: Invalid scene index!\n");
            Log(CommandInfo_LoadMap());
            PrintStringList(Ops.GetAllSceneNames(), "Available Scenes");
            return;
        }

        var indexInRange = index > -1 && index < SceneManager.sceneCountInBuildSettings;
        if (!indexInRange)
        {
            LogError($"\nERROR: Scene index is out of bounds!\n");
            Log(CommandInfo_LoadMap());
            PrintStringList(Ops.GetAllSceneNames(), "Available Scenes");
            return;
        }

        LoadMap(index).Forget();
    }

    static async UniTaskVoid LoadMap(int _index)
    {
        try
        {
            await SceneManager.LoadSceneAsync(_index);
        }
        catch (Exception _ex) { LogError($"{_ex}"); }
    }

    static string CommandInfo_LoadMap()
    {
        var name    = "map";
        var currVal = $"{SceneManager.GetActiveScene().buildIndex}";
        var defVal  = $"{0}";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;

        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <index></color>\n";
    }




    [Command("gcf", "Edit GameConfig flags.")]
    public static void ProcessCommand_GameConfigFlags_Set()
    {
        if (!CommandManager.TryParseNextArg_String(out string _flag))
        {
            Log(CommandInfo_GameConfigFlag());
            GameConfigFlags_List();
            return;
        }

        GameConfigFlags flagEnum;
        bool enumParse = Enum.TryParse(_flag, true, out flagEnum);
        if (!enumParse)
        {
            LogError($"\nERROR: Invalid flag name!\n");
            Log(CommandInfo_GameConfigFlag());
            GameConfigFlags_List();
            return; 
        }

        if (!CommandManager.AnyArgumentProvided())
        {
            Log($"GameConfig.Flags.{flagEnum.ToString()}: <color=#569cd6>{GameConfig.Flags.IsFlagSet(flagEnum)}</color>\n");
            return;
        }

        if (!CommandManager.TryParseNextArg_String(out string flagValue))
        {
            LogError($"\nERROR: No valid flag value provided!");
            Log(CommandInfo_GameConfigFlag());
            GameConfigFlags_List();
            return;
        }

        GameConfigFlags_Set(flagEnum, flagValue.ToLower()).Forget();
    }

    static async UniTask GameConfigFlags_Set(GameConfigFlags _flagEnum, string _flagValue)
    {
        try
        {
            if (_flagValue.Contains("t"))
                GameConfig.Flags.SetFlag(_flagEnum);
            else
                GameConfig.Flags.ClearFlag(_flagEnum);

            Log($"Set GameConfig Flag <color=#FFFFFF>{_flagEnum.ToString()}</color>:" +
                $" <color=#569cd6>{GameConfig.Flags.IsFlagSet(_flagEnum)}</color>\n");
        }
        catch (Exception _ex) { LogError($"{_ex}"); }
    }

    static async UniTask GameConfigFlags_List()
    {
        try
        {
            var arr     = EnumOps.GetAllValues<GameConfigFlags>();
            var names   = StrOps.AlignedLengths(arr.Select(x => x.ToString()).ToArray());

            var listStr = $"GameConfigFlags:";
            for (int i = 0; i < arr.Length; i++)
            {
                var flag    = arr[i];
                var length  = names[i];
                var val     = GameConfig.Flags.IsFlagSet(flag);
                listStr += $"\n    [<color=#b8d7a2>{i}</color>] <color=#FFFFFF>{length}</color>    : <color=#569cd6>{val}</color>";
            }
            Log($"{listStr}\n");
        }
        catch (Exception _ex) { Debug.LogError($"{_ex}"); }
    }

    static string CommandInfo_GameConfigFlag()
    {
        var name    = "gcf";
        var desc = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;

        return
        $"<color=#ff5a5a>\"{name}\"</color>\n"                                                                              +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <flag> <true-false></color>\n";
    }






    [Command("locale", "Edit language settings.")]
    public static void ProcessCommand_LocaleSet()
    {
        if (!CommandManager.TryParseNextArg_String(out string _code))
        {
            Log(CommandInfo_LocaleSet());
            LocaleConfig_List().Forget();
            return;
        }

        var localeAsset = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.GetLocale(new UnityEngine.Localization.LocaleIdentifier(_code));
        if (localeAsset == null)
        {
            LogError($"\nERROR: Invalid locale-code!\n");
            Log(CommandInfo_LocaleSet());
            LocaleConfig_List().Forget();
            return; 
        }

        LocaleSet(localeAsset).Forget();
    }

    static async UniTaskVoid LocaleSet(UnityEngine.Localization.Locale _locale)
    {
        try
        {
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = _locale;
            Log($"locale set to: <color=#FFFFFF>{_locale.LocaleName}</color>");
        }
        catch (Exception _ex) { LogError($"{_ex}"); }
    }

    static async UniTaskVoid LocaleConfig_List()
    {
        try
        {
            var locales = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales.ToArray();
            var uname   = locales.Select(x => x.LocaleName).ToArray();
            var code    = locales.Select(x => x.Identifier.Code).ToArray();
            var names   = uname.Select(x => x.ToString()).ToArray().AlignedLengths();
            var codes   = code.Select(x => x.ToString()).ToArray().AlignedLengths();

            var listStr = $"\nLocalizationSettings.AvailableLocales:";
            for (int i = 0; i < locales.Length; i++)
            {
                listStr += $"\n    [<color=#FFFFFF>{codes[i]}</color>] - <color=#FFFFFF>{names[i]}</color>";

                if (code[i] == UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code)
                    listStr += $"    [<color=#00FF00>SELECTED</color>]";
            }
            listStr += $"\n";
            Log($"{listStr}");
        }
        catch (Exception _ex) { Debug.LogError($"{_ex}"); }
    }

    static string CommandInfo_LocaleSet()
    {
        var name    = "locale";
        var currVal = $"{UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code}";
        var defVal  = $"{UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales.First().Identifier.Code}";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;


        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <locale-code></color>\n" +
        $"\nCultureInfo.CurrentCulture:\n"                                                                      +
        $"    <color=#b8d7a2>Name       </color>:    <color=#ff5a5a>{System.Globalization.CultureInfo.CurrentCulture.Name}</color>\n" +
        $"    <color=#b8d7a2>DisplayName</color>:    <color=#ff5a5a>{System.Globalization.CultureInfo.CurrentCulture.DisplayName}</color>\n" +
        $"    <color=#b8d7a2>EnglishName</color>:    <color=#ff5a5a>{System.Globalization.CultureInfo.CurrentCulture.EnglishName}</color>\n" +
        $"    <color=#b8d7a2>NativeName </color>:    <color=#ff5a5a>{System.Globalization.CultureInfo.CurrentCulture.NativeName}</color>\n";
    }






    [Command("locale_logErrors", "Allows the LocalizationManager to report errors.")]
    public static void ProcessCommand_LocaleLogErrors()
    {
        if (!CommandManager.AnyArgumentProvided())
        {
            Log(CommandInfo_LocaleLogErrors());
            return;
        }

        var state = CommandManager.Args[1][0] == 't' || CommandManager.Args[1][0] == '1';
        LocalizationManager.Instance.debugLogErrors = state;
        LocalizationManager.LogErrorOnMissingTranslation = state;

        Log($"locale_logErrors set to {state.Colored()}");
    }

    static string CommandInfo_LocaleLogErrors()
    {
        var name    = "locale_logErrors";
        var currVal = $"<color=#569cd6>{LocalizationManager.Instance.debugLogErrors.ToString()}</color>";
        var defVal  = $"{UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales.First().Identifier.Code}";
        var desc    = string.Empty;
        if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
            desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;


        return
        $"<color=#ff5a5a>\"{name}\" = \"{currVal}\"</color> ( def. \"{defVal}\" )\n"                                    +
        $" - {desc}\n"                                                                                                   +
        $" - Usage: <color=#FFFFFF>{name} <true-false></color>";
    }
    
    
    
    
    
    
    [Command("locale_next", "Switch to next locale.")]
    public static void ProcessCommand_LocaleNext()
    {
        LocaleNext().Forget();
    }

    static async UniTaskVoid LocaleNext()
    {
        try
        {
            if (LocalizationManager.Instance != null)
                LocalizationManager.Instance.IncrementLocale();

            Log($"locale set to: <color=#FFFFFF>{LocalizationSettings.SelectedLocale.LocaleName}</color>\n");
        }
        catch (Exception _ex) { LogError($"{_ex}"); }
    }




    [Command("log_toClipboard", "Copy Player.log to clipboard.")]
    public static void ProcCmd_LogToClipboard()
    {
        if (!GetLogFilePath(out var logPath)) 
            return;

        var contents = File.ReadAllText(logPath);
        contents = contents.StripRichTextTags();

        Ops.SetClipboardText(contents);
        Yippee($"Copied to clipboard: {logPath}");
    }

    static bool GetLogFilePath(out string _logPath)
    {
        bool CheckExists(string _path)
            => File.Exists(_path) || _path.PathExistsLong();

        _logPath = string.Empty;
        if (CheckExists(Application.consoleLogPath))
        {
            _logPath = Application.consoleLogPath;
            return true;
        }
        else LogWarning($"[WARNING] Path not found: {Application.consoleLogPath.QtClrd("#FF5A5A")}");
        
        var temp = Path.Combine("~/.config/unity3d", Application.companyName, Application.productName, "Player.log");
        if (CheckExists(temp))
        {
            _logPath = temp;
            return true;
        }
        else LogWarning($"[WARNING] Path not found: {temp.QtClrd("#FF5A5A")}");
        
        var temp2 = Path.Combine("/home/deck/.config/unity3d", Application.companyName, Application.productName, "Player.log");
        if (CheckExists(temp2))
        {
            _logPath = temp2;
            return true;
        }
        else LogWarning($"[WARNING] Path not found: {temp2.QtClrd("#FF5A5A")}");

        LogError($"[ERROR] Failed to locate Player.log");
        return false;
    }


    [Command("open_consoleLogPath", "Explore location of Player.log.")]
    public static void ProcCmd_OpenConsoleLogPath()
    {
        if (!GetLogFilePath(out var logPath))
            return;

        var fileLocation = logPath.GetDirectoryName();
        Log<DebugConsole>($"Opening Application.consoleLogPath file path in explorer:\n    {fileLocation.Qt().Clrd("#FF5A5A")}");
        Application.OpenURL($"file:///{fileLocation.AsShortPath()}");
    }





    [Command("open_dataPath", "Explore Application.dataPath")]
    public static void ProcCmd_OpenDataPath()
    {

        var fileLocation = Application.dataPath.GetDirectoryName();
        Log<DebugConsole>($"Opening Application.dataPath file path in explorer:\n    {fileLocation.Qt().Clrd("#FF5A5A")}");
        Application.OpenURL($"file:///{fileLocation.AsShortPath()}");
    }


    [Command("open_pDataPath", "Explore Application.persistentDataPath")]
    public static void ProcCmd_OpenPersistentDataPath()
    {

        var fileLocation = Application.persistentDataPath.GetDirectoryName();
        Log<DebugConsole>($"Opening Application.persistentDataPath file path in explorer:\n    {fileLocation.Qt().Clrd("#FF5A5A")}");
        Application.OpenURL($"file:///{fileLocation.AsShortPath()}");
    }


    [Command("open_tempCachePath", "Explore Application.temporaryCachePath")]
    public static void ProcCmd_OpenTempCachePath()
    {

        var fileLocation = Application.temporaryCachePath.GetDirectoryName();
        Log<DebugConsole>($"Opening Application.temporaryCachePath file path in explorer:\n    {fileLocation.Qt().Clrd("#FF5A5A")}");
        Application.OpenURL($"file:///{fileLocation.AsShortPath()}");
    }





    [Command("mixervol", "Sets the volume (db) of a given mixer.")]
    public static void ProcessCommand_SetMixerVolume()
    {
        //----------------------------------------------------------------------------------------------------------------------------------
        string CommandInfo()
        {
            var name    = "mixervol";
            var desc = string.Empty;
            if (CommandManager.Commands.TryGetValue(name, out var methodInfo))
                desc = methodInfo.GetCustomAttribute<CommandAttribute>().Description;


            return
            $"<color=#ff5a5a>\"{name}\"</color>\n" +
            $" - {desc}\n" +
            $" - Usage: <color=#FFFFFF>{name} <name> <float></color>";
        }
        //----------------------------------------------------------------------------------------------------------------------------------

        if (!CommandManager.TryParseNextArg_String(out string name))
        {
            Log(CommandInfo());
            MixerExposedParams_List();
            return;
        }

        if (!CommandManager.TryParseNextArg_Float(out float value))
        {
            LogError($"\nERROR: Invalid float!\n");
            Log(CommandInfo());
            MixerExposedParams_List();
            return;
        }

        SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat(name, value);
        Log($"{name} set to {value.Colored()}");
    }

    static void MixerExposedParams_List()
    {
        try
        {
            var array           = SFXSourcePool.Instance.ExposedParameters;
            var qtArray         = array.Select(x => $"\"{x}\"").ToArray();
            var arrayAlgn       = qtArray.Select(x => x.ToString()).ToArray().AlignedLengths();
            var listStr         = $"\nAudio Mixer Exposed Parameters:";
            for (int i = 0; i < array.Length; i++)
            {
                var name = arrayAlgn[i];
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat(array[i], out var dbVal);
                listStr += $"\n  {name.Clrd(ColorOps.SourceRed)}: {dbVal.Colored()}";
                if (name.ToLowerInvariant().Contains(".volume"))
                    listStr += $"dB    (linear: {SFXSourcePool.DbToLinear(dbVal).Colored()})";
            }
            listStr += $"\n";
            Log($"{listStr}");
        }
        catch (Exception _ex) { Debug.LogError($"{_ex}"); }
    }
    //----------------------------------------------------------------------------------------------------------------------------------


    [Command("FoldedLogTest", "")]
    public static void FoldedLogTestB()
    {
        FoldedLogTestB_Async().Forget();
    }
    static async UniTaskVoid FoldedLogTestB_Async()
    {
        for (int i = 0; i < 500; i++)
        {
            FoldedLog<DebugConsole>($"CIGARETTES");
            await UniTask.Yield();
        }
    }
    #endregion // Debug Console
}

}
