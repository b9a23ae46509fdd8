using System;
using System.Linq;
using System.Threading;
using BraleDor;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using AssFist.Steamworks;
#endif
using Cysharp.Threading.Tasks;
using MyBox;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;
using XtraOps;
using XtraOps.Types;
using File = System.IO.File;
using EnumOps = XtraOps.EnumOps;
using Vignette = UnityEngine.Rendering.Universal.Vignette;

namespace DalmeTia {
    public partial class Utility : NetworkBehaviour, IInteractable {
        [XtraOps.ExecAllClients] [ReadyUp] [AwaitReadyUp]
        async UniTask LoadCardType(AcreCard _acreCard, ulong[] _authorizedClients) {
            try {
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                bool isLocalClientAuthorized = _authorizedClients.Contains(NetworkManager.Singleton.LocalClientId);
                
                if (IsServer) {
                    _acreCard.SetAcreEvent(_acreCard.AcreEvent);
                    serverSideCardType = _acreCard.AcreEvent;
                    
                    CancellationTokenSource LoadCardType_Loop_Cts = new CancellationTokenSource();
                    LoadCardType_Loop(_acreCard.AcreEvent,_authorizedClients, LoadCardType_Loop_Cts.Token).Forget();
                    
                    NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
                    await NetworkCustomUtilities.AwaitClientsReady_Async(5, 15);
                    LoadCardType_Loop_Cts.Cancel();
                    LoadCardType_Loop_Cts.Dispose();
                    GoAhead_ClientRpc();
                } else {
                    if (isLocalClientAuthorized) {
                        while (serverSideCardType == AcreCard.AcreEvents.Null) {
                            await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                        }
                    }
                    NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
                    await AwaitServerGoAhead_Async();
                }

                if (isLocalClientAuthorized) {
                   _acreCard.SetAcreEvent(serverSideCardType);
                }
                serverSideCardType = AcreCard.AcreEvents.Null;

            } catch (Exception e) { LogError($"{e}");
                LogError("BREAK!");
            }
        }

        [XtraOps.ServerOnly]
        async UniTaskVoid LoadCardType_Loop(AcreCard.AcreEvents _cardType, ulong[] _authorizedClients, CancellationToken _token) {
            try {
                ulong[] unreadyAuthorizedClients = NetworkCustomUtilities.Instance.UnreadyClients
                    .Where(clientId => _authorizedClients.Contains(clientId)).ToArray();
        
                while (unreadyAuthorizedClients.Length != 0) {
                    if (_token.IsCancellationRequested) {
                        break;
                    }
                    
                    LoadAcreCardType_ClientRpc(_cardType, NetworkOps.ClientRpcParamsTarget(unreadyAuthorizedClients));
                    
                    await UniTask.WaitForSeconds(0.25f, false, PlayerLoopTiming.FixedUpdate);
                    
                    unreadyAuthorizedClients = NetworkCustomUtilities.Instance.UnreadyClients
                        .Where(clientId => _authorizedClients.Contains(clientId)).ToArray();
                }
            } catch (Exception e) { LogError($"{e}");
                LogError("BREAK!");
            }
        }

#if DUPLICATE_MEMBER // Left out: Utility declares goAhead in another part (Utility.cs).
        bool goAhead = false;
#endif
        [ClientRpc]
        void GoAhead_ClientRpc(ClientRpcParams _clientRpcParams = default) { goAhead = true; }
        async UniTask AwaitServerGoAhead_Async() { while (!goAhead) { await UniTask.Yield(PlayerLoopTiming.FixedUpdate); } goAhead = false; }

        public UtilityType UtilityType { get { return utilityType; } }
        public UtilityType UtilityTypeSwitch {
            get { return utilityType; }
        }

#if DUPLICATE_MEMBER // Left out: Utility declares legalUtilityTypes_c in another part (Utility.cs).
        static UtilityType[] legalUtilityTypes_c = null;
#endif
        public static UtilityType[] LegalUtilityTypes {
            get { if (legalUtilityTypes_c != null) return legalUtilityTypes_c;
                legalUtilityTypes_c = EnumOps.GetAllValues<UtilityType>()
                    .Where(x => !x.ToString().BeginsWith("X_"))
                    .OrderBy(x => x).ToArray();
                return legalUtilityTypes_c;
            }
        }     
        public bool AllowStorage { get { return allowStorage; } }
        public bool Used { get { return used; } }
        public void Reclaim() { used = false; }

