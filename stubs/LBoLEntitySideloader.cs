// Stand-in for the entity sideloader framework (a plugin of its own): a small working replacement
// that registers a plugin's templates, localization and sprites with the game stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using Cysharp.Threading.Tasks;
using LBoL.ConfigData;
using LBoL.Core;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using YamlDotNet.Serialization;

namespace LBoLEntitySideloader
{
    public static class PluginInfo
    {
        public const string MODGUID = "neo.lbol.frameworks.entitySideloader";
    }

    /// <summary>
    /// The plugin class has an empty body in this stub, so loading it sets nothing up, unlike the
    /// real framework plugin, which runs its own setup when BepInEx loads it.
    /// </summary>
    [BepInPlugin(PluginInfo.MODGUID, "LBoL Entity Sideloader", "1.0.0")]
    public class EntitySideloaderPlugin : BaseUnityPlugin { }

    public sealed class IdContainer
    {
        readonly string id;
        IdContainer(string id) => this.id = id;
        public static implicit operator IdContainer(string id) => new(id);
        public override string ToString() => id;
    }

    public sealed class TemplateSequenceTable
    {
        public readonly int MyOffset;
        public TemplateSequenceTable(int MyOffset) => this.MyOffset = MyOffset;
    }

    public static class EntityManager
    {
        internal static readonly ManualLogSource log = new("Entity Sideloader");

        /// <summary>Each sprite loaded, by "kind.id" or "kind.id.image"; null where its file was missing.</summary>
        public static readonly Dictionary<string, Sprite> Sprites = new();

        /// <summary>
        /// Registers each template of the calling assembly: its config (Id from GetId) with its
        /// [EntityLogic] class in the game's Library, its localization and the batches made for
        /// its template type, then its sprites.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterSelf()
        {
            var types = Assembly.GetCallingAssembly().GetTypes();
            foreach (var type in types.Where(t => !t.IsAbstract && typeof(EntityDefinition).IsAssignableFrom(t)))
            {
                var template = (EntityDefinition)Activator.CreateInstance(type);
                string id = template.GetId().ToString(), kind = template.Kind;
                var config = type.GetMethod("MakeConfig").Invoke(template, null);
                (config.GetType().GetProperty("Id") ?? config.GetType().GetProperty("Name")).SetValue(config, id);
                Library.Register(config, id, types.FirstOrDefault(t => t.GetCustomAttribute<EntityLogicAttribute>()?.DefinitionType == type));

                template.LoadLocalization()?.Load(kind, id);
                foreach (var batch in BatchLocalization.All.Where(b => b.TemplateType.IsInstanceOfType(template)))
                    batch.Load(kind, id);
                template.LoadSprites($"{kind}.{id}");
            }
        }
    }
}

namespace LBoLEntitySideloader.Attributes
{
    public sealed class EntityLogicAttribute : Attribute
    {
        public readonly Type DefinitionType;
        public EntityLogicAttribute(Type definitionType) => DefinitionType = definitionType;
    }

    /// <summary>Marks a template member that other plugins may not overwrite.</summary>
    public sealed class DontOverwriteAttribute : Attribute { }
}

namespace LBoLEntitySideloader.Entities
{
    public abstract class EntityDefinition
    {
        public abstract IdContainer GetId();
        public IdContainer UniqueId => GetId();
        public abstract LocalizationOption LoadLocalization();
        /// <summary>"Exhibit" for an ExhibitTemplate, and so on.</summary>
        internal string Kind => GetType().BaseType.Name.Replace("Template", "");
        internal abstract void LoadSprites(string key);
    }

    public abstract class ExhibitTemplate : EntityDefinition
    {
        public abstract ExhibitSprites LoadSprite();
        public abstract ExhibitConfig MakeConfig();
        internal override void LoadSprites(string key) => EntityManager.Sprites[key] = LoadSprite()?.main;
    }

