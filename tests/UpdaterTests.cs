/*
 * Checks how an Updater passes a scaled time step to its targets through nested updaters, an
 * inactive child and a TimeScaleSource. Probe records each call with its time step and is also
 * used by the task tests.
 */
using UnityEngine;
using Utility;
using Utility.UpdaterSystem;
using Xunit;

public class UpdaterTests
{
    /// <summary>
    /// Logs each start and update with the time step it was given.
    /// </summary>
    public class Probe : IUpdatable
    {
        public readonly List<string> Log = new List<string>();
        public bool KeepUpdate => true;
        public float TimeScale => 1;
        public TimeData TimeData { get; } = new TimeData();
        public void OnStart(UpdateContext context) => Log.Add($"start {context.dt}");
        public void OnUpdate(UpdateContext context) => Log.Add($"update {context.dt}");
    }

    [Fact]
    public void NestedUpdatersScaleTheTargetsDeltaTime()
    {
        var root = new Updater { TimeScale = 0.5f };
        var child = new Updater { TimeScale = 2 };
        var target = new Probe();
        root.TargetList.Add(child);
        child.TargetList.Add(target);

        // 0.1 × 0.5 × 2 = 0.1 per frame reaches the target; start and the first update come on the
        // same frame, and the child's two frames add to 0.2.
        root.Update(0.1f);
        root.Update(0.1f);

        Assert.Equal(new[] { "start 0.1", "update 0.1", "update 0.1" }, target.Log);
        Assert.Equal(2, child.Frames);
        Assert.Equal(0.2f, child.Time, 5);
    }

    [Fact]
    public void InactiveChildIsSkippedAndScaleSourceMultiplies()
    {
        var root = new Updater();
        var child = new Updater { Active = false, TimeScaleSource = new TimeScaleSource { TimeScale = 0.5f } };
        var target = new Probe();
        root.TargetList.Add(child);
        child.TargetList.Add(target);

        root.Update(1);
        Assert.Empty(target.Log);
        Assert.Equal(0, child.Frames);

        child.Active = true;
        // 1 × 0.5 from the source gives 0.5, and the first update after activation also starts the
        // probe.
        root.Update(1);
        Assert.Equal(new[] { "start 0.5", "update 0.5" }, target.Log);

        // Updated on its own, the Updater still applies its source's scale.
        child.Update(1);
        Assert.Equal("update 0.5", target.Log[2]);
    }
}
