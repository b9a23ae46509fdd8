// Stand-in for UnityEngine.Camera (Unity is not available here): a perspective projection over the
// stand-in Screen; nothing is drawn. Camera.current is null, as outside Unity's rendering callbacks.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? aspectValue;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int targetDisplay { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get => aspectValue ?? (float)pixelWidth / pixelHeight; set => aspectValue = value; }
        public void ResetAspect() => aspectValue = null;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio) =>
            2f * Mathf.Atan(Mathf.Tan(verticalFieldOfView * Mathf.Deg2Rad * 0.5f) * aspectRatio) * Mathf.Rad2Deg;
        public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio) =>
            2f * Mathf.Atan(Mathf.Tan(horizontalFieldOfView * Mathf.Deg2Rad * 0.5f) / aspectRatio) * Mathf.Rad2Deg;
        /// <summary>Makes the camera the one rendering callbacks report; there are no such callbacks here.</summary>
        public static void SetupCurrent(Camera cur) { }

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera current => null;
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        float FocalLength => 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            float z = local.z == 0f ? 1e-6f : local.z;
            float x = local.x * FocalLength / (aspect * z), y = local.y * FocalLength / z;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / pixelWidth * 2f - 1f) * aspect / FocalLength;
            float y = (position.y / pixelHeight * 2f - 1f) / FocalLength;
            var origin = transform.TransformPoint(new Vector3(x, y, 1f) * nearClipPlane);
            return new Ray(origin, transform.TransformDirection(new Vector3(x, y, 1f)));
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / pixelWidth * 2f - 1f) * aspect / FocalLength;
            float y = (position.y / pixelHeight * 2f - 1f) / FocalLength;
            return transform.TransformPoint(new Vector3(x, y, 1f) * position.z);
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
}
