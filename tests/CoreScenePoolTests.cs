/*
 * Exercises scene helpers and pools through xUnit facts in the "Serial" collection, so they never
 * run alongside other tests that touch the same static pools, singletons and engine host.
 * SceneHelpers and SceneRules build small GameObject hierarchies and check path lookups, component
 * and singleton creation, position references, layers and recorded gizmo draws. PlainPools and
 * PoolRules drive SimplePools and ObjectPool with spawn keys, despawn locks and capacity limits.
 * The last two facts cover prefab pools keyed by a GameObject and a component pool hosted on one.
 * The static pools keep state between facts, so each fact despawns or destroys what it spawned.
 */
using UnityEngine;
using Utility;
using Utility.PoolSystem;
using Xunit;
using static CoreHelpersTests;
using Object = UnityEngine.Object;

// Jobs 9, 11 and 12 of PLAN.md: scene helpers on the stand-in, and the pools.
[Collection("Serial")]
public class CoreScenePoolTests
{
    /// <summary>
    /// Counts Awake calls, so a second GetOrAddComponent or a pooled clone that ran Awake twice
    /// would show a count above 1.
    /// </summary>
    class Marker : MonoBehaviour { public int Awakes { get; private set; } void Awake() => Awakes++; }
    /// <summary>
    /// Two separate singleton types give each fact its own empty Inst: OnlySingleton is created on
    /// first access, DoubledSingleton is placed twice by hand.
    /// </summary>
    class OnlySingleton : SingletonBehaviour<OnlySingleton> { }
    class DoubledSingleton : SingletonBehaviour<DoubledSingleton> { }

    [Fact] // job 9
    public void SceneHelpers()
    {
        var root = new GameObject("root");
        var a = new GameObject("a");
        a.transform.SetParent(root.transform);
        var b = new GameObject("b");
        b.transform.SetParent(a.transform);
        // The path is relative to root and leaves out root's own name, with segments joined by a
        // backslash; FindDescendant walks the same form back.
        Assert.Equal("a\\b", root.transform.FindPath(b.transform));
        Assert.Same(b.transform, root.transform.FindDescendant("a\\b"));
        // One missing segment makes the whole lookup return null, not the last transform it
        // reached.
        Assert.Null(root.transform.FindDescendant("a\\x"));
        Assert.Same(b.transform, root.transform.FindChild_BFS(t => t.name == "b"));

        var marker = root.GetOrAddComponent<Marker>();
        // The second call returns the existing component instead of adding one, so Awake has run
        // once.
        Assert.Same(marker, root.GetOrAddComponent<Marker>());
        Assert.Equal(1, marker.Awakes);

        // First access creates a GameObject named after the type; repeated access returns that
        // instance and leaves exactly one in the scene.
        var single = OnlySingleton.Inst;
        Assert.Same(single, OnlySingleton.Inst);
        Assert.Equal("OnlySingleton", single.name);
        Assert.Single(Object.FindObjectsOfType(typeof(OnlySingleton)));

        var pos = new PosRef(b.transform);
        b.transform.position = new Vector3(1, 2, 3);
        Near(new Vector3(1, 2, 3), pos.Pos);
        // Update returns a new PosRef holding the current position, which is why it is assigned
        // back; after the Destroy, Transform reads null but Pos still gives the stored (1,2,3).
        pos = pos.Update();
        Object.Destroy(b);
        Assert.Null(pos.Transform);
        // IsNull and NotNull treat a destroyed object as null even though the C# reference is
        // still set.
        Assert.True(b.IsNull(out _) && !b.NotNull(out _));
        Near(new Vector3(1, 2, 3), pos.Pos);
        Object.Destroy(root);
    }

