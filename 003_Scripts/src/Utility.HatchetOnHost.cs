using BraleDor;
using ZaltaTix;
using Cysharp.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using XtraOps;
using static XtraOps.AnimatorOps;

[Outdated("SYNCED")]
public partial class Utility : MonoBehaviour, IInteractable
{

    [CommandAttribute("ut_allowDiscard", "Get/Set Utility.allowDiscard flag.")]
    public static void ProcessCommand_UtAllowDiscard() {
        string CommandInfo() 
        {
            string commandName = "ut_allowDiscard";
            string value = HeldUtility?.allowDiscard.Colored() ?? "None";
            CommandManager.TryGetCommandDesc(commandName, out string description);
            return $"<color=#ff5a5a>\"{commandName}\" = \"{value}\"</color> ( def. \"True\" )\n - {description}\n - Usage: {(commandName + " <true-false>").Clrd(Color.white)}";
        }
        if(!CommandManager.AnyArgumentProvided()) 
        {
            DebugConsole.Log(CommandInfo());
            return;
        }

        if(HeldUtility == null)
        {
            DebugConsole.LogError("\n[ERROR] Not holding anything!\n", null, true, false, true);
            DebugConsole.Log(CommandInfo());
            return;
        }

        CommandManager.TryParseNextArg_String(out string next_arg);

        bool desired_value = next_arg[0] == '1' || next_arg[0] == 't';      // True (1/true) or False (^1/^true)
        HeldUtility.allowDiscard = desired_value;

        DebugConsole.Log($"{HeldUtility.UtilityType}.allowDiscard set to {desired_value.Colored()}");
    }
    
    [CommandAttribute("ut_allowStorage", "Get/Set Utility.allowStorage flag.")]
    public static void ProcessCommand_UtAllowStorage() {
        static string CommandInfo() 
        {
            string commandName = "ut_allowStorage";
            string value = HeldUtility?.AllowStorage.Colored() ?? "None";
            CommandManager.TryGetCommandDesc(commandName, out string description);
            return $"<color=#ff5a5a>\"{commandName}\" = \"{value}\"</color> ( def. \"True\" )\n - {description}\n - Usage: {(commandName + " <true-false>").Clrd(Color.white)}";
        }
        if(!CommandManager.AnyArgumentProvided()) 
        {
            DebugConsole.Log(CommandInfo());
            return;
        }

        if(HeldUtility == null)
        {
            DebugConsole.LogError("\n[ERROR] Not holding anything!\n", null, true, false, true);
            DebugConsole.Log(CommandInfo());
            return;
        }

        CommandManager.TryParseNextArg_String(out string next_arg);

        bool desired_value = next_arg[0] == '1' || next_arg[0] == 't';      // True (1/true) or False (^1/^true)
        HeldUtility.allowStorage = desired_value;

        DebugConsole.Log($"{HeldUtility.UtilityType}.allowStorage set to {desired_value.Colored()}");
    }

    [SerializeField, Multiline] private string _desc = "";
    [SerializeField] private bool reportMissingTranslation = true;

    [Tooltip("Allows Utility to be thrown in the trash.")]
    [SerializeField] private bool allowDiscard = true;
    [Tooltip("Allows Utility to be stored in a locker.")]
    [SerializeField] private bool allowStorage = true;

    [SerializeField, Multiline] private string desc_locker = "\"Locker\"\n\nStore Utility here.";

    [Tooltip("Additional data unique to each UtilityType.")]
    [SerializeField] private UDictionary<string, string> metaData = new();
    [System.Serializable] public class BooleanEvent : UnityEvent<bool, bool> {}    

    #region Debug - Crowbar

    [Header("DEBUG_CROWBAR")]

    public Vector3 e_crowbarLocalPosition = new Vector3(-0.9655571f, 0.1240845f, 0);
    public Vector3 e_crowbarEulerAngles_Start = new Vector3(-179.292f, 44.996f, 0.7079926f);
    [Unused] public Vector3 e_crowbarEulerAngles_Add = new Vector3(45, -45, 90);

    #endregion

    #region Debug - Hatchet
    
    [SerializeField] private int burnSpeed = 30;
    [SerializeField] private Renderer[] renderers = new Renderer[0];
    [SerializeField] private bool callTakeTurn = true;
    
