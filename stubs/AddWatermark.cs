// Stand-in for the optional watermark plugin: a plugin of its own whose API turns the watermark on.
using BepInEx;

namespace AddWatermark
{
    [BepInPlugin("neo.lbol.tools.watermark", "Watermark", "1.0.0")]
    public class WatermarkPlugin : BaseUnityPlugin { }

    public static class API
    {
        /// <summary>Whether the watermark is on; the host reads it.</summary>
        public static bool IsActive { get; private set; }
        public static void ActivateWatermark() => IsActive = true;
    }
}
