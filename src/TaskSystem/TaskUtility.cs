/*
 * Extension helpers that attach tasks to Unity objects and build decorated tasks fluently. AddTask
 * hands a task to the TaskUpdater of the GameObject's TaskUpdaterComponent, obtained through
 * GetOrAddComponent, and returns the same task so calls can be chained. AddNewTask first builds a
 * task from a coroutine factory through Tasks.New. The decorator methods only forward to
 * Tasks.Decorator and return the wrapping task.
 */
namespace Utility.TaskSystem
{
    public static class TaskUtility
    {
        public static Task AddTask(this UnityEngine.GameObject go, Task task)
        {
            go.GetOrAddComponent<TaskUpdaterComponent>().TaskUpdater.Add(task);
            return task;
        }

        public static Task AddTask(this UnityEngine.Component component, Task task)
		{
            // Goes through the component's GameObject, so a component and its GameObject share the
            // same GetOrAddComponent lookup.
            component.gameObject.GetOrAddComponent<TaskUpdaterComponent>().TaskUpdater.Add(task);
            return task;
		}

        public static Task AddNewTask(
            this UnityEngine.GameObject go,
            System.Func<System.Collections.IEnumerator> coFuncGetter)
        {
            // The factory is passed on, not invoked here.
            var task = Tasks.New(coFuncGetter);
            return go.AddTask(task);
        }

        public static Task AddNewTask(
            this UnityEngine.Component component,
            System.Func<System.Collections.IEnumerator> coFuncGetter)
        {
            var task = Tasks.New(coFuncGetter);
            return component.AddTask(task);
        }

        public static T EnableDebugLog<T>(this T task, string name = null) where T : Task
        {
            // Null passes through so the call can sit in a chain.
            if (task is null) return null;
            // A null name keeps the current name.
            task.Name = name ?? task.Name;
            task.DebugLog = true;
            return task;
        }

        public static T SetName<T>(this T task, string name) where T : Task
        {
            // Unlike EnableDebugLog, a null name here overwrites the current one.
            if (task != null)
            {
                task.Name = name;
            }
            return task;
        }

        #region Decorator

        public static DecoratorTask TimeLimit(this Task target, float timeLimit, bool stopAsSuccess = false)
            => Tasks.Decorator.TimeLimit(target, timeLimit, stopAsSuccess);

        public static DecoratorTask StopIf(this Task target, System.Func<bool> condition, bool stopAsSuccess = false)
            => Tasks.Decorator.StopIf(target, condition, stopAsSuccess);

        public static DecoratorTask StopIfNot(this Task target, System.Func<bool> condition, bool stopAsSuccess = false)
            => Tasks.Decorator.StopIfNot(target, condition, stopAsSuccess);

        public static DecoratorTask DelayStart(this Task target, float delay)
            => Tasks.Decorator.DelayStart(target, delay);

        public static DecoratorTask StartUntil(this Task target, System.Func<bool> condition)
            => Tasks.Decorator.StartUntil(target, condition);

        public static DecoratorTask StartUntilNot(this Task target, System.Func<bool> condition)
            => Tasks.Decorator.StartUntilNot(target, condition);

        /// <summary>
        /// This and the next two lack this, so they are called as TaskUtility.InvertResult(task)
        /// and not on a task instance.
        /// </summary>
        public static DecoratorTask InvertResult(Task target)
            => Tasks.Decorator.InvertResult(target);

        public static DecoratorTask AlwaysSuccess(Task target)
            => Tasks.Decorator.AlwaysSuccess(target);

        public static DecoratorTask AlwaysFail(Task target)
            => Tasks.Decorator.AlwaysFail(target);

        /// <summary>
        /// Returns the decorator, so the chain's result is the wrapper rather than the target.
        /// </summary>
        public static DecoratorTask Repeat(this Task target, int count)
            => Tasks.Decorator.Repeat(target, count);

        public static DecoratorTask RepeatUntil(this Task target, System.Func<bool> condition)
            => Tasks.Decorator.RepeatUntil(target, condition);

        public static DecoratorTask RepeatWhile(this Task target, System.Func<bool> condition)
            => Tasks.Decorator.RepeatWhile(target, condition);

        #endregion
    }
}