    private IEnumerator UtilityFunction_HatchetOnHost_RT(GenericInteractable _genericInteractable)
    {
        Log($"{nameof(UtilityFunction_HatchetOnHost_RT)}()");
        
        _genericInteractable.gameObject.SetActive(false);
        ZaltaTix.CinematicRig cinematicRig = NewPlayerController.Instance.CinematicRig;
        cinematicRig.MetaData.RebuildCache_EDITOR();
        if(!cinematicRig.TryGetMetaData("hatchetOnHost_lookFromLocalPoint", out Vector3 lookFromLocalPoint))
        {
            yield break;
        }
        if(!cinematicRig.TryGetMetaData("hatchetOnHost_buriedLocalPosition", out Vector3 buriedLocalPosition))
        {
            yield break;
        }
        if(!cinematicRig.TryGetMetaData("hatchetOnHost_buriedRotation", out Vector3 buriedRotation))
        {
            yield break;
        }
        if(!cinematicRig.TryGetMetaData("hatchetOnHost_rootObjectName", out string rootObjectName))
        {
            yield break;
        }
        if(!cinematicRig.TryGetMetaData("hatchetOnHost_eLerpSteepness", out float eLerpSteepness))
        {
            yield break;
        }
        
        NewPlayerController.Instance.SetInputState_None();

        Vector3 worldOffset = cinematicRig.Head.position - cinematicRig.transform.position;
        cinematicRig.transform.position = NewPlayerController.Instance.transform.position - worldOffset;
        cinematicRig.transform.SetRotation(NewPlayerController.Instance.transform.eulerAngles.y + 180, TransformOps.Axis.Y);
        
        //Constrain cinematic rig to player head
        cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3( 0, 180, 0 ), 120, 1);
        //Constrain utility to player hand
        cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset, 120);

        //Unequip utility from player & switch to use-hand animation
        DropThisUtility(true);
        cinematicRig.PlayAnimation(1);

        while(cinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(cinematicRig.AnimationNames[0])) {
            yield return YieldOps.FixedUpdate;
        }
        while(cinematicRig.Animator.GetCurrentFrame(0) < 60) {
            yield return null;
        }
        cinematicRig.ClearParentConstraintSources(gameObject);

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1]);

        ZaltaTix.CinematicRig bullyCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
        GameObject rootBone = bullyCinematicRig.Head.gameObject;
        foreach(GameObject child in bullyCinematicRig.gameObject.FindRecursive_V2()) {
            if(child.name.Contains(rootObjectName)) {
                rootBone = child;
            }
        }

        var parentConstraint = AnimatorOps.AddParentConstraint(gameObject, rootBone, buriedLocalPosition, buriedRotation);

        while(cinematicRig.Animator.GetCurrentFrame(0) < 69) {
            Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {cinematicRig.Animator.GetCurrentFrame(0)-59}");
            float t = (cinematicRig.Animator.GetCurrentFrame(0)-59)/10f;
            parentConstraint.weight = Ops.LerpPowEO(0f, 1, t, eLerpSteepness);
            yield return null;
        }

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2]);

        //Switch to 'bullied' animation
        bullyCinematicRig.PlayAnimation(12);
        while(!bullyCinematicRig.Animator.IsCurrentStateName(bullyCinematicRig.AnimationNames[12])) {
            yield return null;
        }

        float mixer_music = 0f;
        float mixer_sfx_diegetic = 0f;
        float mixer_sfx_nondiegetic = 0f;
        SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out mixer_music);
        SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out mixer_sfx_diegetic);
        SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out mixer_sfx_nondiegetic);
        //Mute audio
        for(int i = 0; i < 60; i++) {
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(mixer_music, -80, i/59f));
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(mixer_sfx_diegetic, -80, i/59f));
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(mixer_sfx_nondiegetic, -80, i/59f));
            yield return YieldOps.FixedUpdate;
        }

        while(bullyCinematicRig.Animator.GetCurrentFrame(0) < 186) {
            yield return null;
        }

        ZaltaTix.CinematicRig playerCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
        GameObject playerHead = playerCinematicRig.Head.gameObject;
        Ops.TryFindObjectByNameRecursive(playerCinematicRig.gameObject, "DEF-spine.006", ref playerHead);

        //Position & rotate player's camera towards bully bot
        Vector3 worldPos_PlayerCamera = NewPlayerController.Instance.ThisCamera.transform.position;
        AnimatorOps.ClearParentConstraintSources(NewPlayerController.Instance.gameObject);
        NewPlayerController.Instance.LookAtPoint(playerHead.transform.position, worldPos_PlayerCamera, 35);

        // Vignette post-FX
        NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette postFXColorAdjustments);
        postFXColorAdjustments.active = true;
        postFXColorAdjustments.intensity.value = 0f;

        GameObject propFlame = playerCinematicRig.Props[0];
        propFlame.SetActive(true);
        Vector3 progFlame_StartingScale = propFlame.transform.localScale;

        // "Set player's chair on fire"
        for(int i = 0; i < 60; i++) {
            postFXColorAdjustments.intensity.value = Mathf.Lerp(postFXColorAdjustments.intensity.value, 0.4f, 0.25f);
            propFlame.transform.localScale = Vector3.Lerp(propFlame.transform.localScale, progFlame_StartingScale, 0.25f);
            yield return YieldOps.FixedUpdate;
        }

        postFXColorAdjustments.intensity.value = 0.4f;
        propFlame.transform.localScale = progFlame_StartingScale;

        UniTask t_LoadSFX = audioSFXes[3].LoadAudioClip_Async(0.5f);
        
        while(!t_LoadSFX.Status.IsCompleted()) {
            yield return YieldOps.FixedUpdate;
        }

        var audioSource_Hatchet = SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3]);

        var NPC_Speech = Dialogue.Instance;

        NPC_Speech.Clear();
        NPC_Speech.SetCurrentTextColor(Color.red);
        NPC_Speech.SetBoxColor(Color.red);
        NPC_Speech.SetPlaneDistance(0.25f);
        NPC_Speech.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated;
        NPC_Speech.SpeechSFX.pitch -= 0.05f;
        float speechStartVolume = NPC_Speech.SpeechSFX.volume;
        NPC_Speech.SpeechSFX.volume += 0.5f;
        NPC_Speech.AppendHashed(Dialogue.DialogueHash._C43742DF);
        while(NPC_Speech.IsSpeaking) {
            yield return YieldOps.FixedUpdate;
        }
        NPC_Speech.Clear();
        NPC_Speech.ForceClose();
        NPC_Speech.SetBoxColor(Color.white);
        NPC_Speech.SetPlaneDistance(0.05f);
        NPC_Speech.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegetic;
        NPC_Speech.SpeechSFX.pitch += 0.05f;
        NPC_Speech.SpeechSFX.volume = speechStartVolume;

        yield return YieldOps.FixedUpdate;

        cinematicRig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject, true);
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + lookFromLocalPoint, 70);

        for(int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) {
            yield return YieldOps.FixedUpdate;
        }

        BurnDiscardUtility(false);
        var burning = SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway);
        burning.pitch = sfxBurnaway.pitch + Random.Range(-0.05f, 0.05f);
        burning.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated;
        
        for(int i = 0; i < 150; i++) {
            yield return YieldOps.FixedUpdate;
        }

        // Return player fov to default
        NewPlayerController.Instance.LookAtField();
        for(int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) {
            yield return YieldOps.FixedUpdate;
        }

        // End anim & postfx
        bullyCinematicRig.PlayAnimation(13);
        while(!bullyCinematicRig.Animator.IsCurrentStateName(bullyCinematicRig.AnimationNames[13])) {
            yield return null;
        }
        while(!playerCinematicRig.IsCurrentClipFinished()) {
            yield return null;
        }
        bullyCinematicRig.PlayAnimation(0);

        Dialogue.Instance.Clear();
        Dialogue.Instance.SetCurrentTextColor(Color.red);
        Dialogue.Instance.SetBoxColor(Color.red);
        Dialogue.Instance.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated;
        Dialogue.Instance.SpeechSFX.pitch -= 0.05f;
        speechStartVolume = Dialogue.Instance.SpeechSFX.volume;
        Dialogue.Instance.SpeechSFX.volume += 0.5f;
        Dialogue.Instance.AppendHashed(Dialogue.DialogueHash._CBD2062B);
        while(Dialogue.Instance.IsSpeaking) {
            yield return YieldOps.FixedUpdate;
        }
        Dialogue.Instance.Clear();
        Dialogue.Instance.ForceClose();
        Dialogue.Instance.SetBoxColor(Color.white);
        Dialogue.Instance.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegetic;
        Dialogue.Instance.SpeechSFX.pitch += 0.05f;
        Dialogue.Instance.SpeechSFX.volume = speechStartVolume;

        yield return YieldOps.FixedUpdate;

        float hatchetStartVolume = audioSource_Hatchet.volume;

        // Unmute audio
        for(int i = 0; i < 60; i++) {
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(-80, mixer_music, i/59f));
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(-80, mixer_sfx_diegetic, i/59f));
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(-80, mixer_sfx_nondiegetic, i/59f));
            audioSource_Hatchet.volume = Mathf.Lerp(hatchetStartVolume, 0, i/59f);
            postFXColorAdjustments.intensity.value = Mathf.Lerp(0.25f, 0, i/59f);
            propFlame.transform.localScale = Vector3.Lerp(progFlame_StartingScale, Vector3.zero, i/59f);
            yield return YieldOps.FixedUpdate;
        }
        postFXColorAdjustments.active = false;
        propFlame.transform.localScale = progFlame_StartingScale;
        propFlame.SetActive(false);

        audioSource_Hatchet.Stop();

        // Player input
        NewPlayerController.Instance.SetInputState_All();

        // Wait for particle to die off
        while(embersVFX.particleCount > 0) {
            yield return null;
        }

        //Reset input
        cinematicRig.PlayAnimation(0);

        //Delete utility when ready
        DiscardHeldUtility();
    }

    #endregion

    #region Debug - Extinguisher

    [Header("DEBUG OPTIONS:")]
    [SerializeField]
    private bool debugLog = true;
    
