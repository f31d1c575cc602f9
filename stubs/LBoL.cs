// Stand-in for the game's own libraries (LBoL.*): plain, but the registry, the run and the battle
// really run. Holds the game's entries the plugin names (Reimu's configs, the cards of Niko's
// decks, Shadow and one Status card).
using System;
using System.Collections.Generic;
using System.Linq;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Cards;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using UnityEngine;

namespace System.Runtime.CompilerServices
{
    // Lets the records below build for net472.
    internal static class IsExternalInit { }
}

namespace LBoL.Base
{
    public enum AppearanceType { Nowhere }
    public enum ExhibitLosableType { DebutLosable }
    public enum Rarity { Common, Shining }
    public enum Keyword { None }
    public enum StatusEffectType { Positive }
    public enum StackType { Add, Keep }
    public enum DurationDecreaseTiming { Custom }
    public enum CardType { Attack, Defense, Skill, Ability, Status }
    public enum ActionCause { None, Card, Summon }
    public enum ManaColor { White, Blue, Black, Red, Green, Colorless, Philosophy }

    /// <summary>An amount of mana per colour; sums and differences never go below 0.</summary>
    public struct ManaGroup
    {
        static readonly ManaColor[] colors = (ManaColor[])Enum.GetValues(typeof(ManaColor));
        int[] amounts;

        public int this[ManaColor color]
        {
            get => amounts?[(int)color] ?? 0;
            // Copied on write: a copy of the group never changes with it.
            set { amounts = (int[])(amounts ?? new int[colors.Length]).Clone(); amounts[(int)color] = value; }
        }

        public int White { get => this[ManaColor.White]; set => this[ManaColor.White] = value; }
        public int Black { get => this[ManaColor.Black]; set => this[ManaColor.Black] = value; }
        public int Colorless { get => this[ManaColor.Colorless]; set => this[ManaColor.Colorless] = value; }
        IEnumerable<(ManaColor Color, int Amount)> Amounts { get { var group = this; return colors.Select(c => (c, group[c])); } }

        /// <summary>One colour for each unit of mana.</summary>
        public IEnumerable<ManaColor> EnumerateComponents() => Amounts.SelectMany(p => Enumerable.Repeat(p.Color, p.Amount));

        public static ManaGroup FromComponents(IEnumerable<ManaColor> components)
        {
            var group = new ManaGroup();
            foreach (var color in components)
                group[color]++;
            return group;
        }

        public static ManaGroup operator +(ManaGroup a, ManaGroup b) => a.Combine(b, 1);
        public static ManaGroup operator -(ManaGroup a, ManaGroup b) => a.Combine(b, -1);

        ManaGroup Combine(ManaGroup other, int sign)
        {
            var group = new ManaGroup();
            foreach (var p in Amounts)
                group[p.Color] = Math.Max(0, p.Amount + sign * other[p.Color]);
            return group;
        }

        public override string ToString() => string.Join(" + ", Amounts.Where(p => p.Amount > 0).Select(p => $"{p.Amount} {p.Color}")) is var s && s != "" ? s : "0";
    }

    public sealed class RandomGen
    {
        readonly System.Random random;
        public RandomGen(int seed) => random = new(seed);
        /// <summary>A number from min to max, both included.</summary>
        public int NextInt(int min, int max) => random.Next(min, max + 1);
    }
}

namespace LBoL.Base.Extensions
{
    public static class CollectionsExtensions
    {
        public static List<T> SampleManyOrAll<T>(this IEnumerable<T> source, int count, RandomGen rng)
        {
            var rest = source.ToList();
            var sample = new List<T>();
            while (sample.Count < count && rest.Count > 0)
            {
                int index = rng.NextInt(0, rest.Count - 1);
                sample.Add(rest[index]);
                rest.RemoveAt(index);
            }
            return sample;
        }
    }
}

