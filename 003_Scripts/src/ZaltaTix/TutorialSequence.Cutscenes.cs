using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using BraleDor;
using LocalizationManagerRuntime;
using MyBox;
using TMPro;
using UnityEngine;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using UnityEngine.Rendering.RenderGraphModule;
#endif
using VInspector;
using XtraOps;
using static XtraOps.StrOps;
using Random = UnityEngine.Random;

namespace ZaltaTix
{
	public partial class TutorialSequence : MonoBehaviour, IForceInitialize
	{
		[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
		public class CutsceneAttribute : Attribute
		{
			public string Name { get; }
			public string Description { get; }

			public CutsceneAttribute(string name, string description = "")
			{
				Name = name;
				Description = description;
			}
		}

		private static readonly Dictionary<string, MethodInfo> cutscenes = new();

		[Command("cutscn_play", "Play cutscene by index.")]
		private static void ProcessCommand_CutScenePlay()
		{
			string CommandInfo()
			{
				const string CMD = "cutscn_play";

				CommandManager.TryGetCommandDesc(CMD, out string desc);

				string colored1 = "<color=#ff5a5a>\"" + CMD + "\"</color>";
				string formatted = colored1 + "\n - " + desc + "\n - Usage: <color=#FFFFFF>" + CMD + " <index></color>\n";

				return formatted;
			}

			if (!CommandManager.AnyArgumentProvided())
			{
				DebugConsole.Log(CommandInfo());
				PrintCutsceneList();
				return;
			}

			if (!CommandManager.TryParseNextArg_Int(out int cutsceneIdx))
			{
				const string ERR = "\nERROR: Invalid cutscene index!\n";
				DebugConsole.LogError(ERR);
				DebugConsole.Log(CommandInfo());
				PrintCutsceneList();
				return;
			}

			KeyValuePair<string, MethodInfo>[] cs = cutscenes.ToArray();

			if (cs.IsIndexValid(cutsceneIdx) is false)
			{
				const string ERR = "\nERROR: Cutscene index is out of bounds!\n";
				DebugConsole.LogError(ERR);
				DebugConsole.Log(CommandInfo());
				PrintCutsceneList();
				return;
			}

			// Actually call it...
			cs[cutsceneIdx].Value.Invoke(null, null);
		}

		private static void PrintCutsceneList()
		{
			DebugConsole.Log($"Available Cutscenes: ({cutscenes.Count.Colored()})\n");

			List<string> names = new();
			List<string> descs = new();
			foreach (var kvp in cutscenes)
			{
				CutsceneAttribute attrib = kvp.Value.GetCustomAttribute<CutsceneAttribute>();

				names.Add(attrib.Name);
				descs.Add(attrib.Description);
			}

			StringBuilder processed = new();
			string[] pNames = names.ToArray().AlignedLengths(); // Align names so descriptions start on the same X line.

			for (int i = 0; i < names.Count; ++i)
			{
				processed.Append("  [" + Colored(i) + "]" + " " + "<color=#FFFFFF>" + pNames[i] + "</color>" + ":" + "  " + descs[i] + "\n");
			}


			DebugConsole.Log(processed.ToString());
		}
		
		[Command("cutscn_flags", "Inspect/Reset flags for cutscenes in case they only play once.")]
		private static void ProcCmd_CutSceneFlags()
		{
			string CommandInfo()
			{
				const string CMD = "cutscn_flags";

				CommandManager.TryGetCommandDesc(CMD, out string desc);

				string colored1 = "<color=#ff5a5a>\"" + CMD + "\"</color>";
				string formatted = colored1 + "\n - " + desc + "\n - Usage: <color=#FFFFFF>" + CMD + " <*clear></color>\n";

				return formatted;
			}
			
			if (!CommandManager.TryParseNextArg_String(out string opt))
			{
				DebugConsole.Log(CommandInfo());
				CutSceneFlags_List();
				return;
			}

			opt = opt.ToLowerInvariant();
			if (opt is not "clear")
			{
				DebugConsole.Log(CommandInfo());
				CutSceneFlags_List();
				return;
			}

			const bool CLEAR = false;
			if (Instance)
			{
				Instance.d_noWelcome = CLEAR;
			}
			
			s_EventFlag_TutorialPassed = CLEAR;
			s_EventFlag_WelcomeDialogue = CLEAR;
			s_EventFlag_DeckCutDialogue = CLEAR;
			s_EventFlag_CutShuffleDialogue = CLEAR;
			s_EventFlag_CardCountDialogue = CLEAR;
			s_EventFlag_PityIntroDialogue = CLEAR;
			s_EventFlag_SirenDialogue = CLEAR;
			s_EventFlag_LowBatteryDialogue = CLEAR;
			s_EventFlag_LostFocusDialogue = CLEAR;
			s_EventFlag_FinalGambitDialogue = CLEAR;
			s_EventFlag_PlayerDefeatDialogue = CLEAR;
			s_EventFlag_PlayerDefeatAcceptExposition = CLEAR;
			s_EventFlag_PlayerDefeatRefuseExposition = CLEAR;

			if (Instance)
			{
				Instance.EventFlag_HatchetOnHost = CLEAR;
				Instance.EventFlag_SpyglassOnHost = CLEAR;
			}
			
			DebugConsole.Log<TutorialSequence>("Cutscene flags cleared.");
			CutSceneFlags_List();
		}


		private static void CutSceneFlags_List()
		{
			string[] flags =
			{
				$"{nameof(d_noWelcome)}: {(Instance ? Instance.d_noWelcome.Colored() : false.Colored())}",
				$"{nameof(s_EventFlag_TutorialPassed)}: {s_EventFlag_TutorialPassed.Colored()}",
				$"{nameof(s_EventFlag_WelcomeDialogue)}: {s_EventFlag_WelcomeDialogue.Colored()}",
				$"{nameof(s_EventFlag_DeckCutDialogue)}: {s_EventFlag_DeckCutDialogue.Colored()}",
				$"{nameof(s_EventFlag_CutShuffleDialogue)}: {s_EventFlag_CutShuffleDialogue.Colored()}",
				$"{nameof(s_EventFlag_CardCountDialogue)}: {s_EventFlag_CardCountDialogue.Colored()}",
				$"{nameof(s_EventFlag_PityIntroDialogue)}: {s_EventFlag_PityIntroDialogue.Colored()}",
				$"{nameof(s_EventFlag_SirenDialogue)}: {s_EventFlag_SirenDialogue.Colored()}",
				$"{nameof(s_EventFlag_LowBatteryDialogue)}: {s_EventFlag_LowBatteryDialogue.Colored()}",
				$"{nameof(s_EventFlag_LostFocusDialogue)}: {s_EventFlag_LostFocusDialogue.Colored()}",
				$"{nameof(EventFlag_HatchetOnHost)}: {(Instance ? Instance.EventFlag_HatchetOnHost.Colored() : false.Colored())}",
				$"{nameof(EventFlag_SpyglassOnHost)}: {(Instance ? Instance.EventFlag_SpyglassOnHost.Colored() : false.Colored())}",
				$"{nameof(s_EventFlag_FinalGambitDialogue)}: {s_EventFlag_FinalGambitDialogue.Colored()}",
				$"{nameof(s_EventFlag_PlayerDefeatDialogue)}: {s_EventFlag_PlayerDefeatDialogue.Colored()}",
				$"{nameof(s_EventFlag_PlayerDefeatAcceptExposition)}: {s_EventFlag_PlayerDefeatAcceptExposition.Colored()}",
				$"{nameof(s_EventFlag_PlayerDefeatRefuseExposition)}: {s_EventFlag_PlayerDefeatRefuseExposition.Colored()}",
			};
			DebugConsole.PrintStringList(flags, "Cutscene Flags");
		}




		[Command("story_skipopening", "The Host deals the cards immediately.")]
		public static void ProcCmd_StorySkipOpening()
		{
			string CommandInfo()
			{
				const string STORY_SKIPOPENING = nameof(story_skipopening);
				const string CHanged = "False";
				
				CommandManager.TryGetCommandDesc(STORY_SKIPOPENING, out string desc);

				string colored1 = "<color=#ff5a5a>\"" + STORY_SKIPOPENING + "\" = \"" + Colored(Instance.story_skipopening);
				string formatted = colored1 + "\"</color>" + " ( def. " + "\"" + CHanged + "\" )" + "\n - " + desc + "\n - Usage: " + Clrd(STORY_SKIPOPENING + " <true-false>", Color.white);

				return formatted;
			}

			if (!CommandManager.AnyArgumentProvided())
			{
				DebugConsole.Log(CommandInfo());
				return;
			}

			CommandManager.TryParseNextArg_String(out var input);
			bool b = input[0] == '1' || input[0] == 't';
			Instance.story_skipopening = b;

			s_EventFlag_TutorialPassed = b;
			DebugConsole.Log<TutorialSequence>("story_skipopening set to " + b.Colored());
		}

		[Command("story_noWelcome", "The Host will not welcome the player.")]
		private static void ProcCmd_StoryNoWelcome()
		{
			string CommandInfo()
			{
				const string STORY_NOWELCOME = "story_noWelcome";
				string changed = "" + Instance.d_noWelcome;
				string FALSE = "" + false;
				
				CommandManager.TryGetCommandDesc(STORY_NOWELCOME, out string desc);

				string hexedRed = "#FF5A5A";
				string colored1 = Clrd(Qt(STORY_NOWELCOME), hexedRed) + " = " + Clrd(Qt(changed), hexedRed);
				string hexedFalse = Clrd(Qt(FALSE), hexedRed);
				string formatted = colored1 + " ( def. " + hexedFalse + " )" + "\n - " + desc + "\n - Usage: <color=#FFFFFF>" + STORY_NOWELCOME + " <true-false></color>\n";

				return formatted;
			}

			if (Instance == null)
			{
				DebugConsole.Log<TutorialSequence>("[ERROR] No instance assigned!");
				return;
			}

			if (!CommandManager.AnyArgumentProvided())
			{
				DebugConsole.Log(CommandInfo());
				return;
			}

			if (!CommandManager.TryParseNextArg_Bool(out bool noWelcome))
			{
				Instance.d_noWelcome = false;
				return;
			}

			Instance.d_noWelcome = noWelcome;
			DebugConsole.Log<TutorialSequence>("story_noWelcome set to " + Instance.d_noWelcome.Colored());
		}

		private void Log(string _message, GameObject _context = null)
		{
			if (!debugLog)
			{
				return;
			}

			DebugConsole.Log(this.GetType(), _message, _context ?? gameObject);
		}

		public void SetAllVeteranFlags(bool _state)
		{
			s_EventFlag_WelcomeDialogue = _state;
			s_EventFlag_DeckCutDialogue = _state;
			s_EventFlag_CutShuffleDialogue = _state;
			s_EventFlag_CardCountDialogue = _state;
			s_EventFlag_SirenDialogue = _state;
			s_EventFlag_PlayerDefeatDialogue = _state;
		}

		[SerializeField] private bool forceInitialize = true;
		[SerializeField] private string ongoingSequence = string.Empty;
		private BraleDor.UtilityType HeldUtilityType_i = BraleDor.UtilityType.X_None;

		// Cutscene vars
		[SerializeField] private Lowk LK_StartupNotif_PityModeUnlocked = new() { TableName = "UI Text", EntryKeyName = "StartupNotif.PityModeUnlocked" };
		[SerializeField] private Lowk LK_StartupNotif_DevilsDenUnlocked = new() { TableName = "UI Text", EntryKeyName = "StartupNotif.DevilsDenUnlocked" };
		[SerializeField] private Lowk LK_StartupNotif_PityModeLvIncrease = new() { TableName = "UI Text", EntryKeyName = "StartupNotif.PityModeLvIncrease" };
		[SerializeField] private Lowk LK_ScoreCounter_Bonus = new() { TableName = "UI Text", EntryKeyName = "ScoreCounter.Bonus" };
		[SerializeField] private Lowk LK_UI_PromptContinue = new() { TableName = "UI Text", EntryKeyName = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n<color=#00000000>InputGlyph.Use</color> Continue" };
		[SerializeField] private bool useRetailVictorySeq = true;
		[SerializeField] private  string HostGIName = "(GenericInteractable) Attack The Host";
		[SerializeField] private Lowk[] LK_Solo_EndingText_Victory = new Lowk[]
		{
			new() {TableName = "UI Text", EntryKeyName = "Solo.EndingText.Victory_1"},
			new() {TableName = "UI Text", EntryKeyName = "Solo.EndingText.Victory_2"},
			new() {TableName = "UI Text", EntryKeyName = "Solo.EndingText.Victory_3"},
		};
		[SerializeField, MinMaxRange(0f, 1024f)] private RangedFloat renderFogMinMaxxing = new(1f, 128f);

		// Dithering sprites/shader
		private float i_ditherSpread = 0.0200f;
		private int i_ditheringColorResolution = 32;
		private Vector4 i_ditheringSubtractAdd = new Vector4(2f, 1f, 1f, 0f);
		private Vector3 i_mainLightRotation = new Vector3(190f, 210f, 0f);

		// Intro:
		[SerializeField] private string promptContinueText = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n<color=#00000000>InputGlyph.Use</color> Continue";
		[SerializeField] private float pityModeLevelScale = 1.0000f;
		[SerializeField] private float triggerRadius = 0.1f;
		[SerializeField] private Lowk LK_Solo_Pity_Intro_HostLine_1 = new() { TableName = "Dialogue Text", EntryKeyName = "Solo.Pity.Intro.HostLine_1" };
		[SerializeField] private Lowk LK_Solo_Pity_Intro_HostLine_2 = new() { TableName = "Dialogue Text", EntryKeyName = "Solo.Pity.Intro.HostLine_2" };
		[SerializeField] private Lowk LK_Solo_Pity_Intro_HostLine_3 = new() { TableName = "Dialogue Text", EntryKeyName = "Solo.Pity.Intro.HostLine_3" };
		[SerializeField] private Lowk LK_Solo_Pity_Intro_HostLine_4 = new() { TableName = "Dialogue Text", EntryKeyName = "Solo.Pity.Intro.HostLine_4" };
		[SerializeField] private Vector3 tableDeck_LookFromPoint = new Vector3(-0.10f, 0.15f, 0.1f);
		[SerializeField, Tooltip("Distance between each card stack when cut.")]
		private float stackSpread = 0.125f;
		[SerializeField] private float stackLiftHeight = 0.05f;
		[SerializeField] private int shuffleTimeout = 45;

		// Event - Siren
		[SerializeField] private float triggerSirenAtBurnedCardRatio = 0.66666666f;
		// Event - Low Battery
		[SerializeField, Range(0f, 1f)] private float lowBatteryLevel = 0.20f;
		[SerializeField] private float triggerLowBatterySeqAtBurnedCardRatio = 0.16666666f;

		// Lost Focus Event
		[SerializeField] private int lostFocusTriggerTime = 5;
		[SerializeField] private int lostFocusMaxTime = 7;
		[SerializeField, Range(0f, 1f)] private float lostFocus_minBurnedCardRatio = 0.125f;
		[SerializeField, Range(0f, 1f)] private float lostFocus_maxBurnedCardRatio = 0.857142857f;
		[SerializeField] private  Lowk LK_Dialogue_Host_PlayerLostFocus_1 = new()  {TableName="Dialogue Text", EntryKeyName = "Host.PlayerLostFocus_1"};
		[SerializeField] private  Lowk LK_Dialogue_Host_PlayerLostFocus_2 = new()  {TableName="Dialogue Text", EntryKeyName = "Host.PlayerLostFocus_2"};
		[SerializeField] private  Lowk LK_Dialogue_Host_PlayerLostFocus_3 = new()  {TableName="Dialogue Text", EntryKeyName = "Host.PlayerLostFocus_3"};
		// Event - Utility Item on Host Sequence
		[ShowInInspector, SerializeField] private static  List<UIScoreCounter.DepositInfo>  s_NotifUtilityCreditsScoreDepositBuffer = new( );
		[SerializeField] private  Lowk LK_InspectText_Utility_HatchetOnHost = new()  {TableName="Inspection Text", EntryKeyName = "InspectText.Utility.HatchetOnHost"};
		[SerializeField] private  Lowk LK_Dialogue_Host_SpyglassOnHost_1 = new()  {TableName="Dialogue Text", EntryKeyName = "Host.SpyglassOnHost_1"};
		[SerializeField] private  Lowk LK_Dialogue_Host_SpyglassOnHost_2 = new()  {TableName="Dialogue Text", EntryKeyName = "Host.SpyglassOnHost_2"};
		[SerializeField] private  Lowk LK_InspectText_Utility_SpyglassOnHost = new()  {TableName="Inspection Text", EntryKeyName = "InspectText.Utility.SpyglassOnHost"};

		// Event - Final Gambit
		[SerializeField] private int triggerFinalPhaseMusicAtRemainingPlayerCardCount = 4;
		[SerializeField] private float sirenFinalPhaseVolume = 0.35f;

		// Event - Audience has finished betting and is starting tower-falling sequence.
		[SerializeField] private float pds_oppTowerFallStartTime = 5f;

		// Event - Player Defeat
		[SerializeField] private Lowk[] LK_Solo_EndingText_DefeatAccept = new Lowk[]
		{
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatAccept_1" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatAccept_2" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatAccept_3" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatAccept_4" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatAccept_5" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatAccept_6" },
		};
		[SerializeField] private Lowk[] LK_Solo_EndingText_DefeatRefuse = new Lowk[]
		{
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatRefuse_1" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatRefuse_2" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatRefuse_3" },
			new() { TableName = "UI Text", EntryKeyName = "Solo.EndingText.DefeatRefuse_4" },
		};

		[SerializeField] private int textGlyphSize = 175;
		private string c_localeCode = string.Empty;

		// Localization strings
		[SerializeField] private Lowk LK_DoubleDown_Single  = new() {TableName="Help Text", EntryKeyName="SINGLE!"};
		[SerializeField] private Lowk LK_DoubleDown_Double  = new() {TableName="Help Text", EntryKeyName="DOUBLE!"};
		[SerializeField] private Lowk LK_DoubleDown_Jackpot = new() {TableName="Help Text", EntryKeyName="JACKPOT!"};
		[SerializeField] private Lowk LK_DoubleDown_Bust    = new() {TableName="Help Text", EntryKeyName="BUST!"};
		[SerializeField] private Lowk LK_DoubleDown_Redraw  = new() {TableName="Help Text", EntryKeyName="REDRAW!"};

		public static bool s_EventFlag_WelcomeDialogue     = false;
		public static bool s_EventFlag_PityIntroDialogue   = false;
		public static bool s_EventFlag_DeckCutDialogue     = false;
		public static bool s_EventFlag_CutShuffleDialogue  = false;
		public static bool s_EventFlag_CardCountDialogue   = false;
		public static bool s_EventFlag_SirenDialogue       = false;
		[Foldout("Event - Low Battery")] public static bool s_EventFlag_LowBatteryDialogue  = false;
		[Foldout("Lost Focus Sequence")] public static bool s_EventFlag_LostFocusDialogue   = false;
		[Foldout("Final Gambit Sequence")] public static bool s_EventFlag_FinalGambitDialogue = false;
		public static bool s_EventFlag_PlayerDefeatDialogue = false;
		public static bool s_EventFlag_PlayerDefeatAcceptExposition = false;
		public static bool s_EventFlag_PlayerDefeatRefuseExposition = false;

		[Foldout("DEBUG OPTIONS:"), SerializeField] private bool debugLog = true;


#if DECOMPILED_STUB // Left out: an unused decompiler stub of an iterator (no MoveNext/Current/Reset); it cannot compile.
		private sealed partial class gc : IEnumerator<object>, IEnumerator, IDisposable
		{
			private int bcy;
			private object bcz;
			public TutorialSequence bda;
			private float bdb;
			private float bdc;
			private float bdd;
			private float bde;
			private AudioSource bdf;
			private float bdg;
			private int bdh;

			[DebuggerHidden]
			public gc(int a)
			{
				this.bcy = a;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
			}
		}
#endif

		private sealed class fx : IEnumerator<object>, IEnumerator, IDisposable
		{
			private int state;
			private object current;
			private ushort waitedTicks;

			[DebuggerHidden]
			public fx(int a)
			{
				state = a;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
			}

			bool IEnumerator.MoveNext()
			{
				switch (state)
				{
					case 0:
						state = -1;
						if (GameConfig.Flags.IsFlagSet(GameConfigFlags.TutorialPassed)) // Cutscene flag default indicator.
						{
							return false;
						}

						string s = string.Empty;
						if (Ops.TryGetLaunchArg("+connect_lobby", out s))
						{
							waitedTicks = 0;
							return WaitForLobby(1);
						}

						if (Ops.TryGetLaunchArg("-mp_joinSteamLobby", out s))
						{
							waitedTicks = 0;
							return WaitForLobby(2);
						}

						return YieldFinalTick();
					case 1:
					case 2:
						int resumeState = state;
						state = -1;
						waitedTicks = (ushort)(waitedTicks + 1);
						return WaitForLobby(resumeState);
					case 3:
						state = -1;
						return false;
					default:
						return false;
				}
			}

			private bool WaitForLobby(int resumeState)
			{
				if (waitedTicks < 250)
				{
					if (GameConfig.Flags.IsFlagSet(GameConfigFlags.TutorialPassed)) // Cutscene flag default indicator.
					{
						return false;
					}

					current = YieldOps.FixedUpdate;
					state = resumeState;
					return true;
				}

				return YieldFinalTick();
			}

			private bool YieldFinalTick()
			{
				current = YieldOps.FixedUpdate;
				state = 3;
				return true;
			}

			object IEnumerator<object>.Current
			{
				[DebuggerHidden]
				get { return current; }
			}

			[DebuggerHidden]
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get { return current; }
			}
		}
	}
}
