/*
 * Holds one value of type T that can only change through an ordered chain of processors, and
 * reports real changes through a notifier that is created on first use. DataPort is a read-only
 * view of the same capsule, giving its name, current value and notifier. Reset puts the default
 * back and detaches every observer without sending a notification.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.ObserverPattern;

namespace Utility.DataSystem
{
    public class DataCapsule<T> : IEquatable<T>, IReset, IComparable<DataCapsule<T>>, IDataPort<T>
    {
        public class DataNotifier : Notifier, INotifier<T>
        {
            private readonly DataCapsule<T> m_dataCapsule;

            public bool HasValue => true;
            public T Value => m_dataCapsule.Value;
            
            public DataNotifier(DataCapsule<T> dataCapsule) => m_dataCapsule = dataCapsule;
        }

        public string Name { get; private set; }

        private DataNotifier m_notifier;
        /// <summary>
        /// The notifier is created the first time this is read; until then Set skips notifying,
        /// because m_notifier is still null.
        /// </summary>
        public DataNotifier Notifier => m_notifier ?? (m_notifier = new DataNotifier(this));
        INotifier IDataPort<T>.Notifier => Notifier;

        /// <summary>
        /// Every access builds a new port struct that points at this capsule, so the port sees
        /// later changes.
        /// </summary>
        public DataPort<T> Port => new DataPort<T>(this);


        private readonly List<IDataProcessor<T>> m_dataProcessors = new List<IDataProcessor<T>>();

        private T m_defaultVal;

        private T m_val;

        public T Value
        {
            get => Get();
            set => Set(value);
        }


        public DataCapsule(string name, T defaultVal = default)
        {
            Name = name;
            m_val = m_defaultVal = defaultVal;
        }

        public DataCapsule<T> SetDefault(T defaultVal, bool setValueToDefault = true)
        {
            m_defaultVal = defaultVal;
            if (setValueToDefault)
                m_val = defaultVal;
            return this;
        }
        
        public DataCapsule<T> AddProcessor(IDataProcessor<T> processor)
        {
            m_dataProcessors.Add(processor);
            return this;
        }
        

        protected virtual T Get()
        {
            return m_val;
        }

        protected virtual void Set(T value)
        {
            // Each processor gets the previous one's output, in the order the processors were
            // added. The result is stored, and observers notified, only when it differs under
            // EqualityComparer<T>.Default, so setting the current value again raises nothing.
            for (int i = 0; i < m_dataProcessors.Count; i++)
            {
                value = m_dataProcessors[i].Process(value);
            }

            if (!EqualityComparer<T>.Default.Equals(m_val, value))
            {
                m_val = value;
                m_notifier?.Notify();
            }
        }
        

        public void Reset()
        {
            // Reading Notifier here creates it if needed, and the value is restored without
            // calling Notify.
            Notifier.DetachAll();
            m_val = m_defaultVal;
        }


        public int CompareTo(DataCapsule<T> other) =>
            Comparer<T>.Default.Compare(Value, other.Value);

        /// <summary>
        /// CompareTo and the implicit conversion go through the virtual Get, while ToString and
        /// Equals read the stored field directly.
        /// </summary>
        public override string ToString() => m_val.ToString();
        public bool Equals(T value) => EqualityComparer<T>.Default.Equals(m_val, value);

        public static implicit operator T(DataCapsule<T> capsule) => capsule.Get();
    }


    public readonly struct DataPort<T> : IDataPort<T>
    {
        private readonly DataCapsule<T> m_capsule;

        public string Name => m_capsule.Name;
        public T Value => m_capsule.Value;
        public INotifier Notifier => m_capsule.Notifier;


        public DataPort(DataCapsule<T> capsule) => m_capsule = capsule;

        public static implicit operator T(DataPort<T> port) => port.Value;
    }
}
