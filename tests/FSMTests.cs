/*
 * Exercises a hierarchical state machine through xUnit facts. Each test spawns an FSM from a pool
 * and builds a tree of child states under its root. It then attaches scripts or task behavior,
 * drives the machine by entering states, moving, signalling or ticking an Updater, and asserts on
 * activity flags and on the order of entries in the shared Rec.Log. Rec.Log is static and the
 * pools are global, so tests clear the log before each checked step and despawn every FSM they
 * spawn.
 */
using System.Collections;
using Utility.FSMSystem;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.UpdaterSystem;
using Xunit;

[Collection("Serial")]
public class FSMTests
{
    // Records what its state sees: ">" forward signal, "<" signal back, "+" enter, "-" exit.
    public class Rec : FSMStateScript
    {
        /// <summary>
        /// Shared by every Rec instance and every test, so callers clear it right before the step
        /// whose trace they compare; setup entries would otherwise leak into the expected sequence.
        /// </summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>
        /// The root has no parent and is logged as Root; the assertions show other states print the
        /// name given to AddNewChild.
        /// </summary>
        string Name => State.Parent == null ? "Root" : State.ToString();
        public override void OnEnter(FSMTransitionContext c) => Log.Add("+" + Name);
        public override void OnExit(FSMTransitionContext c) => Log.Add("-" + Name);
        public override void OnSignal(FSMSignalContext c) => Log.Add(Name + ">" + c.Signal);
        public override void OnSignalBack(FSMSignalContext c) => Log.Add(Name + "<" + c.Signal);
    }

    // A child sends "go" on enter; the root answers by entering its second child.
    public class Relay : Rec
    {
        /// <summary>
        /// Only child states send the signal, and they send it from inside OnEnter, while the
        /// transition that entered them is still running.
        /// </summary>
        public override void OnEnter(FSMTransitionContext c) { base.OnEnter(c); if (State.Parent != null) FSM.SendSignal("go"); }
        /// <summary>
        /// Does not call base, so signals are not logged here. Children ignore the signal; the root
        /// answers by entering its child at index 1.
        /// </summary>
        public override void OnSignal(FSMSignalContext c) { if (State.Parent == null) FSM.EnterState(State.GetChild(1)); }
    }

    [Fact]
    public void Job_BuildEnterMoveSignalExit()
    {
        // The name given here becomes f.Name; without one it is FSM, as a later test checks.
        var f = FSMUtility.SpawnFSM("Hero");
        var a = f.Root.AddNewChild("A");
        var b = f.Root.AddNewChild("B");
        // Because A is the default active child, EnterFSM activates A and not B.
        a.Set_AsDefaultActive();
        f.Root.AddScripts<Rec>();
        a.AddScripts<Rec>();
        b.AddScripts<Rec>();

        f.EnterFSM();
        Assert.Equal("Hero", f.Name);
        Assert.True(f.IsInFSM);
        Assert.True(a.IsActive);
        Assert.False(b.IsActive);

        a.MoveTo(b);
        Assert.True(f.Root.IsActive && b.IsActive && !a.IsActive);

        Rec.Log.Clear();
        f.SendSignal("ping");
        // A signal runs down the active chain, root then B, and comes back up in reverse; inactive
        // A sees nothing.
        Assert.Equal(new[] { "Root>ping", "B>ping", "B<ping", "Root<ping" }, Rec.Log);

        Rec.Log.Clear();
        f.ExitFSM();
        // Exit runs leaf first: B before Root.
        Assert.Equal(new[] { "-B", "-Root" }, Rec.Log);
        Assert.False(f.IsInFSM);
        // After exit, adding a child throws.
        Assert.Throws<Exception>(() => f.Root.AddNewChild("C"));
        // Returns the FSM to the pool shared by all tests.
        SimplePools.Despawn(f);
    }

    [Fact]
    public void SignalDuringTransition_QueuesTheAnsweringTransition()
    {
        var f = FSMUtility.SpawnFSM();
        var a = f.Root.AddNewChild("A").AddScripts<Relay>();
        f.Root.AddNewChild("B").AddScripts<Rec>();
        var c = f.Root.AddNewChild("C").AddScripts<Rec>();
        f.Root.AddScripts<Relay>();
        // One transition that enters A and then C.
        var t = FSMTransition.Spawn(f);
        t.AddEnterStep(a);
        t.AddEnterStep(c);

        Rec.Log.Clear();
        f.DoTransition(t);
        // A's OnEnter sends go mid-transition, and the root's answer, entering B, waits until the
        // running transition ends, so C is entered before B. Only the '+' entries are compared
        // because Rec also logs signal traffic.
        Assert.Equal(new[] { "+Root", "+A", "+C", "+B" }, Rec.Log.Where(s => s[0] == '+'));
        SimplePools.Despawn(f);
    }

