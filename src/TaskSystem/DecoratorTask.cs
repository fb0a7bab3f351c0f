/*
 * Base for a task that wraps exactly one target task. Init must set the target before use and
 * throws on null. Updates go to the target with the decorator as upperTask, and ending, restarting
 * and despawning pass on to the target.
 */
using Utility.PoolSystem;

namespace Utility.TaskSystem
{
    public abstract class DecoratorTask : Task
    {
        public Task TargetTask { get; private set; }

        protected void Init(Task target)
        {
            TargetTask = target ?? throw new System.Exception("Target task cannot be null");
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            ((ITaskInternal)TargetTask).Despawn();
            // The reference is dropped so a pooled decorator does not hold a despawned task; Init
            // has to run again before reuse.
            TargetTask = null;
        }
        protected override void OnEnd()
        {
            base.OnEnd();

            // Only a target that is still alive is aborted; a target that has already finished is
            // left alone.
            if (TargetTask.IsAlive)
            {
                TargetTask.Abort();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            RestartTarget(TargetTask);
        }

        protected void UpdateTargetTask(UpdateContext context)
        {
            var ctxt = new UpdateContext
            {
                dt = context.dt,
                updater = context.updater,
                upperTask = this,
            };
            ((ITaskInternal)TargetTask).Update(ctxt);
        }
    }
}
