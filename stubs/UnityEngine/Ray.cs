// Stand-in for the Unity engine (a host these machines lack): Ray and Ray2D. The constructor
// normalises the direction, as the engine does.
namespace UnityEngine
{
    public struct Ray
    {
        readonly Vector3 m_origin, m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin => m_origin;
        public Vector3 direction => m_direction;
    }

    public struct Ray2D
    {
        readonly Vector2 m_origin, m_direction;

        public Ray2D(Vector2 origin, Vector2 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector2 origin => m_origin;
        public Vector2 direction => m_direction;
    }
}