    [Fact] // job 9: rules
    public void SceneRules()
    {
        // The first DoubledSingleton to wake claims Inst and the second is destroyed, so it
        // compares equal to null under the engine's overloaded ==.
        var first = new GameObject("s1", typeof(DoubledSingleton));
        var second = new GameObject("s2", typeof(DoubledSingleton));
        Assert.Same(first.GetComponent<DoubledSingleton>(), DoubledSingleton.Inst);
        Assert.True(second == null);
        Object.Destroy(first);
        // With the holder destroyed, Inst builds a new instance on a different GameObject.
        Assert.NotSame(first, DoubledSingleton.Inst.gameObject);

        var parent = new GameObject("p");
        parent.transform.position = new Vector3(10, 0, 0);
        // The path from a transform to itself is empty, while an unrelated transform gives null,
        // so callers must tell "" from null.
        Assert.Equal("", parent.transform.FindPath(parent.transform));
        Assert.Null(parent.transform.FindPath(new GameObject("other").transform));
        // The first call creates child "c" and the second finds it, returning the same transform.
        var child = parent.transform.FindOrCreateChild("c");
        Assert.Same(child, parent.transform.FindOrCreateChild("c"));
        // With false the child ends up with no parent yet keeps the world position it had under p,
        // (10,0,0).
        child.ResetToParent(parent.transform, false);
        Assert.Null(child.parent);
        Near(new Vector3(10, 0, 0), child.position);
        child.SetParent(parent.transform);
        // The child is made inactive first to show that SetLayer still reaches inactive
        // descendants.
        child.gameObject.SetActive(false);
        parent.SetLayer(3);
        Assert.Equal(3, child.gameObject.layer);

        // GizmoDraws records every gizmo call in order; clearing it makes the indices below start
        // at 0.
        EngineHost.GizmoDraws.Clear();
        // The six numbers act as a pair of bounds per axis in either order: x from 3 and 1 gives
        // center 2 and size 2, y and z from 0 and 2 give center 1 and size 2.
        GizmosEX.DrawWireCube(3, 1, 0, 2, 0, 2);
        Near(new Vector3(2, 1, 1), EngineHost.GizmoDraws[0].A);
        Near(new Vector3(2, 2, 2), EngineHost.GizmoDraws[0].B);
        // A four-sided polygon records four edge draws, so with the cube the list holds 5 entries
        // and the text below lands at index 5.
        GizmosEX.DrawPolygon(Vector3.zero, 4, 1, Vector3.up, Vector3.forward);
        Assert.Equal(5, EngineHost.GizmoDraws.Count);
        GizmosEX.DrawText(Vector3.one, "t");
        Assert.Equal("t", EngineHost.GizmoDraws[5].Text);
    }

    /// <summary>
    /// Stores the context of the last pool event so facts can see which event fired and with what
    /// parameters.
    /// </summary>
    class Item : PoolItem
    {
        public PoolEventContext last;
        protected override void OnSpawn(PoolEventContext context) => last = context;
        protected override void OnDespawn(PoolEventContext context) => last = context;
    }
    class SubItem : Item { }
    class KeyedItem : PoolItem { }
    /// <summary>
    /// While locked, CanDespawnImmediately is false and the pool holds the item as delayed instead
    /// of putting it back in the pooled list.
    /// </summary>
    class Lockable : Item, IPoolDespawnLock
    {
        public bool locked;
        public bool CanDespawnImmediately => !locked;
    }

