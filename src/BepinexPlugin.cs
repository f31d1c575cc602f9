/*
 * Sets up this LBoL mod as a BepInEx plugin. Its static fields create the resource sources and
 * batch localizations once, and the entity definitions read `directorySource` and `embeddedSource`
 * from here. Awake keeps the plugin object alive, registers this assembly's entities with the
 * sideloader and applies every Harmony patch in it. It turns on the watermark only when that
 * plugin is loaded. OnDestroy undoes the patches.
 */
using System.Reflection;
using UnityEngine;
using LBoLEntitySideloader;
using HarmonyLib;
using BepInEx;
using BepInEx.Bootstrap;
using System.Runtime.CompilerServices;
using NikoCharacterMod.Util;
using LBoLEntitySideloader.Resource;
using NikoCharacterMod.Status;
using NikoCharacterMod.Exhibits;
using LBoLEntitySideloader.Entities;

namespace NikoCharacterMod
{
    /// <summary>
    /// The sideloader must be present for this plugin to load, while the watermark plugin is
    /// optional, and the plugin runs only inside the `LBoL.exe` process.
    /// </summary>
    [BepInPlugin(PInfo.GUID, PInfo.Name, PInfo.version)]
    [BepInDependency(LBoLEntitySideloader.PluginInfo.MODGUID, BepInEx.BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("neo.lbol.tools.watermark", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInProcess("LBoL.exe")]
    public class BepinexPlugin : BaseUnityPlugin
    {
        internal static BepInEx.Logging.ManualLogSource log;
        /// <summary>
        /// This is the same instance as `PInfo.harmony`, so the id that `PatchAll` tags its patches
        /// with is the one `UnpatchSelf` later removes.
        /// </summary>
        private static readonly Harmony harmony = PInfo.harmony;
        internal static TemplateSequenceTable sequenceTable = new TemplateSequenceTable(MyOffset: 0);
        internal static IResourceSource embeddedSource = new EmbeddedSource(Assembly.GetExecutingAssembly());
        internal static DirectorySource directorySource = new DirectorySource(PInfo.GUID);
        internal static BatchLocalization cardbatchloc = new BatchLocalization(directorySource, typeof(CardTemplate), "Cards");
        internal static BatchLocalization sebatchloc = new BatchLocalization(directorySource, typeof(StatusEffectTemplate), "Status");
        internal static BatchLocalization exbatchloc = new BatchLocalization(directorySource, typeof(ExhibitTemplate), "Exhibit");
        internal static BatchLocalization playerbatchloc = new BatchLocalization(directorySource, typeof(PlayerUnitTemplate), "PlayerUnit");
        internal static BatchLocalization modelbatchloc = new BatchLocalization(directorySource, typeof(UnitModelTemplate), "UnitModel");


        void Awake()
        {
            // Plugin startup logic
            log = this.Logger;

            // Keeping the object across scene loads, and hiding it, stops the plugin and its
            // patches from being torn down when the game changes scenes.
            DontDestroyOnLoad(gameObject);
            gameObject.hideFlags = HideFlags.HideAndDontSave;


            EntityManager.RegisterSelf();
            harmony.PatchAll();

            // The lookup runs before anything from the watermark assembly is touched, and the call
            // goes through a separate non-inlined method, so Awake can still run when that plugin
            // is absent.
            if (BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("neo.lbol.tools.watermark"))
                WatermarkWrapper.ActivateWatermark();

        }

        /// <summary>
        /// Harmony patches live for the whole process, so removing them here is the only cleanup
        /// this plugin does.
        /// </summary>
        void OnDestroy()
        {
            if (harmony != null)
                harmony.UnpatchSelf();
            
        }


    }
}