namespace LBoL.ConfigData
{
    public sealed record ExhibitConfig(int Index, string Id, int Order, bool IsDebug, bool IsPooled, bool IsSentinel, bool Revealable,
        AppearanceType Appearance, string Owner, ExhibitLosableType LosableType, Rarity Rarity, int? Value1, int? Value2, int? Value3,
        ManaGroup? Mana, ManaColor? BaseManaRequirement, ManaColor? BaseManaColor, int BaseManaAmount, bool HasCounter,
        int? InitialCounter, Keyword Keywords, IReadOnlyList<string> RelativeEffects, IReadOnlyList<string> RelativeCards);

    public sealed record StatusEffectConfig(int Index, string Id, int Order, StatusEffectType Type, bool IsVerbose, bool IsStackable,
        int? StackActionTriggerLevel, bool HasLevel, StackType LevelStackType, bool HasDuration, StackType DurationStackType,
        DurationDecreaseTiming DurationDecreaseTiming, bool HasCount, StackType CountStackType, StackType LimitStackType,
        bool ShowPlusByLimit, Keyword Keywords, IReadOnlyList<string> RelativeEffects, string VFX, string VFXloop, string SFX);

    public sealed record CardConfig(int Index, string Id, int Order, bool IsPooled, Rarity Rarity, CardType Type,
        IReadOnlyList<ManaColor> Colors, ManaGroup Cost, int? Value1, string Owner, IReadOnlyList<string> RelativeEffects);

    public sealed record PlayerUnitConfig(string Id, int ShowOrder, int Order, int UnlockLevel, string ModelName, string NarrativeColor,
        bool IsSelectable, int MaxHp, ManaGroup InitialMana, int InitialMoney, int InitialPower, string UltimateSkillA,
        string UltimateSkillB, string ExhibitA, string ExhibitB, IReadOnlyList<string> DeckA, IReadOnlyList<string> DeckB,
        int DifficultyA, int DifficultyB)
    {
        public static PlayerUnitConfig FromId(string id) => Core.Library.Config<PlayerUnitConfig>(id);
        public PlayerUnitConfig Copy() => this with { };
    }

    public sealed class UnitModelConfig
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public bool Flip { get; set; }
        public Vector2 Offset { get; set; }
        public static UnitModelConfig FromName(string name) => Core.Library.Config<UnitModelConfig>(name);
        public UnitModelConfig Copy() => (UnitModelConfig)MemberwiseClone();
    }
}

namespace LBoL.Core
{
    public enum Locale { En }

    /// <summary>The game's localization table: each term of an entity, by its kind and id.</summary>
    public static class Localization
    {
        static readonly Dictionary<string, string> terms = new();
        public static void Set(string kind, string id, string term, string text) => terms[$"{kind}.{id}.{term}"] = text;
        public static string Get(string kind, string id, string term) => terms.TryGetValue($"{kind}.{id}.{term}", out var text) ? text : null;
    }

    /// <summary>The registry: each entity's config, by its config type and id, with its logic class.</summary>
    public static class Library
    {
        static readonly Dictionary<(Type, string), (object Config, Type Logic)> entries = new();

        static Library()
        {
            Register(new PlayerUnitConfig("Reimu", 0, 0, 0, "Reimu", "#e0202b", true, 80, new ManaGroup { White = 4 }, 100, 0,
                "ReimuUltR", "ReimuUltW", "", "", new string[0], new string[0], 1, 1), "Reimu", typeof(PlayerUnit));
            Register(new UnitModelConfig { Name = "Reimu", Type = 1 }, "Reimu", null);
            GameCard("Shoot", CardType.Attack, new ManaGroup { Colorless = 1 });
            GameCard("Boundary", CardType.Defense, new ManaGroup { Colorless = 1 });
            GameCard("ReimuAttackW", CardType.Attack, new ManaGroup { White = 1, Colorless = 1 });
            GameCard("ReimuBlockW", CardType.Defense, new ManaGroup { White = 1, Colorless = 1 });
            GameCard("MarisaAttackB", CardType.Attack, new ManaGroup { Black = 1, Colorless = 1 });
            GameCard("MarisaBlockB", CardType.Defense, new ManaGroup { Black = 1, Colorless = 1 });
            GameCard("Shadow", CardType.Skill, new ManaGroup(), typeof(EntityLib.Cards.Neutral.Black.Shadow));
            GameCard("Wound", CardType.Status, new ManaGroup { Colorless = 1 });
        }

