// Stand-in for the Unity engine (a host these machines lack): the drawing types. Nothing is
// rendered: Gizmos, Graphics and the editor's Handles.Label record each call in EngineHost so a
// caller can see what was drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Mesh : Object { }
    public class Material : Object { }
    public class MaterialPropertyBlock { }
    public class Camera : Behaviour { }
    public class LightProbeProxyVolume : Behaviour { }
    public class GUIStyle { }

    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) =>
            EngineHost.GizmoDraws.Add(new GizmoDraw("DrawLine", from, to, matrix));

        public static void DrawWireCube(Vector3 center, Vector3 size) =>
            EngineHost.GizmoDraws.Add(new GizmoDraw("DrawWireCube", center, size, matrix));
    }

    public static class Graphics
    {
        /// <summary>Records the call, with a copy of the first count matrices.</summary>
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices,
            int count, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows,
            int layer, Camera camera, LightProbeUsage lightProbeUsage, LightProbeProxyVolume lightProbeProxyVolume)
        {
            var drawn = new Matrix4x4[count];
            Array.Copy(matrices, drawn, count);
            EngineHost.InstancedDraws.Add(new InstancedDraw(mesh, submeshIndex, material, drawn, count, properties,
                castShadows, receiveShadows, layer, camera, lightProbeUsage, lightProbeProxyVolume));
        }
    }

    /// <summary>One Gizmos call: A and B are (from, to) for DrawLine and (center, size) for DrawWireCube,
    /// given in the space of Matrix, the Gizmos.matrix at the time of the call. A Handles.Label call
    /// has its position in A and its Text.</summary>
    public sealed record GizmoDraw(string Shape, Vector3 A, Vector3 B, Matrix4x4 Matrix, string Text = null);

    /// <summary>One Graphics.DrawMeshInstanced call; Matrices holds the Count instances drawn.</summary>
    public sealed record InstancedDraw(Mesh Mesh, int SubmeshIndex, Material Material, Matrix4x4[] Matrices,
        int Count, MaterialPropertyBlock Properties, ShadowCastingMode CastShadows, bool ReceiveShadows,
        int Layer, Camera Camera, LightProbeUsage LightProbeUsage, LightProbeProxyVolume LightProbeProxyVolume);
}

namespace UnityEditor
{
    using UnityEngine;

    public static class Handles
    {
        public static void Label(Vector3 position, string text, GUIStyle style) =>
            EngineHost.GizmoDraws.Add(new GizmoDraw("Label", position, default, Matrix4x4.identity, text));
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
}
