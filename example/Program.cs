// The start: does the host's part and no more. As BepInEx it loads the sideloader, the watermark
// (only with --watermark) and the plugin; as the game it starts a run as Niko with loadout A or B
// (a seed may follow) and a battle, then reads one command a line from standard input.
using System;
using System.Linq;
using BepInEx.Bootstrap;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.Cards;
using LBoLEntitySideloader;
using NikoCharacterMod.Util;

// Chainloader refuses a plugin while any of its hard dependencies is not yet in PluginInfos, so
// the sideloader and the optional watermark are loaded before the Niko plugin.
Chainloader.LoadPlugin(typeof(EntitySideloaderPlugin));
if (args.Contains("--watermark"))
    Chainloader.LoadPlugin(typeof(AddWatermark.WatermarkPlugin));
var plugin = Chainloader.LoadPlugin(typeof(NikoCharacterMod.BepinexPlugin));
// The flag is removed so the loadout and the seed are read by position. For example, "B
// --watermark 7" becomes [B, 7], which gives loadout B and seed 7.
args = args.Where(a => a != "--watermark").ToArray();

// With no arguments the run uses loadout A and seed 0. A seed that is not an integer throws
// FormatException here, outside the loop's catch, so it ends the program.
var run = new GameRunController("Niko", args.FirstOrDefault() ?? "A", args.Length > 1 ? int.Parse(args[1]) : 0);
Console.WriteLine($"{run.Player.Name}: HP {run.Player.Config.MaxHp}, base mana {run.BaseMana}, money {run.Money}, watermark {AddWatermark.API.IsActive}");
Console.WriteLine($"deck: {string.Join(", ", run.Deck.Select(c => c.Id))}\nexhibit: {Localization.Get("Exhibit", run.Exhibits[0].Id, "Name")}");
Console.WriteLine($"model: {Localization.Get("UnitModel", "Niko", "Name")}\nsprites: {string.Join(", ", EntityManager.Sprites.Select(s => $"{s.Key} {s.Value?.name} {s.Value?.pixelsPerUnit}"))}");

var battle = run.StartBattle();
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        // New and InHand read words[1] only when they are called, so "turn" needs no second word.
        // When another command lacks it, the IndexOutOfRangeException is caught and printed.
        Card[] New() => new[] { Library.CreateCard(words[1]) };
        // Only the first card in the hand with that id is taken, so duplicates leave one at a
        // time.
        Card InHand() => battle.HandZone.FirstOrDefault(c => c.Id == words[1]) ?? throw new ArgumentException($"no {words[1]} in the hand");
        if (words[0] == "turn")
            battle.StartTurn();
        else
            battle.React(words[0] switch
            {
                "hand" => new AddCardsToHandAction(New()),
                "draw" => new AddCardsToDrawZoneAction(New()),
                "discard" => new AddCardsToDiscardAction(New()),
                "exile" => new ExileCardAction(InHand()),
                "play" => new PlayCardAction(InHand()),
                "status" => new ApplyStatusEffectAction(Library.CreateStatusEffect(words[1]).GetType(), battle.Player, words.Length > 2 ? int.Parse(words[2]) : 1),
                _ => throw new ArgumentException($"unknown command {line}"),
            });
    }
    catch (Exception e) when (e is ArgumentException or IndexOutOfRangeException or FormatException)
    {
        Console.WriteLine($"error: {e.Message}");
    }
    Console.WriteLine($"  hand: {string.Join(", ", battle.HandZone.Select(c => $"{c.Id} ({c.Cost}{(toolbox.IsShaded(battle.Player, c) ? ", shaded" : "")})"))}");
    Console.WriteLine($"  status: {string.Join(", ", battle.Player.StatusEffects.Select(s => $"{s.Id} {s.Level}"))}\n  activations: {string.Join(", ", battle.Activations)}");
    // Clearing it here makes each report show only the flashes caused by that one command.
    battle.Activations.Clear();
}
UnityEngine.Object.Destroy(plugin.Instance);
