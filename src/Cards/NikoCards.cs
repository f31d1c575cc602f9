/*
 * Defines two Ability cards for Niko, LightsOut and WhereTheresLight. Each one has a definition
 * class, which supplies the id, the localization, the embedded sprite and the config, and a logic
 * class tied to it by EntityLogic. When a card is played, PlayCardAction takes it out of the hand
 * and does not put it in the discard pile, because it is an Ability. The actions yielded by the
 * card then run, and each card applies one status effect to the player.
 */
using System.Collections.Generic;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using NikoCharacterMod.Status;
using NikoCharacterMod.Util;
using UnityEngine;

namespace NikoCharacterMod.Cards
{
    /// <summary>
    /// Deck B's black Ability card; playing it gives the player BlackoutSE at level Value1.
    /// </summary>
    public sealed class LightsOutDef : CardTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "LightsOut";
        }

        public override LocalizationOption LoadLocalization()
        {
            return toolbox.loccard();
        }

        public override Sprite LoadSprite()
        {
            return ResourceLoader.LoadSprite("LightsOut.png", BepinexPlugin.embeddedSource);
        }

        public override CardConfig MakeConfig()
        {
            // The cost is one black and one colorless; Card.Cost subtracts any decrease made this
            // turn. Value1 1 is what Card.Value1 returns, since that property reads Config.Value1
            // ?? 0.
            var config = new CardConfig(
                   Index: 0,
                   Id: "",
                   Order: 10,
                   IsPooled: false,
                   Rarity: Rarity.Common,
                   Type: CardType.Ability,
                   Colors: new List<ManaColor> { ManaColor.Black },
                   Cost: new ManaGroup() { Black = 1, Colorless = 1 },
                   Value1: 1,
                   Owner: "Niko",
                   RelativeEffects: new List<string> { "BlackoutSE" }
             );

            return config;
        }
    }

    [EntityLogic(typeof(LightsOutDef))]
    public sealed class LightsOut : NikoCardBase
    {
        protected override IEnumerable<BattleAction> Actions()
        {
            // Value1 is 1 from the config, so the first play adds BlackoutSE and raises its level
            // from 0 to 1. A later play adds 1 more only if the effect's config is stackable, has
            // a level and stacks by Add.
            yield return new ApplyStatusEffectAction(typeof(BlackoutSE), Battle.Player, Value1);
        }
    }

    /// <summary>
    /// Deck A's white Ability card; playing it gives the player SolsticeSE.
    /// </summary>
    public sealed class WhereTheresLightDef : CardTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "WhereTheresLight";
        }

        public override LocalizationOption LoadLocalization()
        {
            return toolbox.loccard();
        }

        public override Sprite LoadSprite()
        {
            return ResourceLoader.LoadSprite("WhereTheresLight.png", BepinexPlugin.embeddedSource);
        }

        public override CardConfig MakeConfig()
        {
            var config = new CardConfig(
                   Index: 0,
                   Id: "",
                   Order: 10,
                   IsPooled: false,
                   Rarity: Rarity.Common,
                   Type: CardType.Ability,
                   Colors: new List<ManaColor> { ManaColor.White },
                   Cost: new ManaGroup() { White = 1, Colorless = 1 },
                   Value1: null,
                   Owner: "Niko",
                   RelativeEffects: new List<string> { "SolsticeSE" }
             );

            return config;
        }
    }

    [EntityLogic(typeof(WhereTheresLightDef))]
    public sealed class WhereTheresLight : NikoCardBase
    {
        protected override IEnumerable<BattleAction> Actions()
        {
            // A null level adds Level ?? 0, which is 0. A new SolsticeSE therefore keeps level 0,
            // and playing the card again leaves the level unchanged.
            yield return new ApplyStatusEffectAction(typeof(SolsticeSE), Battle.Player, null);
        }
    }
}
