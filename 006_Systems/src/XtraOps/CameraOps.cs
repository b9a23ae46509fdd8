using UnityEngine;

namespace XtraOps
{
    public static class CameraOps
    {
        /// <summary>Whether _worldPoint is in front of _camera and inside its pixel rect.</summary>
        public static bool IsWorldPointOnScreen(this Camera _camera, Vector3 _worldPoint) =>
            _camera.TryGetWorldToScreenPoint(_worldPoint, out Vector3 _);

        /// <summary>_worldPoint in screen space (pixels, z = depth); false when it is off screen or behind the camera.</summary>
        public static bool TryGetWorldToScreenPoint(this Camera _camera, Vector3 _worldPoint, out Vector3 _screenPoint)
        {
            _screenPoint = _camera.WorldToScreenPoint(_worldPoint);
            // z > 0 rules out points behind the camera, which can still project to x and y inside
            // the rect. The edges are inclusive, so x == pixelWidth counts as on screen.
            return _screenPoint.z > 0f
                && _screenPoint.x >= 0f && _screenPoint.x <= _camera.pixelWidth
                && _screenPoint.y >= 0f && _screenPoint.y <= _camera.pixelHeight;
        }

        /// <summary>As above, with the screen point as a Vector2 (also callable by simple name after `using static`).</summary>
        public static bool TryGetWorldToScreenPoint(Camera _camera, Vector3 _worldPoint, out Vector2 _screenPoint)
        {
            // Converting to Vector2 drops the depth (z).
            bool onScreen = _camera.TryGetWorldToScreenPoint(_worldPoint, out Vector3 screenPoint);
            _screenPoint = screenPoint;
            return onScreen;
        }

        /// <summary>The vertical field of view that shows, at _aspect, as wide a view as _fov shows at _baseAspect.</summary>
        public static float GetCorrectedVFOV(float _fov, float _aspect, float _baseAspect) =>
            Camera.HorizontalToVerticalFieldOfView(Camera.VerticalToHorizontalFieldOfView(_fov, _baseAspect), _aspect);

        /// <summary>
        /// Starts from the reference camera's vertical FOV. For example, 60° at 16:9 is about 91.5°
        /// horizontally, which at 4:3 needs a vertical FOV of about 75.2°.
        /// </summary>
        public static float GetCorrectedVFOV(Camera _refCamera, float _aspect, float _baseAspect) => GetCorrectedVFOV(_refCamera.fieldOfView, _aspect, _baseAspect);
    }
}