        bool RaycastHitGameObject(out GameObject _gameObject) {
            _gameObject = null;
            if (!Physics.Raycast(CameraController.Instance.GetCameraRayToCursorPosition(),
                    out RaycastHit raycastHit, float.PositiveInfinity, -5, QueryTriggerInteraction.Ignore))
                return false;
            if (raycastHit.collider == null) return false;
            if (raycastHit.collider.gameObject == null) return false;
            _gameObject = raycastHit.collider.gameObject;
            return true;
        }

        public string InspectRaycast() {
            if (!CameraController.Instance.InputAllowed) return "";
            if (!RaycastHitGameObject(out GameObject _gameObject)) return "";
            
            if (_gameObject.TryGetComponent(out AcreCard acreCard)) {
                if (utilityType == UtilityType.Crowbar) return ""; // Using an Axe already? Cannot inspect more!
                MatrixCoordinates coords = GameLogic.Instance.MatrixCoordsOfAcreCard(acreCard);
                ValidateRequest_Execute(coords, NetworkCustomUtilities.Instance.LocalClientPlayerNumber);
                acreCard.ForceFocusState();
                if (utilityType != UtilityType.Crowbar && GameLogic.Instance.OngoingDelivery)
                    return LK_InspectText_Utility_DeliveryBlock.GetLocalizedString("Cannot use this during delivery!");
                return desc_acreCard;
            } 
            else if (_gameObject.TryGetComponent(out Locker locker)) {
                locker.Inspect();
                if (locker.IsLocked) {
                    string desc = "LOCKER\n<color=#00000000>InputGlyph.Use</color> Break open";
                    if (utilityType == UtilityType.Crowbar) {
                        Validate_Crowbar(locker, ref desc);
                        return desc;
                    }
                    return "-LOCKED-\n\nCannot store utility!";
                }

                if (!allowStorage) return "Cannot store!";
                if (locker.StoredUtility != null) return "";
                return LK_InspectText_Utility_LockerDesc.EntryKeyName;
            }
            else {
                GenericInteractable generic = _gameObject.GetComponent<GenericInteractable>();
                if (generic != null) {
                    if (generic.State == UseState.Unused) {
                        generic.Inspect();
                    }
                }
            }

            if (_gameObject.TryGetComponent(out GenericInteractable _genericInteractable)) {
                if (_genericInteractable.Desc.Contains("DISCARD UTILITY")) {
                    if (!allowDiscard) return "Cannot discard!";
                    return _genericInteractable.Desc;
                }
            }
            return "";
        }

        /// <summary>
        /// Validates Acre Card when being inspected normally
        /// </summary>
        /// <param name="_acreCard">AcreCard to Inspect</param>
        public bool Validate_AcreCardInspection(AcreCard _acreCard) {
            MatrixCoordinates coords = GameLogic.Instance.MatrixCoordsOfAcreCard(_acreCard);
            return ValidateRequest_Execute(coords, NetworkCustomUtilities.Instance.LocalClientPlayerNumber);
        }

        public AudioSFX[] AudioSFXes { get { return audioSFXes; } }
        public void SfxPickup() {
            if (audioSFXes.Length < 1 || audioSFXes[0].audioClip == null) {
                XtraOps.DebugOps.Warning($"Utility {utilityType} has no Pickup SFX at audioSFXes[0]!");
                return;
            }
            
            SFXSourcePool.Instance.SpawnSFX(
                transform.position, audioSFXes[0], false, false, false, 
                priority:128, dopplerLevel:0.3333333f);
        }
        
        public bool TryGetMetaData(string _key, out string _result, bool _reportMissingData = true) {
            _result = string.Empty;
            if (!metaData.ContainsKey(_key)) {
                if (_reportMissingData) LogError("TryGetMetaData("+_key+"): Not Found!");
                return false; 
            }
            
            _result = metaData[_key];
            return true;
        }

        public bool TryGetMetaData_Int(string _key, out int _result) {
            _result = -1;
            
            if (!TryGetMetaData(_key, out string result, true)) {
                Debug.LogError("TryGetMetaData_Int(): Could not get \"" + _key + "\".", gameObject);
                return false;
            }

            if (!StrOps.TryParseInt(result, out _result)) {
                Debug.LogError("TryGetMetaData_Int(): Could not parse\"" + _key + "\": \"" + result + "\"", gameObject);
                return false;
            }

            return true;
        }
        public bool TryGetMetaData_Float(string _key, out float _result) {
            _result = -1;
            
            if (!TryGetMetaData(_key, out string result, true)) {
                Debug.LogError("TryGetMetaData_Int(): Could not get \"" + _key + "\".", gameObject);
                return false;
            }

            if (!StrOps.TryParseFloat(result, ref _result)) {
                Debug.LogError("TryGetMetaData_Int(): Could not parse\"" + _key + "\": \"" + result + "\"", gameObject);
                return false;
            }

            return true;
        }
        
