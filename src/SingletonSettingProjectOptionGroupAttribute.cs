/*
 * A group attribute that passes its name and order unchanged to ProjectOptionGroupAttribute.
 */
namespace Utility
{
    public class SingletonSettingProjectOptionGroupAttribute : ProjectOptionGroupAttribute
    {
        public SingletonSettingProjectOptionGroupAttribute(string groupName = "", int order = 0) : base(groupName, order)
        {
        }
    }
}
