/*
 * Tests the setting system. An asset, either a SettingObject or a ScriptableObject-based one,
 * yields a single Setting keyed by name. SettingCenter loads the enabled assets under the Settings
 * resource path into a registry looked up by type and key. A JSON converter writes a setting as
 * its key and reads it back as the registry instance. EngineHost.PlaceResource puts assets where
 * LoadSettings finds them, and tests clear those resources before and after use because the
 * registry is global.
 */
using Newtonsoft.Json;
using UnityEngine;
using Utility.SettingSystem;
using Xunit;

namespace SettingTests;

public class HpSetting : Setting
{
    /// <summary>
    /// Counts OnInit calls to show when initialization runs.
    /// </summary>
    public int inits;
    protected override void OnInit() => inits++;
}
public class HpObj : SettingObject<HpSetting>
{
    public HpObj() { }
    public HpObj(string key) : base(key) { }
}
/// <summary>
/// Reads damage from the asset that produced this setting.
/// </summary>
public class WeaponSetting : Setting<WeaponObj> { public int Damage => SettingObject.damage; }
public class WeaponObj : SettingScriptableObject<WeaponSetting> { public int damage; }
/// <summary>
/// Its init always throws, which aborts LoadSettings.
/// </summary>
public class BadSetting : Setting { protected override void OnInit() => throw new InvalidOperationException("bad"); }
public class BadObj : SettingScriptableObject<BadSetting> { }
public class Holder { public WeaponSetting weapon; }

[Collection("Serial")]
public class SettingTests
{
    /// <summary>
    /// Registers a WeaponObj under Settings/ plus its name, and that name becomes the setting key.
    /// </summary>
    static WeaponObj Place(string name, int damage = 0, bool enabled = true)
    {
        var obj = ScriptableObject.CreateInstance<WeaponObj>();
        obj.name = name;
        obj.damage = damage;
        obj.Enabled = enabled;
        EngineHost.PlaceResource("Settings/" + name, obj);
        return obj;
    }

    /// <summary>
    /// Captures standard error during the action and restores it in finally even if the action
    /// throws.
    /// </summary>
    static string CaptureError(Action action)
    {
        var old = Console.Error;
        var writer = new StringWriter();
        Console.SetError(writer);
        try { action(); }
        finally { Console.SetError(old); }
        return writer.ToString();
    }

    [Fact]
    public void SettingObject_GivesOneSettingAndInitsOnce()
    {
        var obj = new HpObj("hero");
        var setting = obj.GetSetting();
        Assert.Equal("hero", setting.Key);
        // ToString joins the type name and key with an underscore.
        Assert.Equal("HpSetting_hero", setting.ToString());
        // The same instance comes back and OnInit has run once; forceInit runs it again on that
        // instance.
        Assert.Same(setting, obj.GetSetting());
        Assert.Equal(1, setting.inits);
        ((ISettingObject<HpSetting>)obj).GetSetting(forceInit: true);
        Assert.Equal(2, setting.inits);
        // The default key is the object's type name, which ToString leaves out.
        Assert.Equal("HpSetting", new HpObj().GetSetting().ToString());
    }

    [Fact]
    public void SettingCenter_LoadsLooksUpSortsAndAdds()
    {
        EngineHost.ClearResources();
        EngineHost.PlaceResource("Settings/Bad", ScriptableObject.CreateInstance<BadObj>());
        // A failing init aborts the load, which leaves the registry not loaded.
        Assert.Throws<InvalidOperationException>(() => SettingCenter.LoadSettings(true));
        WeaponSetting missing = null;
        // After the failed load, a lookup logs an error and returns null instead of throwing.
        var log = CaptureError(() => missing = SettingCenter.GetSetting<WeaponSetting>("Sword2"));
        Assert.Contains("Settings are not loaded!", log);
        Assert.Null(missing);

        EngineHost.ClearResources();
        // Old is disabled and not loaded: lookup returns null, or throws when the second argument
        // is true.
        Place("Sword10"); Place("Sword2", 7); Place("Sword1"); Place("Old", enabled: false);
        SettingCenter.LoadSettings(true);
        Assert.Equal("Sword2", SettingCenter.GetSetting<WeaponSetting>("Sword2").Key);
        Assert.Equal(7, SettingCenter.GetSetting<WeaponSetting>("Sword2").Damage);
        Assert.Null(SettingCenter.GetSetting<WeaponSetting>("Old"));
        Assert.Throws<Exception>(() => SettingCenter.GetSetting<WeaponSetting>("Old", true));
        // Numeric suffixes sort by value, so Sword2 comes before Sword10.
        Assert.Equal(new[] { "Sword1", "Sword2", "Sword10" }, SettingCenter.GetSettings<WeaponSetting>().Select(s => s.Key));
        Assert.Empty(SettingCenter.GetSettings<HpSetting>());

        var axe = ScriptableObject.CreateInstance<WeaponObj>();
        axe.name = "Axe";
        // Adds a setting from an asset never placed as a resource; the list stays sorted with Axe
        // first.
        SettingCenter.AddSetting(axe.GetSetting(), false);
        Assert.Same(axe.GetSetting(), SettingCenter.GetSetting<WeaponSetting>("Axe"));
        Assert.Equal(new[] { "Axe", "Sword1", "Sword2", "Sword10" }, SettingCenter.GetSettings<WeaponSetting>().Select(s => s.Key));
        EngineHost.ClearResources();
    }

    [Fact]
    public void SettingConverter_WritesKeyAndReadsRegistryInstance()
    {
        EngineHost.ClearResources();
        Place("Sword2");
        SettingCenter.LoadSettings(true);
        var sword2 = SettingCenter.GetSetting<WeaponSetting>("Sword2");
        // A setting serializes as its key, and reading a known key returns the registered instance
        // itself; an unknown key gives null.
        Assert.Equal("\"Sword2\"", JsonConvert.SerializeObject(sword2));
        Assert.Same(sword2, JsonConvert.DeserializeObject<Holder>("{\"weapon\":\"Sword2\"}").weapon);
        Assert.Null(JsonConvert.DeserializeObject<Holder>("{\"weapon\":\"Nope\"}").weapon);
        EngineHost.ClearResources();
    }
}
