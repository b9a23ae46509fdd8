using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VInspector;
using XtraOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using XtraOps.UI;
#endif
using Math = System.Math;

using ResultEnum = Steamworks.Result;
#if UNRESOLVED_USINGS
using MemberPerm = DalmeTia.PlayerPermissions;
#endif
using Image = UnityEngine.UI.Image;
using Member = Steamworks.Friend;

namespace DalmeTia
{
	public class UIPauseMenu : MonoBehaviour
	{
		[SerializeField] private bool allowExitGame = false;

		public bool AllowPauseMenu
		{
			get => allowExitGame;
			set
			{
				allowExitGame = value;
			}
		}

		[SerializeField] private bool tutorialMode = false;
		public bool TutorialMode
		{
			get => tutorialMode;
			set
			{
				tutorialMode = value;
			}
		}

		[Foldout("Button Config")]
		private bool fo_bc;
		[SerializeField]
		private Canvas exitGameUI;
		[SerializeField]
		private Button restartGameButton;
		[SerializeField]
		private Color buttonDefaultColor;
		[SerializeField]
		private Image exitGameButtonImage1;
		[SerializeField]
		private Image exitGameButtonImage2;
		[SerializeField]
		private LocalizationManagerRuntime.Lowk LK_UIText_Exit = new LocalizationManagerRuntime.Lowk
		{
			TableName = "UI Text",
			EntryKeyName = "EXIT",
		};
		[SerializeField]
		private TextMeshProUGUI exitGameButtonText;
		[SerializeField]
		private float exitTimeSec = 3;
		[EndFoldout]
		private bool efo_bc;

		[Foldout("Slider Config")]
		private bool fo_sc;
		[SerializeField]
		private Slider exitGameSlider;
		[SerializeField]
		private Color sliderDefaultColor;
		[SerializeField]
		private Color sliderDefaultColor_Background;
		[SerializeField]
		private Image sliderFill;
		[SerializeField]
		private Image sliderBackground;
		[SerializeField]
		private Image sliderWindow;
		[EndFoldout]
		private bool efo_sc;

		[SerializeField]
		private AudioSFXSource sfxResetGame;

		[ReadOnly]
		[SerializeField]
		private bool ongoingRestartTask = false;

		private Color buttonRGBA;
		private Color sliderRGBA;

		private void Start()
		{
			buttonDefaultColor = exitGameButtonImage1.color;
			sliderDefaultColor = sliderFill.color;
			sliderDefaultColor_Background = sliderBackground.color;

			buttonRGBA = buttonDefaultColor;
			sliderRGBA = sliderDefaultColor;

			HandleShader_OldFilm(0, 1);

			SetUIActive(false);
			exitGameUI.gameObject.SetActive(true);
		}

		public void RestartGame_StartTask()
		{
			RestartGame_Task().Forget();
		}
		private async UniTask RestartGame_Task()
		{
			if (!allowExitGame)
			{
				return;
			}

			if (tutorialMode)
			{
				return;
			}

			ongoingRestartTask = true;
			SetUIActive(true);
			exitGameSlider.value = 0;
			await sfxResetGame.AudioSFX.LoadAudioClip_Async();
			sfxResetGame.Playback();

			while (exitGameSlider.value < exitGameSlider.maxValue)
			{
				if ((!ongoingRestartTask) || (!this.enabled))
				{
					return;
				}

				AdvanceProgressBar();
				await UniTask.Yield();
			}

			RestartGame().Forget();
		}

		private void AdvanceProgressBar()
		{
			exitGameSlider.value += 1 / (exitTimeSec * (1 / Time.deltaTime));
			LerpUIAlpha(1);

			SetButtonRGB(Color.Lerp(buttonDefaultColor, Color.red, exitGameSlider.value));
			SetSliderRGB(Color.Lerp(sliderDefaultColor, Color.red, exitGameSlider.value));
			HandleShader_OldFilm(exitGameSlider.value);
		}

		public void RestartGame_Canceled()
		{
			if (tutorialMode)
			{
				return;
			}
			SetUIActive(false);
			if (!IsCursorNearby)
			{
				SetUIAlpha(0);
			}
			exitGameSlider.value = 0;
			ongoingRestartTask = false;

			HandleShader_OldFilm(0);

			if (sfxResetGame.TryGetAudioSource(out AudioSource audioSrc))
			{
				audioSrc.Stop();
			}
		}

		public async UniTaskVoid RestartGame()
		{
			HandleShader_OldFilm(1, 0);

			string errorScenePath = ConnectionApprovalHandler.Instance.ErrorScenePath;

			bool wasLocalClientAlive = GameLogic.Instance.IsLocalClientAlive;
			bool hadTeammate =
				GameLogic.Instance.LocalClientAIPlayer.GetAllyAIPlayers().Length > 1;
			bool wasHost = GameLogic.Instance.GameSet;

			if (wasHost)
			{
				Ops.SceneLoadClean(0);
				return;
			}

			UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ClientLeftRoom);