        static void GameCard(string id, CardType type, ManaGroup cost, Type logic = null) =>
            Register(new CardConfig(0, id, 0, false, Rarity.Common, type, new ManaColor[0], cost, null, null, new string[0]), id, logic ?? typeof(Card));

        public static void Register(object config, string id, Type logic) => entries[(config.GetType(), id)] = (config, logic);
        public static T Config<T>(string id) => entries.TryGetValue((typeof(T), id), out var entry) ? (T)entry.Config : default;

        public static IEnumerable<(Type, StatusEffectConfig)> EnumerateStatusEffectTypes() =>
            entries.Values.Where(e => e.Config is StatusEffectConfig).Select(e => (e.Logic, (StatusEffectConfig)e.Config));

        public static Card CreateCard(string id) => Create<Card, CardConfig>(id);
        public static T CreateCard<T>() where T : Card => (T)CreateCard(IdOf(typeof(T)));
        public static Exhibit CreateExhibit(string id) => Create<Exhibit, ExhibitConfig>(id);
        public static PlayerUnit CreatePlayerUnit(string id) => Create<PlayerUnit, PlayerUnitConfig>(id);
        public static StatusEffect CreateStatusEffect(string id) => Create<StatusEffect, StatusEffectConfig>(id);
        public static StatusEffect CreateStatusEffect(Type type) => CreateStatusEffect(IdOf(type));
        static string IdOf(Type logic) => entries.First(e => e.Value.Logic == logic).Key.Item2;

        static T Create<T, TConfig>(string id) where T : GameEntity
        {
            if (!entries.TryGetValue((typeof(TConfig), id), out var entry))
                throw new ArgumentException($"no {typeof(T).Name} has the id {id}");
            var entity = (T)Activator.CreateInstance(entry.Logic);
            entity.config = entry.Config;
            return entity;
        }
    }

    public abstract class GameEntity
    {
        internal object config;
        internal bool removed;
        public abstract string Id { get; }
        public BattleController Battle { get; internal set; }
        public GameRunController GameRun => Battle?.GameRun;
        /// <summary>The flash that shows the entity at work; the battle keeps each for the host.</summary>
        public void NotifyActivating() => Battle.Activations.Add(Id);
    }

    public abstract class Exhibit : GameEntity
    {
        public ExhibitConfig Config => (ExhibitConfig)config;
        public override string Id => Config.Id;
        protected internal virtual void OnEnterBattle() { }
        protected void ReactBattleEvent<T>(GameEvent<T> gameEvent, EventSequencedReactor<T> reactor) where T : GameEventArgs => gameEvent.Add(this, reactor);
    }

    public class GameEventArgs { public ActionCause Cause; }
    public class CardsEventArgs : GameEventArgs { public Card[] Cards; }
    public sealed class CardsAddingToDrawZoneEventArgs : CardsEventArgs { }
    public sealed class CardEventArgs : GameEventArgs { public Card Card; }
    public sealed class UnitEventArgs : GameEventArgs { public Unit Unit; }

    public sealed class GameEvent<T> where T : GameEventArgs
    {
        readonly List<(GameEntity Owner, EventSequencedReactor<T> Reactor)> reactors = new();
        internal void Add(GameEntity owner, EventSequencedReactor<T> reactor) => reactors.Add((owner, reactor));

        /// <summary>Runs the reactors of entities still in play; gathers their actions.</summary>
        internal List<BattleAction> Raise(T args) => reactors.ToList().Where(r => !r.Owner.removed).SelectMany(r => r.Reactor(args)).ToList();
    }

    public sealed class GameRunController
    {
        public PlayerUnit Player { get; }
        public ManaGroup BaseMana { get; }
        public int Money { get; }
        public List<Card> Deck { get; }
        public List<Exhibit> Exhibits { get; } = new();
        public RandomGen BattleCardRng { get; }

