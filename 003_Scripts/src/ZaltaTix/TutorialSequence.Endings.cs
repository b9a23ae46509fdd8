using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BraleDor;
using Cysharp.Threading.Tasks;
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using UnityEngine.Experimental.Rendering;
#endif
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using XtraOps;
using static LocalizationManagerRuntime.LocalizationManager;
using static GameLogic;
using static XtraOps.Ops;
using WaitUntil = UnityEngine.WaitUntil;
using Object = UnityEngine.Object;
using BindingFlags = System.Reflection.BindingFlags;
using StrOps = XtraOps.StrOps;
using YieldOps = XtraOps.YieldOps;
using ForestFire = BraleDor.ForestFireManager;


namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour, IForceInitialize
    {

        //Final Gambit
        //Red Eyes appear.
        //Lighting and color is red
        //The AI Opponent's "speaking" voice is distorted.
        IEnumerator FinalGambitSequence_RT()
        {

            #region Raised Arms
            while (!GameLogic.Instance.IsPlayersTurn())
                yield return YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookAtField();

            //Load sting.
            UniTask asyncTaskLoadSFX = sfxStab3.LoadAudioClip_Async(1);
            while (!asyncTaskLoadSFX.Status.IsCompleted())
                yield return null;

            //Wait a couple seconds...
            for (int i = 0; i < 100; ++i)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }
            #endregion

            #region Red Eyes, Dialogue 1
            //Clear the dialogue box.
            Dialogue.Instance.Clear();

            //Say first line.
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._279CD097);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            //Clear the dialogue box.
            Dialogue.Instance.Clear();


            //End blocking time.
            for (int i = 0; i < 25; ++i)
                yield return YieldOps.FixedUpdate;
            #endregion

            #region Distortion, Dialogue 2

            //Say second line.
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._2015D026);

    
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            //Clear the dialogue box.
            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose(false);

            //End blocking time.
            for (int i = 0; i < 25; ++i)
                yield return YieldOps.FixedUpdate;
            #endregion


            #region Setup Next Op
            var aiCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

            GameObject aiRedHead = aiCinematicRig.Head.gameObject;
            Vector3 playerCamPos = NewPlayerController.Instance.ThisCamera.transform.position;

            NewPlayerController.Instance.LookAtPoint(aiRedHead.transform.position, playerCamPos, 35, false, false);

            if ( NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette vignette) )
            {
                vignette.active = true;
                vignette.intensity.value = 0f;
                
            }

            GameObject tRedEye = aiCinematicRig.Props[0];
            tRedEye.SetActive(true);
            tRedEye.GetComponent<AudioSource>().Stop();
                

            Vector3 redEyeIScale = tRedEye.transform.localScale;
#endregion

