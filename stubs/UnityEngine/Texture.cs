// Stand-in for Unity's texture assets (Unity is not available here): named placeholders, nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object { public int width { get; set; } public int height { get; set; } }
    public class RenderTexture : Texture { }
}
