using System.Collections.Generic;
using UnityEngine;

namespace BraleDor
{
    /// <summary>
    /// Watches the frame rate (average over the last frames) and holds the low resolution mode setting.
    /// Created on first use if no scene holds one; lives across scenes.
    /// </summary>
    public class PerformanceManager : MonoBehaviour
    {
        #region Instance
        private static PerformanceManager instance;
        public static PerformanceManager Instance
        {
            get
            {
                // AddComponent runs Awake right away, and Awake sets instance, so the getter
                // returns the new component.
                if (instance == null)
                    new GameObject(nameof(PerformanceManager)).AddComponent<PerformanceManager>();
                return instance;
            }
        }
        #endregion

        [SerializeField, Tooltip("Average frame rate under which the game counts as running too slow.")]
        private float minAverageFrameRate = 30f;
        [SerializeField, Tooltip("Frames the average is taken over.")]
        private int sampleFrameCount = 60;
        [SerializeField]
        private bool lowResMode;
        [SerializeField, Range(0.1f, 2f), Tooltip("Scale of the 3D render resolution (1 = the screen's).")]
        private float renderScale = 1f;

        private readonly Queue<float> frameTimes = new();
        private float frameTimesSum;

        public bool LowResMode
        {
            get => lowResMode;
            set => lowResMode = value;
        }

        public void ToggleLowResMode() => LowResMode = !LowResMode;

        public float GetRenderScale() => renderScale;
        public void SetRenderScale(float _renderScale) => renderScale = Mathf.Clamp(_renderScale, 0.1f, 2f);

        /// <summary>True once a full sample of frames averages under minAverageFrameRate.</summary>
        public bool IsAverageFrameRateTooLow()
        {
            // False until the queue holds a full sample. The zero-sum guard protects the division
            // below.
            if (frameTimes.Count < sampleFrameCount || frameTimesSum <= 0f) return false;
            // Frame count over summed seconds is frames per second. For example, 60 frames over
            // 1.5 s gives 40.
            return frameTimes.Count / frameTimesSum < minAverageFrameRate;
        }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            frameTimes.Enqueue(Time.unscaledDeltaTime);
            frameTimesSum += Time.unscaledDeltaTime;
            // Drops the oldest times so the queue and the running sum cover at most
            // sampleFrameCount frames. Unscaled time keeps the average real even when the time
            // scale is changed.
            while (frameTimes.Count > sampleFrameCount)
                frameTimesSum -= frameTimes.Dequeue();
        }
    }
}
