/*
 * Makes an object bob, sway and pulse with sums of sine curves. Each Update removes the offset
 * added in the previous frame, rebuilds the offsets from the curves at Time.timeSinceLevelLoad
 * plus each curve's TimeOffset, and adds them back. Because only the offset is swapped, other
 * changes to the transform are kept, not overwritten.
 */
using UnityEngine;
using XtraOps;


[System.Serializable]
public struct SineCurve
{
    /// <summary>
    /// One curve drives all three axes with a shared frequency and phase. Only the amplitude
    /// differs per axis.
    /// </summary>
    public SineCurve(Vector3 amplitude, float frequency, float timeOffset)
    {
        Amplitude = amplitude;
        Frequency = frequency;
        TimeOffset = timeOffset;
    }

    public Vector3 Amplitude;
    public float Frequency;
    public float TimeOffset;
}

public class IdleDance : MonoBehaviour
{
    [SerializeField] SineCurve[] positionCurves = new SineCurve[0], rotationCurves = new SineCurve[0], scaleCurves = new SineCurve[0];
    [SerializeField] Vector3 positionOffset = Vector3.zero, rotationOffset = Vector3.zero, scaleOffset = Vector3.zero;

    private void HandlePositionCurves()
    {
        // Last frame's offset is subtracted first. Without this step the offsets would build up
        // every frame, and the object would drift away.
        transform.position -= positionOffset;
        positionOffset = Vector3.zero;

        foreach (var curve in positionCurves)
        {
            positionOffset += Vector3.right * MathOps.SineCurve(curve.Amplitude.x, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
            positionOffset += Vector3.up * MathOps.SineCurve(curve.Amplitude.y, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
            positionOffset += Vector3.forward * MathOps.SineCurve(curve.Amplitude.z, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
        }

        transform.position += positionOffset;
    }

    private void HandleRotationCurves()
    {
        transform.eulerAngles -= rotationOffset;
        rotationOffset = Vector3.zero;
        
        foreach (var curve in rotationCurves)
        {
            // For rotation, a unit sine is sampled and mapped into 0..1, so each axis swings
            // between 0 and its amplitude, not plus or minus the amplitude. Example: a sine of 0
            // gives t 0.5, and an x amplitude of 30 gives LerpAngle(0, 30, 0.5) = 15 degrees.
            float t = MathOps.SineCurve(1, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
            t = NormalizeValue(t, -1, 1);
            rotationOffset += Vector3.right * Mathf.LerpAngle(0f, curve.Amplitude.x, t);
            rotationOffset += Vector3.up * Mathf.LerpAngle(0f, curve.Amplitude.y, t);
            rotationOffset += Vector3.forward * Mathf.LerpAngle(0f, curve.Amplitude.z, t);
        }

        transform.eulerAngles += rotationOffset;
    }

    private void HandleScaleCurves()
    {
        // Scale offsets are applied to localScale, so with enough amplitude the scale can pass
        // through zero.
        transform.localScale -= scaleOffset;
        scaleOffset = Vector3.zero;

        foreach (var curve in scaleCurves)
        {
            scaleOffset += Vector3.right * MathOps.SineCurve(curve.Amplitude.x, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
            scaleOffset += Vector3.up * MathOps.SineCurve(curve.Amplitude.y, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
            scaleOffset += Vector3.forward * MathOps.SineCurve(curve.Amplitude.z, curve.Frequency, Time.timeSinceLevelLoad + curve.TimeOffset);
        }

        transform.localScale += scaleOffset;
    }

    /// <summary>
    /// The input is clamped and mapped linearly from minValue..maxValue onto 0..1. Example: for the
    /// range -1..1, an input of 0 gives 0.5, and -2 gives 0.
    /// </summary>
    private static float NormalizeValue(float value, float minValue, float maxValue)
    {
        if (value <= minValue) return 0;
        if (value >= maxValue) return 1;
        return (value - minValue) / (maxValue - minValue);
    }

    private void Awake()
    {
        
    }

    private void Update()
    {
        HandlePositionCurves();
        HandleRotationCurves();
        HandleScaleCurves();
    }

}
