using UnityEngine;

namespace XtraOps
{
    public static class OpsVector2
    {
        /// <summary>A joystick or navigation direction. None and Center both mean "no direction"; the compass names alias the screen ones.</summary>
        public enum Direction8
        {
            /// <summary>
            /// None is 0, so default(Direction8) means no direction.
            /// </summary>
            None, Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft,
            /// <summary>
            /// Aliases share values, so a switch cannot list both Up and North, and North lands in
            /// the Up case.
            /// </summary>
            Center = None, North = Up, East = Right, South = Down, West = Left,
        }

        /// <summary>
        /// (3, 4) becomes (3, -4).
        /// </summary>
        public static Vector2 YFlip(this Vector2 _vector) => new Vector2(_vector.x, -_vector.y);

        public static Vector2 OffsetY(this Vector2 _vector, float _offset) => new Vector2(_vector.x, _vector.y + _offset);
        public static Vector2 SetY(this Vector2 _vector, float _y) => new Vector2(_vector.x, _y);

        public static float DistanceTo(Vector2 _from, Vector2 _to) => Vector2.Distance(_from, _to);

        /// <summary>The unsigned angle in degrees between the two vectors.</summary>
        public static float VectorAngle(Vector2 _from, Vector2 _to) => Vector2.Angle(_from, _to);

        /// <summary>A vector whose x and y are each random in [_min, _max].</summary>
        public static Vector2 Random(float _min, float _max) =>
            new Vector2(UnityEngine.Random.Range(_min, _max), UnityEngine.Random.Range(_min, _max));

        #region DIRECTIONS

        /// <summary>The unit vector of _direction (screen space, y up); zero for None/Center.</summary>
        public static Vector2 DirectionToVector(Direction8 _direction)
        {
            switch (_direction)
            {
                case Direction8.Up:        return Vector2.up;
                case Direction8.Down:      return Vector2.down;
                case Direction8.Left:      return Vector2.left;
                case Direction8.Right:     return Vector2.right;
                // Diagonals are normalized to about (0.707, 0.707), so all eight results have
                // length 1.
                case Direction8.UpRight:   return new Vector2(1f, 1f).normalized;
                case Direction8.UpLeft:    return new Vector2(-1f, 1f).normalized;
                case Direction8.DownRight: return new Vector2(1f, -1f).normalized;
                case Direction8.DownLeft:  return new Vector2(-1f, -1f).normalized;
                default:                   return Vector2.zero;
            }
        }

        /// <summary>
        /// The direction _vector points to: Center below _threshold magnitude, else the nearest of the
        /// four (or, with _eightDirectional, eight) directions.
        /// </summary>
        public static Direction8 VectorToDirection(Vector2 _vector, float _threshold, bool _eightDirectional = false)
        {
            // The zero check matters when _threshold ≤ 0: Atan2(0, 0) is 0, which would read as
            // Right.
            if (_vector.magnitude < _threshold || _vector == Vector2.zero) return Direction8.Center;

            float angle = Mathf.Atan2(_vector.y, _vector.x) * Mathf.Rad2Deg;          // -180..180, 0 = right, 90 = up
            if (!_eightDirectional)
            {
                // The larger axis wins. Exact ties go vertical, so (1, 1) gives Up.
                if (Mathf.Abs(_vector.x) > Mathf.Abs(_vector.y)) return _vector.x > 0 ? Direction8.Right : Direction8.Left;
                return _vector.y > 0 ? Direction8.Up : Direction8.Down;
            }

            // Ordered counterclockwise in 45° steps from +x, so the index equals the sector.
            Direction8[] counterClockwise =
            {
                Direction8.Right, Direction8.UpRight, Direction8.Up, Direction8.UpLeft,
                Direction8.Left, Direction8.DownLeft, Direction8.Down, Direction8.DownRight,
            };
            // Rounding centres each sector on its direction, ±22.5°. -30° becomes 330/45 ≈ 7.33,
            // giving 7 (DownRight). -10° becomes 7.78, which rounds to 8, and % 8 turns it back
            // into Right.
            int sector = Mathf.RoundToInt((angle + 360f) % 360f / 45f) % 8;
            return counterClockwise[sector];
        }

        // Extension twins (one more optional parameter, so simple-name and OpsVector2.X(..) calls keep binding to the static form).
        public static Vector2 DirectionToVector(this Direction8 _direction, bool _extension = true) => DirectionToVector(_direction);
        public static Direction8 VectorToDirection(this Vector2 _vector, float _threshold, bool _eightDirectional, bool _extension = true) => VectorToDirection(_vector, _threshold, _eightDirectional);

        #endregion
    }
}