#region World Red Glow

            //Fade glowy eyes in, make screen red. 
                for (int i = 0; i < 50; ++i)
                {

                    vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, 0.25f);

                    tRedEye.transform.localScale = Vector3.Lerp(tRedEye.transform.localScale, redEyeIScale, 0.25f);

                    yield return YieldOps.FixedUpdate;
                }
            #endregion

            #region Distorted Dialogue
            vignette.intensity.value = 0.25f;
            tRedEye.transform.localScale = redEyeIScale;


            Dialogue.Instance.SetPlaneDistance(0.25f);


            //Init dialogue position.
            Dialogue.Instance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            Dialogue.Instance.SpeechSFX.pitch -= 0.05f;
            float speechInitialVol = Dialogue.Instance.SpeechSFX.volume;
            Dialogue.Instance.SpeechSFX.volume += 0.5f;

            //Say final dialogue.
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._9BF81D27);
            while (Dialogue.Instance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose(false);

            Dialogue.Instance.SetBoxColor(Color.white);
            Dialogue.Instance.SpeechSFX.pitch += 0.05f;
            Dialogue.Instance.SpeechSFX.volume = speechInitialVol;
            Dialogue.Instance.SetPlaneDistance(0.05f);

            yield return YieldOps.FixedUpdate;


            //Wait a couple seconds...
            for (int i = 0; i < 50; ++i)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtField();

            //Fade off red eyes.
            for (int i = 0; i < 50; ++i)
            {

                vignette.intensity.value = Mathf.Lerp(0.25f, 0f, i / 49f);


                tRedEye.transform.localScale = Vector3.Lerp(redEyeIScale, (Vector3.zero), i / 49f);

                
                yield return YieldOps.FixedUpdate;
            }


            vignette.active = false;
            tRedEye.transform.localScale = redEyeIScale;
            tRedEye.SetActive(false);

            NewPlayerController.Instance.SetInputState_All();

#endregion

            s_EventFlag_FinalGambitDialogue = true;

            yield break;

        }


        #region 748 Cutscene
        [Cutscene("Event_PlayerVictory", "Called when The Host flips over their Tower Card.")]
        static void Event_PlayerVictory()
        {
            if (Instance != null)
            {
                Instance!.PlayerVictory_Sequence();
            }
        }
        #endregion
        [UnityEventCallback]
        public void PlayerVictory_Sequence()
        {
            StartCoroutine(PlayerDefeatWin_Sequence());
        }

        IEnumerator PlayerVictory_Sequence_RT()
        {

            GameObject aiOpponent = GameLogic.Instance.Opponent.gameObject;
            Transform aiRoot = (aiOpponent != null) ? aiOpponent.transform.root : null;
            GameObject aiRootGO = (aiRoot != null) ? aiRoot.gameObject : null;
            Renderer aiPlayerRenderer = (aiRootGO != null) ? aiRootGO.GetComponentInChildren<Renderer>() : null;

            Material[] rendererMats = (aiPlayerRenderer != null) ? aiPlayerRenderer.materials : null;
            if ((rendererMats != null) && (rendererMats.Length > 0))
                rendererMats[0] = pds_burnerMat;

            if ((aiRootGO != null) && (rendererMats != null))
            {
                Renderer targetRenderer = aiRootGO.GetComponentInChildren<Renderer>();
                if (targetRenderer != null)
                    targetRenderer.materials = rendererMats;
            }

            if (rendererMats != null)
            {
                foreach (Material z in rendererMats)
                    z.SetFloat("_Progress", 1f);
            }

            CinematicRig otherCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

            GameObject tRedEye = null;
            if ((otherCinematicRig != null) && (otherCinematicRig.Props is { Length: > 0 }))
                tRedEye = otherCinematicRig.Props[0];


            #region Preemptive Camera Dolly
            //Stop player.
            NewPlayerController.Instance.SetInputState_None();

            //Wait for half a sec
            for (int i = 0; i < 66;++i)
            {
                yield return YieldOps.FixedUpdate;
            }
            #endregion
            NewPlayerController.Instance.LookAtField();

            //Wait for 1 seconds.
            for (int i = 0; i < 86; ++i)
            {
                yield return YieldOps.FixedUpdate;
            }


            //Say Final Words /////////////////////////////////////////////////////////////
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._C43742DF);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;







            UniTask asyncTaskLoadSFX;
            yield return YieldOps.FixedUpdate;

            //Load SFX
            asyncTaskLoadSFX = pds_sfxFireManBurn.LoadAudioClip_Async(1);
            while (!asyncTaskLoadSFX.Status.IsCompleted())
                yield return YieldOps.FixedUpdate;


            var fireManSFX = SFXSourcePool.Instance.SpawnSFX(transform.position,
                pds_sfxFireManBurn, false, false, false, false, false);

            pds_embersVFX.gameObject.SetActive(true);
            pds_embersVFX.Play();

            float pds_realTime = 0;
            float pds_burnProgress = 0;

            Vector3 redEyeIScale = tRedEye.transform.localScale;
            for (float pds_time = 0; pds_time < pds_sfxFireManBurn.audioClip.length * Time.timeScale; pds_time += Time.deltaTime)
            {
                pds_realTime = pds_time/Time.timeScale; 
                pds_burnProgress = Mathf.Clamp(pds_realTime, pds_burnProgressStart, pds_burnProgressStart + pds_burnProgressDuration) / pds_burnProgressDuration;

                foreach ( Material z in rendererMats )
                {
                    z.SetFloat("_Progress", Mathf.Lerp(pds_startingBurnProgress, 0f, pds_burnProgress));
                }

                if (pds_burnProgress >= 1f)
                {
                    pds_embersVFX.Stop();
                }
                tRedEye.transform.localScale = Vector3.Lerp(redEyeIScale, (Vector3.zero), pds_burnProgress);

                yield return null;
            }
            pds_embersVFX.Stop();
            tRedEye.SetActive(false);
            aiPlayerRenderer.enabled = false;

            //////////////////////////////////////////////////////////////////////////////////////////////////////

            {
                NewPlayerController.Instance.LookAtField();
                for (int i = 0; i < 50; ++i)
                {
                    yield return YieldOps.FixedUpdate;
                }


                asyncTaskLoadSFX = pds_sfxOwnTowerFall.LoadAudioClip_Async(1);

                for (int i = 0; i < 25; ++i)
                {
                    if (pds_sfxOwnTowerFall.audioClip.loadState == AudioDataLoadState.Loaded)
                        break;

                    yield return YieldOps.FixedUpdate;
                }

                AudioSource sfxThing = SFXSourcePool.Instance.SpawnSFX(this.transform.position,
                    pds_sfxOwnTowerFall, false, false, false, false, false);

                for (int i = 0; i < 120; ++i)
                {
                    NewPlayerController.Instance.SetTurbulence(300 * 3.42f * (i / (120f - 1f)),
                        1 * (i / (120f - 1f)));

                    yield return null;
                    yield return new WaitForSeconds(1 / 60f);
                }


                NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
                for (int i = 0; i < 60; ++i)
                {
                    NewPlayerController.Instance.SetTurbulence(300 * 3.42f, 1);

                    NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, i / (60f - 1f));

                    yield return null;
                    yield return new WaitForSeconds(1 / 60f);
                }

                while (sfxThing.isPlaying)
                    yield return YieldOps.FixedUpdate;
            }

            s_EventFlag_TutorialPassed = false;

            SaveData.Instance.Solo_RejectedFinalDeal = true;

            SaveData.Save();

            //Scene Switch here
            {
                bool doCutscene = false;

                if (s_EventFlag_PlayerDefeatRefuseExposition)
                    doCutscene = true; // Ending already seen!
                else if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
                    doCutscene = true;

                if (!doCutscene)
                {
                    GameObject[] destroyObjs = new[] { aiRootGO };
                    yield return StartCoroutine(PlayerDefeatRefuse_Exposition_Sequence_RT(destroyObjs));
                }
                
            }


            
            //Go back to main campaign scene.
            SceneLoadClean(0);
        }




        #region Retail
        IEnumerator PlayerDefeatAccept_Exposition_Sequence_RT(GameObject[] _destroyObjs)
        {
		    try
		    {
                ForestFire.Instance.DestroyAllFires();
            }
		    catch (Exception e)
		    {
                Debug.LogError(e);
            }

            foreach (GameObject go in _destroyObjs)
            {
                try
                {
                    Object.Destroy(go);
                }
                catch 
                {
                    // ignored
                }
            }

            //Setup camera post-guillotine.
            Time.timeScale = 1f;
            float lerpSpd_i = NewPlayerController.Instance.LerpSpeed;
            NewPlayerController.Instance.LerpSpeed = 1f;
            NewPlayerController.Instance.LookAtPoint(Vector3.down * 10f, 
                Vector3.down * 1.0f, 70, false, false);
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LerpSpeed = lerpSpd_i;


            //Start VFX.
            AudioSource as_windDrone = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxWindDrone, false);
            float as_windDrone_vol_i = as_windDrone.volume;
            for (int i = 0; i < 100; ++i)
            {
                as_windDrone.volume = Mathf.Lerp(0, as_windDrone_vol_i, i / 99f);

                yield return YieldOps.FixedUpdate;
            }


            victoryUI_retail.gameObject.SetActive(true);

            steamButton.gameObject.SetActive(false);
            steamButton2.gameObject.SetActive(false);

            tmpVictoryRetail_prompt.gameObject.GetComponent<RectTransform>().SetPositionX(0);
            tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Center;

            EventSystem.current.SetSelectedGameObject(null);

            tmpVictoryRetail.color = Color.red;
            for (int i = 0; i < LK_Solo_EndingText_DefeatAccept.Length; ++i)
            {
                string entryText = LK_Solo_EndingText_DefeatAccept[i].GetLocalizedString();
                yield return StartCoroutine(VictoryCard_TextShow(entryText));
            }

            //End blackout.
            for (int i = 0; i < 100; ++i)
            {
                as_windDrone.volume = Mathf.Lerp(as_windDrone_vol_i, 0f, i / 99f);

                yield return YieldOps.FixedUpdate;
            }
            as_windDrone.Stop();

            s_EventFlag_PlayerDefeatAcceptExposition = true;

        }


        IEnumerator PlayerDefeatRefuse_Exposition_Sequence_RT(GameObject[] _destroyObjs)
        {
		    try
		    {
                ForestFire.Instance.DestroyAllFires();
            }
		    catch (Exception e)
		    {
                Debug.LogError(e);
            }

            #region Destroy Burnt Card, if any.
            foreach ( GameObject go in _destroyObjs )
		    {
                try
                {
                    Destroy(go);
                }
                catch
                {
                 
                }
            }
            #endregion

            //Setup camera post-guillotine.
            #region Look Off Into Sky
            Time.timeScale = 1f;
            float lerpSpd_i = NewPlayerController.Instance.LerpSpeed;
            NewPlayerController.Instance.LerpSpeed = 1f;
            NewPlayerController.Instance.LookAtPoint(Vector3.down * 10f, 
                Vector3.down * 1.0f, 70, false, false);
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LerpSpeed = lerpSpd_i;


            //Start VFX.
            AudioSource as_windDrone = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxWindDrone, false);
            float as_windDrone_vol_i = as_windDrone.volume;
            for (int i = 0; i < 100; ++i)
            {
                as_windDrone.volume = Mathf.Lerp(0, as_windDrone_vol_i, i / 99f);

                yield return YieldOps.FixedUpdate;
            }
            #endregion


            victoryUI_retail.gameObject.SetActive(true);

            steamButton.gameObject.SetActive(false);
            steamButton2.gameObject.SetActive(false);

            tmpVictoryRetail_prompt.gameObject.GetComponent<RectTransform>().SetPositionX(0);
            tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Center;

            EventSystem.current.SetSelectedGameObject(null);

            tmpVictoryRetail.color = Color.red;
            for (int i = 0; i < LK_Solo_EndingText_DefeatRefuse.Length; ++i)
            {
                string entryText = LK_Solo_EndingText_DefeatRefuse[i].GetLocalizedString();
                yield return StartCoroutine(VictoryCard_TextShow(entryText));
            }

            //End blackout.
            for (int i = 0; i < 100; ++i)
            {
                as_windDrone.volume = Mathf.Lerp(as_windDrone_vol_i, 0f, i / 99f);

                yield return YieldOps.FixedUpdate;
            }
            as_windDrone.Stop();

            s_EventFlag_PlayerDefeatRefuseExposition = true;
        }
        #endregion

        
        #region 748 Cutscene
        private async UniTask OpponentTowerFall()
        {
            try
            {
                pds_opponentTower.SetActive(true);

                pds_oppTowerInitialPosition = pds_opponentTower.transform.position;

                Debug.Log($"//Opponents tower falls over.");
                await pvs_sfxTowerFall.LoadAudioClip_Async(1);

                AudioSource asTowerFall = SFXSourcePool.Instance.SpawnSFX(Vector3.zero,
                    pvs_sfxTowerFall, false, false, false, false, false);


                while (asTowerFall.time < pds_oppTowerFallStartTime)
                {
                    await UniTask.Delay(33);
                }

                Debug.Log($"//Tower starts falling");
                Rigidbody rb = pds_opponentTower.AddComponent<Rigidbody>();
                rb.useGravity = false;

                Debug.Log($"//Wait for sfx to stop.");

                while (asTowerFall.isPlaying)
                {
                    rb.velocity += pds_oppTower_gravity;
                    await UniTask.Delay(16);
                }


                GameLogic.Instance.CutRadio();
                pds_opponentTower.SetActive(false);
                pds_opponentTower.transform.position = pds_oppTowerInitialPosition;
                Destroy(rb);
            }
            catch (Exception e)
            {
                DebugConsole.LogError($"{e}", null, true, false, true);
            }
        }
        #endregion

        
        #region 748 Cutscene
        [Cutscene("Event_PlayerDefeat", "Called when player flips over their Tower Card.")]
        static void Event_PlayerDefeat()
        {
            if (Instance != null)
            {
                Instance!.PlayerDefeat_Sequence();
            }
        }
        #endregion
        [Callback] public void PlayerDefeat_Sequence()
        {
            if (!s_EventFlag_PlayerDefeatDialogue)
            {
                StartCoroutine(PlayerDefeat_Sequence_RT());
                s_EventFlag_PlayerDefeatDialogue = true;
            }
            else
                StartCoroutine(PlayerDefeat_Sequence_Quick_RT());
        }

        #region Dialogue
