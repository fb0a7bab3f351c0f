// Stand-in for the Unity engine (a host these machines lack): Debug, Time, Application, Random
// and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Time
    {
        /// <summary>Seconds the current frame lasts; the host sets it for each frame.</summary>
        public static float deltaTime { get; set; }
    }

    public static class Application
    {
        /// <summary>True while the host plays the game; the host may set it false for edit mode.</summary>
        public static bool isPlaying { get; set; } = true;
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>Ends the process, as quitting a built player does.</summary>
        public static void Quit() => Environment.Exit(0);
    }

    public static class Random
    {
        /// <summary>A number in 0..1.</summary>
        public static float value => System.Random.Shared.NextSingle();
    }

    public static class Resources
    {
        // Placed by the host through EngineHost.PlaceResource.
        internal static readonly List<KeyValuePair<string, Object>> s_assets = new List<KeyValuePair<string, Object>>();

        /// <summary>Assets of type T placed at path or in the folder path and below; "" gives all.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Trim('/');
            var list = new List<T>();
            foreach (var pair in s_assets)
                if (pair.Value is T t && (path == "" || pair.Key == path || pair.Key.StartsWith(path + "/")))
                    list.Add(t);
            return list.ToArray();
        }
    }
}
