/*
 * Fluent helpers for building trees. SetName renames a node and returns it under its own static
 * type so calls can chain. BTNodes wraps node constructors in short factories, which are wired
 * together with Add, e.g. Root().Add(Sequence().Add(Check(...), Act(...))).
 */
using System;

namespace Utility.BehaviourTree
{
    public static class BTNodeUtility
    {
        /// <summary>
        /// Generic over TNode so that Wait(1f).SetName("Cooldown") is still typed as a WaitNode for
        /// the caller.
        /// </summary>
        public static TNode SetName<TNode>(this TNode node, string name) where TNode : BTNode
        {
            node.Name = name;
            return node;
        }
    }

    /// <summary>
    /// BT节点工厂方法
    /// </summary>
    public static class BTNodes
    {
        public static BTRootNode Root() => new BTRootNode();

        public static SelectorNode Select() => new SelectorNode();
        public static SequenceNode Sequence() => new SequenceNode();
        public static RandomSelectorNode RndSelect() => new RandomSelectorNode();

        public static AlwaysSucceedNode Success() => new AlwaysSucceedNode();
        public static AlwaysFailNode Fail() => new AlwaysFailNode();

        /// <summary>
        /// A null board makes the DataNode inherit its parent's board on first use.
        /// </summary>
        public static DataNode Data(DataBoard databoard = null) => new DataNode(databoard);
        public static IfNode If(Func<DataBoard, bool> condition) => new IfNode(condition);
        public static InverterNode Invert() => new InverterNode();
        /// <summary>
        /// Any negative count, including the default -1, repeats forever and never reports Success.
        /// </summary>
        public static RepeaterNode Repeat(int count = -1) => new RepeaterNode(count);
        public static UntilFailNode UntilFail() => new UntilFailNode();
        public static UntilSuccessNode UntilSuccess() => new UntilSuccessNode();

        public static ActNode Act(Action<DataBoard> action) => new ActNode(action);
        public static TaskNode Task(Func<DataBoard, Status> taskFunc) => new TaskNode(taskFunc);
        public static CheckNode Check(Func<DataBoard, bool> condition) => new CheckConditionNode(condition);

        /// <summary>
        /// Checks as object, so a stored reference of any type counts as long as it is not null.
        /// </summary>
        public static CheckNode CheckNotNull(string key) => new CheckNotNullNode(key);
        public static CheckNode CheckNotNull<T>(string key) where T : class => new CheckNotNullNode<T>(key);

        /// <summary>
        /// The int and float overloads are picked by the literal's type and read separate DataBoard
        /// stores. CheckEqual("hp", 3) only sees values set as int, and CheckEqual("hp", 3f) only
        /// sees values set as float. A missing entry reads as zero.
        /// </summary>
        public static CheckNode CheckEqual(string key, int value) => new CheckIntNode(key, value, CheckType.Equal);
        public static CheckNode CheckGreater(string key, int value) => new CheckIntNode(key, value, CheckType.Greater);
        public static CheckNode CheckGreaterEqual(string key, int value) => new CheckIntNode(key, value, CheckType.GreaterEqual);
        public static CheckNode CheckLess(string key, int value) => new CheckIntNode(key, value, CheckType.Less);
        public static CheckNode CheckLessEqual(string key, int value) => new CheckIntNode(key, value, CheckType.LessEqual);

        public static CheckNode CheckEqual(string key, float value) => new CheckFloatNode(key, value, CheckType.Equal);
        public static CheckNode CheckGreater(string key, float value) => new CheckFloatNode(key, value, CheckType.Greater);
        public static CheckNode CheckGreaterEqual(string key, float value) => new CheckFloatNode(key, value, CheckType.GreaterEqual);
        public static CheckNode CheckLess(string key, float value) => new CheckFloatNode(key, value, CheckType.Less);
        public static CheckNode CheckLessEqual(string key, float value) => new CheckFloatNode(key, value, CheckType.LessEqual);

        /// <summary>
        /// With value false, an absent key passes, since a missing bool is read as false.
        /// </summary>
        public static CheckNode CheckBool(string key, bool value = true) => new CheckBoolNode(key, value);

        public static WaitNode Wait(float t) => new WaitNode(t);
        /// <summary>
        /// Logs on every tick it runs and reports the given status, Success by default.
        /// </summary>
        public static PrintNode Print(string str, Status status = Status.Success) => new PrintNode(str, status);
    }
}
