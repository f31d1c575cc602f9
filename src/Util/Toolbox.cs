/*
 * Provides static helpers. `IsShaded` decides whether a card counts as shaded for the player. The
 * `loc*` methods each build a GlobalLocalization from one embedded English yaml file.
 * `LocalizationModel` does the same from a given directory with `UnitModelEn.yaml`, and the model
 * and status definitions call it.
 */
using LBoL.Core.Cards;
using LBoL.Core.Units;
using LBoLEntitySideloader.Resource;
using LBoL.EntityLib.Cards.Neutral.Black;
using NikoCharacterMod.Status;

namespace NikoCharacterMod.Util
{
    public abstract class toolbox
    {

        /// <summary>
        /// Without SolsticeSE only Shadow instances count as shaded. With it, any card whose type
        /// is Status counts, and a Shadow counts only if its own type is Status.
        /// </summary>
        public static bool IsShaded(PlayerUnit player, Card card)
        {
            if (!player.HasStatusEffect<SolsticeSE>())
            {
                if (card is Shadow)
                    return true;
            }
            else
            {
                if (card.CardType == LBoL.Base.CardType.Status)
                    return true;
            }

            return false;
        }



        /// <summary>
        /// Only the English locale is registered, so no other language gets a file from this
        /// helper.
        /// </summary>
        public static GlobalLocalization loccard()
        {
            GlobalLocalization loc = new GlobalLocalization(BepinexPlugin.embeddedSource);

            loc.LocalizationFiles.AddLocaleFile(LBoL.Core.Locale.En, "CardsEn.yaml");
            return loc;
        }

        public static GlobalLocalization locse()
        {
            GlobalLocalization loc = new GlobalLocalization(BepinexPlugin.embeddedSource);
            loc.LocalizationFiles.AddLocaleFile(LBoL.Core.Locale.En, "StatusEn.yaml");
            return loc;
        }

        public static GlobalLocalization locex()
        {
            GlobalLocalization loc = new GlobalLocalization(BepinexPlugin.embeddedSource);
            loc.LocalizationFiles.AddLocaleFile(LBoL.Core.Locale.En, "ExhibitEn.yaml");
            return loc;
        }

        public static GlobalLocalization locplayer()
        {
            GlobalLocalization loc = new GlobalLocalization(BepinexPlugin.embeddedSource);
            loc.LocalizationFiles.AddLocaleFile(LBoL.Core.Locale.En, "PlayerUnitEn.yaml");
            return loc;
        }

        /// <summary>
        /// The given directory, not the embedded resources, supplies the file, so
        /// `UnitModelEn.yaml` must sit in that folder.
        /// </summary>
        public static GlobalLocalization LocalizationModel(DirectorySource directorySource)
        {
            GlobalLocalization loc = new GlobalLocalization(directorySource);

            loc.LocalizationFiles.AddLocaleFile(LBoL.Core.Locale.En, "UnitModelEn.yaml");
            return loc;
        }

    }
}
