using UnityEngine;
using System.Linq;              // For array extensions
using System.Collections.Generic;   // For using List
using XtraOps;
using Cysharp.Threading.Tasks;


namespace BraleDor
{
    /// <summary>
    /// Moves the Outline color between color1 and color2 every frame and can strip outline
    /// materials after a disable.
    /// </summary>
    [RequireComponent(typeof(Outline))]                                             // Requires outline
    [DisallowMultipleComponent]                                                     // There cannot be more than one Script_OutlineFlashing
    public class OutlineFlashing : MonoBehaviour                                    // Used for flashing outline on GameObject
    {
        private Renderer[] renderers;                                               // The renderer being effected by the outline (wouldn't need if I figured out how to disable outlines on render)
        [SerializeField]
        private Outline outlineRef;                                                 // Reference to outline
        [SerializeField]
        private Color color1;                                                       // Flashing color option 1
        [SerializeField]
        private Color color2;                                                       // Flashing color option 2
        private float sineWaveValue;                                                // Flicker rate

        [SerializeField] private float amplitude = 1;
        [SerializeField] private float frequency = 1;
        [SerializeField] private float offset = 0.5f;
        
        [SerializeField] private bool cleanupMatsOnDiable = false;


        public Outline OutlineRef { get => outlineRef; }                             // Outline
        public Color Color1 { get => color1; set => color1 = value; }               // Color 1
        public Color Color2 { get => color2; set => color2 = value; }               // Color 2

        private void HandleFlashing()
        {
            if(!outlineRef.enabled) return;

            // Color.Lerp clamps t to 0..1. With the defaults (amplitude 1, frequency 1, offset
            // 0.5) the wave spans -0.5..1.5 every second, so each color is held solid for a third
            // of every cycle.
            sineWaveValue = CalculateSineWave(Time.time);                         // Get values to lerp between colors(s)
            outlineRef.OutlineColor = Color.Lerp(color1, color2, sineWaveValue);    // Usue highlight color on fire and goal
        }

        private void Awake()
        {
            // Passing true includes inactive children, so their materials are cleaned as well.
            renderers = GetComponentsInChildren<Renderer>(true);                          // Determine if renderer is on parent, need to disable it when not placed
        }

        private void Update()
        {
            HandleFlashing();
        }
        

        private void OnDisable()
        {
            if(cleanupMatsOnDiable) CleanDisable_Async().Forget();
        }

        private float CalculateSineWave(float time) // Used for lerping colors
        {
            return amplitude * Mathf.Sin(2 * Mathf.PI * frequency * time) +  offset;
        }

        private async UniTaskVoid CleanDisable_Async()
        {
            // Waits one FixedUpdate so that an outline enabled again in the meantime keeps its
            // materials.
            await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            if(OutlineRef.enabled) return;
            CleanupOutlineMats();
        }

        private void CleanupOutlineMats()
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderers destroyed since Awake compare equal to null and are skipped.
                if (renderers[i] == null) continue;
                Renderer rend = renderers[i];
                // Reading sharedMaterials avoids creating material instances just to read the
                // list.
                List<Material> mats = rend.sharedMaterials.ToList();
                
                // Walks backward so that a removal does not shift entries still to be visited.
                for (int j = mats.Count-1; j >= 0; j--)
                {
                    Material mat = mats[j];
                    // Names are matched without regard to case.
                    string matName = mat.name.ToLowerInvariant();

                    if(matName.Contains("outlinemask"))
                    {
                        mats.Remove(mat);
                    }

                    if(matName.Contains("outlinefill"))
                    {
                        mats.Remove(mat);
                    }
                }
                rend.materials = mats.ToArray();
            }
        }
    }
}
