// Stand-in for Unity's Texture2D and Sprite (Unity is not available here): a texture holds its size,
// filter settings and raw pixel bytes; a sprite is named after its texture. Nothing is drawn.
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture2D : Texture
    {
        byte[] rawData = new byte[0];

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public void LoadRawTextureData(byte[] data) => rawData = data == null ? new byte[0] : (byte[])data.Clone();
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture != null ? texture.name : "Sprite" };
    }
}