#if DUPLICATE_MEMBER // Left out: lesser copies of members TutorialSequence declares twice; the built ones stand in TutorialSequence.PlayerDefeat.cs (PlayerDefeat_Sequence_RT; this one is mostly another game's board and portrait code) and TutorialSequence.PlayerDefeatAccept.cs (PlayerDefeat_Sequence_Quick_RT).
        IEnumerator PlayerDefeat_Sequence_RT()
        {
            CinematicRig otherCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
            GameObject tRedEye = (otherCinematicRig != null && otherCinematicRig.Props is { Count: > 0 }) ? otherCinematicRig.Props[0] : null;
            
            bool doOthers = s_EventFlag_PlayerDefeatRefuseExposition;
            if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
                doOthers = true;

            #region Preemptive Camera Dolly
            //Stop player.
            NewPlayerController.Instance.SetInputState_None();

            //Wait a while.
            for (int i = 0; i < 100; ++i)
            {
                yield return YieldOps.FixedUpdate;
            }
            #endregion

            NewPlayerController.Instance.LookAtField();

            //Let camera lerp to position.
            for (int i = 0; i < 75; ++i)
            {
                yield return YieldOps.FixedUpdate;
            }


            GameLogic.Instance.InitializeTurnIndicator("-REJECTED-");

            //Flash the red, flash the dead...
            if (NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette vignette))
            {
                vignette.active = true;
            }


            #region Music Fade - Reset Camera
            {
                float musicInitialVol = as_dramaticPulse.volume;
                float viv = vignette.intensity.value;

                for (int i = 0; i < 120; ++i)
                {
                    as_dramaticPulse.volume = Mathf.Lerp(musicInitialVol, 0f, i / (120f - 1f));
                    vignette.intensity.value = Mathf.Lerp(viv, 0f, i / (120f - 1f));
                    yield return YieldOps.FixedUpdate;
                }

                vignette.active = false;

                as_dramaticPulse?.Stop();
            }
            #endregion

            //Zoom!
            #region Final Stare
            {
                NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint, pds_cam1LookFromPoint, 70, false, false);

                //Let camera lerp to position.
                for (int i = 0; i < 50; ++i)
                {
                    yield return YieldOps.FixedUpdate;
                }
            }
            #endregion

            //Say Final Words /////////////////////////////////////////////////////////////
            dialogueInstance.SayHashed(Dialogue.DialogueHash._C43742DF);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            

            yield return YieldOps.FixedUpdate;

            #region BURNING TIME

            {
                UniTask asyncTaskLoadSFX;


                //Load SFX
                asyncTaskLoadSFX = pds_sfxFireManBurn.LoadAudioClip_Async(1);
                while (!asyncTaskLoadSFX.Status.IsCompleted())
                    yield return YieldOps.FixedUpdate;


                var fireManSFX = SFXSourcePool.Instance.SpawnSFX(transform.position,
                    pds_sfxFireManBurn, false, false, false, false, false);

                pds_embersVFX.gameObject.SetActive(true);
                pds_embersVFX.Play();

                float pds_realTime = 0;
                float pds_burnProgress = 0;

                Vector3 redEyeIScale = tRedEye.transform.localScale;
                for (float pds_time = 0;
                     pds_time < pds_sfxFireManBurn.audioClip.length * Time.timeScale;
                     pds_time += Time.deltaTime)
                {
                    pds_realTime = pds_time / Time.timeScale;
                    pds_burnProgress = Mathf.Clamp(pds_realTime, pds_burnProgressStart,
                                           pds_burnProgressStart + pds_burnProgressDuration) /
                                       pds_burnProgressDuration;


                    if ( otherCinematicRig is not null && otherCinematicRig.Shader is not null )
                    {
                        otherCinematicRig.Shader.SetProgress(Mathf.Lerp(pds_startingBurnProgress, 0f, pds_burnProgress));
                    }

                    if (pds_burnProgress >= 1f)
                    {
                        pds_embersVFX.Stop();
                    }

                    tRedEye.transform.localScale = Vector3.Lerp(redEyeIScale, (Vector3.zero), pds_burnProgress);
                    Debug.Log($"pds_time: {pds_time} | pds_realTime: {pds_realTime} | burnProgress: {pds_burnProgress}");

                    yield return null;
                }

                pds_embersVFX.Stop();
                tRedEye.SetActive(false);

                foreach ( var go in doOthers ? gameObjsToShake_Alt : gameObjsToShake )
                    go.SetActive(true);


                //////////////////////////////////////////////////////////////////////////////////////////////////////

                if (doOthers)
                {
                    for (int i = 0; i < 50; ++i)
                    {
                        yield return YieldOps.FixedUpdate;
                    }

                    NewPlayerController.Instance.LookAtField();

                    for (int i = 0; i < 50; ++i)
                    {
                        yield return YieldOps.FixedUpdate;
                    }
                }
                else
                {
                    GameObject aiMainRig = null;

                    try
                    {
                        CinematicRig aiCinRig =
                            GameLogic.Instance.Opponent.gameObject.transform.root.gameObject.GetComponent<CinematicRig>();

                        if (aiCinRig != null)
                        {
                            aiMainRig = aiCinRig.GetMainRig();

                            NewPlayerController.Instance.SetInputState_None();

                            NewPlayerController.Instance.LookAtPoint(aiMainRig.transform.position, 5f, 30f,
                                false);
                        }
                    }
                    catch
                    {
                    }

                    for (int i = 0; i < 65; ++i)
                    {
                        yield return YieldOps.FixedUpdate;
                    }

                    if (aiMainRig != null)
			        {
                        Rigidbody aiRigidBody = aiMainRig.AddComponent<Rigidbody>() as Rigidbody;

                        Collider coll = aiMainRig.GetComponent<Collider>();

                        //Move inside collider...
                        coll.gameObject.transform.SetPositionAndRotation(
                            new Vector3(
                                aiRigidBody.transform.position.x,
                                aiRigidBody.transform.position.y + coll.bounds.extents.y,
                                aiRigidBody.transform.position.z), Quaternion.identity);


                        aiRigidBody.angularDrag = 0f;
                        aiRigidBody.useGravity = false;

                    
                        for (int i = 0; i < 80; ++i)
                        {
                            aiMainRig.transform.localPosition -= Vector3.up * -0.02f;

                            yield return YieldOps.FixedUpdate;
                        }


                        aiRigidBody.angularDrag = 0.05f;
                        aiRigidBody.useGravity = true;

                        Instantiate(prefab_WoodenPop, 
                            new Vector3(
                                aiRigidBody.transform.position.x,
                                aiRigidBody.transform.position.y, 
                                aiRigidBody.transform.position.z), Quaternion.Euler(-90, 0, 0));

                        Rigidbody rb = Instantiate(prefab_WoodenLog, aiRigidBody.transform.position,
                            Quaternion.identity) as Rigidbody;

                        rb.AddRelativeForce(Vector3.up * 2000.0f);

                        NewPlayerController.Instance.SetInputState_None();
                    }
                    else
                    {
                        DebugConsole.LogError("Couldn't find AI Card to destroy.");
                    }

                    for (int i = 0; i < 150; ++i)
                    {
                        yield return YieldOps.FixedUpdate;
                    }
                }
            }
            #endregion

            #region Portrait Shuddering
			{

                PortraitPool pool = GameObject.Find("PlayersPortrait").GetComponent<PortraitPool>();
                 while ( true )
                {
                    bool stillAssigned = false;

                    foreach (PortraitPool.SPortraitPoolElement element in pool.Pool)
                    {
                        if (element.shaker == FlickerCardDisplay.Shaker)
                        {
                            stillAssigned = true;
                            break;
                        }
                    }

                    if (!stillAssigned)
                        break;

                    yield return null;
                }


            }
            #endregion
            Camera pCam = NewPlayerController.Instance.ThisCamera;
            GameObject stuffHolder = Instantiate(prefab_StuffHolder_LaserBackgrounds, pCam.transform);
			{

                NewPlayerController.Instance.LookAtRotation(Quaternion.Lerp(pce_opponentTower.transform.rotation, 
                    pce_playerTower.transform.rotation, 0.5f), 70, false);
                yield return YieldOps.FixedUpdate;


                //Prepare audio.
                UniTask asyncTaskLoadSFX;

				asyncTaskLoadSFX = sfxBurnBad.LoadAudioClip_Async(1);
                while (!asyncTaskLoadSFX.Status.IsCompleted())
                    yield return YieldOps.FixedUpdate;


                Shader.SetGlobalFloat("_NightStars", 0.5f);



                UniTask<Rigidbody> inspectCardTask = CardInspectionScriptOps.CreateInspectionObject(stuffHolder.transform.GetChild(0).gameObject, // opponent tower
                    -autoSkip, false, evt_largeShake: true);
                UniTask<Rigidbody> inspectCardTask2 = CardInspectionScriptOps.CreateInspectionObject(stuffHolder.transform.GetChild(1).gameObject, // player tower
                    -autoSkip, true, evt_largeShake: true);

                while (!inspectCardTask.Status.IsCompleted())
                {
                    yield return YieldOps.FixedUpdate;
                }

                while (!inspectCardTask2.Status.IsCompleted())
                {
                    yield return YieldOps.FixedUpdate;
                }

                GameObject redTowerMain = pce_playerTower.transform.GetChild(0).gameObject;
                //Setup laser tubes.
                {
                    Transform ttFirstChild = redTowerMain.transform.GetChild(0);
                    GameObject child = ttFirstChild ? ttFirstChild.gameObject : null;
                    if (child == null || child.name != "LaserContainer")
                    {
                        List<GameObject> newChildren = new List<GameObject>();
                        newChildren.Add(child);

                        GameObject laserRepository = new GameObject("LaserContainer");
                        laserRepository.transform.SetParent(redTowerMain.transform);
                    
                        for ( int j = 1; j < redTowerMain.transform.childCount; ++j )
                        {
                            newChildren.Add(redTowerMain.transform.GetChild(j).gameObject);

                            redTowerMain.transform.GetChild(j).SetParent(laserRepository.transform);
                        }


                        if (newChildren.Count > 0)
                        {
                            GameObject buildLab = new GameObject("BuildLab");
                            buildLab.transform.SetParent((pCam != null) ? pCam.transform : null);
                            buildLab.AddComponent<HoldingGlue>();
                            buildLab.GetComponent<HoldingGlue>().target = laserRepository;
                            buildLab.GetComponent<HoldingGlue>().sync_position = false;
                            buildLab.GetComponent<HoldingGlue>().sync_rotation = true;
                        }


                    }

                }




                //Make camera look at field. 
                NewPlayerController.Instance.LookAtPoint(GameLogic.Instance.GamePieces[0].transform.position,
                    NewPlayerController.Instance.ThisCamera.transform.position, 70, false);

                //Wait a sec...
                for (int i = 0; i < 75; ++i)
                {
                    yield return YieldOps.FixedUpdate;
                }


                stuffHolder.SetActive(false);
            }

            //Scene Switch here
            {
                bool doCutscene = false;

                if (s_EventFlag_PlayerDefeatRefuseExposition)
                    doCutscene = true; // Ending already seen!
                else if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
                    doCutscene = true;


                GameObject giClipboard = GameObject.Find(GLOBAL_GAME_ITEMS + "/Equipment/Simulated Clipboard");
                if (giClipboard != null)
                    doCutscene = true;

                if (!doCutscene)
                {
                    yield return StartCoroutine(PlayerDefeatAccept_Sequence_RT());
                }
                else
                {
                    yield return StartCoroutine(PlayerDefeatRefuse_Sequence_RT());
                }
            }

            yield break;
        }

        IEnumerator PlayerDefeat_Sequence_Quick_RT()
        {
            //Zoom!
            {
                NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint, pds_cam1LookFromPoint, 70, false, false);

                yield return YieldOps.FixedUpdate;
            }

            //Say Final Words /////////////////////////////////////////////////////////////
            dialogueInstance.SayHashed(Dialogue.DialogueHash._C43742DF);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;
        }
