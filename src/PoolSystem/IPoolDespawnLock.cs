/*
 * Reports whether a pooled item may be despawned right away.
 */
namespace Utility.PoolSystem
{
    public interface IPoolDespawnLock
    {
        bool CanDespawnImmediately { get; }
    }
}
