using Utility.PoolSystem;
using UnityEngine;

namespace Utility
{
    // Spawn 된 사물의 위치를 참조할 때 사용
    // 참조에 실패했을 경우 마지막으로 참조에 성공한 위치를 반환
    public readonly struct PosRef
    {
        private readonly UnityPoolItemRef m_rootRef;
        private readonly Transform m_transform;
        private readonly Vector3 m_pos;

        // 기본은 pos만
        public PosRef(Vector3 pos)
        {
            m_rootRef = default;
            m_transform = null;
            m_pos = pos;
        }

        // transform이 null이면 rootObj의 transform을 사용
        public PosRef(Transform rootObj, Transform transform = null)
        {
            // Assigns every readonly field first, so a null or destroyed root yields a zero
            // position with no transform.
            this = default;
            if (rootObj)
            {
                m_rootRef = new UnityPoolItemRef(rootObj);
                // Validity is tracked only for the root. A separate transform is read through the
                // root's reference.
                m_transform = transform ? transform : rootObj;
                m_pos = m_transform.position;
            }
        }

        public PosRef(Component rootObj, Transform transform = null) : this(rootObj ? rootObj.transform : null, transform) { }
        public PosRef(GameObject rootObj, Transform transform = null) : this(rootObj ? rootObj.transform : null, transform) { }

        public PosRef(PosRef source)
        {
            // When the root is no longer valid, the position captured at the last construction or
            // Update is carried over as the fallback.
            if (source.m_rootRef.IsValid)
            {
                m_rootRef = source.m_rootRef;
                m_transform = source.m_transform;
                m_pos = m_transform.position;
            }
            else
            {
                m_rootRef = default;
                m_transform = null;
                m_pos = source.Pos;
            }
        }

        // 위치 데이터를 갱신
        public PosRef Update()
        {
            // PosRef is a readonly value, so the caller must store the returned copy to keep the
            // refreshed fallback position.
            return new PosRef(this);
        }
        
        #region Getter

        // Pos를 구하는 방식
        // (1) Root에 문제가 없으면 root의 Transform의 Pos 사용
        // (2) Root에 문제가 있으면 마지막으로 갱신했을 때 만들어진 Pos를 사용
        public Vector3 Pos
        {
            get
            {
                if (!m_rootRef.IsValid) return m_pos;
                return m_transform.position;
            }
        }

        // Root에 문제가 없으면 적절한 Transform을 반환
        // 문제가 있으면 null을 반환
        public Transform Transform => m_rootRef.IsValid == false ? null : m_transform;
        #endregion

        #region Implicit Constructors

        public static implicit operator PosRef(Transform t) => new PosRef(t);
        public static implicit operator PosRef(Component c) => new PosRef(c);
        public static implicit operator PosRef(GameObject go) => new PosRef(go);
        /// <summary>
        /// A plain position never has a Transform, and Pos always returns this value.
        /// </summary>
        public static implicit operator PosRef(Vector3 pos) => new PosRef(pos);
        
        #endregion
    }
}
