/*
 * Supplies Niko's unit model and shares its id with the player definition so the two are paired.
 * It loads localization from `UnitModelEn.yaml` in the plugin folder. `Niko_Sprite.png` serves
 * both as the model sprite and the spell sprite, loaded at different scales. The model config is a
 * modified copy of Reimu's.
 */
using System;
using LBoLEntitySideloader.Resource;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Attributes;
using LBoL.ConfigData;
using Cysharp.Threading.Tasks;
using UnityEngine;
using NikoCharacterMod.Util;
using LBoL.Base;

namespace NikoCharacterMod
{
    public sealed class NikoModelDef : UnitModelTemplate
    {

        public override LBoLEntitySideloader.IdContainer GetId()
        {
            // A throwaway player definition is created only to read its id, so renaming the player
            // also renames the model.
            return new NikoPlayerDef().UniqueId;
        }

        public override LocalizationOption LoadLocalization()
        {
            return toolbox.LocalizationModel(BepinexPlugin.directorySource);
        }

        public override ModelOption LoadModelOptions()
        {

            // At 240 pixels per unit the model appears five times larger than the spell sprite
            // below, which uses 1200 from the "Niko" subfolder.
            return new ModelOption(ResourceLoader.LoadSpriteAsync("Niko_Sprite.png", BepinexPlugin.directorySource, 240));
        }

        public override UniTask<Sprite> LoadSpellSprite()
        {
            return ResourceLoader.LoadSpriteAsync(imgName: "Niko_Sprite.png", source: NikoPlayerDef.dir, pixelsPerUnit: 1200);
        }

        public override UnitModelConfig MakeConfig()
        {
            // Copying first means the flip and offset changes do not alter the config Reimu's own
            // model uses.
            var config = UnitModelConfig.FromName("Reimu").Copy();
            config.Flip = true;
            config.Type = 0;
            config.Offset = new UnityEngine.Vector2(0, 0.04f);
            return config;

        }
    }


}
