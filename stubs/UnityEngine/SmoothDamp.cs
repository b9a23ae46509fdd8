// Stand-in for the Vector3.SmoothDamp overload that takes the frame's time (Unity is not available here):
// maxSpeed defaults to infinity and deltaTime to Time.deltaTime, as in Unity.
namespace UnityEngine
{
    public partial struct Vector3
    {
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) =>
            SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
    }

}
