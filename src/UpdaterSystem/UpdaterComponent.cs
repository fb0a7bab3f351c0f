/*
 * Drives one Updater each Unity frame with Time.deltaTime, which already includes Unity's time
 * scale, and clears the Updater when it is despawned back into a pool.
 */
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.UpdaterSystem
{
    public class UpdaterComponent : MonoBehaviour, IPoolItem
    {
        public Updater Updater { get; } = new Updater();
        
        void IPoolItem.OnSpawn(PoolEventContext context)
        {
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            Updater.Clear();
        }

        private void Update()
        {
            Updater.Update(Time.deltaTime);
        }
    }
}