    public abstract class StatusEffectTemplate : EntityDefinition
    {
        public abstract Sprite LoadSprite();
        public abstract StatusEffectConfig MakeConfig();
        internal override void LoadSprites(string key) => EntityManager.Sprites[key] = LoadSprite();
    }

    public abstract class CardTemplate : EntityDefinition
    {
        public abstract Sprite LoadSprite();
        public abstract CardConfig MakeConfig();
        internal override void LoadSprites(string key) => EntityManager.Sprites[key] = LoadSprite();
    }

    public abstract class PlayerUnitTemplate : EntityDefinition
    {
        public abstract PlayerImages LoadPlayerImages();
        public abstract PlayerUnitConfig MakeConfig();

        internal override void LoadSprites(string key)
        {
            foreach (var image in LoadPlayerImages().Sprites)
                EntityManager.Sprites[$"{key}.{image.Key}"] = image.Value;
        }
    }

    public abstract class UnitModelTemplate : EntityDefinition
    {
        public abstract ModelOption LoadModelOptions();
        public abstract UniTask<Sprite> LoadSpellSprite();
        public abstract UnitModelConfig MakeConfig();

        internal override void LoadSprites(string key)
        {
            EntityManager.Sprites[key + ".Model"] = LoadModelOptions().LoadingSprite.GetResult();
            EntityManager.Sprites[key + ".Spell"] = LoadSpellSprite().GetResult();
        }
    }
}

namespace LBoLEntitySideloader.Resource
{
    public interface IResourceSource
    {
        /// <summary>The named resource, or null where there is none.</summary>
        Stream Load(string name);
    }