        public bool TryGetMetaData_Vector3(string _key, out Vector3 _result) {
            _result = Vector3.zero;
            
            if (!TryGetMetaData(_key, out string result, true)) {
                Debug.LogError("TryGetMetaData_Int(): Could not get \"" + _key + "\".", gameObject);
                return false;
            }

            if (!OpsVector3.TryParseVector3(result, ref _result)) {
                Debug.LogError("TryGetMetaData_Int(): Could not parse\"" + _key + "\": \"" + result + "\"", gameObject);
                return false;
            }

            return true;
        }
        #region --Interactions--
        /// <summary>
        /// Uses Primary Interaction (LeftClick)
        /// </summary>
        public void PrimaryFire() { PrimaryFireRaycast(); }
        
        void PrimaryFireRaycast() {
            if (!CameraController.Instance.InputAllowed) return;
            if (!RaycastHitGameObject(out GameObject _gameObject)) return;
            
            if (_gameObject.TryGetComponent(out AcreCard acreCard)) {
                MatrixCoordinates coords = GameLogic.Instance.MatrixCoordsOfAcreCard(acreCard);
                ActionRequest_TryExecute(coords, GameLogic.Instance.LocalClientPlayerNumber);
                return;
            }
            if (WasItALocker(_gameObject)) return;
            if (WasItAGenericInteractable(_gameObject)) return;
            if (WasItATrashBin(_gameObject)) return;
            
            CameraController.Instance.SFX_Deny();
        }

        bool WasItALocker(GameObject _gameObject) {
            if (!_gameObject.TryGetComponent(out Locker locker)) return false;
            if (locker.IsLocked || !locker.IsAccessibleToPlayer(GameLogic.Instance.LocalClientPlayerNumber)) {
                if (utilityType != UtilityType.Crowbar) { // Not Using Crowbar
                    CameraController.Instance.SFX_Deny();
                    return true; }
                // Using Crowbar
                MatrixCoordinates unitUtilityCoords = default;
                unitUtilityCoords.Column = locker.PlayerNumber;
                unitUtilityCoords.Row = locker.UtilityShelf.Lockers.FlatIndexOf(locker);
                ActionRequest_TryExecute(unitUtilityCoords, GameLogic.Instance.LocalClientPlayerNumber);
                return true;
            }
            
            if (!allowStorage) {
                CameraController.Instance.SFX_Deny();
                return true; }
            
            locker.Use();
            return true;
        }

        bool WasItAGenericInteractable(GameObject _gameObject) {
            if (!_gameObject.TryGetComponent(out GenericInteractable genericInteractable)) return false;
            if (genericInteractable.AllowUseWhileHoldingUtility) {
                genericInteractable.Use(); return true;
            }
            else {
                CameraController.Instance.SFX_Deny();
                return false;
            }
        }
        
        bool WasItATrashBin(GameObject _gameObject) {
            if (!_gameObject.TryGetComponent(out GenericInteractable genericInteractable)) return false;
            if (!genericInteractable.Desc.Contains("DISCARD UTILITY")) return false;
            if (!allowDiscard) return false;
            ActionRequest_TryDiscard(GameLogic.Instance.LocalClientPlayerNumber);
            return true;
        }
        #endregion
        #region --Music Lower Pass--
        void MusicVolumeShih(float _db) {
            if (GameLogic.Instance.AnyOngoingSequence) return;
            _db += 1.25f;
            SFXSourcePool.Instance.SetAmgMusicVolume_dB(_db);
        }
        #endregion
        #region --Holding: Bear Traht--
        bool Validate_BearTrap(AcreCard _acreCard, bool _log = false) {
            // Don't allow Items to be used if GameLogic is in a state that does not allow retardery.
            if (GameLogic.Instance.OngoingDelivery) {
                if (_log) Log("DENIED: Items cannot be used during delivery!"); return false; }
            if (_acreCard.IsOnFire) { 
                if (_log) Log("DENIED: Card is already on fire!"); return false; }
            if (_acreCard.IsTowerCard) { 
                if (_log) Log("DENIED: Cannot use on Tower Card!"); return false; }
            return true;
        }
        
