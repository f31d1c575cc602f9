/*
 * Defines "SolsticeSE", a status without levels and without stacking. Its logic class adds no
 * behaviour, so its effect comes only from being present. `toolbox.IsShaded` and
 * `NikoCardBase.ShadedText` check for it and switch "shaded" from meaning a Shadow card to meaning
 * any status card.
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
using LBoL.Core.Battle.BattleActions;
using NikoCharacterMod.Util;

namespace NikoCharacterMod.Status
{
    public sealed class SolsticeSEDef : StatusEffectTemplate
    {
        public override LBoLEntitySideloader.IdContainer GetId()
        {
            return "SolsticeSE";
        }

        [DontOverwrite]
        public override LocalizationOption LoadLocalization()
        {
            // Like the other statuses, it reads its text through `toolbox.LocalizationModel`.
            return toolbox.LocalizationModel(BepinexPlugin.directorySource);
        }

        [DontOverwrite]
        public override Sprite LoadSprite()
        {
            // The sprite is read from the embedded resources, not the plugin folder.
            return ResourceLoader.LoadSprite("SolsticeSE.png", BepinexPlugin.embeddedSource);
        }

        public override StatusEffectConfig MakeConfig()
        {
            // With `HasLevel` and `IsStackable` both false, applying the status again gives
            // nothing beyond having it, so other code checks only whether it is present.
            var config = new StatusEffectConfig(
                   Index: 0,
                   Id: "",
                   Order: 10,
                   Type: LBoL.Base.StatusEffectType.Positive,
                   IsVerbose: false,
                   IsStackable: false,
                   StackActionTriggerLevel: null,
                   HasLevel: false,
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


    /// <summary>
    /// The class needs no members, because other code tests for this type only with
    /// `HasStatusEffect&lt;SolsticeSE&gt;`.
    /// </summary>
    [EntityLogic(typeof(SolsticeSEDef))]
    public sealed class SolsticeSE : StatusEffect
    {


    }
}