    public sealed class EmbeddedSource : IResourceSource
    {
        readonly Assembly assembly;
        public EmbeddedSource(Assembly assembly) => this.assembly = assembly;
        public Stream Load(string name) => assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(name)) is string r ? assembly.GetManifestResourceStream(r) : null;
    }

    /// <summary>The folder of the given plugin's dll, plus subFolder.</summary>
    public sealed class DirectorySource : IResourceSource
    {
        readonly string folder;
        public DirectorySource(string guid, string subFolder = "") => folder = Path.Combine(Path.GetDirectoryName(Chainloader.PluginInfos[guid].Location), subFolder);
        public Stream Load(string name) => File.Exists(Path.Combine(folder, name)) ? File.OpenRead(Path.Combine(folder, name)) : null;
    }

    public static class ResourceLoader
    {
        /// <summary>A missing file is logged as a warning and gives null.</summary>
        public static Sprite LoadSprite(string imgName, IResourceSource source, float pixelsPerUnit = 100, int anisoLevel = 1,
            FilterMode filterMode = FilterMode.Bilinear, bool generateMipMaps = true, Rect? rect = null, Vector2? pivot = null)
        {
            using var stream = source.Load(imgName);
            if (stream == null)
            {
                EntityManager.log.LogWarning($"sprite {imgName} not found");
                return null;
            }
            // Only the name, the file's bytes and pixelsPerUnit reach the sprite in this stub;
            // anisoLevel, filterMode, generateMipMaps, rect and pivot are ignored, unlike the real
            // loader, which applies such settings when it builds the texture and sprite.
            var png = new MemoryStream();
            stream.CopyTo(png);
            return new(imgName, pixelsPerUnit, png.ToArray());
        }

        /// <summary>
        /// In this stub the sprite loads at once through LoadSprite and comes back in a task that
        /// is already finished, and only pixelsPerUnit is passed on; graphicsFormat, spriteMeshType
        /// and the other settings are ignored, unlike the real method, which takes them into
        /// account.
        /// </summary>
        public static UniTask<Sprite> LoadSpriteAsync(string imgName, IResourceSource source, float pixelsPerUnit = 100,
            GraphicsFormat graphicsFormat = GraphicsFormat.R8G8B8A8_SRGB, int anisoLevel = 1, FilterMode filterMode = FilterMode.Bilinear,
            SpriteMeshType spriteMeshType = SpriteMeshType.Tight, Rect? rect = null, Vector2? pivot = null) =>
            new(LoadSprite(imgName, source, pixelsPerUnit));
    }

    public abstract class LocalizationOption
    {
        /// <summary>Puts the terms of entity id into the game's localization table under its kind.</summary>
        internal abstract void Load(string kind, string id);
    }

    public sealed class LocalizationFiles
    {
        internal readonly Dictionary<Locale, string> files = new();
        public void AddLocaleFile(Locale locale, string fileName) => files[locale] = fileName;
    }

    /// <summary>Yaml files that map each entity id to its terms (Name, Description, ...).</summary>
    public class GlobalLocalization : LocalizationOption
    {
        readonly IResourceSource source;
        public readonly LocalizationFiles LocalizationFiles = new();
        public GlobalLocalization(IResourceSource source) => this.source = source;

        /// <summary>Adds "&lt;entity kind&gt;&lt;locale&gt;.yaml" for each locale, e.g. ExhibitEn.yaml.</summary>
        public void DiscoverAndLoadLocFiles(EntityDefinition entity) => AddFiles(entity.Kind);

        protected void AddFiles(string prefix)
        {
            foreach (Locale locale in Enum.GetValues(typeof(Locale)))
                LocalizationFiles.AddLocaleFile(locale, $"{prefix}{locale}.yaml");
        }

        internal override void Load(string kind, string id)
        {
            foreach (var fileName in LocalizationFiles.files.Values)
            {
                using var stream = source.Load(fileName);
                if (stream == null)
                    EntityManager.log.LogWarning($"localization {fileName} not found");
                else if (new Deserializer().Deserialize<Dictionary<string, Dictionary<string, string>>>(new StreamReader(stream))?.TryGetValue(id, out var terms) == true)
                    foreach (var term in terms)
                        Localization.Set(kind, id, term.Key, term.Value);
            }
        }
    }

    /// <summary>Reads "&lt;prefix&gt;&lt;locale&gt;.yaml" for each template of one type.</summary>
    public sealed class BatchLocalization : GlobalLocalization
    {
        internal static readonly List<BatchLocalization> All = new();
        internal readonly Type TemplateType;

        public BatchLocalization(IResourceSource source, Type templateType, string prefix) : base(source)
        {
            TemplateType = templateType;
            AddFiles(prefix);
            All.Add(this);
        }
    }

    public sealed class ExhibitSprites
    {
        public Sprite main;
    }

    public sealed class ModelOption
    {
        public readonly UniTask<Sprite> LoadingSprite;
        public ModelOption(UniTask<Sprite> loadingSprite) => LoadingSprite = loadingSprite;
    }

    public sealed class PlayerImages
    {
        public readonly Dictionary<string, Sprite> Sprites = new();

        /// <summary>Loads each standard image from "&lt;prefix&gt;&lt;name&gt;.png"; the stands load asynchronously.</summary>
        public void AutoLoad(string prefix, Func<string, Sprite> loadSprite, Func<string, UniTask<Sprite>> loadSpriteAsync)
        {
            foreach (var name in "Avatar CardBack CollectionIcon DeckStand DefeatedIcon DefeatedStand PerfectWinIcon SelectionCircleIcon Stand WinIcon WinStand".Split(' '))
                Sprites[name] = name.EndsWith("Stand") ? loadSpriteAsync(prefix + name + ".png").GetResult() : loadSprite(prefix + name + ".png");
        }

        public void SetStartPanelStand(UniTask<Sprite> stand) => Sprites["StartPanelStand"] = stand.GetResult();
        public void SetWinStand(UniTask<Sprite> stand) => Sprites["WinStand"] = stand.GetResult();
        public void SetDeckStand(UniTask<Sprite> stand) => Sprites["DeckStand"] = stand.GetResult();
    }
}
