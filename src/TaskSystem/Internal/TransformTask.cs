/*
 * Tasks that move or turn a Unity Transform toward a target position over time. TransformTask
 * keeps a pooled reference to the transform and fails as soon as it no longer resolves to a live
 * object; otherwise it hands the transform to UpdateStep. TransformTargetTask refreshes the PosRef
 * target before each step and, through TryDone, decides whether reaching it ends the task or keeps
 * it tracking. The move and look bases step by speed times dt and clamp so they never pass the
 * target; the ConstSpeed classes supply a fixed speed.
 */
using UnityEngine;

namespace Utility.TaskSystem.Internal
{
    public abstract class TransformTask : Task
    {
        /// <summary>
        /// Wraps the transform so it can be read back each update; reset to default on despawn.
        /// </summary>
        protected Utility.PoolSystem.UnityPoolItemRef tRef;

        protected abstract void UpdateStep(UpdateContext context, Transform transform);

        protected void Init(Transform transform)
        {
            tRef = new Utility.PoolSystem.UnityPoolItemRef(transform);
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            tRef = default(Utility.PoolSystem.UnityPoolItemRef);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            var tf = tRef.Transform;
            // Unity's overloaded boolean check is false for a destroyed object as well as for
            // null, so a transform destroyed mid-task fails the task.
            if (!tf)
            {
                Fail();
                return;
            }
            UpdateStep(context, tf);
        }
    }

    public abstract class TransformTargetTask : TransformTask
    {
        protected PosRef target;
        /// <summary>
        /// When true, reaching the target does not end the task; it keeps following the target
        /// every tick.
        /// </summary>
        protected bool isEverContinuous;

        protected void Init(Transform transform, PosRef target, bool isEverContinuous)
        {
            Init(transform);
            this.target = target;
            this.isEverContinuous = isEverContinuous;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            // Refreshed first so UpdateStep uses this tick's position; the result is stored back
            // into the field.
            target = target.Update();
            base.OnUpdate(context);
        }

        /// <summary>
        /// Returns true when the task ended with success; in continuous mode it returns false and
        /// the task stays alive.
        /// </summary>
        protected bool TryDone()
        {
            if (!isEverContinuous)
            {
                Success();
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            isEverContinuous = false;
        }
    }

    public abstract class BaseMoveToTargetTask : TransformTargetTask
    {
        protected abstract float GetSpeed();

        protected override void UpdateStep(UpdateContext context, Transform transform)
        {
            var pos = transform.position;
            var targetPos = target.Pos;
            var dir = targetPos - pos;
            var normedDir = dir.normalized;
            var dis = Vector3.Distance(pos, targetPos);
            // Already on target: no move, only a possible finish.
            if (dis == 0)
            {
                TryDone();
                return;
            }
            var moveDistance = GetSpeed() * context.dt;
            // The step is clamped to the remaining distance so the transform lands on the target
            // instead of passing it, e.g. dis 0.3 with speed 2 and dt 0.5 gives step 1, clamped to
            // 0.3.
            if (moveDistance > dis)
            {
                moveDistance = dis;
            }
            pos += moveDistance * normedDir;
            transform.position = pos;

            // Remaining distance after the step, e.g. dis 5 with speed 2 and dt 0.5 moves 1 and
            // leaves 4; only a clamped step leaves exactly zero.
            dis -= moveDistance;
            if (dis == 0)
            {
                TryDone();
                return;
            }
        }
    }


    public class MoveToTargetTask_ConstSpeed : BaseMoveToTargetTask
    {
        /// <summary>
        /// Distance moved per unit of dt; reset to 0 on despawn.
        /// </summary>
        public float speed;

        public static MoveToTargetTask_ConstSpeed Spawn(Transform transform, PosRef target, bool isEverContinuous, float speed)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<MoveToTargetTask_ConstSpeed>(null);
            task.Init(transform, target, isEverContinuous);
            task.speed = speed;
            return task;
        }

        protected override float GetSpeed()
        {
            return speed;
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            speed = 0f;
        }
    }

    public abstract class BaseLookToTargetTask : TransformTargetTask
    {
        protected abstract float GetAngularSpeed();

        protected override void UpdateStep(UpdateContext context, Transform transform)
        {
            var dir = target.Pos - transform.position;
            // A zero direction has no look rotation, so coinciding positions count as done.
            if (dir == Vector3.zero)
            {
                TryDone();
                return;
            }
            var rot = transform.rotation;
            var targetRot = Quaternion.LookRotation(dir);
            // Angle in degrees between the current and the wanted rotation.
            var angle = Quaternion.Angle(rot, targetRot);
            if (angle == 0)
            {
                TryDone();
                return;
            }

            var rotateAngle = GetAngularSpeed() * context.dt;
            // RotateTowards turns at most rotateAngle degrees, so it never overshoots; e.g. 30
            // degrees left at 90 per second with dt 0.1 turns 9, leaving 21.
            var targetNextRot = Quaternion.RotateTowards(rot, targetRot, rotateAngle);
            transform.rotation = targetNextRot;

            // Finishes when this step covered the whole remaining angle.
            if (rotateAngle >= angle)
            {
                TryDone();
                return;
            }
        }
    }

    public class LookToTargetTask_ConstSpeed : BaseLookToTargetTask
    {
        /// <summary>
        /// Degrees turned per unit of dt; reset to 0 on despawn.
        /// </summary>
        public float angularSpeed;

        public static LookToTargetTask_ConstSpeed Spawn(Transform transform, PosRef target, bool isEverContinuous, float angularSpeed)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<LookToTargetTask_ConstSpeed>(null);
            task.Init(transform, target, isEverContinuous);
            task.angularSpeed = angularSpeed;
            return task;
        }

        protected override float GetAngularSpeed()
        {
            return angularSpeed;
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            angularSpeed = 0f;
        }
    }
}
