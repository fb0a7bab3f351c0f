/*
 * Spawn and despawn hooks a pooled item receives, each with an event context.
 */
namespace Utility.PoolSystem
{
    public interface IPoolItem
    {
        void OnSpawn(PoolEventContext context);
        void OnDespawn(PoolEventContext context);
    }
}
