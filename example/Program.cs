using System;
using System.Collections;
using UnityEngine;
using Utility;
using Utility.TaskSystem;
using Utility.UpdaterSystem;

// Plays the engine's part: a game's script gives one GameObject some work, then the frame loop
// sets Time.deltaTime and sends Update to the live behaviours until the tasks are done.
public static class Program
{
    private static int s_frame;

    public static void Main()
    {
        // What a game's script does.
        var go = new GameObject("Player");
        go.AddTask(Tasks.WaitTime(1)).E_OnSuccess.Add(() => Console.WriteLine("  waited 1 second"));
        go.AddTask(Tasks.New(Greet).SetName("greet"));
        go.AddToUpdateList(new Clock());

        // What the engine does.
        var tasks = go.GetComponent<TaskUpdaterComponent>().TaskUpdater;
        while (tasks.Count > 0)
        {
            Time.deltaTime = 0.5f;
            Console.WriteLine($"frame {++s_frame} (dt {Time.deltaTime})");
            EngineHost.SendUpdate();
        }
        Console.WriteLine("all tasks done");
    }

    private static IEnumerator Greet()
    {
        yield return " hello";
        yield return Tasks.WaitFrame(2);
        yield return $" two frames later, in frame {s_frame}";
        yield return TaskCmds.Success;
    }

    private class Clock : IUpdatable
    {
        public bool KeepUpdate => true;
        public float TimeScale => 1;
        public TimeData TimeData { get; } = new TimeData();
        public void OnStart(UpdateContext context) => Console.WriteLine("  clock starts");
        public void OnUpdate(UpdateContext context) => Console.WriteLine($"  clock at {TimeData.Time}s");
    }
}
