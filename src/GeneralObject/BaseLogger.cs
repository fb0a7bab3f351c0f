/*
 * Collects log text for a GeneralObject. BaseLogger runs each message through an overridable hook,
 * passes it to the text builder and keeps a copy in a list. C_LoggerLogic owns one logger per
 * component, binds it to the owner on spawn and wipes it on reset.
 */
using System.Collections.Generic;
using Utility.PoolSystem;
using Debug = UnityEngine.Debug;
namespace Utility.GeneralObject
{
    public class BaseLogger : Utility.TextSystem.TextBuilder
    {
        protected GeneralObject Obj
        {
            get;
            private set;
        }
        public List<string> Logs { get; } = new List<string>();
        public void Reset()
        {
            Clear();
            Logs.Clear();
            Obj = null;
        }
        /// <summary>
        /// Subclasses rewrite messages in ProcessLogMessage, and the rewritten text, not the input,
        /// is what both the builder and Logs receive.
        /// </summary>
        public override void Log(string str)
        {
            str = ProcessLogMessage(str);
            base.Log(str);
            Logs.Add(str);
        }
        public void Init(GeneralObject obj)
        {
            Obj = obj;
        }
        protected virtual string ProcessLogMessage(string msg)
        {
            return msg;
        }
    }
    public class C_LoggerLogic<TLogger> : GeneralObject.BaseComponent where TLogger : BaseLogger, new()
    {
        public bool EnableLog
        {
            get; set;
        }
        /// <summary>
        /// Returning null while disabled lets callers write Logger?.Log(...) to skip logging.
        /// EnableLog keeps the default false until OnReset sets it from enableByDefault.
        /// </summary>
        public TLogger Logger => EnableLog ? m_logger : null;
        public List<string> Logs => Logger?.Logs; //logger为null的时候返回null
        private readonly TLogger m_logger = new TLogger();
        protected bool enableByDefault = true;
        public C_LoggerLogic()
        {
        }
        public C_LoggerLogic(bool enableByDefault)
        {
            this.enableByDefault = enableByDefault;
        }
        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            m_logger.Init(Obj);
        }
        protected override void OnReset()
        {
            base.OnReset();
            m_logger.Reset();
            EnableLog = enableByDefault;
        }
    }
}
