/*
 * Static factory front for the task system. Each method spawns one internal task type through its
 * Spawn method and returns it as Task, CompositeTask or DecoratorTask. The caller hands the result
 * to a TaskUpdater or nests it in another task; none of these methods adds it to an updater.
 * Composite factories spawn an empty composite and fill it through the private Init overloads,
 * decorators wrap a single target, and the TransformTarget and Tween groups drive a
 * UnityEngine.Transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utility.TaskSystem.Internal;

namespace Utility.TaskSystem
{
    public static class Tasks
    {
        /// <summary>
        /// Passes the getter itself, not an IEnumerator, to RepeatableCoroutineTask.Spawn, and the
        /// getter is not invoked here. TaskUpdater.AddNew comes through this method.
        /// </summary>
        public static CoroutineTask New(Func<IEnumerator> coFuncGetter)
        {
            return RepeatableCoroutineTask.Spawn(coFuncGetter);
        }

        /// <summary>
        /// frames defaults to 1 and goes to WaitFramesTask.Spawn unchecked, so a zero or negative
        /// count reaches it as given.
        /// </summary>
        public static Task WaitFrame(int frames = 1)
        {
            return WaitFramesTask.Spawn(frames);
        }

        /// <summary>
        /// WaitUntil and WaitWhile share WaitOnConditionTask and differ only in the flag: false
        /// here, true in WaitWhile. The condition delegate is passed on, not evaluated here.
        /// </summary>
        public static Task WaitUntil(Func<bool> condition)
        {
            return WaitOnConditionTask.Spawn(condition, false);
        }

        /// <summary>
        /// The flag is true here. What each flag value does is decided inside WaitOnConditionTask.
        /// </summary>
        public static Task WaitWhile(Func<bool> condition)
        {
            return WaitOnConditionTask.Spawn(condition, true);
        }

        /// <summary>
        /// t is passed on unchecked, and how it is measured against the update dt is decided inside
        /// WaitTimeTask.
        /// </summary>
        public static Task WaitTime(float t)
        {
            return WaitTimeTask.Spawn(t);
        }

        /// <summary>
        /// The target is passed by reference to WaitTaskDoneTask. This factory does not add the
        /// target to an updater and does not check it for null.
        /// </summary>
        public static Task WaitTaskDone(Task targetTask)
        {
            return WaitTaskDoneTask.Spawn(targetTask);
        }

        /// <summary>
        /// Composite factories come in nine families, one per internal composite type. Each family
        /// has the same seven overloads: empty, one to four fixed tasks, IEnumerable&lt;Task&gt;
        /// and params Task[]. Every non-empty overload spawns the composite first, then adds the
        /// children through Init.
        /// </summary>
        public static class Composite
        {
            #region Init

            /// <summary>
            /// Each Init overload adds children in argument order, t0 first. A null argument goes
            /// to CompositeTask.Add as it is, so Add decides how null is handled.
            /// </summary>
            static void Init(CompositeTask composite, Task t0)
            {
                composite.Add(t0);
            }

            static void Init(CompositeTask composite, Task t0, Task t1)
            {
                composite.Add(t0);
                composite.Add(t1);
            }

            /// <summary>
            /// Example: Init(c, a, b, c2) calls Add three times, and the composite ends up with
            /// children a, b, c2 in that order.
            /// </summary>
            static void Init(CompositeTask composite, Task t0, Task t1, Task t2)
            {
                composite.Add(t0);
                composite.Add(t1);
                composite.Add(t2);
            }

            /// <summary>
            /// Calls with up to four tasks bind to these fixed-arity overloads, which C# prefers
            /// over the expanded params form, so no params array is built for them.
            /// </summary>
            static void Init(CompositeTask composite, Task t0, Task t1, Task t2, Task t3)
            {
                composite.Add(t0);
                composite.Add(t1);
                composite.Add(t2);
                composite.Add(t3);
            }

            /// <summary>
            /// Reached for five or more loose tasks or for an explicit Task[]. A null array throws
            /// NullReferenceException on tasks.Length, and an empty array adds nothing.
            /// </summary>
            static void Init(CompositeTask composite, params Task[] tasks)
            {
                for (int i = 0; i < tasks.Length; ++i)
                {
                    composite.Add(tasks[i]);
                }
            }

            /// <summary>
            /// Lists such as List&lt;Task&gt; pass the IList&lt;Task&gt; test and are walked by
            /// index. Any other sequence is enumerated once with foreach. Example: a
            /// HashSet&lt;Task&gt; of three tasks goes through foreach and adds three children in
            /// the set's enumeration order. A null sequence fails the test and throws in foreach.
            /// </summary>
            static void Init(CompositeTask composite, IEnumerable<Task> tasks)
            {
                if (tasks is IList<Task> list)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        composite.Add(list[i]);
                    }
                }
                else
                {
                    foreach (var task in tasks)
                    {
                        composite.Add(task);
                    }
                }
            }
            #endregion
            #region Parallel_AnyFailure

            /// <summary>
            /// With no argument, this overload wins over the params one and returns an empty
            /// ParallelTask. Children can still be added later through the same Add that Init uses.
            /// </summary>
            public static CompositeTask Parallel()
            {
                return ParallelTask.Spawn();
            }

            public static CompositeTask Parallel(Task t0)
            {
                var task = ParallelTask.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask Parallel(Task t0, Task t1)
            {
                var task = ParallelTask.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask Parallel(Task t0, Task t1, Task t2)
            {
                var task = ParallelTask.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Four tasks is the last fixed arity. A fifth task moves the call to the params
            /// overload below.
            /// </summary>
            public static CompositeTask Parallel(Task t0, Task t1, Task t2, Task t3)
            {
                var task = ParallelTask.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }

            /// <summary>
            /// Overload resolution picks this form for a List&lt;Task&gt; argument. A Task[]
            /// argument instead goes to the params form, because an array matches Task[] exactly.
            /// </summary>
            public static CompositeTask Parallel(IEnumerable<Task> tasks)
            {
                var task = ParallelTask.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask Parallel(params Task[] tasks)
            {
                var task = ParallelTask.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region Parallel_AllSuccess

            /// <summary>
            /// Same seven-overload layout as Parallel, but every overload spawns
            /// ParallelTask_AllSuccess. The factory adds nothing beyond the choice of type.
            /// </summary>
            public static CompositeTask Parallel_AllSuccess()
            {
                return ParallelTask_AllSuccess.Spawn();
            }

            public static CompositeTask Parallel_AllSuccess(Task t0)
            {
                var task = ParallelTask_AllSuccess.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask Parallel_AllSuccess(Task t0, Task t1)
            {
                var task = ParallelTask_AllSuccess.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask Parallel_AllSuccess(Task t0, Task t1, Task t2)
            {
                var task = ParallelTask_AllSuccess.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// As in every family, the composite is spawned before Init runs, so children are added
            /// to a live composite one at a time.
            /// </summary>
            public static CompositeTask Parallel_AllSuccess(Task t0, Task t1, Task t2, Task t3)
            {
                var task = ParallelTask_AllSuccess.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }

            public static CompositeTask Parallel_AllSuccess(IEnumerable<Task> tasks)
            {
                var task = ParallelTask_AllSuccess.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask Parallel_AllSuccess(params Task[] tasks)
            {
                var task = ParallelTask_AllSuccess.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region Parallel_AnySuccess

            /// <summary>
            /// Mirrors the layout above with ParallelTask_AnySuccess. Everything about the result
            /// is handled inside that type.
            /// </summary>
            public static CompositeTask Parallel_AnySuccess()
            {
                return ParallelTask_AnySuccess.Spawn();
            }

            public static CompositeTask Parallel_AnySuccess(Task t0)
            {
                var task = ParallelTask_AnySuccess.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask Parallel_AnySuccess(Task t0, Task t1)
            {
                var task = ParallelTask_AnySuccess.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask Parallel_AnySuccess(Task t0, Task t1, Task t2)
            {
                var task = ParallelTask_AnySuccess.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Same four-task pattern: spawn, then add t0 to t3 in order.
            /// </summary>
            public static CompositeTask Parallel_AnySuccess(Task t0, Task t1, Task t2, Task t3)
            {
                var task = ParallelTask_AnySuccess.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }

            public static CompositeTask Parallel_AnySuccess(IEnumerable<Task> tasks)
            {
                var task = ParallelTask_AnySuccess.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask Parallel_AnySuccess(params Task[] tasks)
            {
                var task = ParallelTask_AnySuccess.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion

            #region Sequential_AnyFailure

            /// <summary>
            /// Sequential overloads spawn SequentialTask. Because Init adds in argument order,
            /// Sequential(a, b, c) holds its children as a, b, c.
            /// </summary>
            public static CompositeTask Sequential()
            {
                return SequentialTask.Spawn();
            }

            /// <summary>
            /// A single child is still wrapped in a new composite, not returned directly.
            /// </summary>
            public static CompositeTask Sequential(Task t0)
            {
                var task = SequentialTask.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask Sequential(Task t0, Task t1)
            {
                var task = SequentialTask.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask Sequential(Task t0, Task t1, Task t2)
            {
                var task = SequentialTask.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Reordering these arguments changes the order in which the children are added.
            /// </summary>
            public static CompositeTask Sequential(Task t0, Task t1, Task t2, Task t3)
            {
                var task = SequentialTask.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }

            public static CompositeTask Sequential(IEnumerable<Task> tasks)
            {
                var task = SequentialTask.Spawn();
                Init(task, tasks);
                return task;
            }

            /// <summary>
            /// Sequential(a, b, c, d, e) lands here: five tasks exceed the fixed overloads, so C#
            /// builds a five-element array and Init adds a through e.
            /// </summary>
            public static CompositeTask Sequential(params Task[] tasks)
            {
                var task = SequentialTask.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region Sequential_AllSuccess

            /// <summary>
            /// Spawns SequentialTask_AllSuccess. Child order follows the arguments, as it does for
            /// Sequential.
            /// </summary>
            public static CompositeTask Sequential_AllSuccess()
            {
                return SequentialTask_AllSuccess.Spawn();
            }

            public static CompositeTask Sequential_AllSuccess(Task t0)
            {
                var task = SequentialTask_AllSuccess.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask Sequential_AllSuccess(Task t0, Task t1)
            {
                var task = SequentialTask_AllSuccess.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask Sequential_AllSuccess(Task t0, Task t1, Task t2)
            {
                var task = SequentialTask_AllSuccess.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// The fixed overloads in this family follow the same spawn-then-Init pattern.
            /// </summary>
            public static CompositeTask Sequential_AllSuccess(Task t0, Task t1, Task t2, Task t3)
            {
                var task = SequentialTask_AllSuccess.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }
            /// <summary>
            /// As with the other IEnumerable forms, a sequence that is not an IList&lt;Task&gt; is
            /// enumerated exactly once, when Init runs.
            /// </summary>
            public static CompositeTask Sequential_AllSuccess(IEnumerable<Task> tasks)
            {
                var task = SequentialTask_AllSuccess.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask Sequential_AllSuccess(params Task[] tasks)
            {
                var task = SequentialTask_AllSuccess.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region Sequential_AnySuccess

            /// <summary>
            /// Spawns SequentialTask_AnySuccess. The overload set matches the other sequential
            /// families.
            /// </summary>
            public static CompositeTask Sequential_AnySuccess()
            {
                return SequentialTask_AnySuccess.Spawn();
            }

            public static CompositeTask Sequential_AnySuccess(Task t0)
            {
                var task = SequentialTask_AnySuccess.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask Sequential_AnySuccess(Task t0, Task t1)
            {
                var task = SequentialTask_AnySuccess.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask Sequential_AnySuccess(Task t0, Task t1, Task t2)
            {
                var task = SequentialTask_AnySuccess.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Four fixed tasks, added t0 first.
            /// </summary>
            public static CompositeTask Sequential_AnySuccess(Task t0, Task t1, Task t2, Task t3)
            {
                var task = SequentialTask_AnySuccess.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }
            /// <summary>
            /// A null IEnumerable&lt;Task&gt; variable reaches Init's foreach and throws
            /// NullReferenceException. A bare null literal binds to the params overload instead,
            /// which throws on tasks.Length.
            /// </summary>
            public static CompositeTask Sequential_AnySuccess(IEnumerable<Task> tasks)
            {
                var task = SequentialTask_AnySuccess.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask Sequential_AnySuccess(params Task[] tasks)
            {
                var task = SequentialTask_AnySuccess.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region RandomSequential_AnyFailure

            /// <summary>
            /// Spawns RandomSequentialTask. Init still adds children in argument order, and any
            /// reordering is left to that type.
            /// </summary>
            public static CompositeTask RandomSequential()
            {
                return RandomSequentialTask.Spawn();
            }

            public static CompositeTask RandomSequential(Task t0)
            {
                var task = RandomSequentialTask.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask RandomSequential(Task t0, Task t1)
            {
                var task = RandomSequentialTask.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask RandomSequential(Task t0, Task t1, Task t2)
            {
                var task = RandomSequentialTask.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Argument order fixes only the order of Add calls here.
            /// </summary>
            public static CompositeTask RandomSequential(Task t0, Task t1, Task t2, Task t3)
            {
                var task = RandomSequentialTask.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }

            public static CompositeTask RandomSequential(IEnumerable<Task> tasks)
            {
                var task = RandomSequentialTask.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask RandomSequential(params Task[] tasks)
            {
                var task = RandomSequentialTask.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region RandomSequential_AllSuccess

            /// <summary>
            /// Spawns RandomSequentialTask_AllSuccess, with the same overload set as the other
            /// families.
            /// </summary>
            public static CompositeTask RandomSequential_AllSuccess()
            {
                return RandomSequentialTask_AllSuccess.Spawn();
            }

            public static CompositeTask RandomSequential_AllSuccess(Task t0)
            {
                var task = RandomSequentialTask_AllSuccess.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask RandomSequential_AllSuccess(Task t0, Task t1)
            {
                var task = RandomSequentialTask_AllSuccess.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask RandomSequential_AllSuccess(Task t0, Task t1, Task t2)
            {
                var task = RandomSequentialTask_AllSuccess.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Same spawn-then-Init pattern with four fixed tasks.
            /// </summary>
            public static CompositeTask RandomSequential_AllSuccess(Task t0, Task t1, Task t2, Task t3)
            {
                var task = RandomSequentialTask_AllSuccess.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }

            public static CompositeTask RandomSequential_AllSuccess(IEnumerable<Task> tasks)
            {
                var task = RandomSequentialTask_AllSuccess.Spawn();
                Init(task, tasks);
                return task;
            }

            public static CompositeTask RandomSequential_AllSuccess(params Task[] tasks)
            {
                var task = RandomSequentialTask_AllSuccess.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
            #region RandomSequential_AnySuccess

            /// <summary>
            /// Spawns RandomSequentialTask_AnySuccess. This is the last composite family, and its
            /// overloads match the eight above.
            /// </summary>
            public static CompositeTask RandomSequential_AnySuccess()
            {
                return RandomSequentialTask_AnySuccess.Spawn();
            }

            public static CompositeTask RandomSequential_AnySuccess(Task t0)
            {
                var task = RandomSequentialTask_AnySuccess.Spawn();
                Init(task, t0);
                return task;
            }

            public static CompositeTask RandomSequential_AnySuccess(Task t0, Task t1)
            {
                var task = RandomSequentialTask_AnySuccess.Spawn();
                Init(task, t0, t1);
                return task;
            }

            public static CompositeTask RandomSequential_AnySuccess(Task t0, Task t1, Task t2)
            {
                var task = RandomSequentialTask_AnySuccess.Spawn();
                Init(task, t0, t1, t2);
                return task;
            }

            /// <summary>
            /// Four fixed tasks, added in argument order.
            /// </summary>
            public static CompositeTask RandomSequential_AnySuccess(Task t0, Task t1, Task t2, Task t3)
            {
                var task = RandomSequentialTask_AnySuccess.Spawn();
                Init(task, t0, t1, t2, t3);
                return task;
            }
            public static CompositeTask RandomSequential_AnySuccess(IEnumerable<Task> tasks)
            {
                var task = RandomSequentialTask_AnySuccess.Spawn();
                Init(task, tasks);
                return task;
            }

            /// <summary>
            /// The params form handles five or more tasks or an explicit Task[]. As elsewhere, an
            /// empty array yields a composite with no children.
            /// </summary>
            public static CompositeTask RandomSequential_AnySuccess(params Task[] tasks)
            {
                var task = RandomSequentialTask_AnySuccess.Spawn();
                Init(task, tasks);
                return task;
            }
            #endregion
        }

        /// <summary>
        /// Each decorator factory wraps one target task. Paired methods share an internal type and
        /// differ only in a bool handed to Spawn, so the behaviour for each flag value lives in
        /// that type.
        /// </summary>
        public static class Decorator
        {
            /// <summary>
            /// stopAsSuccess defaults to false. timeLimit and target are passed on unchecked.
            /// </summary>
            public static DecoratorTask TimeLimit(Task target, float timeLimit, bool stopAsSuccess = false)
            {
                return TimeLimitTask.Spawn(target, timeLimit, stopAsSuccess);
            }

            /// <summary>
            /// StopIf passes true as the third Spawn argument and StopIfNot passes false. In both,
            /// stopAsSuccess is forwarded as the fourth argument.
            /// </summary>
            public static DecoratorTask StopIf(Task target, Func<bool> condition, bool stopAsSuccess = false)
            {
                return StopIfTask.Spawn(target, condition, true, stopAsSuccess);
            }

            /// <summary>
            /// Apart from the third argument, this spawns exactly what StopIf spawns.
            /// </summary>
            public static DecoratorTask StopIfNot(Task target, Func<bool> condition, bool stopAsSuccess = false)
            {
                return StopIfTask.Spawn(target, condition, false, stopAsSuccess);
            }

            /// <summary>
            /// delay is forwarded unchanged. Unlike TimeLimit, there is no stopAsSuccess option.
            /// </summary>
            public static DecoratorTask DelayStart(Task target, float delay)
            {
                return DelayStartTask.Spawn(target, delay);
            }

            /// <summary>
            /// StartUntil passes true and StartUntilNot passes false to StartUntilTask.Spawn, along
            /// with the same condition delegate.
            /// </summary>
            public static DecoratorTask StartUntil(Task target, Func<bool> condition)
            {
                return StartUntilTask.Spawn(target, condition, true);
            }

            public static DecoratorTask StartUntilNot(Task target, Func<bool> condition)
            {
                return StartUntilTask.Spawn(target, condition, false);
            }

            /// <summary>
            /// Only the target is passed; InvertResultTask takes no options.
            /// </summary>
            public static DecoratorTask InvertResult(Task target)
            {
                return InvertResultTask.Spawn(target);
            }

            /// <summary>
            /// AlwaysSuccess and AlwaysFail share ConstantResultTask, passing true and false
            /// respectively as its second argument.
            /// </summary>
            public static DecoratorTask AlwaysSuccess(Task target)
            {
               return ConstantResultTask.Spawn(target, true);
            }

            public static DecoratorTask AlwaysFail(Task target)
            {
                return ConstantResultTask.Spawn(target, false);
            }

            /// <summary>
            /// count goes to RepeatTask.Spawn unchecked, so zero or negative values reach it as
            /// given.
            /// </summary>
            public static DecoratorTask Repeat(Task target, int count)
            {
                return RepeatTask.Spawn(target, count);
            }

            /// <summary>
            /// RepeatUntil passes false and RepeatWhile passes true, the same pairing that
            /// WaitUntil and WaitWhile use with WaitOnConditionTask.
            /// </summary>
            public static DecoratorTask RepeatUntil(Task target, Func<bool> condition)
            {
                return RepeatOnConditionTask.Spawn(target, condition, false);
            }

            public static DecoratorTask RepeatWhile(Task target, Func<bool> condition)
            {
                return RepeatOnConditionTask.Spawn(target, condition, true);
            }
        }

        /// <summary>
        /// Transform-driving factories come in threes. The PosRef overload spawns the task, and the
        /// Vector3 and Transform overloads wrap their target in a new PosRef and delegate to it, so
        /// the PosRef overload is the only one that calls Spawn.
        /// </summary>
        public static class TransformTarget
        {
            #region Move / Look / Pursue

            /// <summary>
            /// isEverContinuous and speed are forwarded to MoveToTargetTask_ConstSpeed.Spawn
            /// unchanged.
            /// </summary>
            public static Task MoveToTarget(UnityEngine.Transform transform, PosRef target, bool isEverContinuous,
                float speed)
            {
                return MoveToTargetTask_ConstSpeed.Spawn(transform, target, isEverContinuous, speed);
            }
            /// <summary>
            /// Wraps the fixed point in a PosRef built from the Vector3.
            /// </summary>
            public static Task MoveToTarget(UnityEngine.Transform transform, UnityEngine.Vector3 target, bool isEverContinuous,
                float speed)
            {
                return MoveToTarget(transform, new PosRef(target), isEverContinuous, speed);
            }
            /// <summary>
            /// Wraps the Transform reference itself, not a copy of its position, in the PosRef.
            /// </summary>
            public static Task MoveToTarget(UnityEngine.Transform transform, UnityEngine.Transform target, bool isEverContinuous,
                float speed)
            {
                return MoveToTarget(transform, new PosRef(target), isEverContinuous, speed);
            }

            /// <summary>
            /// angularSpeed and isEverContinuous go to LookToTargetTask_ConstSpeed.Spawn unchanged,
            /// and the two overloads below route here.
            /// </summary>
            public static Task LookToTarget(UnityEngine.Transform transform, PosRef target, bool isEverContinuous,
                float angularSpeed)
            {
                return LookToTargetTask_ConstSpeed.Spawn(transform, target, isEverContinuous, angularSpeed);
            }
            public static Task LookToTarget(UnityEngine.Transform transform, UnityEngine.Vector3 target, bool isEverContinuous,
                float angularSpeed)
            {
                return LookToTarget(transform, new PosRef(target), isEverContinuous, angularSpeed);
            }
            /// <summary>
            /// Same wrapping as in MoveToTarget, with angularSpeed in place of speed.
            /// </summary>
            public static Task LookToTarget(UnityEngine.Transform transform, UnityEngine.Transform target,
                bool isEverContinuous, float angularSpeed)
            {
                return LookToTarget(transform, new PosRef(target), isEverContinuous, angularSpeed);
            }

            /// <summary>
            /// Same as LookToTarget plus rotateAxis, which is forwarded to
            /// LookToTargetAroundAxisTask_ConstSpeed unchanged and is not normalized here.
            /// </summary>
            public static Task LookToTargetAroundAxis(UnityEngine.Transform transform, PosRef target, bool isEverContinuous,
                UnityEngine.Vector3 rotateAxis, float angularSpeed)
            {
                return LookToTargetAroundAxisTask_ConstSpeed.Spawn(transform, target, isEverContinuous,
                    rotateAxis, angularSpeed);
            }
            public static Task LookToTargetAroundAxis(UnityEngine.Transform transform, UnityEngine.Vector3 target, bool isEverContinuous,
                UnityEngine.Vector3 rotateAxis, float angularSpeed)
            {
                return LookToTargetAroundAxis(transform, new PosRef(target), isEverContinuous, rotateAxis, angularSpeed);
            }
            /// <summary>
            /// rotateAxis keeps its position in the argument list when this call is forwarded to
            /// the PosRef overload.
            /// </summary>
            public static Task LookToTargetAroundAxis(UnityEngine.Transform transform, UnityEngine.Transform target, bool isEverContinuous,
                UnityEngine.Vector3 rotateAxis, float angularSpeed)
            {
                return LookToTargetAroundAxis(transform, new PosRef(target), isEverContinuous, rotateAxis, angularSpeed);
            }


            /// <summary>
            /// The four tuning values speed, angularSpeed, stopDistance and maxPursueAngle are
            /// forwarded in this order to PursueTargetTask_Simple.Spawn, with no range checks.
            /// </summary>
            public static Task PursueTarget(UnityEngine.Transform transform, PosRef target, bool isEverContinuous,
                float speed, float angularSpeed, float stopDistance, float maxPursueAngle)
            {
                return PursueTargetTask_Simple.Spawn(transform, target, isEverContinuous,
                    speed, angularSpeed, stopDistance, maxPursueAngle);
            }
            public static Task PursueTarget(UnityEngine.Transform transform, UnityEngine.Vector3 target, bool isEverContinuous,
                float speed, float angularSpeed, float stopDistance, float maxPursueAngle)
            {
                return PursueTarget(transform, new PosRef(target), isEverContinuous, speed, angularSpeed, stopDistance, maxPursueAngle);
            }
            /// <summary>
            /// Argument order must match the PosRef overload exactly: the four trailing parameters
            /// are all floats, so a swap would still compile.
            /// </summary>
            public static Task PursueTarget(UnityEngine.Transform transform, UnityEngine.Transform target, bool isEverContinuous,
                float speed, float angularSpeed, float stopDistance, float maxPursueAngle)
            {
                return PursueTarget(transform, new PosRef(target), isEverContinuous, speed, angularSpeed, stopDistance, maxPursueAngle);
            }
            #endregion
        }

        /// <summary>
        /// Each tween factory forwards a Transform, a target vector and a TweenParam to its own
        /// Spawn method.
        /// </summary>
        public static class Tween
        {
            /// <summary>
            /// obj and tween are not checked for null here.
            /// </summary>
            public static Task TweenTranslate(UnityEngine.Transform obj, UnityEngine.Vector3 localVec, TweenParam tween)
            {
                return TweenTranslateTask.Spawn(obj, localVec, tween);
            }
            /// <summary>
            /// localEulerAngles is handed over as given; any conversion to a rotation is left to
            /// TweenRotateTask.
            /// </summary>
            public static Task TweenRotate(UnityEngine.Transform obj, UnityEngine.Vector3 localEulerAngles, TweenParam tween)
            {
                return TweenRotateTask.Spawn(obj, localEulerAngles, tween);
            }
            /// <summary>
            /// localScale goes to TweenScaleTask.Spawn unchanged, like the vectors of the other two
            /// tweens.
            /// </summary>
            public static Task TweenScale(UnityEngine.Transform obj, UnityEngine.Vector3 localScale, TweenParam tween)
            {
                return TweenScaleTask.Spawn(obj, localScale, tween);
            }
        }
    }
}
