using XtraOps;
using System;
using System.Linq;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using System.Collections;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using MyBox;
using LocalizationManagerRuntime;
using Random = UnityEngine.Random;
using ForestFire = BraleDor.ForestFireManager;

namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour , BraleDor.IForceInitialize
    {
        #region title loading

        private void Init_ScoreCounters()
        {
            try
            {

                tmpUtilityCredits.text = SaveData.Instance.UtilityCredits > 0 ? string.Format("{0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardUtility2", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.UtilityCredits) : string.Empty;

                //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

                tmpScoreOnlineVs.text = SaveData.Instance.OnlineVS_GamesTaken > 0 ? string.Format("  {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardTower", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.OnlineVS_GamesTaken) : string.Empty;

                //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

                tmpScoreFair.text = SaveData.Instance.Solo_Fair_GamesTaken > 0 ? string.Format("  {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardTower", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.Solo_Fair_GamesTaken) : string.Empty;

                //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

                tmpScoreNormal.text = SaveData.Instance.Solo_Normal_GamesTaken > 0 ? string.Format("  {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardTower", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.Solo_Normal_GamesTaken) : string.Empty;

                //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

                tmpScorePity.text = SaveData.Instance.Solo_Pity_GamesTaken > 0 ? string.Format("  {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardTower", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.Solo_Pity_GamesTaken) : " ";

                tmpScorePity.text += SaveData.Instance.UtilityCredits > 0 ? string.Format(" {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardUtility2", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.UtilityCredits) : string.Empty;
      
                Init_ScoreCounter_HighScore();
            }
            catch (Exception ex)
            {
                BraleDor.DebugConsole.LogError(string.Format("[ERROR] {0}", ex), null);
            }
        }

        private void Init_ScoreCounter_HighScore()
        {
            try
            {
                tmpHighScore.gameObject.SetActive(SaveData.Instance.Solo_Pity_GamesTaken_BEST > 0);

                tmpHighScore.text = SaveData.Instance.Solo_Pity_GamesTaken_BEST > 0 ? string.Format("  {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardTower", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.Solo_Pity_GamesTaken_BEST) : " ";

                tmpHighScore.text += SaveData.Instance.Solo_Pity_CreditsEarned_BEST > 0 ? string.Format("  {0} x{1}",
                                                               XtraOps.StrOps.RttSprite("CardUtility2", 200, "LiberationSans SDF"),
                                                               SaveData.Instance.Solo_Pity_CreditsEarned_BEST) : " ";
            }
            catch (Exception ex)
            {
                BraleDor.DebugConsole.LogError(string.Format("[ERROR] {0}", ex), null);
            }
        }

        private void Init_DifficultyMenu_PityMode()
        {
            if (SaveData.Instance.Solo_Normal_GamesTaken < 1)
            {
                return;
            }

            GameObject gameObject;
            if (Ops.TryFindObjectByNameRecursive(NewPlayerController.Instance.gameObject, "(Button) ??? (1)", out gameObject))
            {
                gameObject.SetActive(value: false);
            }

            if (Ops.TryFindObjectByNameRecursive(NewPlayerController.Instance.gameObject, "(Button) Pity", out gameObject))
            {
                gameObject.SetActive(value: true);
            }

        }


        private void Init_DifficultyMenu_DevilsDen()
        {
            try
            {
                if (!devilsDenEnabled)
                {
                    devilsDen_btn.SetActive(false);
                    devilsDenLocked_btn.SetActive(false);
                    return;
                }

                if (!SaveData.Instance.Solo_RejectedFinalDeal)
                {
                    return;
                }

                devilsDenLocked_btn.SetActive(false);
                devilsDen_btn.SetActive(true);
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("{0}", ex));
            }
        }

        [UnityEventCallback]
        public void ResetPityMode()
        {
            SaveData.Instance.Solo_Pity_GamesTaken = 0;
            Ops.SceneLoadClean(0);
        }

        #endregion

        public void VictoryCard_Sequence()
        {
            if (useRetailVictorySeq)
                if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Normal)
                {
                    StartCoroutine(VictoryCardRetail_Normal_Sequence_RT());
                }
                else if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
                {
                    StartCoroutine(VictoryCardRetail_Pity_Sequence_RT());
                }
                else
                {
                    StartCoroutine(VictoryCardRetail_Fair_Sequence_RT());
                }
            else
            {
                StartCoroutine(VictoryCardDemo_Sequence_RT());
            }


        }

        private IEnumerator VictoryCardDemo_Sequence_RT()
        {
            #region Coroutine Logic
            NewPlayerController.Instance.AllowRestartGame = false;

            if (GameLogic.Instance.CurrentDifficulty != GameLogic.Difficulty.Fair)
            {
                GameLogic.Ending = GameLogic.Endings.Victory;
            }


            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            {
                for (int i = 0; i < 50; i++)
                {
                    NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (i / 49.0f));
                    yield return YieldOps.FixedUpdate;
                }
            }
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Lerp Audio
            float musicInitialVol = 0.0f;
            float sfxDiegeticInitialVol = 0.0f;
            float sfxNondiegeticInitialVol = 0.0f;

            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out musicInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out sfxDiegeticInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out sfxNondiegeticInitialVol);

            for (int i = 0; i < 50; i++)
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(musicInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(sfxDiegeticInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(sfxNondiegeticInitialVol, -80.0f, i / 49.0f));
                yield return YieldOps.FixedUpdate;
            }
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region cam zoom
            float lerpSpd_i = NewPlayerController.Instance.LerpSpeed;
            NewPlayerController.Instance.LerpSpeed = 1.0f;
            NewPlayerController.Instance.LookAtPoint(Vector3.down * 10.0f, Vector3.down * 1.0f, 70.0f);
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LerpSpeed = lerpSpd_i;
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region save data
            if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Normal)
            {
                SaveData.Instance.Solo_Normal_GamesTaken++;
                SaveData.Save_Async().Forget();
            }
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            for (int i = 0; i < 100; i++)
            {
                yield return YieldOps.FixedUpdate;
            }
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region reveal ui
            victoryUI.gameObject.SetActive(true);

            #region show but invis prompt continue
            Color promptContinue_i = promptContinue.color;
            promptContinue.color = Color.black;

            string TRANSLATE = LK_UI_PromptContinue.GetLocalizedString("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n<color=#00000000>InputGlyph.Use</color> Continue");
            promptContinue.gameObject.SetActive(false);
            #endregion

            #region change prompt alignment if locale is eng
            var engLocale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier("en"));

            if (LocalizationSettings.SelectedLocale == engLocale)
            {
                MyUI.SetPositionX(promptContinue.gameObject.GetComponent<RectTransform>(), 0.0f);
                promptContinue.horizontalAlignment = HorizontalAlignmentOptions.Center;
            }
            #endregion
            #endregion

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            for (int i = 0; i < 100; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (i / 99.0f));
                yield return YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            for (int i = 0; i < 300; i++)
            {
                yield return YieldOps.FixedUpdate;
            }

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            steamButton.enabled = false;
            steamButton2.enabled = false;

            #region new

            EventSystem.current.SetSelectedGameObject(null);
            promptContinue.gameObject.SetActive(true);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            for (int i = 0; i < 50; i++)
            {
                promptContinue.color = Color.Lerp(Color.black, promptContinue_i, ((i / 50.0f) * 2.0f) - 1.0f);
                promptContinue.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(TRANSLATE, inputActionGlyphsTable);
                yield return YieldOps.FixedUpdate;
            }
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            while (NewPlayerController.Instance.IsInputtingClick() == false)
            {
                yield return YieldOps.FixedUpdate;
            }

            #endregion


            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            for (int i = 0; i < 100; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (i / 100.0f));
                yield return YieldOps.FixedUpdate;
            }
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            Ops.SceneLoadClean(0);
            #endregion

        }

        private IEnumerator VictoryCardRetail_Fair_Sequence_RT()
        {
            #region Coroutine Logic
            NewPlayerController.Instance.AllowRestartGame = false;

            #region Lerp Blackout
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            {
                for (int i = 0; i < 50; i++)
                {
                    NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (i / 49.0f));
                    yield return YieldOps.FixedUpdate;
                }
            }
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Lerp Audio
            float musicInitialVol = 0.0f;
            float sfxDiegeticInitialVol = 0.0f;
            float sfxNondiegeticInitialVol = 0.0f;

            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out musicInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out sfxDiegeticInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out sfxNondiegeticInitialVol);

            for (int i = 0; i < 50; i++)
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(musicInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(sfxDiegeticInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(sfxNondiegeticInitialVol, -80.0f, i / 49.0f));
                yield return YieldOps.FixedUpdate;
            }
            #endregion


            for (int i = 0; i < 100; i++)
            {
                yield return YieldOps.FixedUpdate;

            }
            Ops.SceneLoadClean(0);
            #endregion

        }

        private IEnumerator VictoryCardRetail_Normal_Sequence_RT()
        {
            #region Coroutine Logic
            NewPlayerController.Instance.AllowRestartGame = false;

            if (GameLogic.Instance.CurrentDifficulty != GameLogic.Difficulty.Fair)
            {
                GameLogic.Ending = GameLogic.Endings.Victory;
            }


            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            {
                for (int i = 0; i < 50; i++)
                {
                    NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (i / 49.0f));
                    yield return YieldOps.FixedUpdate;
                }
            }
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Blackout Audio
            float musicInitialVol = 0.0f;
            float sfxDiegeticInitialVol = 0.0f;
            float sfxNondiegeticInitialVol = 0.0f;

            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out musicInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out sfxDiegeticInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out sfxNondiegeticInitialVol);

            for (int i = 0; i < 50; i++)
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(musicInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(sfxDiegeticInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(sfxNondiegeticInitialVol, -80.0f, i / 49.0f));
                yield return YieldOps.FixedUpdate;
            }

            SFXSourcePool.Instance.StopAllSFX();
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Cam Zoom
            float lerpSpd_i = NewPlayerController.Instance.LerpSpeed;
            NewPlayerController.Instance.LerpSpeed = 1.0f;
            NewPlayerController.Instance.LookAtPoint(Vector3.down * 10.0f, Vector3.down * 1.0f, 70.0f);
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LerpSpeed = lerpSpd_i;
            #endregion
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", sfxNondiegeticInitialVol);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Audio Wind
            var shitTask = sfxWindDrone.LoadAudioClip_Async(10.0f);
            while (shitTask.Status.IsCompleted() == false)
            {
                yield return YieldOps.FixedUpdate;
            }

            AudioSource as_windDrone = SFXSourcePool.Instance.SpawnSFX(Vector3.zero,
#if OTHER_SIGNATURE_ARGS // Left out: SFXSourcePool.SpawnSFX has no such parameters; the call below stands for it.
                                                                       sfxWindDrone,
                                                                       isLooping: false,
                                                                       min3d: false,
                                                                       isInMusicMixerGroup: false,
                                                                       isInSfxDiegMixerGroup: false);
