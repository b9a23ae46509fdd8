using UnityEngine;

namespace XtraOps
{
    public static class OpsVector2
    {
        public static Vector2 YFlip(this Vector2 _vector) => new Vector2(_vector.x, -_vector.y);
    }
}
