// Stand-in for UnityEngine.Material (Unity is not available here): a named placeholder that keeps the
// colour, floats, ints, vectors, textures, texture offsets, keywords and render queue code sets on it;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(string name = "Material") => this.name = name;
        public Material(Material source) : this(source.name)
        {
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            keywords = new HashSet<string>(source.keywords);
            renderQueue = source.renderQueue;
        }
        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        /// <summary>
        /// SetPass always returns true in this stub and sets up nothing, unlike Unity, where it
        /// activates the shader pass for drawing and returns false when that fails.
        /// </summary>
        public bool SetPass(int pass) => true;
        public int renderQueue { get; set; } = 2000;
        public void SetInt(string name, int value) => floats[name] = value;
        public void SetColor(string name, Color value) { colors[name] = value; if (name == "_Color") color = value; }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        /// <summary>A placeholder material has the properties code gave it, and the main colour.</summary>
        public bool HasProperty(string name) => name == "_Color" || floats.ContainsKey(name) || colors.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }
}
