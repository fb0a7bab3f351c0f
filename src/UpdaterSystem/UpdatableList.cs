/*
 * A List of updatables that is itself updatable, so a group of targets can be driven as one entry.
 */
using System.Collections.Generic;

namespace Utility.UpdaterSystem
{
    public class UpdatableList<T> : List<T>, IUpdatable where T : class, IUpdatable
    {
        bool IUpdatable.KeepUpdate => true;
        float IUpdatable.TimeScale => 1;
        /// <summary>
        /// With no TimeData, UpdateTarget neither advances time nor calls OnStart for the list
        /// itself.
        /// </summary>
        TimeData IUpdatable.TimeData => null;

        void IUpdatable.OnStart(UpdateContext context)
        {
        }

        void IUpdatable.OnUpdate(UpdateContext context)
        {
            for (var index = 0; index < Count; index++)
            {
                context.Update(this[index]);
            }
        }
    }

    public class UpdatableList : UpdatableList<IUpdatable>
    {
    }
}