        /// <summary>A run as the player with loadout "A" or "B".</summary>
        public GameRunController(string playerId, string loadout, int seed)
        {
            Player = Library.CreatePlayerUnit(playerId);
            var config = Player.Config;
            bool a = loadout == "A" || (loadout == "B" ? false : throw new ArgumentException($"loadout {loadout} is neither A nor B"));
            Deck = (a ? config.DeckA : config.DeckB).Select(Library.CreateCard).ToList();
            var exhibit = Library.CreateExhibit(a ? config.ExhibitA : config.ExhibitB);
            Exhibits.Add(exhibit);
            var exhibitMana = new ManaGroup();
            if (exhibit.Config.BaseManaColor is ManaColor color)
                exhibitMana[color] = exhibit.Config.BaseManaAmount;
            BaseMana = config.InitialMana + exhibitMana;
            Money = config.InitialMoney;
            BattleCardRng = new(seed);
        }

        public BattleController StartBattle() => new(this);
    }
}

namespace LBoL.Core.Units
{
    public abstract class Unit : GameEntity
    {
        public readonly List<StatusEffect> StatusEffects = new();
        public readonly GameEvent<UnitEventArgs> TurnStarted = new();
        public bool HasStatusEffect<T>() where T : StatusEffect => StatusEffects.OfType<T>().Any();
    }

    public class PlayerUnit : Unit
    {
        public PlayerUnitConfig Config => (PlayerUnitConfig)config;
        public override string Id => Config.Id;
        public string Name => Localization.Get("PlayerUnit", Id, "Name");
    }
}

namespace LBoL.Core.Cards
{
    public class Card : GameEntity
    {
        internal ManaGroup turnCostDecrease;
        public CardConfig Config => (CardConfig)config;
        public override string Id => Config.Id;
        public CardType CardType => Config.Type;
        public int Value1 => Config.Value1 ?? 0;
        /// <summary>The config's cost less this turn's decrease.</summary>
        public ManaGroup Cost => Config.Cost - turnCostDecrease;
        public RandomGen BattleRng => GameRun.BattleCardRng;
        public void DecreaseTurnCost(ManaGroup mana) => turnCostDecrease += mana;
        /// <summary>The game redraws the card here; this stand-in draws nothing.</summary>
        public void NotifyChanged() { }
        protected internal virtual IEnumerable<BattleAction> Actions() => BattleAction.none;
    }
}

namespace LBoL.Core.StatusEffects
{
    public abstract class StatusEffect : GameEntity
    {
        public StatusEffectConfig Config => (StatusEffectConfig)config;
        public override string Id => Config.Id;
        public int Level { get; set; }
        public Unit Owner { get; internal set; }
        protected internal virtual void OnAdded(Unit unit) { }
        protected void ReactOwnerEvent<T>(GameEvent<T> gameEvent, EventSequencedReactor<T> reactor) where T : GameEventArgs => gameEvent.Add(this, reactor);
    }
}

namespace LBoL.Core.Battle
{
    public delegate IEnumerable<BattleAction> EventSequencedReactor<T>(T args) where T : GameEventArgs;

    public abstract record BattleAction
    {
        internal static readonly BattleAction[] none = new BattleAction[0];
        /// <summary>Does the action; gives what its event's reactors answered.</summary>
        internal abstract IEnumerable<BattleAction> Resolve(BattleController b);
    }

    public sealed class BattleController
    {
        public GameRunController GameRun { get; }
        public PlayerUnit Player => GameRun.Player;
        public readonly List<Card> HandZone = new(), DrawZone = new(), DiscardZone = new(), ExileZone = new();
        /// <summary>Ids of the entities that flashed, in order; the host reads and clears it.</summary>
        public readonly List<string> Activations = new();
        public readonly GameEvent<CardsAddingToDrawZoneEventArgs> CardsAddingToDrawZone = new();
        public readonly GameEvent<CardsEventArgs> CardsAddingToDiscard = new(), CardsAddingToHand = new();
        public readonly GameEvent<CardEventArgs> CardExiled = new();

