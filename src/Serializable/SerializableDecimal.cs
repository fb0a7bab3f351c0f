using System;
using System.Globalization;
using UnityEngine;

namespace Utility.Serializable
{
    [System.Serializable]
    public struct SerializableDecimal : ISerializationCallbackReceiver
    {
        /// <summary>
        /// decimal is not saved by the engine, so the value goes through a string during
        /// serialization.
        /// </summary>
        private decimal m_Value;
        [SerializeField]
        private string? _str;

        public decimal Value => m_Value;

        public SerializableDecimal(decimal value)
        {
            this = default;
            this.m_Value = value;
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // A missing or unparsable string gives zero instead of throwing. A string saved before
            // the invariant format was used is read in the current culture.
            m_Value = decimal.TryParse(_str, NumberStyles.Float, CultureInfo.InvariantCulture, out var res)
                || decimal.TryParse(_str, out res) ? res : decimal.Zero;
            // Cleared after reading so the string is only kept while serializing.
            _str = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            _str = m_Value.ToString(CultureInfo.InvariantCulture);
        }

        public static implicit operator decimal(SerializableDecimal sValue) => sValue.m_Value;
        public static implicit operator SerializableDecimal(decimal value) => new SerializableDecimal(value);
    }
}
