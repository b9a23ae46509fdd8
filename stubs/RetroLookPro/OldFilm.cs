// Stand-in for the Retro Look Pro asset's URP "Old Film" post-processing effect (the asset is not available
// here): a volume component holding the effect's settings; nothing is rendered.
using UnityEngine.Rendering;

namespace RetroLookPro.URP
{
    public sealed class OldFilm : VolumeComponent
    {
        public VolumeParameter<bool> enable = new VolumeParameter<bool>(false);
        public VolumeParameter<float> fade = new VolumeParameter<float>(0f);
        public VolumeParameter<float> fps = new VolumeParameter<float>(24f);
        public VolumeParameter<float> contrast = new VolumeParameter<float>(1f);
        public VolumeParameter<float> burn = new VolumeParameter<float>(0f);
        public VolumeParameter<float> sceneCut = new VolumeParameter<float>(0f);
    }
}
