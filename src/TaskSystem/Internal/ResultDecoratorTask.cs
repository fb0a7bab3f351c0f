/*
 * Decorators that run a target to its end and then replace its result. ResultDecoratorTask updates
 * the target, mirrors its progress and passes its final status to OnTargetEnd. InvertResultTask
 * turns failure into success, and ConstantResultTask ends with a fixed outcome.
 */
namespace Utility.TaskSystem.Internal
{
    public abstract class ResultDecoratorTask : DecoratorTask
    {
        protected override void OnUpdate(UpdateContext context)
        {
            UpdateTargetTask(context);
            // Progress is copied from the target on every tick, including the tick it ends.
            Progress = TargetTask.Progress;
            if (TargetTask.IsEnd)
            {
                OnTargetEnd(TargetTask.Status);
            }
        }

        protected abstract void OnTargetEnd(TaskStatus targetStatus);
    }

    public class InvertResultTask : ResultDecoratorTask
    {
        public static InvertResultTask Spawn(Task target)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<InvertResultTask>(null);
            task.Init(target);
            return task;
        }

        /// <summary>
        /// Other end states, such as aborted or error, fail this task.
        /// </summary>
        protected override void OnTargetEnd(TaskStatus targetStatus)
        {
            switch (targetStatus)
            {
                case TaskStatus.Failed:
                    // Only Failed maps to success; a target that succeeds falls to the default
                    // branch and fails this task.
                    Success();
                    break;
                default:
                    Fail();
                    break;
            }
        }
    }

    public class ConstantResultTask : ResultDecoratorTask
    {
        /// <summary>
        /// Defaults to true; OnDespawn restores true so a pooled instance starts like a new one.
        /// </summary>
        private bool alwaysSuccess = true;

        public static ConstantResultTask Spawn(Task target, bool alwaysSuccess)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<ConstantResultTask>(null);
            task.Init(target);
            task.alwaysSuccess = alwaysSuccess;
            return task;
        }

        protected override void OnTargetEnd(TaskStatus targetStatus)
        {
            // The target's status is ignored; e.g. a target that ends in error still makes this
            // task succeed when alwaysSuccess is true.
            if (alwaysSuccess)
            {
                Success();
            }
            else
            {
                Fail();
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            alwaysSuccess = true;
        }
    }
}
