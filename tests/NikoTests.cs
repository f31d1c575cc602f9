/*
 * Loads the sideloader plugin and then the mod's BepinexPlugin through Chainloader, then checks
 * what the mod registered: player and model configs, localized names, sprites and the two starting
 * loadouts. It also checks how the mod's cards, exhibits and status effects act in battles that
 * the Battle helper builds. Apply, Mana and Levels are small helpers that the battle tests use to
 * set and read the battle state.
 */
using System.Linq;
using BepInEx.Bootstrap;
using HarmonyLib;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.Cards;
using LBoLEntitySideloader;
using NikoCharacterMod;
using NikoCharacterMod.Status;
using NikoCharacterMod.Util;
using Xunit;

// Each test loads the plugin as BepInEx does; all share the loader's and the game's registries.
public class NikoTests
{
    /// <summary>
    /// The sideloader goes first because the mod needs it present; the first test shows the throw
    /// when it is absent. Returns the mod plugin's info, whose Instance that test reads.
    /// </summary>
    static BepInEx.PluginInfo Load()
    {
        Chainloader.LoadPlugin(typeof(EntitySideloaderPlugin));
        return Chainloader.LoadPlugin(typeof(BepinexPlugin));
    }

    /// <summary>
    /// Loadout B gives the run ShatteredSun, as the loadout test checks, so every battle built here
    /// has that exhibit active; the hand cards are created by id through Library.CreateCard.
    /// </summary>
    static BattleController Battle(params string[] hand)
    {
        Load();
        var battle = new GameRunController("Niko", "B", 7).StartBattle();
        battle.React(new AddCardsToHandAction(hand.Select(Library.CreateCard)));
        return battle;
    }

    static void Apply<T>(BattleController b, int level) => b.React(new ApplyStatusEffectAction(typeof(T), b.Player, level));
    /// <summary>
    /// Counts the components that EnumerateComponents yields for the card's cost; the tests compare
    /// these counts before and after exhibit effects.
    /// </summary>
    static int Mana(Card c) => c.Cost.EnumerateComponents().Count();
    /// <summary>
    /// The sum of every player status level, which lets the NullPointer test see whether a turn's
    /// grants were taken back.
    /// </summary>
    static int Levels(BattleController b) => b.Player.StatusEffects.Sum(s => s.Level);
    /// <summary>
    /// An empty postfix whose only use is to give the first test a Harmony patch under the mod's
    /// GUID.
    /// </summary>
    static void Patched() { }

    [Fact]
    public void StartsAfterSideloaderKeptHiddenAndRemovesItsPatches()
    {
        // Clearing PluginInfos removes the sideloader, so loading the mod alone must throw
        // InvalidOperationException.
        Chainloader.PluginInfos.Clear();
        Assert.Throws<System.InvalidOperationException>(() => Chainloader.LoadPlugin(typeof(BepinexPlugin)));
        var plugin = Load().Instance.gameObject;
        Assert.Contains(plugin, UnityEngine.Object.KeptAcrossScenes);
        Assert.Equal(UnityEngine.HideFlags.HideAndDontSave, plugin.hideFlags);
        // The patch gives the later check something to remove; Destroy calls OnDestroy on each
        // component of the object, and after that no patch may remain under the mod's GUID.
        PInfo.harmony.Patch(typeof(NikoTests).GetMethod(nameof(Load), AccessTools.all), postfix: new HarmonyMethod(typeof(NikoTests), nameof(Patched)));
        UnityEngine.Object.Destroy(plugin);
        Assert.False(Harmony.HasAnyPatches(PInfo.GUID));
    }

    [Fact]
    public void WatermarkOnlyWithItsPlugin()
    {
        Load();
        Assert.False(AddWatermark.API.IsActive);
        // Load runs again after the watermark plugin is present, because the mod checks for that
        // plugin when it loads.
        Chainloader.LoadPlugin(typeof(AddWatermark.WatermarkPlugin));
        Load();
        Assert.True(AddWatermark.API.IsActive);
    }

    [Fact]
    public void NikoAndHerModel()
    {
        Load();
        var niko = PlayerUnitConfig.FromId("Niko");
        Assert.Equal((70, 10, "2 White + 2 Black", "ReimuUltR", "ReimuUltW"), (niko.MaxHp, niko.InitialMoney, niko.InitialMana.ToString(), niko.UltimateSkillA, niko.UltimateSkillB));
        Assert.Equal("Niko", Localization.Get("PlayerUnit", "Niko", "Name"));
        // Sprite names are the file names that were loaded: Avatar.png shows an empty prefix, and
        // niko.png shows that a stand set later replaced the auto-loaded WinStand.png.
        Assert.Equal(("Avatar.png", "niko.png"), (EntityManager.Sprites["PlayerUnit.Niko.Avatar"].name, EntityManager.Sprites["PlayerUnit.Niko.WinStand"].name));
        var model = UnitModelConfig.FromName("Niko");
        Assert.Equal((true, 0, new UnityEngine.Vector2(0, 0.04f), false), (model.Flip, model.Type, model.Offset, UnitModelConfig.FromName("Reimu").Flip));
        Assert.Equal("Niko", Localization.Get("UnitModel", "Niko", "Name"));
        // The two sprites sit under ".Model" and ".Spell" keys, where
        // UnitModelTemplate.LoadSprites puts them, with the pixelsPerUnit values the mod passed.
        Assert.Equal((240, 1200), (EntityManager.Sprites["UnitModel.Niko.Model"].pixelsPerUnit, EntityManager.Sprites["UnitModel.Niko.Spell"].pixelsPerUnit));
    }