			NetworkCustomUtilities.Instance.NetworkManager.Shutdown();
			while (NetworkOps.IsNetworkActive(false))
			{
				await UniTask.Yield();
			}

			UIMenuError.DCReasons reason = UIMenuError.DCReasons.ErrorGeneral;
			if ((!hadTeammate) && wasLocalClientAlive)
			{
				reason = UIMenuError.DCReasons.ClientQuit_FFA_Alive;
			}
			else if ((!hadTeammate) && (!wasLocalClientAlive))
			{
				reason = UIMenuError.DCReasons.ClientQuit_FFA_Dead;
			}
			else if (hadTeammate && (wasLocalClientAlive))
			{
				reason = UIMenuError.DCReasons.ClientQuit_Team_Alive;
			}
			else if (hadTeammate && (!wasLocalClientAlive))
			{
				reason = UIMenuError.DCReasons.ClientQuit_Team_Dead;
			}
			UIMenuError.SetDisconnectReason(reason);

			Ops.SceneLoadClean(errorScenePath);
		}

		public void SetButtonRGB(Color _color)
		{
			_color.a = buttonAlpha;
			exitGameButtonImage1.color = _color;
			exitGameButtonImage2.color = _color;
		}
		public void SetButtonAlpha(float _value)
		{
			buttonAlpha = MathOps.Clamp01(_value);
			SetButtonRGB(buttonRGBA);
		}

		public void SetSliderRGB(Color _color)
		{
			_color.a = sliderAlpha;
			sliderFill.color = _color;
			sliderWindow.color = _color;

			exitGameButtonText.color = _color;
		}
		public void SetSliderAlpha(float _value)
		{
			sliderAlpha = MathOps.Clamp01(_value);
			SetSliderRGB(sliderRGBA);
			sliderBackground.color = new Color(
				sliderDefaultColor_Background.r,
				sliderDefaultColor_Background.g,
				sliderDefaultColor_Background.b,
				_value);

			string exitString = LK_UIText_Exit.GetLocalizedString();
			string exitStringInput = "<color=#00000000>InputGlyph.Start</color>" + " " + exitString;
			exitGameButtonText.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(
				exitStringInput, CameraController.Instance.InputActionGlyphsTable);
		}

		public void SetUIAlpha(float _value)
		{
			if (_value < 0.01f)
			{
				_value = 0;
			}
			if (_value > 0.99f)
			{
				_value = 1;
			}
			_value = MathOps.Clamp01(_value);
			SetButtonAlpha(_value);
			SetSliderAlpha(_value);

			if (_value == 0)
			{
				SetUIActive(false);
			}
			else
			{
				SetUIActive(true);
			}
		}
		private float buttonAlpha = 1;
		private float sliderAlpha = 1;
		[SerializeField] private float UIFadeLerpSpeed = 0.125f;
		private void LerpUIAlpha(float _targetAmount)
		{
			SetUIAlpha(Mathf.Lerp(buttonAlpha, _targetAmount, UIFadeLerpSpeed));
		}

		private void SetUIActive(bool _state)
		{
			exitGameButtonImage1.gameObject.SetActive(_state);

			exitGameSlider.gameObject.SetActive(_state);
			sliderWindow.gameObject.SetActive(_state);
		}



		private void HandleShader_OldFilm(float _intensity, float _contrast = 1)
		{
		}



		private bool IsCursorNearby
		{
			get
			{
				return
					IsPointInsideScreenRect(
						CameraController.Instance.Input_CursorPosition,
						RectOps.Scale(nearbyBoundsRect, exitGameUI.scaleFactor, new Vector2()));
			}
		}

		private void WhenCursorIsNearby()
		{
			if ((!allowExitGame) || tutorialMode)
			{
				return;
			}

			var currentInputDevType = InputOps.TryGetCurrentInputDeviceType();
			if ((currentInputDevType != XtraOps.InputDeviceType.Mouse) &&
				(currentInputDevType != XtraOps.InputDeviceType.Touch))
			{
				return;
			}

			if (this.ongoingRestartTask)
			{
				return;
			}
			if (IsCursorNearby)
			{
				LerpUIAlpha(nearbyFadeInAmount);
			}
			else
			{
				LerpUIAlpha(0);
			}
		}

		public static bool IsPointInsideScreenRect(Vector2 _point, Rect _rect)
		{
			float min_x = Math.Min(_rect.xMin, _rect.xMax);
			float max_x = Math.Max(_rect.xMin, _rect.xMax);

			float min_y = Math.Min(_rect.yMin, _rect.yMax);
			float max_y = Math.Max(_rect.yMin, _rect.yMax);

			return
				(_point.x >= min_x) &&
				(_point.x <= max_x) &&
				(_point.y >= min_y) &&
				(_point.y <= max_y);
		}

		[SerializeField] private Rect nearbyBoundsRect;
		[SerializeField] private float nearbyFadeInAmount;



		private void Update()
		{
			WhenCursorIsNearby();
		}
	}
}
