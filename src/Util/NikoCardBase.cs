/*
 * Gives Niko's cards the wording for "shaded" cards. The text is "Shadow" normally and "Status
 * Card" while the player has SolsticeSE, matching the rule in `toolbox.IsShaded`.
 */
using LBoL.Core;
using LBoL.Core.Cards;
using LBoL.Core.Units;
using LBoL.EntityLib.Cards.Neutral.Black;
using NikoCharacterMod.Status;




namespace NikoCharacterMod.Util
{
    public class NikoCardBase : LBoL.Core.Cards.Card
    {

        /// <summary>
        /// This is the text counterpart of `toolbox.IsShaded`, so if one check changes the other
        /// should too.
        /// </summary>
        public static string ShadedText(PlayerUnit player)
        {
            if (!player.HasStatusEffect<SolsticeSE>())
            {
                return "Shadow";
            }
            else
            {
                return "Status Card";
            }
        }

        public static string ShadedText()
        {
            return "Shadow";
        }

        public string GetShadedText
        {
            get
            {
                // Outside a battle there is no player to inspect, so the default "Shadow" wording
                // is used.
                if (Battle == null) return ShadedText();
                else return ShadedText(Battle.Player);
            }
        }

    }
}
