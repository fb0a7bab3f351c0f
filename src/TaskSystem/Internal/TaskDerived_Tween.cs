/*
 * Time-driven tweens that spread a total change over a duration. TweenTask advances Progress by
 * dt/duration each update, asks the progression model for the matching share of the change, and
 * passes that share to ApplyDeltaValue. Transform tweens fail once their transform is gone and
 * apply each share to local position, Euler angles or scale. TweenParam bundles the duration and
 * the model.
 */
using System;
using UnityEngine;
using Utility.Mathematics;
using Utility.PoolSystem;

namespace Utility.TaskSystem.Internal
{
	public struct TweenParam
	{
		public float duration;
		public ProgressionModel model;

		public TweenParam(float duration, ProgressionModel model)
		{
			this.duration = duration.NonNegative();
			// A null model falls back to linear, so the implicit conversion from a bare float
			// gives a linear tween.
			this.model = model ?? ProgressionModels.Linear;
		}

		public static implicit operator TweenParam(ValueTuple<float, ProgressionModel> tuple)
		{
			return new TweenParam(tuple.Item1, tuple.Item2);
		}

		public static implicit operator TweenParam(float duration)
		{
			return new TweenParam(duration, null);
		}
	}

	public abstract class TweenTask<T> : Task
	{
		protected ProgressionModel valueModel;
		protected float duration;
		protected T total;
		protected float totalY;

		protected abstract void ApplyDeltaValue(float dy);

		protected void Init(T totalValueChange, TweenParam tween)
		{
			total = totalValueChange;
			duration = tween.duration;
			valueModel = tween.model;
		}

		protected override void OnUpdate(UpdateContext context)
		{
			var dx = context.dt / duration;

			Progress += dx;     // 时间进度单调线性增长

			// 统计y值并应用变量
			var dy = Progress < 1f ? valueModel.GetDeltaValue(Progress, dx) : 1 - totalY;
			// Once Progress reaches 1, the last share is 1 - totalY, so the shares sum to exactly
			// 1 whatever the model returned before. Example: duration 1 and dt 0.4 give progress
			// 0.4, 0.8 and then 1.2, and that third step applies only the remainder. A zero
			// duration with a positive dt makes dx infinite, so the first update applies the whole
			// change and succeeds.
			totalY += dy;
			ApplyDeltaValue(dy);

			if (Progress >= 1f) Success();
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			valueModel = null;
			duration = 0;
			total = default;
		}

		protected override void OnReset()
		{
			base.OnReset();
			// totalY is cleared on reset rather than on despawn, so each run starts its running
			// sum from zero.
			totalY = 0;
		}
	}

	public abstract class TweenTransformTask<T> : TweenTask<T>
	{
		protected UnityPoolItemRef tRef;
		protected Transform Transform => tRef.Transform;

		protected void Init(Transform transform, T range, TweenParam tween)
		{
			tRef = new UnityPoolItemRef(transform);
			Init(range, tween);
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			tRef = default;
		}

		protected override void OnUpdate(UpdateContext context)
		{
			if (!Transform)
			{
				Fail();
				return;
			}

			base.OnUpdate(context);
		}
	}

	public class TweenTranslateTask : TweenTransformTask<Vector3>
	{
		public static TweenTranslateTask Spawn(Transform transform, Vector3 range, TweenParam tween)
		{
			var task = SimplePools.Spawn<TweenTranslateTask>();
			task.Init(transform, range, tween);
			return task;
		}

		protected override void ApplyDeltaValue(float dy)
		{
			var dVec = total * dy;
			// Deltas are added to the current local position rather than replacing it, so movement
			// from other sources on the same transform is kept.
			Transform.localPosition += dVec;
		}
	}

	public class TweenRotateTask : TweenTransformTask<Vector3>
	{
		public static TweenRotateTask Spawn(Transform transform, Vector3 range, TweenParam tween)
		{
			var task = SimplePools.Spawn<TweenRotateTask>();
			task.Init(transform, range, tween);
			return task;
		}

		protected override void ApplyDeltaValue(float dy)
		{
			var rotaDV = total * dy;
			Transform.localEulerAngles += rotaDV;
		}
	}

	public class TweenScaleTask : TweenTransformTask<Vector3>
	{
		public static TweenScaleTask Spawn(Transform transform, Vector3 range, TweenParam tween)
		{
			var task = SimplePools.Spawn<TweenScaleTask>();
			task.Init(transform, range, tween);
			return task;
		}

		protected override void ApplyDeltaValue(float dy)
		{
			// Scale is multiplicative: total holds per-axis factors, and each step multiplies by
			// factor^dy, so the steps compound to factor^1. Example: an x factor of 4 reached in
			// two steps of 0.5 gives 2 × 2 = 4.
			var scaleDVx = Mathf.Pow(total.x, dy);
			var scaleDVy = Mathf.Pow(total.y, dy);
			var scaleDVz = Mathf.Pow(total.z, dy);
			Transform.localScale = Transform.localScale.TermWiseMultiply(scaleDVx, scaleDVy, scaleDVz);
		}
	}
}
