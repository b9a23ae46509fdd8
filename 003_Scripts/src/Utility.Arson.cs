using System;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using ZaltaTix;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using ZaltaTix.Decorators;
#endif
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;
using XtraOps;
using IInteractable = BraleDor.IInteractable;
#if UNRESOLVED_USINGS
using ToolTip = BraleDor.ToolTip;
#endif

/// <summary>
/// Base class for usable objects in the game
/// </summary>
public partial class Utility : MonoBehaviour, IInteractable
{
    private IEnumerator<object> UtilityFunction_Arson(AcreCard _acreCard)
    {
        Log(nameof(UtilityFunction_Arson) + "()");

        if (!Validate_Arson(_acreCard))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }
                
        CinematicRig _HandRigController = NewPlayerController.Instance.CinematicRig;

        if (!_HandRigController.TryGetMetaData("useArson_rootPosition", out Vector3 _rootPosition)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_rootRotation", out Vector3 _rootRotation)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_handRPositionOffset", out Vector3 _handRPositionOffset)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_handRRotationOffset", out Vector3 _handRRotationOffset)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_gasolineVFX_frame", out int _gasolineVFX_frame)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_invisibleFrame", out int _invisibleFrame)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_matchstick_handRPositionOffset", out Vector3 _matchstick_handRPositionOffset)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_matchstick_handRRotationOffset", out Vector3 _matchstick_handRRotationOffset)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_matchstickToss_frame", out int _matchstickToss_frame)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_matchstickTossHeight", out float _matchstickTossHeight)) { yield break; }
        if (!_HandRigController.TryGetMetaData("useArson_matchstickToss_duration", out int _matchstickToss_duration)) { yield break; }
        
        NewPlayerController.Instance.SetInputState_None();

        _HandRigController.transform.position = _rootPosition;
        _HandRigController.transform.eulerAngles = _rootRotation;
        
        _HandRigController.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3(0, 180, 0));
        _HandRigController.SmoothConstrainToHand(gameObject, _handRPositionOffset, _handRRotationOffset);
        
        DropThisUtility(true);

        _HandRigController.PlayAnimation((int)CinematicRig.AnimationName._arson_0_gasoline);
        
        while (_HandRigController.Animator.GetCurrentAnimatorStateInfo(0).IsName(_HandRigController.AnimationNames[(int)CinematicRig.AnimationName._idle]))
        {
            NewPlayerController.Instance.SetInputState_None();
            yield return null;
        }

        while (AnimatorOps.GetCurrentFrame(_HandRigController.Animator) < _gasolineVFX_frame)
        {
            NewPlayerController.Instance.SetInputState_None();
            yield return null;
        }

        if (Ops.TryFindObjectByNameRecursive(GameLogic.Instance.transform.root.gameObject, "(Particle Plane)", out var _colliderObject))
        {
            _particleSystems[0].collision.SetPlane(0, _colliderObject.transform);
        }
        else
        {
            DebugConsole.LogWarning<Utility>($"[WARNING] Object \"(Particle Plane)\" not found in the scene!");
        }
        

        ParticleSystem.Burst burst = new ParticleSystem.Burst
        {
            time = 0f,
            count = new ParticleSystem.MinMaxCurve(50f),
            cycleCount = 1,
            probability = 1.0f
        };

        _particleSystems[0].emission.SetBursts(new ParticleSystem.Burst[] { burst });

        _particleSystems[0].Play();
        ParticleSystem.MainModule main = _particleSystems[0].main;
        for (int i = 0; i < 23; i++)
        {
            float _t = i;
            main.startSpeed = new ParticleSystem.MinMaxCurve(
                Mathf.Lerp(1.5f, 0f, _t / (23 - 1)),
                Mathf.Lerp(2.5f, 0f, _t / (23 - 1)));
            yield return YieldOps.FixedUpdate;
        }
        
        _particleSystems[0].Stop();
        
        while (AnimatorOps.GetCurrentFrame(_HandRigController.Animator) < _invisibleFrame)
        {
            yield return null;
        }
        
        HandleModelFading(0);
        _HandRigController.ClearParentConstraintSources(gameObject);
        
        GameObject _matchstick = additionalObjects[0];
        _matchstick.SetActive(true);

        _particleSystems[1].Play();

        _HandRigController.ConstrainToHand(_matchstick, _matchstick_handRPositionOffset, _matchstick_handRRotationOffset);
        
        while (AnimatorOps.GetCurrentFrame(_HandRigController.Animator) < _matchstickToss_frame)
        {
            yield return null;
        }
        
        _HandRigController.ClearParentConstraintSources(_matchstick);
        
        Vector3 matchStickStartPosition = _matchstick.transform.position;
        Vector3 matchstickEndPosition = _acreCard.transform.position;
        Vector3 _cp = Vector3.Lerp(matchStickStartPosition, matchstickEndPosition, 0.5f) + Vector3.up * _matchstickTossHeight; // Control point above the middle
        
        Vector3 previousPosition = matchStickStartPosition;
        for (int i = 0; i <= _matchstickToss_duration; i++)
        {
            Vector3 newPosition = Ops.GetPointInBallisticPath(matchStickStartPosition, _cp, matchstickEndPosition, (float)i / _matchstickToss_duration);
            Debug.DrawLine(previousPosition, newPosition, Color.magenta, 5.0f);
            previousPosition = newPosition;
        }

        for (int i = 0; i <= _matchstickToss_duration; i++)
        {
            Vector3 newPosition = Ops.GetPointInBallisticPath(matchStickStartPosition, _cp, matchstickEndPosition, (float)i / _matchstickToss_duration);
            _matchstick.transform.position = newPosition;
            _matchstick.transform.Rotate(Vector3.right * (-365f / _matchstickToss_duration));
            yield return YieldOps.FixedUpdate;
        }
        
        _HandRigController.PlayAnimation((int)CinematicRig.AnimationName._idle);
        
        _HandRigController.ClearParentConstraintSources(NewPlayerController.Instance.gameObject);
        
        _acreCard.CinematicBurnFlip();

        var _mesh = _matchstick.GetComponentsInChildren<Renderer>().First();
        
        Vector3 _fireStartScale = _particleSystems[1].gameObject.transform.localScale;
        
        for (int i = 0; i < 25; i++)
        {
            HandleModelFading(_mesh, (1 - (i / 24f)));
            
            _particleSystems[1].gameObject.transform.localScale = Vector3.Lerp(_fireStartScale, Vector3.zero, i / (24f));
            yield return YieldOps.FixedUpdate;
        }
        
        DiscardHeldUtility();
    }
    
    private IEnumerator<object> AI_UtilityFunction_Arson_RT(AcreCard _acreCard)
    {
        Log(nameof(AI_UtilityFunction_Arson_RT) + "()");
        
        CinematicRig _CinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;

        if (!_CinematicRig.TryGetMetaData("useArson_handRPositionOffset", out Vector3 _handRPositionOffset)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_handRRotationOffset", out Vector3 _handRRotationOffset)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_visibleFrame", out int _visibleFrame)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_changeHandsFrame", out int _changeHandsFrame)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_handLPositionOffset", out Vector3 _handLPositionOffset)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_handLRotationOffset", out Vector3 _handLRotationOffset)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_gasolineVFX_frame", out int _gasolineVFX_frame)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_changeHandsLRFrame", out int _changeHandsLRFrame)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_invisibleFrame", out int _invisibleFrame)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_matchstick_handRPositionOffset", out Vector3 _matchstick_handRPositionOffset)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_matchstick_handRRotationOffset", out Vector3 _matchstick_handRRotationOffset)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_matchstickToss_frame", out int _matchstickToss_frame)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_matchstickTossHeight", out float _matchstickTossHeight)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_matchstickToss_duration", out int _matchstickToss_duration)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_cam1_lookAtPoint", out Vector3 _cam1_lookAtPoint)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_cam1_lookFromPoint", out Vector3 _cam1_lookFromPoint)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_cam2_lookAtPoint", out Vector3 _cam2_lookAtPoint)) { yield break; }
        if (!_CinematicRig.TryGetMetaData("useArson_cam2_lookFromPoint", out Vector3 _cam2_lookFromPoint)) { yield break; }

        HandleModelFading(0);
        NewPlayerController.Instance.LookAtField();
        
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks - 15; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        
        _CinematicRig.ConstrainToHand(gameObject, _handRPositionOffset, _handRRotationOffset);

        _CinematicRig.PlayAnimation((int)CinematicRig.AnimationName._arson_AI_0_gasoline);
        
        while (!_CinematicRig.Animator.IsCurrentStateName(_CinematicRig.AnimationNames[(int)CinematicRig.AnimationName._arson_AI_0_gasoline]))
        {
            yield return YieldOps.FixedUpdate;
        }

        NewPlayerController.Instance.LookAtPoint(_cam1_lookAtPoint, _cam1_lookFromPoint);
        
        while (AnimatorOps.GetCurrentFrame(_CinematicRig.Animator) < _visibleFrame)
        {
            yield return null;
        }
        
        HandleModelFading(1);
        
        while (AnimatorOps.GetCurrentFrame(_CinematicRig.Animator) < _changeHandsFrame)
        {
            yield return null;
        }
        
        _CinematicRig.ConstrainToHandL(gameObject, _handLPositionOffset, _handLRotationOffset);
        
        NewPlayerController.Instance.LookAtPoint(_cam2_lookAtPoint, _cam2_lookFromPoint);

        while (AnimatorOps.GetCurrentFrame(_CinematicRig.Animator) < _gasolineVFX_frame)
        {
            yield return null;
        }

        GameObject _colliderObject = null;
        
        if (!Ops.TryFindObjectByNameRecursive(GameLogic.Instance.transform.root.gameObject, "(Particle Plane)", out _colliderObject))
        {
            throw new Exception($"Object \"(Particle Plane)\" not found in the scene!");
        }
        
        _particleSystems[0].collision.SetPlane(0, _colliderObject.transform);
        

        ParticleSystem.Burst burst = new ParticleSystem.Burst
        {
            time = 0f,
            count = new ParticleSystem.MinMaxCurve(50f),
            cycleCount = 1,
            probability = 1.0f
        };

        _particleSystems[0].emission.SetBursts(new ParticleSystem.Burst[] { burst });

        _particleSystems[0].Play();
        ParticleSystem.MainModule main = _particleSystems[0].main;
        for (int i = 0; i < 23; i++)
        {
            float _t = i;
            main.startSpeed = new ParticleSystem.MinMaxCurve(
                Mathf.Lerp(1.5f, 0f, _t / (23 - 1)),
                Mathf.Lerp(2.5f, 0f, _t / (23 - 1)));
            yield return YieldOps.FixedUpdate;
        }
        
        _particleSystems[0].Stop();

        while (AnimatorOps.GetCurrentFrame(_CinematicRig.Animator) < _changeHandsLRFrame)
        {
            yield return null;
        }

        _CinematicRig.ConstrainToHand(gameObject, _handRPositionOffset, _handRRotationOffset);
        
        while (AnimatorOps.GetCurrentFrame(_CinematicRig.Animator) < _invisibleFrame)
        {
            yield return null;
        }
        
        HandleModelFading(0);
        _CinematicRig.ClearParentConstraintSources(gameObject);
        
        GameObject _matchstick = additionalObjects[0];
        _matchstick.SetActive(true);

        _particleSystems[1].Play();

        _CinematicRig.ConstrainToHand(_matchstick, _matchstick_handRPositionOffset, _matchstick_handRRotationOffset);
        
        while (AnimatorOps.GetCurrentFrame(_CinematicRig.Animator) < _matchstickToss_frame)
        {
            yield return null;
        }
        
        _CinematicRig.ClearParentConstraintSources(_matchstick);
        
        Vector3 matchStickStartPosition = _matchstick.transform.position;
        Vector3 matchstickEndPosition = _acreCard.transform.position;
        Vector3 _cp = Vector3.Lerp(matchStickStartPosition, matchstickEndPosition, 0.5f) + Vector3.up * _matchstickTossHeight; // Control point above the middle

        Vector3 previousPosition = matchStickStartPosition;
        for (int i = 0; i <= _matchstickToss_duration; i++)
        {
            Vector3 newPosition = Ops.GetPointInBallisticPath(matchStickStartPosition, _cp, matchstickEndPosition, (float)i / _matchstickToss_duration);
            Debug.DrawLine(previousPosition, newPosition, Color.magenta, 5.0f);
            previousPosition = newPosition;
        }

        for (int i = 0; i <= _matchstickToss_duration; i++)
        {
            Vector3 newPosition = Ops.GetPointInBallisticPath(matchStickStartPosition, _cp, matchstickEndPosition, (float)i / _matchstickToss_duration);
            _matchstick.transform.position = newPosition;
            _matchstick.transform.Rotate(Vector3.right * (365f / _matchstickToss_duration));
            yield return YieldOps.FixedUpdate;
        }
        
        _acreCard.CinematicBurnFlip();

        var _mesh = _matchstick.GetComponentsInChildren<Renderer>().First();
        
        Vector3 _fireStartScale = _particleSystems[1].gameObject.transform.localScale;
        
        for (int i = 0; i < 25; i++)
        {
            HandleModelFading(_mesh, (1 - (i / 24f)));
            
            _particleSystems[1].gameObject.transform.localScale = Vector3.Lerp(_fireStartScale, Vector3.zero, i / (24f));
            yield return YieldOps.FixedUpdate;
        }

        while (!_CinematicRig.IsCurrentClipFinished(0))
        {
            yield return null;
        }

        _CinematicRig.PlayAnimation(10);

        yield return YieldOps.FixedUpdate;
            
        while (!_CinematicRig.IsCurrentClipFinished(0))
        {
            yield return null;
        }

        _CinematicRig.PlayAnimation((int)CinematicRig.AnimationName._idle);
        
        DiscardHeldUtility();
        AI_UtilityFunctionRoutineComplete(true);
        
        yield break;
    }
}