        /// <summary>The deck goes to the draw pile and each exhibit enters the battle.</summary>
        internal BattleController(GameRunController gameRun)
        {
            GameRun = gameRun;
            Player.Battle = this;
            foreach (var card in gameRun.Deck)
                card.Battle = this;
            DrawZone.AddRange(gameRun.Deck);
            foreach (var exhibit in gameRun.Exhibits)
            {
                exhibit.Battle = this;
                exhibit.OnEnterBattle();
            }
        }

        public void React(BattleAction action) => Run(new[] { action });

        /// <summary>This turn's cost decreases end, then the player's TurnStarted is raised.</summary>
        public void StartTurn()
        {
            foreach (var card in HandZone.Concat(DrawZone).Concat(DiscardZone))
                card.turnCostDecrease = new();
            Run(Player.TurnStarted.Raise(new() { Unit = Player }));
        }

        void Run(IEnumerable<BattleAction> actions)
        {
            foreach (var action in actions)
                Run(action.Resolve(this));
        }

        /// <summary>The adding event is raised before the cards arrive, so reactors can change them.</summary>
        internal List<BattleAction> AddCards<T>(Card[] cards, GameEvent<T> adding, T args, List<Card> zone) where T : CardsEventArgs
        {
            foreach (var card in cards)
                card.Battle = this;
            args.Cards = cards;
            var after = adding.Raise(args);
            zone.AddRange(cards);
            return after;
        }
    }
}

namespace LBoL.Core.Battle.BattleActions
{
    public sealed record AddCardsToHandAction(IEnumerable<Card> Cards) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b) => b.AddCards(Cards.ToArray(), b.CardsAddingToHand, new(), b.HandZone);
    }

    public sealed record AddCardsToDrawZoneAction(IEnumerable<Card> Cards) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b) => b.AddCards(Cards.ToArray(), b.CardsAddingToDrawZone, new(), b.DrawZone);
    }

    public sealed record AddCardsToDiscardAction(IEnumerable<Card> Cards) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b) => b.AddCards(Cards.ToArray(), b.CardsAddingToDiscard, new(), b.DiscardZone);
    }

    public sealed record ExileCardAction(Card Card, ActionCause Cause = ActionCause.None) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b)
        {
            b.HandZone.Remove(Card);
            b.ExileZone.Add(Card);
            return b.CardExiled.Raise(new() { Card = Card, Cause = Cause });
        }
    }

    /// <summary>An Ability is used up, other cards go to the discard pile.</summary>
    public sealed record PlayCardAction(Card Card) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b)
        {
            b.HandZone.Remove(Card);
            if (Card.CardType != CardType.Ability)
                b.DiscardZone.Add(Card);
            return Card.Actions();
        }
    }

    /// <summary>Stacks onto an effect the unit has, as its config says; else adds a new one.</summary>
    public sealed record ApplyStatusEffectAction(Type Type, Unit Target, int? Level = null) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b)
        {
            var effect = Target.StatusEffects.FirstOrDefault(s => s.GetType() == Type);
            if (effect == null)
            {
                effect = Library.CreateStatusEffect(Type);
                effect.Owner = Target;
                effect.Battle = b;
                Target.StatusEffects.Add(effect);
                effect.OnAdded(Target);
            }
            else if (!effect.Config.IsStackable || !effect.Config.HasLevel || effect.Config.LevelStackType != StackType.Add)
                return none;
            effect.Level += Level ?? 0;
            return none;
        }
    }

    /// <summary>Its reactors stop.</summary>
    public sealed record RemoveStatusEffectAction(StatusEffect Effect) : BattleAction
    {
        internal override IEnumerable<BattleAction> Resolve(BattleController b)
        {
            Effect.Owner.StatusEffects.Remove(Effect);
            Effect.removed = true;
            return none;
        }
    }
}

namespace LBoL.EntityLib.Exhibits
{
    public abstract class ShiningExhibit : Core.Exhibit { }
}

namespace LBoL.EntityLib.Cards.Neutral.Black
{
    public sealed class Shadow : Core.Cards.Card { }
}
