using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using MyBox;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using QuickOutline;
#endif
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using XtraOps;
using XtraOps.Types;

namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        // Discard "Held" Utility
        async UniTaskVoid DiscardHeldUtility_RT(bool _initialInputState)
        {
            try
            {
                GameLogic.Instance.SetAllClientInputStates(false);
                DropThisUtility();
                
                // Prevent Lockers from trying to validate a Utility that has left play, on Stack refresh.
                ignoreStorageState = true;
                
                // Always Drop Utility before Discarding it.
                if (_initialInputState)   // Restore 'InputState'.
                {
                    for (int frameAttempts = 0 ; frameAttempts < 100 ; ++frameAttempts)
                    {
                        GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                        await UniTask.Yield(PlayerLoopTiming.Update);
                        if (GameLogic.Instance.IsClientInputAllowed(GameLogic.Instance.CurrentTurnClientId)) break;
                    }
                }
                
                DiscardUtility();   // Calls 'DropThisUtility()' (again); Discard Utility.
                return;
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError("BREAK!");
                return;
            }
        }
        [ExecAllClients] public void DiscardUtility()
        {
            DropThisUtility();
            used = true;
            
            if (IsServer) NetworkObject.Despawn(true);   // Unity Networking: Despawns NetworkObject.
            
            Log("DiscardUtility()| Destroy( Utility ("+UtilityType+") );\n");
            return;
        }
        
        public void CurateControllerNavs_Default()
        {
            for (int i = 0; i < GameLogic.Instance.CardDeck.AcreCards.Length; i++)
            {
                GameLogic.Instance.CardDeck.AcreCards[i].ControllerNav.enabled = false;
            }
            GameLogic.Instance.UpdateAvailableFieldCards();
            return;
        }
        
        public bool CurateAcreCardControllerNavs()
        {
            if (UtilityType is UtilityType.Crowbar) return false;
            
            for (int i = 0; i < GameLogic.Instance.CardDeck.AcreCards.Length; i++)
            {
                GameLogic.Instance.CardDeck.AcreCards[i].ControllerNav.enabled = false;
            }
            
            List<ControllerNav> cNavs = GameLogic.Instance.CardDeck.AcreCards
                .Where(card => Validate_AcreCardInspection(card))
                .Select(card => card.ControllerNav).ToList();

            for (int i = 0; i < cNavs.Count; i++)   // Enable ControllerNavs After Validation...
            {
                cNavs[i].enabled = true;
            }
            
            return false;
        }
        
        public bool ControllerNav_TryAutoTarget_Locker()
        {
            switch (UtilityTypeSwitch)
            {
#if OTHER_GAME_CODE // Left out: FlatsPass, SubdivisionPass, AirSupply and QuarantineZone are another game's utility types; UtilityType has none.
                case UtilityType.FlatsPass:
                    return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                
                case UtilityType.SubdivisionPass:
                    return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();

                case UtilityType.AirSupply:
                    return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();

#endif
                case UtilityType.Water:
                    return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                
                case UtilityType.Crowbar:
                    return ControllerNav_TryCPUAutoTarget_wCrowbar();

#if OTHER_GAME_CODE
                case UtilityType.QuarantineZone:
                    return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                
#endif
                case UtilityType.Arson:
                    return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                
                default:
                    return false;
            }
        }

        public bool ControllerNav_TryAutoTarget_AcreCard()
        {
            switch (UtilityTypeSwitch)
            {
                case UtilityType.Water:
                    return ControllerNav_TryAutoTarget_wWater();
                
                case UtilityType.Arson:
                    return ControllerNav_TryAutoTarget_wArson();
                
                default:
                    return false;
            }
        }

        private bool ControllerNav_TryAutoTarget_wWater()
        {
            AcreCard[] availableCards = GameLogic.Instance.LocalClientAIPlayer.GetFieldCards();

            if (TryAutoTargetCards(availableCards)) return true;
            
            Log("ControllerNav_TryAutoTarget_wWater(): Couldn't find AcreCard to AutoTarget with "+utilityType.Colored()+".");
            return false;
        }
        
        private bool ControllerNav_TryAutoTarget_wArson()
        {
            AIPlayer leadingEnemy = GameLogic.Instance.LocalClientAIPlayer.GetLeadingEnemy();
            AcreCard[] availableCards = leadingEnemy.GetFieldCards();

            if (TryAutoTargetCards(availableCards)) return true;

            availableCards = GameLogic.Instance.LocalClientAIPlayer.GetEnemyFieldCards();

            if (TryAutoTargetCards(availableCards)) return true;
            
            Log("ControllerNav_TryAutoTarget_wArson(): Couldn't find AcreCard to AutoTarget with "+utilityType.Colored()+".");
            return false;
        }

        [Unused]
        private bool ControllerNav_TryAutoTarget_wCrowbar()
        {
            for (int i = 0 ; i < GameLogic.Instance.GetCurrentAIPlayer().PlayerUtilityShelf.GetEnemyLockers().Length ; i++)
            {
                Locker locker = GameLogic.Instance.GetCurrentAIPlayer().PlayerUtilityShelf.GetEnemyLockers()[i];
                if (locker.StoredUtility == null) continue;
                if (locker.ControllerNav.IsControlNavAValidFallbackTarget(CameraController.Instance.CursorCamera))
                {
                    locker.ControllerNav.SetControllerFocusToSelf();
                    return true;
                }
            }

            Log("ControllerNav_TryAutoTarget_wCrowbar()"+": "+"Couldn't find Locker to Auto-Target with Crowbar. Targeting empty Locker...");
            return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
        }

        private bool ControllerNav_TryCPUAutoTarget_wCrowbar()
        {
            AIPlayer aiPlayer = GameLogic.Instance.LocalClientAIPlayer;
            
            Locker[] availableEnemyLockers = aiPlayer.PlayerUtilityShelf.GetEnemyLockers();
            List<Locker> availableLockers = new();
            for (int i = 0; i < availableEnemyLockers.Length; i++)
            {
                Locker locker = availableEnemyLockers[i];
                if (locker.StoredUtility == null) continue;
                if (locker.ControllerNav.IsControlNavAValidFallbackTarget(CameraController.Instance.CursorCamera))
                {
                    availableLockers.Add(locker);
                }
            }
            
            if (availableLockers.Count > 0)
            {
                if (aiPlayer.TryOptimizeCrowbarChoice(availableLockers.ToArray(), out Locker optTarget))
                {
                    optTarget.ControllerNav.SetControllerFocusToSelf();
                    
                    Log(
                        "ControllerNav_CPUFallbackTarget_Crowbar(): " + "\"" + optTarget.gameObject.name.Clrd("#FF5A5A") + " (" +
                        optTarget.GetIdentifier().Clrd(ColorOps.Numeric) + ")\"");
                    
                    return true;
                }
                else
                {
                    Locker randomTarget = availableLockers.ToList().X_GetRandom();
                    randomTarget.ControllerNav.SetControllerFocusToSelf();
                    
                    Log(
                        "ControllerNav_CPUFallbackTarget_Crowbar(): " + "\"" + randomTarget.gameObject.name.Clrd("#FF5A5A") + " (" +
                        randomTarget.GetIdentifier().Clrd(ColorOps.Numeric) + ")\"");
                    
                    return true;
                }
            }
            
            Log("ControllerNav_TryCPUAutoTarget_wCrowbar()"+": "+"AIPlayer couldn't optimize Locker to Auto-Target with "+utilityType.Colored()+". Targeting empty Locker...\n " +
                "availableEnemyLockers.Count("+availableLockers.Count.Colored()+")");
            return CameraController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
        }

        bool TryAutoTargetCards(AcreCard[] _cards)
        {
            // Filter for valid targets
            ControllerNav[] availableCNavs = _cards
                .Where(card => Validate_AcreCardInspection(card))
                .Select(card => card.ControllerNav)
                .Where(cNav => cNav.IsControlNavAValidFallbackTarget(CameraController.Instance.CursorCamera))
                .ToArray();
            
            if (availableCNavs.Length < 1) return false;
            
            if (ControllerNav.TryGetMostRecent(availableCNavs, false, out ControllerNav targetCNav))
            {
                targetCNav.SetControllerFocusToSelf();
                return true;
            }

            // Default fallback:
            availableCNavs.X_GetRandom().SetControllerFocusToSelf();
            return true;
        }
        
        #region Utility Coords Retrieval
        
        [ServerOnly] public byte LastKnownOwnerPlayerNumber
        {
            get
            {
                NetworkOps.ThrowIfNotServer();
                return lastKnownOwnerPlayerNumber;
            }
        }
        
        /// <param name="_playerNumber">A valid Player number, 1 - 4.</param>
        [ServerOnly]
        public void SetKnownOwnerPlayerNumber(byte _playerNumber)
        {
            NetworkOps.ThrowIfNotServer();
            lastKnownOwnerPlayerNumber = _playerNumber;
        }
        
        /// <returns>A value between 1 - 4 if existing as a UtilityObject with a valid owner; A value of "-1" otherwise.</returns>
        public int GetOwnerPlayerNumber()
        {
            int playerNumber = -1;
            if (GameLogic.Instance == null) return playerNumber;

            UtilityShelf shelf;
            for (int i = 0; i < GameLogic.Instance.UtilityShelvesTrimmed.Length; i++)
            {
                shelf = GameLogic.Instance.UtilityShelvesTrimmed[i];
                for (int j = 0; j < shelf.Lockers.Length; j++)
                {
                    Locker locker = shelf.Lockers.GetElementAtFlatIndex(j);
                    if (locker.StoredUtility == this)
                    {
                        playerNumber = locker.PlayerNumber;
                        break;
                    }
                }
            }
            return playerNumber;
        }
        /// <returns>True if existing as a UtilityObject with a valid owner; False otherwise.</returns>
        public bool TryGetOwnerPlayerNumber(out int _ownerPlayerNumber)
        {
            _ownerPlayerNumber = GetOwnerPlayerNumber();
            return _ownerPlayerNumber != -1;
        }
        
        /// <returns>The flat index of the owning Locker on its shelf; A value of "-1" otherwise.</returns>
        public int GetOwnerLockerIndex()
        {
            int lockerIndex = -1;
            if (GameLogic.Instance == null) return lockerIndex;
            
            // Get playerNumber
            if (!TryGetOwnerPlayerNumber(out int playerNumber)) return -1;
            
            // Get shelf coords
            Locker[,] lockers = GameLogic.Instance.GetPlayerNumberUtilityShelf(playerNumber).Lockers;
            
            for (int i = lockers.Length-1; i >= 0; i--)
            {
                if (lockers.GetElementAtFlatIndex(i).StoredUtility == this)
                {
                    lockerIndex = i;
                    break;
                }
            }
            
            return lockerIndex;
        }
        /// <returns>True if existing as a UtilityObject with a valid owner; False otherwise.</returns>
        public bool TryGetOwnerLockerIndex(out int _ownerLockerIndex)
        {
            _ownerLockerIndex = GetOwnerLockerIndex();
            return _ownerLockerIndex != -1;
        }

        /// <returns>Coords composed of PlayerNumber and Index values.</returns>
        public MatrixCoordinates GetLockerCoords()
        {
            return new MatrixCoordinates
            {
                Row = GetOwnerPlayerNumber(),
                Column = GetOwnerLockerIndex()
            };
        }
        /// <returns>True iff existing as a UtilityObject with valid owner and locker index.</returns>
        public bool TryGetLockerCoords(out MatrixCoordinates _lockerCoords)
        {
            _lockerCoords = new();
            if (!TryGetOwnerPlayerNumber(out _lockerCoords.Row)) return false;
            if (!TryGetOwnerLockerIndex(out _lockerCoords.Column)) return false;
            return true;
        }
        
        private bool TryGetLocker(out Locker _locker)
        {
            _locker = null;
            if (!TryGetOwnerPlayerNumber(out int playerNumber)) return false;
            if (!TryGetOwnerLockerIndex(out int lockerIndex)) return false;
            
            // Get shelf coords
            UtilityShelf utilityShelf = GameLogic.Instance.GetPlayerNumberUtilityShelf(playerNumber);
            _locker = utilityShelf.Lockers.GetElementAtFlatIndex(lockerIndex);

            return true;
        }
        
        #endregion
        
        #region Cinematic Endpoints
        
        void FixPOV(ref Vector3 _lookFromPosition)
        {
            // Flip POV shot to another player's seat.
            if (GameLogic.Instance.IsLocalClientsTurn())
            {
                List<int> playerNumbers = Enumerable.Range(1, GameLogic.Instance.PlayerCount).ToList();
                playerNumbers.Remove(GameLogic.Instance.LocalClientPlayerNumber);

                int newIndex = playerNumbers.X_GetRandom();
                Transform playerSeatPos = GameLogic.Instance.AIPlayers[newIndex-1].CinematicRig.PlayerSeatPOV;
                
                _lookFromPosition = playerSeatPos.position;

                // Cinematic Camera
                CameraController.Instance.LookAtField(newIndex);
            }
            else CameraController.Instance.LookAtField(-1);
        }
        
        void IsStrayUtility()
        {
            if (!GameLogic.Instance.GameSet) return;
            
            LogWarning("WARNING: Stray Utility "+utilityType.Colored()+" exists outside of a match!\n");
            GameLogic.Instance.SFX_Error();
        }
        
        #endregion
        
        #region AI Utility Functions

        [ServerOnly] void AI_UtilityFunctionRoutineComplete(bool _isTurnExpired)
        {
            NetworkOps.ThrowIfNotServer();

            if (!GameLogic.Instance.IsCurrentPlayerAIPlayer())
            {
                throw new InvalidOperationException("Current Player is a real Player!");
            }

            // Prep Utility Function Return...
            GameLogic.Instance.GetCurrentAIPlayer().OnceUtilityFunctionComplete(_isTurnExpired);

            return;
        }

        [ExecAllClients]
        async UniTask AI_UseUtilityCinematic_RT()
        {
            try
            {
                CameraController.Instance.LookAtField(-1);
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                
                CinematicRig currentAIPlayerCrig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;
                bool lookAtArgs = currentAIPlayerCrig.TryGetMetaData("taptap_lookAtPoint", out Vector3 taptap_lookAtPoint);
                bool lookFromArgs = currentAIPlayerCrig.TryGetMetaData("taptap_lookFromLocalPoint", out Vector3 taptap_lookFromLocalPoint);

                bool usingTapTapCamCmd = lookAtArgs && lookFromArgs;
                
                if (usingTapTapCamCmd)
                {
                    // Convert tabtab local -> global point...
                    taptap_lookAtPoint = currentAIPlayerCrig.Root.TransformPoint(taptap_lookAtPoint);
                    taptap_lookFromLocalPoint = currentAIPlayerCrig.Root.TransformPoint(taptap_lookFromLocalPoint);
                    
                    CameraController.Instance.LookAtPoint(taptap_lookAtPoint, taptap_lookFromLocalPoint, 70f);
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this, 15)) return;
                }
                
                await currentAIPlayerCrig.PlayAnimation_AwaitFinish_Async(1, 0.5f);
                
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, GameLogic.Instance.CameraLookAwaitTicks/2)) return;

                Locker locker = null;
                if (TryGetLocker(out locker))
                {
                    CameraController.Instance.LookFromCamera(locker.UtilityShelf.CameraRef);
                    CameraController.Instance.LerpPrimaryLight(locker.UtilityShelf.CameraRef.transform);
                    CameraController.Instance.LerpSecondaryLight(locker.UtilityShelf.LightRef);
                }
                
                // Dematerialization POV: Start
                // Return to Locker, For Whole-Stack Visibility
                CameraController.Instance.LookAtPoint(transform.position, transform.position + transform.TransformDirection(utility_lookFromLocalPoint), 70f, true);

                DematerializeCinematic();
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, 50)) return;

                // Reset Animation
                currentAIPlayerCrig.PlayAnimation(0);
                
                if (locker != null) locker.AI_RemoveStoredUtility();

                return;
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                return;
            }
        }
        
        #endregion
        
        #region Burnaway/Burnout
        
        void BurnDiscardHeldUtility(bool _initialInputState) { BurnDiscardHeldUtility_RT(_initialInputState).Forget(); }
        
        // Discard "Held" Utility
        async UniTaskVoid BurnDiscardHeldUtility_RT(bool _initialInputState)
        {
            try
            {
                GameLogic.Instance.SetAllClientInputStates(false);

                await BurnawayUtility_Async(false);
                
                DropThisUtility();
                
                // Prevent Lockers from trying to validate a Utility that has left play, on Stack refresh.
                ignoreStorageState = true;
                
                // Always Drop Utility before Discarding it.
                if (_initialInputState) GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);   // Restore 'InputState'.

                while (embersVFX.particleCount > 0) { if (await UniTaskOps.Yield_WhileAlive(CTOD, this)) return; }
                DiscardUtility();
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError("BREAK!");
                return;
            }
        }

        void BurnawayUtility(bool _discard) { BurnawayUtility_RT(_discard).Forget(); }
        
        // Warped Hue / Saturation ("Psychsdelic") Burn Shader: Get Shader & Fade Utility Away
        async UniTaskVoid BurnawayUtility_RT(bool _discard)
        {
            try
            {
                await BurnawayUtility_Async(true);
                if (_discard) DiscardUtility();
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                return;
            }
        }

        async UniTask BurnawayUtility_Async(bool _awaitParticles)
        {
            try
            {
                if (gameObject.TryGetComponent<Collider>(out Collider collider)) { collider.enabled = false; }
                
                // SFX
                SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway, false, false, false, false, false).pitch = sfxBurnaway.pitch + UnityEngine.Random.Range(-.05f, .05f);

                CorrectBurnColor();
                
                mainModel.SetActive(false);
                burnawayModel.SetActive(true);
                
                List<Material> rendererMats = new();
                foreach (Renderer rendererRef in burnawayModel.GetComponentsInChildren<Renderer>())
                {
                    rendererMats.AddRange(rendererRef.materials);
                }
                
                foreach (Material mat in rendererMats)
                {
                    mat.SetFloat("_Progress", 1);
                }
                
                // Play ember particle effects
                embersVFX.gameObject.SetActive(true);
                embersVFX.Play();
                
                // Continuously lerp '_Progress' value to '0' with above mat references.
                float duration = burnSpeed/50f;
                float elapsed = 0f;
                float lerpedValue = 0f;
                while (elapsed < duration)
                {
                    lerpedValue = Mathf.Lerp(startingBurnProgress, 0f, elapsed/duration);
                    
                    foreach (Material mat in rendererMats)
                    {
                        mat.SetFloat("_Progress", lerpedValue);
                    }
                    
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.Update)) return;
                    elapsed += Time.deltaTime;
                }
                
                // Stop ember particle effects
                embersVFX.Stop();
                burnawayModel.SetActive(false);
                
                // Burn is finished: Stall until all ember particles are eliminated.
                if (_awaitParticles) { while (embersVFX.particleCount > 0) { if (await UniTaskOps.Yield_WhileAlive(CTOD, this)) return; } }
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                return;
            }
        }

        void CorrectBurnColor()
        {
            try
            {
                List<Material> rendererMats = new();
                foreach (Renderer rendererRef in burnawayModel.GetComponentsInChildren<Renderer>())
                {
                    rendererMats.AddRange(rendererRef.materials);
                }

                if (GameLogic.Instance.IsTeamBattle)
                {
                    Texture2D currentTeamColorRamp = burnColorRamps[GameLogic.Instance.CurrentTeamNumber];
                    
                    foreach (Material mat in rendererMats)
                    {
                        // Swap Texture Ramp
                        mat.SetTexture("_EdgeAroundRamp", currentTeamColorRamp);
                        mat.SetFloat("_EdgeAroundHDR", 3f);
                        mat.SetFloat("_EdgeBoost", 5f);
                    }
                    
                    // Swap 'embersVFX' color...
                    var main = embersVFX.main;
                    main.startColor = emberColorPairs[GameLogic.Instance.CurrentTeamNumber];

                    // Play ember particle effects
                    embersVFX.gameObject.SetActive(true);
                    embersVFX.Play();
                }
                else
                {
                    foreach (Material mat in rendererMats)
                    {
                        mat.SetTexture("_EdgeAroundRamp", burnColorRamps[1]);
                        mat.SetFloat("_EdgeAroundHDR", 3f);
                        mat.SetFloat("_EdgeBoost", 5f);
                    }
                    
                    // Swap 'embersVFX' color...
                    var main = embersVFX.main;
                    main.startColor = emberColorPairs[1];

                    // Play ember particle effects
                    embersVFX.gameObject.SetActive(true);
                    embersVFX.Play();
                }
            }
            catch (Exception _ex)
            {
                LogError($"{_ex}");
                LogError("BREAK!");
                return;
            }
        }
        
        #endregion
        
        // Cinematic Utilities!
        #region Cinematic Utilities

        #region Lighting Operations

        // Materialization/Dematerialization

        public Renderer Renderer => renderer;
        public Renderer[] Renderers => renderers;
        
        // Materializing Utility Discarded via Burnaway 

        public void MaterializeCinematic() { StartCoroutine(MaterializeCinematic_RT()); }
        IEnumerator MaterializeCinematic_RT()
        {
            Log("MaterializeCinematic_RT(): "+utilityType);
            
            // Get Shader
            if (renderer == null) renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
            
            HandleModelFading(0f);
            
            UtilityShelf utilityShelf = GameLogic.Instance.GetCurrentPlayerUtilityShelf();
            
            CameraController.Instance.LookFromCamera(utilityShelf.CameraRef);
            CameraController.Instance.LerpPrimaryLight(utilityShelf.CameraRef.transform);
            CameraController.Instance.LerpSecondaryLight(utilityShelf.LightRef);
            
            // Wait for Lights...
            yield return YieldOps.FixedUpdate;
            
            // Look at Utility
            CameraController.Instance.LookAtPoint(transform.position, transform.position + transform.TransformDirection(utility_lookFromLocalPoint), 70f);
            
            // Play SFX
            AudioSource asource = SFXSourcePool.Instance.SpawnSFX(transform.position, materializeSFX, false, false, false, false, false);
            asource.pitch -= .1f;
            
            // Await Half Second for Lighting Rig (25 FixedUpdates)
            for (int i = 0; i < 25; i++) yield return YieldOps.FixedUpdate;
            
            // Start Materialization
            float duration = .5f;
            float elapsed = 0f;
            float lerpedValue = 0f;
            
            while (elapsed < duration)
            {
                lerpedValue = Mathf.Lerp(0f, 1f, elapsed / duration);
                HandleModelFading(Mathf.Lerp(0f, 1f, lerpedValue));
                
                asource.volume = Mathf.Lerp(1f, 0f, lerpedValue);

                yield return null;
                
                elapsed += Time.deltaTime;
            }

            HandleModelFading();

            // 0.5 seconds for Rematerialization/Model Fement
            for (int i = 0; i < 25; i++) yield return YieldOps.FixedUpdate;
        }
        
        #endregion
        
        #region Fading Opacity
        
        /// <param name="_alphaArg">A value between 0 - to 1, for fading in/out.</param>
        public void HandleModelFading(float _alphaArg = 1f)
        {
            if (renderer == null) renderer = base.gameObject.GetComponentsInChildren<Renderer>().Last();
            
            HandleModelFading(renderers, _alphaArg);
            
            Material[] renderedMats = renderer.materials;
            if (_alphaArg == 1f)
            {
                foreach (Material mat in renderedMats)
                {
                    if (mat.renderQueue != (int)RenderQueue.Geometry)
                    {
                        Color c = new Color(mat.color.r, mat.color.g, mat.color.b, 1f);

                        mat.SetColor("_Color", c);
                        if (mat.HasProperty("_Color")) { mat.color = c; }
                        
                        // RENDERMODE: Opaque
                        
                        mat.SetFloat("_Mode", 0);
                        mat.SetInt("_SrcBlend", 1);
                        mat.SetInt("_DstBlend", 0);
                        mat.SetInt("_ZWrite", 1);
                        
                        mat.EnableKeyword("_ALPHATEST_ON");
                        mat.DisableKeyword("_ALPHABLEND_ON");
                        mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                        
                        mat.SetInt("_Surface", 0);
                        mat.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
                        
                        mat.renderQueue = (int)RenderQueue.Geometry;
                    }
                }
            }
            else
            {
                foreach (Material mat in renderedMats)
                {
                    Color c = new Color(mat.color.r, mat.color.g, mat.color.b, _alphaArg);
                    
                    mat.SetColor("_Color", c);
                    if (mat.HasProperty("_Color")) { mat.color = c; }

                    if (_alphaArg > 0f) { mat.DisableKeyword("_ALPHATEST_ON"); }
                    else { mat.EnableKeyword("_ALPHATEST_ON"); }
                    
                    if (mat.renderQueue != (int)RenderQueue.Transparent)
                    {
                        // RENDERMODE: Fade
                        
                        mat.SetFloat("_Mode", 2);
                        mat.SetInt("_SrcBlend", 5);
                        mat.SetInt("_DstBlend", 10);
                        mat.SetInt("_ZWrite", 0);
                        
                        mat.EnableKeyword("_ALPHABLEND_ON");
                        mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                        
                        mat.SetInt("_Surface", 1);
                        mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                        
                        mat.renderQueue = (int)RenderQueue.Transparent;
                    }
                }
            }
        }
        
        /// <param name="_alphaArg">A value between 0 - to 1, for fading in/out.</param>
        void HandleModelFading(Renderer _renderer, float _alphaArg = 1f)
        {
            if (_renderer == null) _renderer = renderer;
            if (_renderer == null)
            {
                renderer = base.gameObject.GetComponentsInChildren<Renderer>().Last();
                _renderer = renderer;
            }
                
            Material[] renderedMats = _renderer.materials;
            if (_alphaArg == 1f)
            {
                foreach (Material mat in renderedMats)
                {
                    if (mat.renderQueue != (int)RenderQueue.Geometry)
                    {
                        Color c = new Color(mat.color.r, mat.color.g, mat.color.b, 1f);

                        mat.SetColor("_Color", c);
                        if (mat.HasProperty("_Color")) { mat.color = c; }
                        
                        // RENDERMODE: Opaque
                        
                        mat.SetFloat("_Mode", 0);
                        mat.SetInt("_SrcBlend", 1);
                        mat.SetInt("_DstBlend", 0);
                        mat.SetInt("_ZWrite", 1);
                        
                        mat.EnableKeyword("_ALPHATEST_ON");
                        mat.DisableKeyword("_ALPHABLEND_ON");
                        mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                        
                        mat.SetInt("_Surface", 0);
                        mat.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
                        
                        mat.renderQueue = (int)RenderQueue.Geometry;
                    }
                }
            }
            else
            {
                foreach (Material mat in renderedMats)
                {
                    Color c = new Color(mat.color.r, mat.color.g, mat.color.b, _alphaArg);
                    
                    mat.SetColor("_Color", c);
                    if (mat.HasProperty("_Color")) { mat.color = c; }

                    if (_alphaArg > 0f) { mat.DisableKeyword("_ALPHATEST_ON"); }
                    else { mat.EnableKeyword("_ALPHATEST_ON"); }
                    
                    if (mat.renderQueue != (int)RenderQueue.Transparent)
                    {
                        // RENDERMODE: Fade
                        
                        mat.SetFloat("_Mode", 2);
                        mat.SetInt("_SrcBlend", 5);
                        mat.SetInt("_DstBlend", 10);
                        mat.SetInt("_ZWrite", 0);
                        
                        mat.EnableKeyword("_ALPHABLEND_ON");
                        mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                        
                        mat.SetInt("_Surface", 1);
                        mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                        
                        mat.renderQueue = (int)RenderQueue.Transparent;
                    }
                }
            }
        }
        
        /// <param name="_alphaArg">A value between 0 - to 1, for fading in/out.</param>
        void HandleModelFading(Renderer[] _renderers, float _alphaArg = 1f)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                HandleModelFading(_renderers[i], _alphaArg);
            }
        }
        
        #endregion

        // Dematerializing Utility...
        
        public void DematerializeCinematic() { StartCoroutine(DematerializeCinematic_RT()); }
        
        #endregion
    }
}