#else
                                                                       sfxWindDrone);
#endif

            float as_windDrone_vol_i = as_windDrone.volume;
            for (int i = 0; i < 100; i++)
            {
                as_windDrone.volume = Mathf.Lerp(0.0f, as_windDrone_vol_i, (i / 99.0f));
                yield return YieldOps.FixedUpdate;
            }

            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region reveal ui
            victoryUI_retail.gameObject.SetActive(true);

            steamButton.gameObject.SetActive(false);
            steamButton2.gameObject.SetActive(false);
            MyUI.SetPositionX(tmpVictoryRetail_prompt.gameObject.GetComponent<RectTransform>(), 0.0f);
            tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Center;
            EventSystem.current.SetSelectedGameObject(null);
            #endregion

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region loop

            tmpVictoryRetail.color = Color.red;
            for (int i = 0; i < LK_Solo_EndingText_Victory.Length; i++)
            {
                string Text = LK_Solo_EndingText_Victory[i].GetLocalizedString();
                yield return StartCoroutine(VictoryCard_TextShow(Text));
            }


            #endregion

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            {
                for (int i = 0; i < 100; i++)
                {
                    as_windDrone.volume = Mathf.Lerp(as_windDrone_vol_i, 0.0f, (i / 99.0f));
                    yield return YieldOps.FixedUpdate;
                }

            }
            as_windDrone.Stop();

            Ops.SceneLoadClean(0);
            #endregion

        }

        private IEnumerator InitializeTitleScreen_DefeatAccept_RT()
        {
            #region Initialize Screen

            NewPlayerController.Instance.SetInputState_None();
            NewPlayerController.Instance.AllowCursorBias = true;

            SupressEventSystem();

            NewPlayerController.Instance.LookAtExit();
            NewPlayerController.Instance.LerpPrimaryLight(fieldCamera.transform);

            NewPlayerController.Instance.LookFromCamera(titleCamera_defeatAccept);
            titleCamera_defeatAccept.gameObject.SetActive(value: true);

            cullObjectsOnStart = cullObjectsOnStart.Append(titleCamera_defeatAccept.gameObject).ToArray();

            ForestFire.Instance.HideTitleScreenFire();

            if (fireHatchet != null)
            {
                fireHatchet.SetActive(true);
            }

            sfxVoices.audioClip.LoadAudioData();
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            AudioSource as_voices = SFXSourcePool.Instance.SpawnSFX(position: transform.position,
#if OTHER_SIGNATURE_ARGS
                                                    sfx: sfxVoices,
                                                    isLooping: false,
                                                    min3d: false,
                                                    isInMusicMixerGroup: false,
                                                    isInSfxDiegMixerGroup: false);
#else
                                                    sfxVoices);
