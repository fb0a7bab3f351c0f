/*
 * Holds one Setting per component. It can be assigned once, either directly or looked up through
 * SettingCenter by key or by type alone, and is cleared on reset so a reused component can take a
 * new one.
 */
using System;
using Utility.SettingSystem;

namespace Utility.GeneralObject
{
    public class C_SettingLogic : GeneralObject.BaseComponent
    {
        private Setting m_setting = null;
        public Setting Setting => m_setting;
        public string Key => m_setting?.Key;

        #region protected
        protected void SetSetting(Setting value)
        {
            // A second assignment before OnReset throws, and a null value throws
            // NullReferenceException, so the field is either unset or a non-null setting.
            if (m_setting != null)
            {
                throw new Exception("Setting already exist");
            }
            m_setting = value ?? throw new NullReferenceException(nameof(value));
        }
        #endregion

        protected override void OnReset()
        {
            base.OnReset();
            m_setting = null;
        }

    }

    public class C_SettingLogic<TSetting> : C_SettingLogic where TSetting : Setting
    {
        /// <summary>
        /// 查询使用的Setting
        /// </summary>
        public new TSetting Setting => (TSetting)base.Setting;
        public void SetSetting(TSetting value)
        {
            base.SetSetting(value);
        }
        public void SetSetting(string key)
        {
            var setting = SettingCenter.GetSetting<TSetting>(key);
            base.SetSetting(setting);
        }
        public void SetSetting()
        {
            var setting = SettingCenter.GetSetting<TSetting>();
            base.SetSetting(setting);
        }
        public void SetSetting(TSetting setting, bool useFallback)
        {
            // With useFallback, a null setting is replaced by the keyless lookup for the type;
            // without it, null reaches the base and throws.
            if (useFallback && setting == null)
            {
                setting = SettingCenter.GetSetting<TSetting>();
            }
            base.SetSetting(setting);
        }
    }
}
