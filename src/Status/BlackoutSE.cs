/*
 * Defines the stackable "BlackoutSE" status. Its localization comes from
 * `toolbox.LocalizationModel`, and its sprite is embedded. When the status is added, it subscribes
 * to the battle's card-exiled event for as long as its owner holds it. Each exile, except one
 * caused by a summon or of a Shadow, puts one Shadow into hand per level of the status.
 */
using System;
using System.Collections.Generic;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using LBoL.ConfigData;
using LBoL.Core.StatusEffects;
using LBoL.Core;
using LBoL.Core.Units;
using LBoL.Base;
using LBoL.Core.Battle;
using UnityEngine;
using System.Collections;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.Cards;
using NikoCharacterMod.Util;
namespace NikoCharacterMod.Status
{
    public sealed class BlackoutSEDef : StatusEffectTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "BlackoutSE";
        }

        [DontOverwrite]
        public override LocalizationOption LoadLocalization()
        {
            return toolbox.LocalizationModel(BepinexPlugin.directorySource);
        }

        [DontOverwrite]
        public override Sprite LoadSprite()
        {
            return ResourceLoader.LoadSprite("BlackoutSE.png", BepinexPlugin.embeddedSource);
        }

        public override StatusEffectConfig MakeConfig()
        {
            // Stacks add their levels: applying level 2 onto level 1 gives 3, and each qualifying
            // exile then makes three Shadows.
            var config = new StatusEffectConfig(
                   Index: 0,
                   Id: "",
                   Order: 10,
                   Type: LBoL.Base.StatusEffectType.Positive,
                   IsVerbose: false,
                   IsStackable: true,
                   StackActionTriggerLevel: null,
                   HasLevel: true,
                   LevelStackType: StackType.Add,
                   HasDuration: false,
                   DurationStackType: StackType.Add,
                   DurationDecreaseTiming: DurationDecreaseTiming.Custom,
                   HasCount: false,
                   CountStackType: StackType.Keep,
                   LimitStackType: StackType.Keep,
                   ShowPlusByLimit: false,
                   Keywords: Keyword.None,
                   RelativeEffects: new List<string>(),
                   VFX: "Default",
                   VFXloop: "Default",
                   SFX: "Default"
             );

            return config;
        }
    }


    [EntityLogic(typeof(BlackoutSEDef))]
    public sealed class BlackoutSE : StatusEffect
    {
        protected override void OnAdded(LBoL.Core.Units.Unit unit)
        {
            // Tying the reaction to the owner ends it when the owner loses the status.
            this.ReactOwnerEvent<CardEventArgs>(base.Battle.CardExiled, OnCardExiled);
        }

        public IEnumerable<LBoL.Core.Battle.BattleAction> OnCardExiled(CardEventArgs args)
        {
            // Excluding Shadows stops a chain in which exiling a generated Shadow would make more
            // Shadows.
            if (args.Cause != ActionCause.Summon && !(args.Card is LBoL.EntityLib.Cards.Neutral.Black.Shadow))
            {
                List<Card> list = new List<Card>();
                // Each loop pass creates a fresh card instance, so the hand receives `Level`
                // separate Shadows.
                for (int i = 0; i < base.Level; i++)
                {
                    var card = Library.CreateCard<LBoL.EntityLib.Cards.Neutral.Black.Shadow>();
                    list.Add(card);
                }
                base.NotifyActivating();
                // All the Shadows go into one action, so they join the hand in a single step.
                yield return new AddCardsToHandAction(list);
            }
            yield break;
        }
    }
}