#endif

            stopAudioSourcesOnStart.Add(as_voices);

            titleScreenUI.gameObject.SetActive(value: true);
            NewPlayerController.Instance.MaskUI.gameObject.SetActive(value: true);
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(value: true);

            NewPlayerController.Instance.ImgBlackout.color = Color.black;
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            float initialLerpSpeed = NewPlayerController.Instance.LerpSpeed;
            NewPlayerController.Instance.LerpSpeed = 1.0f;
            yield return YieldOps.FixedUpdate;
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LerpSpeed = initialLerpSpeed;
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            for (int i = 0; i < 60; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (i / 59.0f));
                yield return YieldOps.FixedUpdate;
            }

            if (as_voices.isPlaying == false)
            {
                sfxVoices.audioClip.LoadAudioData();

                as_voices = SFXSourcePool.Instance.SpawnSFX(position: transform.position,
#if OTHER_SIGNATURE_ARGS
                                                        sfx: sfxVoices,
                                                        isLooping: false,
                                                        min3d: false,
                                                        isInMusicMixerGroup: false,
                                                        isInSfxDiegMixerGroup: false);
#else
                                                        sfxVoices);
#endif

                stopAudioSourcesOnStart.Add(as_voices);
            }

            for (int i = 0; i < 30; i++)
            {
                yield return YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(value: false);

            supressEventSystem_cts.Cancel();
        }

        private IEnumerator InitializeTitleScreen_DefeatRefuse_RT()
        {
            #region Initialize Screen

            NewPlayerController.Instance.SetInputState_None();

            SupressEventSystem();

            NewPlayerController.Instance.LookAtTitleAlt();

            #region Setup Audio+Dialog

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            titleMusic = SFXSourcePool.Instance.SpawnSFX(position: Vector3.zero,
#if OTHER_SIGNATURE_ARGS
                                                         sfx: sfxTitleMusic,
                                                         isLooping: false,
                                                         min3d: false,
                                                         isInMusicMixerGroup: false,
                                                         isInSfxDiegMixerGroup: false);
#else
                                                         sfxTitleMusic);
