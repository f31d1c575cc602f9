// Stand-in for the Unity engine: only the members the plugin and the sideloader call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum FilterMode { Point, Bilinear }
    public enum SpriteMeshType { FullRect, Tight }

    public class Object
    {
        /// <summary>The objects kept across scene loads.</summary>
        public static readonly List<Object> KeptAcrossScenes = new();
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }
        public static void DontDestroyOnLoad(Object target) => KeptAcrossScenes.Add(target);

        /// <summary>Like Unity, destroying a component or its object calls OnDestroy by name.</summary>
        public static void Destroy(Object obj)
        {
            KeptAcrossScenes.Remove(obj);
            foreach (var component in obj is GameObject gameObject ? gameObject.components : new() { (MonoBehaviour)obj })
                Call(component, "OnDestroy");
        }

        internal static void Call(MonoBehaviour component, string message) =>
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<MonoBehaviour> components = new();
        public GameObject(string name) => this.name = name;

        /// <summary>Like Unity, adding a component calls its Awake by name.</summary>
        public MonoBehaviour AddComponent(Type componentType)
        {
            var component = (MonoBehaviour)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake");
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public record struct Vector2(float x, float y);
    public struct Rect { }

    public class Sprite : Object
    {
        public float pixelsPerUnit { get; }
        public int width { get; }
        public int height { get; }

        /// <summary>Width and height come from the PNG header.</summary>
        public Sprite(string name, float pixelsPerUnit, byte[] png)
        {
            this.name = name;
            this.pixelsPerUnit = pixelsPerUnit;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { R8G8B8A8_SRGB }
}
