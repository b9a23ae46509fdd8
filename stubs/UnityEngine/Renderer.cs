// Stand-in for UnityEngine.Renderer, MeshRenderer and SpriteRenderer (Unity is not available here): they
// hold their materials, enabled state (and a sprite's tint); nothing is drawn. As in Unity, reading `materials` gives the
// renderer its own copies of the shared materials, once.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => mats.ToArray(); set { mats = value?.ToArray() ?? new Material[0]; instanced = false; } }
        /// <summary>The renderer's own copy of its first material (as `materials`); setting it replaces the first slot.</summary>
        public Material material
        {
            get => materials.FirstOrDefault();
            set { var m = materials; if (m.Length == 0) m = new Material[1]; m[0] = value; materials = m; }
        }
        public Material[] materials
        {
            get
            {
                if (!instanced) { mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
                return mats.ToArray();
            }
            set { mats = value?.ToArray() ?? new Material[0]; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