#endif

            stopAudioSourcesOnStart.Add(titleMusic);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            sirenMusicInstance = SFXSourcePool.Instance.SpawnSFX(position: Vector3.zero,
#if OTHER_SIGNATURE_ARGS
                                                         sfx: sfxSirenMusic,
                                                         isLooping: false,
                                                         min3d: false,
                                                         isInMusicMixerGroup: false,
                                                         isInSfxDiegMixerGroup: false);
#else
                                                         sfxSirenMusic);
#endif

            #endregion

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Initial Start-Up
            ForestFire.Instance.ShowTitleScreenFireAlt();

            titleScreenUI.gameObject.SetActive(value: true);
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(value: true);
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~

            for (int i = 0; i < 60; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (i / 60f));
                yield return YieldOps.FixedUpdate;
            }


            for (int i = 0; i < 30; i++)
            {
                yield return YieldOps.FixedUpdate;
            }
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(value: false);

            supressEventSystem_cts.Cancel();

            #endregion


        }

        private IEnumerator VictoryCardRetail_Pity_Sequence_RT()
        {
            #region Coroutine Logic

            NewPlayerController.Instance.AllowRestartGame = false;

            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            {
                for (int i = 0; i < 50; i++)
                {
                    NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (i / 49.0f));
                    yield return YieldOps.FixedUpdate;
                }
            }
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Blackout Audio
            float musicInitialVol = 0.0f;
            float sfxDiegeticInitialVol = 0.0f;
            float sfxNondiegeticInitialVol = 0.0f;

            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out musicInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out sfxDiegeticInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out sfxNondiegeticInitialVol);

            for (int i = 0; i < 50; i++)
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(musicInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(sfxDiegeticInitialVol, -80.0f, i / 49.0f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(sfxNondiegeticInitialVol, -80.0f, i / 49.0f));
                yield return YieldOps.FixedUpdate;
            }

            SFXSourcePool.Instance.StopAllSFX();
            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Cam Zoom
            float lerpSpd_i = NewPlayerController.Instance.LerpSpeed;
            NewPlayerController.Instance.LerpSpeed = 1.0f;
            NewPlayerController.Instance.LookAtPoint(Vector3.down * 10.0f, Vector3.down * 1.0f, 70.0f);
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LerpSpeed = lerpSpd_i;
            #endregion
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", sfxNondiegeticInitialVol);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region Audio Wind
            var shitTask = sfxWindDrone.LoadAudioClip_Async(10.0f);
            while (shitTask.Status.IsCompleted() == false)
            {
                yield return YieldOps.FixedUpdate;
            }

            AudioSource as_windDrone = SFXSourcePool.Instance.SpawnSFX(Vector3.zero,
#if OTHER_SIGNATURE_ARGS
                                                                       sfxWindDrone,
                                                                       isLooping: false,
                                                                       min3d: false,
                                                                       isInMusicMixerGroup: false,
                                                                       isInSfxDiegMixerGroup: false);
