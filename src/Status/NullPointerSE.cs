/*
 * Defines the stackable "NullPointerSE" status. At the start of each of its owner's turns it
 * grants random leveled statuses, and the next turn it takes them back. First, every status
 * granted last turn is found on the owner and lowered by one, and any that drop below level 1 are
 * removed. Then `Level` new statuses are chosen from every registered status type that has a
 * level, and each is applied to the player at level 1. `TemporaryStatuses` carries the chosen ids
 * from one turn to the next.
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
using LBoL.Core.Units;
using LBoL.Base;
using LBoL.Core.Battle;
using UnityEngine;
using System.Collections;
using LBoL.Core.Battle.BattleActions;
using NikoCharacterMod.Util;


namespace NikoCharacterMod.Status
{
    public sealed class NullPointerSEDef : StatusEffectTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "NullPointerSE";
        }

        [DontOverwrite]
        public override LocalizationOption LoadLocalization()
        {
            return toolbox.LocalizationModel(BepinexPlugin.directorySource);
        }

        [DontOverwrite]
        public override Sprite LoadSprite()
        {
            return ResourceLoader.LoadSprite("NullPointerSE.png", BepinexPlugin.embeddedSource);
        }

        public override StatusEffectConfig MakeConfig()
        {
            var config = new StatusEffectConfig(
                   Index: 0,
                   Id: "",
                   Order: 1000,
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

    [EntityLogic(typeof(NullPointerSEDef))]
    public sealed class NullPointerSE : StatusEffect
    {

        /// <summary>
        /// This holds the ids granted on the last turn and may contain the same id more than once.
        /// </summary>
        private List<string> TemporaryStatuses = new List<string>();
        protected override void OnAdded(LBoL.Core.Units.Unit unit)
        {
            base.ReactOwnerEvent<UnitEventArgs>(base.Owner.TurnStarted, OnTurnStarted);
        }

        public IEnumerable<LBoL.Core.Battle.BattleAction> OnTurnStarted(UnitEventArgs args)
        {
            List<StatusEffect> tempse = new List<StatusEffect>();
            // A repeated id matches the same status again, so it is queued once for each time it
            // was granted. If a status was rolled twice and stacked to level 2, it is lowered
            // twice next turn and removed.
            foreach (string tempstatusname in TemporaryStatuses)
            {
                foreach (StatusEffect status in Owner.StatusEffects)
                    if (status.Id == tempstatusname)
                    {
                        tempse.Add(status);
                    }
            }

            // Decay uses the gathered list, not `Owner.StatusEffects`, so removals never touch the
            // collection being searched. If the player already had level 3 of a status and a roll
            // raised it to 4, it falls back to 3 here.
            foreach (StatusEffect status in tempse)
            {
                status.Level -= 1;
                if (status.Level < 1)
                {
                    yield return new RemoveStatusEffectAction(status);
                }
            }

            // The list is cleared only after the decay, so every status from last turn is counted
            // before new ids are recorded.
            TemporaryStatuses.Clear();
            for (int i = 0; i < base.Level; i++)
            {

                // The pool includes every status type whose config has a level, negative ones and
                // this status itself among them.
                var effects = Library.EnumerateStatusEffectTypes().Where(status => status.Item2.HasLevel).ToList();

                // The battle card RNG keeps the rolls tied to the run's seed; the upper bound is
                // inclusive.
                var idx = base.GameRun.BattleCardRng.NextInt(0, effects.Count - 1);

                // With 40 leveled types, `idx` falls between 0 and 39, and this line picks that
                // type's config.
                var randomse = effects[idx].Item2;
                // The id is stored before the status is applied, so next turn's decay can find it.
                TemporaryStatuses.Add(randomse.Id);

                // The new status goes to the battle's player, while next turn's decay searches the
                // owner's status effects.
                yield return new ApplyStatusEffectAction(Library.CreateStatusEffect(randomse.Id).GetType(), Battle.Player, 1);
            }

            yield break;
        }
    }
}
