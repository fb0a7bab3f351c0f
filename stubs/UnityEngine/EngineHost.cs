// Stand-in for the Unity engine (a host these machines lack): the host's part. A program or a
// test that plays the engine uses these to run frames, place Resources assets and read what
// was drawn. The real engine has no such class.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// One frame's Update: every live MonoBehaviour that is enabled, on an active GameObject
        /// and awake first gets Start (once, before its first Update), then each gets Update.
        /// Set Time.deltaTime before calling.
        /// </summary>
        public static void SendUpdate()
        {
            var behaviours = Object.Live<MonoBehaviour>();
            foreach (var mb in behaviours)
            {
                if (!Runs(mb) || mb.m_started) continue;
                mb.m_started = true;
                Object.SendMessage(mb, "Start");
            }
            foreach (var mb in behaviours)
                if (Runs(mb) && mb.m_started) Object.SendMessage(mb, "Update");
        }

        static bool Runs(MonoBehaviour mb) => mb && mb.m_awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>Places an asset where Resources.LoadAll finds it, at a path such as "Settings/Speed".</summary>
        public static void PlaceResource(string path, Object asset) =>
            Resources.s_assets.Add(new KeyValuePair<string, Object>(path.Trim('/'), asset));

        /// <summary>Removes every placed asset.</summary>
        public static void ClearResources() => Resources.s_assets.Clear();

        /// <summary>Each Graphics.DrawMeshInstanced call, in order; the host may Clear it.</summary>
        public static readonly List<InstancedDraw> InstancedDraws = new List<InstancedDraw>();

        /// <summary>Each Gizmos.DrawLine, DrawWireCube and Handles.Label call, in order; the host may Clear it.</summary>
        public static readonly List<GizmoDraw> GizmoDraws = new List<GizmoDraw>();
    }
}