    [Fact]
    public void EachEntityHasItsNameAndSprite()
    {
        Load();
        // Keys are "kind.id" as RegisterSelf builds them, and each width of 1 is read from the PNG
        // header, so each file must have been found; a missing one would be stored as null and
        // throw here.
        foreach (var (kind, id, name) in new[] { ("Exhibit", "ShatteredSun", "Shattered Sun"), ("Exhibit", "ShiningSun", "Shining Sun"),
            ("StatusEffect", "BlackoutSE", "Blackout"), ("StatusEffect", "NullPointerSE", "Null Pointer"), ("StatusEffect", "SolsticeSE", "Solstice"),
            ("Card", "LightsOut", "Lights Out"), ("Card", "WhereTheresLight", "Where There's Light") })
            Assert.Equal((name, 1), (Localization.Get(kind, id, "Name"), EntityManager.Sprites[$"{kind}.{id}"].width));
    }

    [Fact]
    public void RunsStartWithEitherLoadoutAndNikosCardsWork()
    {
        Load();
        var a = new GameRunController("Niko", "A", 1);
        Assert.Equal(("ShiningSun", 10, "WhereTheresLight", "3 White + 2 Black"), (a.Exhibits[0].Id, a.Deck.Count, a.Deck[9].Id, a.BaseMana.ToString()));
        var b = new GameRunController("Niko", "B", 1);
        Assert.Equal(("ShatteredSun", "LightsOut", "2 White + 3 Black"), (b.Exhibits[0].Id, b.Deck[9].Id, b.BaseMana.ToString()));

        // Playing from a ToList copy keeps the loop valid while played cards leave the hand zone.
        var battle = Battle("LightsOut", "WhereTheresLight");
        foreach (var card in battle.HandZone.ToList())
            battle.React(new PlayCardAction(card));
        Assert.Equal(1, battle.Player.StatusEffects.OfType<BlackoutSE>().Single().Level);
        Assert.True(battle.Player.HasStatusEffect<SolsticeSE>());
    }

    [Fact]
    public void ShatteredSunTakesOneManaOffEachNonStatusCardThisTurn()
    {
        var battle = Battle("MarisaAttackB", "Wound", "Shadow");
        battle.React(new AddCardsToDrawZoneAction(new[] { Library.CreateCard("ReimuBlockW") }));
        battle.React(new AddCardsToDiscardAction(new[] { Library.CreateCard("Shoot") }));
        // The order is the three hand cards, then the draw-zone card, then the discard card; five
        // activations mean the exhibit fired once for each of those cards.
        Assert.Equal(new[] { 1, 1, 0, 1, 0 }, battle.HandZone.Append(battle.DrawZone.Last()).Append(battle.DiscardZone.Last()).Select(Mana));
        Assert.Equal(5, battle.Activations.Count(id => id == "ShatteredSun"));
        // After StartTurn the first hand card counts 2, so the reduction seen above does not carry
        // over.
        battle.StartTurn();
        Assert.Equal(2, Mana(battle.HandZone[0]));
    }

    [Fact]
    public void BlackoutGivesShadowsForExilesButNotOfShadowsOrSummons()
    {
        var battle = Battle("Shoot", "Shoot");
        Apply<BlackoutSE>(battle, 2);
        battle.React(new ExileCardAction(battle.HandZone[0]));
        // At Blackout level 2, exiling one Shoot adds two Shadows.
        Assert.Equal(new[] { "Shoot", "Shadow", "Shadow" }, battle.HandZone.Select(c => c.Id));
        // Exiling a Shadow adds nothing, and exiling Shoot with the Summon cause adds nothing,
        // which leaves a single Shadow.
        battle.React(new ExileCardAction(battle.HandZone[1]));
        battle.React(new ExileCardAction(battle.HandZone[0], ActionCause.Summon));
        Assert.Equal(new[] { "Shadow" }, battle.HandZone.Select(c => c.Id));
    }

    [Fact]
    public void NullPointerTakesBackOnlyLastTurnsGrants()
    {
        var battle = Battle();
        Apply<NullPointerSE>(battle, 1);
        for (int turn = 0; turn < 24; turn++)
        {
            if (turn == 12)
                Apply<BlackoutSE>(battle, 3);
            int before = Levels(battle);
            battle.StartTurn();
            // Only the first turn raises the total, by one; after that each turn's grant is taken
            // back at the next, so the sum stays flat. Blackout, applied at level 3 on turn 12, is
            // never cut below 3 because the previous turn did not grant it.
            Assert.Equal(turn == 0 ? before + 1 : before, Levels(battle));
            Assert.All(battle.Player.StatusEffects, s => Assert.True(s.Level >= (turn >= 12 && s is BlackoutSE ? 3 : 1)));
        }
    }

    [Fact]
    public void SolsticeTurnsShadedFromShadowsToStatusCards()
    {
        var battle = Battle("LightsOut", "Shadow", "Wound");
        var card = (NikoCardBase)battle.HandZone[0];
        // Without Solstice a Shadow counts as shaded and a Wound does not, and the card's text
        // reads Shadow.
        Assert.Equal((true, false, "Shadow"), (toolbox.IsShaded(battle.Player, battle.HandZone[1]), toolbox.IsShaded(battle.Player, battle.HandZone[2]), card.GetShadedText));
        // Level 0 is enough to switch shading to status cards.
        Apply<SolsticeSE>(battle, 0);
        Assert.Equal((false, true, "Status Card"), (toolbox.IsShaded(battle.Player, battle.HandZone[1]), toolbox.IsShaded(battle.Player, battle.HandZone[2]), card.GetShadedText));
        // A card created outside this battle still reads Shadow, so the text follows the owning
        // battle's player rather than a global setting.
        Assert.Equal("Shadow", ((NikoCardBase)Library.CreateCard("LightsOut")).GetShadedText);
    }
}
