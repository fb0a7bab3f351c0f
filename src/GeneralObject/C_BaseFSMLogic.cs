/*
 * Wraps an FSM in a pooled component. The FSM is built when the owner is created, advanced on each
 * update through the update context, and entered or left through Start and Stop. An optional
 * context object is handed to the FSM on entry; it is replaced through SetContext and disposed
 * when replaced or when the component is reset. The generic subclasses only pick the FSM type to
 * spawn and republish the protected start and context calls as public, the three-argument form
 * with a typed context.
 */
using System;
using Utility.FSMSystem;
using Utility.PoolSystem;
using Utility.UpdaterSystem;
namespace Utility.GeneralObject
{
    public abstract class C_BaseFSMLogic : GeneralObject.BaseComponent
    {
        protected FSM fsm;
        private FSM.FSMDebugger m_fsmDebugger;

        public abstract FSM CreateFSM();

        public bool IsRunning => fsm.IsInFSM;

        public object FSMContext
        {
            get;
            protected set;
        }


        protected override void OnCreate(GeneralObject obj)
        {
            base.OnCreate(obj);
            // The FSM is made here and not in OnReset, so a reset exits it but keeps the same
            // instance.
            fsm = CreateFSM();
            fsm.Obj = obj;
            fsm.Name = obj.Name + "FSM";
        }
        protected override void OnReset()
        {
            base.OnReset();
            FSMUtility.ExitFSM(fsm);

            (FSMContext as IDisposable)?.Dispose();
            FSMContext = null;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            context.Update(fsm);
        }



        /// <summary>
        /// A null param keeps the current context, so Start() re-enters with whatever SetContext
        /// stored earlier.
        /// </summary>
        protected void Start(object param = null)
        {
            if (param != null)
            {
                SetContext(param);
            }
            FSMUtility.EnterFSM(fsm, FSMContext);
        }
        public void Stop()
        {
            FSMUtility.ExitFSM(fsm);
        }
        public void SendSignal(string signal, object param = null)
        {
            fsm.SendSignal(signal, param);
        }
        protected void SetContext(object context)
        {
            // Replacing the context disposes the old one if it is IDisposable; the same object
            // passed in again is kept as it is.
            if (FSMContext != null && FSMContext != context)
            {
                (FSMContext as IDisposable)?.Dispose();
                FSMContext = null;
            }
            FSMContext = context;
        }
    }

    public abstract class C_BaseFSMLogic<TSelf, TFSM> : C_BaseFSMLogic where TSelf : C_BaseFSMLogic<TSelf, TFSM> where TFSM : FSM
    {
        public override FSM CreateFSM() => FSMUtility.SpawnFSM<TFSM>();

        /// <summary>
        /// 设置用于状态机逻辑执行的上下文
        /// </summary>
        public new void SetContext(object context)
        {
            base.SetContext(context);
        }

        /// <summary>
        /// 使用已有的上下文开始状态机逻辑
        /// </summary>
        public new void Start(object param = null)
        {
            base.Start(param);
        }
    }



    public abstract class C_BaseFSMLogic<TSelf, TFSM, TContext> : C_BaseFSMLogic
        where TSelf : C_BaseFSMLogic<TSelf, TFSM, TContext>
        where TFSM : FSM
    {
        public override FSM CreateFSM() => FSMUtility.SpawnFSM<TFSM>();
        /// <summary>
        /// With a value-type TContext, reading this while no context is set throws
        /// NullReferenceException when unboxing null; a context of another type throws
        /// InvalidCastException.
        /// </summary>
        public new TContext FSMContext => (TContext)base.FSMContext;

        /// <summary>
        /// 设置用于状态机逻辑执行的上下文
        /// </summary>
        public void SetContext(TContext context)
        {
            base.SetContext(context);
        }

        /// <summary>
        /// 使用已有的上下文开始状态机逻辑
        /// </summary>
        public new void Start()
        {
            base.Start();
        }

        /// <summary>
        /// 使用指定的上下文开始状态机逻辑
        /// </summary>
        public void Start(TContext context)
        {
            // A null context leaves the stored one in place, as in the base Start.
            base.Start(context);
        }
    }
}