        void UtilityFunction_BearTrap(AcreCard _acreCard) { UtilityFunction_BearTrap_RT(_acreCard).Forget(); }
        #endregion
        #region --Holding: Hatchet--
        /// <summary>
        /// Validates the Hatchet function conditions.
        /// </summary>
        [NetworkSafe]
        bool Validate_Hatchet(AcreCard _acreCard, bool _log) {
            if (!GameLogic.Instance.D_CL_RequireValidation) { // Return true if validation check was bypassed
                if (_log) Log("WARNING: Validation check was bypassed!"); return true; }
            if (utilityType != UtilityType.Hatchet) {
                if (_log) LogError("ERROR: \"Validate_Hatchet()\" was called in a Utility that isn't a hatchet! This message should NOT appear."); return false; }
            if (_acreCard.IsOnFire) { if (_log) Log("DENIED: Card is already on fire!"); return false; }
            if (_acreCard.IsTowerCard) { if (_log) Log("DENIED: Cannot use on Tower Card!"); return false; }
            if (GameLogic.Instance.OngoingDelivery) { if (_log) Log("DENIED: Cannot flip cards during a delivery!"); return false; }
            if (GameLogic.Instance.OngoingDoubleDownPrompt) { if (_log) Log("DENIED: Cannot use utility during an ongoing DoubleDown Prompt!"); return false; }
            if (!_acreCard.IsOwnedByCurrentTeam()) { if (_log) Log($"DENIED: {UtilityType.ToString()} can only be used on YOUR SIDE of the field!"); return false; }
            if (!_acreCard.IsEndangered()) { if (_log) Log($"DENIED: Card must be near a fire! (nearby {_acreCard.GetEndangeredLevel()} fires.)"); return false; }

            return true;
        }

        [NetworkSafe]
        [AwaitReadyUp] [ReadyUp]
        async UniTask UtilityFunction_Hatchet(AcreCard _acreCard) {
            try {
                await LoadCardType(_acreCard, NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray());

                if (GameLogic.Instance.IsCurrentPlayerAIPlayer()) {
                    AI_UtilityFunction_Hatchet_RT(_acreCard).Forget(); 
                    return; }
                if (GameLogic.Instance.CurrentTurnClientId != GameLogic.Instance.LocalClientId) {
                    UtilityFunction_Hatchet_ThirdPerson_RT(_acreCard).Forget(); 
                    return; }

                // In every other scenario, do the following
                UtilityFunction_Hatchet_ThirdPerson_RT(_acreCard).Forget();
            } catch (Exception e) { LogError($"{e}");
                LogError("BREAK!");
            }
        }

        [NetworkSafe]
        async UniTaskVoid UtilityFunction_Hatchet_ThirdPerson_RT(AcreCard _acreCard) {
            try {
                CollectionOps.CoordsAtFlatIndex(GameLogic.Instance.FieldCards,
                    GameLogic.Instance.FieldCards.FlatIndexOf(_acreCard), out int row, out int column);
                
                Log($"AI_UtilityFunction_Hatchet_RT()| P{GameLogic.Instance.CurrentTurnPlayerNumber} Used Hatchet at ({column},{row})");

                HandleModelFading(0);
                DecoupleUtility();
                
                CinematicRig cinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;

                cinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120, 1);
                cinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120, 1);

                GameObject lookAtBone = cinematicRig.HandR.gameObject;
                foreach (GameObject go in cinematicRig.gameObject.FindRecursive_V2()) {
                    if (go.name.Contains("DEF-spine.003")) { lookAtBone = go; }
                }
                
                float lookFOV = 50;
                Vector3 lookFromPosition = CameraController.Instance.FieldCamera.transform.position;
                FixPOV(ref lookFromPosition);
                
                await cinematicRig.PlayAnimation_AwaitStart_Async(9);
                while (cinematicRig.Animator.GetCurrentFrame(0) < 54) { await UniTask.Yield(); }
                
                HandleModelFading(1);
                Vignette vignette;
                CameraController.Instance.PPVolume.profile.TryGet(out vignette);
                vignette.active = true;
                vignette.intensity.value = 0;
                int frameStart = cinematicRig.Animator.GetCurrentFrame(0);
                
