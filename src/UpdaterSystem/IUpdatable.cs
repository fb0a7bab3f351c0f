/*
 * Updater-driven objects report whether to keep updating, a time scale and time data, and get
 * start and update calls with a context.
 */
using UnityEngine;
using Utility.ObserverPattern;

namespace Utility.UpdaterSystem
{
    public interface IUpdatable
    {
        bool KeepUpdate { get; }
        float TimeScale { get; }
        TimeData TimeData { get; }
        void OnStart(UpdateContext context);

        void OnUpdate(UpdateContext context);

    }
    public interface ITimeScaleSource
    {
        float TimeScale { get; }
    }
}
