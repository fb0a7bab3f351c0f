/*
 * Tests a component-based object model. Hero declares components as [Component] fields and adds
 * more through persist and temp component calls. The tests spawn it from SimplePools under a Guid,
 * drive it with an Updater, and check lookup by Guid and type and component lifetimes. They also
 * check how each logic component (FSM brain, setting, logger, Unity view) is reset on Despawn. A
 * despawned Hero comes back from the next Spawn, so the tests also check that reuse starts clean.
 */
using UnityEngine;
using Utility.FSMSystem;
using Utility.GeneralObject;
using Utility.PoolSystem;
using Utility.SettingSystem;
using Utility.UpdaterSystem;
using Xunit;
using GObj = Utility.GeneralObject.GeneralObject;

namespace GeneralObjectTests;

/// <summary>
/// Counts OnObjStart and OnUpdate calls so tests can see whether the object forwards them. The
/// counters are plain fields, so they survive pooling.
/// </summary>
public class C_Hp : GObj.BaseComponent
{
    public int updates, starts;
    protected override void OnObjStart() => starts++;
    protected override void OnUpdate(UpdateContext context) => updates++;
}
public class C_Mark : GObj.BaseComponent { }
public class HeroFSM : FSM
{
    /// <summary>
    /// Builds the tree at construction: one Idle child, default active, which Start enters.
    /// </summary>
    protected override void OnConstruct() => Root.AddNewChild("Idle").Set_AsDefaultActive();
}
/// <summary>
/// Exposes the protected fsm field so tests can inspect its root.
/// </summary>
public class C_Brain : C_BaseFSMLogic<C_Brain, HeroFSM> { public FSM Fsm => fsm; }
public class HeroSetting : Setting { }
public class HeroSettingObj : SettingObject<HeroSetting> { public HeroSettingObj() : base("hero") { } }
public class HeroView : BaseUObject<Hero> { }

public class Hero : GObj
{
    [Component] public C_Hp hp = new C_Hp();
    /// <summary>
    /// Being private keeps this component out of GetComponents results, as the lookup test shows.
    /// </summary>
    [Component] private C_Mark mark = new C_Mark();
    [Component] public C_Brain brain = new C_Brain();
    [Component] public C_SettingLogic<HeroSetting> setting = new C_SettingLogic<HeroSetting>();
    [Component] public C_LoggerLogic<BaseLogger> logger = new C_LoggerLogic<BaseLogger>();
    [Component] public C_UObjLogic<HeroView> view = new C_UObjLogic<HeroView>();
    public C_Mark Temp;
    /// <summary>
    /// Runs during initialization, when AddPersistComponent is allowed; AddPersistLate calls it
    /// afterwards and throws.
    /// </summary>
    protected override void AfterInitInternalComponents() => AddPersistComponent<C_Mark>("extra", true);
    public void AddTemp() => Temp = AddTempComponent<C_Mark>("temp", true);
    public bool RemoveTemp(GObj.IComponent c) => RemoveTempComponent(c);
    public void AddPersistLate() => AddPersistComponent<C_Mark>("late", true);
    public void Toggle(GObj.IComponent c, bool on) => SetComponentActive(c, on);
}
/// <summary>
/// Two setting components on one object make Spawn throw.
/// </summary>
public class Twin : GObj { [Component] public C_SettingLogic a = new C_SettingLogic(), b = new C_SettingLogic(); }

