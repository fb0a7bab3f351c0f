using System;
using Utility.ObserverPattern;
using Utility.SettingSystem;

namespace Utility.SettingSystem
{
    public interface ISettingObject : IValidatable
    {
        string Key { get; }
        string ShowName { get; }
        Type SettingType { get; }
        /// <summary>
        /// The bool defaults to false, so a plain call passes false; passing true runs the
        /// Setting's Init again.
        /// </summary>
        Setting GetSetting(bool forceInit = false);
        bool Enabled { get; }
        void Normalize();
    }
    public interface ISettingObject<out TSetting> : ISettingObject
        where TSetting : Setting, new()
    {
        /// <summary>
        /// Hides the base GetSetting with a typed return; a call through the base interface uses
        /// the untyped member.
        /// </summary>
        new TSetting GetSetting(bool forceInit = false);
    }


}
