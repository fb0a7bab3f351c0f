/*
 * Four pool lifecycle events, numbered zero to three, from create through destroy.
 */
namespace Utility.PoolSystem
{
    public enum PoolEvents{OnCreate=0, OnSpawn= 1,OnDespawn =2,OnDestroy =3}
}