#endif
        #endregion

        #region Dialogue
        public void PlayerDefeatAccept_Sequence()
        {
            StartCoroutine(PlayerDefeatAccept_Sequence_RT());
        }

#if DUPLICATE_MEMBER // Left out: the lesser copy, mostly another game's board code; the built PlayerDefeatAccept_Sequence_RT stands in TutorialSequence.PlayerDefeatAccept.cs.
        IEnumerator PlayerDefeatAccept_Sequence_RT()
        {
            //Let other code finish processsing.
            for (int i = 0; i < 15; ++i)
            {
                yield return YieldOps.FixedUpdate;
            }

            //Destroy playing card.
            GameObject burntCard = GameLogic.Instance.CurrentCard;
            GameLogic.Instance.CurrentCard = null;

            BoardPos boardPos = burntCard.GetComponent<PlayingCard>().BoardPos;
            int succesfulCard = burntCard.GetComponent<PlayingCard>().CardNum;

            DeleteSaveFolder("Cachellet Tower Scene");
            try
            {
                SaveData.Instance.Archive_Solo();
            }
            catch(Exception e)
            {
                BraleDor.DebugConsole.LogError($"{e}");
            }

            SaveData.Instance.Solo_LoseProgressInvalidation();
            SaveData.Save();

            GameLogic.Instance.BoardManager.FindCell(boardPos).
                GetComponent<TileDisplay>().SetSprite(CardPlacementManager.pcm_loseCardIcons[succesfulCard]);

            Destroy(burntCard);

            DebugConsole.Log($"BoardPos: row{boardPos.Row}/col{boardPos.Column}");

            UniTask<Rigidbody> inspectCardTask = CardInspectionScriptOps.CreateInspectionObject(
                GameLogic.Instance.BoardManager.FindCell(boardPos), 
                allowedTime: -1
                );
            while (!inspectCardTask.Status.IsCompleted())
                yield return YieldOps.FixedUpdate;



            Coroutine co1 = StartCoroutine(LookAtCurrentCard());


            //Zoom out camera.
            NewPlayerController.Instance.LookAtPoint(GameLogic.Instance.GetAllFields()[GameLogic.Instance.BoardManager.Columns / 2, GameLogic.Instance.BoardManager.Rows / 2].transform.position,
                Vector3.zero, 70, false);





            yield return null;


            //Blackout the screen, then show the ending text.
            {
                int i;

                ImgBlackout.transform.parent.gameObject.SetActive(true);

                for (i = 0; i < 60 * 3; ++i)
                    yield return null;


                victoryUI_retail.gameObject.SetActive(true);

                steamButton.gameObject.SetActive(false);
                steamButton2.gameObject.SetActive(false);

                tmpVictoryRetail_prompt.gameObject.GetComponent<RectTransform>().SetPositionX(0);
                tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Right;

                EventSystem.current.SetSelectedGameObject(null);

                tmpVictoryRetail.color = Color.red;
                for (i = 0; i < LK_Solo_EndingText_DefeatAccept.Length; ++i)
                {
                    string entryText = LK_Solo_EndingText_DefeatAccept[i].GetLocalizedString();
                    yield return StartCoroutine(VictoryCard_TextShow(entryText));
                }
            }



        }