    [Fact] // job 11
    public void PlainPools()
    {
        // The parameters travel as an object array; GetParam<string>(1) reads the element at index
        // 1.
        var item = SimplePools.Spawn<Item>(new object[] { 1, "x" });
        Assert.Equal("x", item.last.GetParam<string>(1));
        Assert.True(SimplePools.Despawn(item));
        Assert.Equal(PoolEvents.OnDespawn, item.last.Event);
        // Spawning the pooled item again with null leaves Parameter null, and GetParam on it
        // throws ArgumentException.
        var again = SimplePools.Spawn<Item>(null);
        Assert.Same(item, again);
        Assert.Equal(PoolEvents.OnSpawn, again.last.Event);
        Assert.Null(again.last.Parameter);
        Assert.Throws<ArgumentException>(() => again.last.GetParam<int>(0));
        SimplePools.Despawn(again);

        // LockPool ties the KeyedItem pool to one key: Spawn or Despawn with any other key throws,
        // a keyless Spawn still returns the pooled item, and a second LockPool with a new key
        // throws.
        var key = new SpawnKey();
        SimplePools.LockPool<KeyedItem>(key);
        Assert.Throws<Exception>(() => SimplePools.Spawn<KeyedItem>(new SpawnKey()));
        var keyed = SimplePools.Spawn<KeyedItem>(key);
        Assert.Throws<Exception>(() => SimplePools.Despawn(new SpawnKey(), keyed));
        Assert.True(SimplePools.Despawn(key, keyed));
        Assert.Same(keyed, SimplePools.Spawn<KeyedItem>());
        Assert.Throws<Exception>(() => SimplePools.LockPool<KeyedItem>(new SpawnKey()));

        // All four locked despawns return true yet nothing is pooled, since each waits as a
        // delayed item; after unlocking, the next Spawn moves them back, hands out one and leaves
        // 3 pooled.
        var pool = new ObjectPool<Lockable>();
        var locked = Enumerable.Range(0, 4).Select(_ => pool.Spawn()).ToList();
        locked.ForEach(l => l.locked = true);
        locked.ForEach(l => Assert.True(pool.Despawn(l)));
        Assert.Equal(0, pool.PooledCount);
        locked.ForEach(l => l.locked = false);
        Assert.Contains(pool.Spawn(), locked);
        Assert.Equal(3, pool.PooledCount);
    }

    [Fact] // job 11: rules, the event names and the MaxCount-0 slip
    public void PoolRules()
    {
        // With MaxCount 1 the first despawned item is pooled (OnDespawn) and the second is
        // destroyed (OnDestroy); despawning it again, or an item the pool never made, throws.
        var pool = new ObjectPool<Lockable> { MaxCount = 1 };
        var one = pool.Spawn();
        Assert.Equal(PoolEvents.OnCreate, one.last.Event);
        var two = pool.Spawn();
        pool.Despawn(one);
        pool.Despawn(two);
        Assert.Equal(PoolEvents.OnDespawn, one.last.Event);
        Assert.Equal(PoolEvents.OnDestroy, two.last.Event);
        Assert.Equal(1, pool.PooledCount);
        Assert.Throws<Exception>(() => pool.Despawn(two));
        Assert.Throws<Exception>(() => pool.Despawn(new Lockable()));

        // With MaxCount 0 each delayed item is destroyed once released, so the next Spawn creates
        // a fresh object and nothing stays pooled.
        var none = new ObjectPool<Lockable> { MaxCount = 0 };
        var held = Enumerable.Range(0, 4).Select(_ => none.Spawn()).ToList();
        held.ForEach(l => { l.locked = true; none.Despawn(l); l.locked = false; });
        var fresh = none.Spawn();
        Assert.DoesNotContain(fresh, held);
        Assert.All(held, l => Assert.Equal(PoolEvents.OnDestroy, l.last.Event));
        Assert.Equal(0, none.PooledCount);

        // TryDespawnDelayedObjects returns false while the item is still locked, true when it
        // moves the item into the pool, and false once none remain.
        var still = new ObjectPool<Lockable>();
        var waiting = still.Spawn();
        waiting.locked = true;
        still.Despawn(waiting);
        Assert.False(still.TryDespawnDelayedObjects(true));
        waiting.locked = false;
        Assert.True(still.TryDespawnDelayedObjects(true));
        Assert.False(still.TryDespawnDelayedObjects(true));
        Assert.Equal(1, still.PooledCount);

        // A SubItem despawned through Item's shared pool still comes back from Spawn<SubItem>.
        var sub = SimplePools.Spawn<SubItem>();
        SimplePool<Item>.SharedPool.Despawn(sub);
        Assert.Same(sub, SimplePools.Spawn<SubItem>());
        // GetPool rejects a type it cannot pool, such as EventXBase or int, by throwing, and
        // Despawn(null) returns false.
        Assert.Throws<Exception>(() => SimplePools.GetPool(typeof(Utility.Events.EventXBase)));
        Assert.Throws<Exception>(() => SimplePools.GetPool(typeof(int)));
        Assert.False(SimplePools.Despawn(null));
    }

