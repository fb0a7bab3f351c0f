/*
 * Node setting objects expose serializable depth-and-index info, save it, and get bound to their
 * owning tree setting object.
 */
using System;
using Utility.UpdaterSystem;

namespace Utility.TreeModel
{
    public interface INodeSettingObjectInternal
    {
        TreeNodeSettingSerializationInfo Info { get; }
        void SaveInfo();
        void SetTree(ITreeSettingObject tree);
    }
    [Serializable]
    public struct TreeNodeSettingSerializationInfo
    {
        public int depth;
        public int index;
    }
}
