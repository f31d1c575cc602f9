/*
 * Defines the playable character "Niko". The definition covers localization discovered in the
 * plugin folder, portrait images from the "Niko" subfolder and a single stand picture reused on
 * three screens. Its player config borrows Reimu's two ultimate skills and lists two exhibits and
 * two ten-card starting decks built from base-game cards. The `Niko` logic class adds nothing to
 * `PlayerUnit`.
 */
using System.Collections.Generic;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using LBoL.ConfigData;
using LBoLEntitySideloader.Attributes;
using LBoL.Core.Units;
using LBoL.Core;
using LBoL.Base;
using NikoCharacterMod;
using NikoCharacterMod.Util;
using UnityEngine;

namespace NikoCharacterMod
{
    public sealed class NikoPlayerDef : PlayerUnitTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "Niko";
        }
        public override LocalizationOption LoadLocalization()
        {
            GlobalLocalization glob = new GlobalLocalization(BepinexPlugin.directorySource);
            // The loc files are discovered from the plugin folder and matched to this template.
            glob.DiscoverAndLoadLocFiles(this);
            return glob;
        }

        /// <summary>
        /// Sprites for portraits and the spell sprite come from the "Niko" folder beside this
        /// plugin's dll.
        /// </summary>
        public static DirectorySource dir = new DirectorySource(PInfo.GUID, "Niko");
        /// <summary>
        /// This field is not read by any of the code here, and the player id comes from `GetId`.
        /// </summary>
        public static string name = "Niko";

        public override PlayerImages LoadPlayerImages()
        {
            var result = new PlayerImages();

            // An empty prefix makes AutoLoad use its file names as they are. Both loaders read
            // from `dir` at 100 pixels per unit, one returning a sprite at once and the other
            // returning it asynchronously.
            result.AutoLoad(
                    "",
                    (string s) => ResourceLoader.LoadSprite(s, dir, 100, 1, FilterMode.Bilinear, true, null, null),
                    (string s) => ResourceLoader.LoadSpriteAsync(s, dir, 100, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_SRGB, 1, FilterMode.Bilinear, SpriteMeshType.Tight, null, null)
                    );

            // The stand is read from the plugin's root folder, not the "Niko" subfolder. The one
            // load task is handed to all three stands.
            var stand = ResourceLoader.LoadSpriteAsync("niko.png", BepinexPlugin.directorySource, 100);

            result.SetStartPanelStand(stand);
            result.SetWinStand(stand);
            result.SetDeckStand(stand);

            return result;
        }

        public override PlayerUnitConfig MakeConfig()
        {
            // Reimu's config is copied only to reuse its two ultimate skill ids below.
            var reimuConfig = PlayerUnitConfig.FromId("Reimu").Copy();
            // The arguments are positional, so their order must match the constructor exactly. The
            // two deck lists hold ten ids each and mirror each other: they swap which of Reimu's
            // and Marisa's attack and block cards appear and end in a different card.
            var info = new PlayerUnitConfig(
                "",
                6,
                0,
                0,
                "",
                "#521fd1",
                true,
                70,
                new ManaGroup
                {
                    White = 2,
                    Black = 2
                },
                10,
                0,
                reimuConfig.UltimateSkillA,
                reimuConfig.UltimateSkillB,
                "ShiningSun",
                "ShatteredSun",
                new List<string> { "Shoot", "Shoot", "Boundary", "Boundary", "ReimuAttackW", "ReimuAttackW", "MarisaBlockB", "MarisaBlockB", "MarisaBlockB", "WhereTheresLight" },
                new List<string> { "Shoot", "Shoot", "Boundary", "Boundary", "MarisaAttackB", "MarisaAttackB", "ReimuBlockW", "ReimuBlockW", "ReimuBlockW", "LightsOut" },
                3,
                3);

            return info;
        }

        /// <summary>
        /// Niko has no behaviour of its own beyond the base player unit.
        /// </summary>
        [EntityLogic(typeof(NikoPlayerDef))]
        public sealed class Niko : PlayerUnit
        {

        }

    }
}
