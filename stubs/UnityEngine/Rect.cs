// Stand-in for the Unity engine (a host these machines lack): Rect. As in the engine, the
// width and height may be negative, so xMax may be less than xMin.
namespace UnityEngine
{
    public struct Rect
    {
        float m_x, m_y, m_width, m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x; m_y = y; m_width = width; m_height = height;
        }

        public float x { get => m_x; set => m_x = value; }
        public float y { get => m_y; set => m_y = value; }
        public float width { get => m_width; set => m_width = value; }
        public float height { get => m_height; set => m_height = value; }

        public float xMin => m_x;
        public float yMin => m_y;
        public float xMax => m_x + m_width;
        public float yMax => m_y + m_height;
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 center => new Vector2(m_x + m_width / 2f, m_y + m_height / 2f);

        public override string ToString() => $"(x:{m_x:F2}, y:{m_y:F2}, width:{m_width:F2}, height:{m_height:F2})";
    }
}
