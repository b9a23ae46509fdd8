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
    }
}
