/*
 * Lets Unity save a Type by storing its assembly-qualified name and resolving that name with
 * Type.GetType after loading.
 */
using System;
using UnityEngine;

namespace Utility.Serializable
{
    [System.Serializable]
    public struct SerializableType : ISerializationCallbackReceiver
    {
        private Type type;
        [SerializeField]
        private string? _str;

        public Type Value => type;

        public SerializableType(Type type)
        {
            this = default;
            this.type = type;
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // A blank name gives a null Type. A name that Type.GetType cannot resolve also gives
            // null, since that overload returns null instead of throwing.
            if (_str.IsNullOrWhiteSpace())
            {
                type = null;
            }
            else
            {
                this.type = Type.GetType(_str);
            }
            _str = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // A null Type is saved as a null string.
            _str = type?.AssemblyQualifiedName;
        }

        public static implicit operator Type(SerializableType sType) => sType.type;
        public static implicit operator SerializableType(Type type) => new SerializableType(type);
    }
}
