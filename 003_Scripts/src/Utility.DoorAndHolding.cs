using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using ZaltaTix;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using UnityEngine.SocialPlatforms;
#endif
using XtraOps;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public partial class Utility : MonoBehaviour, IInteractable
{
    public static Utility HeldUtility { get; private set; }


    private IEnumerator UtilityFunction_CrowbarOnDoor_RT(GenericInteractable _genericInteractable)
    {
        Log("UtilityFunction_HatchetOnDoor_RT()");

        var cinematicRig = NewPlayerController.Instance.CinematicRig;
        cinematicRig.MetaData.RebuildCache_EDITOR();

        Vector3 CROWBAR_ON_DOOR_LOOK_FROM_LOCAL_POINT;
        if (!cinematicRig.TryGetMetaData("crowbarOnDoor_lookFromLocalPoint", out CROWBAR_ON_DOOR_LOOK_FROM_LOCAL_POINT))
            yield break;

        Vector3 CROWBAR_ON_DOOR_LOCAL_POSITION;
        if (!cinematicRig.TryGetMetaData("crowbarOnDoor_localPosition", out CROWBAR_ON_DOOR_LOCAL_POSITION))
            yield break;

        Vector3 CROWBAR_ON_DOOR_LOCAL_ROTATION;
        if (!cinematicRig.TryGetMetaData("crowbarOnDoor_localRotation", out CROWBAR_ON_DOOR_LOCAL_ROTATION))
            yield break;

        NewPlayerController.Instance.SetInputState_None();

        var positionDifference = cinematicRig.Head.position - cinematicRig.transform.position;
        cinematicRig.transform.position = NewPlayerController.Instance.transform.position - positionDifference;
        cinematicRig.transform.SetRotation(NewPlayerController.Instance.transform.eulerAngles.y + 180, TransformOps.Axis.Y);
        cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3(0, 180, 0));
        cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset);

        DecoupleUtility();

        cinematicRig.PlayAnimation(1);

        //Wait until previous before continuing
        while (cinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(cinematicRig.AnimationNames[0]))
            yield return YieldOps.FixedUpdate;
        while (cinematicRig.Animator.GetCurrentFrame(0) < 60) yield return null;

        cinematicRig.ClearParentConstraintSources(gameObject);

        SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[1],
            useSpatialBlend: false);

        Vector3 iPosition = this.transform.position;
        var fPosition = _genericInteractable.transform.position + CROWBAR_ON_DOOR_LOCAL_POSITION;
        Vector3 iRotation = this.transform.eulerAngles;
        var fRotation = CROWBAR_ON_DOOR_LOCAL_ROTATION;
        while (cinematicRig.Animator.GetCurrentFrame(0) - 59 < 10)
        {
            Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {cinematicRig.Animator.GetCurrentFrame(0) - 59}");
            var timeT = (cinematicRig.Animator.GetCurrentFrame(0) - 59.0f) / 10;
            transform.position = Ops.ELerpVector3(iPosition, fPosition, timeT);
            transform.eulerAngles = OpsVector3.LerpAngles(iRotation, fRotation,
                Ops.ELerp(0.0f, 1.0f, (cinematicRig.Animator.GetCurrentFrame(0) - 59.0f) / 10));
            yield return null;
        }

        transform.position = fPosition;
        transform.eulerAngles = fRotation;
        SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[5],
            useSpatialBlend: false);

        var as_crowbarRing = SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[4],
            useSpatialBlend: false);
        as_crowbarRing.pitch = audioSFXes[4].pitch + Random.Range(-0.05f, 0.05f);
        
        var doorLockedSequence = _genericInteractable.GetComponent<DoorLockedSequence>();
        if (doorLockedSequence != null)
        {
            doorLockedSequence.JostleHandle();
        }

        _particleSystems[0].gameObject.SetActive(true);
        while (cinematicRig.Animator.GetCurrentFrame(0) < 120) yield return YieldOps.FixedUpdate;
        cinematicRig.PlayAnimation(0);
        cinematicRig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject);

        NewPlayerController.Instance.LookAtPoint(transform.position,
            transform.position + CROWBAR_ON_DOOR_LOOK_FROM_LOCAL_POINT, 70);
        
        SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[3],
            useSpatialBlend: false);

        var pivotPoint = additionalObjects[0];
        var brokenModel = additionalObjects[1].transform.parent.gameObject;
        var brokenHalf1 = additionalObjects[1];
        var brokenHalf2 = additionalObjects[2];
        var initialRotation = pivotPoint.transform.position;
        var finalRotation = Quaternion.Euler(pivotPoint.transform.eulerAngles + Vector3.up * -35);
        
        pivotPoint.transform.SetParent(null);
        gameObject.transform.SetParent(pivotPoint.transform);

        for (int i = 0; i < 60; i++)
        {
            pivotPoint.transform.eulerAngles =
                OpsVector3.LerpAngles(pivotPoint.transform.eulerAngles, finalRotation.eulerAngles, 0.125f);
            yield return YieldOps.FixedUpdate;
            if (i == 2)
            {
                mainModel.SetActive(false);
                brokenModel.SetActive(true);
                brokenHalf1.transform.SetParent(null);
                NewPlayerController.Instance.QuickShake(1026, 0.25f, 30);
                SFXSourcePool.Instance.SpawnSFX(
                    transform.position,
                    audioSFXes[4],
                    useSpatialBlend: false);
                as_crowbarRing.pitch = audioSFXes[4].pitch + Random.Range(-0.05f, 0.05f) + 0.5f;
            }
        }

        var renderers = burnawayModel.GetComponentsInChildren<Renderer>();
        foreach (var VARIABLE in renderers)
        {
            VARIABLE.enabled = false;
        }

        brokenHalf1.transform.SetParent(brokenModel.transform);
        brokenModel.transform.SetParent(burnawayModel.transform);
        BurnDiscardUtility(true);
        
        for (int i = 0; i < 120; i++)
            yield return YieldOps.FixedUpdate;
        NewPlayerController.Instance.LookAtExit();
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) yield return YieldOps.FixedUpdate;
        DropThisUtility(false);

        if (!GameLogic.Instance.GameSet)
        {
            StartCoroutine(Fireman_HatchetOnDoor_Taunt_RT());
            yield break;
        }

        NewPlayerController.Instance.SetInputState_All();
        while (embersVFX.particleCount > 0) yield return null;
        DiscardHeldUtility();
    }

    private void InitSpecialCrowbar()
    {
        if (UtilityType != UtilityType.Crowbar) return;

        if (!GameConfig.Flags.IsFlagSet(GameConfigFlags.IsLucidUI)) return;

        var LUCID_MODEL_MAIN = additionalObjects[3];
        var LUCID_MODEL_BURNAWAY = additionalObjects[4];

        mainModel.SetActive(false);
        mainModel = LUCID_MODEL_MAIN;
        mainModel.SetActive(true);

        burnawayModel = LUCID_MODEL_BURNAWAY;
        var COLORED_MATERIALS = LUCID_MODEL_BURNAWAY.GetComponent<Renderer>().materials;
        additionalObjects[1].GetComponent<Renderer>().materials = COLORED_MATERIALS;
        additionalObjects[2].GetComponent<Renderer>().materials = COLORED_MATERIALS;
    }

