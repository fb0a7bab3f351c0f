/*
 * Small shared contracts for dirty flagging, a Guid identity, reset, validity checks, and the
 * update, reset and copy calls of a time-data type.
 */
using System;

namespace Utility
{
    public interface IDirtyable
    {
        void SetDirty();
        bool IsDirty { get; }
    }

    public interface IGuid
    {
        Guid Id { get; }
    }

    public interface IReset
    {
        void Reset();
    }

    /// <summary>
    /// TimeData需要实现的内部接口
    /// </summary>
    public interface ITimeDataInternal
    {
        void Update(float dt, float timeScale);
        void Reset();
        void CopyData(TimeData source);
    }

    public interface IValidatable
    {
        bool IsValid();
    }
}
