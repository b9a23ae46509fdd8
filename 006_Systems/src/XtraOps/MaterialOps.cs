/*
 * Extension helpers that read and swap the materials of a GameObject's renderers. The hierarchy
 * helpers snapshot each renderer's shared materials into a dictionary keyed by renderer, so a
 * caller can change them and later restore them with the matching Set method. The slot helpers
 * work on the renderer of the object itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XtraOps
{
    public static class MaterialOps
    {
        #region HIERARCHY RENDERERS (_go and its children, inactive ones too)

        public static Renderer[] GetAllRenderers(this GameObject _go) => _go.GetComponentsInChildren<Renderer>(true);
        public static MeshRenderer[] GetAllMeshRenderers(this GameObject _go) => _go.GetComponentsInChildren<MeshRenderer>(true);

        /// <summary>Each renderer's shared materials, to put back later with SetAllRendererMats.</summary>
        public static Dictionary<Renderer, Material[]> GetAllRendererMats(this GameObject _go) =>
            _go.GetAllRenderers().ToDictionary(r => r, r => r.sharedMaterials);

        public static void SetAllRendererMats(this GameObject _go, Dictionary<Renderer, Material[]> _materials)
        {
            // A renderer destroyed since the snapshot compares equal to null under Unity's
            // overloaded ==, so it is skipped instead of written to.
            foreach (var pair in _materials)
                if (pair.Key != null) pair.Key.sharedMaterials = pair.Value;
        }

        public static Dictionary<MeshRenderer, Material[]> GetAllMeshRendererMats(this GameObject _go) =>
            _go.GetAllMeshRenderers().ToDictionary(r => r, r => r.sharedMaterials);

        public static void SetAllMeshRendererMats(this GameObject _go, Dictionary<MeshRenderer, Material[]> _materials)
        {
            foreach (var pair in _materials)
                if (pair.Key != null) pair.Key.sharedMaterials = pair.Value;
        }

        #endregion

        #region MATERIAL SLOTS (the renderer on the GameObject itself)

        /// <summary>
        /// Needs a Renderer on _go itself; reading materials gives that renderer its own material
        /// instances instead of the shared ones.
        /// </summary>
        public static Material[] GetMaterials(this GameObject _go) => _go.GetComponent<Renderer>().materials;

        /// <summary>
        /// _index must lie within the slot count, for example 0 or 1 on a renderer with two
        /// materials.
        /// </summary>
        public static Material GetMaterialAtIndex(this GameObject _go, int _index) => _go.GetComponent<Renderer>().materials[_index];

        public static void SetMaterialAtIndex(this GameObject _go, Material _material, int _index) => _go.GetComponent<Renderer>().SetMaterialAtIndex(_material, _index);

        /// <summary>Puts _material in slot _index of the renderer's own materials.</summary>
        public static void SetMaterialAtIndex(this Renderer _renderer, Material _material, int _index)
        {
            Material[] materials = _renderer.materials;
            materials[_index] = _material;
            // The write-back is required because materials hands out a copy of the array; changing
            // the copy alone leaves the renderer as it was.
            _renderer.materials = materials;
        }

        #endregion
    }
}