    [Fact]
    public void Job_StateTasksEndThenExitFSM()
    {
        var f = FSMUtility.SpawnFSM();
        Assert.Equal("FSM", f.Name);
        var done = 0;
        // Entering A starts one WaitTime(1) task whose success bumps done; the tasks-end script
        // then exits the whole FSM.
        var a = f.Root.AddNewChild("A")
            .Set_AddTasksOnEnter(() => { var t = Tasks.WaitTime(1); t.E_OnSuccess.Add(() => done++); return t; })
            .Set_OnTasksEnd_ExitFSM();
        var u = new Updater();
        u.TargetList.Add(f);

        f.EnterState(a);
        Assert.Equal(1, a.TaskCount);
        // Half a second is short of the one-second wait, so the FSM stays entered; the next
        // half-second finishes the task, which exits the FSM and deactivates A.
        u.Update(0.5f);
        Assert.True(f.IsInFSM);
        u.Update(0.5f);
        Assert.Equal(1, done);
        Assert.False(f.IsInFSM);
        Assert.False(a.IsActive);
        SimplePools.Despawn(f);
    }

    [Fact]
    public void EnterAndWaitExit_WaitsUntilTheStateHasRunAndLeft()
    {
        var f = FSMUtility.SpawnFSM();
        // Sub waits one second and then exits itself when its tasks end.
        var sub = f.Root.AddNewChild("Sub").Set_AddTasksOnEnter(() => Tasks.WaitTime(1)).Set_OnTasksEnd_Exit();
        var u = new Updater();
        var doneAt = 0f;
        IEnumerator Co()
        {
            // This task finishes only once Sub has been entered, run its wait and exited.
            yield return f.GetTask_EnterAndWaitExit(sub);
            doneAt = u.Time;
        }
        var a = f.Root.AddNewChild("A").Set_AddTasksOnEnter(Co);
        u.TargetList.Add(f);

        f.EnterState(a);
        // Five ticks of 0.5 take u.Time to 2.5, and doneAt must be 2, the time when the wait
        // resolved.
        for (var i = 0; i < 5; i++) u.Update(0.5f);
        Assert.Equal(2f, doneAt);
        SimplePools.Despawn(f);
    }

    [Fact]
    public void MoveTo_ExitsLeavesFirstAndEntersAncestorsFirst_RootCarriesContext()
    {
        var f = FSMUtility.SpawnFSM();
        var a = f.Root.AddNewChild("A");
        var a1 = a.AddNewChild("A1");
        var b = f.Root.AddNewChild("B");
        var b1 = b.AddNewChild("B1");
        foreach (var s in new[] { f.Root, a, a1, b, b1 }) s.AddScripts<Rec>();

        Rec.Log.Clear();
        // Entering a nested state enters each ancestor first, and the second argument becomes
        // FSMContext.
        f.EnterState(a1, "ctx");
        Assert.Equal(new[] { "+Root", "+A", "+A1" }, Rec.Log);
        Assert.Equal("ctx", f.FSMContext);

        Rec.Log.Clear();
        a1.MoveTo(b1);
        // Moving between cousins exits leaf-first up to the shared Root, then enters downward, so
        // Root keeps one active child.
        Assert.Equal(new[] { "-A1", "-A", "+B", "+B1" }, Rec.Log);
        Assert.Equal(1, f.Root.ActiveChildCount);

        f.ExitFSM();
        // Exiting the FSM clears its context.
        Assert.Null(f.FSMContext);
        SimplePools.Despawn(f);
    }

    [Fact]
    public void Errors_SecondOnTasksEndScriptAndForeignStateThrow()
    {
        var f = FSMUtility.SpawnFSM();
        var other = FSMUtility.SpawnFSM();
        var a = f.Root.AddNewChild("A").Set_OnTasksEnd_ExitFSM();
        // A state holds one SS_OnTasksEnd script; a second setter throws and the count stays 1.
        Assert.Throws<Exception>(() => a.Set_OnTasksEnd_Reenter());
        Assert.Equal(1, a.GetScriptsCount<SS_OnTasksEnd>());

        // Entering a state owned by another FSM throws without starting that other FSM.
        Assert.Throws<Exception>(() => f.EnterState(other.Root));
        Assert.False(other.IsInFSM);
        SimplePools.Despawn(f);
        SimplePools.Despawn(other);
    }
}