    class Tinted : MonoBehaviour { }
    /// <summary>
    /// A pool that lives as a component on a GameObject; despawned items are disabled rather than
    /// destroyed.
    /// </summary>
    class TintedPool : UnityComponentPool<Tinted> { }

    [Fact] // job 12
    public void PrefabAndComponentPools()
    {
        var prefab = new GameObject("Bullet");
        prefab.AddComponent<Marker>();
        // Spawn clones the prefab, leaving the prefab itself untouched; the clone is active and
        // its Marker woke once.
        var item = UnityPools.Spawn(prefab);
        Assert.NotSame(prefab, item.gameObject);
        Assert.True(item.gameObject.activeSelf);
        Assert.Equal(1, item.GetComponent<Marker>().Awakes);
        // Both references read true while the item is out of the pool.
        var itemRef = item.GetPoolRef();
        var goRef = new UnityPoolItemRef(item.gameObject);
        Assert.True(itemRef && goRef);

        // Despawn deactivates the clone and parents it under a holder named "Pool_" plus the
        // prefab name; both references then read false and goRef yields no GameObject.
        UnityPools.Despawn(item.gameObject);
        Assert.True(item.IsDespawned);
        Assert.False(item.gameObject.activeSelf);
        Assert.Equal("Pool_Bullet", item.transform.parent.name);
        Assert.False(itemRef);
        Assert.False(goRef);
        Assert.Null(goRef.GameObject);

        // The spawn parameters unparent the reused clone and place it at (0,5,0).
        var again = UnityPools.Spawn(prefab, new UnityPoolItemSpawnParam { position = new Vector3(0, 5, 0), rotation = Quaternion.identity, scale = Vector3.one });
        Assert.Same(item, again);
        Assert.Null(again.transform.parent);
        Near(new Vector3(0, 5, 0), again.transform.position);
        // A reference taken during an earlier spawn stays false after reuse; only a new reference
        // reads true.
        Assert.False(itemRef);
        Assert.True(new UnityPoolItemRef(again));

        var host = new GameObject("host").AddComponent<TintedPool>();
        var tinted = host.Spawn();
        host.Despawn(tinted);
        Assert.False(tinted.enabled);
        Assert.Same(tinted, host.Spawn());
        Assert.True(tinted.enabled);
        // Despawning a Tinted that this host did not spawn throws.
        Assert.Throws<Exception>(() => host.Despawn(new GameObject().AddComponent<Tinted>()));
    }

    [Fact] // job 12: rules
    public void PrefabPoolRules()
    {
        var prefab = new GameObject("Shell");
        // PreLoad creates 2 pooled clones up front, and GetPool returns the same pool for the same
        // prefab.
        UnityPools.PreLoad(prefab, 2);
        var pool = UnityPools.GetPool(prefab);
        Assert.Equal(2, pool.PooledCount);
        Assert.Same(pool, UnityPools.GetPool(prefab));

        var loose = new GameObject("loose").AddComponent<UnityPoolItem>();
        // An item that belongs to no pool is destroyed on Despawn, so it then compares equal to
        // null.
        loose.Despawn();
        Assert.True(loose == null);

        var plain = new GameObject("ref");
        // A reference to a plain transform with no pool item reads true while the object lives,
        // has a null PoolItem, and reads false after Destroy; a null GameObject gives false at
        // once.
        var plainRef = new UnityPoolItemRef(plain.transform);
        Assert.True(plainRef);
        Assert.Null(plainRef.PoolItem);
        Object.Destroy(plain);
        Assert.False(plainRef);
        Assert.False(new UnityPoolItemRef((GameObject)null));
    }
}
