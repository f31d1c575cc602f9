/*
 * Defines Niko's Shining exhibit. Its localization is found and loaded from files under the
 * plugin's directory source, and its sprite is read from the embedded source under a resource name
 * built from its id. The logic class adds nothing to ShiningExhibit, so the exhibit's whole effect
 * comes from the config that GameRunController reads.
 */
using System.Collections.Generic;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using LBoL.ConfigData;

namespace NikoCharacterMod.Exhibits
{
    /// <summary>
    /// Niko's starting relic for loadout A, the counterpart of ShatteredSun; its effect is the one
    /// white base mana it gives.
    /// </summary>
    public sealed class ShiningSunDefinition : ExhibitTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "ShiningSun";
        }

        public override LocalizationOption LoadLocalization()
        {
            GlobalLocalization glob = new GlobalLocalization(BepinexPlugin.directorySource);
            glob.DiscoverAndLoadLocFiles(this);
            return glob;
        }

        public override ExhibitSprites LoadSprite()
        {
            return new ExhibitSprites() { main = ResourceLoader.LoadSprite("Resources." + GetId() + ".png", BepinexPlugin.embeddedSource) };
        }

        public override ExhibitConfig MakeConfig()
        {
            // GameRunController reads BaseManaColor White and BaseManaAmount 1 into a one-white
            // group and adds it to the player's InitialMana. For example, an InitialMana of 4
            // white becomes a base mana of 5 white. IsPooled false and Appearance Nowhere go with
            // an exhibit that is handed out directly, not drawn from a pool.
            var config = new ExhibitConfig(
                 Index: 0,
                 Id: "",
                 Order: 10,
                 IsDebug: false,
                 IsPooled: false,
                 IsSentinel: false,
                 Revealable: false,
                 Appearance: LBoL.Base.AppearanceType.Nowhere,
                 Owner: "Niko",
                 LosableType: LBoL.Base.ExhibitLosableType.DebutLosable,
                 Rarity: LBoL.Base.Rarity.Shining,
                 Value1: 1,
                 Value2: null,
                 Value3: null,
                 Mana: new LBoL.Base.ManaGroup() { Colorless = 1 },
                 BaseManaRequirement: null,
                 BaseManaColor: LBoL.Base.ManaColor.White,
                 BaseManaAmount: 1,
                 HasCounter: false,
                 InitialCounter: null,
                 Keywords: LBoL.Base.Keyword.None,
                 RelativeEffects: new List<string>(),
                 RelativeCards: new List<string>()

           );

            return config;
        }

        /// <summary>
        /// This class is nested in the definition and has an empty body, so its behaviour is all
        /// inherited from ShiningExhibit.
        /// </summary>
        [EntityLogic(typeof(ShiningSunDefinition))]
        public sealed class ShiningSun : LBoL.EntityLib.Exhibits.ShiningExhibit
        {
        }
    }
}