#endif

        public void PlayerDefeatRefuse_Sequence()
        {
            StartCoroutine(PlayerDefeatRefuse_Sequence_RT());
        }

        IEnumerator PlayerDefeatRefuse_Sequence_RT()
        {
            #region Wait for Loser Card to clear.
            while (GameLogic.Ending != GameLogic.Endings.Defeat_Accept && GameLogic.Ending != GameLogic.Endings.Defeat_Refuse)
            {
                yield return YieldOps.FixedUpdate;
            }

            if (GameLogic.Ending == GameLogic.Endings.Defeat_Accept)
                yield break;

            while (Utility.HeldUtility != null)
            {
                yield return YieldOps.FixedUpdate;
            }

            DeclareOngoingSequence(nameof(PlayerDefeatRefuse_Sequence_RT));
            #endregion



            #region  Burn AI card.
            Renderer aiPlayerRenderer = GameLogic.Instance.Opponent.gameObject.transform.root.gameObject.GetComponentInChildren<Renderer>();
            Material[] rendererMats = aiPlayerRenderer.materials;
            rendererMats[0] = pds_burnerMat;
            GameLogic.Instance.Opponent.gameObject.transform.root.gameObject.GetComponentInChildren<Renderer>().materials = rendererMats;


            foreach (var z in rendererMats)
            {
                z.SetFloat("_Progress", 1f);
            }
#endregion

            #region Red Eye
            CinematicRig otherCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
            GameObject redEye = otherCinematicRig.Props[0];
            #endregion

            #region Look At Table 
            NewPlayerController.Instance.SetInputState_None();
            //Wait a while.
            for (int i = 0; i < 100; ++i)
                yield return YieldOps.FixedUpdate;

            //Let camera lerp to view.
            NewPlayerController.Instance.LookAtField();
            for (int i = 0; i < 75; ++i)
                yield return YieldOps.FixedUpdate;
#endregion

            #region Flash the red, flash the dead...
            GameLogic.Instance.InitializeTurnIndicator("-REJECTED-");
            if (NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette vignette))
                vignette.active = true;
