/*
 * Each frame, blends an optional text and an optional sprite between two colors by a sine wave of
 * game time; both get the same blend value, and a null reference is skipped.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace ZaltaTix
{
    public class TextFlashing : MonoBehaviour
    {
        [SerializeField] private TMP_Text textRef;
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] Color color1 = Color.white;
        [SerializeField] Color color2 = Color.white;
        [SerializeField] float amplitude = 1f;
        [SerializeField] float frequency = 1f;
        [SerializeField] float offset = 0.5f;

        private float sineWaveValue;

        private void HandleFlashing()
        {
            sineWaveValue = CalculateSineWave(Time.time);

            if (textRef != null)
            {
                textRef.color = Color.Lerp(color1, color2, sineWaveValue);
            }

            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.Lerp(color1, color2, sineWaveValue);
            }
        }

        private void Update()
        {
            HandleFlashing();
        }

        private float CalculateSineWave(float time)
        {
            // Frequency is in cycles per second. Color.Lerp clamps its blend to 0..1, so the
            // defaults (amplitude 1, offset 0.5) span -0.5 to 1.5 and hold each color briefly;
            // amplitude 0.5 sweeps exactly 0..1.
            return amplitude * Mathf.Sin(2f * Mathf.PI * frequency * time) + offset;
        }
    }
}
