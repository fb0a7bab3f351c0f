/*
 * State script holding children to enter automatically. At transition end, when its state is top
 * active, it enters each listed child in order, each through its own EnterState transition. The
 * list is emptied on despawn.
 */
using System.Collections.Generic;

namespace Utility.FSMSystem
{
    /// <summary>
    /// 将任何state设置为默认激活后，它的parent在转换结束且处于最顶层激活时，
    /// 会依次enter这些默认激活的child，列表中最后一个最后enter。
    /// </summary>
    public class SS_DefaultActiveChild : FSMStateScript
    {
        public List<FSMState> DefaultActiveChildList { get; } = new List<FSMState>(1);

        public override void OnTransitionEnd(FSMTransitionContext context)
        {
            base.OnTransitionEnd(context);

            if (State.IsTopActive)
            { 
                foreach (FSMState child in DefaultActiveChildList)
                { 
                    FSM.EnterState(child);
                }
            }
        }
        protected override void OnDespawn(PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            DefaultActiveChildList.Clear();
        }
    }
}
