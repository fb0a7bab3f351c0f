/*
 * Gives a pooled GameObject its own TaskUpdater. Awake finds or adds an UpdaterComponent and
 * registers the updater with it, a later spawn registers it again if it is missing, and despawn
 * clears the queued tasks.
 */
using UnityEngine;
using Utility.PoolSystem;
using Utility.UpdaterSystem;

namespace Utility.TaskSystem
{
    public class TaskUpdaterComponent : MonoBehaviour, IPoolItem
    {
        public TaskUpdater TaskUpdater { get; } = new TaskUpdater();

        private UpdaterComponent m_updaterComponent;

        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            // The UpdaterComponent drops its targets on despawn, so a respawned object registers
            // its task updater again.
            if (!m_updaterComponent.Updater.TargetList.Contains(TaskUpdater))
                m_updaterComponent.Updater.TargetList.Add(TaskUpdater);
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            // Despawns every queued task so that none of them carries over into the next spawn.
            TaskUpdater.Clear();
        }

        private void Awake()
        {
            m_updaterComponent = gameObject.GetOrAddComponent<UpdaterComponent>();

            m_updaterComponent.Updater.TargetList.Add(TaskUpdater);
        }
    }
}
