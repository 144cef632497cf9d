// Stand-in for the Godot 3 C# API (GodotSharp): resources, GD, OS, Vector2, attributes and enums. Not the engine:
// a PackedScene builds the node tree that the host registered for its path; any other resource is a blank
// placeholder. OS reads the settings GODOT_OS and GODOT_USER_DATA.
using System;
using System.Collections.Generic;
using System.IO;

namespace Godot
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.x * s, a.y * s);
        public override string ToString() => $"({x}, {y})";
    }

    public class Resource : Object { }
    public class AudioStream : Resource { }

    public class Animation : Resource
    {
        public float Length { get; set; } = 1;
        public bool Loop { get; set; }
    }

    public class PackedScene : Resource
    {
        /// <summary>What each scene holds, by resource path; the host fills it, as the engine would load .tscn files.</summary>
        public static readonly Dictionary<string, Func<Node>> Registered = new Dictionary<string, Func<Node>>();

        internal Func<Node> Build;

        public Node Instance() => Build();
    }

    public static class GD
    {
        public static T Load<T>(string path) where T : class
        {
            if (typeof(T) != typeof(PackedScene)) return (T)Activator.CreateInstance(typeof(T));
            if (PackedScene.Registered.TryGetValue(path, out Func<Node> build)) return new PackedScene { Build = build } as T;
            Print("ERROR: no scene registered at ", path);
            return null;
        }

        public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
    }

    public static class OS
    {
        public static string GetName() => Environment.GetEnvironmentVariable("GODOT_OS") ?? "X11";

        public static string GetUserDataDir() => Environment.GetEnvironmentVariable("GODOT_USER_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/godot/app_userdata/SpaceRider");
    }

    public class HTTPClient
    {
        public enum Method { Get, Head, Post, Put, Delete, Options, Trace, Connect, Patch }
    }

    public enum PropertyHint { None }

    public enum Error { Ok, Failed, InvalidParameter, Busy }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
    }

    [AttributeUsage(AttributeTargets.Delegate)]
    public class SignalAttribute : Attribute { }
}

namespace Godot.Collections
{
    public class Array : List<object> { }
}
