/*
 * Shows a hold-to-exit prompt that fills a slider over about exitTimeSec seconds, tints the button
 * and slider toward red and ramps an old-film post effect, then reloads scene 0 once the slider
 * reaches its maximum. RestartGame_StartTask begins the run and RestartGame_Canceled stops it;
 * both share ongoingRestartTask, which the per-frame loop checks before each step. Separately,
 * Update fades the UI toward nearbyFadeInAmount while a keyboard or mouse cursor is inside
 * nearbyBoundsRect, and toward zero otherwise, unless a restart is running. Alpha is stored apart
 * from colour and reapplied over any RGB given to the setters.
 */
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Localization;
using RetroLookPro.URP;
using XtraOps;
using static XtraOps.InputOps;
using static XtraOps.RectOps;
using VInspector;

namespace ZaltaTix
{
	public class ExitGameController : MonoBehaviour
	{
		#region Editor Accessible Variables

		[SerializeField] private bool allowExitGame;
		[SerializeField, Tooltip("Prevents the start button from messing with the UI while the tutorial prompt is trying to show it.")] private bool tutorialMode;

		[Foldout("Button Config")] private bool fo_bc;
		[SerializeField] private Canvas exitGameUI;
		[SerializeField] private Button restartGameButton;
		[SerializeField] private float exitTimeSec = 3;
		[SerializeField] private float UIFadeLerpSpeed = 0.125f;
		[SerializeField] private Color buttonDefaultColor;
		[SerializeField] private Image exitGameButtonImage1;
		[SerializeField] private Image exitGameButtonImage2;
		[SerializeField] private TextMeshProUGUI exitGameButtonText;
		[EndFoldout] private bool efo_bc;

		[Foldout("Slider Config")] private bool fo_sc;
		[SerializeField] private Slider exitGameSlider;
		[SerializeField] private Color sliderDefaultColor;
		[SerializeField] private Color sliderDefaultColor_Background;
		[SerializeField] private Image sliderFill;
		[SerializeField] private Image sliderBackground;
		[SerializeField] private Image sliderWindow;
		[EndFoldout] private bool efo_sc;

		[SerializeField] private AudioSFXSource sfxResetGame;

		/// <summary>
		/// Set true when a run starts and false on cancel; the restart loop exits on the frame it
		/// sees false.
		/// </summary>
		[ReadOnly, SerializeField] private bool ongoingRestartTask;

		/// <summary>
		/// buttonAlpha is also the start value for LerpUIAlpha, so both fades are computed from the
		/// button's alpha.
		/// </summary>
		private float buttonAlpha = 1; private float sliderAlpha = 1;
		/// <summary>
		/// Filled in Start with the images' starting colours; the alpha setters reapply these,
		/// which clears any red tint.
		/// </summary>
		private Color buttonRGBA, sliderRGBA;

		[SerializeField] private Rect nearbyBoundsRect;
		[SerializeField] private float nearbyFadeInAmount;

		[SerializeField] private UIImageDefaultColors[] uIImageDefaultColors;

		#endregion

		#region Properties

		public bool AllowRestartGame { get { return allowExitGame; } set { allowExitGame = value; } }
		public bool TutorialMode { get { return tutorialMode; } set { tutorialMode = value; } }

		#endregion

		/// <summary>
		/// Starts an asynchronous task that restarts the game immediately.
		/// </summary>
		public void RestartGame_StartTask() { RestartGame_Task(); }

		/// <summary>
		/// Handles the restart counter and resets the game.
		/// </summary>
		private async UniTask RestartGame_Task()
		{
			if (!allowExitGame)
				return;

			if (tutorialMode)
				return;

			// Raised before the audio await, so a cancel during clip loading still stops the loop
			// at its first check.
			ongoingRestartTask = true;
			SetUIActive(true);

			// ----- reset progress bar value -----
			exitGameSlider.value = 0;

			// ----- play SFX -----
			await sfxResetGame.AudioSFX.LoadAudioClip_Async();
			sfxResetGame.Playback();

			while (exitGameSlider.value < exitGameSlider.maxValue)
			{
				if (!ongoingRestartTask)
					return;

				// Each frame adds deltaTime / exitTimeSec: with 3 seconds at 60 fps that is 1/180,
				// about 0.0056, so a slider with max 1 fills in about 180 frames.
				AdvanceProgressBar();

				await UniTask.Yield();
			}

			RestartGame();
		}

