using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

using TMPro;
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
using MyBox;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using QuickOutline;
#endif
using VInspector;
using XtraOps;
using static BraleDor.FInitUtils;
using BraleDor;
using ForestFire = BraleDor.ForestFireManager;

namespace ZaltaTix
{
  [Outdated("SYNCED!")]
  public partial class TutorialSequence :
  MonoBehaviour,
  IForceInitialize
  {
    IEnumerator InitializeTitleScreen_Victory_RT()
    {
      ///Yield to allow other scripts to awake / initialize first.
      yield return YieldOps.FixedUpdate;

      NewPlayerController.Instance.SetInputState_None();

      NewPlayerController.Instance.LookAtExit();
      NewPlayerController.Instance.LerpPrimaryLight(fieldCamera.transform);
      NewPlayerController.Instance.LookFromCamera(titleCamera_victory);

      NewPlayerController.Instance.SetDither(0.01f, 64.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f), new Vector4(1.0f, 1.0f, 1.0f, 0.0f));

      mainLight.transform.eulerAngles = mainLightRotation;
      RenderSettings.fog = true;
      RenderSettings.fogMode = FogMode.Linear;
      RenderSettings.fogStartDistance = renderFogMinMaxxing.Min;
      RenderSettings.fogEndDistance = renderFogMinMaxxing.Max;

      SFXSourcePool.Instance.LoadAudioSettings();
      UniTask<bool> loadSFXsAsync_1 = sfxTitleMusicAlt.LoadAudioClip_Async();
      UniTask<bool> loadSFXsAsync_2 = sfxtitleMusicAltAmbience.LoadAudioClip_Async();
      while (!loadSFXsAsync_1.Status.IsCompleted() || !loadSFXsAsync_2.Status.IsCompleted()) { yield return null; }

      var music = SFXSourcePool.Instance.SpawnSFX(transform.position, sfxTitleMusicAlt, useSpatialBlend: false);
      var ambience = SFXSourcePool.Instance.SpawnSFX(transform.position, sfxtitleMusicAltAmbience, useSpatialBlend: false);
      stopAudioSourcesOnStart.Add(music);
      stopAudioSourcesOnStart.Add(ambience);

      ForestFire.Instance.HideTitleScreenFire();
      refForest.SetActive(false);
      titleScreenVictory_setPiece_instance = FInitUtils.Instantiate(titleScreenVictory_setPiece);
      titleScreenVictory_setPiece_instance.SetActive(true);
      titleScreenUI.gameObject.SetActive(true);
      NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
      NewPlayerController.Instance.ImgBlackout.color = Color.black;

      float initialLerpSpeed = NewPlayerController.Instance.LerpSpeed;
      NewPlayerController.Instance.LerpSpeed = 1.0f;
      yield return YieldOps.FixedUpdate;
      yield return YieldOps.FixedUpdate;
      NewPlayerController.Instance.LerpSpeed = initialLerpSpeed;

      const int k_NumFrames = 60;
      int i = 0;
      while (i < k_NumFrames)
      {
        NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (float)i / k_NumFrames);
        yield return YieldOps.FixedUpdate;
        i++;
      }

      i = 0;
      while (i < (k_NumFrames / 2))
      {
        yield return YieldOps.FixedUpdate;
        i++;
      }

      NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);
    }

    public static bool s_EventFlag_TutorialPassed { get; private set; } = false;

    private void GameStartStuff(out float _currentTimeScale)
    {
      if (GameLogic.Ending == GameLogic.Endings.None)
      {
        tRedEye.SetActive(true);
        tRedEye.GetComponent<AudioSource>().Stop();
      }
      else if (GameLogic.Ending == GameLogic.Endings.Victory && GameLogic.Instance.CurrentDifficulty != 0)
      {
        GameObject roadsign = titleScreenVictory_setPiece_instance;
        foreach (var itr in Ops.FindRecursive_V2(titleScreenVictory_setPiece_instance))
        {
          if (itr.name.Contains("roadSign.003")) { roadsign = itr; }
        }
        Material[] materals = roadsign.GetComponent<Renderer>().materials;
        materals[0] = mat_roadSignBloody;
        roadsign.GetComponent<Renderer>().materials = materals;
      }


      _currentTimeScale = Time.timeScale;
      Time.timeScale = 0.0f;
      SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxBoom, useSpatialBlend: false);
      foreach (AudioSource itr in stopAudioSourcesOnStart) { itr.Stop(); }
    }

    public void StartSequence()
    {
      StartCoroutine(StartSequence_RT());
    }

    IEnumerator StartSequence_RT()
    {
      if (GameConfig.IsDevConsoleEnabled() && Keyboard.current.leftShiftKey.isPressed)
      { DebugConsole.ProcessCommandInput("story_skipopening 1"); }

      if (GameConfig.IsDevConsoleEnabled() && Keyboard.current.leftCtrlKey.isPressed)
      { DebugConsole.ProcessCommandInput("story_nowelcome true; "); }

      GameStartStuff(out float _currentTimeScale);

      NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
      float timeStart = Time.unscaledTime;
      float darkenDuration = 3.0f / _currentTimeScale;
      float progress = 0.0f;
      float i_sirenMusicVolume = sirenMusicInstance != null ? sirenMusicInstance.volume : 0.0f;
      while (progress < 2.0f) //If we somehow break out of this loop due to missing references, let's make sure the blackout loop keeps going.
      {
        progress = (Time.unscaledTime - timeStart) / darkenDuration;
        NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, progress);
        if (sirenMusicInstance != null)
        {
          sirenMusicInstance.volume = Mathf.Lerp(i_sirenMusicVolume, 0.0f, progress);
        }
        yield return null;
      }

      if (sirenMusicInstance != null)
      {
        sirenMusicInstance.Stop();
      }

      foreach (GameObject itr in cullObjectsOnStart) { itr.SetActive(false); }

      if (titleScreenVictory_setPiece_instance != null)
      {
        Destroy(titleScreenVictory_setPiece_instance);
      }

      refForest.SetActive(true);
      Time.timeScale = _currentTimeScale;
      NewPlayerController.Instance.DecoupleLowResRenderTexture();
      yield return YieldOps.FixedUpdate;
      yield return YieldOps.FixedUpdate;

      float camLerpSpd_i = NewPlayerController.Instance.LerpSpeed;
      NewPlayerController.Instance.LerpSpeed = 1.0f;
      NewPlayerController.Instance.LookAtExit();
      NewPlayerController.Instance.SetFieldOfView(70.0f);
      yield return YieldOps.FixedUpdate;
      NewPlayerController.Instance.LerpSpeed = camLerpSpd_i;

      var forceRescaleUI = NewPlayerController.Instance.ForceRescaleWorldSpaceScreenSpaceCanvasesAsync();
      while(forceRescaleUI.Status.IsCompleted() == false)
      {
        yield return YieldOps.FixedUpdate;
      }

      NewPlayerController.Instance.MatDither.SetFloat("_DitherSpread", i_ditherSpread);
      NewPlayerController.Instance.MatDither.SetFloat("_ColorResolution", i_ditheringColorResolution);
      NewPlayerController.Instance.MatDither.SetVector("_Subtract", i_ditheringSubtractAdd);
      NewPlayerController.Instance.MatDither.SetVector("_Add", i_ditheringSubtractAdd);

      mainLight.transform.eulerAngles = new Vector3(190.0f, 210.0f, 0.0f);
      RenderSettings.fog = true;
      RenderSettings.fogMode = FogMode.ExponentialSquared;
      RenderSettings.fogDensity = 0.00125f;

      if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
      {
        GameLogic.Instance.Opponent.SetDifficultyBoost(SaveData.Instance.Solo_Pity_GamesTaken, pityModeLevelScale.RoundToInt());
        DebugConsole.Log<TutorialSequence>($@"[PITY MODE] AIPlayer difficulty boost: {SaveData.Instance.Solo_Pity_GamesTaken * pityModeLevelScale.RoundToInt()}%.");
      }

      bool showExposition = true;
      if (s_EventFlag_TutorialPassed)
      {
        showExposition = false;
      }
      else if (GameLogic.Ending != GameLogic.Endings.None)
      {
        showExposition = false;
      }
      else if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
      {
        showExposition = false;
      }
      if (showExposition == true)
      {
        NewPlayerController.Instance.IntroUI.gameObject.SetActive(true);

        {
          const int k_NumFrames = 50;
          int i = 0;
          while (i < k_NumFrames)
          {
            NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (float)i / (k_NumFrames - 1));
            yield return YieldOps.FixedUpdate;
            i++;
          }

          const int k_WaitMax = 250;
          i = 0;
          while (i < k_WaitMax)
          {
            if (NewPlayerController.Instance.IsInputtingClick()) { break; }
            yield return YieldOps.FixedUpdate;
            i++;
          }
        }

        intro_promptContinue.gameObject.SetActive(true);
        {
          const int k_NumFrames = 50;
          int i = 0;
          while (i < k_NumFrames)
          {
            intro_promptContinue.color = Color.Lerp(Color.black, Color.white, (float)i / (k_NumFrames - 1));
            if (NewPlayerController.Instance.IsInputtingClick()) { break; }
            yield return YieldOps.FixedUpdate;
            string txt = LocalizationManager.GetLocalizedString("UI Text", promptContinueText);
            intro_promptContinue.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
            i++;
          }
          const int k_WaitMax = 250;
          i = 0;
          while (i < k_WaitMax)
          {
            if (NewPlayerController.Instance.IsInputtingClick()) { break; }
            yield return YieldOps.FixedUpdate;
            {
              string txt = LocalizationManager.GetLocalizedString("UI Text", promptContinueText);
              intro_promptContinue.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
            }
            i++;
          }
          i = 0;
          while (i < k_NumFrames)
          {
            NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (float)i / (k_NumFrames - 1));
            yield return YieldOps.FixedUpdate;
            string txt = LocalizationManager.GetLocalizedString("UI Text", promptContinueText);
            intro_promptContinue.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
            i++;
          }
        }

        NewPlayerController.Instance.IntroUI.gameObject.SetActive(false);
      }
      GameLogic.Ending = GameLogic.Endings.None;
      AudioSourceOps.Playback(as_clock, -1.0f);

      {
        const int k_NumFrames = 50;
        int i = 0;
        while (i < k_NumFrames)
        {
          if (showExposition == false) { i++; }
          yield return YieldOps.FixedUpdate;
          i++;
        }
        const int k_FadeFrames = 100;
        i = 0;
        while (i < k_FadeFrames)
        {
          if (showExposition == false) { i++; }
          NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (float)i / (k_FadeFrames - 1));
          yield return YieldOps.FixedUpdate;
          i++;
        }
        NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);
        NewPlayerController.Instance.SetInputState_All();
        NewPlayerController.Instance.AllowRestartGame = true;
        AwaitIntroSequence();
      }
    }

    [UnityEventCallback]
    public void StartMultiplayer()
    {
      StartCoroutine(StartMultiplayer_RT());
    }

    IEnumerator StartMultiplayer_RT()
    {
      GameStartStuff(out float _currentTimeScale);

      NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
      float timeStart = Time.unscaledTime;
      float darkenDuration = 3.0f / _currentTimeScale;
      float progress = 0.0f;
      float i_sirenMusicVolume = sirenMusicInstance != null ? sirenMusicInstance.volume : 0.0f;
      while (progress < 2.0f) //If we somehow break out of this loop due to missing references, let's make sure the blackout loop keeps going.
      {
        progress = (Time.unscaledTime - timeStart) / darkenDuration;
        NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, progress);
        if (sirenMusicInstance != null)
        {
          sirenMusicInstance.volume = Mathf.Lerp(i_sirenMusicVolume, 0.0f, progress);
        }
        yield return null;
      }

      if (sirenMusicInstance != null)
      {
        sirenMusicInstance.Stop();
      }

      foreach (GameObject itr in cullObjectsOnStart) { itr.SetActive(false); }

      if (titleScreenVictory_setPiece_instance != null)
      {
        Destroy(titleScreenVictory_setPiece_instance);
      }

      Time.timeScale = _currentTimeScale;
      NewPlayerController.Instance.DecoupleLowResRenderTexture();
      yield return YieldOps.FixedUpdate;
      yield return YieldOps.FixedUpdate;

      NewPlayerController.Instance.LookAtExit();
      NewPlayerController.Instance.SetFieldOfView(70.0f);

      var forceRescaleUI = NewPlayerController.Instance.ForceRescaleWorldSpaceScreenSpaceCanvasesAsync();
      while (forceRescaleUI.Status.IsCompleted() == false)
      {
        yield return YieldOps.FixedUpdate;
      }

      NewPlayerController.Instance.MatDither.SetFloat("_DitherSpread", 0.02f);
      NewPlayerController.Instance.MatDither.SetFloat("_ColorResolution", 32.0f);
      NewPlayerController.Instance.MatDither.SetVector("_Subtract", new Vector4(2.0f, 1.0f, 1.0f, 0.0f));
      NewPlayerController.Instance.MatDither.SetVector("_Add", new Vector4(2.0f, 1.0f, 1.0f, 0.0f));

      mainLight.transform.eulerAngles = new Vector3(190.0f, 210.0f, 0.0f);
      RenderSettings.fog = true;
      RenderSettings.fogMode = FogMode.ExponentialSquared;
      RenderSettings.fogDensity = 0.00125f;

      GameLogic.Ending = GameLogic.Endings.None;

      {
        const int k_NumFrames = 50;
        int i = 0;
        while (i < k_NumFrames)
        {
          yield return YieldOps.FixedUpdate;
          i++;
        }
      }

      OnStartMultiplayer_RT_End?.Invoke();
    }

    void TutorialPrompt_Sequence()
    {
      if (s_EventFlag_TutorialPassed == true) { return; }
      StartCoroutine(TutorialPrompt_Sequence_RT());
    }

    IEnumerator TutorialPrompt_Sequence_RT()
    {
      tutorialPromptUI.gameObject.SetActive(true);
      mouseTutorialTMP.gameObject.SetActive(true);

      NewPlayerController.Instance.AllowRestartGame = false;
      NewPlayerController.Instance.RestartGameController.TutorialMode = true;
      var restartGameUI = NewPlayerController.Instance.RestartGameController;

      {
        string txt = LocalizationManager.GetLocalizedString("UI Text", mouseTutorialTextContent);
        mouseTutorialTMP.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
      }

      {
        const int k_NumFrames = 60;
        int i = 0;
        while (i < k_NumFrames)
        {
          mouseTutorial.color = Color.Lerp(Color.clear, Color.white, (float)i / (k_NumFrames - 1));
          mouseTutorialTMP.color = Color.Lerp(Color.clear, Color.white, (float)i / (k_NumFrames - 1));
          restartGameUI.SetUIAlpha((float)i / (k_NumFrames - 1));
          yield return YieldOps.FixedUpdate;

          string txt = LocalizationManager.GetLocalizedString("UI Text", mouseTutorialTextContent);
          mouseTutorialTMP.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
          i++;
        }

        const int k_WaitMax = 250;
        i = 0;
        while (i < k_WaitMax)
        {
          if (NewPlayerController.Instance.IsInputtingClick()) { break; }
          if (NewPlayerController.Instance.Input_Start_Active == true)
          {
            break;
          }
          yield return YieldOps.FixedUpdate;

          string txt = LocalizationManager.GetLocalizedString("UI Text", mouseTutorialTextContent);
          mouseTutorialTMP.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
          i++;
        }
        i = 0;
        while (i < k_NumFrames)
        {
          mouseTutorial.color = Color.Lerp(Color.white, Color.clear, (float)i / (k_NumFrames - 1));
          mouseTutorialTMP.color = Color.Lerp(Color.white, Color.clear, (float)i / (k_NumFrames - 1));
          restartGameUI.SetUIAlpha(1.0f - (float)i / (k_NumFrames - 1));
          yield return YieldOps.FixedUpdate;

          string txt = LocalizationManager.GetLocalizedString("UI Text", mouseTutorialTextContent);
          mouseTutorialTMP.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(txt, inputActionGlyphsTable);
          i++;
        }

        restartGameUI.SetUIAlpha(0.0f);
      }
      tutorialPromptUI.gameObject.SetActive(false);

      NewPlayerController.Instance.AllowRestartGame = true;
      NewPlayerController.Instance.RestartGameController.TutorialMode = false;
    }

    [Unused]
    IEnumerator TutorialPrompt_Sequence_RT_V1()
    {
      yield break;
    }

    private string InjectInputDeviceGlyph(string _text)
    {
      if (_text.Contains("InputGlyph.") == false) { return _text; }

      string tableEntryKey = string.Empty;
      string glyphToInject = string.Empty;
      foreach (string itr in inputActionGlyphsTable.InputGlyphInjectionCommands)
      {
        if (_text.Contains(itr) == true)
        {
          tableEntryKey = itr.RemovedFromStart("InputGlyph.") + "." + InputOps.TryGetCurrentInputDeviceType().ToString();
          glyphToInject = inputActionGlyphsTable.InputDeviceGlyphs[tableEntryKey];
          _text = _text.Replace("<color=#00000000>" + itr + "</color>", glyphToInject);
        }
      }
      return _text;
    }

    private void AwaitIntroSequence()
    {
      if (d_noWelcome) { return; }

      if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
      {
        StartCoroutine(IntroPityShop_Sequence_RT());
      }
      else if (s_EventFlag_TutorialPassed == true)
      {
        StartCoroutine(InitialDialogue_Guerilla());
      }
      else
      {
        TutorialPrompt_Sequence();
        StartCoroutine(InitialDialogue_Enc());
      }
    }

    IEnumerator SkipIntro_RT()
    {
      while (NewPlayerController.Instance == null)
      {
        yield return null;
      }

      while (Vector3.Distance(transform.position, NewPlayerController.Instance.transform.position) > triggerRadius)
      {
        yield return YieldOps.FixedUpdate;
      }

      uncannyMusic = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxUncannyMusic, useSpatialBlend: false);

      const int k_IdleFrames = 50;
      for (int i = 0; i < k_IdleFrames; i++)
      {
        NewPlayerController.Instance.SetInputState_None();
        yield return YieldOps.FixedUpdate;
      }
      radioLightRef.SetActive(true);
      for (int i = 0; i < k_IdleFrames; i++)
      {
        NewPlayerController.Instance.SetInputState_None();
        yield return YieldOps.FixedUpdate;
      }

      prop_tableDeck.GetComponent<Collider>().enabled = false;
      Destroy(tableTrigger);

      yield return StartCoroutine(HostDealsCards_RT());
      StartCoroutine(OpenTheGame_Sequence_RT());
    }

    IEnumerator IntroPityShop_Sequence_RT()
    {
      GameLogic.Instance.GetCurrentPlayerUtilityShelf();

      while (NewPlayerController.Instance == null)
      {
        yield return null;
      }

      while (Vector3.Distance(transform.position, NewPlayerController.Instance.transform.position) > triggerRadius)
      {
        yield return YieldOps.FixedUpdate;
      }

      uncannyMusic = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxUncannyMusic, useSpatialBlend: false);
      {
        /// INTRO_S0
        const int k_WaitFrames = 50; /// one second.
        int i = 0;
        while (i < k_WaitFrames)
        {
          NewPlayerController.Instance.SetInputState_None();
          yield return YieldOps.FixedUpdate;
          i++;
        }
      }
      radioLightRef.SetActive(true);
      {
        /// INTRO_S0 — extends this idle, DONT TOUCH TIMING!!
        const int k_WaitFrames = 50; /// one second.
        int i = 0;
        while (i < k_WaitFrames)
        {
          NewPlayerController.Instance.SetInputState_None();
          yield return YieldOps.FixedUpdate;
          i++;
        }
      }
      prop_tableDeck.GetComponent<Collider>().enabled = false;
      Destroy(tableTrigger);

      string txt = string.Empty;
      if (s_EventFlag_PityIntroDialogue == false)
      {
        NewPlayerController.Instance.LookAtField();

        dialogueInstance.Clear();

        txt = LK_Solo_Pity_Intro_HostLine_1.GetLocalizedString("YOU CHOSE TO REMAIN HERE...");
        dialogueInstance.Append_(txt);
        while (Dialogue.Instance.IsSpeaking)
        {
          yield return YieldOps.FixedUpdate;
        }
        Dialogue.Instance.Clear();

        txt = LK_Solo_Pity_Intro_HostLine_2.GetLocalizedString("FOR WHAT PURPOSE?");
        dialogueInstance.Append_(txt);
        while (Dialogue.Instance.IsSpeaking)
        {
          yield return YieldOps.FixedUpdate;
        }
        Dialogue.Instance.Clear();

        txt = LK_Solo_Pity_Intro_HostLine_3.GetLocalizedString("DO YOU BELONG HERE?");
        dialogueInstance.Append_(txt);
        while (Dialogue.Instance.IsSpeaking)
        {
          yield return YieldOps.FixedUpdate;
        }
        Dialogue.Instance.Clear();
        Dialogue.Instance.ForceClose();
        yield return YieldOps.FixedUpdate;
      }

      bool shouldOpenShop = ShouldOpenShop();
      if (shouldOpenShop == true)
      {
        var tableDeckReveal_task = shopDeck.TableDeckReveal_Async();
        while (tableDeckReveal_task.Status.IsCompleted() == false)
        {
          yield return YieldOps.FixedUpdate;
        }

        yield return StartCoroutine(ShopDeck_Sequence_RT());
      }

      /// INTRO_S7_1
      yield return StartCoroutine(HostDealsCards_RT());

      if (s_EventFlag_PityIntroDialogue == false && shouldOpenShop == false)
      {
        txt = LK_Solo_Pity_Intro_HostLine_4.GetLocalizedString("LET'S FIND OUT.");
        dialogueInstance._Say(txt);
        while (dialogueInstance.IsSpeaking)
        {
          yield return YieldOps.FixedUpdate;
        }
        yield return YieldOps.FixedUpdate;
      }

      ///INTRO_S8_4
      s_EventFlag_PityIntroDialogue = true;
      StartCoroutine(OpenTheGame_Sequence_RT());
    }

    IEnumerator ShopDeck_Sequence_RT()
    {
      var animTask = otherCinematicRig.PlayAnimation_AwaitFinish_Async(3);
      while (animTask.Status.IsCompleted() == false)
      {
        yield return YieldOps.FixedUpdate;
      }

      otherCinematicRig.PlayAnimation(4);
      const int k_PostWaitFrames = 25;
      int i = 0;
      while (i < k_PostWaitFrames)
      {
        NewPlayerController.Instance.SetInputState_None();
        yield return YieldOps.FixedUpdate;
        i++;
      }

      if (s_EventFlag_PityIntroDialogue == false)
      {
        string txt = LK_Solo_Pity_Intro_HostLine_4.GetLocalizedString("LET'S FIND OUT.");
        dialogueInstance._Say(txt);
        while (dialogueInstance.IsSpeaking)
        {
          yield return YieldOps.FixedUpdate;
        }
        yield return YieldOps.FixedUpdate;
      }

      shopDeck.OpenShop();

      animTask = otherCinematicRig.PlayAnimation_AwaitFinish_Async(5);
      while (animTask.Status.IsCompleted() == false)
      {
        yield return YieldOps.FixedUpdate;
      }

      otherCinematicRig.PlayAnimation(0);
      while (shopDeck.IsShopOpen == true)
      {
        yield return YieldOps.FixedUpdate;
      }
    }

    [UnityEventCallback]
    public void DeckCut_Sequence()
    {
      StartCoroutine(DeckCut_Sequence_RT());
    }
  }
}
