// Lib.Harmony comes from NuGet; only UnpatchSelf, which the loader's own Harmony fork adds, is
// written here.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        /// <summary>Removes every patch made under this instance's id, and no other.</summary>
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