		/// <summary>
		/// Updates the progress bar visually.
		/// </summary>
		private void AdvanceProgressBar()
		{
			//++++ advance progress bar visual ++++
			exitGameSlider.value += 1 / (exitTimeSec * (1 / Time.deltaTime));

			// Must come before the tints, because the alpha path reapplies the default colours;
			// the red lerps then overwrite them using the slider value as the blend factor.
			LerpUIAlpha(1);
			SetButtonRGB(Color.Lerp(buttonDefaultColor, Color.red, exitGameSlider.value));
			SetSliderRGB(Color.Lerp(sliderDefaultColor, Color.red, exitGameSlider.value));
			// The film effect's fade follows the slider, reaching full strength as the restart
			// completes.
			HandleShader_OldFilm(exitGameSlider.value, 1);
		}

		/// <summary>
		/// (INTERNAL) Cancels the restart task and resets all progress visuals.
		/// </summary>
		public void RestartGame_Canceled()
		{
			// Ignored in tutorial mode so the prompt shown by the tutorial is not hidden.
			if (tutorialMode)
				return;

			SetUIActive(false);

			// If the cursor is still near, the current alpha is kept so the hover fade carries on
			// from it; otherwise the UI vanishes at once.
			if (!IsCursorNearby)
				SetUIAlpha(0);

			exitGameSlider.value = 0;
			ongoingRestartTask = false;

			// Intensity 0 takes the early branch that leaves the effect enabled with its fade at
			// 0.
			HandleShader_OldFilm(0);

			if (sfxResetGame.TryGetAudioSource(out AudioSource _audioSource))
				_audioSource.Stop();
		}


		/// <summary>
		/// Restarts the game / resets the scene.
		/// </summary>
		public void RestartGame()
		{
			// Full fade with contrast 0 is applied just before scene index 0 is loaded.
			HandleShader_OldFilm(1, 0);

			Ops.SceneLoadClean(0);
		}

		#region UI Setter Methods

		public void SetButtonRGB(Color _color)
		{
			_color.a = buttonAlpha;
			exitGameButtonImage1.color = _color;
			exitGameButtonImage2.color = _color;
		}
		public void SetButtonAlpha(float _value)
		{
			buttonAlpha = _value.Clamp01();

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
			sliderAlpha = _value.Clamp01();

			SetSliderRGB(sliderRGBA);
			// The background keeps its starting RGB and takes the alpha as passed.
			sliderBackground.color = new Color(sliderDefaultColor_Background.r, sliderDefaultColor_Background.g, sliderDefaultColor_Background.b, _value);

			// The label is rebuilt from the localized string and the glyph marker on every slider
			// alpha change, which happens each frame during fades.
			string _originalText = LocalizationManager.GetLocalizedString("UI Text", "EXIT");
			string _injectedText = "<color=#00000000>InputGlyph.Start</color> " + _originalText;

			exitGameButtonText.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(_injectedText, NewPlayerController.Instance.InputActionGlyphsTable);
		}

		public void SetUIAlpha(float _value)
		{
			// Snaps near-limit values: 0.995 becomes 1 and 0.005 becomes 0, so a lerp that only
			// approaches its target settles, and 0 lets the objects be hidden.
			if (_value < 0.01f)
				_value = 0;
			if (_value > 0.99f)
				_value = 1;

			_value = _value.Clamp01();

			SetButtonAlpha(_value);
			SetSliderAlpha(_value);

			if (_value == 0)
				SetUIActive(false);
			else
				SetUIActive(true);
		}
		private void LerpUIAlpha(float _targetAmount)
		{
			// Moves 12.5% of the remaining gap per call at the default speed: from 0 toward 1 it
			// gives 0.125, then 0.234; called per frame, so the pace depends on frame rate.
			SetUIAlpha(Mathf.Lerp(buttonAlpha, _targetAmount, UIFadeLerpSpeed));
		}

