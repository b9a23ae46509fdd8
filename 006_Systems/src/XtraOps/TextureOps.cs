using UnityEngine;

namespace XtraOps
{
    /// <summary>
    /// The rect is in pixels over the whole texture. Every call creates a new Sprite.
    /// </summary>
    public static class TextureOps
    {
        /// <summary>A sprite showing the whole texture, pivot in the middle.</summary>
        public static Sprite AsSprite(this Texture2D _texture) =>
            Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
    }
}
