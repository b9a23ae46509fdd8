// Stand-in for UnityEngine.SystemInfo (Unity is not available here): the host's operating system,
// machine, processors and memory (read from /sys and /proc where the host has them); graphics as Unity
// reports them with no graphics device (-nographics).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }
    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum NPOTSupport { None, Restricted, Full }
    [Flags] public enum HDRDisplaySupportFlags { None = 0, Supported = 1, RuntimeSwitchable = 2, AutomaticTonemapping = 4 }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        public static float batteryLevel => -1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
        static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        static string CpuInfo(string key) => Read("/proc/cpuinfo")?.Split('\n').Select(l => l.Split(':'))
            .FirstOrDefault(kv => kv.Length == 2 && kv[0].Trim() == key)?[1].Trim();

        public static string deviceModel => Read("/sys/devices/virtual/dmi/id/product_name") ?? unsupportedIdentifier;
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        /// <summary>
        /// Always "n/a" here, where Unity gives desktop players a real device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => unsupportedIdentifier;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
            : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Other;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Reads the first "cpu MHz" line of /proc/cpuinfo, which is one core's current clock,
        /// truncated: 2399.998 gives 2399. Where that file is missing, as on Windows or macOS, this
        /// stub gives 0, unlike Unity, which reports the processor's frequency.
        /// </summary>
        public static int processorFrequency => (int)double.Parse(CpuInfo("cpu MHz") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Without /proc/cpuinfo, this gives the process architecture name, such as X64, instead of
        /// the processor model Unity reports.
        /// </summary>
        public static string processorType => CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        /// <summary>
        /// TotalAvailableMemoryBytes is the memory the .NET garbage collector may use, which a
        /// container or heap limit can lower. It is converted to MB by dividing by 1024 × 1024.
        /// Unity reports the machine's physical memory.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static bool supportsAudio => true;

        // Graphics: the values of Unity's null device.
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "Null Device";
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor => "Unity Technologies";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int graphicsPixelFillrate => -1;
        public static int graphicsShaderLevel => 50;
        public static bool graphicsUVStartsAtTop => false;
        public static RenderingThreadingMode renderingThreadingMode => RenderingThreadingMode.Direct;
        public static CopyTextureSupport copyTextureSupport => CopyTextureSupport.None;
        public static HDRDisplaySupportFlags hdrDisplaySupportFlags => HDRDisplaySupportFlags.None;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static int computeSubGroupSize => 0;
        public static int constantBufferOffsetAlignment => 0;
        public static bool minConstantBufferOffsetAlignment => false;
        public static int maxAnisotropyLevel => 16;
        public static int maxComputeBufferInputsCompute => 0;
        public static int maxComputeBufferInputsDomain => 0;
        public static int maxComputeBufferInputsFragment => 0;
        public static int maxComputeBufferInputsGeometry => 0;
        public static int maxComputeBufferInputsHull => 0;
        public static int maxComputeBufferInputsVertex => 0;
        public static int maxComputeWorkGroupSize => 0;
        public static int maxComputeWorkGroupSizeX => 0;
        public static int maxComputeWorkGroupSizeY => 0;
        public static int maxComputeWorkGroupSizeZ => 0;
        public static int maxCubemapSize => 16384;
        public static long maxGraphicsBufferSize => 0;
        public static int maxTexture3DSize => 2048;
        public static int maxTextureArraySlices => 2048;
        public static int maxTextureSize => 16384;
        public static int supportedRandomWriteTargetCount => 0;
        public static int supportedRenderTargetCount => 1;
        public static int supportsMultisampledTextures => 0;
        public static int supportsStencil => 1;
        public static bool supportsTextureWrapMirrorOnce => false;
        public static bool hasDynamicUniformArrayIndexingInFragmentShaders => false;
        public static bool hasHiddenSurfaceRemovalOnGPU => false;
        public static bool hasMipMaxLevel => false;
        public static bool supports2DArrayTextures => false;
        public static bool supports32bitsIndexBuffer => true;
        public static bool supports3DRenderTextures => false;
        public static bool supports3DTextures => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsAnisotropicFilter => false;
        public static bool supportsAsyncCompute => false;
        public static bool supportsAsyncGPUReadback => false;
        public static bool supportsCompressed3DTextures => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsConservativeRaster => false;
        public static bool supportsCubemapArrayTextures => false;
        public static bool supportsGeometryShaders => false;
        public static bool supportsGpuRecorder => false;
        public static bool supportsGraphicsFence => false;
        public static bool supportsGyroscope => false;
        public static bool supportsHardwareQuadTopology => false;
        public static bool supportsImageEffects => false;
        public static bool supportsInstancing => false;
        public static bool supportsLocationService => false;
        public static bool supportsMipStreaming => false;
        public static bool supportsMotionVectors => false;
        public static bool supportsMultisampleAutoResolve => false;
        public static bool supportsMultisampled2DArrayTextures => false;
        public static bool supportsMultisampleResolveDepth => false;
        public static bool supportsMultiview => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static bool supportsRayTracing => false;
        public static bool supportsRenderTargetArrayIndexFromVertexShader => false;
        public static bool supportsRenderTextures => false;
        public static bool supportsRenderToCubemap => false;
        public static bool supportsSeparatedRenderTargetsBlend => false;
        public static bool supportsSetConstantBuffer => false;
        public static bool supportsShadows => false;
        public static bool supportsSparseTextures => false;
        public static bool supportsStoreAndResolveAction => false;
        public static bool supportsTessellationShaders => false;
        public static bool supportsVertexPrograms => true;
        public static bool supportsVibration => false;
        public static bool usesLoadStoreActions => false;
        public static bool usesReversedZBuffer => false;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
    public enum RenderingThreadingMode { Direct, SingleThreaded, MultiThreaded, LegacyJobified, NativeGraphicsJobs }
    [Flags] public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }
}
