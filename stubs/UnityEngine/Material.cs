// Stand-in for UnityEngine.Material (Unity is not available here): a named placeholder that holds the
// values code sets on it; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name = "Material") => this.name = name;
        public Material(Material source) : this(source.name) => color = source.color;
        public Color color { get; set; } = Color.white;
    }
}
