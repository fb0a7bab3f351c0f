/*
 * Loads every enabled setting asset from Resources, initializes each asset's Setting, and then
 * serves lookups by Setting type and key. LoadSettings groups the assets by the Setting type they
 * create. A per-type Settings collection is built lazily on first request and holds a key
 * dictionary and a sorted read-only list. Every lookup goes through GetSettingsInternal, which
 * will not answer until loading has finished unless forced. AddSetting inserts settings made at
 * runtime into these collections.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Utility.TextSystem;

namespace Utility.SettingSystem
{
    public static class SettingCenter
    {
        enum States
        {
            NotLoaded,
            Loading,
            Loaded
        }

        static States loadState;
        static ILookup<Type, SettingScriptableObject> settingObjectLookup;
        static Dictionary<Type, Settings> settingDict;


        static Settings GetSettingsInternal(Type type, bool forceGet = false)
        {
            // Before loading completes this logs and returns null, so every public getter returns
            // null, or throws when asked to, instead of reading a half-built lookup.
            if (!forceGet && loadState != States.Loaded)
            {
                Debug.LogError("Settings are not loaded!");
                return default;
            }

            // Only subclasses of Setting get a collection; the lookup yields an empty group for a
            // type that no asset produces, so such a type gets an empty collection rather than
            // null.
            if (!settingDict.TryGetValue(type, out var settings) && type.IsSubclassOf(typeof(Setting)))
            {
                settings = new Settings(type, settingObjectLookup[type]);
                settingDict[type] = settings;
            }

            return settings;
        }

        public static void LoadSettings(bool forceReload = false)
        {
            // A nested call made while loading is still in progress returns without doing
            // anything.
            if (loadState == States.Loading) return;

            try
            {
                // Uses | so both operands are evaluated. It loads when nothing is loaded yet or
                // when a reload is forced; an already loaded state with no force goes straight to
                // finally.
                if (loadState == States.NotLoaded | forceReload)
                {
                    loadState = States.Loading;
                    settingObjectLookup = Resources.LoadAll<SettingScriptableObject>("").Where(obj => obj && obj.Enabled).ToLookup(obj => obj.SettingType);
                    settingDict = new Dictionary<Type, Settings>();

                    foreach (var group in settingObjectLookup)
                    {
                        foreach (var obj in group)
                        {
                            // Forcing init reruns OnInit for every enabled asset on each load or
                            // reload, so failures surface during loading rather than at first use.
                            obj.GetSetting(true);
                        }
                    }

                    loadState = States.Loaded;
                    Debug.Log("设定加载成功");
                }
            }
            finally
            {
                // An exception leaves the state at Loading; this puts it back to NotLoaded so a
                // later call can try again, while the exception still propagates.
                if (loadState != States.Loaded)
                {
                    loadState = States.NotLoaded;
                    Debug.Log("设定加载失败");
                }
            }
        }

        public static Setting GetSetting(Type settingType, string key, bool throwException = false)
        {
            Setting setting = null;

            var settings = GetSettingsInternal(settingType);
            if (settings != null && key != null)
            {
                settings.dict.TryGetValue(key, out setting);
            }

            if (setting == null && throwException)
            {
                throw new Exception($"Cannot find setting of type {settingType.Name}: {key ?? "null"}");
            }

            return setting;
        }

        public static TSetting GetSetting<TSetting>(string key, bool throwException = false) where TSetting : Setting
        {
            return (TSetting)GetSetting(typeof(TSetting), key, throwException);
        }

        public static Setting GetSetting(Type settingType, bool throwException = false)
        {
            var setting = GetSettingsInternal(settingType)?.firstSetting;

            if (setting == null && throwException)
            {
                throw new Exception($"Cannot find setting of type {settingType.Name}");
            }

            return setting;
        }

        public static TSetting GetSetting<TSetting>(bool throwException = false) where TSetting : Setting
        {
            return (TSetting)GetSetting(typeof(TSetting), throwException);
        }


        public static IReadOnlyList<Setting> GetSettings(Type settingType)
        {
            return GetSettingsInternal(settingType)?.GetList();
        }

        public static IReadOnlyList<TSetting> GetSettings<TSetting>() where TSetting : Setting
        {
            return GetSettingsInternal(typeof(TSetting))?.GetList<TSetting>();
        }

        public static void AddSetting<TSetting>(TSetting setting, bool forceAdd) where TSetting : Setting
        {
            // forceAdd skips only the loaded-state check. A setting whose key is already present
            // replaces the stored one, and the list is rebuilt.
            GetSettingsInternal(typeof(TSetting), forceAdd).Add(setting);
        }

        public static void LogSettings(Type settingType)
        {
            using (var textBuilder = TextBuilder.Spawn())
            {
                var list = GetSettings(settingType);
                textBuilder.AppendLine($"{settingType.Name}[{list?.Count ?? 0}]");
                if (list is not null)
                {
                    foreach (var setting in list)
                    {
                        textBuilder.AppendLine(setting.Key);
                    }
                }

                Debug.Log(textBuilder);
            }
        }

        public static void LogSettings<TSetting>() where TSetting : Setting
        {
            LogSettings(typeof(TSetting));
        }

        public static void LogAllSettings()
        {
            foreach (var settingType in settingDict.Keys)
            {
                LogSettings(settingType);
            }
        }

        class Settings
        {
            public Setting firstSetting;
            public readonly Dictionary<string, Setting> dict;

            readonly Type settingType;
            object m_list;

            public Settings(Type settingType, IEnumerable<SettingScriptableObject> settings)
            {
                this.settingType = settingType;
                // Keys are asset names, and ToDictionary throws ArgumentException if two enabled
                // assets for the same type share a name. GetSetting here normally just returns the
                // instance LoadSettings already initialized.
                dict = settings.ToDictionary(obj => obj.name, obj => obj.GetSetting());
                BuildList();
            }

            public void Add(Setting setting)
            {
                dict[setting.Key] = setting;
                BuildList();
            }

            void BuildList()
            {
                var readOnlyListType = typeof(System.Collections.ObjectModel.ReadOnlyCollection<>).MakeGenericType(settingType);
                var array = Array.CreateInstance(settingType, dict.Count);
                int i = 0;
                foreach (var setting in dict.Values)
                {
                    // Taken in dictionary order before the sort below, so firstSetting need not be
                    // element 0 of the sorted list; with an empty dictionary it keeps its previous
                    // value.
                    if (i == 0) firstSetting = setting;
                    array.SetValue(setting, i++);
                }

                Array.Sort(array, NaturalComparator.Inst);
                // The array's element type is the concrete setting type, so the wrapper is a
                // ReadOnlyCollection of that type. Because IReadOnlyList is covariant, GetList can
                // view it as IReadOnlyList<Setting>, and GetList<TSetting> works for that type or
                // any of its base types.
                m_list = Activator.CreateInstance(readOnlyListType, array);
            }

            public IReadOnlyList<Setting> GetList() => (IReadOnlyList<Setting>)m_list;
            public IReadOnlyList<TSetting> GetList<TSetting>() where TSetting : Setting => (IReadOnlyList<TSetting>)m_list;
        }
    }
}