#endregion

            #region Music Fade - Reset Camera
            {
                float musicInitialVol = as_dramaticPulse.volume;
                float viv = vignette.intensity.value;

                for (int i = 0; i < 120; ++i)
                {
                    as_dramaticPulse.volume = Mathf.Lerp(musicInitialVol, 0f, i / (120f - 1f));
                    vignette.intensity.value = Mathf.Lerp(viv, 0f, i / (120f - 1f));
                    yield return YieldOps.FixedUpdate;
                }

                vignette.active = false;

                as_dramaticPulse?.Stop();
            }
#endregion

            #region Zoom to Dialogue Position
            NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint, pds_cam1LookFromPoint, 70, false, false);
            for (int i = 0; i < 50; ++i)
                yield return YieldOps.FixedUpdate;


#endregion

            #region Say Final Words
            dialogueInstance.SayHashed(Dialogue.DialogueHash._C43742DF);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;
            #endregion

            yield return YieldOps.FixedUpdate;

            #region Burn the Host to Ash.
            {
                UniTask asyncTaskLoadSFX = pds_sfxFireManBurn.LoadAudioClip_Async(1);
                while (!asyncTaskLoadSFX.Status.IsCompleted())
                    yield return YieldOps.FixedUpdate;
                SFXSourcePool.Instance.SpawnSFX(transform.position, pds_sfxFireManBurn, false);

                pds_embersVFX.gameObject.SetActive(true);
                pds_embersVFX.Play();


                float pds_realTime = 0;
                float burnProgress = 0;
                Vector3 redEyeIScale = redEye.transform.localScale;
                for (float pds_time = 0; pds_time < pds_sfxFireManBurn.audioClip.length * Time.timeScale; pds_time += Time.deltaTime)
                {
                    pds_realTime = pds_time / Time.timeScale;
                    burnProgress = Mathf.Clamp(pds_realTime, pds_burnProgressStart, pds_burnProgressStart + pds_burnProgressDuration) / pds_burnProgressDuration;


                    foreach (var z in rendererMats)
                    {
                        z.SetFloat("_Progress", Mathf.Lerp(pds_startingBurnProgress, 0f, burnProgress));
                    }

                    if (burnProgress >= 1f)
                        pds_embersVFX.Stop();



                    redEye.transform.localScale = Vector3.Lerp(redEyeIScale, (Vector3.zero), burnProgress);
                    Debug.Log($"pds_time: {pds_time} | pds_realTime: {pds_realTime} | burnProgress: {burnProgress}");


                    yield return null;
                }
                pds_embersVFX.Stop();
                redEye.SetActive(false);
                aiPlayerRenderer.enabled = false;
#endregion

                #region Blackout and Ensure Tower Card falling sound is loaded.
                {
                    for (int i = 0; i < 50; ++i)
                        yield return YieldOps.FixedUpdate;

                    NewPlayerController.Instance.LookAtField();

                    for (int i = 0; i < 50; ++i)
                        yield return YieldOps.FixedUpdate;



                    asyncTaskLoadSFX = pds_sfxOwnTowerFall.LoadAudioClip_Async(1);

                    //Abort load if it takes too long.
                    for (int i = 0; i < 25; ++i)
                    {
                        if (pds_sfxOwnTowerFall.audioClip.loadState == AudioDataLoadState.Loaded)
                            break;

                        yield return YieldOps.FixedUpdate;
                    }


                    AudioSource sfxThing = SFXSourcePool.Instance.SpawnSFX
                    (
                        Vector3.zero,
                        pds_sfxOwnTowerFall,
                        false
                    );

                    for (int i = 0; i < 120; ++i)
                    {
                        NewPlayerController.Instance.SetTurbulence(300 * 3.42f * (i / (120f - 1f)), 1 * (i / (120f - 1f)));
                        yield return new WaitForSeconds(1 / 60f);
                    }


                    NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
                    for (int i = 0; i < 60; ++i)
                    {
                        NewPlayerController.Instance.SetTurbulence(300 * 3.42f, 1);

                        NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, i / (60f - 1f));


                        yield return new WaitForSeconds(1 / 60f);
                    }

                    while (sfxThing.isPlaying)
                        yield return YieldOps.FixedUpdate;
                }