		private void SetUIActive(bool _state)
		{
			exitGameButtonImage1.gameObject.SetActive(_state);
			exitGameSlider.gameObject.SetActive(_state);
			sliderWindow.gameObject.SetActive(_state);
		}

		#endregion

		private void HandleShader_OldFilm(float _intensity, float _contrast = 1)
		{
			if (NewPlayerController.Instance == null)
				return;

			OldFilm _oldFilm;
			if (NewPlayerController.Instance.PPVolume.profile.TryGet(out _oldFilm))
			{
				if (_intensity == 0)
				{
					_oldFilm.active = true;
					_oldFilm.enable.value = true;
					_oldFilm.fade.value = 0;

					return;
				}

				_oldFilm.active = true;
				_oldFilm.enable.value = true;
				_oldFilm.fps.value = 24;
				_oldFilm.contrast.value = _contrast;
				_oldFilm.burn.value = 1;
				_oldFilm.sceneCut.value = 1;
				_oldFilm.fade.value = _intensity;
			}
		}

		#region Misc. Methods

		/// <summary>
		/// The rect is scaled by the canvas scale factor so it matches the cursor's screen
		/// coordinates.
		/// </summary>
		private bool IsCursorNearby =>
			IsPointInsideScreenRect(NewPlayerController.Instance.Input_CursorPosition,
									nearbyBoundsRect.Scale(exitGameUI.scaleFactor));

		private void WhenCursorIsNearby()
		{
			if (!allowExitGame || tutorialMode)
				return;

			InputDeviceType _inputDeviceType = TryGetCurrentInputDeviceType();
			// Hover fading applies only to keyboard and mouse; other devices leave the alpha
			// untouched.
			if (_inputDeviceType != InputDeviceType.Keyboard && _inputDeviceType != InputDeviceType.Mouse)
				return;

			if (ongoingRestartTask)
				return;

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
			// Min/Max cover rects with negative size: xMin 100 with width -50 gives left 50 and
			// right 100.
			float left = Math.Min(_rect.xMin, _rect.xMax);
			float right = Math.Max(_rect.xMin, _rect.xMax);
			float bottom = Math.Min(_rect.yMin, _rect.yMax);
			float top = Math.Max(_rect.yMin, _rect.yMax);

			return (_point.x >= left && _point.x <= right) && (_point.y >= bottom && _point.y <= top);
		}

		#endregion

		private void Start()
		{
			// Defaults are read from the scene images, replacing the serialized colours.
			buttonDefaultColor = exitGameButtonImage1.color;
			sliderDefaultColor = sliderFill.color;

			sliderDefaultColor_Background = sliderBackground.color;

			buttonRGBA = buttonDefaultColor;
			sliderRGBA = sliderDefaultColor;

			HandleShader_OldFilm(0);

			SetUIActive(false);
			// The canvas root is switched on while its button and slider children stay hidden
			// until shown.
			exitGameUI.gameObject.SetActive(true);
		}

		private void Update()
		{
			WhenCursorIsNearby();
		}


		#region Button UI Ops

		/// <summary>
		/// Gathers every child Image of the canvas together with its current colour.
		/// </summary>
		private void Init()
		{
			Image[] _imageComponents = exitGameUI.gameObject.GetComponentsInChildren<Image>();

			List<UIImageDefaultColors> _uIImageDefaultColors = new();
			foreach (var _image in _imageComponents)
				_uIImageDefaultColors.Add(new(_image, _image.color));
		}

		#endregion

		/// <summary>
		/// Pairs an Image with the colour it had when captured.
		/// </summary>
		private struct UIImageDefaultColors
		{
			private Image Image;
			private Color DefaultColor;

			public UIImageDefaultColors(Image _image, Color _defaultColor)
			{
				Image = _image;
				DefaultColor = _defaultColor;
			}
		}
	}
}