#if OTHER_GAME_CODE // Left out: calls another game's classes (AcreCardManager, FloatOps, AudioMixerManager, CameraRig); nothing calls it.
    private IEnumerator UtilityFunction_ExtinguisherOnAcreCard_RT(AcreCard _acreCard)
    {
        int numCards;
        // [Animation-1] Grab Extinguisher - BEGIN
        ZaltaTix.CinematicRig cinematicRig = NewPlayerController.Instance.CinematicRig;

        cinematicRig.MetaData.RebuildCache_EDITOR();
        cinematicRig.TryGetMetaData("extinguisherOnCard_FramesBeforeSFX", out int framesBeforeSFX);
        cinematicRig.TryGetMetaData("extinguisherOnCard_EmitBeginFrame", out int emitBeginFrame);
        cinematicRig.TryGetMetaData("extinguisherOnCard_EmitEndFrame", out int emitEndFrame);
        cinematicRig.TryGetMetaData("extinguisherOnCard_EmitToCardLocalPosition", out Vector3 emitToLocalPosition);
        cinematicRig.TryGetMetaData("extinguisherOnCard_EmitRotationOffset", out Vector3 emitRotationOffset);
        
        cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3( 0, 180, 0 ));
        cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset);
        
        DropThisUtility();

        cinematicRig.PlayAnimation(extinguisherAnimationIndex_CinematicRig);
        
        // Press for 0.25 seconds...
        while(cinematicRig.Animator.GetCurrentFrame(0) < framesBeforeSFX)
        {
            yield return null;
        }

        var sfx = SFXSourcePool.Instance.SpawnSFX(transform.position, 
            new AudioClip[] { audioSFXes[1].audioClip }, 1, 1, true,
            AudioMixerManager.Enums.Mixer.SFX, AudioMixerManager.Enums.MixerGroup.SFX_Diegetic);
        
        // Press for this long
        var allCards = NewPlayerController.Instance.AcreCardManager.AllActiveCards;
        numCards = allCards.Count;
        
        while(cinematicRig.Animator.GetCurrentFrame(0) < emitBeginFrame) {
            yield return null;
        }

        while(cinematicRig.Animator.GetCurrentFrame(0) < emitEndFrame) {
            _acreCard.transform.position = Vector3.Lerp(_acreCard.transform.position,
                                                        transform.position + emitToLocalPosition,
                                            (cinematicRig.Animator.GetCurrentFrame(0) - emitBeginFrame)/100f);
            _acreCard.transform.rotation = Quaternion.Lerp(_acreCard.transform.rotation,
                                                        Quaternion.Euler(transform.eulerAngles + emitRotationOffset),
                                                        (cinematicRig.Animator.GetCurrentFrame(0) - emitBeginFrame)/100f);
            yield return YieldOps.FixedUpdate;
        }

        // Release of the trigger...
        cinematicRig.ClearParentConstraintSources();
        while(cinematicRig.Animator.GetCurrentFrame(0) < 80) {
            yield return null;
        }

        // [Animation-1] Grab Extinguisher - END
        SFXSourcePool.Instance.FadeOutSFXImmediately(sfx);
        cinematicRig.PlayAnimation(0);


        // [Animation-2] Put Down Extinguisher - BEGIN

        transform.SetParent(null);
        allCards.ClearNullElements();
        var allCards_CurrentNumCards = allCards.Count;

        if(numCards == 1)
        {
            FloatOps floatOps = new FloatOps();
            if(debugLog) {Debug.Log($"1) -extinguisher- NewPlayerController.Instance.AcreCardManager.AllActiveCards.Count: {allCards_CurrentNumCards} = {numCards}");}

            floatOps.Storage = new string[] { "cusshOS.GrabandEject.Card1" };
            floatOps.Type = FloatOps.Operation.Add;
            floatOps.Args = new float[] { 1 };
            cinematicRig.Animator.SetFloat(floatOps.Next());

            
            if(debugLog) {Debug.Log($"2) -extinguisher- NewPlayerController.Instance.AcreCardManager.AllActiveCards.Count: {allCards_CurrentNumCards} = {numCards}");}
            
            // 1) | Animation depends on how many cards remain (or are present) in play area
            cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3( 0, 180, 0 ));
            cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset);
            
            DropThisUtility();
            
            cinematicRig.PlayAnimation(extinguisherAnimationIndex_CinematicRig);
            if(debugLog) {Debug.Log("ONE CARD WAS PROCESSED...");}
            
            while(cinematicRig.Animator.GetCurrentFrame(0) < 160)
            {
                yield return null;
            }
            
        }
        else if(numCards == 2)
        {
            FloatOps floatOps = new FloatOps();

            floatOps.Type = FloatOps.Operation.Add;
            floatOps.Storage = new string[] { "cusshOS.GrabandEject.Card2" };

            floatOps.Args = new float[] { 1 };
            cinematicRig.Animator.SetFloat(floatOps.Next());            
        
            if(debugLog) {Debug.Log($"a) NewPlayerController.Instance.AcreCardManager.AllActiveCards.Count: {allCards_CurrentNumCards} = {numCards}");}

            cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3( 0, 180, 0 ));
            cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset);

            DropThisUtility();
            
            cinematicRig.PlayAnimation(extinguisherAnimationIndex_CinematicRig);
            if(debugLog) {Debug.Log("TWO CARDS...");}
            
            while(cinematicRig.Animator.GetCurrentFrame(0) < 170) {
                yield return null;
            }
        }
        else if(numCards >= 3)
        {
            FloatOps floatOps = new FloatOps();

            floatOps.Type = FloatOps.Operation.Add;
            floatOps.Storage = new string[] { "cusshOS.GrabandEject.Card3" };

            floatOps.Args = new float[] { 1 };
            cinematicRig.Animator.SetFloat(floatOps.Next());            
        
            if(debugLog) {Debug.Log("NewPlayerController.Instance.AcreCardManager.AllActiveCards.Count: " + allCards_CurrentNumCards + " = " + numCards);}

            cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3( 0, 180, 0 ));
            cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset);

            DropThisUtility();

            cinematicRig.PlayAnimation(extinguisherAnimationIndex_CinematicRig);
            if(debugLog) {Debug.Log("THREE+ CARDS...");}
            
            while(cinematicRig.Animator.GetCurrentFrame(0) < 165) {
                yield return null;
            }
        }

        BurnDiscardUtility(turnRigidbodyKinematicOnPopOff: true);

        cinematicRig.PlayAnimation(0);

        yield return YieldOps.FixedUpdate;

        NewPlayerController.Instance.LookAtField();

        float n_200per60 = framesBeforeSFX/50f;
        for(int i = 0; i < 120; i++)
        {
            CameraRig.localPosition -= new Vector3(0, 0.0001f * (i * n_200per60), 0);
            CameraRig.rotation = Quaternion.Euler(CameraRig.eulerAngles + new Vector3(0, 0, 0.0375f * n_200per60));
            yield return YieldOps.FixedUpdate;
        }
    }
#endif

    #endregion
}
