/*
 * Ties configuration data to runtime setting objects. A data holder, either a ScriptableObject
 * asset or a plain serializable object, names a concrete Setting type through SettingType. Its
 * GetSetting creates that Setting once via Setting.Create, caches it, and runs Init, which calls
 * the subclass's OnInit once unless forced. The Setting reads Key, ShowName and Enabled back
 * through its holder. In JSON a Setting is stored only as its Key and is resolved through
 * SettingCenter when read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.Json;
using Newtonsoft.Json;
using Utility.Serializable;
using Utility.TextSystem;
using System.Linq;

// ===== 使用方式 =====
// 创建SettingScriptableObject的派生类和Setting的派生类
// 其中SettingScriptableObject的派生类作为设定配置的orm载体，而Setting的派生类作为设定类使用

namespace Utility.SettingSystem
{
    [DefaultJsonConverter]
    public class SettingConverter : JsonConverter<Setting>
    {
        /// <summary>
        /// Reads the token as the key and looks it up among loaded settings of the declared type;
        /// an unknown key yields null rather than an error, because throwException is left false.
        /// </summary>
        public override Setting ReadJson(JsonReader reader, Type objectType, Setting existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            string key = (string)reader.Value;
            return SettingCenter.GetSetting(objectType, key);
        }

        public override void WriteJson(JsonWriter writer, Setting value, JsonSerializer serializer)
        {
            // Only the key is written, so the data behind a setting never reaches the JSON;
            // reading it back needs a setting with the same key loaded in SettingCenter.
            writer.WriteValue(value.Key);
        }
    }

    public abstract class SettingScriptableObject : ScriptableObject, ISettingObject, IValidatable
    {
        [JsonIgnore]
        protected Setting setting;
        [JsonIgnore][SerializeField] bool enabled = true;                   // 是否启用
        [JsonIgnore][SerializeField] string showName;                       // 显示名称
        [JsonIgnore] public abstract Type SettingType { get; }

        /// <summary>
        /// Creates the Setting lazily and keeps it for later calls. Init runs on every call but
        /// does nothing after its first success unless forceInit is true; when SettingType is null,
        /// Create returns null and so does this.
        /// </summary>
        public Setting GetSetting(bool forceInit = false)
        {
            if (setting == null)
            {
                setting = Setting.Create(SettingType, this);
            }

            setting?.Init(forceInit);

            return setting;
        }

        public virtual bool IsValid() => true;

        // ISettingObject接口实现
        [JsonIgnore] public bool Enabled { get => enabled; set => enabled = value; }
        /// <summary>
        /// The asset's object name is the key, so renaming the asset changes the key that
        /// SettingCenter and the JSON converter match on.
        /// </summary>
        [JsonIgnore] public string Key => name;
        [JsonIgnore]
        public string ShowName
        {
            get => string.IsNullOrEmpty(showName) ? Key : showName;
            set => showName = value;
        }
        public void SetShowName(string showname) => ShowName = showname;
        // 额外工具属性
        public bool HasShowName => showName.NotNullOrEmpty();
        public virtual void OnCreate() { }
        public virtual void Normalize() { }
        public override string ToString()
        {
            return $"{GetType().Name}_{Key}";
        }
    }

    [Serializable]
    public abstract class SettingObject : ISettingObject, IValidatable, ICloneable
    {
        [JsonIgnore]
        protected Setting setting;
        [SerializeField] string key;
        [SerializeField] string showName;

        [JsonIgnore] public abstract Type SettingType { get; }

        public Setting GetSetting(bool forceInit = false)
        {
            if (setting == null)
            {
                setting = Setting.Create(SettingType, this);
            }

            setting.Init(forceInit);

            return setting;
        }

        public virtual bool IsValid() => true;

        //==============ISettingObject==============
        [JsonIgnore] public virtual string Key { get => key; set => key = value; }
        [JsonIgnore] public virtual string ShowName { get => string.IsNullOrEmpty(showName) ? Key : showName; set => showName = value; }
        [JsonIgnore] public virtual bool Enabled => true;

        protected SettingObject(string key) => Key = key;
        /// <summary>
        /// Without an explicit key the key is the runtime type name, and ToString below then prints
        /// only the type name.
        /// </summary>
        protected SettingObject() => Key = GetType().Name;
        public virtual void Normalize() { }

        public override string ToString()
        {
            string typeName = GetType().Name;
            return Key == typeName ? typeName : $"{typeName}_{Key}";
        }

        /// <summary>
        /// Copies by a JsonUtility round trip, so only fields Unity serializes carry over; the
        /// cached setting field is not among them, so the clone builds its own Setting on its first
        /// GetSetting.
        /// </summary>
        object ICloneable.Clone() => UnityEngine.JsonUtility.FromJson(UnityEngine.JsonUtility.ToJson(this), GetType());
    }

    [JsonConverter(typeof(SettingConverter))]
    public abstract class Setting : IValidatable
    {
        bool initialized;

        /// <summary>
        /// Needs a type with a public parameterless constructor. The holder is attached before
        /// OnCreate runs, so OnCreate can already read Key and the holder's data.
        /// </summary>
        public static Setting Create(Type type, ISettingObject settingObject)
        {
            if (type == null) return default;

            var setting = Activator.CreateInstance(type) as Setting;
            setting.SettingObject = settingObject;
            setting.OnCreate();

            return setting;
        }

        public virtual bool IsValid() => SettingObject?.IsValid() ?? false;

        public bool Enabled => SettingObject.Enabled;
        protected virtual void OnCreate() { }
        /// <summary>
        /// The flag is set before OnInit, so a nested Init call made while OnInit runs returns at
        /// once instead of recursing. On an exception the flag is cleared, the type and key are
        /// logged, and the exception is rethrown, so a later call retries.
        /// </summary>
        public void Init(bool forceInit = false)
        {
            if (initialized && !forceInit) return;
            try
            {
                initialized = true;
                OnInit();
            }
            catch (Exception)
            {
                initialized = false;
                Debug.LogError("Setting init error: " + this.GetType().Name + " -- " + Key);
                throw;
            }
        }
        protected virtual void OnInit() { }

        public string Key => SettingObject.Key;
        public virtual string ShowName => SettingObject.ShowName;
        protected ISettingObject SettingObject { get; set; }

        public override string ToString()
        {
            string typeName = SettingObject.GetType().Name;
            // When the holder's type name equals its key, which is the default key of
            // SettingObject, this prints only the Setting type name; otherwise the key is appended
            // after an underscore.
            return (typeName == SettingObject.Key) ? GetType().Name : $"{GetType().Name}_{Key}";
        }
    }

    public class SettingScriptableObject<TSetting> : SettingScriptableObject, ISettingObject<TSetting> where TSetting : Setting, new()
    {
        public override Type SettingType => typeof(TSetting);
        public new TSetting GetSetting(bool forceInit = false) => (TSetting)base.GetSetting(forceInit);
    }

    public class SettingObject<TSetting> : SettingObject, ISettingObject<TSetting> where TSetting : Setting, new()
    {
        public SettingObject() { }
        public SettingObject(string key) : base(key) { }
        public override Type SettingType => typeof(TSetting);
        public new TSetting GetSetting(bool forceInit = false) => (TSetting)base.GetSetting(forceInit);
    }

    public class Setting<TSettingObject> : Setting where TSettingObject : ISettingObject
    {
        /// <summary>
        /// Hides the base property with a cast to the concrete holder type; a holder of another
        /// type throws InvalidCastException on access.
        /// </summary>
        protected TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }

    public static class SettingUtility
    {
        /// <summary>
        /// Runs lazily: holders are converted only while the result is enumerated, and each
        /// enumeration calls GetSetting again, so with forceInit every pass reruns OnInit. Null
        /// holders are dropped unless keepNull is set, in which case they map to null entries.
        /// </summary>
        public static IEnumerable<TSetting> TakeSettings<TSetting>(this IEnumerable<ISettingObject<TSetting>> list, bool forceInit = false, bool keepNull = false) where TSetting : Setting, new()
        {
            bool _NotNull(object obj) => obj != null;
            TSetting _TakeSetting(ISettingObject<TSetting> obj)
            {
                if (obj == null) return default;
                return obj.GetSetting();
            }
            TSetting _TakeSetting_ForceInit(ISettingObject<TSetting> obj)
            {
                if (obj == null) return default;
                return obj.GetSetting(forceInit: true);
            }

            var enumerable = keepNull ? list : list.Where(_NotNull);

            return forceInit ? enumerable.Select(_TakeSetting_ForceInit) : enumerable.Select(_TakeSetting);
        }

        public static Dictionary<string, TSetting> ToSettingDict<TSetting>(this IEnumerable<TSetting> list, bool throwException = false) where TSetting : Setting, new()
        {
            var dict = new Dictionary<string, TSetting>();
            foreach (var item in list)
            {
                var key = item.Key;
                // Items with an empty key are skipped; on a repeated key the first item wins
                // unless throwException is set.
                if (key.IsNullOrEmpty()) continue;

                if (dict.ContainsKey(key))
                {
                    if (throwException) throw new ArgumentException("Repeated item key: " + key);
                    else continue;
                }

                dict.Add(key, item);
            }
            return dict;
        }
    }

    /// <summary>
    /// An empty base class that adds nothing to SettingScriptableObject, so it serves only to set
    /// singleton holders apart by type.
    /// </summary>
    public abstract class SingletonSettingObject : SettingScriptableObject
    {
    }

    public abstract class SingletonSetting : Setting { }

    public abstract class SingletonSettingObject<TSetting> : SingletonSettingObject, ISettingObject<TSetting> where TSetting : SingletonSetting, new()
    {
        public override Type SettingType => typeof(TSetting);
        public new TSetting GetSetting(bool forceInit = false) => (TSetting)base.GetSetting(forceInit);
    }

    public abstract class SingletonSetting<TSettingObject> : SingletonSetting where TSettingObject : ISettingObject
    {
        protected TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}
