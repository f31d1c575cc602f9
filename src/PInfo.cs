/*
 * Holds the plugin's identity constants and the one Harmony instance keyed by the GUID. It also
 * keeps the watermark API call inside its own non-inlined method, so that call is resolved only
 * when that method actually runs.
 */
using HarmonyLib;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace NikoCharacterMod
{
    public static class PInfo
    {
        public const string GUID = "niko-character-nikocharacter";
        public const string Name = "Niko Character Mod";
        public const string version = "1.0.0";
        public static readonly Harmony harmony = new Harmony(GUID);
    }

    internal class WatermarkWrapper
    {
        /// <summary>
        /// Without NoInlining the call could be folded into Awake, and the watermark assembly would
        /// then be needed even when the plugin is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ActivateWatermark()
            => AddWatermark.API.ActivateWatermark();
    }
}
