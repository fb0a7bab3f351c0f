/*
 * Attributes read by ResetUtility: OnReset marks methods to call once member resets are done, and
 * Reset marks a field or property with how to reset it and an optional value.
 */
using System;

namespace Utility {
    [AttributeUsage(AttributeTargets.Method)]
    public class OnResetAttribute : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ResetAttribute : Attribute {
        public ResetTypes resetType;
        public object defaultValue;
        public ResetAttribute() { }
        public ResetAttribute(ResetTypes resetType) => this.resetType = resetType;
        public ResetAttribute(ResetTypes resetType, object defaultValue) : this(resetType) => this.defaultValue = defaultValue;
        public ResetAttribute(object defaultValue) => this.defaultValue = defaultValue;
    }
}
