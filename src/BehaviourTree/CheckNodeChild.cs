/*
 * Checks that validate their input before testing. CheckDataboardNode stores a DataBoard key and
 * turns a null or empty key into an Error. CheckConditionNode runs a caller's predicate and errors
 * if the predicate is null.
 */
using System;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 通过委托或等式来检测结果的检查节点
    /// </summary>
    public abstract class CheckDataboardNode : CheckNode
    {
        protected string key;

        public CheckDataboardNode(string key)
        {
            this.key = key;
        }

        protected override bool OnPreUpdate()
        {
            // Failing here makes Update return Error before Check is reached.
            if (string.IsNullOrEmpty(key))
            {
                Error("Key is null or empty");
                return false;
            }
            return true;
        }
    }

    [HideFromCreateMenu]
    public class CheckConditionNode : CheckNode
    {
        private Func<DataBoard, bool> condition;

        public CheckConditionNode(Func<DataBoard, bool> condition)
        {
            this.condition = condition;
        }

        protected override bool OnPreUpdate()
        {
            if (condition == null)
            {
                Error("Condition is null");
                return false;
            }
            return true;
        }

        protected override bool Check(DataBoard databoard)
        {
            // Reads the node's own DataBoard property, which is the same board CheckNode passes
            // in.
            return condition.Invoke(DataBoard);
        }
    }
}
