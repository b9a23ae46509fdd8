using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZaltaTix;
using Cysharp.Threading.Tasks;
using UnityEngine;
using XtraOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using BoundingBox = ZaltaTix.BoundingBox;
#endif
using OutdatedAttribute = XtraOps.OutdatedAttribute;

using BraleDor;
    using static XtraOps.ComponentOps;
    using static XtraOps.StrOps;
    using static XtraOps.CollectionOps;
    using static BraleDor.DebugConsole;
    using static XtraOps.CameraOps;
    using static XtraOps.UniTaskOps;
    using static BraleDor.BurnMatOps;
    public partial class Utility : MonoBehaviour , IInteractable
    {
        #region ControllerNavigation

        
        public bool ControllerNav_TryAutoTarget_Locker()
        {
            switch ( UtilityTypeSwitch )
            {
                case UtilityType.X_BearTrap :
                    return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                case UtilityType.Hatchet :
                    return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                case UtilityType.Spyglass :
                    return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                case UtilityType.Water :
                    return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                case UtilityType.Crowbar :
                    return this.ControllerNav_TryAutoTarget_wCrowbar();
                case UtilityType.Arson :
                    return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
                case UtilityType.X_FlashlightShift :
                    return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
            }
            return false;
        }
        public bool ControllerNav_TryAutoTarget_AcreCard()
        {
            switch ( UtilityTypeSwitch )
            {
                case UtilityType.Water :
                    return this.ControllerNav_TryAutoTarget_wWater();
                case UtilityType.Arson :
                    return this.ControllerNav_TryAutoTarget_wArson();
            }
            return false;
        }
        private bool ControllerNav_TryAutoTarget_wWater()
        {
            var playerDomainCards = GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(GameLogic.Instance.LocalClientPlayerNumber);
            var validCards = playerDomainCards.Where(x => x.IsMutualCard == false).ToArray();
            if ( TryAutoTargetCards(validCards) ) return true;
            Log($"ControllerNav_TryAutoTarget_wWater(): Couldn't find AcreCard to AutoTarget with {utilityType.Colored()}.");
            return false;
        }
        private bool ControllerNav_TryAutoTarget_wArson( )
        {
            var enemyFieldCards = GameLogic.Instance.GetCurrentAIPlayer().GetEnemyFieldCards(false).ToArray();
            if ( TryAutoTargetCards(enemyFieldCards) ) return true;
            Log($"ControllerNav_TryAutoTarget_wArson(): Couldn't find AcreCard to AutoTarget with {utilityType.Colored()}.");
            return false;
        }
        private bool ControllerNav_TryAutoTarget_wCrowbar( )
        {
            foreach ( var locker in GameLogic.Instance.GetCurrentAIPlayer().PlayerUtilityShelf.GetEnemyLockers() )
            {
                if ( locker.StoredUtility == null ) continue;
                if ( locker.TryGetComponentInChildren<GamepadNav>(out var _nav) && _nav.IsControlNavAValidFallbackTarget(NewPlayerController.Instance.CursorCamera) )
                {
                    _nav.SetControllerFocusToSelf();
                    return true;
                }
            }
            return NewPlayerController.Instance.ControllerNav_FallbackTarget_EmptyLocker();
        }
        private bool TryAutoTargetCards(AcreCard[] _cards)
        {
            var gamepadNavs = _cards
                .Where(card => Validate_AcreCardInspection(card))
                .Select(card => card.ControllerNav)
                .Where(cNav => cNav.IsControlNavAValidFallbackTarget(NewPlayerController.Instance.CursorCamera))
                .ToArray();
            if ( gamepadNavs.Length < 1 ) return false;
            if ( GamepadNav.TryGetMostRecent(gamepadNavs, false, out var recentNav) )
            {
                recentNav.SetControllerFocusToSelf();
                return true;
            }
            var randomNav = gamepadNavs.X_GetRandom();
            randomNav.SetControllerFocusToSelf();
            return true;
        }
        
        #endregion
        
        
        private void BurnawayHeldUtility( )
        {
            if (useNewBurnFunc) BurnawayHeldUtility_Async().Forget();
            else StartCoroutine(BurnawayHeldUtility_RT());
        }
        private IEnumerator BurnawayHeldUtility_RT( )
        {
            // Turn off input during cinematic
            NewPlayerController.Instance.GetInputState(out var previousUseState, out var previousNavState);
            NewPlayerController.Instance.SetInputState_None();
            GetComponent<BoxCollider>().enabled = false;
            // SFX
            SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway).pitch = sfxBurnaway.pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
            // Meshes
            mainModel.SetActive(false);
            burnawayModel.SetActive(true);
            // Get all the Materials
            List<Material> rendererMats = new List<Material>();
            foreach (var r in burnawayModel.GetComponentsInChildren<Renderer>()) rendererMats.AddRange(r.materials);
            foreach (var mat in rendererMats) mat.SetFloat("_Progress", 1.0f);
            embersVFX.gameObject.SetActive(true);
            embersVFX.Play();
            var duration = burnSpeed / 50f;
            var elapsed = 0f;
            var progressLerp = 0f;
            while ( elapsed < duration )
            {
                // Make it dissappear over time, synced with the burning material shader
                progressLerp = Mathf.Lerp(startingBurnProgress, 0.0f, elapsed / duration);
                foreach (var mat in rendererMats) mat.SetFloat("_Progress", progressLerp);
                yield return null;
                elapsed += Time.deltaTime;
            }
            embersVFX.Stop();
            burnawayModel.SetActive(false);
            DropThisUtility(true);
            NewPlayerController.Instance.SetInputState(previousUseState, previousNavState);
            while ( embersVFX.particleCount > 0 ) yield return null; // Wait till dead.
            DiscardUtility();
        }



        private Coroutine BurnDiscardUtility(bool _discard = false) => StartCoroutine(BurnDiscardUtility_RT(_discard));
        private IEnumerator BurnDiscardUtility_RT(bool _discard)
        {
            Log("BurnDiscardUtility_RT()");
            GetComponent<BoxCollider>().enabled = false;
            // SFX
            SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway).pitch = sfxBurnaway.pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
            // Meshes
            mainModel.SetActive(false);
            burnawayModel.SetActive(true);
            List<Material> rendererMats = new List<Material>();
            foreach (var r in burnawayModel.GetComponentsInChildren<Renderer>()) rendererMats.AddRange(r.materials);
            foreach (var mat in rendererMats) mat.SetFloat("_Progress", 1.0f);
            embersVFX.gameObject.SetActive(true);
            embersVFX.Play();
            var duration = burnSpeed / 50f;
            var elapsed = 0f;
            var progressLerp = 0f;
            while ( elapsed < duration )
            {
                // Make it dissappear over time, synced with the burning material shader
                progressLerp = Mathf.Lerp(startingBurnProgress, 0.0f, elapsed / duration);
                foreach (var mat in rendererMats) mat.SetFloat("_Progress", progressLerp);
                yield return null;
                elapsed += Time.deltaTime;
            }
            embersVFX.Stop();
            burnawayModel.SetActive(false);
            while ( embersVFX.particleCount > 0 ) yield return null;
            if (_discard) DiscardUtility();
        }
        public Coroutine BurnAppear() => StartCoroutine(BurnAppear_RT());
        private IEnumerator BurnAppear_RT( )
        {
            // SFX
            SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway).pitch = sfxBurnaway.pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
            // Meshes
            mainModel.SetActive(false);
            burnawayModel.SetActive(true);
            // Get all the Materials
            List<Material> rendererMats = new List<Material>();
            foreach ( var r in burnawayModel.GetComponentsInChildren<Renderer>() ) rendererMats.AddRange(r.materials);
            foreach ( var mat in rendererMats) mat.SetFloat("_Progress",startingBurnProgress);
            embersVFX.gameObject.SetActive(true);
            embersVFX.Play();

            var duration        = burnSpeed / 50f;
            var elapsed         = 0f;
            var progressLerp    = 0f;
            while ( elapsed < duration )
            {
                // Make it appear over time, synced with the burning material shader
                progressLerp = Mathf.Lerp(0.0f, startingBurnProgress, elapsed / duration);
                foreach ( var mat in rendererMats) mat.SetFloat("_Progress", progressLerp);
                yield return null;
                elapsed += Time.deltaTime;
            }
            embersVFX.Stop();
            mainModel.SetActive(true);
            burnawayModel.SetActive(false);
            foreach ( var mat in rendererMats ) mat.SetFloat("_Progress", 1.0f);
            while ( embersVFX.particleCount > 0 ) yield return null; // Wait till dead.
            embersVFX.gameObject.SetActive(false);
        }
        public async UniTask BurnAway_Async()
        {
            try
            {
                if (TryGetEmbersVFX(out var visVFX))
                {
                    visVFX.gameObject.SetActive(true);
                    visVFX.Play();
                }
                // SFX
                SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway).pitch = sfxBurnaway.pitch + UnityEngine.Random.Range(-0.1f, 0.1f);
                // Meshes
                await BurnAwayObj_Async(gameObject, burnMatRef, burnSpeed, 0.5f, CTOD);
                if (TryGetEmbersVFX(out var vfx))
                {
                    UniTask.Create(async () =>
                    {
                        try
                        {
                            vfx.Stop();
                            while (vfx.particleCount > 0) // Wait for the repercussions to subside.
                            {
                                if ( await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate, false) ) return; // If we've Destroyed, break loop early.
                            }
                            vfx.gameObject.SetActive(false);
                        }
                        catch (Exception e)
                        {
                            DebugConsole.LogError( $"{e}", null );
                        }
                    }).Forget();
                }
            }
            catch ( Exception e )
            {
                DebugConsole.LogError( GetType(), $"{e}", gameObject );
            }
        }
        public async UniTask BurnawayHeldUtility_Async( )
        {
            // Turn off input during cinematic
            NewPlayerController.Instance.GetInputState(out var previousUseState, out var previousNavState);
            NewPlayerController.Instance.SetInputState_None();
            GetComponent<BoxCollider>().enabled = false;
            await this.BurnAway_Async();
            DropThisUtility(true);
            NewPlayerController.Instance.SetInputState(previousUseState, previousNavState); // Restore input after cinematic
            // Wait for Repercussions to finish before despawning.
            if ( TryGetEmbersVFX(out var vfx) ) while ( vfx.particleCount > 0 ) 
                if ( await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate, false) ) return; // If we've Destroyed, break loop early.
            DiscardUtility();
        }
        private bool TryGetEmbersVFX( out ParticleSystem _ps )
        {
            if ( TryGetComponentInChildren(gameObject, out ParticleSystem ps) )
            {
                embersVFX = ps;
                _ps = ps;
                return true;
            }
            DebugConsole.LogWarning<Utility>( $"[WARNING] ParticleSystem not found in {$"{gameObject.name.Qt()}".Clrd("#FF5A5A")}!", this.gameObject );
            _ps = null;
            return false;
        }
        
        public void RigHold(CinematicRig _aiCinematicRig)
        {
            _aiCinematicRig.SmoothConstrainToHand(this.gameObject, AIUsePositionOffset, AIUseRotationOffset); // Gasoil
            _aiCinematicRig.SmoothConstrainToHand(this.gameObject, AIUsePositionOffset, AIUseRotationOffset); // Gasoil
        }

        #region Cinematics
        
        /// <summary>
        ///     Overwrite so that we can exclude Renderers from being fading when determining alpha etc.
        /// </summary>
        public Renderer Renderer { get { return renderer; } }
        public Renderer[] Renderers => renderers;
        public void MaterializeCinematic( ) => StartCoroutine(MaterializeCinematic_RT());
        private IEnumerator MaterializeCinematic_RT()
        {
            Log($"MaterializeCinematic_RT(): {utilityType.ToString()}",gameObject);
            if ( renderer == null) renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
            HandleModelFading(0f);
            NewPlayerController.Instance.LookAtUtilityShelf();
            yield return YieldOps.FixedUpdate;
            NewPlayerController.Instance.LookAtUtilityShelf();
            NewPlayerController.Instance.LookAtPoint( transform.position, transform.position + transform.TransformDirection(_lookFromLocalPoint), instant:false );
            var sfx = SFXSourcePool.Instance.SpawnSFX(transform.position, materializeSFX);
            sfx.pitch -= 0.1f;
            for (int i = 0; i < 25; i++ ) yield return YieldOps.FixedUpdate;
            var duration = 0.5f;
            var elapsed = 0f;
            var lerpFinal = 0f;
            while ( elapsed < duration )
            {
                lerpFinal = Mathf.Lerp(0.0f, 1.0f, elapsed / duration);
                HandleModelFading( _alphaArg: Mathf.Lerp(0f, 1f, lerpFinal) );
                sfx.volume = Mathf.Lerp( 1f, 0f, lerpFinal );
                yield return null;
                elapsed += Time.deltaTime;
            }
            HandleModelFading(1f);
            for (int i = 0; i < 25; i++ ) yield return YieldOps.FixedUpdate;
        }
        // Intended for use exclusively with the Cinematics
        public void HandleModelFading( float _alphaArg = 1.0f )
        {
            if ( renderer == null) renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
            HandleModelFading(renderers, _alphaArg);
            var mats = renderer.materials;
            if ( _alphaArg == 1f )
            {
                foreach (var mat in mats)
                {
                    if (mat.renderQueue == 2000) continue;
                    var color = new Color(mat.color.r,mat.color.g,mat.color.b,1f);
                    mat.SetColor("_Color", color);
                    if (mat.HasProperty("_Color")) mat.color = color;

                    mat.SetFloat("_Mode", 0.0f);
                    mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                    mat.SetInt("_ZWrite", 1);
                    
                    mat.EnableKeyword("_ALPHATEST_ON");
                    mat.DisableKeyword("_ALPHABLEND_ON");
                    mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    mat.SetInt("_Surface", 0);
                    mat.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    mat.renderQueue = 2000;
                }
                return;
            }
            foreach ( var mat in mats)
            {
                var color = new Color(mat.color.r,mat.color.g,mat.color.b,_alphaArg);
                mat.SetColor("_Color", color);
                if (mat.HasProperty("_Color")) mat.color = color;
                if ( _alphaArg > 0f ) mat.DisableKeyword("_ALPHATEST_ON");
                else mat.EnableKeyword("_ALPHATEST_ON");
                if ( mat.renderQueue == 3000) continue;
                
                mat.SetFloat("_Mode", 2.0f);
                mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                mat.SetInt("_ZWrite", 0);
                mat.EnableKeyword("_ALPHABLEND_ON");
                mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                mat.SetInt("_Surface", 1);
                mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                mat.renderQueue = 3000;
            }
        }
        private void HandleModelFading(Renderer _renderer,  float alphaArg = 1.0f )
        {
            if ( _renderer == null) _renderer = renderer;
            if ( _renderer == null)
            {
                renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
                _renderer = renderer;
            }
            var mats = _renderer.materials;
            if ( alphaArg == 1f )
            {
                foreach (var mat in mats)
                {
                    if (mat.renderQueue == 2000) continue;
                    var color = new Color(mat.color.r,mat.color.g,mat.color.b,1f);
                    mat.SetColor("_Color", color);
                    if (mat.HasProperty("_Color")) mat.color = color;

                    mat.SetFloat("_Mode", 0.0f);
                    mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                    mat.SetInt("_ZWrite", 1);
                    
                    mat.EnableKeyword("_ALPHATEST_ON");
                    mat.DisableKeyword("_ALPHABLEND_ON");
                    mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    mat.SetInt("_Surface", 0);
                    mat.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    mat.renderQueue = 2000;
                }
                return;
            }
            foreach ( var mat in mats)
            {
                var color = new Color(mat.color.r,mat.color.g,mat.color.b,alphaArg);
                mat.SetColor("_Color", color);
                if (mat.HasProperty("_Color")) mat.color = color;
                if ( alphaArg > 0f ) mat.DisableKeyword("_ALPHATEST_ON");
                else mat.EnableKeyword("_ALPHATEST_ON");
                if ( mat.renderQueue == 3000) continue;
                
                mat.SetFloat("_Mode", 2.0f);
                mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                mat.SetInt("_ZWrite", 0);
                mat.EnableKeyword("_ALPHABLEND_ON");
                mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                mat.SetInt("_Surface", 1);
                mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                mat.renderQueue = 3000;
            }
        }
        private void HandleModelFading(Renderer[] _renderers, float alphaArg = 1.0f )
        {
            foreach (var r in _renderers) HandleModelFading(r, alphaArg);
        }
        public void DematerializeCinematic( ) => StartCoroutine(DematerializeCinematic_RT());
        private IEnumerator DematerializeCinematic_RT()
        {
            if ( renderer == null) renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
            HandleModelFading(1f);
            var sfx = SFXSourcePool.Instance.SpawnSFX(transform.position, materializeSFX);
            sfx.pitch -= 0.2f;
            sfx.spatialBlend = 0f;
            for (int i = 0; i < 25; i++ ) yield return YieldOps.FixedUpdate;
            var duration = 0.5f;
            var elapsed = 0f;
            float lerpFinal = 0f;
            while ( elapsed < duration )
            {
                lerpFinal = Mathf.Lerp(0.0f, 1.0f, elapsed / duration);
                HandleModelFading( _alphaArg: Mathf.Lerp(1f, 0f, lerpFinal) );
                sfx.volume = Mathf.Lerp( 1f, 0f, lerpFinal );
                yield return null;
                elapsed += Time.deltaTime;
            }
            for (int i = 0; i < 25; i++ ) yield return YieldOps.FixedUpdate;
        }
        public void AI_UseUtilityCinematic(int _inputValue) => StartCoroutine(AI_UseUtilityCinematic_RT(_inputValue));
        private IEnumerator AI_UseUtilityCinematic_RT(int _inputValue)
        {
            NewPlayerController.Instance.LookAtField();
            yield return YieldOps.FixedUpdate;
            var AI = GameLogic.Instance.GetCurrentAIPlayer();

            if (AI.CinematicRig.TryGetMetaData("taptap_lookAtPoint", out Vector3 lookAtPoint) &&
                AI.CinematicRig.TryGetMetaData("taptap_lookFromLocalPoint", out Vector3 lookFromLocalPoint))
            {
                NewPlayerController.Instance.LookAtPoint(lookAtPoint, lookFromLocalPoint); // Spyglass uses TapTap's
                
                for (int i = 0; i < 15; i++) yield return YieldOps.FixedUpdate;
            }

            // Begin some form of the TapTap anim. May be different.
            var taptapAnim = AI.CinematicRig.PlayAnimation_AwaitFinish_Async(1);
            while (!taptapAnim.Status.IsCompleted()) yield return null;
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks/2; i++) yield return YieldOps.FixedUpdate;


            NewPlayerController.Instance.LookAtUtilityShelf();
            NewPlayerController.Instance.LookAtPoint( transform.position, transform.position + transform.TransformDirection(_lookFromLocalPoint), instant: true );
            DematerializeCinematic();
            // 50 will look right for most; Crowbar has some issues some times though.
            for (int i = 0; i < 50; i++) yield return YieldOps.FixedUpdate;
            AI.TryPlayAnimation(0); // Return to IdleLoop
            AI_UtilityFunction(_inputValue);
        }
        #endregion

        #region Special Utility Funcs

        private void AI_UtilityFunction(int _inputValue)
        {
            var targetAcreCard = GameLogic.Instance.FieldCards.GetElementAtFlatIndex( _inputValue );
            XtraOps.DebugOps.DrawBoxForTime(targetAcreCard.transform.position, Vector3.one * 0.025f, Quaternion.identity, Color.magenta, 15f );
            
            switch ( UtilityTypeSwitch)
            {
                case UtilityType.X_BearTrap:
                {
                    if ( Validate_BearTrap(targetAcreCard) )
                        StartCoroutine(AI_UtilityFunction_BearTrap_RT(targetAcreCard));
                    else break;
                    return;
                }
                case UtilityType.Hatchet:
                {
                    // Don't use fire positions here! We want to have even 'mutuals' available for contest.
                    if ( Validate_Hatchet(targetAcreCard) )
                        StartCoroutine(AI_UtilityFunction_Hatchet_RT(targetAcreCard));
                    else break;
                    return;
                }
                case UtilityType.Spyglass:
                {
                    if ( Validate_Spyglass(targetAcreCard) )
                        StartCoroutine(AI_UtilityFunction_Spyglass_RT(targetAcreCard));
                    else break;
                    return;
                }
                case UtilityType.Water:
                {
                    if ( Validate_Water(targetAcreCard) )
                        StartCoroutine(AI_UtilityFunction_Water_RT(targetAcreCard));
                    else break;
                    return;
                }
                case UtilityType.Crowbar:
                {
                    var shelfSlot = GameLogic.Instance.GetCurrentPlayerUtilityShelf().GetEnemyLockers().ElementAt_Catch(_inputValue);
                    if ( Validate_Crowbar(shelfSlot) )
                        StartCoroutine(AI_UtilityFunction_Crowbar_RT(shelfSlot));
                    else break;
                    return;
                }
                case UtilityType.Arson:
                {
                    if ( Validate_Arson(targetAcreCard) )
                        StartCoroutine(AI_UtilityFunction_Arson_RT(targetAcreCard));
                    else break;
                    return;
                }
            }
            DebugConsole.LogWarning<Utility>($"AI_UtilityFunction({_inputValue.Colored()}): AIPlayer attempted to use {UtilityType.Colored()}, but nothing happened!" +
                                    $"    AcreCard: {GameLogic.Instance.FieldCards.MatrixCoordinatesOf(targetAcreCard).ToString("rRcC",null)}");
            UnityEngine.Debug.Break();
            AI_UtilityFunctionRoutineComplete(false);
        }
        public void AI_UtilityFunction_Hatchet( )
        {
            callTakeTurn = false;
            StartCoroutine( AI_UtilityFunction_Hatchet_RT(GameLogic.Instance.GetAllTowerCards().First() ) );
        }
        public void AI_UtilityFunction_FireExtinguisher(AcreCard _acreCard)
        {
            callTakeTurn = false;
            StartCoroutine( AI_UtilityFunction_Water_RT(_acreCard) );
        }
        #endregion
        
        public AudioSFX[] AudioSFXes => audioSFXes;
        private void AI_UtilityFunctionRoutineComplete(bool _isTurnExpired)
        {
            Log($"AI_UtilityFunctionRoutineComplete", this.gameObject);
            if ( GameLogic.Instance.IsCurrentPlayerAIPlayer() == false ) throw new InvalidOperationException("Current Player is a real Player!");
            if (!callTakeTurn)
            {
                DebugConsole.Log<AIPlayer>($"AI_UtilityFunctionRoutineComplete(): CallTakeTurn was set to {callTakeTurn.Colored()}! Call to AIPlayer.OnceUtilityFunctionComplete() blocked.");
                return;
            }
            GameLogic.Instance.GetCurrentAIPlayer().OnceUtilityFunctionComplete(_isTurnExpired);
        }
        private void Awake()
        {
            foreach (var audioSFX in this.audioSFXes) audioSFX.TryPreload();
            InitializeDifficultyDesc();
        }
        private void Start()
        {
            InitSpecialCrowbar();
        }
        private void FixedUpdate( )
        {
            if ( HeldUtility == this ) // this is a moveable Utility belonging to Player.
            {
                // Probably handled by IHoldable from here out.
            }
        }
        #region Utils
        
        private void Log(string _message, GameObject _context = null)
        {
            if (debugLog == false) return;
            DebugConsole.Log(GetType(), _message, _context ?? gameObject); 
        }
        private void LogError(string _message, GameObject _context = null)
        {
            if (debugLog == false) return;
            DebugConsole.LogError(GetType(), _message, _context ?? gameObject); 
        }

        #endregion

        [Command("Utility_Solo", "CMD_HEADER")]
        private static void CmdHeader( )
        {
        }
    }