#if DUPLICATE_MEMBER // Left out: Utility declares UtilityFunction_Arson in another part (Utility.Arson.cs), the coroutine its callers start.
    private void UtilityFunction_Arson(AcreCard _acreCard)
    {
        StartCoroutine(UtilityFunction_Arson_RT(_acreCard));
    }
#endif

    private bool Validate_Arson(AcreCard _acreCard)
    {
        if (_acreCard.IsOnFire) return false;
        if (_acreCard.IsTowerCard) return false;
        if (_acreCard.IsInGraveyard) return false;
        if (GameLogic.Instance.IsUtilityLiftPresent) return false;
        return true;
    }


    [Unused]
    private IEnumerator UtilityFunction_Arson_RT_NoCinematic(AcreCard _acreCard)
    {
        Log("UtilityFunction_Arson()");

        if (!Validate_Arson(_acreCard))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        NewPlayerController.Instance.LookAtField();
        NewPlayerController.Instance.SetInputState_None();
        _acreCard.Enable();
        _acreCard.Use();

        DiscardHeldUtility();
    }


    private IEnumerator UtilityFunction_Arson_RT(AcreCard _acreCard)
    {
        Log("UtilityFunction_Arson()");

        if (!Validate_Arson(_acreCard))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        NewPlayerController.Instance.LookAtField();
        NewPlayerController.Instance.SetInputState_None();
        _acreCard.Enable();
        _acreCard.Use();
        yield return new WaitForSeconds(0.75f);
        DropThisUtility(false);
        StartCoroutine(Fireman_FieldCardMatchAction_FireMatchUsed_RT(_acreCard));
        yield break;
    }


    [Unused]
    private IEnumerator AI_UtilityFunction_Arson_RT_NoCinematic(AcreCard _acreCard)
    {
        NewPlayerController.Instance.LookAtField();

        for (int i = 0; i < 50; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        _acreCard.Enable();
        _acreCard.Use();
        DiscardHeldUtility();
        AI_UtilityFunctionRoutineComplete(true);
    }


#if DUPLICATE_MEMBER // Left out: Utility declares AI_UtilityFunction_Arson_RT in another part (Utility.Arson.cs); Fireman_FieldCardMatchAction_FireMatchUsed_RT below took this copy's place.
    private IEnumerator AI_UtilityFunction_Arson_RT(AcreCard _acreCard)
    {
        Log("AI_UtilityFunction_Arson_RT()");

        NewPlayerController.Instance.LookAtField();

        for (int i = 0; i < 10; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        _acreCard.Enable();
        _acreCard.Use();


        var cinematicRig = NewPlayerController.Instance.CinematicRig;

        Vector3 FIELDCARD_ARSON_HOLD_POSITION;
        if (!cinematicRig.TryGetMetaData("fieldCardArson_holdPosition", out FIELDCARD_ARSON_HOLD_POSITION))
            yield break;

        Vector3 FIELDCARD_ARSON_HOLD_ROTATION;
        if (!cinematicRig.TryGetMetaData("fieldCardArson_holdRotation", out FIELDCARD_ARSON_HOLD_ROTATION))
            yield break;

        _acreCard.Enable();
        cinematicRig.SmoothConstrainToHand(gameObject, FIELDCARD_ARSON_HOLD_POSITION, FIELDCARD_ARSON_HOLD_ROTATION);
        cinematicRig.PlayAnimation(2);
        while (cinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(cinematicRig.AnimationNames[2]))
            yield return YieldOps.FixedUpdate;


        for (var i = 0; i < 100; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        DiscardHeldUtility();

        AI_UtilityFunctionRoutineComplete(true);
    }
#endif

    private IEnumerator Fireman_FieldCardMatchAction_FireMatchUsed_RT(AcreCard _acreCard)
    {
        Log("Fireman_FieldCardMatchAction_FireMatchUsed_RT()");
        while (!_acreCard.IsFlippingCinematicComplete) yield return YieldOps.FixedUpdate;
        DiscardHeldUtility();
    }

    private void UtilityFunction_Key(GenericInteractable _genericInteractable)
    {
        StartCoroutine(UtilityFunction_Key_RT(_genericInteractable));
    }

    private IEnumerator UtilityFunction_Key_RT(GenericInteractable _genericInteractable)
    {
        if (!Validate_Desc(_genericInteractable))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        var cinematicRig = NewPlayerController.Instance.CinematicRig;
        cinematicRig.MetaData.RebuildCache_EDITOR();


        Vector3 KEY_UNLOCK_LOOK_AT_POINT;
        if (!TryGetMetaData_Vector3("keyUnlock_lookAtPoint", out KEY_UNLOCK_LOOK_AT_POINT))
            yield break;

        Vector3 KEY_UNLOCK_LOOK_FROM_LOCAL_POINT;
        if (!TryGetMetaData_Vector3("keyUnlock_lookFromLocalPoint", out KEY_UNLOCK_LOOK_FROM_LOCAL_POINT))
            yield break;

        Vector3 KEY_UNLOCK_INITIAL_POSITION;
        if (!TryGetMetaData_Vector3("keyUnlock_initialPosition", out KEY_UNLOCK_INITIAL_POSITION)) yield break;

        Vector3 KEY_UNLOCK_FINAL_POSITION;
        if (!TryGetMetaData_Vector3("keyUnlock_finalPosition", out KEY_UNLOCK_FINAL_POSITION)) yield break;

        Vector3 keyUnlock_initialRotation;
        if (!TryGetMetaData_Vector3("keyUnlock_initialRotation", out keyUnlock_initialRotation)) yield break;

        Vector3 keyUnlock_finalRotation;
        if (!TryGetMetaData_Vector3("keyUnlock_finalRotation", out keyUnlock_finalRotation)) yield break;

        NewPlayerController.Instance.SetInputState_None();

        var positionDifference = cinematicRig.Head.position - cinematicRig.transform.position;
        cinematicRig.transform.position = NewPlayerController.Instance.transform.position - positionDifference;
        cinematicRig.transform.eulerAngles = Vector3.zero;
        cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3(0, 180, 0));
        cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset);

        DropThisUtility(false);

        cinematicRig.PlayAnimation(3);

        while (!cinematicRig.Animator.IsCurrentStateName(cinematicRig.AnimationNames[3]))
            yield return YieldOps.FixedUpdate;
        while (!cinematicRig.IsCurrentClipFinished(0)) yield return null;

        gameObject.ClearParentConstraintSources();
        NewPlayerController.Instance.gameObject.ClearParentConstraintSources();

        NewPlayerController.Instance.LookAtPoint(KEY_UNLOCK_LOOK_AT_POINT,
            KEY_UNLOCK_LOOK_AT_POINT + KEY_UNLOCK_LOOK_FROM_LOCAL_POINT, 70);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) yield return YieldOps.FixedUpdate;

        gameObject.transform.eulerAngles = keyUnlock_initialRotation;
        gameObject.transform.position = KEY_UNLOCK_INITIAL_POSITION;

        var _velocity = Vector3.zero;

        int INSERT_LOOP_ITERATIONS;
        if (!TryGetMetaData_Int("keyUnlock_insertLoopIterations", out INSERT_LOOP_ITERATIONS)) yield break;

        float INSERT_DELTATIME_FACTOR;
        if (!TryGetMetaData_Float("keyUnlock_insertDeltatimeFactor", out INSERT_DELTATIME_FACTOR)) yield break;

        for (int i = 0; i < INSERT_LOOP_ITERATIONS; i++)
        {
            gameObject.transform.position = Vector3.SmoothDamp(gameObject.transform.position, KEY_UNLOCK_FINAL_POSITION,
                ref _velocity, INSERT_DELTATIME_FACTOR * Time.fixedDeltaTime);
            yield return YieldOps.FixedUpdate;
        }

        SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[1],
            useSpatialBlend: false);

        for (int i = 0; i < 30; i++)
            yield return YieldOps.FixedUpdate;

        SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[2],
            useSpatialBlend: false);

        _velocity = Vector3.zero;

        int TURN_LOOP_ITERATIONS;
        if (!TryGetMetaData_Int("keyUnlock_turnLoopIterations", out TURN_LOOP_ITERATIONS)) yield break;

        float TURN_DELTATIME_FACTOR;
        if (!TryGetMetaData_Float("keyUnlock_turnDeltatimeFactor", out TURN_DELTATIME_FACTOR)) yield break;

        for (int i = 0; i < TURN_LOOP_ITERATIONS; i++)
        {
            gameObject.transform.eulerAngles = Vector3.SmoothDamp(
                gameObject.transform.eulerAngles,
                keyUnlock_finalRotation,
                ref _velocity,
                TURN_DELTATIME_FACTOR * Time.fixedDeltaTime);
            yield return YieldOps.FixedUpdate;
        }

        BurnDiscardUtility(false);

        for (int i = 0; i < 90; i++)
            yield return YieldOps.FixedUpdate;

        _genericInteractable.GetComponent<DoorLockedSequence>().TurnHandle();

        for (int i = 0; i < 50; i++)
            yield return YieldOps.FixedUpdate;

        TutorialSequence.Instance.VictoryCard_Sequence();
    }


    private void UtilityFunction_Deck(GenericInteractable _gi)
    {
        StartCoroutine(UtilityFunction_Deck_RT(_gi));
    }

    private IEnumerator UtilityFunction_Deck_RT(GenericInteractable _gi)
    {
        if (!Validate_Desc(_gi))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        TutorialSequence.Instance.DeckCut_Sequence();
        DiscardHeldUtility();
        yield break;
    }

    private void Discarded_Deck()
    {
        TutorialSequence.Instance.DeckDiscarded_Sequence();
    }

    private void UtilityFunction_FiremanMask(GenericInteractable _genericInteractable)
    {
        StartCoroutine(UtilityFunction_FiremanMask_RT(_genericInteractable));
    }

    private IEnumerator UtilityFunction_FiremanMask_RT(GenericInteractable _genericInteractable)
    {
        Log("UtilityFunction_FiremanMask_RT()");

        if (!Validate_Desc(_genericInteractable))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        var cinematicRig = NewPlayerController.Instance.CinematicRig;
        cinematicRig.MetaData.RebuildCache_EDITOR();

        Vector3 USE_MASK_HOLD_POSITION;
        if (!cinematicRig.TryGetMetaData("useMask_holdPosition", out USE_MASK_HOLD_POSITION)) yield break;

        Vector3 USE_MASK_HOLD_ROTATION;
        if (!cinematicRig.TryGetMetaData("useMask_holdRotation", out USE_MASK_HOLD_ROTATION)) yield break;

        int USE_MASK_DARKEN_QFRAME;
        if (!cinematicRig.TryGetMetaData("useMask_darkenQFrame", out USE_MASK_DARKEN_QFRAME)) yield break;

        int USE_MASK_DARKEN_DURATION;
        if (!cinematicRig.TryGetMetaData("useMask_darkenDuration", out USE_MASK_DARKEN_DURATION)) yield break;

        NewPlayerController.Instance.SetInputState_None();

        var positionDifference = cinematicRig.Head.position - cinematicRig.transform.position;
        cinematicRig.transform.position = NewPlayerController.Instance.transform.position - positionDifference;
        cinematicRig.transform.SetRotation(NewPlayerController.Instance.transform.eulerAngles.y + 180,
            TransformOps.Axis.Y);
        cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3(0, 180, 0));
        cinematicRig.SmoothConstrainToHand(gameObject, USE_MASK_HOLD_POSITION, USE_MASK_HOLD_ROTATION);

        DropThisUtility(true);

        cinematicRig.PlayAnimation(2);

        while (cinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(cinematicRig.AnimationNames[2]))
            yield return YieldOps.FixedUpdate;

        while (cinematicRig.Animator.GetCurrentFrame(0) < USE_MASK_DARKEN_QFRAME) yield return null;

        NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
        for (int i = 0; i < USE_MASK_DARKEN_DURATION; i++)
        {
            NewPlayerController.Instance.ImgBlackout.color =
                Color.Lerp(Color.clear, Color.black, (i) / (USE_MASK_DARKEN_DURATION - 1f));
            yield return null;
        }

        NewPlayerController.Instance.ImgBlackout.color = Color.black;
        NewPlayerController.Instance.MaskUI.gameObject.SetActive(true);
        NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette vignette);
        vignette.intensity.value = 0;
        vignette.active = false;

        SFXSourcePool.Instance.SpawnSFX(
            transform.position,
            audioSFXes[1],
            useSpatialBlend: false);

        while (!cinematicRig.IsCurrentClipFinished(0)) yield return null;
        cinematicRig.PlayAnimation(0);
        cinematicRig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject, true);


        foreach (var VARIABLE in gameObject.GetComponentsInChildren<Renderer>())
        {
            VARIABLE.enabled = false;
        }

        NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
        for (int i = 0; i < USE_MASK_DARKEN_DURATION; i++)
        {
            NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear,
                (i) / (USE_MASK_DARKEN_DURATION - 1f));
            yield return YieldOps.FixedUpdate;
        }

        NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);
        GameLogic.Ending = GameLogic.Endings.Defeat_Accept;
    }

    public static void ClearHeldUtility()
    {
        HeldUtility = null;
    }

    public void TryPickup()
    {
        TryHold();
    }

    private bool TryHold()
    {
        if (HeldUtility != null)
        {
            Debug.LogError($"TryHold(): FAILED! \nPlayer is already holding \"{HeldUtility.UtilityType.ToString()}\"",
                gameObject);
            return false;
        }

        HeldUtility = this;


        if (holdingCoroutine != null)
            StopCoroutine(holdingCoroutine);
        holdingCoroutine = StartCoroutine(Hold_RT());


        if (audioSFXes.Any() && audioSFXes[0].audioClip != null)
            SFXSourcePool.Instance.SpawnSFX(
                transform.position,
                audioSFXes[0],
                useSpatialBlend: false);

        CurateAcreCardControllerNavs();
        return true;
    }

    private IEnumerator Hold_RT()
    {
        GetComponent<BoxCollider>().enabled = false;
        transform.position = NewPlayerController.Instance.transform.position +
                             NewPlayerController.Instance.transform.TransformDirection(PovLocalPosition) -
                             NewPlayerController.Instance.transform.up;
        while (HeldUtility == this)
        {
            FollowCamera();
            FollowCameraRotation();
            yield return YieldOps.FixedUpdate;
        }

        GetComponent<BoxCollider>().enabled = true;
    }


    private void FollowCamera()
    {
        transform.position = Vector3.Lerp(transform.position,
            NewPlayerController.Instance.transform.position +
            NewPlayerController.Instance.transform.TransformDirection(PovLocalPosition), 0.5f);

        transform.position = OpsVector3.ClampToRootPosition(
            transform.position,
            NewPlayerController.Instance.transform.position +
            NewPlayerController.Instance.transform.TransformDirection(PovLocalPosition), 0.1f);
    }

    private void FollowCameraRotation()
    {
        transform.rotation = NewPlayerController.Instance.transform.rotation * Quaternion.Euler(PovRotation);
    }

    public void DropThisUtility(bool _enableCollision = true)
    {
        if (HeldUtility == this) CurateControllerNavs_Default();
        if (HeldUtility == this) HeldUtility = null;
        if (_enableCollision) GetComponent<BoxCollider>().enabled = true;
    }

    private void DecoupleUtility()
    {
        if (holdingCoroutine != null)
            StopCoroutine(holdingCoroutine);
    }

    private void DiscardHeldUtility()
    {
        DropThisUtility();
        Destroy(gameObject);
    }

    public void DiscardUtility()
    {
        DropThisUtility();
        Destroy(gameObject);
    }

    public void CurateControllerNavs_Default()
    {
        try
        {
            for (var i = 0; i < GameLogic.Instance.CardDeck.AcreCards.Length; i++)
            {
                GameLogic.Instance.CardDeck.AcreCards[i].ControllerNav.enabled = false;
            }

            GameLogic.Instance.UpdateAvailableFieldCards();
        }
        catch (Exception e)
        {
            DebugConsole.LogError(GetType(), $"{e}", gameObject);
        }
    }

    public void CurateAcreCardControllerNavs()
    {
        for (var i = 0; i < GameLogic.Instance.CardDeck.AcreCards.Length; i++)
        {
            GameLogic.Instance.CardDeck.AcreCards[i].ControllerNav.enabled = false;
        }

        var navs = GameLogic.Instance.CardDeck.AcreCards
            .Where(card => Validate_AcreCardInspection(card))
            .Select(card => card.ControllerNav).ToList();

        for (int i = 0; i < navs.Count; i++)
        {
            navs[i].enabled = true;
        }
    }
}
