/*
 * Top of a tree: owns a fresh DataBoard that descendants inherit, advances its clock before each
 * tick, and reports Running until the child finishes.
 */
using System.Text;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// BT的入口节点，有着默认的DataBoard
    /// </summary>
    [HideFromCreateMenu]
    public class BTRootNode : DecoratorNode
    {
        public BTRootNode()
        {
            DataBoard = new DataBoard();
        }

        //根节点子节点无论成功与否只要结束就表示状态结束
        protected override Status OnUpdate()
        {
            // A child Failure becomes Success here. A child Error still ends as Error, because
            // DecoratorNode.OnPostUpdate checks the child after this returns.
            running = ChildNode.Update() == Status.Running;
            return running ? Status.Running : Status.Success;
        }

        //tree主体认为当无输入dt时，时间不变，只执行更新次数+1
        public void Update() => Update(0f);

        //当输入dt时，更新内部时间和执行更新次数
        public void Update(float dt)
        {
            DataBoard.UpdateTime(dt);
            base.Update();
        }

        private bool running = true;
        public string GetTreeString()
        {
            if (ChildNode != null)
            {
                string str = BuildString(stringBuilder).ToString();
                // The builder is static and shared by every root, so it is cleared after each use.
                stringBuilder.Clear();
                return str;
            }
            return "Behaviour Tree is empty";
        }
        private static StringBuilder stringBuilder = new StringBuilder();
    }
}
