/*
 * Pooled tasks that steer a Transform toward a target position one update step at a time. The look
 * task turns about a fixed axis until the projected forward direction points at the target. The
 * pursue task turns toward the target within a cone and moves along its forward until it reaches a
 * stop sphere around the target. The abstract bases hold the per-step math and read speeds through
 * abstract getters. The concrete classes store those values, come from SimplePools via Spawn, and
 * clear them in OnDespawn so reused instances start clean.
 */
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.TaskSystem.Internal
{
	public abstract class BaseLookToTargetAroundAxisTask : TransformTargetTask
	{
		protected Vector3 rotateAxis;

		protected abstract float GetAngularSpeed();

		protected void Init(Transform transform, PosRef target, bool isEverContinuous, Vector3 rotateAxis)
		{
			Init(transform, target, isEverContinuous);
			this.rotateAxis = rotateAxis;
		}

		protected override void UpdateStep(UpdateContext context, Transform transform)
		{
			// Both directions are projected onto the plane perpendicular to rotateAxis and
			// normalized; a vector parallel to the axis projects to zero, which the check below
			// treats as nothing left to turn.
			var curDir = Vector3.ProjectOnPlane(transform.forward, rotateAxis).normalized;
			var targetDir = Vector3.ProjectOnPlane(target.Pos - transform.position, rotateAxis).normalized;

			// 如果目标就在自身方向上或者完全向上（不可计算叉积），就直接完成这个Task。
			if (targetDir == Vector3.zero || curDir == Vector3.zero || targetDir == curDir)
			{
				TryDone();
				return;
			}

			var angle = Vector3.Angle(curDir, targetDir);
			var maxDegreesDelta = GetAngularSpeed() * context.dt;
			var dir = Vector3.Cross(curDir, targetDir);
			// The sign of the cross product along the axis picks the turning direction, and the
			// step is clamped to the remaining angle. Example: 30 degrees remaining at 90 deg/s
			// and dt 0.1 turns 9 degrees; with dt 0.5 the 45-degree step is clamped to 30 and the
			// task completes.
			var rotation = Quaternion.AngleAxis((Vector3.Dot(dir, rotateAxis) > 0 ? 1 : -1) * (maxDegreesDelta > angle ? angle : maxDegreesDelta), rotateAxis);
			// Multiplying on the left applies the rotation about the axis in world space.
			transform.rotation = rotation * transform.rotation;

			// 如果下一个角度步长超出了当前目标位置的位置就完成这个Task
			if (maxDegreesDelta >= angle)
			{
				TryDone();
				return;
			}
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			rotateAxis = default;
		}
	}

	public class LookToTargetAroundAxisTask_ConstSpeed : BaseLookToTargetAroundAxisTask
	{
		protected float angularSpeed;

		public static LookToTargetAroundAxisTask_ConstSpeed Spawn(Transform transform, PosRef target, bool isEverContinuous, Vector3 rotateAxis, float angularSpeed)
		{
			var task = SimplePools.Spawn<LookToTargetAroundAxisTask_ConstSpeed>();
			task.Init(transform, target, isEverContinuous, rotateAxis);
			task.angularSpeed = angularSpeed;
			return task;
		}

		protected override float GetAngularSpeed()
		{
			return angularSpeed;
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			angularSpeed = 0;
		}
	}

	public abstract class BasePursueTargetTask : TransformTargetTask
	{
		protected abstract float GetSpeed();
		protected abstract float GetAngularSpeed();
		protected abstract float GetStopDistance();
		protected abstract float GetMaxPursueAngle();

		protected override void UpdateStep(UpdateContext context, Transform transform)
		{
			var ownPos = transform.position;
			var targetPos = target.Pos;
			var dVec = targetPos - ownPos;   // 指向目标的方向向量

			// 如果已经很接近目标了直接完成任务
			var stopDistance = GetStopDistance();
			if (dVec.magnitude <= stopDistance)
			{
				TryDone();
				return;
			}

			// 旋转朝向
			var angle = Vector3.Angle(transform.forward, dVec);
			// Outside the pursue angle the task keeps moving straight ahead without turning.
			if (angle <= GetMaxPursueAngle())
			{
				var maxDegreesDelta = GetAngularSpeed() * context.dt;
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dVec), maxDegreesDelta);
			}

			var pursueDir = transform.forward;       // 向目标方向移动
			var moveLength = GetSpeed() * context.dt;
			var stopSphere = new Sphere(targetPos, stopDistance);
			// The forward vector has unit length, so t acts as a distance along this ray. Example:
			// speed 10 and dt 0.1 give a 1-unit step, and if the ray enters the stop sphere at t =
			// 0.6 the transform moves 0.6 and the task finishes. A ray that misses the sphere
			// moves the full step.
			var ray = new Ray(ownPos, pursueDir);

			// 如果下一个路程超出了当前目标球体的范围就把位置移动到球面然后完成任务
			if (stopSphere.RayCast(ray, out var t) && moveLength >= t)
			{
				transform.position += pursueDir * t;
				TryDone();
				return;
			}

			transform.position += pursueDir * moveLength;
		}
	}

	public class PursueTargetTask_Simple : BasePursueTargetTask
	{
		float speed;
		float angularSpeed;
		float stopDistance;
		float maxPursueAngle;

		public static PursueTargetTask_Simple Spawn(Transform transform, PosRef target, bool isEverContinuous, float speed, float angularSpeed, float stopDistance, float maxPursueAngle)
		{
			var task = SimplePools.Spawn<PursueTargetTask_Simple>();
			task.Init(transform, target, isEverContinuous);
			task.speed = speed;
			task.angularSpeed = angularSpeed;
			task.stopDistance = stopDistance;
			task.maxPursueAngle = maxPursueAngle;
			return task;
		}

		protected override float GetSpeed() => speed;

		protected override float GetAngularSpeed() => angularSpeed;

		protected override float GetStopDistance() => stopDistance;

		protected override float GetMaxPursueAngle() => maxPursueAngle;

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			speed = 0;
			angularSpeed = 0;
			stopDistance = 0;
			maxPursueAngle = 0;
		}
	}
}