                while (cinematicRig.Animator.GetCurrentFrame(0) < 68) {
                    float progress = MathOps.GetProgress01(frameStart, 68, cinematicRig.Animator.GetCurrentFrame(0));
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV);
                    SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000, 250, Mathf.Lerp(0, 1, progress)));
                    float progress_2 = Ops.ELerpN(0, 1, progress, 1f/3f);
                    MusicVolumeShih(Mathf.Lerp(0, 5, progress_2));
                    vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, 0.25f);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }                
                SFXSourcePool.Instance.SetAmgMusicLowpass(250);
                MusicVolumeShih(5f);
                vignette.intensity.value = 0.25f;
                
                cinematicRig.Props[0].SetActive(true);
                while (cinematicRig.Animator.GetCurrentFrame(0) < 87) {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                // Slow Down the Time to Further Dramatize the Swing
                Time.timeScale *= .5f;
                
                while (cinematicRig.Animator.GetCurrentFrame(0) < 107) {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                
                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1],
                    false, false, false, priority:128, dopplerLevel:0.3333333f);
                
                // Increase Time Back to 1
                Time.timeScale = 1f;
                
                while (cinematicRig.Animator.GetCurrentFrame(0) < 121) {
                    CameraController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                cinematicRig.ClearParentConstraintSources(gameObject, true);
                
                Vector3 iPosition = transform.position;
                Vector3 iRotation = transform.eulerAngles;
                Vector3 fPosition = _acreCard.transform.TransformPoint(AIBuriedPositionOffset);
                Quaternion fRotation = Quaternion.Euler(AIBuriedRotation);

                Vector3 pointA = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig.Head.position;
                Vector3 pointB = GameLogic.Instance.GetCurrentAIPlayer().transform.forward * 100;
                Vector3 lookFromPosition_2 = pointA - pointB;

                FixUtilityOrientation(_acreCard.transform, lookFromPosition_2, ref fRotation, ref fPosition);
                
                while (cinematicRig.Animator.GetCurrentFrame(0)-121-1 < 2) {
                    Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {cinematicRig.Animator.GetCurrentFrame(0)-121-1}");
                    float progress = (cinematicRig.Animator.GetCurrentFrame(0)-121f-1f)/2f;
                    transform.position = Ops.ELerpVector3(iPosition, fPosition, progress, 1f/2f);
                    transform.eulerAngles = OpsVector3.LerpAngles(iRotation, fRotation.eulerAngles, 
                        Ops.ELerp(0, 1, progress, 1f/2f));
                    CameraController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                transform.position = fPosition;
                transform.rotation = fRotation;

                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2],
                    false, false, false, priority:128, dopplerLevel:0.3333333f);
                
                cinematicRig.Props[0].SetActive(false);
                CameraController.Instance.QuickShake(1026f, 0.25f, 15);
                CameraController.Instance.SetTurbulence(0, 0);
                
                // Slam the Camera Lerp
                float initialLerpSpeed = CameraController.Instance.LerpSpeed;
                CameraController.Instance.LerpSpeed = 1f;
                SFXSourcePool.Instance.SetAmgMusicLowpass(22000);
                MusicVolumeShih(0f);
                Vector3 lookFromPoint = _acreCard.transform.TransformDirection(_acreCard.Flip_lookFromLocalPoint);
                CameraController.Instance.LookAtPoint(_acreCard.transform.position, _acreCard.transform.position+lookFromPoint, 70);
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                
                while (!cinematicRig.IsCurrentClipFinished(0)) {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                for (int i = 0; i < 25; i++) {
                    vignette.intensity.value = Mathf.Lerp(.25f, 0, i/25f);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                vignette.active = false;
                
                BurnawayUtility(false);

                for (int i = 0; i < burnSpeed; i++) { await UniTask.Yield(PlayerLoopTiming.FixedUpdate); }
                CameraController.Instance.SetTurbulence(.1f, .05f);
                CameraController.Instance.LerpSpeed = initialLerpSpeed;
                // Flip the Card
                _acreCard.StruckByHatchet = true;
                _acreCard.CinematicFlip(); // Execute
                await cinematicRig.PlayAnimation_AwaitFinish_Async(10);
                    
                cinematicRig.PlayAnimation(0);
                DropThisUtility();
                if (IsServer && GameLogic.Instance.IsCurrentPlayerAIPlayer()) {
                    AI_UtilityFunctionRoutineComplete(true);
                }
                while (embersVFX.particleCount > 0) {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                DiscardUtility();
            } catch (Exception e) { LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #region --AI Submondules--

        [NetworkSafe]
        async UniTaskVoid AI_UtilityFunction_Hatchet_RT(AcreCard _acreCard) {
            try {
                await AI_UseUtilityCinematic_RT();
                UtilityFunction_Hatchet_ThirdPerson_RT(_acreCard).Forget();
            } catch (Exception e) { LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #endregion
        #endregion
    }
}
