/*
 * Checks that compare one DataBoard entry with a fixed value. Each node reads only the typed store
 * matching its kind. A missing int, float or bool is treated as zero or false, while a missing or
 * null object fails the not-null check. The CheckType given at construction picks the comparison,
 * and any other CheckType value yields false.
 */
namespace Utility.BehaviourTree
{
    [HideFromCreateMenu]
    public class CheckNotNullNode<T> : CheckDataboardNode where T : class
    {
        public CheckNotNullNode(string key) : base(key) { }

        protected override bool Check(DataBoard databoard)
        {
            // Both conditions are needed, because a key can hold a stored null and TryGet returns
            // true for it.
            return databoard.TryGet<T>(key, out T obj) && obj != null;
        }
    }

    [HideFromCreateMenu]
    public class CheckNotNullNode : CheckNotNullNode<object>
    {
        public CheckNotNullNode(string key) : base(key) { }
    }

    [HideFromCreateMenu]
    public class CheckIntNode : CheckDataboardNode
    {
        private int value;
        private CheckType type;
        public CheckIntNode(string key, int value, CheckType type) : base(key)
        {
            this.value = value;
            this.type = type;
        }

        protected override bool Check(DataBoard databoard)
        {
            // A missing key reads as 0. For example, when ammo was never set, CheckGreater("ammo",
            // 0) fails and CheckLessEqual("ammo", 0) passes.
            int data = databoard.TryGet(key, out data) ? data : 0;
            switch (type)
            {
                case CheckType.Equal:
                    return data == value;
                case CheckType.Greater:
                    return data > value;
                case CheckType.GreaterEqual:
                    return data >= value;
                case CheckType.Less:
                    return data < value;
                case CheckType.LessEqual:
                    return data <= value;
                default:
                    return false;
            }
        }
    }


    [HideFromCreateMenu]
    public class CheckFloatNode : CheckDataboardNode
    {
        private float value;
        private CheckType type;

        public CheckFloatNode(string key, float value, CheckType type) : base(key)
        {
            this.value = value;
            this.type = type;
        }

        protected override bool Check(DataBoard databoard)
        {
            float data = databoard.TryGet(key, out data) ? data : 0f;
            switch (type)
            {
                case CheckType.Equal:
                    // Uses exact float equality, so values produced by arithmetic can miss the
                    // target through rounding.
                    return data == value;
                case CheckType.Greater:
                    return data > value;
                case CheckType.GreaterEqual:
                    return data >= value;
                case CheckType.Less:
                    return data < value;
                case CheckType.LessEqual:
                    return data <= value;
                default:
                    return false;
            }
        }
    }


    [HideFromCreateMenu]
    public class CheckBoolNode : CheckDataboardNode
    {
        private bool value;
        public CheckBoolNode(string key, bool value) : base(key)
        {
            this.value = value;
        }

        protected override bool Check(DataBoard databoard)
        {
            // An absent key reads as false, so CheckBool(key, false) passes when the key was never
            // set.
            bool data = databoard.TryGet(key, out data) ? data : false;
            return data == value;
        }
    }
}
