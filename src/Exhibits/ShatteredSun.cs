/*
 * Defines Niko's "ShatteredSun" Shining exhibit: its config, embedded sprite, directory-based
 * localization and battle logic. On entering a battle the logic subscribes to three events: cards
 * added to the draw zone, to the discard pile and to the hand. Every card reported by these events
 * passes through `CardAdded`, which lowers the cost of each non-status card by one randomly chosen
 * mana unit for the turn. The handlers change the cards directly and yield no battle actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using LBoL.ConfigData;
using LBoL.Core.StatusEffects;
using LBoL.Core;
using LBoL.Core.Battle;
using UnityEngine;
using System.Collections;
using LBoL.EntityLib.Exhibits;
using LBoL.Base.Extensions;

namespace NikoCharacterMod.Exhibits
{
    public sealed class ShatteredSunDefinition : ExhibitTemplate
    {


        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "ShatteredSun";
        }

        public override LocalizationOption LoadLocalization()
        {
            // Localization files for this exhibit are discovered in the plugin's own folder, not
            // in the embedded resources.
            GlobalLocalization glob = new GlobalLocalization(BepinexPlugin.directorySource);
            glob.DiscoverAndLoadLocFiles(this);
            return glob;
        }

        public override ExhibitSprites LoadSprite()
        {
            string folder = "Resources.";
            var result = new ExhibitSprites();

            // With the id "ShatteredSun" and a suffix of "", this resolves to the embedded
            // resource "Resources.ShatteredSun.png".
            Func<string, Sprite> load = (string s) => ResourceLoader.LoadSprite(folder + GetId() + s + ".png", BepinexPlugin.embeddedSource);

            result.main = load("");

            return result;
        }

        public override ExhibitConfig MakeConfig()
        {
            // With `Appearance` set to Nowhere and `IsPooled` false, the exhibit is kept out of
            // random exhibit pools, and Niko's player config names it directly instead.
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
                 BaseManaColor: LBoL.Base.ManaColor.Black,
                 BaseManaAmount: 1,
                 HasCounter: false,
                 InitialCounter: null,
                 Keywords: LBoL.Base.Keyword.None,
                 RelativeEffects: new List<string>(),
                 RelativeCards: new List<string>()

           );

            return config;
        }



        [EntityLogic(typeof(ShatteredSunDefinition))]
        public sealed class ShatteredSun : LBoL.EntityLib.Exhibits.ShiningExhibit
        {
            protected override void OnEnterBattle()
            {
                // Additions to the draw zone report a different args type, so they need their own
                // handler. The discard and hand events share `CardsAdded`.
                base.ReactBattleEvent<LBoL.Core.CardsAddingToDrawZoneEventArgs>(base.Battle.CardsAddingToDrawZone, this.CardsAdded_Draw);
                base.ReactBattleEvent<LBoL.Core.CardsEventArgs>(base.Battle.CardsAddingToDiscard, this.CardsAdded);
                base.ReactBattleEvent<LBoL.Core.CardsEventArgs>(base.Battle.CardsAddingToHand, this.CardsAdded);
            }

            private void CardAdded(LBoL.Core.Cards.Card card)
            {

                // Status cards are left at full cost, but both handlers still flash the exhibit
                // for them.
                if (card.CardType != LBoL.Base.CardType.Status)
                {
                    // The cost is split into single mana units and one of them is sampled with the
                    // battle RNG. For a cost of 1 White + 2 Colorless, the units are W, C and C;
                    // if a C is drawn, the card costs 1 White + 1 Colorless this turn.
                    card.DecreaseTurnCost(LBoL.Base.ManaGroup.FromComponents(card.Cost.EnumerateComponents()
                                                                             .SampleManyOrAll(1, card.BattleRng)));
                    // Without this notification the card would keep showing its old cost until
                    // something else refreshed it.
                    card.NotifyChanged();
                }

            }

            /// <summary>
            /// The exhibit flashes once per added card, so adding three cards at once flashes it
            /// three times.
            /// </summary>
            private IEnumerable<LBoL.Core.Battle.BattleAction> CardsAdded_Draw(CardsAddingToDrawZoneEventArgs args)
            {
                foreach (var card in args.Cards)
                {
                    base.NotifyActivating();
                    CardAdded(card);
                }

                // All the work happens while the enumerator is being walked, so the battle must
                // enumerate it to completion for any reduction to apply.
                yield break;
            }

            private IEnumerable<LBoL.Core.Battle.BattleAction> CardsAdded(CardsEventArgs args)
            {

                foreach (var card in args.Cards)
                {
                    CardAdded(card);
                    base.NotifyActivating();
                }

                yield break;
            }
        }
    }
}
