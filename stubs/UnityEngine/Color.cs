// Stand-in for the Unity engine (a host these machines lack): Color and ColorUtility.
namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class ColorUtility
    {
        /// <summary>Each channel is clamped to 0..1 and scaled to a byte: red gives "FF0000FF".</summary>
        public static string ToHtmlStringRGBA(Color color)
        {
            static string Hex(float c) => ((byte)System.MathF.Round(Mathf.Clamp01(c) * 255f)).ToString("X2");
            return Hex(color.r) + Hex(color.g) + Hex(color.b) + Hex(color.a);
        }
    }
}