#endregion

                s_EventFlag_TutorialPassed = false;

                if (GameLogic.Instance.CurrentDifficulty != GameLogic.Difficulty.Normal)
                {
                    SaveData.Instance.Solo_RejectedFinalDeal = true;
                    SaveData.Save();
                }


                bool hasBeenToCatharsis = false;
                hasBeenToCatharsis = s_EventFlag_PlayerDefeatRefuseExposition;
                if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
                    hasBeenToCatharsis = true;

                GameObject[] destroyObjs;
                if (!hasBeenToCatharsis)
                {
                    destroyObjs = new GameObject[0];
                    yield return StartCoroutine(PlayerDefeatRefuse_Exposition_Sequence_RT(destroyObjs));
                }
                    


                #region Game Over


                ClearOngoingSequence();
                
                //Return to the first scene.
                SceneLoadClean(0);
#endregion
            }
        }
        #endregion

        #region 748 Use
        [UnityEventCallback] 
        public void SetupDoubleDownClipboard_Start()
        {
			if (c_localeCode == LocalizationSettings.SelectedLocale.Identifier.Code.ToString())
				return;

			c_localeCode = LocalizationSettings.SelectedLocale.Identifier.Code.ToString();

            UniTaskOps.WaitUntilThenDo(()=> IsInitializationOperationDone, SetupDoubleDownClipboard, 2f, 
                Cysharp.Threading.Tasks.PlayerLoopTiming.Update).Forget();
        }
        #endregion

        #region 748 Helper
        private void SetupDoubleDownClipboard() {

					string ddStr = "";
					ddStr += GetLocalizedString("Help Text", "-DOUBLE DOWN-");
					ddStr += "\n\n";

					{
						string dialText = "";
						string entryName = Dialogue.DialogueHashEnumToEntry(Dialogue.DialogueHash._827F5E51);
						LocalizationManagerRuntime.LocalizationManager.TryGetLocalizedString("Dialogue Text", entryName, ref dialText);
						dialText = StrOps.SafeSubstring(dialText, dialText.IndexOf('<'));
						ddStr += dialText + "\n";

						//Because Russian is unique...
						HashSet<string> excludedLocales = new( new string[]
						    { "ru" } );
                        if (!excludedLocales.Contains(UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.Code))
						{
                            entryName = Dialogue.DialogueHashEnumToEntry(Dialogue.DialogueHash._1B052028);
                            LocalizationManagerRuntime.LocalizationManager.TryGetLocalizedString("Dialogue Text", entryName, ref dialText);
                            ddStr += dialText + " ";
                        }

                        entryName = Dialogue.DialogueHashEnumToEntry(Dialogue.DialogueHash._E0893B29);
                        LocalizationManagerRuntime.LocalizationManager.TryGetLocalizedString("Dialogue Text", entryName, ref dialText);
                        ddStr += dialText + "\n";
					}















					ddStr += "\n";

					//Single!
					string single = LK_DoubleDown_Single.GetLocalizedString();
                	//Double!
					string double1 = LK_DoubleDown_Double.GetLocalizedString();

                	//Jackpot!
                	string jackpot = LK_DoubleDown_Jackpot.GetLocalizedString();

                	//Bust!
                	string bust = LK_DoubleDown_Bust.GetLocalizedString();

                	//Redraw!
					string redraw = LK_DoubleDown_Redraw.GetLocalizedString();


					var blankCardIcon = StrOps.RttSprite("CardBlank", textGlyphSize);
                    var redrawCardIcon = StrOps.RttSprite("CardRedraw", textGlyphSize);
					var utilityCardIcon = StrOps.RttSprite("CardUtility", textGlyphSize);
                    var hatchetCardIcon = StrOps.RttSprite("CardHatchet", textGlyphSize);
                    var utilityCardIcon2 = StrOps.RttSprite("CardUtility2", textGlyphSize);


					ddStr += $"" +
						$""+blankCardIcon+" + "+utilityCardIcon+" = "+1+utilityCardIcon2+" <i>\""+single+"\"</i>\n" +
						$""+redrawCardIcon+" + "+utilityCardIcon+" = "+2+utilityCardIcon2+" <i>\""+double1+"\"</i>\n" +
						$""+utilityCardIcon+" + "+utilityCardIcon+" = "+3+utilityCardIcon2+" <i>\""+jackpot+"\"</i>\n" +
						
						$""+hatchetCardIcon+" = +2"+utilityCardIcon2+"\n" +

						$""+blankCardIcon+","+utilityCardIcon+" + "+blankCardIcon+" = "+0+utilityCardIcon2+" <color=#FF0000><i>\""+bust+"\"</i></color>\n" +

						$""+blankCardIcon+","+redrawCardIcon+","+utilityCardIcon+" + "+redrawCardIcon+" = "+0+utilityCardIcon2+" <color=#FF0000><i>\""+redraw+"\"</i></color>";


					if ( giClipboard == null )
						return;

					giClipboard.Desc = ddStr;
        }

        #endregion

        #region 748 Start w Key Items
		void Awake()
		{
            TrySetSingleton();

            StopAllCoroutines();


            RegisterCutscenes();
        }

        private void Start()
        {
                InitializeTitleScreen();

                otherCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

                SetupDoubleDownClipboard_Start();

                EventCheck_HostEventTrigger_Start();
		}


		#region Cutscene Code
        public static Dictionary<string, MethodInfo> Cutscenes => cutscenes;

        
        private static void RegisterCutscenes()
        {
            if (!GameConfig.IsDevConsoleEnabled())
                return;

            InstallCutscenesFromType(typeof(TutorialSequence));
        }

        private static void InstallCutscenesFromType(Type _type)
        {
            foreach (MethodInfo methodInfo in _type.GetMethods(BindingFlags.Static |
                                                               BindingFlags.Public |
                                                               BindingFlags.NonPublic |
                                                               BindingFlags.Default).
                         Where(m => m.GetCustomAttribute(typeof(CutsceneAttribute)) != null))
            {
                CutsceneAttribute att =
                    methodInfo.GetCustomAttribute(typeof(CutsceneAttribute)) as CutsceneAttribute;
                if (att is not null)
                    cutscenes[att.Name.ToLower()] = methodInfo;
            }
        }

        #endregion
        #endregion
	}
}
