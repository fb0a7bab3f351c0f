/*
 * Internal task controls: abort, despawn, and per-update stepping with an update context.
 */
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.TaskSystem
{
    public interface ITaskInternal
    {
        void Abort();

        void Despawn();

        void Update(Task.UpdateContext context);
    }
}
