using System;
using System.Collections;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using PracticalAnimatorControl;
#endif
using UnityEngine;
using UnityEngine.Rendering.Universal;
using XtraOps;
#if UNRESOLVED_USINGS
using static BraleDor.BraleDorOps;
#endif
using static MusicManager;
using static SaveData;
using static Dialogue;
using static GameLogic;
using static ZaltaTix.NewPlayerController;
using static Utility;
using static XtraOps.Ops;
#if UNRESOLVED_USINGS
using static XtraOps.XtraOps;
#endif
using System.Collections.Generic;
#if UNRESOLVED_USINGS
using EventFlag = GameLogic.EventFlag;
#endif
using Object = UnityEngine.Object;

namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour, IForceInitialize
    {
        private IEnumerator PlayerDefeat_Sequence_Quick_RT()
        {
            DeclareOngoingSequence(nameof(PlayerDefeat_Sequence_Quick_RT));

            GameLogic.Instance.GameSet = true;
            NewPlayerController.Instance.SetInputState_None();

            UniTask loadTask_i = sfxTurnIndicatorDefeat.LoadAudioClip_Async(1f);
            while (!loadTask_i.Status.IsCompleted())
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            loadTask_i = sfxStab4.LoadAudioClip_Async(1f);
            while (!loadTask_i.Status.IsCompleted())
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            loadTask_i = pds_sfxVoices.LoadAudioClip_Async(1f);
            while (!loadTask_i.Status.IsCompleted())
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            loadTask_i = pds_sfxDramaticPulse.LoadAudioClip_Async(1f);
            while (!loadTask_i.Status.IsCompleted())
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            GameLogic.Instance.DisableAllFieldCards();
            GameLogic.Instance.SetFieldCardCollision(false);
            gi_attackTheHostTrigger.gameObject.SetActive(false);
            NewPlayerController.Instance.LookAtField();

            SFXSourcePool.Instance.TryGetAmgMusicVolume_Linear(out var musicVol_i);
            var sirenVol_i = TutorialSequence.Instance.SirenMusic.volume;

            for (int i = 0; i < 60; ++i)
            {
                SFXSourcePool.Instance.SetAmgMusicVolume_Linear(Mathf.Lerp(musicVol_i, 0f, i / 59f));
                TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenVol_i, 0f, i / 59f);
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            MusicManager.Instance.ActuallyStopHolyShit();
            TutorialSequence.Instance.SirenMusic.Stop();
            GameLogic.Instance.UpdateTurnIndicator("-GAME SET-", true, sfxTurnIndicatorDefeat);

            for (int i = 0; i < 90; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint, pds_cam1LookFromPoint, 70f, false, false);

            for (int i = 0; i < 50; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            dialogueInstance.SayHashed(Dialogue.DialogueHash._AFAD6289, true, false);
            while (Dialogue.Instance.IsSpeaking)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookAtField();

            for (int i = 0; i < 50; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            var aiCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

            var headSphere = aiCinematicRig.Head.gameObject;
            TryFindObjectByNameRecursive(aiCinematicRig.gameObject, "DEF-spine.006", out headSphere);

            var playerCameraPosition = NewPlayerController.Instance.ThisCamera.transform.position;

            NewPlayerController.Instance.LookAtPoint(headSphere.transform.position, playerCameraPosition, 35f, false, false);

            NewPlayerController.Instance.PPVolume.profile.TryGet<Vignette>(out var vignette_i);
            vignette_i.active = true;
            vignette_i.intensity.value = 0f;

            aiCinematicRig.Props[0].SetActive(true);
            var propScale_i = aiCinematicRig.Props[0].transform.localScale;

            for (int i = 0; i < 60; ++i)
            {
                vignette_i.intensity.value = Mathf.Lerp(vignette_i.intensity.value, 0.4f, 0.25f);
                aiCinematicRig.Props[0].transform.localScale = Vector3.Lerp(aiCinematicRig.Props[0].transform.localScale, propScale_i, 0.25f);
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            vignette_i.intensity.value = 0.4f;
            aiCinematicRig.Props[0].transform.localScale = propScale_i;

            Dialogue.Instance.SetPlaneDistance(0.25f);
            Dialogue.Instance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            Dialogue.Instance.SpeechSFX.pitch -= 0.05f;
            Dialogue.Instance.SpeechSFX.volume += 0.5f;
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._5506435A, printSlowly: true);
            while (Dialogue.Instance.IsSpeaking)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose();
            Dialogue.Instance.SetPlaneDistance(0.05f);

            yield return XtraOps.YieldOps.FixedUpdate;

            var opponentRig_i = GameLogic.Instance.Opponent.CinematicRig;

            if (!opponentRig_i.TryGetMetaData("taptap_lookAtPoint", out Vector3 lookAtPoint_i)) yield break;
            if (!opponentRig_i.TryGetMetaData("taptap_lookFromLocalPoint", out Vector3 lookFromPoint_i)) yield break;

            NewPlayerController.Instance.LookAtPoint(lookAtPoint_i, lookFromPoint_i, 70f, false, false);

            for (int i = 0; i < 20; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            opponentRig_i.PlayAnimation(1);

            yield return XtraOps.YieldOps.FixedUpdate;

            while (!opponentRig_i.IsCurrentClipFinished(0))
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            for (int i = 0; i < 50; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtUtilityShelf();

            yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookFromCamera(NewPlayerController.Instance.UtilityLiftCamera);
            NewPlayerController.Instance.LerpPrimaryLight(NewPlayerController.Instance.transform);

            var utilityShelf_i = GameLogic.Instance.GetCurrentPlayerUtilityShelf();
            utilityShelf_i.DeliverUtility(UtilityType.Hatchet, false, true, false);
            utilityShelf_i.UtilityLiftRef.DismissButton.GetComponent<Collider>().enabled = false;

            while (utilityShelf_i.UtilityLiftRef.ShelfSlot.StoredUtility == null)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            var storedUtility_i = utilityShelf_i.UtilityLiftRef.ShelfSlot.StoredUtility;

            var voices_i = SFXSourcePool.Instance.SpawnSFX(storedUtility_i.transform.position, pds_sfxVoices);
            AnimatorOps.AddParentConstraint(voices_i.gameObject, storedUtility_i.gameObject, Vector3.zero, Vector3.zero);

            SFXSourcePool.Instance.SetAmgMusicVolume_Linear(musicVol_i);

            as_dramaticPulse = SFXSourcePool.Instance.SpawnSFX(storedUtility_i.transform.position, pds_sfxDramaticPulse);

            while (!utilityShelf_i.UtilityLiftRef.IsPresent)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            for (int i = 0; i < 50; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            dialogueInstance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._A2E2B0A1, printSlowly: true);
            while (dialogueInstance.IsSpeaking)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            dialogueInstance.Clear();
            dialogueInstance.ForceClose();

            otherCinematicRig.PlayAnimation(0);
            gi_acceptDealTrigger.gameObject.SetActive(true);
            NewPlayerController.Instance.SetInputState_UseOnly();

            while (utilityShelf_i.UtilityLiftRef.ShelfSlot.StoredUtility != null)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtUtilityShelf();

            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.SetInputState_All();

            while (Utility.HeldUtility != null)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            ClearOngoingSequence();
            PlayerDefeatAccept_Sequence();
            PlayerDefeatRefuse_Sequence();
        }

        private IEnumerator PlayerDefeatAccept_Sequence_RT()
        {
            while (Ending is not (Endings.Defeat_Accept or Endings.Defeat_Refuse))
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            if (Ending is not Endings.Defeat_Accept) yield break;

            DeclareOngoingSequence(nameof(PlayerDefeatAccept_Sequence_RT));

            NewPlayerController.Instance.SetInputState_None();

            GameLogic.Instance.InitializeTurnIndicator("-NEW HOST-");

            for (int i = 0; i < 100; ++i)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            dialogueInstance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._D21EF7D2, printSlowly: true);
            while (dialogueInstance.IsSpeaking)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            dialogueInstance.Clear();
            dialogueInstance.ForceClose();

            var aiCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

            var headSphere = aiCinematicRig.Head.gameObject;

            var playerCameraPosition = NewPlayerController.Instance.ThisCamera.transform.position;

            NewPlayerController.Instance.LookAtPoint(headSphere.transform.position, playerCameraPosition);

            Dialogue.Instance.SetPlaneDistance(0.25f);
            Dialogue.Instance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._6BE5889D, printSlowly: true);
            while (Dialogue.Instance.IsSpeaking)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose();
            Dialogue.Instance.SetPlaneDistance(0.05f);

            yield return YieldOps.FixedUpdate;

            var hatchetAI = Object.Instantiate(hatchetRef, Vector3.zero, Quaternion.identity).GetComponent<Utility>();
            GameLogic.Instance.IsTurnStalled = true;
            GameLogic.Instance.NextTurn(true, true);

            while (GameLogic.Instance.IsPlayersTurn())
            {
                yield return YieldOps.FixedUpdate;
            }
            
            hatchetAI.AI_UtilityFunction_Hatchet();
         
            var threshold_1 = 68;
            var threshold_2 = 120;
            
            while (!aiCinematicRig.Animator.IsCurrentStateName(aiCinematicRig.AnimationNames[9]))
            {
                yield return null;
            }
            
            SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxStab4);
            
            while (aiCinematicRig.Animator.GetCurrentFrame() < threshold_1)
            {
                yield return null;
            }
            
            aiCinematicRig.Props[0].SetActive(false);
            
            yield return YieldOps.FixedUpdate;

            aiCinematicRig.Props[0].SetActive(true);
            
            while (aiCinematicRig.Animator.GetCurrentFrame() < threshold_2)
            {
                yield return null;
            }

            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            NewPlayerController.Instance.ImgBlackout.color = Color.black;

            SFXSourcePool.Instance.TryGetAmgMusicVolume_Linear(out var musicVol_i);
            SFXSourcePool.Instance.TryGetAmgSfxDiegeticVolume_Linear(out var sfxDVol_i);

            SFXSourcePool.Instance.SetAmgMusicVolume_dB(-999f);
            SFXSourcePool.Instance.SetAmgSfxDiegeticVolume_dB(-999f);

            as_dramaticPulse?.Stop();

            var playerBoom = SFXSourcePool.Instance.SpawnSFX(transform.position, pds_sfxBoom);
            var playerHit = SFXSourcePool.Instance.SpawnSFX(transform.position, pds_sfxHit);

            while (playerBoom.isPlaying)
            {
                yield return YieldOps.FixedUpdate;
            }

            s_EventFlag_TutorialPassed = false;

            Time.timeScale = 0.001f;

            var t_i = DateTime.Now.AddMilliseconds(5000);

            while (DateTime.Now < t_i)
            {
                yield return null;
            }

            if (GameLogic.Instance.CurrentDifficulty != Difficulty.Normal)
            {
                SaveData.Instance.Solo_AcceptedFinalDeal = true;
                Save();
            }

            var skipPostExposition = false;
            if (s_EventFlag_PlayerDefeatAcceptExposition) skipPostExposition = true;
            if (GameLogic.Instance.CurrentDifficulty == Difficulty.Pity) skipPostExposition = true;

            if (!skipPostExposition)
            {
                var ol_i = new List<GameObject> { hatchetAI.gameObject, GameLogic.Instance.GetAllTowerCards().First().gameObject }.ToList();
                yield return StartCoroutine(PlayerDefeatAccept_Exposition_Sequence_RT(ol_i.ToArray()));
            }

            UniTask.Create(async () =>
            {
                try
                {
                    var castle_i = DateTime.Now.AddSeconds(10);

                    while (DateTime.Now < castle_i)
                    {
                        try
                        {
                            if (aiCinematicRig == null) break;
                        }
                        catch (Exception)
                        {
                            break;
                        }

                        await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    }

                    SFXSourcePool.Instance.TryGetAmgMusicVolume_Linear(out var v1_i);
                    SFXSourcePool.Instance.TryGetAmgSfxDiegeticVolume_Linear(out var v2_i);

                    if (20f * Mathf.Log10(v1_i) < -79f)
                    {
                        SFXSourcePool.Instance.SetAmgMusicVolume_Linear(musicVol_i);
                    }

                    if (20f * Mathf.Log10(v2_i) < -79f)
                    {
                        SFXSourcePool.Instance.SetAmgSfxDiegeticVolume_dB(20f * Mathf.Log10(sfxDVol_i));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"{e}");
                }
            });

            ClearOngoingSequence();
            Ops.SceneLoadClean();
        }
    }
}
