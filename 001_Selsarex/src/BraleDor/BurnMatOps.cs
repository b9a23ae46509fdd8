/*
 * Swaps the materials of a GameObject hierarchy for per-slot copies of a dissolve material,
 * animates their "_Progress" float over a tick count, then puts the original materials back. The
 * helpers build and install the copies. The three async methods snapshot the originals, install
 * the copies, step progress after each yield until the duration elapses, and restore the snapshot.
 * Two of them also start an ember ParticleSystem and stop it in the background once their loop
 * ends. Exceptions are logged, not rethrown.
 */
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using XtraOps;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;

namespace BraleDor
{
    public static class BurnMatOps
    {
        /// <summary>
        /// Each call clones the burn material, so every slot gets its own instance whose
        /// "_Progress" can be set independently. The original "_BaseMap" is copied in so the
        /// dissolving surface keeps the object's texture.
        /// </summary>
        public static Material CreateBurnawayMat(Material _ogMat, Material _burnMat)
        {
            Material burnMat = Object.Instantiate(_burnMat);
            Texture ogTex = _ogMat.GetTexture("_BaseMap");
            burnMat.SetTexture("_BaseMap", ogTex);
            return burnMat;
        }
        public static Material[] InitBurnMats(GameObject _go, Material _burnMatRef)
        {
            MeshRenderer mr = _go.GetComponent<MeshRenderer>();
            // With no MeshRenderer an empty array is returned, so callers can AddRange the result
            // without a null check.
            if (mr == null)
            {
                return new Material[0];
            }
            Material[] mats = mr.materials;
            for (int i = 0; i < mats.Length; i++)
            {
                Material _burnMat = CreateBurnawayMat(mats[i], _burnMatRef);
                // Randomizes each copy's dissolve texture offset, so separate pieces do not
                // dissolve with an identical pattern.
                _burnMat.SetTextureOffset("_DissolveTex", OpsVector2.Random(0f, 2f));
                mats[i] = _burnMat;
            }
            // The edited array must be assigned back; changing the array returned by materials
            // alone does not change the renderer.
            mr.materials = mats;
            return mr.materials;
        }
        public static Material[] InitBurnMatsInHierarchy(Transform _root, Material _burnMatRef, bool _includeRoot)
        {
            List<Material> burnMats = new List<Material>();
            if (_includeRoot)
            {
                burnMats.AddRange(InitBurnMats(_root.gameObject, _burnMatRef));
            }
            // Only direct children are visited, not deeper descendants. With _includeRoot false,
            // the root's own renderer keeps its materials.
            for (int i = 0; i < _root.childCount; i++)
            {
                GameObject _go = _root.GetChild(i).gameObject;
                burnMats.AddRange(InitBurnMats(_go, _burnMatRef));
            }
            return burnMats.ToArray();
        }
        /// <summary>
        /// Plays embers, dissolves "_Progress" from 0.5 down to 0, then hides every renderer and
        /// restores the original materials. It returns right away, with a logged error, if no
        /// ParticleSystem exists in the hierarchy.
        /// </summary>
        public static async UniTask BurnAwayObj_Async_(GameObject _go, Material _burnMatRef, int _ticks, CancellationToken _token)
        {
            ParticleSystem embersVFX = null;
            try
            {
                if (!_go.TryGetComponentInChildren(out embersVFX))
                {
                    DebugOps.LogError($"ParticleSystem not found in {StrOps.Qt(_go.name).Clrd("#FF5A5A")}!", _go);
                    return;
                }
                // The snapshot must be taken before InitBurnMatsInHierarchy replaces the
                // materials, or the burn copies would be "restored" at the end.
                Dictionary<Renderer, Material[]> allOgMats = _go.GetAllRendererMats();
                Material[] burnMats = InitBurnMatsInHierarchy(_go.transform, _burnMatRef,true);
                embersVFX.gameObject.SetActive(true);
                embersVFX.Play();
                // For example, 100 ticks give a 2-second duration. At elapsed 1 s, progress is
                // Lerp(0.5, 0, 0.5) = 0.25.
                float duration = _ticks / 50f;
                float elapsed = 0f;
                float progress = 0f;
                while (elapsed < duration)
                {
                    progress = Mathf.Lerp(0.5f, 0f, elapsed / duration);
                    foreach (Material burnMat in burnMats)
                    {
                        burnMat.SetFloat("_Progress", progress);
                    }
                    // A true result ends the method here, before renderers are hidden or materials
                    // restored, so the burn copies stay applied.
                    if (await UniTaskOps.Yield_SCT(_token)) { return; }
                    // Elapsed grows after the yield, so the first frame shows the start value. The
                    // loop exits once elapsed reaches the duration, so the value written last is
                    // slightly above 0.
                    elapsed += Time.deltaTime;
                }
                // Stops emission, then polls on FixedUpdate until the live particle count reaches
                // zero before deactivating the effect object.
                async UniTask stopParticles(ParticleSystem embersVFX)
                {
                    try
                    {
                        embersVFX.Stop();
                        while (embersVFX.particleCount > 0) // Wait until all particles die
                        {
                            if (await UniTaskOps.Yield_SCT(_token, PlayerLoopTiming.FixedUpdate, false)) { return; }
                        }
                        embersVFX.gameObject.SetActive(false);
                    }
                    catch (System.Exception ex) { DebugConsole.LogError($"{ex}", null, true, false, true); }
                }
                // Fire-and-forget, so hiding the renderers and restoring materials happen at once
                // while the remaining embers fade on their own.
                UniTask.Create(() => stopParticles(embersVFX)).Forget();
                // Renderers are disabled before the originals return, so the intact look never
                // reappears; the object ends hidden but with its own materials.
                foreach (Renderer renderer in _go.GetAllRenderers())
                {
                    renderer.enabled = false;
                }
                _go.SetAllRendererMats(allOgMats);
            }
            catch (System.Exception ex) { DebugConsole.LogError($"{ex}", null, true, false, true); return; }
        }

        /// <summary>
        /// Same dissolve with no particles and a caller-chosen start value, touching only
        /// MeshRenderers. Passing 0.5 matches the first variant's range.
        /// </summary>
        public static async UniTask BurnAwayObj_Async(GameObject _go, Material _burnMatRef, int _ticks, float _startProgress, CancellationToken _token)
        {
            try
            {
                Dictionary<MeshRenderer, Material[]> allOgMats = _go.GetAllMeshRendererMats();
                Material[] burnMats = InitBurnMatsInHierarchy(_go.transform, _burnMatRef,true);
                float duration = _ticks / 50f;
                float elapsed = 0f;
                float progress = 0f;
                while (elapsed < duration)
                {
                    progress = Mathf.Lerp(_startProgress, 0f, elapsed / duration);
                    foreach (Material burnMat in burnMats)
                    {
                        burnMat.SetFloat("_Progress", progress);
                    }
                    if (await UniTaskOps.Yield_SCT(_token)) { return; }
                    elapsed += Time.deltaTime;
                }
                foreach (Material burnMat in burnMats)
                {
                    burnMat.SetFloat("_Progress", progress);
                }
                foreach (MeshRenderer renderer in _go.GetAllMeshRenderers())
                {
                    renderer.enabled = false;
                }
                _go.SetAllMeshRendererMats(allOgMats);
            }
            catch (System.Exception ex) { DebugConsole.LogError($"{ex}", null, true,false,true); }
        }

        /// <summary>
        /// Reverse of the burn: makes the object active, then raises "_Progress" from 0 to 1.
        /// Renderers are left enabled, so the object stays visible.
        /// </summary>
        public static async UniTask BurnRevealObj_Async(GameObject _go, Material _burnMatRef, int _ticks, CancellationToken _token)
        {
            ParticleSystem embersVFX = null;
            try
            {
                if (!_go.TryGetComponentInChildren(out embersVFX))
                {
                    DebugConsole.LogError($"ParticleSystem not found in {StrOps.Qt(_go.name).Clrd("#FF5A5A")}!",_go,true,false,true);
                    return;
                }
                Dictionary<MeshRenderer, Material[]> allOgMats = _go.GetAllMeshRendererMats();
                Material[] burnMats = InitBurnMatsInHierarchy(_go.transform, _burnMatRef,true);
                // Activation comes after the burn copies are installed, so the object first
                // appears in its dissolved state rather than fully drawn.
                _go.SetActive(true);
                embersVFX.gameObject.SetActive(true);
                embersVFX.Play();
                float duration = _ticks / 50f;
                float elapsed = 0f;
                float progress = 0f;
                while (elapsed < duration)
                {
                    progress = Mathf.Lerp(0f, 1, elapsed / duration);
                    foreach (Material burnMat in burnMats)
                    {
                        burnMat.SetFloat("_Progress", progress);
                    }
                    if (await UniTaskOps.Yield_SCT(_token)) { return; }
                    elapsed += Time.deltaTime;
                }
                async UniTask stopParticles(ParticleSystem embersVFX)
                {
                    try
                    {
                        embersVFX.Stop();
                        while (embersVFX.particleCount > 0) // Wait until all particles die
                        {
                            if (await UniTaskOps.Yield_SCT(_token, PlayerLoopTiming.FixedUpdate, false)) { return; }
                        }
                        embersVFX.gameObject.SetActive(false);
                    }
                    catch (System.Exception ex) { DebugConsole.LogError($"{ex}", null, true, false, true); }
                }
                UniTask.Create(() => stopParticles(embersVFX)).Forget();
                // Swapping the originals back after the loop leaves the object fully shown with
                // its normal materials.
                _go.SetAllMeshRendererMats(allOgMats);
            }
            catch (System.Exception ex) { DebugConsole.LogError($"{ex}", null, true, false, true);}
        }
    }
}
