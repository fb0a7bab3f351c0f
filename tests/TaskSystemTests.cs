/*
 * Steps tasks through an Updater that holds one TaskUpdater and records when each watched task
 * ends, so assertions compare lists of "frame name status" strings. Run resets the clock, adds one
 * task and steps until the TaskUpdater is empty; other tests step the updater, or the engine host
 * with a set Time.deltaTime, by hand. The Serial collection keeps these tests, which swap Console
 * output and set Time.deltaTime, from running at the same time as other tests in that collection.
 */
using System.Collections;
using UnityEngine;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.UpdaterSystem;
using Xunit;
using Object = UnityEngine.Object;
using Task = Utility.TaskSystem.Task;

[Collection("Serial")]
public class TaskSystemTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with its own updater at
    /// frame zero and an empty end list; TaskUpdaterRemovesAndDespawnsEndedTasksOnly relies on
    /// this, as it never calls ResetTime.
    /// </summary>
    readonly Updater updater = new Updater();
    readonly TaskUpdater taskUpdater = new TaskUpdater();
    readonly List<string> ends = new List<string>();

    public TaskSystemTests() => updater.TargetList.Add(taskUpdater);

    // Notes "frame name status" each time the task ends.
    T Watch<T>(T task, string name) where T : Task
    {
        // The handler stays on the task across restarts, so a repeated task adds one entry per
        // run, as the Repeat case shows.
        task.E_OnStop.Add(c => ends.Add($"{updater.Frames} {name} {c.task.Status}"));
        return task;
    }

    void Run(Task task, float dt)
    {
        updater.ResetTime();
        taskUpdater.Add(task);
        // The cap of 20 steps stops the loop if the task never ends; otherwise the loop leaves
        // once the ended task has been taken out of the TaskUpdater.
        for (var i = 0; i < 20 && taskUpdater.Count > 0; i++) updater.Update(dt);
    }

    [Fact]
    public void WaitsCompositesAndDecorators()
    {
        // At 0.5 s a step the 1 s wait is done on frame 2; the two-frame wait then ends on frame
        // 5, and the sequence ends on that same frame.
        Run(Watch(Tasks.Composite.Sequential(Watch(Tasks.WaitTime(1), "time"), Watch(Tasks.WaitFrame(2), "frames")), "seq"), 0.5f);
        Assert.Equal(new[] { "2 time Succeed", "5 frames Succeed", "5 seq Succeed" }, ends);

        ends.Clear();
        // With 1 s steps the two-second limit fails on frame 2, long before the five-second wait;
        // the limit's end is recorded before its target is aborted.
        Run(Watch(Watch(Tasks.WaitTime(5), "wait").TimeLimit(2), "limit"), 1);
        Assert.Equal(new[] { "2 limit Failed", "2 wait Aborted" }, ends);

        ends.Clear();
        // Each run of WaitFrame(1) takes two steps, so three runs end on frames 2, 4 and 6, and
        // the repeat ends with the last.
        Run(Watch(Watch(Tasks.WaitFrame(1), "frame").Repeat(3), "repeat"), 1);
        Assert.Equal(new[] { "2 frame Succeed", "4 frame Succeed", "6 frame Succeed", "6 repeat Succeed" }, ends);
    }

    [Fact]
    public void CoroutineTaskLogsWaitsAndSucceeds()
    {
        var steps = new List<string>();
        IEnumerator Co()
        {
            steps.Add("a");
            yield return "hello";
            // Yielding a task makes the coroutine wait on it; this sub-task is never added to the
            // TaskUpdater, yet it runs and ends on frame 2.
            yield return Watch(Tasks.WaitTime(1), "sub");
            steps.Add("b");
            yield return TaskCmds.Success;
            steps.Add("never");
        }

        var log = new StringWriter();
        var stdout = Console.Out;
        // Console output goes to a StringWriter and is put back in finally, so a failing run does
        // not leave later tests writing into this log.
        Console.SetOut(log);
        try { Run(Watch(Tasks.New(Co), "co"), 0.5f); }
        finally { Console.SetOut(stdout); }

        Assert.Equal(new[] { "a", "b" }, steps);
        Assert.Equal(new[] { "2 sub Succeed", "2 co Succeed" }, ends);
        Assert.Contains("hello", log.ToString());
    }

    [Fact]
    public void CoroutineRunsNestedEnumeratorsGoesOnAfterAbortedSubtaskAndFails()
    {
        IEnumerator Inner()
        {
            yield return TaskCmds.Wait;
        }
        IEnumerator Co()
        {
            yield return Inner();
            var dropped = Tasks.WaitTime(9);
            // Aborted before it is yielded; the coroutine still goes on to the Fail command
            // instead of stopping here.
            dropped.Abort();
            yield return dropped;
            yield return TaskCmds.Fail;
        }

        Run(Watch(Tasks.New(Co), "co"), 1);
        Assert.Equal(new[] { "2 co Failed" }, ends);
    }

    [Fact]
    public void CompositeResultRules()
    {
        IEnumerator Failing() { yield return TaskCmds.Fail; }
        var never = Watch(Tasks.WaitFrame(1), "never");
        Run(Watch(Tasks.Composite.Sequential_AllSuccess(Tasks.New(Failing), never), "all"), 1);
        // Ends are not cleared between these two Runs, so the list holds both; the any-success
        // parallel ends on frame 2 with the one-frame wait, without waiting for the three-frame
        // one.
        Run(Watch(Tasks.Composite.Parallel_AnySuccess(Tasks.WaitFrame(3), Tasks.WaitFrame(1)), "any"), 1);
        Assert.Equal(new[] { "1 all Failed", "1 never Aborted", "2 any Succeed" }, ends);

        // An aborted child or target counts as a failed end; a null task to wait on is done at once.
        Task Aborted() { var t = Tasks.WaitFrame(5); t.Abort(); return t; }
        ends.Clear();
        // The plain sequence still succeeds, on frame 3, with an aborted second child, whereas
        // each wrapper below reports Failed; inverting does not make an aborted target succeed.
        Run(Watch(Tasks.Composite.Sequential(Tasks.WaitFrame(1), Aborted()), "seq"), 1);
        Run(Watch(Aborted().DelayStart(0), "delay"), 1);
        Run(Watch(Aborted().StopIf(() => false), "stop"), 1);
        Run(Watch(TaskUtility.InvertResult(Aborted()), "invert"), 1);
        Run(Watch(Tasks.WaitTaskDone(null), "none"), 1);
        Assert.Equal(new[] { "3 seq Succeed", "1 delay Failed", "1 stop Failed", "1 invert Failed", "1 none Succeed" }, ends);

        // So does a child or target that ended with an error.
        Task Erred() { var t = new Erring(); Assert.ThrowsAny<Exception>(() => ((ITaskInternal)t).Update(default)); return t; }
        ends.Clear();
        // Erred updates the task directly with a default context and expects Error to throw, so
        // each task below has already ended with an error before it is wrapped; the plain parallel
        // still succeeds on frame 1.
        Run(Watch(Tasks.Composite.Parallel(Erred()), "par"), 1);
        Run(Watch(Erred().DelayStart(0), "delay"), 1);
        Run(Watch(Erred().StopIf(() => false), "stop"), 1);
        Assert.Equal(new[] { "1 par Succeed", "1 delay Failed", "1 stop Failed" }, ends);
    }

    class Erring : Task { protected override void OnUpdate(UpdateContext context) => Error("bad"); }

    [Fact]
    public void DelayStartHoldsTheTargetBack()
    {
        // On its own WaitFrame(1) ends on frame 2, as in the Repeat case; the 1 s delay at 0.5 s
        // steps pushes that to frame 3.
        Run(Watch(Watch(Tasks.WaitFrame(1), "frame").DelayStart(1), "delay"), 0.5f);
        Assert.Equal(new[] { "3 frame Succeed", "3 delay Succeed" }, ends);
    }

    [Fact]
    public void TaskUpdaterRemovesAndDespawnsEndedTasksOnly()
    {
        var shortTask = Tasks.WaitFrame(1);
        taskUpdater.Add(shortTask);
        taskUpdater.Add(Watch(Tasks.WaitFrame(3), "long"));

        updater.Update(1);
        updater.Update(1);
        Assert.Equal(1, taskUpdater.Count);
        // After two steps the one-frame task has ended, left the TaskUpdater and been despawned,
        // so its status reads Invalid while the long task is still counted.
        Assert.Equal(Task.TaskStatus.Invalid, shortTask.Status);

        updater.Update(1);
        updater.Update(1);
        Assert.Equal(new[] { "4 long Succeed" }, ends);
        Assert.Equal(0, taskUpdater.Count);
    }

    [Fact]
    public void MoveTurnAndTweenTransforms()
    {
        var mover = new GameObject("mover").transform;
        var turner = new GameObject("turner").transform;
        var tweened = new GameObject("tweened").transform;
        var zs = new List<float>();
        var tweenZs = new List<float>();
        // At 4 units a second and 0.25 s steps the mover goes 1 unit a frame, reaching z = 3 on
        // frame 3, where it succeeds and then stays.
        taskUpdater.Add(Watch(Tasks.TransformTarget.MoveToTarget(mover, new Vector3(0, 0, 3), false, 4), "move"));
        taskUpdater.Add(Watch(Tasks.TransformTarget.LookToTarget(turner, new Vector3(1, 0, 0), false, 100), "look"));
        // The tween moves 2 units over 1 s, so 0.5 per 0.25 s step, ending on frame 4 exactly at z
        // = 2.
        taskUpdater.Add(Watch(Tasks.Tween.TweenTranslate(tweened, new Vector3(0, 0, 2), 1f), "tween"));
        for (var i = 0; i < 4; i++)
        {
            updater.Update(0.25f);
            zs.Add(mover.position.z);
            tweenZs.Add(tweened.localPosition.z);
        }

        Assert.Equal(new[] { 1f, 2f, 3f, 3f }, zs);
        Assert.Equal(new[] { 0.5f, 1f, 1.5f, 2f }, tweenZs);
        Assert.Equal(new[] { "3 move Succeed", "4 look Succeed", "4 tween Succeed" }, ends);
        Assert.Equal(1f, turner.forward.x, 4);

        // Each run of a restarted tween applies the whole change.
        Run(Tasks.Tween.TweenScale(tweened, new Vector3(2, 2, 2), 1f).Repeat(2), 0.25f);
        Assert.Equal(4f, tweened.localScale.x, 4);
    }

    [Fact]
    public void TransformTasksFailWhenTheObjectIsDestroyedAndContinuousOnesKeepRunning()
    {
        var go = new GameObject("gone");
        var stays = new GameObject("stays").transform;
        taskUpdater.Add(Watch(Tasks.TransformTarget.MoveToTarget(go.transform, new Vector3(0, 0, 9), false, 1), "gone"));
        // The new object already stands at this target; with true the task is still counted after
        // three frames instead of ending.
        taskUpdater.Add(Watch(Tasks.TransformTarget.MoveToTarget(stays, Vector3.zero, true, 1), "stays"));
        updater.Update(1);
        Object.Destroy(go);
        updater.Update(1);
        updater.Update(1);

        Assert.Equal(new[] { "2 gone Failed" }, ends);
        Assert.Equal(1, taskUpdater.Count);
    }

    [Fact]
    public void GameObjectRunsItsTasksAndUpdatablesEachEngineFrame()
    {
        var go = new GameObject("game");
        var probe = new UpdaterTests.Probe();
        var frame = 0;
        var task = go.AddTask(Tasks.WaitTime(1));
        task.E_OnSuccess.Add(() => ends.Add($"{frame} wait {task.Status}"));
        go.AddToUpdateList(probe);
        try
        {
            Time.deltaTime = 0.5f;
            // Each SendUpdate runs one engine frame at the 0.5 s set here; the probe logs its
            // start and an update on frame 1, then one update per frame.
            for (frame = 1; frame <= 3; frame++) EngineHost.SendUpdate();
        }
        finally { Object.Destroy(go); }

        Assert.Equal(new[] { "2 wait Succeed" }, ends);
        Assert.Equal(new[] { "start 0.5", "update 0.5", "update 0.5", "update 0.5" }, probe.Log);
    }

    [Fact]
    public void PooledGameObjectRunsItsTasksOnceAFrameAfterEachSpawn()
    {
        var prefab = new GameObject("prefab", typeof(TaskUpdaterComponent));
        var frame = 0;
        void RunOnSpawned()
        {
            // Spawns a pooled copy, runs two engine frames at 1 s and despawns it; doing this
            // twice checks that the second spawn's task also ends on frame 2 with one entry.
            var item = UnityPools.Spawn(prefab);
            item.gameObject.AddTask(Tasks.WaitFrame(1)).E_OnStop.Add(() => ends.Add($"{frame}"));
            Time.deltaTime = 1;
            for (frame = 1; frame <= 2; frame++) EngineHost.SendUpdate();
            UnityPools.Despawn(item);
        }
        try { RunOnSpawned(); RunOnSpawned(); }
        finally { Object.Destroy(prefab); }

        Assert.Equal(new[] { "2", "2" }, ends);
    }
}