[Collection("Serial")]
public class GeneralObjectTests
{
    [Fact]
    public void Job_SpawnUpdateComponentsDespawn()
    {
        var guid = Guid.NewGuid();
        var h = SimplePools.Spawn<Hero>(guid);
        Assert.Same(h, GObj.Get(guid));
        Assert.Same(h, GObj.Get<Hero>(guid));
        Assert.Same(h.hp, h.GetComponent<C_Hp>());
        var u = new Updater();
        u.TargetList.Add(h);
        // Read first because a pooled Hero can carry counts from earlier tests.
        var (updates, starts) = (h.hp.updates, h.hp.starts);
        u.Update(0.1f);
        // One update yields one start and one update call.
        Assert.Equal((updates + 1, starts + 1), (h.hp.updates, h.hp.starts));

        h.brain.Start();
        Assert.True(h.brain.IsRunning && h.brain.Fsm.Root.GetChild(0).IsActive);
        // The context passed in again is neither disposed nor replaced.
        var ctx = new MemoryStream();
        h.brain.SetContext(ctx);
        h.brain.SetContext(ctx);
        Assert.True(ctx.CanRead && h.brain.FSMContext == ctx);
        var s = new HeroSettingObj().GetSetting();
        h.setting.SetSetting(s);
        Assert.Same(s, h.setting.Setting);
        // A second SetSetting throws while a setting is held.
        Assert.Throws<Exception>(() => h.setting.SetSetting(s));
        h.logger.Logger.Log("hit");
        Assert.Equal(new[] { "hit" }, h.logger.Logs);
        var prefab = new GameObject("HeroPrefab");
        // The spawned view's Obj points back at h; DespawnUObject clears UObj and deactivates its
        // GameObject.
        h.view.SpawnUObject(prefab);
        var go = h.view.UObj.gameObject;
        Assert.Same(h, h.view.UObj.Obj);
        Assert.True(go.activeSelf);
        h.view.DespawnUObject();
        Assert.Null(h.view.UObj);
        Assert.False(go.activeSelf);

        h.view.SpawnUObject(prefab);
        // Despawn unregisters the Guid, stops the brain, clears the setting and despawns the live
        // view.
        h.Despawn();
        Assert.Null(GObj.Get(guid));
        Assert.False(GObj.Contains(guid));
        Assert.False(h.brain.IsRunning);
        Assert.Null(h.setting.Setting);
        Assert.Null(h.view.UObj);
        Assert.False(go.activeSelf);

        // The pooled object comes back clean: its setting can be set again and it starts anew.
        var again = SimplePools.Spawn<Hero>();
        // The pool hands back the same instance.
        Assert.Same(h, again);
        again.setting.SetSetting(s);
        Assert.Empty(again.logger.Logs);
        u.Update(0.1f);
        // Two starts in all: one after the first spawn's update and one after this respawn's
        // update.
        Assert.Equal(starts + 2, again.hp.starts);
        again.Despawn();
    }

    [Fact]
    public void Components_PublicOnlyLookup_TempDroppedOnDespawn_PersistOnlyDuringInit()
    {
        var h = SimplePools.Spawn<Hero>();
        var found = new List<C_Mark>();
        h.GetComponents(found);
        // The private [Component] is hidden; the one added in AfterInit is public.
        Assert.Single(found);
        Assert.Throws<Exception>(() => h.AddPersistLate());

        h.AddTemp();
        var temp = h.Temp;
        // A temp component is bound to its owner through Obj.
        Assert.Same(h, temp.Obj);
        found.Clear();
        h.GetComponents(found);
        Assert.Equal(2, found.Count);
        // Removing a non-temp component throws; removing one the object does not hold returns
        // false.
        Assert.Throws<Exception>(() => h.RemoveTemp(h.hp));
        Assert.False(h.RemoveTemp(new C_Mark()));
        h.Despawn();
        // Despawn deactivates the temp component and drops it, so the respawned object again finds
        // only the extra mark.
        Assert.False(temp.IsActive);
        found.Clear();
        SimplePools.Spawn<Hero>().GetComponents(found);
        Assert.Single(found);
        h.Despawn();
    }

    [Fact]
    public void InactiveComponentSkipsUpdates_DuplicateIdAndSecondSettingComponentThrow()
    {
        var h = SimplePools.Spawn<Hero>();
        var u = new Updater();
        u.TargetList.Add(h);
        // An inactive component is skipped by updates.
        h.Toggle(h.hp, false);
        var updates = h.hp.updates;
        u.Update(0.1f);
        Assert.Equal(updates, h.hp.updates);
        var other = new Hero();
        // Toggling a component owned by a different object throws.
        Assert.Throws<Exception>(() => other.Toggle(h.hp, true));

        // A Guid already in use cannot be spawned again.
        Assert.Throws<ArgumentException>(() => SimplePools.Spawn<Hero>(h.Id));
        h.Despawn();
        // Twin holds two setting components, which Spawn rejects.
        Assert.Throws<Exception>(() => SimplePools.Spawn<Twin>());
    }
}
