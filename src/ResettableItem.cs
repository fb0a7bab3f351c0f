/*
 * A pooled object that resets its [Reset] members and calls its [OnReset] methods through
 * ResetUtility, both when created and when despawned.
 */
using System.Linq.Expressions;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Utility.TextSystem;
using Utility.PoolSystem;

namespace Utility
{
    // 재사용된 경우 값을 리셋하는 오브젝트
    // OnDespawn 이후에 호출됨
    public class ResettableItem : DisposablePoolItem, IReset
    {
        public ResettableItem()
        {
            // A new instance starts from the same state as a reused one.
            Reset();
        }

        public void Reset()
        {
            ResetUtility.Reset(this);
        }

        // 재사용 이전에 호출됨
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Reset();
        }

        [OnReset]
        protected virtual void OnReset() { }
    }
}