#else
                                                                       sfxWindDrone);
#endif

            float as_windDrone_vol_i = as_windDrone.volume;
            for (int i = 0; i < 100; i++)
            {
                as_windDrone.volume = Mathf.Lerp(0.0f, as_windDrone_vol_i, (i / 99.0f));
                yield return YieldOps.FixedUpdate;
            }

            #endregion
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region reveal ui
            victoryUI_retail.gameObject.SetActive(true);

            steamButton.gameObject.SetActive(false);
            steamButton2.gameObject.SetActive(false);
            MyUI.SetPositionX(tmpVictoryRetail_prompt.gameObject.GetComponent<RectTransform>(), 0.0f);
            tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Center;
            EventSystem.current.SetSelectedGameObject(null);
            #endregion

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            #region loop

            tmpVictoryRetail.color = Color.red;
            for (int i = 0; i < LK_Solo_EndingText_Victory.Length; i++)
            {
                string Text = LK_Solo_EndingText_Victory[i].GetLocalizedString();
                yield return StartCoroutine(VictoryCard_TextShow(Text));
            }


            #endregion

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            {
                for (int i = 0; i < 100; i++)
                {
                    as_windDrone.volume = Mathf.Lerp(as_windDrone_vol_i, 0.0f, (i / 99.0f));
                    yield return YieldOps.FixedUpdate;
                }

            }

            as_windDrone.Stop();
            Ops.SceneLoadClean(0);
            #endregion
        }

        private IEnumerator VictoryCard_TextShow(string _text)
        {
            tmpVictoryRetail.text = _text;
            victoryUI_retail.gameObject.SetActive(true);

            string TRANSLATE_PROMPT = LK_UI_PromptContinue.GetLocalizedString("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n<color=#00000000>InputGlyph.Use</color> Continue");
            tmpVictoryRetail_prompt.gameObject.SetActive(false);
            tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Center;
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            for (int i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, (i / 49.0f));
                yield return YieldOps.FixedUpdate;
            }
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            for (int i = 0; i < 100; i++)
            {
                if (NewPlayerController.Instance.IsInputtingClick())
                {
                    break;
                }
                yield return YieldOps.FixedUpdate;
            }

            tmpVictoryRetail_prompt.gameObject.SetActive(true);

            for (int i = 0; i < 50; i++)
            {
                tmpVictoryRetail_prompt.color = Color.Lerp(Color.black, Color.white, (i / 49.0f));
                if (NewPlayerController.Instance.IsInputtingClick())
                {
                    break;
                }
                yield return YieldOps.FixedUpdate;
                tmpVictoryRetail_prompt.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(TRANSLATE_PROMPT, inputActionGlyphsTable);
            }

            for (int i = 0; i < 750; i++)
            {
                if (NewPlayerController.Instance.IsInputtingClick())
                {
                    break;
                }
                yield return YieldOps.FixedUpdate;
                tmpVictoryRetail_prompt.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(TRANSLATE_PROMPT, inputActionGlyphsTable);

            }

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            for (int i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, (i / 49.0f));
                yield return YieldOps.FixedUpdate;
            }
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
        }



        private void InitializeTitleScreen_DefeatAccept()
        {
            StartCoroutine(InitializeTitleScreen_DefeatAccept_RT());
        }

        private void InitializeTitleScreen_DefeatRefuse()
        {
            StartCoroutine(InitializeTitleScreen_DefeatRefuse_RT());
        }

        private void InitializeTitleScreen_Victory()
        {
            StartCoroutine(InitializeTitleScreen_Victory_RT());
        }
       



    }
}
